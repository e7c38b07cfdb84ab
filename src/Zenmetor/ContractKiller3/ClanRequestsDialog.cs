/*
 * Shows a paged list in one of two modes: join requests sent to the player's clan, or clan invites
 * the player has received. Each mode's Init method stores a page-drawing closure in
 * _actionDrawPage that captures its list and page size; RefreshPage clears the grid, calls the
 * closure for _numberOfPage, and lays the grid out again. Tapping a plate opens a profile or clan
 * overview dialog whose callback removes the handled item from the captured list, steps the page
 * back if it became empty, and sets _pageWasChanged, which Update picks up on a later frame to
 * redraw. When no items remain, or an invite was accepted, the dialog closes itself.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Zenmetor.Localization;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;
using Services;

namespace Zenmetor.ContractKiller3
{
    using Object = UnityEngine.Object;

    public class ClanRequestsDialog : ModalDialogContent
    {
        private const string   RESOURCE_PATH                           = "GUI/Menu/Prefabs/Clan/ClanRequestsDialog";
 
        private const string   CLAN_MEMBER_PLATE_PATH                  = "GUI/Menu/Prefabs/Clan/ClanRequestDialogMemberPlate";
        private const string   CLAN_INVITE_PLATE_PATH                  = "GUI/Menu/Prefabs/Clan/ClanRequestDialogInvitePlate";
        /// <summary>
        /// Grid cell heights for the two modes; each Init method sets UIGrid.cellHeight to the one
        /// matching its plate prefab.
        /// </summary>
        private const float    CLAN_MEMBER_PLATE_HEIGHT                = 80.0f;
        private const float    CLAN_INVITE_PLATE_HEIGHT                = 120.0f;
  
        public LabelLocalization   TitleLabel;
        public GameObject ClansListTopLabels;
        public GameObject MembersListTopLabels;
        public UIScrollView ScrollView;
        public UIGrid UIGrid;
        public GameObject PagesSwitch;
        public GameObject NextPage;
        public GameObject PrevPage;
        
        /// <summary>
        /// Set by whichever Init method ran; RefreshPage does nothing useful until one has assigned
        /// it.
        /// </summary>
        private Action<int> _actionDrawPage;
        /// <summary>
        /// Zero-based index of the page currently shown.
        /// </summary>
        private int _numberOfPage;
        
        /// <summary>
        /// Raised by the removal callbacks and consumed in Update, so the redraw runs on the update
        /// loop rather than inside another dialog's callback.
        /// </summary>
        private bool _pageWasChanged;
  
        private void Update()
        {
            if (_pageWasChanged)
            {
                _pageWasChanged = false;
                RefreshPage();
            }
        }

        public override bool IsScaleAnimationEnabled()
        {
            return false;
        }

        public static ClanRequestsDialog CreateRequestsDialog(IEnumerable<ClanJoinRequest> joinMembersRequests)
        {
            ClanRequestsDialog dialog = (ClanRequestsDialog)ModalDialog.CreateFrom(RESOURCE_PATH);
            dialog.Init();
            dialog.InitListRequestsToClan(joinMembersRequests.ToList());
            return dialog;
        }

        public static ClanRequestsDialog CreateRequestsOfClansDialog(IEnumerable<ClanInviteRequest> inviteRequests)
        {
            ClanRequestsDialog dialog = (ClanRequestsDialog)ModalDialog.CreateFrom(RESOURCE_PATH);
            dialog.Init();
            dialog.InitListClanInvites(inviteRequests.ToList());
            return dialog;
        }

        
        public void InitListRequestsToClan(List<ClanJoinRequest> joinMembersRequests)
        {
            ClansListTopLabels.SetActive(false);
            MembersListTopLabels.SetActive(true);
            
            UIGrid.cellHeight = CLAN_MEMBER_PLATE_HEIGHT;
            
            TitleLabel.nonLocalizedText = Strings.GetString("LID_LIST_OF_REQUESTS_TO_JOIN_THE_CLAN");

            // Page size comes from reference data and falls back to 20 when the key is absent.
            int maxMemberPlatesOnPage = RefUtils.GetIntOrDefault(Env.play.reference, "maxRequestPlatesOnPage", 20);
            _actionDrawPage = (page) =>
            {
                // Exclusive end index of the page: with 20 per page and 45 requests, page 1 covers
                // indices 20 to 39 (min of 40 and 45) and page 2 covers 40 to 44.
                int countPlatesOnPage = Math.Min((_numberOfPage + 1) * maxMemberPlatesOnPage, joinMembersRequests.Count);
                PrevPage.SetActive(_numberOfPage > 0);
                // Next is shown only while items remain past this page: 40 < 45 on page 1, but 60
                // is not below 45 on page 2.
                NextPage.SetActive((_numberOfPage + 1) * maxMemberPlatesOnPage < joinMembersRequests.Count);

                var positionNumber = 0;
                for (int i = page * maxMemberPlatesOnPage; i < countPlatesOnPage; i++)
                {
                    GameObject plate = Utils.LoadAndInstantiate(CLAN_MEMBER_PLATE_PATH);
                    Utils.PlaceUnderAndApplyLayer(plate, UIGrid.transform);
                    ClanMemberPlate memberPlate = plate.GetComponent<ClanMemberPlate>();
                    ClanJoinRequest joinRequest = joinMembersRequests[i];
                    // Each plate captures its own request, so the tap opens the profile for that
                    // request regardless of later list changes.
                    Action acceptRequestAction = () =>
                    {
                        PlayerProfileDialog.Create(joinRequest, LocalAcceptRequestAction);
                        return;
                        
                        void LocalAcceptRequestAction(ClanJoinRequest req)
                        {
                            // The list edited here is the same one the drawing closure reads, so
                            // the next redraw no longer includes the handled request.
                            joinMembersRequests.Remove(req);
                            if (joinMembersRequests.Count > 0)
                            {
                                // Steps back when the current page would start past the end: with
                                // 20 per page and 21 requests, removing the only item on page 1
                                // leaves 20, and 1 * 20 >= 20 moves the view to page 0.
                                if (_numberOfPage * maxMemberPlatesOnPage >= joinMembersRequests.Count)
                                {
                                    _numberOfPage--;
                                }
                                _pageWasChanged = true;
                            }
                            else
                            {
                                Destroy();
                            }
                        }
                    };
                    memberPlate.Init(joinRequest, ScrollView, acceptRequestAction, positionNumber);
                    positionNumber++;
                }
            };
            _numberOfPage = 0;
            
            RefreshPage();
        }

        public void InitListClanInvites(List<ClanInviteRequest> invitesRequests)
        {
            ClansListTopLabels.SetActive(true);
            MembersListTopLabels.SetActive(false);
            
            UIGrid.cellHeight = CLAN_INVITE_PLATE_HEIGHT;
            
            TitleLabel.nonLocalizedText = Strings.GetString("LID_LIST_OF_CLAN_INVITES");
            int maxClanPlatesOnPage = RefUtils.GetIntOrDefault(Env.play.reference, "maxInvitesPlatesOnPage", 20);
            _actionDrawPage = (page) =>
            {
                int countPlatesOnPage = Math.Min((_numberOfPage + 1) * maxClanPlatesOnPage, invitesRequests.Count);
                PrevPage.SetActive(_numberOfPage > 0);
                NextPage.SetActive((_numberOfPage + 1) * maxClanPlatesOnPage < invitesRequests.Count);

                var positionNumber = 0;
                for (var i = page * maxClanPlatesOnPage; i < countPlatesOnPage; i++)
                {
                    GameObject plate = Utils.LoadAndInstantiate(CLAN_INVITE_PLATE_PATH);
                    Utils.PlaceUnderAndApplyLayer(plate, UIGrid.transform);
                    JoinClanPlate clanPlate = plate.GetComponent<JoinClanPlate>();
                    ClanInviteRequest inviteRequest = invitesRequests[i];
                    Action tapCellAction = () =>
                    {
                        ClanOverviewDialog.Create(inviteRequest, LocalRemoveInviteAction);
                        return;
                        
                        void LocalRemoveInviteAction(ClanInviteRequest req, bool accept)
                        {
                            invitesRequests.Remove(req);
                            // Accepting an invite closes the whole list even if other invites
                            // remain, because the player now has a clan; a declined or vanished
                            // invite only redraws the list.
                            if (invitesRequests.Count > 0 && !accept)
                            {
                                if (_numberOfPage * maxClanPlatesOnPage >= invitesRequests.Count)
                                {
                                    _numberOfPage--;
                                }
                                _pageWasChanged = true;
                            }
                            else
                            {
                                Destroy();
                            }
                        }
                    };

                    clanPlate.Init(inviteRequest.clanState, ScrollView, tapCellAction, positionNumber);
                    positionNumber++;
                }
            };
            _numberOfPage = 0;
                
            RefreshPage();
        }
        
        /// <summary>
        /// No upper bound is checked here; the NextPage button is only active when more items exist
        /// past the current page.
        /// </summary>
        public void OnNextPage()
        {
            _numberOfPage++;
            RefreshPage();
        }

        public void OnPrevPage()
        {
            if (_numberOfPage > 0)
            {
                _numberOfPage--;
                RefreshPage();
            }
        }

        private void RefreshPage()
        {
            // The page switch is moved out of the grid first so that DestroyChildren does not
            // destroy it along with the old plates.
            Utils.PlaceUnderAndApplyLayer(PagesSwitch, transform);
            PagesSwitch.SetActive(false);
            UIGrid.transform.DestroyChildren();
            ScrollView.ResetPosition();
            _actionDrawPage.InvokeEvent(_numberOfPage);
            // It is put back under the grid after the new plates exist, so Reposition lays it out
            // together with them.
            Utils.PlaceUnderAndApplyLayer(PagesSwitch, UIGrid.transform);
            PagesSwitch.SetActive(true);
            UIGrid.Reposition();
            ScrollView.ResetPosition();
            ScrollView.UpdateScrollbars();
        }
    }
}
