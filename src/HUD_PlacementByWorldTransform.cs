/*
 * Keeps a HUD marker over a world object. The target is projected with Camera.main and placed back
 * through renderCamera. A random starting offset shrinks by a factor of 0.8 each frame, so the
 * marker glides onto the target. Pressing it hides it for good.
 */
using UnityEngine;

public class HUD_PlacementByWorldTransform : MonoBehaviour 
{
	public Transform target_transform;
	public Vector3 world_offset_vector;
	public Camera renderCamera;

	public bool pressed
	{
		get { return m_pressed; }
	}

	private bool m_pressed;
	private Vector3 screen_offset;

	void Start () 
	{
		if(renderCamera)
		{
			// Offset within plus or minus one screen width and height; it stays zero when
			// renderCamera is unset at Start.
			screen_offset = new Vector3((UnityEngine.Random.value-0.5f)*2*renderCamera.pixelWidth,(UnityEngine.Random.value-0.5f)*2*renderCamera.pixelHeight, 0 );
		}

		if(renderer)
			renderer.enabled = false;
	}
	
	private void SwitchMarker(bool state)
	{

		PackedSprite sprite = GetComponent<PackedSprite>();
		if(sprite)
		{
			sprite.PlayAnim(state ? 1 : 0);
		}
	}
	
	void Update () 
	{
		if(target_transform && renderCamera)
		{		
			// The marker stays hidden until a target and camera exist, and never reappears after
			// OnButtonPressed.
			if(renderer && !m_pressed)
			{
				renderer.enabled = true;
			}

			Vector3 posInWorld_OfTargetObject = target_transform.position;
			posInWorld_OfTargetObject += world_offset_vector;
		
			Vector3 posInScreenPixel_OfTargetObj = Camera.main.WorldToScreenPoint(posInWorld_OfTargetObject); 
			posInScreenPixel_OfTargetObj+=screen_offset;
			// After 10 frames the offset is about 0.107 of its start, since 0.8 to the tenth power
			// is about 0.107.
			screen_offset*=0.8f;
			transform.position = renderCamera.ScreenToWorldPoint(posInScreenPixel_OfTargetObj);
		}
	}

	public void OnButtonPressed()
	{
		renderer.enabled = false;
		collider.enabled = false;
		m_pressed = true;
	}
		
}
