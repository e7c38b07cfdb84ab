/*
 * Reveals a label's text one character at a time as the animation factor goes from 0 to 1. OnPlay
 * takes the text from the label, from LabelLocalization if present, or from a one-shot forced
 * string, starts the typing sound if one is named, and may derive duration from speed. OnUpdate
 * appends characters up to a count interpolated from the factor and writes them to the label.
 * OnStop stops and disposes the sound.
 */
using Zenmetor.SoundManager;

namespace Zenmetor.UIAnimation
{
	public class UIAnimationTypingText : UIAnimation
	{
		/// <summary>
		/// Characters per second. A positive value replaces duration, so 40 characters at speed 20
		/// gives a duration of 2; zero or negative keeps the duration passed to Setup.
		/// </summary>
		public float	speed = -1;
		protected string _text;
		protected string _readyText;
		private int		 _length;
		protected UILabel _label;
		private string _forcedText;
		public	string		typingSound;

		UnityEngine.Color _color;
		private ISoundEffectInstance _typingSoundEffect;

		public UIAnimationTypingText Setup(float speed, float delay, float duration, Interpolators.EasingType easingType)
		{
			this.speed = speed;
			return Setup(delay, duration,easingType) as UIAnimationTypingText;
		}

		public UIAnimationTypingText Setup(string forcedText, float delay, float duration, Interpolators.EasingType easingType)
		{
			_forcedText = forcedText;
			return Setup(delay, duration,easingType) as UIAnimationTypingText;
		}

		protected override void OnPlay()
		{
			_label = GetComponent<UILabel>();
			_text = null;
			if(_label != null)
			{
				string text = _label.text;
				LabelLocalization  ll = GetComponent<LabelLocalization>();
				if(ll != null)
				{
					text = ll.currentText;
				}

				if(text == null) text = string.Empty;

				// A non-empty forced string wins and is cleared below, so it applies to a single
				// play only.
				_text = string.IsNullOrEmpty(_forcedText) ? text : _forcedText;
				_length = _text.Length;
				_readyText = string.Empty;
				_forcedText = null;
			}
			if (!string.IsNullOrEmpty(typingSound))
			{
				_typingSoundEffect = SoundManager.SoundManager.Instance.GetEffectInstance(typingSound);
				_typingSoundEffect.Play();
			}

			if(speed > 0)
			{
				duration = _length / speed;
			}
		}

		protected override void OnUpdate(float factor)
		{
			if(_label != null )
			{
				if(_length > 0)
				{		
					// For example, _length 10 and factor 0.44 give Lerp 4.4, which rounds to 4
					// visible characters.
					int charsNumber = UnityEngine.Mathf.RoundToInt(UnityEngine.Mathf.Lerp (0f, _length, factor));
					while(charsNumber - _readyText.Length > 0)
					{

						char c = _text[_readyText.Length];
						_readyText += c;
						if(c == '[') 
						{
							// A tag is appended whole so it never shows half-typed: "[-]" adds 2
							// more characters, and any other '[' adds 7, which makes an
							// 8-character tag. Tag characters count toward charsNumber, so the
							// loop can overshoot the target.
							int len = _text[_readyText.Length] == '-' ? 2 : 7;
							_readyText += _text.Substring(_readyText.Length, len);
						}
					}
					_label.text = _readyText;
				}
			}
		}

		protected override void OnStop()
		{
			if (_typingSoundEffect != null)
			{
				_typingSoundEffect.Stop();
				_typingSoundEffect.Dispose();
			}
		}
	}
}
