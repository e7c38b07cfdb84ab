/*
 * Switches between Normal and Elite chapter modes, driven by a scroll bar or a toggle. SelectMode
 * is the single path for a change: it broadcasts the currency mode, updates visuals through
 * ActivateMode, and calls the stored callback and any one-time handler. Init localizes the mode
 * names and selects Normal before storing the callback and setting _initialized. This makes the
 * first selection always apply its visuals, even when Normal would otherwise look unchanged.
 * Toggle flips the mode, and OnValueChanged maps the scroll bar position to a mode.
 */
using System;
using UnityEngine;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3
{
  public class PVEModeSwitcher : MonoBehaviour
  {
    [Serializable]
    public class ModeData
    {
      public ChapterMode mode;
      public Color activeLabelColor;
      public Color inactiveLabelColor;
      public LabelLocalization modeName;
      public string modeNameLid;
      [Range(0.0f, 1.0f)]
      public float scrollBarValue;
      public Color widgetsColor;
      public UISprite glowSprite;

      public bool flipSpritesHorizontally;
    }

    public ModeData[] modesData = new ModeData[2];
    public UIWidget[] widgetsToColor = new UIWidget[0];
    public UISprite[] spritesToFlipHorizontally = new UISprite[0];

    public UIScrollBar scrollbar;
    public Collider toggleCollider;
    public GameObject blocker;

    /// <summary>
    /// Starts as Elite and uninitialized, so the first SelectMode always goes through.
    /// </summary>
    private ChapterMode _currentMode = ChapterMode.Elite;
    private Action<ChapterMode> _onChangeMode;

    private bool _initialized;

    private Action<ChapterMode> _oneTimeChangeHandler;
    private bool _shouldCallOriginalHandler;

    private Action<ChapterMode> _oneTimeToggleHandler;

    public ChapterMode currentMode
    {
      get { return _currentMode; }
    }

    public void Activate(bool activate)
    {
      scrollbar.enabled = activate;
      toggleCollider.enabled = activate;
    }

    public void Init(Action<ChapterMode> onChangeMode)
    {
      for (int i = 0; i < modesData.Length; ++i)
        modesData[i].modeName.nonLocalizedText = Zenmetor.Localization.Strings.GetString(modesData[i].modeNameLid);
      
      SelectMode(ChapterMode.Normal);
      _onChangeMode = onChangeMode;
      _initialized = true;
    }
    
    // Returns whether mode was actually changed
    public bool SelectMode(ChapterMode mode)
    {
      // Sent on every call, even when the mode is unchanged and the method returns early.
      GameMessenger.Get<MessageCurrencyMode>().Send( mode == ChapterMode.Elite ? MessageCurrencyMode.Mode.Elite : MessageCurrencyMode.Mode.Regular);
      // After Init, selecting the current mode again is a no-op that returns false.
      if (_currentMode == mode && _initialized)
        return false;
      
      _currentMode = mode;
            
      ActivateMode(mode);

      // While a one-time handler is pending, the regular callback runs only if SetOneTimeHandler
      // asked for it. The one-time handler then runs once and is cleared.
      bool shouldCallOriginalHandler = _oneTimeChangeHandler == null || _shouldCallOriginalHandler;
      if (shouldCallOriginalHandler)
        LangUtils.InvokeEvent(_onChangeMode, _currentMode);

      if (_oneTimeChangeHandler != null)
      {
        _oneTimeChangeHandler(_currentMode);
        _oneTimeChangeHandler = null;
      }

      return true;
    }

    public void Toggle()
    {
      // (value + 1) % 2 alternates between underlying values 0 and 1.
      SelectMode((ChapterMode) (((int) _currentMode + 1) % 2));
      
      // Runs after SelectMode whatever it returned, then is cleared, so it fires on one toggle
      // only.
      if (_oneTimeToggleHandler != null)
      {
        _oneTimeToggleHandler(_currentMode);
        _oneTimeToggleHandler = null;
      }
    }
    
    public void OnValueChanged()
    {
      // A value above 0.5 means Elite; 0.5 or below means Normal.
      ChapterMode newMode = (scrollbar.value - 0.5f) > 0 ? ChapterMode.Elite : ChapterMode.Normal;
      if (!SelectMode(newMode))
        return;
    }

    public void SetOneTimeHandler(Action<ChapterMode> handler, bool shouldCallOriginalHandler)
    {
      _oneTimeChangeHandler = handler;
      _shouldCallOriginalHandler = shouldCallOriginalHandler;
    }

    public void SetOneTimeToggleHandler(Action<ChapterMode> handler)
    {
      _oneTimeToggleHandler = handler;
    }

    private void ActivateMode(ChapterMode newMode)
    {
      for (int i = 0; i < modesData.Length; ++i)
      {
        ModeData modeData = modesData[i];

        if (modeData.mode == newMode)
        {
          // Snaps the scroll bar to the configured value for the selected mode.
          scrollbar.value = modeData.scrollBarValue;
          modeData.modeName.label.color = modeData.activeLabelColor;
          modeData.modeName.label.effectStyle = UILabel.Effect.Shadow;

          for (int j = 0; j < widgetsToColor.Length; ++j)
            widgetsToColor[j].color = modeData.widgetsColor;

          for (int j = 0; j < spritesToFlipHorizontally.Length; ++j)
            spritesToFlipHorizontally[j].flip = modeData.flipSpritesHorizontally? UISprite.Flip.Horizontally: UISprite.Flip.Nothing;
          
          modeData.glowSprite.enabled = true;
        }
        else
        {
          modeData.modeName.label.color = modeData.inactiveLabelColor;
          modeData.modeName.label.effectStyle = UILabel.Effect.None;

          modeData.glowSprite.enabled = false;
        }
      }
    }
  }
}
