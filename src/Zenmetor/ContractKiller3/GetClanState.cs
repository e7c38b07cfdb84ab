/*
 * Actions that load clan data through the clan API: group attributes, the member list page by
 * page, the player's own clan, and clan metadata. GetClanStateWithMembersAction chains them.
 * GetMyGroupsAction finds the player's single clan; GetClanMembersAction then takes the clan name
 * from it and collects the members, after a one-frame wait and with up to three attempts. On
 * success the members and count are copied into the clan state from the group query; on failure
 * the failed step's error is kept. Each request carries its start time so that replies can be
 * matched to the run that sent them.
 */
using System;
using System.Collections.Generic;
using Zenmetor.ContractKiller3.Model;
using zenmetor.Telbeto;
using Zenmetor.Localization;

namespace Zenmetor.ContractKiller3
{
    public class GetClanAttributesAction : BaseTelbetoRequestAction<GetGroupAttributesResponse>
    {
        private readonly string _clanName;
        private readonly System.Collections.Generic.List<string> _attributes;
        public List<GroupAttribute> attributes;

        public List<string> attributeNames
        {
            get { return _attributes; }
        }

        /// <summary>
        /// Keeps the given list reference, and attributeNames returns that same list.
        /// </summary>
        public GetClanAttributesAction(string clanName, List<string> attributesNames)
        {
            _attributes = attributesNames;
            _clanName = clanName;
        }

        public override void Start()
        {
            base.Start();

            DateTime requestStartTime = _actionStartTime;

            Env.clan.API.GetGroupAttributes(_clanName, "clan", _attributes,
                (GetGroupAttributesMessage msg) =>
                {
                    OnResponseReceived(msg.response, requestStartTime);
                }, TIMEOUT);
        }
                
        protected override bool OnResponseAccepted(GetGroupAttributesResponse response)
        {
            // The response's attribute list is exposed unchanged; acceptance never fails here.
            attributes = response.attributes;
            return true;
        }
    }

    public class GetClanMembersAction : ClanStateBaseAction<GetPaginatedGroupMemberAttributesResponse>
    {
        private string _clanName;
        private GetMyGroupsAction _getMyGroupsAction;
        private int _page;
        private List<PlayerAndAttributes> _playersAndAttributes = new List<PlayerAndAttributes>();

        /// <summary>
        /// The clan name is taken from the other action's result only at Start, so both actions can
        /// be queued before that one has run.
        /// </summary>
        public GetClanMembersAction(GetMyGroupsAction action)
        {
            _getMyGroupsAction = action;
        }

        public GetClanMembersAction(string clanName)
        {
            _clanName = clanName;
        }

        public override void Start()
        {
            base.Start();

            if (_getMyGroupsAction != null && _getMyGroupsAction.clanState != null)
            {
                _clanName = _getMyGroupsAction.clanState.name;
            }
            // With no clan name, because the player has no clan or an empty name was given, the
            // action succeeds without sending any request.
            if (String.IsNullOrEmpty(_clanName))
            {
                Success();
                return;
            }
                       
            // Paging starts again from page 0 with a fresh list on every start.
            _page = 0;
            _playersAndAttributes = new List<PlayerAndAttributes>();

            DateTime requestStartTime = _actionStartTime;
            RecievePlayerAttributesByPage(_page, requestStartTime);
        }
        private void RecievePlayerAttributesByPage(int page, DateTime requestStartTime)
        {
            // The page size is the clan's maximum member count, so a clan within that limit fits
            // on one page.
            Env.clan.API.GetPaginatedGroupMemberAttributes(_clanName, "clan",
                                                           ClanMemberState.ATTRIBUTE_NAMES, page,
                                                           Env.play.rules.consts.ClanMembersCountMax,
                                                           (GetPaginatedGroupMemberAttributesMessage msg) =>
                                                               {
                                                                   OnResponseReceived(msg.response, requestStartTime);
                                                               }, TIMEOUT);
        }

        protected override void OnResponseReceived(GetPaginatedGroupMemberAttributesResponse response, DateTime requestStartTime)
        {
            // Replies from an earlier start, or that arrive after termination, are dropped.
            if (_actionStartTime != requestStartTime) 
                return;

            if (actionState == ActionState.Terminated)
                return;

            if (response.status == TelbetoResponseStatus.SUCCESS)
            {
                _playersAndAttributes.AddRange(response.playersAndAttributes);
                // Pages accumulate until the last one. With totalPages 3, pages 0, 1 and 2 are
                // requested in turn, and only the reply for page 2 reaches the base handler. A
                // failed page goes to the base handler at once.
                if ((response.totalPages - 1) > _page)
                {
                    _page++;
                    RecievePlayerAttributesByPage(_page, requestStartTime);
                    return;
                }
            }
            base.OnResponseReceived(response, requestStartTime);
        }

