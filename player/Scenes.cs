// The scene table: builds each scene the game loads with the real classes and the fields a designer would set.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class Scenes
{
	static readonly Dictionary<string, Action> table = new Dictionary<string, Action>
	{
		{ "Ignition", () => new GameObject("Ignition").AddComponent<Ignition>() },
		{ "intro", () => new GameObject("Intro").AddComponent<Intro>() },
	};

	public static bool Build(string name)
	{
		Action build;
		if (!table.TryGetValue(name, out build))
			return false;
		build();
		return true;
	}
}
