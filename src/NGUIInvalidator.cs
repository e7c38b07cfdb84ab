/*
 * Each time the object is enabled, waits until the end of that frame and then tells the widget its
 * parent has changed, so NGUI rechecks which panel it belongs to.
 */
using System.Collections;
using UnityEngine;

[RequireComponent(typeof(UIWidget))]
public class NGUIInvalidator : MonoBehaviour
{
    private UIWidget _widget;

    void OnEnable()
    {
        StopCoroutine("Invalidate");
        StartCoroutine(Invalidate());
    }

    void Awake()
    {
        _widget = GetComponent<UIWidget>();
    }

    private IEnumerator Invalidate()
    {
        yield return YieldWaiters.WaitForEndOfFrame;
        Apply();
        yield break;
    }

    [ContextMenu("Apply")]
    void Apply()
    {
        _widget.ParentHasChanged();
    }
}
