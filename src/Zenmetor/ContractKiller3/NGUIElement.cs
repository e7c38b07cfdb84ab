/*
 * On deactivation, moves the element and all its children onto the layer of the UIElementManager's
 * object, after the base deactivation has run.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public class NGUIElement : UIElement
    {
        protected override void OnDeactivate()
        {
            base.OnDeactivate();
            int dockLayer = UIElementManager.instance.gameObject.layer;
            gameObject.layer = dockLayer;
            NGUITools.SetChildLayer(cachedTransform, dockLayer);
        }
    }
}
