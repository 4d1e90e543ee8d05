using UnityEngine;

/// <summary>
/// Frame time that ignores Time.timeScale, for popups and hints that animate while the game is
/// paused. Measured from real time between the frames it is read in, averaged per frame.
/// </summary>
public static class Realtime
{
	static int s_frame = -1;
	static float s_time;
	static float s_deltaTime;

	public static float deltaTime
	{
		get
		{
			int frame = Time.frameCount;
			if (frame != s_frame)
			{
				float now = Time.realtimeSinceStartup;
				s_deltaTime = s_frame >= 0 && frame > s_frame ? (now - s_time) / (frame - s_frame) : 0f;
				s_frame = frame;
				s_time = now;
			}
			return s_deltaTime;
		}
	}
}
