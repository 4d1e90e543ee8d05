using UnityEngine;


// The wheel class is a fairly simple class that cares only about what the individual wheel does


public class Wheel
{   
	/// <summary>
	/// Holds per-wheel state only; with no methods, all updates come from the code that owns each
	/// instance.
	/// </summary>
	public WheelCollider  collider;						// Reference to the collider for this wheel

	public Transform	  wheelGraphic;					// Reference to the graphic that is actually spinning - not used here, though you might want to use it
	public Transform	  tireGraphic;					// Reference to the tire model - I separate the hub from the tire
	
	public bool			  driveWheel;
	public bool			  steerWheel;
	
	public int			  lastSkidmark = -1;
	public Vector3		  lastEmitPosition = Vector3.zero;
	public float		  lastEmitTime = Time.time;
	public Vector3	  	  wheelVelo = Vector3.zero;
	public Vector3	  	  groundSpeed = Vector3.zero;	
}
