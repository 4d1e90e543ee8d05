using UnityEngine;

/// <summary>
/// On the orthographic camera of a 2D layer (menu background, HUD): sized so that the reference
/// screen height shows referenceHeightPx pixels of worldUnitsPerPixel world units each.
/// </summary>
public class PixelPerfectCamera : MonoBehaviour
{
	public float referenceHeightPx = 640f;
	public float worldUnitsPerPixel = 1f;

	void Awake()
	{
		camera.orthographicSize = referenceHeightPx * worldUnitsPerPixel * 0.5f;
	}
}
