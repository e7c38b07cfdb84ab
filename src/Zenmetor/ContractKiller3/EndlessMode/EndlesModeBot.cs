/*
 * Runs an automated step for endless mode: each frame it waits for a protagonist, and while time
 * runs it calls ProcessStep at most every 0.5 seconds through DoRarely. While time is paused it
 * only checks dialogs, and Exist reports whether an instance is alive.
 */
using UnityEngine;
using Zenmetor.ContractKiller3.AOps;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3.EndlessMode {
	public class EndlesModeBot : MonoBehaviour {
		#region static members
		private static EndlesModeBot _instance;
		
		public static bool Exist {
			get { return _instance != null; }
		}
		#endregion

		private ModalDialogsParent _dialogs;
		private DoRarely _timerDoRarely = new DoRarely();
		private CheatsWeapon _weapon = new CheatsWeapon();
		
		/// <summary>
		/// Null until a gameplay controller with a player controller exists, which makes Update
		/// skip the frame.
		/// </summary>
		private PlayerUnit _protagonist { 
			get {
				if (!GameplayController.Present || GameplayController.PlayerController == null) {
					return null;
				}
				return GameplayController.PlayerController.Protagonist;
			}
		}
		
		private void Awake() {
			_instance = this;
		}
		
		private void OnDestroy() {
			_instance = null;
		}

		private void Update() {
			if (_protagonist == null) {
				return;
			}
			if (Time.timeScale == 0) {
				CheckDialogs();
				return;
			}
			if (_timerDoRarely.DoEvery(0.5f)) {
				ProcessStep();
			}
		}
		
		/// <summary>
		/// Searched lazily and cached; a null result is searched again on the next access.
		/// </summary>
		private ModalDialogsParent _modalDialogParent {
			get {
				if (_dialogs == null) {
					_dialogs = Utils.FindObjectOfType<ModalDialogsParent>();
				}
				return _dialogs;
			}
		}
		
		private void ProcessStep() {
			if (CheckDialogs()) {
				KillEveryOneOrRun();
			}
		}	
		
		private bool CheckDialogs(){
			return true;
		}
		
		private void KillEveryOneOrRun() {
		}
	}
}
