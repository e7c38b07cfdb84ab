/*
 * Tracks incoming threats reported through GameMessenger and lights one HUD warning each frame.
 * Rocketeer aiming messages add or remove target points, and missile flight messages add or remove
 * flight rays. Each kind is split by its massive flag, and each threat is keyed by the object that
 * sent it. Update measures the protagonist's distance to every tracked threat and shows only the
 * most severe indicator within DangerRadius. Subscription happens in Start, and all subscriptions
 * are dropped in OnDestroy.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Zenmetor.ContractKiller3 {
public class DangerIndicator : MonoBehaviour,
    MessageRocketeerAimingStarted.ISubscriber, MessageRocketeerAimingFinished.ISubscriber,
    MessageMissileStartedFlight.ISubscriber, MessageMissileFinishedFlight.ISubscriber
{
    public UIWidget LowDangerIndicator;
    public UIWidget HighDangerIndicator;
    public UIWidget MassiveLowDangerIndicator;
    public UIWidget MassiveHighDangerIndicator;
    public float DangerRadius = 2f;

    /// <summary>
    /// Low threats are aiming points, compared by plain point distance; high threats are missile
    /// rays, compared by distance to the ray's line.
    /// </summary>
    private Dictionary<object, Vector3> _lowThreats = new Dictionary<object, Vector3>();
    private Dictionary<object, Ray> _highThreats = new Dictionary<object, Ray>();
    private Dictionary<object, Vector3> _massiveLowThreats = new Dictionary<object, Vector3>();
    private Dictionary<object, Ray> _massiveHighThreats = new Dictionary<object, Ray>();

    /// <summary>
    /// Subscribes in Start, so any message sent before this object's first frame is not recorded.
    /// </summary>
    void Start()
    {
        GameMessenger.Get<MessageRocketeerAimingStarted>().Subscribe(this);
        GameMessenger.Get<MessageRocketeerAimingFinished>().Subscribe(this);
        GameMessenger.Get<MessageMissileStartedFlight>().Subscribe(this);
        GameMessenger.Get<MessageMissileFinishedFlight>().Subscribe(this);
    }

    void OnDestroy()
    {
        GameMessenger.UnsubscribeFromAll(this);
    }

    void Update()
    {
        // With no protagonist the frame is skipped, and indicators keep whatever state the last
        // full frame left.
        if(!GameplayController.Present || GameplayController.PlayerController == null || GameplayController.PlayerController.Protagonist == null)
            return;

        var playerPosition = GameplayController.PlayerController.Protagonist.transform.position;

        // Checks run in severity order: massive high, massive low, high, then low. The first match
        // wins, so at most one indicator is active; for example, a nearby missile hides a
        // simultaneous nearby aiming warning.
        if (_massiveHighThreats.Any(threat => SqrDistanceBetween(threat.Value, playerPosition) <= DangerRadius * DangerRadius))
        {
            LowDangerIndicator.gameObject.SetActive(false);
            HighDangerIndicator.gameObject.SetActive(false);
            MassiveLowDangerIndicator.gameObject.SetActive(false);
            MassiveHighDangerIndicator.gameObject.SetActive(true);
        }
        else if (_massiveLowThreats.Any(threat => (threat.Value - playerPosition).sqrMagnitude <= DangerRadius * DangerRadius))
        {
            LowDangerIndicator.gameObject.SetActive(false);
            HighDangerIndicator.gameObject.SetActive(false);
            MassiveLowDangerIndicator.gameObject.SetActive(true);
            MassiveHighDangerIndicator.gameObject.SetActive(false);
        }
        else if (_highThreats.Any(threat => SqrDistanceBetween(threat.Value, playerPosition) <= DangerRadius * DangerRadius))
        {
            LowDangerIndicator.gameObject.SetActive(false);
            HighDangerIndicator.gameObject.SetActive(true);
            MassiveLowDangerIndicator.gameObject.SetActive(false);
            MassiveHighDangerIndicator.gameObject.SetActive(false);
        }
        else if (_lowThreats.Any(threat => (threat.Value - playerPosition).sqrMagnitude <= DangerRadius * DangerRadius))
        {
            LowDangerIndicator.gameObject.SetActive(true);
            HighDangerIndicator.gameObject.SetActive(false);
            MassiveLowDangerIndicator.gameObject.SetActive(false);
            MassiveHighDangerIndicator.gameObject.SetActive(false);
        }
        else
        {
            LowDangerIndicator.gameObject.SetActive(false);
            HighDangerIndicator.gameObject.SetActive(false);
            MassiveLowDangerIndicator.gameObject.SetActive(false);
            MassiveHighDangerIndicator.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Assigning by key means a repeated start for the same missile replaces its ray instead of
    /// adding a duplicate.
    /// </summary>
    public void OnMissileStartedFlight(object missile, Ray ray, bool massive)
    {
        if (massive)
            _massiveHighThreats[missile] = ray;
        else
            _highThreats[missile] = ray;
    }

    public void OnMissileFinishedFlight(object missile, bool massive)
    {
        // Removes the key from both dictionaries whatever the massive flag is, so the flag passed
        // here does not affect cleanup.
        _highThreats.Remove(missile);
        _massiveHighThreats.Remove(missile);
    }

    public void OnRocketeerAimingStarted(object rocketeer, Vector3 point, bool massive)
    {
        if (massive)
            _massiveLowThreats[rocketeer] = point;
        else
            _lowThreats[rocketeer] = point;
    }

    public void OnRocketeerAimingFinished(object rocketeer, bool massive)
    {
        // Like missile cleanup, removes from both low dictionaries regardless of the massive flag.
        _lowThreats.Remove(rocketeer);
        _massiveLowThreats.Remove(rocketeer);
    }

    /// <summary>
    /// The cross product's magnitude equals the perpendicular distance times the direction's
    /// length, and Unity's Ray keeps that direction normalized. The line is treated as infinite, so
    /// points behind the origin also count. For example, origin (0,0,0) with direction (1,0,0) and
    /// a player at (5,1.5,0) gives the cross product (0,0,1.5), which is 2.25 squared, within the
    /// default 2² = 4.
    /// </summary>
    private float SqrDistanceBetween(Ray ray, Vector3 point)
    {
        return Vector3.Cross(ray.origin - point, ray.direction).sqrMagnitude;
    }
}
}
