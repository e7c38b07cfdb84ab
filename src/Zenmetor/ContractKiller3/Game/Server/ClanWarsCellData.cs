/*
 * Serializable state of one clan-war map cell: status, trap, trophies and a snapshot of the
 * defending player. Identity is row and column alone, so cells with different status or defender
 * compare equal and hash alike.
 */
using System;
using System.Collections.Generic;
using Zenmetor.ContractKiller3.Model;
using UnityEngine;

namespace Zenmetor.ContractKiller3.Game.Server
{
    [Serializable]
    public class ClanWarsCellData : ICell, IEquatable<ClanWarsCellData>
    {
        public CellStatus status;
        public string trapId;
        public int trophiesCount;
        public DefenderInfo defender = new DefenderInfo();
        
        [SerializeField]
        private int _row;
        [SerializeField]
        private int _col;

        [Serializable]
        public class DefenderInfo
        {
            public string playerId;
            public string nickName;
            public long power;
            public float tier;
            public long dronePower;
            public List<string> activatedTrapsList;
            public ClanMemberState.Rank rank;
            public string bodySkin;
        }
        
        /// <summary>
        /// The only place coord is assigned; CellUtils.ToCoord returns this stored value for cells
        /// of this type.
        /// </summary>
        public void init(int row, int col)
        {
            _row = row;
            _col = col;
            coord = new Coord(row, col); 
        }

        public int row 
        { 
            get { return _row; }
        }
        public int col
        {
            get { return _col; }
        }
        public Coord coord { get; private set; } 
        
        /// <summary>
        /// A cell counts as defended only with a non-null defender whose playerId is non-empty.
        /// </summary>
        public bool hasDefender
        {
            get { return defender != null && !string.IsNullOrEmpty(defender.playerId); }
        }

        public override string ToString()
        {
            return string.Format("({0},{1}), {2}, def:{3}, trophies: {4}", row, col, status, defender == null ? string.Empty : defender.playerId, trophiesCount);
        }

        public bool Equals(ClanWarsCellData other)
        {
            if (ReferenceEquals(null, other)) return false;
            if (ReferenceEquals(this, other)) return true;
            return _row == other._row && _col == other._col;
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            // Exact type match keeps a derived instance from equalling a base one.
            if (obj.GetType() != GetType()) return false;
            return Equals((ClanWarsCellData) obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // unchecked lets large rows wrap instead of throwing; row 1, col 2 hashes to 397 ^
                // 2 = 399.
                return (_row * 397) ^ _col;
            }
        }
    }
}
