/*
 * Data for a PvP boss: health, mind ids, support drone data and drone weapon data. The constructor
 * stores the given array and list as they are, without copying them.
 */
using Zenmetor.ContractKiller3.Game.Server;
using System.Collections.Generic;

namespace Zenmetor.ContractKiller3
{
    public class PVPBossData
    {
        public float health;
        public string[] boss_minds;
        public SupportDroneData64 drone_data;
        public List<SupportDroneWeaponData64> drone_weapons_data;

        public PVPBossData(float health, string[] boss_minds, SupportDroneData64 drone_data, List<SupportDroneWeaponData64> drone_weapons_data)
        {
            this.health = health;
            this.boss_minds = boss_minds;
            this.drone_data = drone_data;
            this.drone_weapons_data = drone_weapons_data;
        }
    }
}
