using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// The game's helpers on NGUI widgets and buttons.
	/// </summary>
	public static class NGUIExtensions
	{
		/// <summary>
		/// Turns the button on or off: a disabled button takes no clicks and shows its disabled
		/// state.
		/// </summary>
		public static void SetEnabled(this UIButton button, bool enabled)
		{
			button.isEnabled = enabled;
		}

		/// <summary>
		/// Like SetEnabled, and the button's state is shown at once, without a colour fade.
		/// </summary>
		public static void SetButtonEnabled(this UIButton button, bool enabled)
		{
			button.isEnabled = enabled;
			button.SetState(enabled ? UIButtonColor.State.Normal : UIButtonColor.State.Disabled, true);
		}

		/// <summary>
		/// Gives the sprite the size of its picture in the atlas; a sprite the atlas lacks keeps its
		/// size.
		/// </summary>
		public static void ResizeToSpriteSize(this UISprite sprite)
		{
			UISpriteData data = sprite.GetAtlasSprite();
			if (data != null && data.width > 0 && data.height > 0)
			{
				sprite.width = data.width;
				sprite.height = data.height;
			}
		}
	}
}
