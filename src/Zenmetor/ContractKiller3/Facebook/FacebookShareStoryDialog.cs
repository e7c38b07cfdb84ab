/*
 * Modal preview of a Facebook story, showing its title, description and an image, with Share and
 * Cancel. Create reports false at once and returns null when sharing is off or the story is null.
 * The image comes from raw uploaded bytes if present, otherwise from a downloaded URL. Tapping
 * Share posts when logged in and only starts a login otherwise. The dialog closes on Cancel or
 * when Env.facebookconfig is raised. A texture decoded here is destroyed with the dialog.
 */
using System;
using static AJavaTools;
using Zenmetor.Facebook;
using Zenmetor.Localization;
using Zenmetor.Plugins.ASocial;
using UnityEngine;

namespace Zenmetor.ContractKiller3.Facebook
{
	public class FacebookShareStoryDialog : ModalDialogContent
	{
		private const string RESOURCE_PATH = "GUI/Common/Prefabs/FacebookShareStoryDialog";

		public LabelLocalization Message;

		public LabelLocalization Title;

		public UITexture Image;

		public GameObject LoadingIndicator;

		private Story _story;

		private Texture2D _shareImageTexture;

		private Action<bool> _onComplete;

		public static FacebookShareStoryDialog Create(Story story, Action<bool> onComplete)
		{
			if (Env.fb.sharingAllowed && story != null)
			{
				FacebookShareStoryDialog facebookShareStoryDialog = ModalDialog.CreateFrom(RESOURCE_PATH) as FacebookShareStoryDialog;
				facebookShareStoryDialog._onComplete = onComplete;
				facebookShareStoryDialog._story = story;
				facebookShareStoryDialog.Message.nonLocalizedText = story.obj.description;
				facebookShareStoryDialog.Title.nonLocalizedText = story.obj.title;
				// The indicator starts hidden. It is handed to the downloader below, which
				// controls it during a URL load.
				if (facebookShareStoryDialog.LoadingIndicator != null)
				{
					facebookShareStoryDialog.LoadingIndicator.SetActive(false);
				}
				if (story.imageToUpload != null)
				{
					// The 1x1 size is only a placeholder, because LoadImage resizes the texture to
					// the decoded image.
					facebookShareStoryDialog._shareImageTexture = new Texture2D(1, 1, TextureFormat.ARGB32, false);
					facebookShareStoryDialog._shareImageTexture.LoadImage(story.imageToUpload);
					facebookShareStoryDialog.Image.mainTexture = facebookShareStoryDialog._shareImageTexture;
				}
				else if (story.obj.image.url != null)
				{
					// The downloader is attached to the dialog's own object, so it goes away with
					// the dialog.
					DownloadableUITexture downloadableUITexture = facebookShareStoryDialog.gameObject.AddComponent<DownloadableUITexture>();
					downloadableUITexture.targetTexture = facebookShareStoryDialog.Image;
					downloadableUITexture.loadingIndicator = facebookShareStoryDialog.LoadingIndicator;
					downloadableUITexture.url = story.obj.image.url;
				}
				facebookShareStoryDialog.Init();
				return facebookShareStoryDialog;
			}
			LangUtils.InvokeEvent(onComplete, false);
			return null;
		}

		public void OnShareTapped()
		{
			if (Internet.GetNetworkReachability() == NetworkReachability.NotReachable)
			{
				StandardDialog.CreateOK(Strings.GetParticularString("Dialog caption for network error", "NETWORK ERROR"), Strings.GetParticularString("Dialog message for network error", "NETWORK ERROR HAS OCCURRED. CHECK YOUR INTERNET CONNECTION AND TRY AGAIN"));
				Debug.Log("SEM: No network popup");
			}
			else if (Zenmetor.Plugins.ASocial.Facebook.IsLoggedIn())
			{
				ASocial_Wrapper.Instance.AndroidGameServices.PostToFacebook(_story);
			}
			else
			{
				// Only the login starts here. The player has to tap Share again to post.
				Zenmetor.Plugins.ASocial.Facebook.Login();
			}
		}

		private void Update()
		{
			// This flag is polled every frame. When it is raised the dialog closes, reports false,
			// and clears the flag so only this one dialog reacts.
			if (Env.facebookconfig)
			{
				OnCancelTapped();
				Env.facebookconfig = false;
			}
		}

		public void OnCancelTapped()
		{
			Destroy();
			LangUtils.InvokeEvent(_onComplete, false);
		}

		private void OnDestroy()
		{
			// A texture created at runtime is not freed with the dialog, so it is destroyed
			// explicitly.
			UnityEngine.Object.Destroy(_shareImageTexture);
		}
	}
}
