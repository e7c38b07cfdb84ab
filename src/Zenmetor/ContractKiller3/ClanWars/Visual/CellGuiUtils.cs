/*
 * Extension that turns a coord into a readable label: the column becomes a lowercase letter and
 * the row a 1-based number. For example, col 2, row 4 gives "c5". Columns of 26 or more show as
 * 'z', and a null coord gives an empty string.
 */
using System.Linq;
using Zenmetor.ContractKiller3.Game.Server;

namespace Zenmetor.ContractKiller3.ClanWars.Visual
{
    public static class CellGuiUtils
    {
        private static char[] _lettersRange;

        public static string ToReadableName(this Coord coord)
        {
            if (coord == null) { return string.Empty; }
            // The a–z table is built on first use and reused afterwards.
            if (_lettersRange == null)
            {
                _lettersRange =
                    Enumerable.Range((int) 'a', 26)
                        .Select(i => (char) i)
                        .ToArray();
            }

            int index = _lettersRange.Length <= coord.col ? _lettersRange.Length - 1 : coord.col;

            return string.Format("{0}{1}", _lettersRange[index], coord.row + 1);
        }
    }
}
