using System;
using System.Collections.Generic;
using Zenmetor.StringInterning;

namespace Zenmetor.ContractKiller3.Model
{
	/// <summary>
	/// Base mission built from room wave sets, whose type comes from the first set.
	/// </summary>
	[System.Serializable]
	public class BaseRoomSetRef : EntityRef, IRoomSetRef
	{
		public RoomWaveSetRef.RoomSetType mission_room_set_type;

	    /// <summary>
        /// Используется для того,чтобы указать,
        /// что комната определённого типа считается последней,
        /// но при этом последняя комната определённого типа является
        /// и предпоследней для комнаты попроще
        /// </summary>
		public List<InternedString> room_wave_set_ids;
        [ConvertedList(typeof(RoomWaveSetRef))]
	    public string convertedList;

        public List<RoomWaveSetRef> roomSets = new List<RoomWaveSetRef>();
		public string intro_cut_scene;

        ///<summary> зарезервированное поле под id этого набора в вид другой "группы" БЕЙСОВ, обычно это группа апгрейдов </summary>
	    public string group_id;
        /// <summary>
        /// Every id must exist among RoomWaveSetRef rows, or the lookup throws.
        /// </summary>
        public override void CacheReference(IReference reference) {
            base.CacheReference(reference);
            if (room_wave_set_ids != null && room_wave_set_ids.Count > 0) {
                var lookup = reference.GetRefDict<RoomWaveSetRef>();
                roomSets = new List<RoomWaveSetRef>(room_wave_set_ids.Count);
                for (var i = 0; i < room_wave_set_ids.Count; i++) {
                    RoomWaveSetRef ws = (RoomWaveSetRef)lookup[room_wave_set_ids[i]];
                    roomSets.Add(ws);
                }
            } else {
                roomSets = new List<RoomWaveSetRef>(0);
            }

            // Needs at least one room wave set; with none the indexing throws.
            mission_room_set_type = roomSets[0].GetRoomSetType();
        }

		public RoomWaveSetRef.RoomSetType GetMissionRoomSetType()
		{
            return mission_room_set_type;
		}
	}
}
