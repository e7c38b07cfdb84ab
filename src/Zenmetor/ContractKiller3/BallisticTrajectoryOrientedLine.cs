/*
 * Draws a trajectory with a LineRenderer using the points unchanged. PreUpdate raises the vertex
 * count to maxStepsCount, SetPosition writes each point, and PostUpdate trims the count to the
 * number of stored positions.
 */
using System;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	[RequireComponent(typeof(LineRenderer))]
	public class BallisticTrajectoryOrientedLine : BallisticTrajectory
	{
		private LineRenderer _lineRenderer;
		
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
		}
		
		protected override void SetPosition(int id, Vector3 pos)
		{
			base.SetPosition(id, pos);
			_lineRenderer.SetPosition(id, pos);
		}
	}
}
