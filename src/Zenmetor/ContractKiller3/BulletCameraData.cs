/*
 * Holds the tuning numbers for the bullet camera, read by one BulletCamera instance each. Times
 * are seconds, and the GameSpeed values are time scales where 1 is normal speed. SpeedUpStartTime
 * and SpeedUpEndTime bound the real-time window in which game speed ramps from GameSpeedStart to
 * GameSpeedTravel.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public class BulletCameraData
    {
        public float StartTransitionTime = .25f;

        public float CamStartOffsetX = -0.1f;
        public float CamStartOffsetY = 0.30f;

        public float CamHitOffset2d = 2.25f;
        public float CamHitOffsety = 0.6f;

        public float CamDieOffset2d = 1.688f;
        public float CamDieOffsety = 2.325f;

        public float BulletSpeed = 250;
        public float BulletRotateRate = -200;

        public float GameSpeedStart = 0.006f;

        public float LookAheadDistStart = 0.25f;
        public float LookAheadDistEnd = 0.25f;        
        public float LookAheadTransitionTime = 1.2f;


        public float SpeedUpStartTime = 1.6f;
        public float SpeedUpEndTime = 2.6f;

        public float CharacterExtrudeDelay = 1.7f;

        public float GameSpeedTravel = 0.1f;

        public float GameSpeedHit = 0.06f;
        public float GameSpeedHit_HoldTime = 1.5f;
        public float GameSpeedHit_SpeedBackUpTime = 1.5f;

        /// <summary>
        /// FOV in degrees for early travel; BulletCamera moves it toward first-person for targets
        /// closer than CorrectFovDistance meters.
        /// </summary>
        public float StartFov = 12.5f;

        public float AnimalTargetSmoothSpeed_Look = 4;
        public float AnimalTargetSmoothSpeed_Pos = 2.5f;

        public float CorrectFovDistance = 6;
    }
}
