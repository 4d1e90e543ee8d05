// The start's frame loop and typed commands, one a line.
using System;
using System.Globalization;
using System.Runtime.InteropServices;
using UnityEngine;

public static class Player
{
	/// <summary>Points the engine stand-in at the scene table and loads the first scene.</summary>
	public static void Boot(string firstScene)
	{
		Engine.SceneBuilder = Scenes.Build;
		Engine.ResourcesFolder = System.IO.Path.Combine(AppContext.BaseDirectory, "Resources");
		Assets.Register();
		scaleformStandinSetPrinter(printInvoke);
		Engine.LoadFirstScene(firstScene);
		Engine.Frame();
	}

	// The Scaleform renderer stand-in's hooks: a message from the menu movie, and where its invoke lines go.
	[DllImport("scaleformplugin")]
	static extern void scaleformStandinPost(string command, string args);
	[DllImport("scaleformplugin")]
	static extern void scaleformStandinSetPrinter(Printer printer);
	delegate void Printer(string line);
	static readonly Printer printInvoke = line => Engine.Print("invoke", line);

	/// <summary>Runs one typed command; false when the player should stop.</summary>
	public static bool Command(string line)
	{
		string[] words = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 0)
			return true;
		switch (words[0])
		{
			case "frames":
				for (int i = int.Parse(words[1]); i > 0; i--)
					Engine.Frame();
				break;
			case "wait":
				Engine.Run(float.Parse(words[1], CultureInfo.InvariantCulture));
				break;
			case "flash":
				scaleformStandinPost(words[1], string.Join(" ", words, 2, words.Length - 2));
				Engine.Frame();
				break;
			case "click":
				Engine.Click(line.Trim().Substring(6));
				Engine.Frame();
				break;
			case "press":
			case "release":
			case "tap":
				if (!EZInput.Raise(words[1], words[0] == "press" ? POINTER_INFO.INPUT_EVENT.PRESS
					: words[0] == "release" ? POINTER_INFO.INPUT_EVENT.RELEASE : POINTER_INFO.INPUT_EVENT.TAP))
					Engine.Print("error", "no control shown named " + words[1]);
				Engine.Frame();
				break;
			case "touch":
				// touch X Y [X2 Y2]: a finger goes down at X Y (and moves to X2 Y2), then lifts, a frame each.
				Vector2 at = new Vector2(float.Parse(words[1], CultureInfo.InvariantCulture), float.Parse(words[2], CultureInfo.InvariantCulture));
				Engine.Touch(0, TouchPhase.Began, at);
				Engine.Frame();
				if (words.Length > 4)
				{
					at = new Vector2(float.Parse(words[3], CultureInfo.InvariantCulture), float.Parse(words[4], CultureInfo.InvariantCulture));
					Engine.Touch(0, TouchPhase.Moved, at);
					Engine.Frame();
				}
				Engine.Touch(0, TouchPhase.Ended, at);
				Engine.Frame();
				break;
			case "key":
				Engine.PressKey(words[1]);
				Engine.Frame();
				break;
			case "pause":
				// pause on|off: the app goes to the background or comes back.
				Engine.Broadcast("OnApplicationPause", words[1] == "on");
				Engine.Frame();
				break;
			case "quit":
				return false;
			default:
				Engine.Print("error", "unknown command: " + words[0]);
				break;
		}
		return true;
	}
}
