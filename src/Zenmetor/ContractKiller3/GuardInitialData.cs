namespace Zenmetor.ContractKiller3
{

	//useful in case new stats will be added in level
    public class GuardInitialData
    {
        /// <summary>
        /// Stats for one guard level.
        /// </summary>
        public int Level;

        public float Health;
        public float Damage;
        public float DamageThroughCover;

        public float DamageReduced;

        //shield
        public bool WithShield;

        //shield
        public int RobotShieldCapacity;
        public float RobotShieldRecoveryDelaySec;
        public float RobotShieldRecoveryBaseN;
    }
}
