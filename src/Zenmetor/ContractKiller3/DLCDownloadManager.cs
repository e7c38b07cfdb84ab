/*
 * Tracks whether a set of asset-bundle packs is ready and drives a progress plate and an error
 * plate to match. The static helpers fold many packs' statuses into the least ready one and
 * collect their distinct error codes, treating disabled asset bundles and empty ids as ready. Init
 * picks a state from the combined status and starts loads where needed. Update then polls each
 * frame and calls onStateChanged once loading ends or retry is pressed.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Zenmetor.StringInterning;
using UnityEngine;
using DLC;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Localization;
using Zenmetor.Platform;
using Zenmetor.AssetBundles;

namespace Zenmetor.ContractKiller3
{
	public class DLCDownloadManager : MonoBehaviour
	{

		public DLCDownloadProgressPlate DownloadProgressPlate;
		public DLCDownloadErrorPlate DownloadErrorPlate;

		private State _state;
		private Action _onStateChanged;
		private bool _needUnloadAfterLoad;
		private IEnumerable<InternedString> _packs;

		/// <summary>
		/// Ordered from least to most ready; several packs combine to whichever of their statuses
		/// comes earliest here.
		/// </summary>
		private static readonly AssetBundlePack.Status[] STATUS_PRIORITIES = new [] 
		{
			AssetBundlePack.Status.NotPresent, 
			AssetBundlePack.Status.Outdated, 
			AssetBundlePack.Status.Loading,
			AssetBundlePack.Status.Unknown,
			AssetBundlePack.Status.Unloaded,
			AssetBundlePack.Status.UpToDate,
		}; 

		private enum State
		{
			Normal,
			Downloading,
			Error
		}

		public static AssetBundlePack.Status GetItemPackStatus(PlayerWeaponRef weapon)
		{
			return GetItemPackStatus((IPackRef)weapon);
		}

		public static AssetBundlePack.Status GetItemPackStatus(EntityRef entityRef)
		{
			return (entityRef is IPackRef) ? GetItemPackStatus(entityRef as IPackRef) : AssetBundlePack.Status.UpToDate;
		}

		public static AssetBundlePack.Status GetItemPackStatus(Model.IPackRef packRef)
		{
			return GetPacksStatus(packRef.pack_id);
		}

		public static AssetBundlePack.Status GetPacksStatus(InternedString packId)
		{
			if (!Env.props.UseAssetBundles || InternedString.IsNullOrEmpty(packId))
			{
				return AssetBundlePack.Status.UpToDate;
			}

			if(Networking.connectionStatus == Networking.InternetConnectionStatus.Offline)
			{
				// With no connection the status is Unknown, which Init treats as an error.
				return AssetBundlePack.Status.Unknown;
			}

			return Env.dlc.dlc.GetPackStatus((string)packId);
		}

		public static AssetBundlePack.Status GetPacksStatus(IEnumerable<InternedString> packIds)
		{
			// A null pack list, or one of no pack id, counts as ready.
			if (!Env.props.UseAssetBundles || packIds == null || !packIds.Any(p => !InternedString.IsNullOrEmpty(p))) 
			{
				return AssetBundlePack.Status.UpToDate;
			}

			if(Networking.connectionStatus == Networking.InternetConnectionStatus.Offline) 
			{
				return AssetBundlePack.Status.Unknown;
			}

			var status = AssetBundlePack.Status.UpToDate;
			foreach(var packId in packIds)
			{
				var packStatus = Env.dlc.dlc.GetPackStatus(packId);
				// Priority is the negated index, e.g. packs UpToDate and Loading give Loading
				// because -2 > -5. A status missing from the table gets index -1 and so priority
				// 1, above every listed one.
				if(GetStatusPriority(packStatus) > GetStatusPriority(status))
				{
					status = packStatus;
				}
			}

			return status;
		}

		private static int GetStatusPriority(AssetBundlePack.Status status)
		{
			return -Array.FindIndex(STATUS_PRIORITIES, s => s == status);
		}

		public static List<IndexInfo.Error> GetPacksErrorState(IEnumerable<InternedString> packIds)
		{
			var result = new List<IndexInfo.Error>();

			if(!Env.props.UseAssetBundles || packIds == null)
			{
				return result;
			}

			foreach(var packId in packIds)
			{
				// Empty ids are skipped, and each error code appears once in the result.
				if(InternedString.IsNullOrEmpty(packId)) { continue; }

				var errorCode = Env.dlc.dlc.GetPackErrorState(packId);
				
				if(!result.Contains(errorCode))
				{
					result.Add(errorCode);
				}
			}

			return result;
		}

		public void Init(Action onStateChanged, IEnumerable<InternedString> packs = null)
		{
			Init(onStateChanged, false, packs);
		}

		public void Init(Action onStateChanged, bool needUnloadAfterLoad, IEnumerable<InternedString> packs)
		{
			_packs = packs;
			_needUnloadAfterLoad = needUnloadAfterLoad;
			// UpToDate leaves the state Normal, so Update does nothing and the callback never
			// fires.
			_state = State.Normal;
			_onStateChanged = onStateChanged;

			DownloadProgressPlate.SetVisible(false);
			DownloadErrorPlate.SetVisible(false);
			switch(GetStatus())
			{
				case AssetBundlePack.Status.UpToDate:
					// items are ready to use
					break;
				case AssetBundlePack.Status.Unloaded:
					// With unloading after load on, Unloaded counts as usable and the plates stay
					// hidden.
					if(!_needUnloadAfterLoad)
					{
						DownloadItem();
						ShowDownloadableItem();
					}
					break;
				case AssetBundlePack.Status.Outdated:
				case AssetBundlePack.Status.NotPresent: // Download DLC
					DownloadItem();
					ShowDownloadableItem();
					break;
				case AssetBundlePack.Status.Loading: // Loading -> show progress
					ShowDownloadableItem();
					break;
				case AssetBundlePack.Status.Unknown: // Error
					ShowBrokenItem();
					break;
			}
		}

		public AssetBundlePack.Status GetStatus()
		{
			return GetPacksStatus(_packs);
		}

		public List<IndexInfo.Error> GetErrors()
		{
			return GetPacksErrorState(_packs);
		}


		private void ShowDownloadableItem()
		{
			_state = State.Downloading;
			DownloadProgressPlate.SetVisible(true);
			DownloadProgressPlate.SetItem(_packs);
		}

		private void ShowBrokenItem()
		{
			_state = State.Error;
			DownloadErrorPlate.SetVisible(true);

			var errors = GetErrors();
			var errorLabel = "LID_CHECK_YOUR_CONNECTION";
				
			// A disk-space error replaces the connection hint with a disk-space message.
			if(errors.Contains(IndexInfo.Error.DiskOutOfFreeSpace))
			{
				errorLabel = "YOU'RE OUT OF SPACE! PLEASE REMOVE SOME APPS TO CLEAR UP SPACE ON YOUR DISK AND TRY AGAIN.";
			}

			DownloadErrorPlate.SetErrorLabel(errorLabel);
				
			DownloadErrorPlate.Init();
		}

		private void UpdateDownloadableItem()
		{
			// The state is not changed here, so the callback fires on every frame until Init runs
			// again or the status returns to Loading.
			if(GetStatus() != AssetBundlePack.Status.Loading)
			{
				_onStateChanged.InvokeEvent();
			}
		}

		private void UpdateBrokenItem()
		{
			if (DownloadErrorPlate.RetryPressed) 
			{
				_state = State.Downloading;
				DownloadItem();
				_onStateChanged.InvokeEvent();
			}
		}

		private void DownloadItem()
		{
			foreach(var packId in _packs)
			{
				if(InternedString.IsNullOrEmpty(packId)) { continue; }

				var status = Env.dlc.dlc.GetPackStatus(packId);
				// Skips packs that are ready or already loading, and unloaded ones when unloading
				// after load is on, so repeated calls don't start the same load twice.
				if(status == AssetBundlePack.Status.UpToDate ||
					(_needUnloadAfterLoad && status == AssetBundlePack.Status.Unloaded) ||
					(status == AssetBundlePack.Status.Loading)) 
				{
					continue;
				}

				var packRef = Env.play.reference.Get<PackRef>(packId);
				// Unload after load is requested only when this manager asks for it and the pack's
				// reference allows it.
				Env.dlc.dlc.Load((string)packId, null, _needUnloadAfterLoad && packRef.can_be_unloaded_after_load, false, false);
			}
		}

		private void Update()
		{
			switch(_state)
			{
				case State.Normal:
					break;
				case State.Downloading:
					UpdateDownloadableItem();
					break;
				case State.Error:
					UpdateBrokenItem();
					break;
			}
		}
	}
}
