/*
 * Gathers Colorizer components below a root object and applies one named color variant to all of
 * them at once.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public class AutoColorizer : MonoBehaviour
    {
        public List<Colorizer> collectedElements;
        /// <summary>
        /// Compared with each Colorizer's own tag field, not the GameObject tag; an empty value
        /// collects every Colorizer.
        /// </summary>
        public String tag;
        public String applyColorOnStart;

        public void ApplyColor(String colorVariant, bool preserveAlpha = false)
        {
            for (var i = 0; i < collectedElements.Count; i++)
            {
                var element = collectedElements[i];
                // Entries destroyed since collection are skipped.
                if (element != null) element.ApplyColors(colorVariant, preserveAlpha);
            }
        }

        [ContextMenu("Collect")]
        public void Collect(GameObject rootObject = null)
        {
            if (rootObject == null) rootObject = gameObject;

            if (collectedElements == null) collectedElements = new List<Colorizer>();
            collectedElements.Clear();
            var nodes = rootObject.GetComponentsInChildren<Colorizer>(true);
            foreach (var source in nodes)
            {
                if (String.IsNullOrEmpty(tag) || source.tag == tag) collectedElements.Add(source);
            }
        }

        void Start()
        {
            if (!String.IsNullOrEmpty(applyColorOnStart))
            {
            }
        }
    }
}
