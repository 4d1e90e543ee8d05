using UnityEngine;

/// <summary>
/// Device quality tier. On this (desktop) player no device is an iPad 2 or a low-end Facebook
/// device. The shader detail level drops from Const.MAX_LOD to Const.MIN_LOD while an airstrike
/// runs; nothing is drawn here, so DebugString is where the level shows.
/// </summary>
public static class QualitySetter
{
	public static bool IPad2Device;
	public static bool IsFacebookLowend;

	static int s_airStrikes;

	static int ShaderLOD
	{
		get { return s_airStrikes > 0 ? Const.MIN_LOD : Const.MAX_LOD; }
	}

	public static string DebugString
	{
		get { return "platform " + Application.platform + ", iPad2 " + IPad2Device + ", fb lowend " + IsFacebookLowend + ", LOD " + ShaderLOD; }
	}

	public static void AirStrikeStarted()
	{
		s_airStrikes++;
	}

	public static void AirStrikeEnded()
	{
		if (s_airStrikes > 0)
			s_airStrikes--;
	}
}
