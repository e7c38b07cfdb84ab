/*
 * Gathers the small contracts used across the game: an A/B test resolver, actor behaviours for
 * motion, shooting, weapons and looking, node placement and travel, runtime reference patching,
 * camera states, first-person weapon animation, achievements, chat views, ammo, tutorial parts and
 * a team enum. Most of the actor interfaces expose one behaviour object as a property, so callers
 * reach that logic through the object that implements the interface. The character-level
 * interfaces narrow a base behaviour property to a concrete type, either with new or by declaring
 * it again.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

namespace Zenmetor.ABTesting{ public interface IABTestingResolver { ABTestingResolution Resolve(); } }
namespace Zenmetor.ContractKiller3
{
    /// <summary>
    /// A single getter that returns a rotation.
    /// </summary>
    public interface IRotationProvider { Quaternion GetRotation(); }
    /// <summary>
    /// MountTo takes the Transform to attach to. Drop takes no argument, so the implementer must
    /// remember its current mount.
    /// </summary>
    public interface ISelfMountingWeapon { void MountTo(Transform mount); void Drop(); }

    /// <summary>
    /// Three read-only vectors, so any values the provider holds cannot be changed through this
    /// interface.
    /// </summary>
    public interface ICameraDataProvider { Vector3 Position { get; } Vector3 Look { get; } Vector3 Scale { get; } }
}

namespace Zenmetor.Actor
{
    /// <summary>
    /// Unknown is explicitly 0, so a default or unset Team is Unknown; Player is 1 and Enemy is 2.
    /// </summary>
    public enum Team : int
    {
        Unknown = 0, // should be excluded from AI identification
        Player,
        Enemy
    }

    /// <summary>
    /// Groups the motion behaviour and the root motion under one actor.
    /// </summary>
    public interface IActorMotion
    {
        IMotionBehaviour motionBehaviour { get; } // Впринципе, это не обязательне. Т.к. можно обращаться непосредственно к behaviour
        IRootMotion rootMotion { get; }
    }

    public interface IActorShooting
    {
        IShootingBehaviour shootingBehaviour { get; }
    }

    public interface IActorWeapon
    {
        IWeaponBehaviour weaponBehaviour { get; }
    }

    public interface IActorLooking
    {
        ILookingBehaviour lookingBehaviour { get; }
    }

    public interface IMotionBehaviour
    {
        float moveSpeed { get; set; }
    }

    /// <summary>
    /// isShooting can be set from outside, while isReloading is read-only and changes only through
    /// StartReloading and the implementation. reloadedEvent carries no arguments.
    /// </summary>
    public interface IShootingBehaviour
    {
        bool isShooting { get; set; }
        event Action<bool, Actor> shootingStateChangedEvent;

        event Action reloadedEvent;
        bool isReloading { get; }
        void StartReloading();
    }

    public interface IWeaponBehaviour
    {
        /// <summary>
        /// The event carries two weapon values of the same type, so a handler must know the order
        /// the implementer uses.
        /// </summary>
        event Action<Destructible.IWeapon, Destructible.IWeapon> weaponChangedEvent;

        Destructible.IWeapon weapon { get; set; }
    }

    /// <summary>
    /// Direction and orientation come in two pairs, one plain and one for the pivot. Only the
    /// orientations can be set; the directions are read-only. RequireLooking and UnrequireLooking
    /// take no argument, so an implementation that counts requests needs the calls to be balanced.
    /// </summary>
    public interface ILookingBehaviour
    {
        Vector3 lookDirection { get; }
        Quaternion lookOrientation { get; set; }

        Vector3 lookDirectionPivot { get; }
        Quaternion lookOrientationPivot { get; set; }

        void RequireLooking();
        void UnrequireLooking();
    }

    /// <summary>
    /// Adds firing and reload control to the base weapon. shotInterval, reloadTime and dispersion
    /// are read-only floats, and CheckShotAbility returns a bool to test before MakeShot. Reloading
    /// is split into start, abort and finish, so an implementation must handle AbortReloading
    /// arriving between StartReloading and FinishReloading.
    /// </summary>
    public interface IAmmoWeapon : Destructible.IWeapon
    {
        float shotInterval { get; }
        float reloadTime { get; }
        float dispersion { get; }
        /// <summary>
        /// Сделать выстрел
        /// </summary>
        /// <param name="dir">Вектор орпеделяющый направление, с учетом дисперсии</param>
        void MakeShot(Vector3 dir, float damageMultiplier);
        bool CheckShotAbility();
        /// <summary>
        /// The ammo source is exposed read-only, so callers reach the count through this provider.
        /// </summary>
        ContractKiller3.IAmmoProvider ammoProvider { get; }

        void StartReloading();
        void AbortReloading();
        void FinishReloading();
    }

    public interface INavigation
    {
        /// <summary>
        /// The two overloads differ only by maxPointOffset, so an implementer must choose what the
        /// shorter overload uses for it.
        /// </summary>
        Vector3[] CalculatePath(Vector3[] cornerPoints, bool useNavMesh);
        Vector3[] CalculatePath(Vector3[] cornerPoints, bool useNavMesh, float maxPointOffset);
    }
}

namespace Zenmetor.CharacterActor
{
    /// <summary>
    /// The event carries a single int for each IK pass.
    /// </summary>
    public interface IAnimatorIK
    {
        event Action<int> animatorIKEvent;
    }

    /// <summary>
    /// Declares motionBehaviour again with the concrete type and without new. A class that
    /// implements this interface must then provide both this property and
    /// IActorMotion.motionBehaviour, and at least one of them needs an explicit implementation.
    /// </summary>
    public interface ICharacterMotion : Actor.IActorMotion
    {
        CharacterMotionBehaviour motionBehaviour { get; }
    }

    public interface ICharacterCrouching
    {
        CrouchingBehaviour crouchingBehaviour { get; }
    }

    public interface ICharacterAnimation
    {
        AnimationBehaviour animationBehaviour { get; }
    }

    /// <summary>
    /// Hides the base property with new and the concrete CharacterWeaponBehaviour type, so the
    /// class must also implement IActorWeapon.weaponBehaviour, usually explicitly.
    /// </summary>
    public interface ICharacterWeapon : Actor.IActorWeapon
    {
        new CharacterWeaponBehaviour weaponBehaviour { get; }
    }
}

namespace Zenmetor.ContractKiller3
{
    public interface IActorInRoom
    {
        RoomBehaviour roomBehaviour { get; }
    }

    public interface IActorPlaceable
    {
        INodePlacingBehaviour placingBehaviour { get; }
    }

    public interface IActorTraveler
    {
        ITravelingBehaviour travelingBehaviour { get; }
    }

    /// <summary>
    /// The index from GetRandomLocationIndex is a plain int, and GetLocation takes it together with
    /// the same group tag.
    /// </summary>
    public interface IGroupLocationProvider
    {
        int GetRandomLocationIndex(string groupTag);
        Location GetLocation(string groupTag, int index);
    }

    /// <summary>
    /// CurrentNode and TargetNode are read-only; only PlaceOnNode changes placement through this
    /// interface.
    /// </summary>
    public interface INodePlacingBehaviour
    {
        UnitNode CurrentNode { get; }
        UnitNode TargetNode { get; }

        /// <summary>
        /// Meta-command
        /// Used to manually place a unit into the preexisting node,
        /// Calling it while unit is traveling may lead to wierd results, so it is advised to use it as the world origin for the scene and units in it.
        /// Better not to use it at all :)
        /// </summary>
        void PlaceOnNode(UnitNode node);
    }

    /// <summary>
    /// Extends node placement, so a traveler also exposes CurrentNode, TargetNode and PlaceOnNode.
    /// The finish event passes a UnitNode to its handlers.
    /// </summary>
    public interface ITravelingBehaviour : INodePlacingBehaviour
    {
        event System.Action<UnitNode> travelFinishedEvent;

        /// <summary>
        /// Initiate unit's movement along the path to the target node,
        /// the movement is asynchronuous, and might be aborted by unit (for various reasons)
        /// </summary>
        /// <param name="targetNode">May not be null</param>
        /// <param name="speed">the movement speed (metres per second), must be positive</param>
        void MoveToNode(UnitNode targetNode, float speed);
    }

    /// <summary>
    /// A settable flag, so any caller can mark or unmark the node.
    /// </summary>
    public interface ISpawnNode
    {
        bool IsSpawn { get; set; }
    }

    /// <summary>
    /// A settable flag, so callers that share a node must agree on who sets and clears it.
    /// </summary>
    public interface IOccupiedNode
    {
        bool IsOccupied { get; set; }
    }

    /// <summary>
    /// A predicate over one node: an implementation answers with true or false for the node it is
    /// given.
    /// </summary>
    public interface INodeSpecification
    {
        bool IsSatisfied(UnitNode node);
    }
}
namespace Zenmetor.ContractKiller3
{
    /// <summary>
    /// Returns an array of idle actions for the node.
    /// </summary>
    public interface IIdleNodeProcessingInstructions
    {
        AI.Humanoid.IIdleActionDesc[] GetAvailableActions();
    }

    public interface IPlayerWeaponController
    {
        PlayerWeapon CurrentWeapon { get; }
    }
}

namespace Zenmetor.ContractKiller3
{
    /// <summary>
    /// Each processing step comes in two forms: one returns an IOperation that callers can watch
    /// through finished and exception, and an InRow form returns nothing. ParsePatchingSchedule
    /// reads an override from a Stream. GetPatchForProperty looks a patch up by interned id and
    /// property name.
    /// </summary>
    public interface IClientRuntimeReference : Model.IReference
    {
        PatchingSchedule<ReferencePatch> patchingSchedule { get; }
        
        Zenmetor.AOps.IOperation postLoadProcess();
        void PostLoadProcessInRow();

        Zenmetor.AOps.IOperation RefreshEntities();
        void RefreshEntitiesInRow();
        
        void ParsePatchingSchedule(System.IO.Stream xmlReferenceOverride);

        /// <summary>
        /// Keyed by the interned id together with the property name, so one entity can have a
        /// different patch for each property.
        /// </summary>
        PatchingSchedule<ReferencePatch>.OngoingPatch GetPatchForProperty(
            Zenmetor.StringInterning.InternedString id,
            string propertyName);

        void ResetReflectionCache();
    }
}
namespace Zenmetor.ContractKiller3
{
    /// <summary>
    /// SelectNodeSet picks a set for a room GameObject, SetLastRoomNodeSet records a set, and
    /// GetAllActiveSetGroups returns a List of the groups.
    /// </summary>
    public interface INodeSetSelector
    {
        UnitNodesSet SelectNodeSet(GameObject room);
        void SetLastRoomNodeSet(UnitNodesSet set);
        List<NodeSetsGroup> GetAllActiveSetGroups();
    }
}

namespace Zenmetor.ContractKiller3
{

    /// <summary>
    /// Show takes the callback to invoke when loading starts, so the strategy controls when loading
    /// begins.
    /// </summary>
    public interface ILoadingScreenStrategy
    {
        void Show(Action onStartLoading);
    }
}


namespace Zenmetor.ContractKiller3
{
    public interface ILevelRef
    {
        int level { get; set; }
    }

    public interface IUnitFromConfig
    {
        Model.DefensiveUnitRef GetConfigRef();
    }

    /// <summary>
    /// Adds an interned item id, a long XP requirement and a hidden check to the settable level.
    /// </summary>
    public interface IUpgradableLevelRef : ILevelRef
    {
        Zenmetor.StringInterning.InternedString item_id { get; set; }
        long xp_req { get; set; }
        bool Get_hidden();
    }
}



namespace Zenmetor.ContractKiller3
{
    /// <summary>
    /// The appear, disappear and zoom methods take an onComplete callback, which the caller uses to
    /// continue after the animation; ZoomInstant switches at once from a bool. Init and Cleanup
    /// bracket the behaviour's life, and Update has no parameters, so the owner decides when to
    /// call it.
    /// </summary>
    public interface IFirstPersonBehaviour
    {
        void Init();
        void Cleanup();
        void PlayShootAnim(ShotAnimationType type);
        void AppearWeapon(Action onComplete);
        void DissapearWeapon(Action onComplete);
        void ZoomInstant(bool stateInOut);
        void ZoomIn(Action onComplete);
        void ZoomOut(Action onComplete);
        void IdleWeapon();
        void Wound();
        void Update();
    }

    public interface IFirstPersonWeaponAttached : IFirstPersonBehaviour
    {
        Transform WeaponAttachment { get; }
    }
}


namespace Zenmetor.ContractKiller3
{
    /// <summary>
    /// Camera states are entered, updated and exited, and they can be checked with IsValid.
    /// GetTargetPosition takes a shift vector, and the two center methods work out a point from the
    /// nodes, or from the AIs or the nodes.
    /// </summary>
    public interface ICameraControlState
    {
        void UpdateControlling(bool playerControlling);

        bool IsValid();

        Vector3 GetTargetPosition(Vector3 shift);
        Vector3 GetTargetLook();
        float GetRunngingProgress();
        float GetShakingAngle();

        Vector3 CalculateNodesCenter();
        Vector3 CalculateAIsOrNodesCenter();

        void Enter();
        void Update();
        void Exit();
    }

}
namespace Zenmetor.ContractKiller3
{
    /// <summary>
    /// Hides the base shootingBehaviour with new and the concrete CharacterShootingBehaviour type,
    /// so the implementer must also supply the base property.
    /// </summary>
    public interface ICharacterShooting : Actor.IActorShooting
    {
        new CharacterShootingBehaviour shootingBehaviour { get; }
    }

    public interface ICharacterCovering
    {
        CoveringBehaviour coveringBehaviour { get; }
    }
}
// Required for identification of the player's entities
namespace Zenmetor.ContractKiller3
{
    /// <summary>
    /// NameLid is a read-only string.
    /// </summary>
    public interface IActorWithName
    {
        string NameLid { get; }
    }

    public interface IActorWithLevel
    {
        int Level { get; }
    }
}
namespace Zenmetor.ContractKiller3
{
    /// <summary>
    /// Store takes progress as a string for each type, GetProgress reads it back, and Reset clears
    /// the model.
    /// </summary>
    public interface IAchievementsModel
    {
        void Store(AchievementType type, string data);
        AchievementProgress GetProgress(AchievementType type);
        void Reset();
    }

    /// <summary>
    /// Authenticate reports its result through the success and failure callbacks, and
    /// IsAuthenticated can be checked afterwards. ReportProgress takes the achievement reference
    /// with a float percentage.
    /// </summary>
    public interface IAchievementsSender
    {
        void Authenticate(Action onSuccess, Action onFail);
        bool IsAuthenticated { get; }
        UnityEngine.SocialPlatforms.ILocalUser user { get; }
        void ReportProgress(Model.AchievementRef achievementRef, float percentage);
        void Reset();
        void Show();
    }
}

namespace Zenmetor.ContractKiller3
{
    /// <summary>
    /// Four parameterless events report the view's lifecycle, and it exposes a global channel and a
    /// clan channel. The notification methods push changes in clan state into the view.
    /// </summary>
    public interface IChatView
    {
        event Action OnShow;
        event Action OnHide;
        event Action OnCreate;
        event Action OnDispose;

        IChatChannelView GlobalChannelView { get; }
        IChatChannelView ClanChannelView { get; }

        bool InGlobalChat();

        void UpdatePlayerInClanStatus(bool playerInClan);
        void OnPlayerLeftNotification();
        void OnClanChangedNotification();
        void OnClanPlayerChanged(System.String playerId);
    }
}

namespace Zenmetor.ContractKiller3
{
    /// <summary>
    /// OnInput hands the view's input object to subscribers. SetMessages takes an IEnumerable of
    /// messages, and SetChannelBusyStatus toggles the busy state.
    /// </summary>
    public interface IChatChannelView
    {
        event Action<IChatMessageInput> OnInput;
        event Action OnRefresh;

        void SetMessages(IEnumerable<IChatMessage> messages);
        void SetChannelBusyStatus(bool busy);
    }
}

namespace Zenmetor.ContractKiller3
{
    /// <summary>
    /// Returns the modified damage, so callers must use the returned value.
    /// </summary>
    public interface IArmor
    {
        Destructible.DamageDescription ModifyDamage(Destructible.DamageDescription damage);
    }
}

namespace Zenmetor.ContractKiller3
{
    public interface ITargetable
    {
        TargetableBehaviour targetableBehaviour { get; }
    }
}
namespace Zenmetor.ContractKiller3
{
    /// <summary>
    /// Counts are longs. DecreaseAmmo takes the amount to remove, and AnyAmmoLeft returns a bool to
    /// test before shooting; lowAmmoEvent carries no arguments.
    /// </summary>
    public interface IAmmoProvider
    {
        event Action lowAmmoEvent;
        void DecreaseAmmo(long count);
        void Reload();
        bool AnyAmmoLeft();

        long ammoCurrent { get; }
        long ammoCapacity { get; }
    }
}
namespace Zenmetor.ContractKiller3
{
    /// <summary>
    /// Two settable long fusion values, one for the drone and one for the drone weapon.
    /// </summary>
    public interface IFusedItemRef
    {
        long fusion_value_for_drone { get; set; }
        long fusion_value_for_drone_weapon { get; set; }
    }

    /// <summary>
    /// Every method is keyed by Model.UpgradeType. GetValue returns a double, and
    /// IsInfinityParameter reports on its own whether the parameter counts as infinite.
    /// </summary>
    public interface IParameterInfoProvider
    {
        bool IsInfinityParameter(Model.UpgradeType parameter_type);

        double GetValue(Model.UpgradeType parameter_type);

        string GetLocalizedName(Model.UpgradeType parameter_type);

        string GetTitleLocalizedName(Model.UpgradeType parameter_type);
    }
}
namespace Zenmetor.ContractKiller3
{
    /// <summary>
    /// Succeed is read after Update, and Destroy ends the condition.
    /// </summary>
    public interface ITutorialStartCondition
    {
        bool Succeed { get; }
        void Update();
        void Destroy();
    }
}
namespace Zenmetor.ContractKiller3
{
    /// <summary>
    /// Activate and Deactivate take no arguments.
    /// </summary>
    public interface ITutorialEntity
    {
        void Activate();
        void Deactivate();
    }
}
namespace Zenmetor.ContractKiller3
{
    /// <summary>
    /// OverrideButtonHandler takes the callback to run when the button is pressed; GetFocusWidget
    /// returns the widget to focus.
    /// </summary>
    public interface ITutorialButton
    {
        UIWidget GetFocusWidget();
        void OverrideButtonHandler(Action onButtonPressed);
    }
}
namespace Zenmetor.ContractKiller3
{
    public interface ITutorialHUDProvider
    {
        TutorialHUD hud { get; }
    }
}
namespace Zenmetor.ContractKiller3
{
    /// <summary>
    /// Maps a string id to its localized text.
    /// </summary>
    public interface ITutorialLocalizer
    {
        string Localize(string id);
    }
}
