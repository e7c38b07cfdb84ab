using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// The object that outlives scene loads and hosts the modal dialogs: the dialog calls go to its
	/// ModalDialogsParent. It is made on first use when the scene holds none.
	/// </summary>
	public class Singleton : MonoBehaviour
	{
		private static Singleton _instance;

		private ModalDialogsParent _dialogs;

		public static Singleton Instance
		{
			get
			{
				if (_instance == null)
				{
					_instance = FindObjectOfType<Singleton>();
					if (_instance == null)
					{
						GameObject go = new GameObject("Singleton");
						DontDestroyOnLoad(go);
						_instance = go.AddComponent<Singleton>();
					}
				}
				return _instance;
			}
		}

		private ModalDialogsParent Dialogs
		{
			get
			{
				if (_dialogs == null)
				{
					_dialogs = GetComponentInChildren<ModalDialogsParent>();
					if (_dialogs == null)
					{
						// Made inactive so that its Awake finds the shadow that the scene would have set.
						GameObject go = new GameObject("ModalDialogs");
						go.SetActive(false);
						go.transform.parent = transform;
						_dialogs = go.AddComponent<ModalDialogsParent>();
						_dialogs.Shadow = new GameObject("Shadow");
						_dialogs.Shadow.transform.parent = go.transform;
						go.SetActive(true);
					}
				}
				return _dialogs;
			}
		}

		public void AddDialog(ModalDialog dialog)
		{
			Dialogs.Add(dialog);
		}

		public void ShowDialog(ModalDialog dialog)
		{
			Dialogs.Show(dialog);
		}

		public void HideDialog(ModalDialog dialog)
		{
			Dialogs.Hide(dialog);
		}

		public void RemoveDialog(ModalDialog dialog)
		{
			Dialogs.Remove(dialog);
		}

		public bool AreAnyDialogs()
		{
			return Dialogs.AreAny;
		}
	}
}
