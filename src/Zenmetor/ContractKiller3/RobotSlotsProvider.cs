/*
 * Backs the robot slot screens with data from Env.play.reference and the server-side robot rules.
 * It looks up slot and robot refs, names, power, tier, icons and banners for a slot's equipped
 * robot, and it carries out slot changes and equips. Init caches the slot refs and the owned robot
 * ids once, and it must run before the slot and change members are used. Change remembers the
 * selected slot and raises changeItemRequested and slotSelected; Equip then places a robot in that
 * slot, raises slotUpdated for each affected slot and clears the selection.
 */
namespace Zenmetor.ContractKiller3
{
   using Zenmetor.ContractKiller3.Game;
   using Zenmetor.ContractKiller3.Model;
   using Zenmetor.Localization;
   using Zenmetor.StringInterning;
   using System;
   using System.Collections.Generic;
   using System.Linq;
   using UnityEngine;

   public class RobotSlotsProvider : RobotSelectionPlate.IModel, RobotSlotPlate.IModel, RobotSlotsScreen.IModel
   {
      // events
      public event Action<InternedString> changeItemRequested = delegate { };
      /// <summary>
      /// Like changeItemRequested, these events start with an empty delegate, so they can be raised
      /// without a null check.
      /// </summary>
      public event Action<InternedString> slotSelected = delegate { };
      public event Action<InternedString> slotUpdated = delegate { };

      // fields
      private List<InternedString> _ownedRobots;
      /// <summary>
      /// Slot chosen by Change and consumed by Equip; it is empty when nothing is selected.
      /// </summary>
      private InternedString _selectedSlot;
      private bool _initialized;
      private Dictionary<InternedString, RobotSlotRef> _slots;

      public void Init()
      {
         // Later calls return at once, so _ownedRobots is a list copied on the first call and
         // later changes to owned robots are not reflected.
         if (_initialized) return;

         // ToDictionary throws if two slot refs share an id.
         _slots = _reference.GetAll<RobotSlotRef>().ToDictionary(s => s.id);
         _ownedRobots = _robotRules.GetOwnedRobots().Select(i => (InternedString)i).ToList();

         _initialized = true;
      }

      /// <summary>
      /// When true, Equip updates only the local rules and does not send ClientRobotRules.Equip.
      /// </summary>
      public bool SkipCommandWhileEquippingRobot { get; set; }

      public InternedString GetSelectedSlotId()
      {
         return _selectedSlot;
      }

      public void OpenStore()
      {
         ScreensManager.Instance.SwitchTo<StoreScreen>(screen => StoreScreen.SetupAsDefault("robots"));
      }

      #region Power

      /// <summary>
      /// Averages the shown power over all equipped robots and formats it short; for example, 100
      /// and 250 give 175. With nothing equipped it returns null rather than zero.
      /// </summary>
      public string GetPower()
      {
         long powerSum = 0;
         int count = 0;
         foreach (string i in _robotRules.GetEquippedRobots())
         {
            powerSum += Env.play.GetShownPower(GetRobotRef(i));
            ++count;
         }

         return count > 0 ? UIUtil.ToShortString((float)powerSum / count) : null;
      }

      /// <summary>
      /// Uses the same averaging as GetPower, but with Env.play.GetMaxPower.
      /// </summary>
      public string GetMaxPower()
      {
         long powerSum = 0;
         int count = 0;
         foreach (string i in _robotRules.GetEquippedRobots())
         {
            powerSum += Env.play.GetMaxPower(GetRobotRef(i));
            ++count;
         }

         return count > 0 ? UIUtil.ToShortString((float)powerSum / count) : null;
      }

      #endregion

      #region Slots

      public InternedString GetEquippedRobotId(InternedString slotId)
      {
         return _robotRules.GetEquippedRobot(slotId);
      }

      public IEnumerable<InternedString> GetSlotsIds()
      {
         return _slots.Keys;
      }

      public IEnumerable<InternedString> GetAvailableRobotsIds()
      {
         return _ownedRobots;
      }

      /// <summary>
      /// Follows the slot ref's requiredMission to its chapter_ref and passes the localized
      /// lid_episode into LID_SLOT_LOCKED_BY_REGION_PARAM.
      /// </summary>
      public string GetLockHint(InternedString slotId)
      {
         //Get the name of the region, so we can tell them how to unlcok it
         string localizedRegionName = Strings.GetString(_reference.Get<RobotSlotRef>(slotId).requiredMission.chapter_ref.lid_episode);
         return Strings.GetStringFormat("LID_SLOT_LOCKED_BY_REGION_PARAM", localizedRegionName);
      }

      public string GetAvailableHint(InternedString slotId)
      {
         return Strings.GetString("LID_SLOT_AVAILABLE");
      }

      public string GetName(InternedString slotId)
      {
         return Strings.GetString(_reference.Get<RobotSlotRef>(slotId).name);
      }

