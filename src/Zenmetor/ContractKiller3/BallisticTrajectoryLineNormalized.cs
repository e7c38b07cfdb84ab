/*
 * Draws a trajectory with a LineRenderer and can reproject points from a world camera's view into
 * a drawing camera's view, so the line matches when their fields of view differ. PreUpdate raises
 * the vertex count to maxStepsCount. PostUpdate trims the count to the stored points and sets the
 * end width from a curve evaluated at the path's total length.
 */
using System;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{	
	[RequireComponent(typeof(LineRenderer))]
	public class BallisticTrajectoryLineNormalized : BallisticTrajectory
	{
		public bool normalizeFirst;
		public float startWidth = 0.03f;      
		public AnimationCurve endWidthCurveByLength;

		private Camera _drawingCamera;
		private Camera _worldCamera;
		private LineRenderer _lineRenderer;
		
        public void SetDrawingCameras(Camera drawingCamera, Camera worldCamera)
        {
            _drawingCamera = drawingCamera;		
            _worldCamera = worldCamera;			
        }
		
		protected override void Init(int stepsCount)
		{		
			_lineRenderer = GetComponent<LineRenderer>();
			_lineRenderer.SetVertexCount(stepsCount);
		}
		
		protected override void PreUpdate()
		{
			_lineRenderer.SetVertexCount(maxStepsCount);	
		}

		protected override void PostUpdate()
		{
			_lineRenderer.SetVertexCount(positions.Count);
						
			float length = 0f;
			// The polyline length is summed over consecutive points, so fewer than two points give
			// 0.
			for (int i = 1; i < positions.Count; ++ i)
			{
				length += (positions[i] - positions[i-1]).magnitude;
			}
			
			_lineRenderer.SetWidth(startWidth, endWidthCurveByLength.Evaluate(length));			
		}
		
		protected override void SetPosition(int id, Vector3 pos)
		{
			base.SetPosition(id, pos);

            var normalizedPos = pos;
            if (_drawingCamera != null && _worldCamera != null)
            {
                // With normalizeFirst only the first point is reprojected; otherwise every point
                // except the first is reprojected.
                if ((normalizeFirst && id == 0) || (!normalizeFirst && id > 0))
                {
                    // This is an exact comparison, so reprojection is skipped only when both
                    // fields of view are identical.
                    if (!Equals(_drawingCamera.fieldOfView, _worldCamera.fieldOfView))
                    {
                        // Takes the point to the world camera's viewport coordinates, then back to
                        // world space through the drawing camera, keeping the same screen position
                        // and distance from the camera.
                        normalizedPos = _drawingCamera.ViewportToWorldPoint(_worldCamera.WorldToViewportPoint(pos));
                    }
                }
            }

			_lineRenderer.SetPosition(id, normalizedPos);
		}
	}
}
