// Placeholder assets the start registers for Resources.Load: blank stand-ins for the game's art and sound.
using UnityEngine;

public static class Assets
{
	public static void Register()
	{
		Engine.RegisterResource("Configuration", ScriptableObject.CreateInstance<Configuration>());
	}

	/// <summary>A silent clip of the given length in seconds.</summary>
	public static AudioClip Clip(string name, float length)
	{
		AudioClip clip = new AudioClip();
		clip.name = name;
		clip.length = length;
		return clip;
	}
}