      public long GetPower(InternedString slotId)
      {
         return GetRobotPower(_robotRules.GetEquippedRobot(slotId));
      }

      public float GetTier(InternedString slotId)
      {
         return GetRobotTier(_robotRules.GetEquippedRobot(slotId));
      }

      public bool IsLocked(InternedString slotId)
      {
         return !_robotRules.IsSlotUnlocked(slotId);
      }

      public Zenmetor.AOps.IFunc<GameObject> GetIcon(InternedString slotId)
      {
         return GetRobotIcon(_robotRules.GetEquippedRobot(slotId));
      }

      public Zenmetor.AOps.IFunc<GameObject> GetBanner(InternedString slotId)
      {
         InternedString robotId = _robotRules.GetEquippedRobot(slotId);
         // An empty slot has no banner and returns null, as GetRobotIcon does.
         if (InternedString.IsNullOrEmpty(robotId))
         {
            return null;
         }

         RobotRef robotRef = GetRobotRef(robotId);
         return Env.dlc.dlc.LoadAndInstantiate(robotRef.pack_id, robotRef.storeBannerPrefab);
      }

      public void Change(InternedString slotId)
      {
         // With no owned robots there is nothing to pick, so the robot store opens instead and no
         // slot is selected.
         if (_ownedRobots.Count == 0)
         {
            OpenStore();
            return;
         }

         _selectedSlot = slotId;
         changeItemRequested(slotId);
         slotSelected(slotId);
      }

      public void Upgrade(InternedString slotId)
      {
         string robot = _robotRules.GetEquippedRobot(slotId);
         // Opens the robots store and, after it updates, selects the store item of the robot in
         // this slot.
         ScreensManager.Instance.SwitchTo<StoreScreen>(screen => StoreScreen.SetupAsDefault("robots"),
            screen => screen.SelectStoreItemAfterUpdate(Env.play.GetStoreItemFor(robot).id));
      }

      #endregion

      #region Robots

      public void Equip(InternedString robotId)
      {
         // Needs both a robot id and a slot selected through Change; otherwise nothing happens and
         // no event fires.
         if (InternedString.IsNullOrEmpty(robotId) || InternedString.IsNullOrEmpty(_selectedSlot))
         {
            return;
         }

         if (!SkipCommandWhileEquippingRobot)
         {
            ClientRobotRules.Equip(robotId, _selectedSlot);
         }

         // Read before EquipInSlot, because afterwards the robot's slot is the selected one.
         // Reading it first lets the slot the robot leaves be refreshed too.
         RobotSlotRef prevSlot = _robotRules.GetSlotRefByRobot(robotId);

         _robotRules.EquipInSlot(robotId, _selectedSlot);

         if (prevSlot != null)
         {
            slotUpdated(prevSlot.id);
         }
         slotUpdated(_selectedSlot);
         // Clearing the selection and raising slotSelected with null tells listeners that no slot
         // is selected any more.
         _selectedSlot = (string)null;
         slotSelected((string)null);
      }

      public bool IsRobotSelected(InternedString robotId)
      {
         return false;
      }

      public string GetRobotName(InternedString robotId)
      {
         return !InternedString.IsNullOrEmpty(robotId) ? Strings.GetString(GetRobotRef(robotId).lid) : string.Empty;
      }

      public long GetRobotPower(InternedString robotId)
      {
         return !InternedString.IsNullOrEmpty(robotId) ? Env.play.GetShownPower(GetRobotRef(robotId)) : 0;
      }

      public float GetRobotTier(InternedString robotId)
      {
         // Tier is the current evolve level plus one, so level 0 shows as tier 1; an empty id
         // gives 0.
         return !InternedString.IsNullOrEmpty(robotId) ? _robotRules.GetCurEvolveRef(robotId).level + 1 : 0;
      }

      public Zenmetor.AOps.IFunc<GameObject> GetRobotIcon(InternedString robotId)
      {
         if (InternedString.IsNullOrEmpty(robotId))
         {
            return null;
         }

         // The icon comes from the robot's store item, not from its RobotRef.
         StoreItemRef storeRef = Env.play.GetStoreItemFor(robotId);
         return Env.dlc.dlc.LoadAndInstantiate(
            storeRef.Get_icon_pack_id(),
            storeRef.Get_icon_small_path()
            );
      }

      #endregion

      private RobotRef GetRobotRef(InternedString robotId)
      {
         return _reference.Get<RobotRef>(robotId);
      }

      /// <summary>
      /// Both properties resolve through Env.play on every access, so they follow whatever Env.play
      /// holds at call time.
      /// </summary>
      private IReference _reference { get { return Env.play.reference; } }
      private Game.Server.RobotRules _robotRules { get { return Env.play.rules.GetRobotRules(); } }
   }
}
