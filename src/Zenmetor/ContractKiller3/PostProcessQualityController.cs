/*
 * At Start, gives the sibling PostProcessManager EnabledConfiguration only when post-processing
 * quality is Simple; every other quality level, None included, gets DisabledConfiguration.
 */
using UnityEngine;
namespace Zenmetor.ContractKiller3
{
	public class PostProcessQualityController : MonoBehaviour
	{
		public PostProcessConfiguration EnabledConfiguration;
		public PostProcessConfiguration DisabledConfiguration;
		public void Start()
		{
			if (Env.qualitySettings.Quality.currentQuality.postFX == GraphicsQuality.PostProcessQuality.Simple)
			{
				base.GetComponent<PostProcessManager>().CurrentConfiguration = this.EnabledConfiguration;
			}
			else
			{
				base.GetComponent<PostProcessManager>().CurrentConfiguration = this.DisabledConfiguration;
			}
		}
	}
}
