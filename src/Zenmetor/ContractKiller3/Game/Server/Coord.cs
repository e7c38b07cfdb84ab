using System;

namespace Zenmetor.ContractKiller3.Game.Server
{
    /// <summary>
    /// Row and column of a cell of a clan war field. Its text "row_col" is the key under which
    /// the clan state keeps a cell's defender and traps; Coord(key) reads it back.
    /// </summary>
    [Serializable]
    public struct Coord : IEquatable<Coord>
    {
        private const char SEPARATOR = '_';

        public int row;
        public int col;

        public Coord(int row, int col)
        {
            this.row = row;
            this.col = col;
        }

        public Coord(string key)
        {
            int at = key.IndexOf(SEPARATOR, 1);
            row = int.Parse(key.Substring(0, at));
            col = int.Parse(key.Substring(at + 1));
        }

        public bool Equals(Coord other)
        {
            return row == other.row && col == other.col;
        }

        public override bool Equals(object obj)
        {
            return obj is Coord && Equals((Coord) obj);
        }

        public override int GetHashCode()
        {
            return row * 397 ^ col;
        }

        public static bool operator ==(Coord a, Coord b) { return a.Equals(b); }
        public static bool operator !=(Coord a, Coord b) { return !a.Equals(b); }

        public override string ToString()
        {
            return row.ToString() + SEPARATOR + col;
        }
    }
}
