/*
 * A hex cell view that picks a status prefab from the cell's status, or the edit-mode prefab, and
 * creates it under the scale-up animation's object. A new instance is only made when the prefab
 * path changes. Edit-mode Init keeps only a coord and looks the cell data up from the field rules.
 * Play-mode Init stores the cell data and subscribes to defender updates. An animated update plays
 * a half and a full turn, and the status is swapped when the half turn completes. ShowWithDelay
 * scales the cell in. Outside edit mode, Idle cells are hidden.
 */
using System;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model.ClanWars;
using Zenmetor.UIAnimation;
using UnityEngine;

namespace Zenmetor.ContractKiller3.ClanWars.Visual
{
    [RequireComponent(typeof(UIDragScrollView))]    
    public class CellGui : UIElement
        , ClanWarDefenderUpdatedMessage.ISubscriber
    {
        private const string availableStatus	= "ClanWars/Prefabs/HexStatuses/AvailableStatus";
        private const string fightStatus	    = "ClanWars/Prefabs/HexStatuses/FightStatus";
        private const string winStatus  		= "ClanWars/Prefabs/HexStatuses/WinStatus";
        private const string loseStatus	    	= "ClanWars/Prefabs/HexStatuses/LoseStatus";
        private const string defenderCellRegular= "ClanWars/Prefabs/HexStatuses/EditModeRegular";

        public Coord coord { get; private set; }

        /// <summary>
        /// Play-mode Init sets _cell. In edit mode it stays null, so the data is read from the
        /// rules at coord on each access.
        /// </summary>
        public ClanWarsCellData cell { get { return _cell ?? Env.clan.warRules.GetFieldRules()[coord]; } }

        /// <summary>
        /// True once a status is displayed; ShowWithDelay and AnimateNewSatus check it to decide
        /// between scaling in and flipping.
        /// </summary>
        public bool shown;
        public UIDragScrollView dragScroll;
        public UIAnimationScaleAbsolute scaleUpAnimation;
        public UIAnimationScaleAbsolute turnHalfAnimation;
        public UIAnimationScaleAbsolute turnFullAnimation;

        private ClanWarsCellData _cell;
        /// <summary>
        /// Filled once from the object's child animations in InitComponents, and stopped as a group
        /// by StopAnimations.
        /// </summary>
        private UIAnimationList _animations = new UIAnimationList(3);
        private bool _initialized;
        private bool _selected;
        private bool _editMode;
        private bool _defenderAssigned;
        
        private Transform _tr;

        private HexCellVisualStatus _currentStatus;
        /// <summary>
        /// The prefab path of the current status; UpdateViewInstant compares against it so the same
        /// status is not created again.
        /// </summary>
        private string _currentStatusPrefab;
        
        private IBridgesProvider _bridgesProvider;
        
        /// <summary>
        /// Gets or sets attached defender for this cell.
        /// </summary>
        public bool defenderAssigned
        {
            get
            {
                return _defenderAssigned;
            }
            set
            {
                // Setting the same value does nothing, which avoids a redraw.
                if(_defenderAssigned == value)
                {
                    return;
                }
                
                _defenderAssigned = value;
                UpdateViewInstant();
            }
        }
        
        /// <summary>
        /// Reset initialization status to re-initialize view with updated cell data.
        /// </summary>
        public void ResetInitialization()
        {
            // Without _initialized, UpdateViewInstant does nothing until Init runs again. The cell
            // is hidden and its status destroyed.
            _initialized = false;
            hidden = true;
            shown = false;
            
            RemoveCurrentStatus();
        }

        /// <summary>
        /// Inits edit mode cell view.
        /// </summary>
        /// <param name="scrollView">Scroll view, shoul be attached as neighbour</param>
        /// <param name="crd">Coordinate of cell in field matrix.</param>
        public void Init(UIScrollView scrollView, Coord crd,
            IBridgesProvider bridgesProvider)
        {
            _bridgesProvider = bridgesProvider;

            _initialized = true;
            // Edit mode always uses the edit-mode prefab and ignores the cell's status.
            _editMode = true;
            
            dragScroll.scrollView = scrollView;
            coord = crd;
            
            InitComponents();
            
            NGUITools.MarkParentAsChanged(gameObject);
            
            UpdateViewInstant();
        }

        /// <summary>
        /// Inits cell view.
        /// </summary>
        /// <param name="cellData">Cell data with status, defender and other information.</param>
        /// <param name="scrollView">Scroll view, shoul be attached as neighbour</param>
        public void Init(ClanWarsCellData cellData, UIScrollView scrollView,
            IBridgesProvider bridgesProvider)
        {
            _bridgesProvider = bridgesProvider;
            _cell = cellData;
            
            _initialized = true;
            
            _editMode = false;
            coord = cellData.ToCoord();
            
            dragScroll.scrollView = scrollView;
            
            InitComponents();
            UpdateViewInstant();
            
            NGUITools.MarkParentAsChanged(gameObject);
            
            // The subscription is undone in OnDestroy and OnDeactivate.
            GameMessenger.Get<ClanWarDefenderUpdatedMessage>().Subscribe(this);
            
            UpdateViewInstant();
        }
        
        public UIAnimation.UIAnimation AnimateNewSatus(float delaySec = 0.0f)
        {
            if(shown) { return UpdateView(false); }
            
            // Callbacks another caller attached to onAfterStart, such as fog updates, are cleared
            // before the cell scales in.
            scaleUpAnimation.onAfterStart = null;
            
            return ShowWithDelay(delaySec);
        }
        
        private void InitComponents()
        {
            if(_tr == null)
            {
                _tr = transform;
            }
            
            // Animations are gathered only once; later inits reuse the list.
            if(_animations.Count == 0)
            {
                _animations.PopulateFrom(gameObject);
            }
            
            shown = false;
            
            StopAnimations();
            
            scaleUpAnimation.onComplete = null;
            turnFullAnimation.onComplete = null;
            turnHalfAnimation.onComplete = null;
            // The half turn's completion redraws without stopping animations, so the new status
            // appears mid-flip while the full turn keeps playing.
            turnHalfAnimation.onComplete += () => UpdateViewInstant(false);
        }
        
        public UIAnimation.UIAnimation ShowWithDelay(float delay)
        {   
            // Returns null when the cell is already shown, so a caller adds no animation for it.
            if(shown) { return null; }
            
            shown = true;
            UpdateViewInstant();
            
            // The delay is set before ForcePlay so that this play uses it.
            scaleUpAnimation.delayAfterStart = delay;
            scaleUpAnimation.ForcePlay();

            return scaleUpAnimation;
        }
        
        /// <summary>
        /// Controls cell highlight.
        /// </summary>
        /// <param name="select">Select cell?</param>
        public void Select(bool select)
        {
            if(_selected == select)
            {
                return;
            }
            _selected = select;
            
            // In play mode a selected cell cannot drag the scroll view; in edit mode dragging
            // always stays on.
            dragScroll.enabled = _editMode || !select;
            
            if(_editMode)
            {
                UpdateViewInstant();
            }
        }
        
        public void SuppressBridges()
        {
            // Expects a current status to exist; the call is forwarded only if that status has a
            // bridges controller.
            if(_currentStatus.bridgesController != null)
            {
                _currentStatus.bridgesController.SuppressBridges();
            }
        }

        public void RestoreBridges()
        {
            if(_currentStatus.bridgesController != null)
            {
                _currentStatus.bridgesController.RestoreBridges();
            }
        }

        /// <summary>
        /// Updates view.
        /// </summary>
        /// <param name="instant">If set to <c>true</c> cell will be updated immediately, othervice it will play animation.</param>
        public UIAnimation.UIAnimation UpdateView(bool instant)
        {
            // Instant updates redraw at once. Animated updates flip only in edit mode or for a
            // status other than Available, and return turnFullAnimation so the caller can wait for
            // it. Available cells redraw at once and return null.
            UpdateVisibility();
            
            if(instant)
            {
                UpdateViewInstant();
            }
            else if(_editMode || (cell.status != CellStatus.Available))
            {
                StopAnimations();
                turnHalfAnimation.ForcePlay();
                turnFullAnimation.ForcePlay();
                turnHalfAnimation.SetFirstFrame();
                
                return turnFullAnimation;
            }
            else
            {
                UpdateViewInstant();
            }
            
            return null;
        }

        private void StopAnimations()
        {
            _animations.Stop();
            // Scale goes back to one because a stopped scale or turn animation can leave the cell
            // mid-scale.
            _tr.localScale = Vector3.one;
        }

        private void ActivateStatus(HexCellVisualStatus activeStatus)
        {
            if(activeStatus != null)
            {
                shown = true;
                activeStatus.Enable();
                activeStatus.Select(_selected);
            }
            else
            {
                // With no status, the cell counts as not shown, so a later ShowWithDelay can scale
                // it in.
                shown = false;
            }
        }

        private void InitStatus(HexCellVisualStatus status, IBridgesProvider bridgesProvider)
        {
            status.InitGui(this, bridgesProvider);
        }

        private void UpdateViewInstant()
        {
            UpdateViewInstant(true);
        }
        
        private void UpdateVisibility()
        {
            // Outside edit mode, only Idle cells are hidden.
            hidden = !(_editMode || cell.status != CellStatus.Idle);
        }

        private void RemoveCurrentStatus()
        {
            if(_currentStatus != null)
            {
                _currentStatus.Remove();
                _currentStatus = null;
            }
            _currentStatusPrefab = null;
        }
        
        /// <summary>
        /// Updates UI
        /// </summary>
        /// <param name="stopAnimations"> Should drop all animations </param>
        private void UpdateViewInstant(bool stopAnimations)
        {
            // Does nothing before Init or after ResetInitialization.
            if(!_initialized) { return; }
            
            if(stopAnimations)
            {
                StopAnimations();
            }
            
            UpdateVisibility();
            
            string statusPrefab = null;
            if(_editMode)
            {
                statusPrefab = defenderCellRegular;
            }
            else
            {
                // Idle maps to null. A status not listed here also leaves null, so the current
                // status is removed in both cases.
                switch(cell.status)
                {
                    case CellStatus.Idle:
                        statusPrefab = null;
                        break;
                    case CellStatus.Available:
                        statusPrefab = availableStatus;
                        break;
                    case CellStatus.Fight:
                        statusPrefab = fightStatus;
                        break;
                    case CellStatus.Win:
                        statusPrefab = winStatus;
                        break;
                    case CellStatus.Lose:
                        statusPrefab = loseStatus;
                        break;					
                }
            }
            
            // The same prefab keeps the existing instance; ActivateStatus below only enables it
            // again and reapplies the selection.
            if(statusPrefab != null && statusPrefab != _currentStatusPrefab)
            {
                RemoveCurrentStatus();
                
                _currentStatus = UIElement.CreateNGUI<HexCellVisualStatus>(statusPrefab, scaleUpAnimation.gameObject.transform);
                _currentStatusPrefab = statusPrefab;
                // ParentHasChanged is sent to every UIRect in the new status so the NGUI widgets
                // pick up their new parent.
                UIUtil.ExecuteAll<UIRect>(_currentStatus.gameObject, "ParentHasChanged");
                _currentStatus.InitGui(this, _bridgesProvider);
                _currentStatus.InitCoord(coord);
                AttachElement(_currentStatus);
            }
            else if(statusPrefab == null)
            {
                RemoveCurrentStatus();
            }
            
            ActivateStatus(_currentStatus);
            
            if(hidden)
            {
                StopAnimations();
            }
        }
        
        /// <summary>
        /// Message subscription.
        /// </summary>
        public void OnDefenderUpdated (string defenderId, Coord cellCoord)
        {
            // For example, when this cell's defender is reported on another coord, the cell
            // redraws to show the change. Updates about this same coord are ignored.
            if ((defenderId == _cell.defender.playerId) && !cellCoord.Equals(_cell.ToCoord()))
            {
                UpdateViewInstant();
            }
        }
        
        private void Awake()
        {
            dragScroll = gameObject.GetComponent <UIDragScrollView>();
        }

        private void OnDestroy()
        {
            GameMessenger.UnsubscribeFromAll(this);
        }

        protected override void OnDeactivate()
        {
            // Message via NGUI MonoBehaviour subscribtion is not enought, you have to unsubscribe from 
            // all events, otherwise objects which are never released will be accumulated in messanging system.
            GameMessenger.UnsubscribeFromAll(this);
            base.OnDeactivate();

            NGUITools.MarkParentAsChanged(gameObject);
            
            StopAnimations();

            // The status references are dropped, so the next redraw after reactivation creates the
            // status again.
            _currentStatus = null;
            _currentStatusPrefab = null;
        }
    }
}
