/*
 * Holds inspector-set lists of color palettes and widget groups, and recolors one widget group
 * with one color chosen by palette and index.
 */
namespace Zenmetor.ContractKiller3
{
    using System;
    using System.Collections.Generic;
    using UnityEngine;

    public class ColorizableElements :  MonoBehaviour
    {
        /// <summary>
        /// The concrete non-generic subclasses below give the serializer plain types it can show in
        /// the inspector.
        /// </summary>
        [Serializable]
        public class Group<T>
        {
            public List<T> items;
        }

        [Serializable]
        public class ColorGroup : Group<Color>
        {
        }
        public List<ColorGroup> colorGroups;

        [Serializable]
        public class WidgetGroup : Group<UIWidget>
        {
        }
        public List<WidgetGroup> widgetGroups;

        /// <summary>
        /// Any out-of-range widget group, palette or color index makes the call return without
        /// changing anything.
        /// </summary>
        public void ApplyColor(int colorGroupIndex, int colorIndex, int widgetGroupIndex = 0, bool preserveAlpha = false)
        {
            if (widgetGroupIndex < 0 || widgetGroupIndex >= widgetGroups.Count)
            {
                return;
            }

            if (colorGroupIndex < 0 || colorGroupIndex >= colorGroups.Count)
            {
                return;
            }

            List<UIWidget> groupItems = widgetGroups[widgetGroupIndex].items;
            List<Color> colors = colorGroups[colorGroupIndex].items;

            if (colorIndex < 0 || colorIndex >= colors.Count)
            {
                return;
            }
            
            for (int i = 0; i < groupItems.Count; i++)
            {
                Apply(colors[colorIndex], groupItems, preserveAlpha);
            }
        }

        void Apply(Color color, List<UIWidget> targets, bool preserveAlpha)
        {
            for (int i = 0; i < targets.Count; i++)
            {
                // With preserveAlpha, only RGB is taken from the palette and each widget keeps its
                // current alpha, e.g. a widget at alpha 0.5 given opaque red becomes red at 0.5.
                if (preserveAlpha)
                {
                    targets[i].color = new Color(color.r, color.g, color.b, targets[i].color.a);
                }
                else
                {
                    targets[i].color = color;
                }
            }
        }
    }
}
