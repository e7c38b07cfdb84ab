// Stands in for the Unity engine (UnityEngine): see README.md.
namespace UnityEngine
{
    public sealed class Random
    {
        static System.Random s_Generator = new System.Random();
        static int s_Seed;

        public static int seed
        {
            get { return s_Seed; }
            // Reseeding starts a new System.Random, so a seed gives numbers unlike Unity's, which
            // uses its own generator.
            set { s_Seed = value; s_Generator = new System.Random(value); }
        }

        // In [0, 1], both ends included.
        public static float value { get { return (float)(s_Generator.Next(0x1000001) / (double)0x1000000); } }

        public static Vector3 insideUnitSphere
        {
            get
            {
                Vector3 p;
                do
                {
                    p = new Vector3(Range(-1F, 1F), Range(-1F, 1F), Range(-1F, 1F));
                } while (p.sqrMagnitude > 1F);
                return p;
            }
        }

        public static Vector3 onUnitSphere
        {
            get
            {
                Vector3 p;
                do
                {
                    p = insideUnitSphere;
                } while (p.sqrMagnitude < 1e-6F);
                return p.normalized;
            }
        }

        public static float Range(float min, float max) { return min + (max - min) * value; }

        // max is exclusive: [min, max); with min > max it is (max, min].
        public static int Range(int min, int max)
        {
            if (min == max) return min;
            if (min > max) return min - (int)(s_Generator.NextDouble() * ((long)min - max));
            return min + (int)(s_Generator.NextDouble() * ((long)max - min));
        }

        [System.Obsolete("Use Random.Range instead")]
        public static int RandomRange(int min, int max) { return Range(min, max); }
    }
}
