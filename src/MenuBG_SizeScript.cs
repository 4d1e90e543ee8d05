/*
 * Scales the sprite so its height equals the parent camera's pixel height while keeping its aspect
 * ratio. For example, a 960×640 sprite on a 320-pixel camera becomes 480×320.
 */
using UnityEngine;

public class MenuBG_SizeScript : MonoBehaviour 
{
	void Start () 
	{
		PixelPerfectCamera camera = transform.parent.GetComponent<PixelPerfectCamera>();
		Sprite sprite = GetComponent<Sprite>();
		
		float w = sprite.width;
		float h = sprite.height;
		
		float scale = (sprite.height / camera.camera.pixelHeight);
		
		w /= scale;
		h /= scale;
		sprite.SetSize(w, h);
	}
}
