using System;

namespace Zenmetor.ContractKiller3.Game.Server
{
    /// <summary>
    /// Row and column of a cell of a clan war field, equal by value. Its text "row_col" is the
    /// key under which the clan state keeps a cell's defender and traps; Coord(key) reads it back.
    /// A walker gives null for a neighbour outside the field.
    /// </summary>
    [Serializable]
    public class Coord : IEquatable<Coord>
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
            return !ReferenceEquals(other, null) && row == other.row && col == other.col;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as Coord);
        }

        public override int GetHashCode()
        {
            return row * 397 ^ col;
        }

        public static Coord operator -(Coord a, Coord b)
        {
            return new Coord(a.row - b.row, a.col - b.col);
        }

        public float SqrMagnitude()
        {
            return row * row + col * col;
        }

        public static bool operator ==(Coord a, Coord b) { return ReferenceEquals(a, null) ? ReferenceEquals(b, null) : a.Equals(b); }
        public static bool operator !=(Coord a, Coord b) { return !(a == b); }

        public override string ToString()
        {
            return row.ToString() + SEPARATOR + col;
        }
    }
}
