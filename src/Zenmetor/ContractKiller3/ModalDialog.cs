using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	public class ModalDialog : MonoBehaviour
	{
		public enum BackgroundType
		{
			Default,
			Shadow,
			Blur,
			Disabled
		}
		
		public bool CloseOnBackgroundTap = false;
		private ModalDialogContent _content;
		
		/// <summary>
		/// Returns the content, not the ModalDialog, so callers configure it and reach the wrapper
		/// through Parent.
		/// </summary>
		public static ModalDialogContent CreateFrom(string contentPath)
		{
			return CreateFrom(contentPath, BackgroundType.Default);
		}
		
		public static ModalDialogContent CreateFrom(string contentPath, BackgroundType bgType)
		{
			// Create dialog GO
			GameObject dialogGO = new GameObject("ModalDialog");
			// The wrapper gets its own panel so the dialog can be shifted in depth and faded as
			// one unit.
			dialogGO.AddComponent<UIPanel>();
			ModalDialog dialog = dialogGO.AddComponent<ModalDialog>();
			
			// Instantiate dialog content
			GameObject contentGO = Utils.LoadAndInstantiate(contentPath);
			// Null when the prefab lacks a ModalDialogContent, and SetContent then fails.
			ModalDialogContent content = contentGO.GetComponent<ModalDialogContent>();
			
			dialog.BGType = bgType;
			dialog.SetContent(content);
			
			// Return dialog content to be able to set other stuff
			return content;
		}
		
		public BackgroundType BGType
		{
			get;
			private set;
		}
		
		public string GetContentName()
		{
			// Safe to call before content is set, for logging.
			return _content == null ? "NULL" : _content.name;
		}
		
		// This will make the ModalDialogsParent show the dialog
		public void Show()
		{
			Singleton.Instance.ShowDialog(this);
		}
		
		// This will make the ModalDialogsParent remove the dialog from
		// the visible ones, so it will hide it, and not destroy it
		public void Hide()
		{
			Singleton.Instance.HideDialog(this);
		}
		
		public void Destroy()
		{
			// Only runs the content's cleanup hook; removing the GameObjects is done by the dialog
			// stack.
			_content.DestroyContent();
		}
		
		public void PlayShowAnimations()
		{
			_content.PlayShowAnimations();
		}
		
		// Keep track of the content and configure it
		private void SetContent(ModalDialogContent content)
		{
			_content = content;
			_content.Parent = this;
			Utils.PlaceUnderAndApplyLayer(_content.gameObject, transform);
		}
	}
}
