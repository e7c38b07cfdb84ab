/*
 * Draws a line between two points with the GameObject's LineRenderer and fades its alpha out.
 * Blink starts a timed fade, and Show keeps the line fully opaque until Hide. An owner must call
 * DoUpdate each frame, since no Update is defined here.
 */
using UnityEngine;

public class BulletTrail : MonoBehaviour
{
	public float m_trailTime;

	protected LineRenderer _lineRenderer;
	protected float _trailTimeLeft;
	protected Color _alphaColor = Color.white;
	
	public void Blink(Vector3 firstPoint, Vector3 lastPoint)
	{
		DoBlink(firstPoint, lastPoint);
		_trailTimeLeft = m_trailTime;
		gameObject.SetActive(true);
	}

	public void Show(Vector3 posFrom, Vector3 posTo)
	{
		DoBlink(posFrom, posTo);
		// A negative time makes DoUpdate return at once, so the line stays visible until Hide.
		_trailTimeLeft = -1.0f;
		gameObject.SetActive(true);
	}
	
	public void SetPos(Vector3 posFrom, Vector3 posTo)
	{
		_lineRenderer.SetPosition(0, posFrom);
		_lineRenderer.SetPosition(1, posTo);
	}
	
	protected void SetAlpha(float alpha)
	{
		_alphaColor.a = alpha;
		UpdateAlpha();
	}

	protected virtual void DoAwake()
	{
	}
	
	protected virtual void DoBlink(Vector3 firstPoint, Vector3 lastPoint)
	{
		SetPos(firstPoint, lastPoint);
		SetAlpha(1.0f);
	}
	
	protected virtual int GetVertexCount()
	{
		return 2;
	}
	
	protected virtual void UpdateAlpha()
	{
		_lineRenderer.SetColors(_alphaColor, _alphaColor);
	}
	
	public virtual void DoUpdate() 
	{
		if (_trailTimeLeft <= 0.0f)
			return;
			
		_trailTimeLeft -= Time.deltaTime;
		
		if (_trailTimeLeft <= 0.0f)
		{
			Hide();
			return;
		}

		// Alpha falls linearly: with m_trailTime 0.2 and 0.05 left, alpha is 0.25.
		SetAlpha(_trailTimeLeft / m_trailTime);
	}
	
	void Awake()
	{
		_lineRenderer = gameObject.GetComponent<LineRenderer>();
		// The base trail uses two vertices, and subclasses change this by overriding
		// GetVertexCount.
		_lineRenderer.SetVertexCount(GetVertexCount());
		DoAwake();
	}
	
	public void Hide()
	{
		gameObject.SetActive(false);
	}
}
