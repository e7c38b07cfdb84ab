/*
 * Applies hit impulses and brief scripted twitches to a ragdoll made of eleven assigned
 * rigidbodies. InitialImpact and ConsequentImpact both pass through ImpactImpl. ImpactImpl uses
 * FindBone to turn an optional BodyPart into a rigidbody, scales a flattened hit push plus a
 * part-specific upward kick, and pushes the pelvis as well. InitialImpact also nudges the chest at
 * random and, for non-head hits, may start a coroutine. That coroutine overrides CharacterJoint
 * twist limits for a few seconds, then writes the saved limits back. Every body-part field must be
 * assigned before these calls run.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;

public class RagdollTweaker : MonoBehaviour {
    public Rigidbody Pelvis;
    public Rigidbody Chest;
    public Rigidbody Head;
    public Rigidbody LeftUpperArm;
    public Rigidbody RightUpperArm;
    public Rigidbody LeftForearm;
    public Rigidbody RightForearm;
    public Rigidbody LeftThigh;
    public Rigidbody RightThigh;
    public Rigidbody LeftCalf;
    public Rigidbody RightCalf;
    public Rigidbody RagdollRoot;

    /// <summary>
    /// Logger singleton named RagdollTweaker.Info, private to this class.
    /// </summary>
    private class Logger : LoggerSingleton<Logger> {
        public Logger() {
            SetLoggerName("RagdollTweaker.Info");
        }
    }

    /// <summary>
    /// Lists the eleven bones that FindBone and GetBodyPart map to and from the rigidbody fields. A
    /// null BodyPart is treated as Pelvis by the impact methods.
    /// </summary>
    public enum BodyPart {
        Pelvis = 0,
        Chest,
        Head,
        LeftUpperArm,
        RightUpperArm,
        LeftForearm,
        RightForearm,
        LeftThigh,
        RightThigh,
        LeftCalf,
        RightCalf,
    };

    void Start() {
    }
	
	/// <summary>
	/// On each frame the J key is held, adds a torque of 1 about world up to the chest in the
	/// default force mode.
	/// </summary>
	void Update () {
        if (Input.GetKey(KeyCode.J)) {
            Chest.AddTorque(Vector3.up * 1.0f);
        }
	}

    /// <summary>
    /// Enum-based test used by GetUpwardImpulse. The overload below compares rigidbody references
    /// instead.
    /// </summary>
    private bool IsACalf(BodyPart bodyPart) {
        return bodyPart == BodyPart.LeftCalf || bodyPart == BodyPart.RightCalf;
    }

    private bool IsACalf(Rigidbody bodyPart) {
        return bodyPart == LeftCalf || bodyPart == RightCalf;
    }

    /// <summary>
    /// Per-bone scale applied to every impact impulse. Limbs get small factors and the chest gets
    /// the full 1.0. Pelvis, or any body not matched here, falls through to 0.1.
    /// </summary>
    private float getForceMultiplier(Rigidbody bodyPart) {
        if (bodyPart == LeftCalf || bodyPart == RightCalf) {
            return 0.06f;
        } else if (bodyPart == LeftForearm || bodyPart == RightForearm) {
            return 0.2f;
        } else if (bodyPart == LeftThigh || bodyPart == RightThigh) {
            return 0.08f;
        } else if (bodyPart == LeftUpperArm || bodyPart == RightUpperArm) {
            return 0.3f;
        } else if (bodyPart == Head) {
            return 0.4f;
        } else if (bodyPart == Chest) {
            return 1.0f;
        }

        return 0.1f;
    }

    public void AffectByExplosion(Vector3 explosionPosition, float forceFactor) {
    }

    /// <summary>
    /// Order matters: the directed impulse lands first, then the random chest nudge. Only an
    /// explicitly named non-head part may trigger a twitch: about 70% bend, 5% epilepsy, and 25%
    /// nothing.
    /// </summary>
    public void InitialImpact(Vector3 hitDir, Vector3 hitPoint, BodyPart? hitBodyPart, float forceMultiplier) {
        ImpactImpl(hitDir, hitPoint, hitBodyPart, forceMultiplier);

        RandomizeCorpse();
        // HasValue excludes null. The lifted comparison then excludes Head, so null and head hits
        // never start a coroutine.
        if (hitBodyPart.HasValue && hitBodyPart != BodyPart.Head) {
            float prob = UnityEngine.Random.Range(0.0f, 1.0f);
            if (prob < 0.70f) {
                StartCoroutine(PlayBend());
            } else if (prob < 0.75f) {
                StartCoroutine(PlayEpilepsy());
            }
        }
    }

    /// <summary>
    /// Follow-up hit at a third of the strength, applied at the bone's own center rather than a
    /// contact point. For example, a multiplier of 3 becomes 0.99. A null part resolves to the
    /// pelvis.
    /// </summary>
    public void ConsequentImpact(Vector3 hitdir, BodyPart? hitBodyPart, float forceMultiplier) {
        forceMultiplier *= 0.33f;
        var bone = FindBone(hitBodyPart.GetValueOrDefault(BodyPart.Pelvis));
        // FindBone throws for values outside the enum, so null here means only that the matching
        // field is unassigned or its object destroyed.
        if (bone != null) {
            ImpactImpl(hitdir, bone.transform.position, hitBodyPart, forceMultiplier);
        }
    }

    /// <summary>
    /// Vertical kick by part: calves 25, chest and pelvis 75, head 100, and all other parts zero.
    /// The Vector2.zero start converts implicitly to a zero Vector3.
    /// </summary>
    private Vector3 GetUpwardImpulse(BodyPart bodyPart) {
        Vector3 result = Vector2.zero;
        if (IsACalf(bodyPart)) {
            result += 25.0f * Vector3.up;
        } else if (bodyPart == BodyPart.Chest || bodyPart == BodyPart.Pelvis) {
            result += 75.0f * Vector3.up;
        } else if (bodyPart == BodyPart.Head) {
            result += 100.0f * Vector3.up;
        }

        return result;
    }

    /// <summary>
    /// Removes the vertical part of the hit direction, so only horizontal push plus the fixed
    /// upward kick are applied. A straight-down or zero direction normalizes to zero, leaving just
    /// the upward term.
    /// </summary>
    private void ImpactImpl(Vector3 hitdir, Vector3 hitPoint, BodyPart? hitBodyPart, float forceMultiplier) {
        hitdir.y = 0.0f;
        hitdir.Normalize();

        var bodyPart = hitBodyPart.GetValueOrDefault(BodyPart.Pelvis);
        var rigidbody = FindBone(bodyPart);
        if (rigidbody != null) {
            var upwardImpulse = GetUpwardImpulse(bodyPart);
            // Worked example: head hit, hitdir (1,0,0), forceMultiplier 1, giving
            // ((0,100,0)+(200,0,0)) × 1 × 0.4 × r with r in [0.75,1]. That is at most (80,40,0) as
            // an impulse.
            Vector3 force = (upwardImpulse + 200.0f * hitdir) * forceMultiplier * getForceMultiplier(rigidbody) * UnityEngine.Random.Range(0.75f, 1.0f);
            rigidbody.AddForceAtPosition(force, hitPoint, ForceMode.Impulse);

            // The pelvis receives the same impulse at its own center unless the caller named
            // Pelvis explicitly. A null part already resolved to the pelvis above, so it pushes
            // the pelvis a second time.
            if (!hitBodyPart.HasValue || hitBodyPart.Value != BodyPart.Pelvis) {
                Rigidbody pelvisBone = FindBone(BodyPart.Pelvis);
                pelvisBone.AddForceAtPosition(force, pelvisBone.transform.position, ForceMode.Impulse);
            }
        }
    }

    private void RandomizeCorpse() {
        // Velocity change of up to 5 units in a random direction. The position argument is a
        // world-space point within one unit of the world origin.
        Chest.AddForceAtPosition(UnityEngine.Random.insideUnitSphere * 5.0f, UnityEngine.Random.insideUnitSphere * 1.0f, ForceMode.VelocityChange);
    }

    /// <summary>
    /// Maps each enum value to its field. A value outside the enum, such as a cast integer, throws
    /// KeyNotFoundException.
    /// </summary>
    private Rigidbody FindBone(BodyPart part) {
        switch (part) {
            case BodyPart.Chest: return Chest;
            case BodyPart.Head: return Head;
            case BodyPart.LeftCalf: return LeftCalf;
            case BodyPart.LeftForearm: return LeftForearm;
            case BodyPart.LeftThigh: return LeftThigh;
            case BodyPart.LeftUpperArm: return LeftUpperArm;
            case BodyPart.Pelvis: return Pelvis;
            case BodyPart.RightCalf: return RightCalf;
            case BodyPart.RightForearm: return RightForearm;
            case BodyPart.RightThigh: return RightThigh;
            case BodyPart.RightUpperArm: return RightUpperArm;
        }

        throw new KeyNotFoundException("Unable to determine body part.");
    }

    /// <summary>
    /// Reverse of FindBone by reference equality. It throws on null and returns null for any
    /// rigidbody that is not one of the eleven part fields, such as RagdollRoot.
    /// </summary>
    public BodyPart? GetBodyPart(Rigidbody rigidBody) {
        if (rigidBody == null) {
            throw new ArgumentNullException("rigidBody");
        }

        if (rigidBody == LeftCalf) {
            return BodyPart.LeftCalf;
        }

        if (rigidBody == RightCalf) {
            return BodyPart.RightCalf;
        }

        if (rigidBody == LeftThigh) {
            return BodyPart.LeftThigh;
        }

        if (rigidBody == RightThigh) {
            return BodyPart.RightThigh;
        }

        if (rigidBody == LeftUpperArm) {
            return BodyPart.LeftUpperArm;
        }

        if (rigidBody == RightUpperArm) {
            return BodyPart.RightUpperArm;
        }

        if (rigidBody == LeftForearm) {
            return BodyPart.LeftForearm;
        }

        if (rigidBody == RightForearm) {
            return BodyPart.RightForearm;
        }

        if (rigidBody == Head) {
            return BodyPart.Head;
        }

        if (rigidBody == Chest) {
            return BodyPart.Chest;
        }

        if (rigidBody == Pelvis) {
            return BodyPart.Pelvis;
        }

        return null;
    }

    /// <summary>
    /// Yields the eleven part fields in a fixed head-to-calves order. An unassigned field comes
    /// through as null.
    /// </summary>
    private IEnumerable<Rigidbody> GetBones() {
        yield return Head;
        yield return Chest;
        yield return Pelvis;
        yield return LeftUpperArm;
        yield return RightUpperArm;
        yield return LeftForearm;
        yield return RightForearm;
        yield return LeftThigh;
        yield return RightThigh;
        yield return LeftCalf;
        yield return RightCalf;
    }

    /// <summary>
    /// Pushes the chest upward at three times gravity's magnitude. The push fades linearly to zero
    /// over a random 1 to 2.5 seconds, applied once per physics step.
    /// </summary>
    private IEnumerator PlayAntigravity() {
        var strengthDecayTime = UnityEngine.Random.Range(1.0f, 2.5f);
        var timeLeft = strengthDecayTime;
        while (timeLeft >= 0.0f) {
            var relativeStrength = timeLeft / strengthDecayTime;
            Chest.AddForce((-3.0f) * Physics.gravity * relativeStrength, ForceMode.Acceleration);
            yield return new WaitForFixedUpdate();
            timeLeft -= Time.fixedDeltaTime;
        }
    }

    /// <summary>
    /// Locks the chest twist to one extreme, picked at random from the original low or high limit.
    /// It holds until 0.5 s remain, eases back over that last half second, and then restores the
    /// saved limits.
    /// </summary>
    private IEnumerator PlayBend() {
        var strengthDecayTime = UnityEngine.Random.Range(1.0f, 2.5f);
        // Requires a CharacterJoint on the chest; without one the limit reads below fail.
        CharacterJoint chestJoint = Chest.GetComponent<CharacterJoint>();

        var initialLowLimit = chestJoint.lowTwistLimit;
        var initialHighLimit = chestJoint.highTwistLimit;
        var bendAngle = UnityEngine.Random.Range(0.0f, 1.0f) < 0.5f ? initialHighLimit.limit : initialLowLimit.limit;

        // Example: a 1.5 s run holds the locked angle for about 1 s of fixed steps before the
        // blend phase.
        var timeLeft = strengthDecayTime;
        while (timeLeft >= 0.5f) {
            chestJoint.lowTwistLimit = new SoftJointLimit { limit = bendAngle };
            chestJoint.highTwistLimit = new SoftJointLimit { limit = bendAngle };
            yield return new WaitForFixedUpdate();
            timeLeft -= Time.fixedDeltaTime;
        }

        while (timeLeft >= 0.0f) {
            // The blend factor timeLeft/0.5 falls from 1 to 0, moving each limit from bendAngle
            // back toward its saved value.
            chestJoint.lowTwistLimit = new SoftJointLimit { limit = Mathf.Lerp(initialLowLimit.limit, bendAngle, timeLeft / 0.5f) };
            chestJoint.highTwistLimit = new SoftJointLimit { limit = Mathf.Lerp(initialHighLimit.limit, bendAngle, timeLeft / 0.5f) };
            yield return new WaitForFixedUpdate();
            timeLeft -= Time.fixedDeltaTime;
        }

        chestJoint.lowTwistLimit = initialLowLimit;
        chestJoint.highTwistLimit = initialHighLimit;
    }

    /// <summary>
    /// After a one-second delay, drives every jointed bone's twist limits through a ±30° sine with
    /// a random per-joint phase. Since sin(t·10π) has a 0.2 s period, that is 5 Hz, for 2 to 3.5 s.
    /// Afterwards it restores the captured limits.
    /// </summary>
    private IEnumerator PlayEpilepsy() {
        var strengthDecayTime = UnityEngine.Random.Range(2.0f, 3.5f);

        var timeLeft = strengthDecayTime;
        // The query is lazy, so each ToDictionary call and foreach re-runs GetComponent. The
        // dictionaries stay consistent because they are keyed by the same joint components.
        var bonesAsJoint = GetBones().Select(bone => bone.GetComponent<CharacterJoint>());
        var bonesWithJoint = bonesAsJoint.Where(joint => joint != null);

        var lowLimitsMap = bonesWithJoint.ToDictionary(bone => bone, bone => bone.lowTwistLimit);
        var highLimitsMap = bonesWithJoint.ToDictionary(bone => bone, bone => bone.highTwistLimit);
        var phaseMap = bonesWithJoint.ToDictionary(bone => bone, bone => UnityEngine.Random.Range(0.0f, Mathf.PI * 2.0f));

        // Limits and phases were captured before this delay, so restoration uses the values from
        // before the wait.
        yield return new WaitForSeconds(1.0f);
        while (timeLeft >= 0.0f) {
            // With strength fixed at 1, each Lerp returns targetAngle exactly.
            var relativeStrength = 1.0f;

            foreach (var bone in bonesWithJoint) {
                var targetAngle = Mathf.Sin(Time.timeSinceLevelLoad * Mathf.PI * 10.0f + phaseMap[bone]) * 30.0f;

                bone.lowTwistLimit = new SoftJointLimit { limit = Mathf.Lerp(lowLimitsMap[bone].limit, targetAngle, relativeStrength) };
                bone.highTwistLimit = new SoftJointLimit { limit = Mathf.Lerp(highLimitsMap[bone].limit, targetAngle, relativeStrength) };
            }

            yield return new WaitForFixedUpdate();
            timeLeft -= Time.fixedDeltaTime;
        }

        foreach (var bone in bonesWithJoint) {
            bone.lowTwistLimit = new SoftJointLimit { limit = lowLimitsMap[bone].limit };
            bone.highTwistLimit = new SoftJointLimit { limit = highLimitsMap[bone].limit };
        }
    }

    /// <summary>
    /// Unsigned angle, 0 to 180 degrees, between this bone's up axis and its connected body's up
    /// axis. The joint must have a connectedBody.
    /// </summary>
    private float getJointRotation(CharacterJoint joint) {
        return Vector3.Angle(joint.transform.up, joint.connectedBody.transform.up);
    }

    /// <summary>
    /// Pins each jointed bone's twist limits to its angle measured at the start for 1 to 2.5 s,
    /// then restores the saved limits. Strength is fixed at 1, so the Lerp yields the start angle.
    /// </summary>
    private IEnumerator PlayDeath() {
        var strengthDecayTime = UnityEngine.Random.Range(1.0f, 2.5f);
        var timeLeft = strengthDecayTime;
        IEnumerable<CharacterJoint> bonesAsjoint = GetBones().Select(bone => bone.GetComponent<CharacterJoint>());
        IEnumerable<CharacterJoint> bonesWithJoint = bonesAsjoint.Where(joint => joint != null);
        var lowLimitsMap = bonesWithJoint.ToDictionary(bone => bone, bone => bone.lowTwistLimit);
        var highLimitsMap = bonesWithJoint.ToDictionary(bone => bone, bone => bone.highTwistLimit);
        var startAngleMap = bonesWithJoint.ToDictionary(bone => bone, bone => getJointRotation(bone));

        while (timeLeft >= 0.0f) {
            var relativeStrength = 1.0f;

            foreach (var bone in bonesWithJoint) {
                var targetAngle = startAngleMap[bone];

                bone.lowTwistLimit = new SoftJointLimit { limit = Mathf.Lerp(lowLimitsMap[bone].limit, targetAngle, relativeStrength) };
                bone.highTwistLimit = new SoftJointLimit { limit = Mathf.Lerp(highLimitsMap[bone].limit, targetAngle, relativeStrength) };
            }

            yield return new WaitForFixedUpdate();
            timeLeft -= Time.fixedDeltaTime;
        }

        foreach (var bone in bonesWithJoint) {
            bone.lowTwistLimit = new SoftJointLimit { limit = lowLimitsMap[bone].limit };
            bone.highTwistLimit = new SoftJointLimit { limit = highLimitsMap[bone].limit };
        }
    }
}
