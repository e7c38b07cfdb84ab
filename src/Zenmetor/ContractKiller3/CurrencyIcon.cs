/*
 * Instantiates a currency's icon prefab as a child of this object, using a variant prefab when one
 * is named and loads, and replaces any icon it created before.
 */
using System;
using Zenmetor.ContractKiller3.Model;
using UnityEngine;

namespace Zenmetor.ContractKiller3 
{
    public class CurrencyIcon : MonoBehaviour
    {
        private const string ICON_PATH_FORMAT = "GUI/Menu/Prefabs/Currencies/{0}_icon";
        public string currencyId;
        public string iconVariant;

        private GameObject _icon;

        public void Init(string currencyId, string iconVariantOverride = null)
        {
            if (_icon != null)
            {
                Destroy(_icon);
                _icon = null;
            }
            
            // A null or empty id leaves the old icon destroyed and currencyId unchanged.
            if (string.IsNullOrEmpty(currencyId))
                return;
            
            this.currencyId = currencyId;
            if (String.IsNullOrEmpty(iconVariantOverride) && !String.IsNullOrEmpty(iconVariant))
            {
                iconVariantOverride = iconVariant;
            }
            
            string path = string.Format(ICON_PATH_FORMAT, currencyId);
            // For currency gold and variant big, the variant path ends in gold_icon_big. If that
            // fails to load, the plain icon path is used.
            if (!String.IsNullOrEmpty(iconVariantOverride))
            {
                var variantPath = string.Format("{0}_{1}", path, iconVariantOverride);
                var varriantObject = Utils.Load(variantPath);
                if (varriantObject != null)
                {
                    path = variantPath;
                }
            }
            
            _icon = Utils.LoadAndInstantiate(path);
            Utils.PlaceUnderAndApplyLayer(_icon, this.transform);
        }

        private void Start()
        {
            //if icon is initiated from editor
            if (_icon != null) return;
            Init(currencyId, iconVariant);
        }

        /// <summary>
        /// Rebuilds the icon from the serialized fields, from the component's context menu.
        /// </summary>
        [ContextMenu("Reinit")]
        void Reinit()
        {
            Init(currencyId, iconVariant);
        }
    }
}
