using System.Collections.Generic;

namespace Zenmetor.ContractKiller3.Model
{
    /// <summary>
    /// How an amount of from_type converts into to_type: through the points of a piecewise
    /// linear curve (value to result), and a premium modifier on converted prices.
    /// </summary>
    public class ConversionRef : EntityRef
    {
        public class Point
        {
            public long value;
            public long result;
        }

        public string from_type;
        public string to_type;
        public double premium_modifier = 1.0;
        [ConvertedList(typeof(Point))] public string convertedList;

        public List<Point> points = new List<Point>(0);

        public override void CacheReference(IReference iReference)
        {
            base.CacheReference(iReference);
            points = RefUtils.ReadAll<Point>(convertedList);
        }

        public double Get_premium_modifier() { return GetOverrideOrDefault("premium_modifier", premium_modifier); }
    }
}
