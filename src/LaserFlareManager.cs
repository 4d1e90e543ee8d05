/*
 * Shows laser flare sprites on the HUD that follow world positions. Awake hides a template flare,
 * and ShowLaserFlare clones it, parents the clone beside the template and destroys the clone after
 * the given duration. Every frame, Update maps each tracked world position through the main camera
 * into screen coordinates centred on the screen and scaled by the HUD camera's world units per
 * pixel. It drops entries whose flare has already been destroyed.
 */
using UnityEngine;
using System.Collections.Generic;

public class LaserFlareManager : MonoBehaviour {
	#region private classes
	private	class LaserFlare
	{
		public Vector3 position;
		public GameObject flare;
		public float duration;
	}
	#endregion // private classes

	#region private members

	private GameObject m_laserFlareSample;
	private List<LaserFlare> laserFlareList = new List<LaserFlare>();
	private Vector3 m_screenCenter;
	private float m_worldUnitsPerPixel = 1.0f;

	private static LaserFlareManager	m_instance;
	#endregion // private members

	#region public properties
	static public LaserFlareManager	Instance { get { return m_instance; } }

	#endregion // public properties

	#region unity messages
	// Use this for initialization
	void Awake () {
		// Integer division, so on a 960×640 screen the centre is (480, 320).
		m_screenCenter = new Vector3(Screen.width/2, Screen.height/2, 0);

		m_laserFlareSample = transform.FindChild("laserFlare/laserFlareRays").gameObject;
		m_laserFlareSample.renderer.enabled = false;
	
		m_instance = this;
	}
	
	void Start() 
	{
		if ( HUD_ControlsEventsHandling.Instance != null)
		{
			// Stays at 1 when no HUD controls handler exists, so screen pixels are used directly
			// as local units.
			m_worldUnitsPerPixel = HUD_ControlsEventsHandling.HudCamera.GetComponent<PixelPerfectCamera>().worldUnitsPerPixel;
		}
	}

	void Update () 
	{
		for ( int i = 0; i < laserFlareList.Count; i ++)
		{
			LaserFlare laserFlare = laserFlareList[ i];
			if ( laserFlare.flare)
			{
				// Example: with a projected point of (600, 200) and the centre at (480, 320), the
				// local position is (120, -120) times m_worldUnitsPerPixel. The z value keeps the
				// camera distance scaled by the same factor.
				Vector3 trans = Camera.main.WorldToScreenPoint( laserFlare.position);
				trans -= m_screenCenter;
				trans *= m_worldUnitsPerPixel;
				laserFlare.flare.transform.localPosition = trans;
	
				laserFlare.duration -= Time.deltaTime;
			}
			else
			{
				// The Unity null check catches flares destroyed by the delayed Destroy.
				// Decrementing i keeps the next entry from being skipped after the removal.
				laserFlareList.RemoveAt( i);
				i--;
			}
		}
	}
	#endregion

	#region private functions
	#endregion // private functions

	#region public functions
	public int ShowLaserFlare( Vector3 position, float duration)
	{
		// Without a template nothing is created or tracked, but the method still returns 0.
		if ( m_laserFlareSample != null)
		{
			LaserFlare laserFlare = new LaserFlare();
			laserFlare.flare = (GameObject)Instantiate( m_laserFlareSample);
			laserFlare.flare.transform.parent = m_laserFlareSample.transform.parent;
			laserFlare.position = position;
			laserFlare.flare.renderer.enabled = true;

			Destroy( laserFlare.flare, duration);
			laserFlareList.Add( laserFlare);
		}
		return 0;
	}

	public void HideLaserFlare( int id)
	{
	}
	#endregion // public functions
}
