/*
 * Room data whose comma-separated nav_mesh text is split into an array of names when the reference
 * is cached.
 */
using System;
using System.Collections.Generic;

namespace Zenmetor.ContractKiller3.Model 
{
    [Serializable]
    public class RoomRef : EntityRef 
    {
        public string path;
        public string door_prefab_path;
        public string ambient_sound_id;
        public string nav_mesh;
        public bool sniper;

        private string[] _navMeshes;

        public string[] GetNavMeshes()
        {
            return _navMeshes;
        }

        public override void CacheReference(IReference ireference)
        {
            base.CacheReference(ireference);
            CacheNavMeshes();
        }

        private void CacheNavMeshes()
        {
	        try
	        {
		        // 'a,b' gives two names, with any spaces kept. A null nav_mesh throws inside the
		        // try and leaves _navMeshes unchanged, which is null on a first cache.
		        _navMeshes = nav_mesh.Split(',');
	        }
	        catch (Exception)
	        {
		        //do nothing
	        }
        }
    }
}
