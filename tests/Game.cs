using System;
using System.IO;
using UnityEngine;

/// <summary>Runs the game from its start in a fresh folder and collects what it prints.</summary>
public class Game : IDisposable
{
	public readonly string Folder = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
	readonly StringWriter output = new StringWriter();
	readonly string previousFolder = Directory.GetCurrentDirectory();

	/// <summary>A game with its save, preferences and caches in a new folder; nothing started yet.</summary>
	public Game()
	{
		Directory.CreateDirectory(Folder);
		Directory.SetCurrentDirectory(Folder);
		Application.persistentDataPath = Path.Combine(Folder, "persistent");
		Engine.Out = output;
		Engine.Reset();
	}

	/// <summary>Passes the three tutorial missions through SaveManager's own calls and saves.</summary>
	public static void PassTutorial()
	{
		Assets.Register();
		for (int i = 0; i < 3; i++)
			SaveManager.instance.IncreaseLocationCurrentMissionIndex("location_0", MissionData.Type.Base);
		SaveManager.instance.Save();
		Engine.Reset();
	}

	/// <summary>A game started on a save whose tutorial is passed, run until the menu is shown.</summary>
	public static Game Menu()
	{
		Game game = new Game();
		PassTutorial();
		game.Start();
		game.Run("wait 2");
		return game;
	}

	/// <summary>Starts the player at the named scene.</summary>
	public Game Start(string scene = "Ignition")
	{
		Player.Boot(scene);
		return this;
	}

	/// <summary>Runs typed commands, one a line, and returns what they printed.</summary>
	public string Run(params string[] commands)
	{
		int from = output.GetStringBuilder().Length;
		foreach (string command in commands)
			Player.Command(command);
		return output.ToString().Substring(from);
	}

	public string Output { get { return output.ToString(); } }

	public void Dispose()
	{
		Engine.Reset();
		Engine.Out = Console.Out;
		Directory.SetCurrentDirectory(previousFolder);
		Directory.Delete(Folder, true);
	}
}
