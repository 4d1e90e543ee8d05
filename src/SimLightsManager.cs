using UnityEngine;

/// <summary>
/// Present in levels lit by simulated lights: the player's weapons then get a SimLighted
/// component. Instance is null in levels without one.
/// </summary>
public class SimLightsManager : MonoBehaviour
{
	private static SimLightsManager s_instance;

	public static SimLightsManager Instance
	{
		get { return s_instance; }
	}

	void Awake()
	{
		s_instance = this;
	}
}
