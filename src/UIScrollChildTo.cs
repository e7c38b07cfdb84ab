/*
 * Moves an NGUI scroll view so that a point of its panel, set by scrollTo as fractions of the
 * panel rectangle, meets either the centre of the content bounds (Center) or a given child
 * (ScrollToChild). Both entry points first look up the scroll view in the parents through
 * FindScroll. Center can jump or spring into place, ScrollToChild always springs, and Stop
 * disables a running SpringPanel.
 */
using UnityEngine;

public class UIScrollChildTo : MonoBehaviour {
    
    /// <summary>
    /// How strong the spring effect is.
    /// </summary>
    public float springStrength = 8f;

    /// <summary>
    /// Fractions from panel corner 0 to corner 2 on x and y: (0,0) is corner 0 and (0.5,0.5) is the
    /// middle.
    /// </summary>
    public Vector3 scrollTo;
    public float nextPageThreshold;
    /// <summary>
    /// Given to each SpringPanel started here; an instant Center starts none.
    /// </summary>
    public SpringPanel.OnFinished onFinished;
    
    private UIScrollView mScrollView;
    private GameObject mCenteredObject;

    public GameObject centeredObject {
        get {
            return mCenteredObject;
        }
    }

    private void OnValidate() {
        // Runs when the value is edited in the inspector, so -30 becomes 30.
        nextPageThreshold = Mathf.Abs(nextPageThreshold);
    }

    [ContextMenu("Center")]
    public void Center() {
        Center(true);
    }

    public void Center(bool instant) {
        FindScroll();

        if (mScrollView.panel == null) {
            return;
        }
        
        mCenteredObject = null;

        Transform panelCacheTransform = mScrollView.panel.cachedTransform;
        Vector3 parentBoundsCenter = mScrollView.bounds.center;
        Vector3 localCenter = GetLocalCenterToPoint();

        // Worked example: a bounds centre of (300,0) and a scrollTo point of (100,0) give an
        // offset of (200,0), so a panel at (0,0) targets (-200,0).
        Vector3 offset = parentBoundsCenter - localCenter;

        Vector3 targetMoveLocalPosition = panelCacheTransform.localPosition - offset;
        targetMoveLocalPosition.z = mScrollView.gameObject.transform.localPosition.z;

        if (!instant) {
            SpringPanel springs = SpringPanel.Begin(mScrollView.gameObject, targetMoveLocalPosition, springStrength);
            springs.onFinished = onFinished;
        } else {
            mScrollView.MoveRelative(targetMoveLocalPosition - mScrollView.transform.localPosition);
        }
    }

    /// <summary>
    /// Converts the child and the world point into panel space and drops z and any axis the scroll
    /// view cannot move. It then springs the panel by the remaining difference. Example: child
    /// (50,20), point (0,0) and vertical movement locked give (50,0), so a panel at (10,0) targets
    /// (-40,0).
    /// </summary>
    private void ScrollToChild(Transform target, Vector3 panelCenter) {
        if (target != null && mScrollView != null && mScrollView.panel != null) {
            Transform panelCacheTransform = mScrollView.panel.cachedTransform;
            mCenteredObject = target.gameObject;

            Vector3 localTargetPosition = panelCacheTransform.InverseTransformPoint(target.position);
            Vector3 localPanelCenter = panelCacheTransform.InverseTransformPoint(panelCenter);

            Vector3 diffBetwwenCenter = localTargetPosition - localPanelCenter;

            if (!mScrollView.canMoveHorizontally) {
                diffBetwwenCenter.x = 0;
            }

            if (!mScrollView.canMoveVertically) {
                diffBetwwenCenter.y = 0;
            }

            diffBetwwenCenter.z = 0f;

            SpringPanel sp = SpringPanel.Begin(mScrollView.panel.cachedGameObject, panelCacheTransform.localPosition - diffBetwwenCenter, springStrength);
            sp.onFinished = onFinished;
        } else {
            mCenteredObject = null;
        }
    }

    private Vector3 GetLocalCenterToPoint() {
        var corners = mScrollView.panel.localCorners;
        // Corner 0 plus the span scaled by scrollTo: corners (-200,-100) and (200,100) with
        // scrollTo (0,1) give (-200,100).
        var localCenter = corners[2] - corners[0];
        localCenter.Scale(new Vector3(scrollTo.x, scrollTo.y, 1f));
        localCenter = corners[0] + localCenter;
        return localCenter;
    }

    private Vector3 GetScrollToPoint() {
        var corners = mScrollView.panel.worldCorners;
        var worldCenter = corners[2] - corners[0];
        worldCenter.Scale(new Vector3(scrollTo.x, scrollTo.y, 1f));
        worldCenter = corners[0] + worldCenter;
        return worldCenter;
    }

    private void FindScroll() {
        if (mScrollView == null) {
            mScrollView = NGUITools.FindInParents<UIScrollView>(gameObject);
        }
    }

    public void ScrollToChild(Transform target) {
        FindScroll();

        if (mScrollView.panel != null) {
            ScrollToChild(target, GetScrollToPoint());
        }
    }

    #region scrollView API

    /// <summary>
    /// Disabling the SpringPanel halts a running Center or ScrollToChild animation where it is.
    /// </summary>
    public void Stop() {
        if (mScrollView == null || 
            mScrollView.panel == null ||
            mScrollView.panel.cachedGameObject == null) {
            return;
        }
            
        SpringPanel spring = mScrollView.panel.cachedGameObject.GetComponent<SpringPanel>();
        if (spring != null) {
            spring.enabled = false;
        }
    }

    #endregion
}
