/*
 * Immediate-mode GL helpers that draw coloured lines, triangles, rectangles, diamonds and arrows
 * during GUI events, plus 2D position extensions. Each primitive runs between Begin and End. Begin
 * works only on Repaint, creates one shared blended material on first use, and saves GUI and GL
 * state. End closes the primitive and restores that state.
 */
using UnityEngine;

namespace SS {

public static class Drawing {

	private static Material mat = null;
	private static Matrix4x4 matrix;
	private static Color savedColor;

	public static Vector2 Get2DPosition(this Component component) {
		Vector3 position = component.transform.position;
		return new Vector2(position.x, component.transform.position.y);	
	}

	public static void Set2DPosition(this Component comp, float x, float y) {
		comp.transform.position = new Vector3(x, y, 0f);
	}

	/// <summary>
	/// Returns false for every event except Repaint, so callers draw nothing then; a true result
	/// obliges the caller to open a GL primitive and call End, which pops the matrix pushed here.
	/// </summary>
	private static bool Begin () {
		if (Event.current.type != EventType.Repaint) {
			return false;
		}
		matrix = GUI.matrix; 
		if (!mat) {
			mat = new Material ("Shader \"Lines/Colored Blended\" {SubShader { Pass {     Blend SrcAlpha OneMinusSrcAlpha     ZWrite Off Cull Off Fog { Mode Off }     BindChannels {      Bind \"vertex\", vertex Bind \"color\", color }} } }");
			mat.hideFlags = HideFlags.HideAndDontSave;
			mat.shader.hideFlags = HideFlags.HideAndDontSave;
		}
		savedColor = GUI.color;
		GL.PushMatrix (); //save current matrix
		mat.SetPass(0);
		return true;
	}

	private static void End() {
		GL.End ();
		GL.PopMatrix();
		GUI.matrix = matrix;
		GUI.color = savedColor;
	}

	public static void DrawLine(Vector2 a, Vector2 b, Color color) {
		bool isAllowedToDraw = Begin ();
		if (!isAllowedToDraw) {
			return;
		}
		GL.Begin(GL.LINES);
		GL.Color(color);
		GL.Vertex (a);
		GL.Vertex (b);
		End ();
	}

	public static void DrawTriangle(Vector2 a, Vector2 b, Vector2 c, Color color) {
		bool isAllowedToDraw = Begin ();
		if (!isAllowedToDraw) {
			return;
		}
		GL.Begin(GL.TRIANGLES);
		GL.Color(color);
		GL.Vertex (a);
		GL.Vertex (b);
		GL.Vertex (c);
		End ();
	}

	public static void DrawRect(Vector2 a, Vector2 b, Color color) {
		bool isAllowedToDraw = Begin ();
		if (!isAllowedToDraw) {
			return;
		}
		// Strip order a, (a.x,b.y), (b.x,a.y), b yields two triangles filling the box with
		// opposite corners a and b; a=(0,0), b=(2,1) gives (0,0),(0,1),(2,0),(2,1).
		GL.Begin(GL.TRIANGLE_STRIP);
		GL.Color(color);
		GL.Vertex (a);
		GL.Vertex (new Vector2(a.x, b.y));
		GL.Vertex (new Vector2(b.x, a.y));
		GL.Vertex (b);
		End ();
	}

	/// <summary>
	/// Diamond inscribed in the box a..b: a=(0,0), b=(4,2) gives top (2,2), bottom (2,0), left
	/// (0,1), right (4,1), drawn as two triangles sharing the vertical diagonal.
	/// </summary>
	public static void DrawRhombus(Vector2 a, Vector2 b, Color color) {
		Vector2 center = (a + b) / 2.0f;
		float height = b.y - a.y;
		float width = b.x - a.x;
		DrawTriangle(center + Vector2.up * height/2.0f, center-Vector2.up * height/2.0f, center-Vector2.right * width/2.0f, color);
		DrawTriangle(center + Vector2.up * height/2.0f, center-Vector2.up * height/2.0f, center+Vector2.right * width/2.0f, color);
	}

	public static void DrawArrow(Vector2 a, Vector2 b, Color color) {
		DrawLine(a, b, color);
		Vector2 ab = b - a;
		// The head is a fixed 10-unit triangle at the midpoint pointing toward b: a=(0,0),
		// b=(100,0) gives tip (55,0) and base (45,5),(45,-5); if a equals b it collapses to a
		// point.
		Vector2 normalized = ab.normalized * 10;
		Vector2 center = (a + b)/2.0f;
		Vector2 orthogonal = new Vector2(-normalized.y, normalized.x);
		DrawTriangle(center + normalized/2.0f, center - normalized/2.0f + orthogonal/2.0f, center - normalized/2.0f - orthogonal/2.0f, color);
	}

	public static void DrawRhombusOrRect(Vector2 a, Vector2 b, bool useRhombus, Color color) {
		if (useRhombus) {
			DrawRhombus(a,b,color);
		} else {
			DrawRect(a, b, color);
		}

	}
	
}

}
