/*
 * Draws a trajectory as a flat ribbon mesh. Each point becomes two vertices offset up and down by
 * WIDTH, and each segment is joined by two triangles. Init builds the mesh for the step count,
 * SetPosition writes each point's vertex pair into a kept array, and PostUpdate uploads that array
 * to the mesh.
 */
using System;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	[RequireComponent(typeof(MeshFilter))]
	[RequireComponent(typeof(MeshRenderer))]
	public class BallisticTrajectoryLine : BallisticTrajectory
	{
		private Mesh _mesh;
		private Vector3[] _vertices = null;
		
		private const float WIDTH = 0.1f;	// Half of the line width
		
		protected override void Init(int stepsCount)
		{			
			// stepsCount points make stepsCount - 1 segments.
			CreateMesh(stepsCount - 1);
		}

		protected override void SetPosition(int id, Vector3 pos)
		{
			base.SetPosition(id, pos);
			_vertices[id * 2] = pos + new Vector3(0f, WIDTH, 0f);
			_vertices[id * 2 + 1] = pos - new Vector3(0f, WIDTH, 0f);
		}

		protected override void PreUpdate()
		{
		}

		protected override void PostUpdate()
		{
			_mesh.vertices = _vertices;	
		}

		private void CreateMesh(int segmentsCount)
		{
			// Each point owns the top vertex at an even index and the bottom vertex at the next
			// odd index. For example, 4 segments give 10 vertices and 24 triangle indices.
			_vertices = new Vector3[2 * (segmentsCount + 1)];
			var uvs = new Vector2[2 * (segmentsCount + 1)];
			
			// U runs from 0 to 1 along the ribbon in steps of 1/segmentsCount, and V is 1 on the
			// top edge and 0 on the bottom edge.
			float t = 1f / segmentsCount;
			float p = 0f;
			
			for (int i = 0; i <= segmentsCount; ++ i)
			{
				_vertices[i * 2] = Vector3.zero;
				_vertices[i * 2 + 1] = Vector3.zero;
				
				uvs[i * 2] = new Vector2(p, 1);
				uvs[i * 2 + 1] = new Vector2(p, 0);
				
				p += t;
			}

			var triangles = new int[6 * segmentsCount];
			int index = 0;
			
			for (int i = 0; i < segmentsCount; ++ i)
			{
				int vIndex = i * 2;
					
				// Two triangles cover the quad between point i (vIndex, vIndex+1) and point i+1
				// (vIndex+2, vIndex+3).
				triangles[index++] = vIndex;
				triangles[index++] = vIndex + 2;
				triangles[index++] = vIndex + 1;
					
				triangles[index++] = vIndex + 1;
				triangles[index++] = vIndex + 2;
				triangles[index++] = vIndex + 3;
			}
			
			_mesh = new Mesh();

			_mesh.vertices  = _vertices;
			_mesh.uv        = uvs;
			_mesh.triangles = triangles;
	
			GetComponent<MeshFilter>().mesh = _mesh;
		}
	}
}
