using UnityEngine;

/// <summary>
/// Put on every grenade in flight; HaveGrenades is true while at least one of them exists, so the
/// HUD can show its grenade marker.
/// </summary>
public class GrenadeHandler : MonoBehaviour
{
	static int s_count;

	public static bool HaveGrenades
	{
		get { return s_count > 0; }
	}

	void Awake()
	{
		s_count++;
	}

	void OnDestroy()
	{
		s_count--;
	}
}
