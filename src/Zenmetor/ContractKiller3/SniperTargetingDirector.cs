/*
 * Loops a sniper cycle starting from Start. It switches the laser on and aims at Target for
 * AimingDuration, then plays the laser boost for BoostDuration. From the boost callback it
 * unboosts instantly, switches the laser off, waits PauseDuration, and aims again.
 */
using System;
using System.Collections;
using UnityEngine;

namespace Zenmetor.ContractKiller3 {
    public class SniperTargetingDirector : MonoBehaviour {
        public LaserSight LaserSight;
        public SniperAiming SniperTargeting;
        public Transform Target;
        public float AimingDuration = 5.0f;
        public float BoostDuration = 2.0f;
        public float PauseDuration = 3.0f;


        private void Start() {
            BeginAim();
        }

        private void BeginAim() {
            LaserSight.Switch(true);
            // The lambda reads Target.position on every update, so a moving target is followed.
            SniperTargeting.StartAiming(() => Target.position, AimingDuration, OnAimingComplete);
        }

        private void OnAimingComplete() {
            BeginBoost();
        }

        private void BeginBoost() {
            LaserSight.PlayBoost(BoostDuration, () => {
                LaserSight.PlayUnBoost(0.0f, null);
                BeginPause();
            });
        }

        private void BeginPause() {
            LaserSight.Switch(false);
            StartCoroutine(WaitCoroutine(PauseDuration, () => {
                BeginAim();
            }));
        }

        private IEnumerator WaitCoroutine(float duration, Action onTimeCame) {
            yield return new WaitForSeconds(duration);
            onTimeCame();
        }
    }
}
