// Stands in for NGUI (UIInput): see README.md.
using System.Collections.Generic;
using System.Text;
using UnityEngine;

/// <summary>
/// A text field: the value set on it is passed through its validation and character limit and shown
/// on its label (the default text while it is empty and not selected). It can keep its value in
/// PlayerPrefs under savedAs; a change of the value calls its onChange handlers. There is no keyboard
/// here; the keyboard type is kept.
/// </summary>
public class UIInput : MonoBehaviour
{
    public enum Validation
    {
        None,
        Integer,
    }

    public enum KeyboardType
    {
        Default,
        NumberPad,
        NamePhonePad,
    }

    /// <summary>Takes the text so far, the place and the character typed; returns the character to put there, 0 for none.</summary>
    public delegate char OnValidate(string text, int charIndex, char addedChar);

    public UILabel label;
    public List<EventDelegate> onChange = new List<EventDelegate>();
    public Validation validation = Validation.None;
    public OnValidate onValidate;
    public KeyboardType keyboardType = KeyboardType.Default;
    public int characterLimit;
    public string savedAs;

    [SerializeField] string mValue = "";
    [SerializeField] string mDefaultText = "";
    bool mSelected;

    public string value
    {
        get { return mValue; }
        set
        {
            string before = mValue;
            mValue = Validate(value ?? "");
            UpdateLabel();
            if (mValue != before) EventDelegate.Execute(onChange);
        }
    }

    public string defaultText
    {
        get { return mDefaultText; }
        set
        {
            mDefaultText = value;
            UpdateLabel();
        }
    }

    public bool isSelected
    {
        get { return mSelected; }
        set
        {
            mSelected = value;
            UpdateLabel();
        }
    }

    /// <summary>The text with each character validated in turn, cut at the character limit.</summary>
    string Validate(string text)
    {
        StringBuilder result = new StringBuilder(text.Length);
        foreach (char c in text)
        {
            if (characterLimit > 0 && result.Length >= characterLimit) break;
            char ch = c;
            if (onValidate != null) ch = onValidate(result.ToString(), result.Length, ch);
            else if (validation == Validation.Integer && !(char.IsDigit(ch) || (ch == '-' && result.Length == 0))) ch = (char)0;
            if (ch != 0) result.Append(ch);
        }
        return result.ToString();
    }

    public void UpdateLabel()
    {
        if (label == null) return;
        label.text = string.IsNullOrEmpty(mValue) && !mSelected ? mDefaultText : mValue;
    }

    public void SaveValue()
    {
        if (!string.IsNullOrEmpty(savedAs)) PlayerPrefs.SetString(savedAs, mValue);
    }

    public void LoadValue()
    {
        if (!string.IsNullOrEmpty(savedAs) && PlayerPrefs.HasKey(savedAs)) value = PlayerPrefs.GetString(savedAs);
    }
}
