using System.Collections.Generic;
using DLC;
using Zenmetor.AssetBundles;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Download state of all the packs of a chapter or mission, read as DLCDownloadManager reads a
	/// set of packs: the worst status, and the distinct errors.
	/// </summary>
	public static class MultiplePacksRefExtensions
	{
		public static AssetBundlePack.Status GetStatus(this IMultiplePacksRef packsRef)
		{
			return DLCDownloadManager.GetPacksStatus(packsRef.pack_id);
		}

		public static List<IndexInfo.Error> GetErrors(this IMultiplePacksRef packsRef)
		{
			return DLCDownloadManager.GetPacksErrorState(packsRef.pack_id);
		}
	}
}
