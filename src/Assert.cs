using System;
using UnityEngine;

/// <summary>
/// Checks that log a failed condition as an error and let the game go on; Throw stops the caller.
/// </summary>
public static class Assert
{
	public static void Test(bool condition)
	{
		Test(condition, "assertion failed");
	}

	public static void Test(bool condition, string message)
	{
		if (!condition)
		{
			Debug.LogError("Assert: " + message);
		}
	}

	public static void Throw(string message)
	{
		throw new Exception(message);
	}
}
