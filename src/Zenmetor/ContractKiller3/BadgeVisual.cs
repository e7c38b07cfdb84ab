/*
 * Shows a coloured text badge and hides its whole game object when the text is null or empty.
 * Awake records the prefab's background and label colours as defaults. Refresh falls back to these
 * when a colour string is null or empty, and it uses the label component that Awake cached.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public class BadgeVisual : MonoBehaviour
    {
        public UIWidget Back;
        public LabelLocalization Label;
        protected UILabel _label;
        Color _defaultBackColor;
        Color _defaultTextColor;

        public void Refresh(string text)
        {
            Refresh(text, null, null);
        }

        public virtual void Refresh(string text, string backColor, string textColor)
        {
            if (!string.IsNullOrEmpty(text))
            {
                // Colour strings are parsed with NGUI's text colour parser. A null or empty string
                // restores the colour captured in Awake instead of keeping the last custom colour.
                Back.color = string.IsNullOrEmpty(backColor) ? _defaultBackColor : NGUIText.ParseColor(backColor);
                _label.color = string.IsNullOrEmpty(textColor) ? _defaultTextColor : NGUIText.ParseColor(textColor);
                Label.nonLocalizedText = text;
                gameObject.SetActive(true);
            }
            else
            {
                gameObject.SetActive(false);
            }
        }

        protected virtual void Awake()
        {
            _defaultBackColor = Back.color;
            _label = Label.gameObject.GetComponent<UILabel>();
            _defaultTextColor = _label.color;
        }
    }
}
