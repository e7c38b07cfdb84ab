/*
 * Base page for clan war field screens. It keeps one ClanWarsMemberInfo plate per clan member in a
 * scroll grid and drives a child FieldVisualController for the field view. Awake runs Restart and
 * subscribes to clan-state changes, power changes and player-change messages, all of which end in
 * UpdateClanMembersList; OnDestroy removes those subscriptions. The member list reuses plates
 * keyed by player id, names each plate by its list position, and removes plates for players no
 * longer in the clan. Subclasses customise it by overriding IsWarPlate, Restart, Clear and the
 * selection hooks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Zenmetor.ContractKiller3.ClanWars.Visual
{
    public class ClanWarFieldPageContent : MonoBehaviour, MessageClanPlayerChanged.ISubscriber
    {
        const string MEMBER_INFO_PREFAB = "ClanWars/Prefabs/MemberInfo";

        /// <summary>
        /// Each access re-reads the environment, so these always give the current rules and clan
        /// state.
        /// </summary>
        protected static Game.ClientClanWarRules _warRules {
            get {
                return Env.clan.warRules;
            }
        }

        protected static Model.ClanState _clanState {
            get {
                return Env.clan.rules.GetClanState();
            }
        }

        public UIGrid membersList;
        public UIScrollView membersListScroll;

        public LabelLocalization myClanNameLabel;

        /// <summary>
        /// Set after Start's first fill. OnEnable checks it to avoid a second rebuild, since Unity
        /// calls OnEnable before Start.
        /// </summary>
        protected bool _started = false;

        /// <summary>
        /// Keyed by player id and replaced on every list update so departed members drop out.
        /// </summary>
        protected Dictionary<string, ClanWarsMemberInfo> _memberInfoByPlayerId = new Dictionary<string, ClanWarsMemberInfo>();

        protected FieldVisualController _visual;

        ScrollViewAutoScroll _scrollTo;

        protected virtual void Awake()
        {
            _scrollTo = membersListScroll.GetComponent<ScrollViewAutoScroll>();

            Restart();

            // Subscribed in Awake and removed only in OnDestroy, so the list keeps updating while
            // the page is disabled.
            Env.clan.clanStateUpdated += UpdateClanMembersList;
            Env.play.attackPowerChanged += UpdateClanMembersList;
            Env.play.basePowerChanged += UpdateClanMembersList;
            Env.play.supportDronePowerChanged += UpdateClanMembersList;

            GameMessenger.Get<MessageClanPlayerChanged>().Subscribe(this);
        }

        protected virtual void OnEnable()
        {
            if (_started) {
                UpdateClanMembersList();
            }

            Env.clan.TryToShowClanWarTrophiesReward();
        }

        protected virtual void OnDisable()
        {

        }
        protected virtual void Start()
        {
            UpdateClanMembersList();
            _started = true;
        }

        protected virtual void OnDestroy()
        {
            Env.clan.clanStateUpdated -= UpdateClanMembersList;
            Env.play.attackPowerChanged -= UpdateClanMembersList;
            Env.play.basePowerChanged -= UpdateClanMembersList;
            Env.play.supportDronePowerChanged -= UpdateClanMembersList;

            GameMessenger.UnsubscribeFromAll(this);
        }

        public void ScrollToMemberInfoPlate(Transform tr)
        {
            if (_scrollTo != null) {
                _scrollTo.ScrollTo(tr);
            }
        }

        /// <summary>
        /// Does nothing outside a clan. Clear runs before subscribing, so a repeated Restart
        /// removes the previous selectedCellChanged handler instead of adding a second one.
        /// </summary>
        protected virtual void Restart()
        {
            if (!Env.clan.rules.IsInClan()) {
                return;
            }

            if (_visual == null) {
                // Looked up once among the children, inactive ones included.
                _visual = gameObject.GetComponentsInChildren<FieldVisualController>(true).FirstOrDefault();
            }
            Clear();
            _visual.selectedCellChanged += OnSelectedCellChanged;
            _visual.Init();
            _visual.UpdateView();
            myClanNameLabel.nonLocalizedText = _clanState.name;
        }

        protected virtual bool IsWarPlate()
        {
            return false;
        }

        protected virtual void OnSelectedCellChanged(CellGui prev, CellGui current)
        {
            
        }

        protected virtual void OnSelectMemberInfoPlate(ClanWarsMemberInfo info)
        {
        }

        protected virtual void Clear()
        {
            if (_visual != null) {
                _visual.Clear();
                _visual.selectedCellChanged -= OnSelectedCellChanged;
            }
        }

        protected void UpdateClanMember(Model.ClanMemberState member, Transform parent, int i)
        {
            ClanWarsMemberInfo info;
            // Reuses the player's plate if one exists; otherwise a new plate is created from the
            // prefab, its draw calls are built immediately, and it is registered.
            _memberInfoByPlayerId.TryGetValue(member.player_info.playerId, out info);

            if (info == null) {

                info = UIElement.CreateNGUI<ClanWarsMemberInfo>(MEMBER_INFO_PREFAB, parent);
                UIUtil.ImmediatelyCreateDrawCalls(info.gameObject, true);
                _memberInfoByPlayerId.Add(member.player_info.playerId, info);
            }
            info.Init(member, IsWarPlate(), OnSelectMemberInfoPlate);
            // The name is the two-digit list position (index 3 gives "03"); OnClanPlayerChanged
            // compares against it to detect moved members.
            info.name = string.Format("{0:D2}", i);
        }

        public virtual void OnClanPlayerChanged(string playerId)
        {
            ClanWarsMemberInfo info;
            _memberInfoByPlayerId.TryGetValue(playerId, out info);

            // When the plate exists and the member is still at the same index, only that plate is
            // refreshed. A new, removed or reordered member triggers a full rebuild.
            if (info != null && info.gameObject.name == Env.clan.rules.state.members.FindIndex(m => m.player_info.playerId == playerId).ToString("D2")) {
                info.UpdateView();
            }
            else {
                UpdateClanMembersList();
            }
        }

        protected void UpdateClanMembersList()
        {
            if (!Env.clan.rules.IsInClan()) {
                return;
            }

            HashSet<string> playerIds = new HashSet<string>(_clanState.members.ConvertAll(m => m.player_info.playerId));
            Transform membersTr = membersList.transform;

            //members
            int i = 0;
            foreach (var member in _clanState.members) {
                UpdateClanMember(member, membersTr, i);
                i++;
            }

            //remove outdated 
            var aliveMembers = new Dictionary<string, ClanWarsMemberInfo>();
            // Kept plates go into a new dictionary because a Dictionary can't be changed while it
            // is being enumerated.
            foreach (var memberInfoPair in _memberInfoByPlayerId) {
                if (!playerIds.Contains(memberInfoPair.Key)) {
                    memberInfoPair.Value.Remove();
                }
                else {
                    aliveMembers.Add(memberInfoPair.Key, memberInfoPair.Value);
                }
            }

            _memberInfoByPlayerId = aliveMembers;

            UIUtil.UpdateScrollAndGrid(membersListScroll, membersList);

            // On the first fill, called from Start, draw calls for the whole scroll view are also
            // built immediately.
            if (!_started) {
                UIUtil.ImmediatelyCreateDrawCalls(membersListScroll.gameObject, true);
            }
        }

        public void OnStopWarClicked()
        {

        }
    }
}
