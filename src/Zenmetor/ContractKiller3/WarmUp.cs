/*
 * Sets every pass of each shared material under an object, including inactive children, and issues
 * a zero-area triangle for each pass.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	public class WarmUp
	{
		public static void WarmUpAllMaterialsIn(GameObject gameObject)
		{
			Renderer[] renderers = gameObject.GetComponentsInChildren<Renderer>(true);
			foreach (Renderer renderer in renderers)
			{
				if ((renderer != null) && (renderer.sharedMaterial != null))
				{
					WarmUpMaterial(renderer.sharedMaterial);
				}
			}
		}

		private static void WarmUpMaterial(Material material)
		{
			// The push and pop pair restores the GL matrices after the pixel-space setup.
			GL.PushMatrix();
			GL.LoadPixelMatrix(0, 1, 0, 1);
			int passCount = material.passCount;
			for (int pass = 0; pass < passCount; pass++)
			{
				// A pass that SetPass rejects is skipped.
				if (material.SetPass(pass))
				{
					GL.Begin(GL.TRIANGLES);
					GL.Vertex3(0, 0, 0);
					GL.Vertex3(0, 0, 0);
					GL.Vertex3(0, 0, 0);
					GL.End();
				}
			}
			GL.PopMatrix();
		}
	}
}
