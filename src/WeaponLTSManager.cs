using UnityEngine;

/// <summary>
/// Fires the LTS weapons (WeaponParameters.WeaponType.LTS) of the level; WeaponBehaviour hands
/// each LTS shot to the one instance. A shot of the laser targeting system calls in the level's
/// airstrike (FakeStrike), unless one is already under way; it waits for no end of the strike.
/// </summary>
public class WeaponLTSManager : MonoBehaviour
{
	private static WeaponLTSManager s_instance;

	public static WeaponLTSManager Instance
	{
		get { return s_instance; }
	}

	void Awake()
	{
		s_instance = this;
	}

	public void shoot()
	{
		if (!FakeStrike.IsActive)
			FakeStrike.StartStrike(null);
	}
}
