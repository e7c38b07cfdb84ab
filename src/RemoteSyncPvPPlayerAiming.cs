/*
 * Turns the spine and chest after animation so that the weapon line passes through the aim target.
 * The weapon line is a ray from the correction source along its forward axis. AimTo only stores
 * the target. InitAimingSource must run before the first LateUpdate, because LateUpdate reads the
 * source. Spine runs first and turns only about the vertical axis. Chest then applies a full
 * rotation, measured from the already turned pose.
 */
using UnityEngine;

public class RemoteSyncPvPPlayerAiming : MonoBehaviour
{
    private Vector3 _target;
    private Transform _correctionSource;

    public Transform spine;
    public Transform chest;
    public Transform neck;

    public void InitAimingSource(Transform source)
    {
        _correctionSource = source;
    }

    public void AimTo(Vector3 target)
    {
        _target = target;
    }

    private void LateUpdate()
    {
        Spine();
        Chest();
    }

    private void Spine()
    {
        var claviclesToAim = _target - spine.position;
        var claviclesToCorrection = _correctionSource.position - spine.position;

        var coordDelta = claviclesToCorrection.sqrMagnitude - claviclesToAim.sqrMagnitude;
        // Solves t*t + 2*rayLength*t + coordDelta = 0 to find where the ray meets the sphere
        // around the bone whose radius is the target distance; coordDelta at or below zero keeps
        // the root real and not negative. Example: bone at origin, target (0,0,10), source (0,0,1)
        // facing +z gives coordDelta -99 and hitLength sqrt(100)-1 = 9, so the intersection equals
        // the target and no turn is applied.
        if (coordDelta <= 0)
        {
            var ray = _correctionSource.rotation * Vector3.forward;
            var rayLength = Vector3.Dot(claviclesToCorrection, ray);
            var hitLength = Mathf.Sqrt(rayLength * rayLength - coordDelta) - rayLength;


            var intersection = _correctionSource.position + hitLength * ray;
            var claviclesToIntersection = intersection - spine.position;

            // Both directions are flattened onto the horizontal plane, so this step only yaws the
            // spine.
            var aimPoint = Quaternion.LookRotation(Vector3.ProjectOnPlane(claviclesToAim, Vector3.up));
            var correctionPoint = Quaternion.LookRotation(Vector3.ProjectOnPlane(claviclesToIntersection, Vector3.up));

            var angularDiff = aimPoint * Quaternion.Inverse(correctionPoint);
            
            spine.rotation = angularDiff * spine.rotation;
        }
    }

    private void Chest()
    {
        var claviclesToAim = _target - chest.position;
        var claviclesToCorrection = _correctionSource.position - chest.position;

        var coordDelta = claviclesToCorrection.sqrMagnitude - claviclesToAim.sqrMagnitude;
        if (coordDelta <= 0)
        {
            var ray = _correctionSource.rotation * Vector3.forward;
            var rayLength = Vector3.Dot(claviclesToCorrection, ray);
            var hitLength = Mathf.Sqrt(rayLength * rayLength - coordDelta) - rayLength;

            var intersection = _correctionSource.position + hitLength * ray;
            var claviclesToIntersection = intersection - chest.position;

            var aimPoint = Quaternion.LookRotation(claviclesToAim);
            var correctionPoint = Quaternion.LookRotation(claviclesToIntersection);

            var angularDiff = aimPoint * Quaternion.Inverse(correctionPoint);

            chest.rotation = angularDiff * chest.rotation;
            // The neck gets the inverse turn, which cancels the chest correction for the neck when
            // the neck inherits the chest's rotation.
            neck.rotation = Quaternion.Inverse(angularDiff) * neck.rotation;
        }
    }
}
