using System.Collections;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Downloads the picture at url into targetTexture once set up, with loadingIndicator shown
	/// meanwhile. A failed download leaves the texture as it was.
	/// </summary>
	public class DownloadableUITexture : MonoBehaviour
	{
		public UITexture targetTexture;
		public GameObject loadingIndicator;
		public string url;

		IEnumerator Start()
		{
			if (loadingIndicator != null) loadingIndicator.SetActive(true);

			var www = new WWW(url);
			while (!www.isDone)
			{
				yield return null;
			}

			if (string.IsNullOrEmpty(www.error) && targetTexture != null)
			{
				targetTexture.mainTexture = www.texture;
			}
			if (loadingIndicator != null) loadingIndicator.SetActive(false);
		}
	}
}
