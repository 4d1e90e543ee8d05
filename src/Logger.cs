using System;
using System.IO;
using UnityEngine;

/// <summary>
/// The game's event log: one line per call, with the time, appended to Const.LOG_FILENAME under
/// the persistent data folder.
/// </summary>
public static class Logger
{
	public static void log(string message)
	{
		File.AppendAllText(Path.Combine(Application.persistentDataPath, Const.LOG_FILENAME), DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "\t" + message + "\n");
	}
}