        /// <summary>
        /// The state is built from every accumulated page, not only from the final response.
        /// </summary>
        protected override bool OnResponseAccepted(GetPaginatedGroupMemberAttributesResponse response)
        {
            clanState = new ClanState();
            clanState.FillFrom(_playersAndAttributes, Env.play.reference);
            clanState.name = _clanName;
            return true;
        }
    }
    public class GetClanStateWithMembersAction : SuccessableActionSequence
    {
        private GetMyGroupsAction _getMyGroups;
        private GetClanMembersAction _getClanMembers;
        public string error;
        public GroupMetaData clanMetaData { get; private set; }
        public ClanState clanState;

        private GetClanStateWithMembersAction() { }

        public static GetClanStateWithMembersAction Create(IClanAPI api)
        {
            GetClanStateWithMembersAction action = new GetClanStateWithMembersAction();

            action._getMyGroups = new GetMyGroupsAction();
            action._getClanMembers = new GetClanMembersAction(action._getMyGroups);

            action.Add(action._getMyGroups);

            var retryAction = new SuccessableActionSequence();

            retryAction.Add(new WaitSuccessableAction(new ActionWait1Frame()));
            retryAction.Add(action._getClanMembers);

            // The wait-then-fetch sequence gets up to three attempts, with a one-frame wait before
            // each fetch.
            action.Add(new RetrySuccessableAction<SuccessableAction>(3, retryAction.ToSuccessableAction()));

            // When the player has no clan, clanState stays null and no members are copied.
            action.Complete += _ =>
            {
                if (action.success)
                {
                    action.clanState = action._getMyGroups.clanState;
                    if (action.clanState != null && action._getClanMembers.clanState != null)
                    {
                        action.clanState.members = action._getClanMembers.clanState.members;
                        action.clanState.members_count = action._getClanMembers.clanState.members_count;
                    }
                }
                else if (action.failedAction != null)
                {
                    action.error = action.failedAction.error;
                }
            };

            return action;
        }
    }
    public class GetMyGroupsAction : ClanStateBaseAction<GetMyGroupsResponse>
    {
        /// <summary>
        /// Restart throws; inside GetClanStateWithMembersAction only the member query sits under
        /// the retry wrapper.
        /// </summary>
        public override void Restart()
        {
            throw new InvalidOperationException("This action doesn't support restart");
        }

        public override void Start()
        {
            base.Start();

            DateTime requestStartTime = _actionStartTime;

            Env.clan.API.GetMyGroups("clan", m => OnResponseReceived(m.response, requestStartTime), TIMEOUT);
        }

        protected override bool OnResponseAccepted(GetMyGroupsResponse response)
        {
            // Zero groups succeeds with no clan, and exactly one group builds the clan state. More
            // than one group is rejected with an error that gives the count.
            if (response.groups.Count > 0)
            {
                if (response.groups.Count > 1)
                {
                    error = String.Format("Player joined {0} clans, but can join only to one", response.groups.Count);
                    return false;
                }
                clanState = ClanState.Create(response.groups[0]);
            }
            return true;
        }
    }
    public class GetMyGroupsMetadataAction : BaseTelbetoRequestAction<GetGroupsMetaDataResponse>
    {
        private readonly string _clanName;
        private readonly Action<GroupMetaData> _onSuccess;

        /// <summary>
        /// onSuccess is required because both success paths in this action call it.
        /// </summary>
        private GetMyGroupsMetadataAction(string clanName, Action<GroupMetaData> onSuccess)
        {
            if (onSuccess == null)
            {
                throw new ArgumentNullException("onSuccess");
            }
            _clanName = clanName;
            _onSuccess = onSuccess;
        }

        public static GetMyGroupsMetadataAction Create(string clanName, Action<GroupMetaData> onSuccess)
        {
            return new GetMyGroupsMetadataAction(clanName, onSuccess);
        }

        public override void Start()
        {
            base.Start();

            // Without a clan name the action completes as a success first and then reports null
            // metadata.
            if (String.IsNullOrEmpty(_clanName))
            {
                Success();
                _onSuccess(null);
                return;
            }

            var groups = new List<GroupDescriptor>
                {
                    new GroupDescriptor(_clanName, "clan")
                };

            // This request goes through Telbeto.Instance, not Env.clan.API.
            Telbeto.Instance.GetGroupsMetaData(groups, message => OnResponseReceived(message.response, _actionStartTime), TIMEOUT);
        }

        protected override bool OnResponseAccepted(GetGroupsMetaDataResponse response)
        {
            // Exactly one group must come back, because exactly one was requested.
            if (response.groups == null || response.groups.Count != 1)
            {
                error = "Empty or malformed clan metadata";
                return false;
            }

            var clanMetaData = response.groups[0];
            _onSuccess(clanMetaData);
            return true;
        }
    }
}
