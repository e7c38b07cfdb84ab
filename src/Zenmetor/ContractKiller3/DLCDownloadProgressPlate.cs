/*
 * Shows the combined download progress of a set of DLC packs, weighting each pack's progress by
 * its size in megabytes. SetItem must run before Update, because it keeps only the packs that are
 * not up to date and caches their sizes, which Update sums every frame.
 */
using UnityEngine;
using System.Collections;
using System.Linq;
using Zenmetor.StringInterning;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// The initial download progress plate
	/// </summary>
	public class DLCDownloadProgressPlate : MonoBehaviour
	{
		public LabelLocalization Label;

		InternedString[] _packs;
		float[] _packSizes;

		public void SetVisible(bool visible)
		{
			gameObject.SetActive(visible);
		}

		public void SetItem(System.Collections.Generic.IEnumerable<InternedString> packs)
		{
			// filter out up-to-date packs from the download progress; this enables
			// progress screen to skip packs that aren't actually downloading.
			_packs = packs.Where(p => Env.dlc.dlc.GetPackStatus(p) != DLC.AssetBundlePack.Status.UpToDate).ToArray();
			// With no packs left the array is null, but the loops then run zero times and never
			// index it.
			_packSizes = (_packs.Length > 0) ? new float[_packs.Length] : null;

			for (int i = 0; i < _packs.Length; ++i)
			{
				if (string.IsNullOrEmpty((string)_packs[i]))
					continue;
				var packRef = Env.play.reference.Get<Model.PackRef>(_packs[i]);
				// Converts bytes to MB; for example, 5242880 bytes gives 5.
				_packSizes[i] = packRef.size / (float)(1024 * 1024);	//MB
			}
		}

		void Update()
		{
			float sumProgresses = 0;	//MB
			float sumSizes = 0;			//MB

			for (int i = 0; i < _packs.Length; ++i)
			{
				if (string.IsNullOrEmpty((string)_packs[i]))
					continue;
				float progress = Env.dlc.dlc.GetLoadingProgress(_packs[i]);
				// Packs of 10 MB at 0.5 and 30 MB at 1.0 give 35 of 40 MB.
				sumProgresses += progress * _packSizes[i];
				sumSizes += _packSizes[i];
			}

			// All is true for an empty list, so no packs shows 0% through the zero-size guard.
			bool loadedFromCache = _packs.All(p => Env.dlc.dlc.IsLoadingFromCache(p));
			if (loadedFromCache)
			{
				float fraction = sumSizes == 0 ? 0 : sumProgresses / sumSizes;
				Label.nonLocalizedText = string.Format("{0}%", Mathf.RoundToInt(fraction * 100));
			}
			else
			{
				Label.nonLocalizedText = string.Format("{0:0.00} / {1:0.00}MB", sumProgresses, sumSizes);
			}
		}
	}
}
