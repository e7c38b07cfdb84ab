// Stands in for the Unity engine (UnityEngine): see README.md.
using System;

namespace UnityEngine
{
    [Serializable]
    public class Gradient
    {
        /// <summary>
        /// These are plain public arrays, so edits to a held array reach the gradient, whereas
        /// Unity's colorKeys and alphaKeys properties copy on get and set.
        /// </summary>
        public GradientColorKey[] colorKeys = { new GradientColorKey(Color.white, 0F), new GradientColorKey(Color.white, 1F) };
        public GradientAlphaKey[] alphaKeys = { new GradientAlphaKey(1F, 0F), new GradientAlphaKey(1F, 1F) };

        // Blends linearly between the keys around time, colours and alpha apart; clamped at the ends.
        public Color Evaluate(float time)
        {
            Color c = Color.white;
            if (colorKeys.Length > 0)
            {
                int i = 0;
                while (i < colorKeys.Length - 1 && colorKeys[i + 1].time <= time) i++;
                if (i == colorKeys.Length - 1 || time <= colorKeys[i].time) c = colorKeys[i].color;
                else
                {
                    GradientColorKey k0 = colorKeys[i], k1 = colorKeys[i + 1];
                    c = Color.Lerp(k0.color, k1.color, (time - k0.time) / (k1.time - k0.time));
                }
            }
            if (alphaKeys.Length > 0)
            {
                int i = 0;
                while (i < alphaKeys.Length - 1 && alphaKeys[i + 1].time <= time) i++;
                if (i == alphaKeys.Length - 1 || time <= alphaKeys[i].time) c.a = alphaKeys[i].alpha;
                else
                {
                    GradientAlphaKey k0 = alphaKeys[i], k1 = alphaKeys[i + 1];
                    c.a = Mathf.Lerp(k0.alpha, k1.alpha, (time - k0.time) / (k1.time - k0.time));
                }
            }
            return c;
        }
    }
}
