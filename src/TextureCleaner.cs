/*
 * Replaces the main texture of every material on every active Renderer with one shared 2x2 black
 * and white checker.
 */
using UnityEngine;

public class TextureCleaner
{
	private const int CHECKER_SIZE = 2;

	public static void Action ()
	{
		// Create a single pixel checker texture
		Texture2D texture = new Texture2D(CHECKER_SIZE, CHECKER_SIZE);
		for (int ix = 0; ix < CHECKER_SIZE ; ++ix)
		{
			for (int iy = 0; iy < CHECKER_SIZE; ++iy)
			{
				// Odd coordinate sums are white: (0,0) is black, (1,0) is white.
				texture.SetPixel(iy, ix, ((iy + ix)&1) != 0 ? Color.white : Color.black);
			}
		}
		texture.Apply();
		
		Renderer[] components = Object.FindObjectsOfType(typeof(Renderer)) as Renderer[];
		foreach (Renderer component in components)
		{
			foreach (Material material in component.materials)
			{
				material.mainTexture = texture;
			}
		}
	}
}
