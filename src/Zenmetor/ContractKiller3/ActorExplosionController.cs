using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// The look of an explosive actor before and after it blows up: Explode swaps the intact model
	/// for the destroyed one (and drops the intact one for good when destroyAfterExplode is set),
	/// Reset brings the intact look back for a reused actor.
	/// </summary>
	public class ActorExplosionController : MonoBehaviour
	{
		public GameObject IntactModel;
		public GameObject DestroyedModel;
		public bool destroyAfterExplode;

		public void Explode()
		{
			if (DestroyedModel != null)
				DestroyedModel.SetActive(true);
			if (IntactModel == null)
				return;
			if (destroyAfterExplode)
			{
				Destroy(IntactModel);
				IntactModel = null;
			}
			else
			{
				IntactModel.SetActive(false);
			}
		}

		public void Reset()
		{
			if (DestroyedModel != null)
				DestroyedModel.SetActive(false);
			if (IntactModel != null)
				IntactModel.SetActive(true);
		}
	}
}
