using UnityEngine;

/// <summary>
/// One of the places the player can stand in a level. The transform gives the place and the facing;
/// m_modelState picks the player model's animation set there (standing at a wall edge, behind a
/// block...). HasDispencer is set from the mission's dispenser position when the level starts.
/// </summary>
public class PlayerPosition : MonoBehaviour
{
	public bool CanCover = true;

	public bool HasDispencer;

	/// <summary>
	/// Camera offset, in the player's local space, while in cover at this place.
	/// </summary>
	public Vector3 CameraShift = Vector3.zero;

	public PlayerModelBehaviour.ModelState m_modelState = PlayerModelBehaviour.ModelState.CenterStand;
}
