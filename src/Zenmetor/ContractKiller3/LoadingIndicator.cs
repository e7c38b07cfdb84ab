/*
 * A loading indicator created from a prefab under a given parent. Each time it is enabled, it
 * waits one frame and checks its ancestors. If no ancestor panel uses soft clipping, it gives
 * itself a panel at depth 666; otherwise it removes its own panel. It then marks both circle
 * widgets dirty.
 */
using System.Collections;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public class LoadingIndicator : UIElement
    {
        public UIWidget topCircle;
        public UIWidget downCircle;

        void OnEnable()
        {
            StartCoroutine(CheckPanelCoroutine());
        }

        IEnumerator CheckPanelCoroutine()
        {
            yield return null;

            UIPanel parentPanel = NGUITools.FindInParents<UIPanel>(transform.parent);
            bool addPanel = (parentPanel == null || parentPanel.clipping != UIDrawCall.Clipping.SoftClip);

            if (addPanel)
            {
                NGUITools.AddMissingComponent<UIPanel>(gameObject).depth = 666;
            }
            else
            {
                Destroy(gameObject.GetComponent<UIPanel>());
            }

            NGUITools.MarkParentAsChanged(gameObject);
            topCircle.SetDirty();
            downCircle.SetDirty();
        }

        public static LoadingIndicator Create(Transform parent)
        {
            return CreateNGUI<LoadingIndicator>("GUI/Common/Prefabs/LoadingIndicator", parent);
        }
    }
}
