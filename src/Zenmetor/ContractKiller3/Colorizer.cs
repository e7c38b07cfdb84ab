/*
 * Colors a set of NGUI widgets from a palette according to named variants. Each variant lists
 * palette indices, one per widget in order. ApplyColors picks the variant by name through a lazily
 * built map, or by array position, and ApplyVariant writes the colors. A Colorizer can take its
 * palette from another one through paletteSource, so several can share one set of colors.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public class Colorizer : MonoBehaviour
    {
        #region Nested classes

        [Serializable]
        public class Palette
        {
            public Color[] colors = new Color[] {};
        }

        [Serializable]
        public class Variant
        {
            public String name;
            public int[] colors = new int[] {};
        }

        [Serializable]
        public class Data
        {
            public Variant[] variants = new Variant[] {};
            public UIWidget[] widgets = new UIWidget[] {};
        }

        #endregion

        #region Variables

        /// <summary>
        /// When set, this object's own palette is bypassed for both reading and writing.
        /// </summary>
        public Colorizer paletteSource;

        public Palette palette = new Palette();
        public Data colorVariants = new Data();

        public String tag;

        private Dictionary<String, Variant> _variantMap = new Dictionary<string, Variant>();

        #endregion

        #region Properties

        public Palette currentPalette
        {
            get { return paletteSource != null ? paletteSource.palette : palette; }
            set
            {
                // Writing goes to the source, so every Colorizer sharing it sees the new palette.
                if (paletteSource != null) paletteSource.palette = value;
                else palette = value;
            }
        }

        #endregion

        #region Public methods

        public void ApplyColors(string colorVariant, bool preserveAlpha = false)
        {
            InitMap();
            Variant variant = null;
            if (_variantMap.TryGetValue(colorVariant, out variant))
            {
                if (variant != null) ApplyVariant(variant, preserveAlpha);
            }
        }

        /// <summary>
        /// Indexes the variants array directly and skips the name map; an out-of-range index does
        /// nothing.
        /// </summary>
        public void ApplyColors(int colorVariant, bool preserveAlpha = false)
        {
            if (colorVariant < 0 || colorVariant >= colorVariants.variants.Length) return;
            ApplyVariant(colorVariants.variants[colorVariant], preserveAlpha);
        }

        #endregion

        #region Monobehaviour

        void Awake()
        {
            InitMap();
        }

        #endregion

        #region Utilities

        private void InitMap()
        {
            // Rebuilds only when the map has fewer entries than there are variants; ToDictionary
            // throws if two variants share a name.
            if (_variantMap.Count < colorVariants.variants.Length)
            {
                _variantMap = colorVariants.variants.ToDictionary(v => v.name);
            }
        }

        private void ApplyVariant(Variant variant, bool preserveAlpha)
        {
            if (currentPalette == null || currentPalette.colors.Length == 0) return;
            if (variant.colors.Length == 0) return;
            int variantIndex = 0;
            // The variant index advances until the last entry and then stays there. With four
            // widgets and variant indices [2, 0], the widgets get palette colors 2, 0, 0, 0.
            for (int i = 0; i < colorVariants.widgets.Length; i++)
            {
                int colorIndex = variant.colors[variantIndex];
                // An index past the palette's end falls back to its last color.
                if (colorIndex >= currentPalette.colors.Length) colorIndex = currentPalette.colors.Length - 1;
                ApplyWidgetColor(currentPalette.colors[colorIndex], colorVariants.widgets[i], preserveAlpha);

                if (variantIndex < variant.colors.Length - 1) variantIndex++;
            }
        }

        private void ApplyWidgetColor(Color color, UIWidget target, bool preserveAlpha)
        {
            if (target == null) return;
            // Takes only RGB from the palette and keeps the widget's current alpha.
            if (preserveAlpha) target.color = new Color(color.r, color.g, color.b, target.color.a);
            else target.color = color;
        }

        #endregion
    }
}
