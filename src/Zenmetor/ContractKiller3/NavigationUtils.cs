/*
 * Tells whether the loaded scene is one of the navigation meshes listed by the rooms in the
 * reference data. GetRoomNavMeshes merges every room's nav mesh names into a set, dropping
 * duplicates. CurrentLevelIsNavigation checks the current level name against that set.
 */
using System.Collections.Generic;
using Zenmetor.ContractKiller3.Model;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public static class NavigationUtils
    {
        public static bool CurrentLevelIsNavigation( IReference reference )
        {
            string currentLevel = Application.loadedLevelName;
            // The comparison is exact and case-sensitive; an empty room list always yields false.
            var navMeshes = new List< string >( GetRoomNavMeshes( reference ) );
            return navMeshes.Contains( currentLevel );
        }
		
        public static IEnumerable< string > GetRoomNavMeshes( IReference reference )
        {
            var result = new HashSet< string >();
            
            var rooms = reference.GetAll< RoomRef >();
            foreach ( var room in rooms )
            {
                foreach ( string navMesh in room.GetNavMeshes() )
                {
                    result.Add( navMesh );
                }
            }

            // Returned as a set, so callers get no defined order and see each name once even if
            // several rooms share it.
            return result;
        }
    }
}
