// The start: the Unity player's part. Loads the first scene, runs frames and reads typed commands.
using System;

static class Program
{
	static int Main(string[] args)
	{
		Player.Boot(args.Length > 0 ? args[0] : "Ignition");
		string line;
		while ((line = Console.ReadLine()) != null)
		{
			if (!Player.Command(line))
				break;
		}
		return 0;
	}
}
