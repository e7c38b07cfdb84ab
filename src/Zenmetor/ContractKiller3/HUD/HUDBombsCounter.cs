/*
 * Keeps a planted/total bombs label up to date for plant-bomb objectives. On gameplay load it
 * hides itself when the objective is of any other kind, and each bomb-planted message reformats
 * the label from the objective's counters.
 */
using UnityEngine;
using Zenmetor.Localization;

namespace Zenmetor.ContractKiller3.HUD
{
  [RequireComponent(typeof(UILabel))]
  public class HUDBombsCounter : MonoBehaviour, GameplayLoadedMessage.ISubscriber, Message.ISubscriber, MessageBombPlanted.ISubscriber
  {
    LabelLocalization _label;
    static string BOMBS_PLANTED_LID = "LID_BOMBS_PLANTED_COUNT";

    void Awake ()
    {
      _label = GetComponent<LabelLocalization>();
      GameMessenger.Get<MessageBombPlanted>().Subscribe(this);
      GameMessenger.Get<GameplayLoadedMessage>().Subscribe(this);
      // Adds a sample of the formatted string, filled with zeros, to the cacher's extra text so
      // that this label's string is included in the cache.
      GetComponent<LabelTextCacher>().AdditionalCacheText += Strings.GetStringFormat(BOMBS_PLANTED_LID, 0, 0);
    }

    void OnDestroy ()
    {
      GameMessenger.UnsubscribeFromAll (this);
    }

    public void OnGameplayLoaded ()
    {
      var objPlantBomb = GameplayController.ObjectiveController.Objective as ObjectivePlantBomb;
      if (objPlantBomb == null)
        gameObject.SetActive (false);
      else
        SetLabelValues (objPlantBomb.BombsPlanted, objPlantBomb.BombsTotalCount);
    }

    public void OnBombPlanted ()
    {
      // Precondition: the current objective is an ObjectivePlantBomb, as checked in
      // OnGameplayLoaded.
      var objPlantBomb = GameplayController.ObjectiveController.Objective as ObjectivePlantBomb;
      SetLabelValues (objPlantBomb.BombsPlanted, objPlantBomb.BombsTotalCount);
    }

    void SetLabelValues (int planted, int total)
    {
      _label.nonLocalizedText = Strings.GetStringFormat (BOMBS_PLANTED_LID, planted, total);
    }
  }
}
