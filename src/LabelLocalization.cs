/*
 * Shows localized or plain text on the UILabel on the same object, and sets its TrueType font from
 * fontProvider. Assigning either localizedText or nonLocalizedText clears the other and refreshes
 * the label at once. Plain text wins over localized text. Outside play mode, a non-empty
 * placeholder is shown ahead of the localized string so the label can be previewed in the editor.
 * Refreshes also run on enable and on inspector edits.
 */
using UnityEngine;
using Zenmetor.Localization;

[ExecuteInEditMode]
public class LabelLocalization : MonoBehaviour {
    [SerializeField]
    public FontProvider fontProvider;
    [SerializeField]
    private LocalizedString localizedString;
    [Multiline(6)]
    [SerializeField]
    private string placeholder;

    [System.NonSerialized]
    private string nonLocalizedString;

	public LocalizedString localizedText {
        get 
        {
            return localizedString;
        }
        set 
        {
            // Each setter nulls the other field, so currentText's first non-null check chooses the
            // source that was assigned last.
            localizedString = value;
            nonLocalizedString = null;
            UpdateLocalization();
        }
    }
    public string nonLocalizedText {
        get 
        {
            return nonLocalizedString;
        }
        set 
        {
            nonLocalizedString = value;
            localizedString = null;
            UpdateLocalization();
        }
    }

    public string currentText {
        get 
        {            
            // Stays empty when no text source is set.
            string currentText = string.Empty;

            if (nonLocalizedString != null)
            {                
                currentText = nonLocalizedString;
            }
            else if (!Application.isPlaying)
            {
                // The placeholder is used only in the editor; at runtime it is ignored even if
                // set.
                if (!string.IsNullOrEmpty(placeholder))
                {
                    currentText = placeholder;
                }
                else if (localizedString != null)
                {
                    currentText = localizedString;
                }
            }
            else if (localizedString != null)
            {
                currentText = localizedString;
            }

            return currentText;
        }
    }

    public UILabel label {
        get;
        private set;
    }
	
    /// <summary>
    /// Does nothing until the label has been found.
    /// </summary>
    public void UpdateLocalization() {    
        if (label != null) {
            if (fontProvider != null) {
				// The label's font is replaced on every refresh, and set to null when no provider
				// is assigned.
				label.trueTypeFont = fontProvider.GetFont();
			} else {
				label.trueTypeFont = null;
			}

            label.text = currentText;
        }
    }
	

	void Start() {
		label = gameObject.GetComponent<UILabel>();
	}

	void OnEnable() {
		if (label == null) {
			// OnEnable runs before Start, so the label is fetched here first, or the first refresh
			// would find none.
			label = gameObject.GetComponent<UILabel>();
		}
		
		UpdateLocalization();
	}

	protected void OnValidate() {
		// Re-applies the text and font as serialized fields change in the inspector.
		UpdateLocalization();
	}
}
