/*
 * Extends the typing animation so that one randomly chosen visible character flickers through
 * other characters of the same case and settles back to its original at the end. OnPlay counts the
 * visible characters, skipping spaces and tags in the same way the base class does, picks one at
 * random and maps it to its raw index in the text. It also gathers the candidate replacement
 * characters. OnUpdate overwrites that slot in _readyText before base.OnUpdate appends new
 * characters and writes the label.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text;

namespace Zenmetor.UIAnimation
{
	public class UIAnimationTypingTextWithSticking : UIAnimationTypingText
	{
		[Range(0,1)]
		public float typingPart = 0.5f;

		[Range(0,1)]
		public float stickingCharChangePeriod = 0.1f;
		
		private int _stickedIndex = 0;
		private char _originalChar;
		private List<char> _randomCharsSelection = new List<char>();
		private float _lastCharChangeFactor = 0.0f;

		public UIAnimationTypingTextWithSticking Setup(float typingPart, float stickingCharChangePeriod, float delay, float duration, Interpolators.EasingType easingType)
		{
			this.typingPart = typingPart;
			this.stickingCharChangePeriod = stickingCharChangePeriod;
			return Setup(delay, duration,easingType) as UIAnimationTypingTextWithSticking;
		}

		protected override void OnPlay()
		{
			base.OnPlay ();
			// Starting one period below zero makes the first swap fire as soon as factor rises
			// above 0.
			_lastCharChangeFactor = -stickingCharChangePeriod;
			_stickedIndex = -1;
			_randomCharsSelection.Clear();

			if(_text != null)
            {
				int realLength = 0;
				IterateTextWithSkipping((c, i, j) =>
				{
					realLength = j + 1;
				});

				// Counts visible characters only. For example, "a [-]b c" yields a, b and c, so
				// realLength is 3.
				int sticked = realLength <= 0 ? (-1) : Random.Range(0, realLength);
				IterateTextWithSkipping((c, i, j) =>
				{
					if (sticked == j)
						_stickedIndex = i;
				});

				if (_stickedIndex >= 0)
				{
					_originalChar = _text[_stickedIndex];
					bool isUpper = char.IsUpper(_originalChar);
					IterateTextWithSkipping((c, i, j) =>
					{
						// Duplicates are kept, so letters that occur often in the text are picked
						// more often. Non-letters count as not upper case.
						if (char.IsUpper(c) == isUpper && i != _stickedIndex)
							_randomCharsSelection.Add(c);
					});
				}
			}
		}

		private void IterateTextWithSkipping(System.Action<char, int, int> action)
        {
			int textIndex = 0;
			int realIndex = 0;
			while (textIndex < _text.Length)
			{
				// The tag lengths, 3 for "[-]" and 8 otherwise, match what the base class appends.
				// A '[' in the last position counts as a visible character.
				if (_text[textIndex] == '[' && textIndex + 1 < _text.Length) // skip color sequence
				{
					if (_text[textIndex + 1] == '-')
						textIndex += 3;
					else
						textIndex += 8;
				}
				else if (_text[textIndex] == ' ') // skip space
					textIndex += 1;
				else
                {
					action(_text[textIndex], textIndex, realIndex);
					textIndex += 1;
					realIndex += 1;
				}
			}
		}

		protected override void OnUpdate(float factor)
		{
			// The slot must already be typed, so the flicker starts only after typing reaches the
			// chosen character.
			if (!string.IsNullOrEmpty(_readyText) && _stickedIndex > 0 && _stickedIndex < _readyText.Length && _randomCharsSelection.Count > 0)
			{
				if (factor < 1)
				{
					if(_lastCharChangeFactor + stickingCharChangePeriod < factor)
					{
						// The step is random and below the period, so the marker can stay behind
						// factor, and swaps then repeat on following frames until it catches up.
						_lastCharChangeFactor += Random.Range(0f, stickingCharChangePeriod);
						SetStickedSymbol(_randomCharsSelection[Random.Range(0, _randomCharsSelection.Count)]);
					}
				}
				else
				{
					SetStickedSymbol(_originalChar);
				}
			}

			// Typing finishes early. With typingPart 0.5 and factor 0.25, the base class receives
			// 0.5, and from factor 0.5 onward the text is complete while the flicker goes on.
			base.OnUpdate(Mathf.Clamp01(factor / typingPart));            
		}

		private void SetStickedSymbol(char c)
		{
			StringBuilder sb = new StringBuilder(_readyText);
			// A raw index into _text also fits _readyText, because _readyText is a prefix of _text
			// that differs only at this slot.
			sb[_stickedIndex] = c;
			_readyText = sb.ToString();
		}
	}
}
