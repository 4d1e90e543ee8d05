using UnityEngine;

/// <summary>
/// Crosshair whose child animations are frozen and scrubbed by weapon spread, so the clip time
/// stands for the crosshair width rather than playback.
/// </summary>
public class HUD_Crosshair : MonoBehaviour
{
	private Animation[] m_animations;
	private bool b_camera_set = false;

	// offset (screen pixels) from centre of the screen to the enemy health hud element if used
	// set to 0 if different hud element is to be used
	public float enemyHealthOffset = 0;

	public float offset
	{
		get { return m_offset; }
	}

	void Start ()
	{
		m_animations = GetComponentsInChildren<Animation>();

		foreach (Animation anim in m_animations)
		{
			AnimationState state = anim[anim.clip.name];
			state.time = 0;
			// Speed 0 keeps the clip from playing; Update sets its time each frame instead.
			state.speed = 0;
		}

		m_offset = enemyHealthOffset;

	}

	void Update ()
	{
		// Retried every frame until one pass finds every child sprite already on the HUD camera,
		// since sprites may only be reassigned after this script starts.
		if (!b_camera_set)
		{
			Camera hud_camera = HUD_ControlsEventsHandling.HudCamera;
			b_camera_set = true;
			SpriteRoot[] sprites = GetComponentsInChildren<SpriteRoot>();
			foreach (SpriteRoot sprite in sprites)
			{
				if (sprite.RenderCamera != hud_camera)
				{
					sprite.RenderCamera = hud_camera;
					// Any change forces another pass next frame, so the scrubbing below waits
					// until a frame with no reassignment.
					b_camera_set = false;
				}
			}
			EZScreenPlacement scrPos = GetComponent<EZScreenPlacement>();
			if(scrPos != null)
			{
				scrPos.RenderCamera = hud_camera;
			}
		}

		// get dispersion
		
		float dispersion;
		if(PlayerBehaviour.m_Instance)
		{
			dispersion = PlayerBehaviour.m_Instance.getCurrentWeapon().currentWanderCoeff;
		}
		else
		{
			dispersion = 0.1f;
		}

		{
			Camera hud_camera = HUD_ControlsEventsHandling.HudCamera;
			// Example: spread 0.2 with orthographic size 500 gives a clip time of 0.1 seconds.
			float time_offset = dispersion * hud_camera.orthographicSize / 1000f;
			float reqd_offset = 0f;
			
			if (b_camera_set)
			{
				foreach (Animation anim in m_animations)
				{
					AnimationState state = anim[anim.clip.name];
					state.time = time_offset;
					state.speed = 0;

					PackedSprite sprite = anim.GetComponent<PackedSprite>();
					if(sprite != null)
					{
						// refresh offset according to camera if changed since last frame.
						sprite.SetOffset(sprite.offset);

						// Only the last animated sprite that has a PackedSprite sets this width.
						reqd_offset = sprite.width;
					}
				}
			}

			// If user has required to change where the offset is calculated from
			if (enemyHealthOffset == 0)
			{
				// Example: spread 0.2, size 500 and sprite width 20 give an offset of 120.
				m_offset = dispersion * hud_camera.orthographicSize + reqd_offset;
			}
		}
	}

	private float m_offset;
};
