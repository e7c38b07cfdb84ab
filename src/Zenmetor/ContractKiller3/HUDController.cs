/*
 * Publishes the plates camera through a static field for as long as this HUD exists. It activates
 * or deactivates the tutorial HUD along with this object and caches font data once a level has
 * loaded.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	public class HUDController : MonoBehaviour,
		LevelLoadedMessage.ISubscriber
	{
	    public static Camera PlatesUICamera = null;
		
		public TutorialHUD TutorialHUD = null;
	    public Camera PlatesCamera;
		
		public void OnLevelLoaded()
		{
			Utils.CacheFontData(gameObject);
		}

	    void Awake()
	    {
	        PlatesUICamera = PlatesCamera;
	    }

		void Start()
		{
		    GameMessenger.Get<LevelLoadedMessage>().Subscribe(this);
		    if (TutorialHUD != null)
		    {
				TutorialHUD.Activate();
			}
		}
		
		void OnDestroy()
		{
			GameMessenger.Get<LevelLoadedMessage>().Unsubscribe(this);
			if (TutorialHUD != null)
		    {
				TutorialHUD.Deactivate();
			}

            // Clearing the static field keeps it from pointing at a destroyed camera.
            PlatesUICamera = null;
		}
	}
}
