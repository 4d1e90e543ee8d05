/*
 * Intro scene. Start clears persistent data and sets up the device; Update then counts frames,
 * plays the intro movie on frame 12 and starts the game on the following frame.
 */
using UnityEngine;
using AStats;
using System.IO;

public class Intro : MonoBehaviour 
{
	const int TICK_DELAY = 12;
	bool m_moviePlayed = false;
	bool m_gameStarted = false;
	
	static int m_tickCount = 0;
	
	void Start ()
	{
		m_moviePlayed = false;
		m_gameStarted = false;
		m_tickCount = 0;
		GL.Clear(true, true, Color.black);
		AJavaTools.Util.Init (null);
		AJavaTools.Util.VerifySignature();		
		Application.backgroundLoadingPriority = ThreadPriority.High;
		Screen.sleepTimeout = 0;
		// Deletes the whole persistent data directory and its contents each time the intro starts.
		if (Directory.Exists(Application.persistentDataPath))
		{
			Directory.Delete(Application.persistentDataPath, true);
		}
	}
	
    void Update ()
    {
        if (!m_gameStarted)
        {
			GL.Clear(true, true, Color.black);
        }
        m_tickCount++;
		if (m_tickCount > TICK_DELAY)
		{
            UpdateIntroMovie();
		}
		if (m_moviePlayed && !m_gameStarted)
		{
			StartGame();
			m_gameStarted = true;
        }
        // Placed after the start check, so the game starts on a later frame than the movie call.
        if (m_tickCount == TICK_DELAY)
        {
            GL.Clear(true, true, Color.black);
            PlayIntroMovie();
        }
    }
	
	/// <summary>
	/// Queues either the first location's current mission, when the first tutorial is needed, or
	/// the menu with a server config update, then loads the loading scene.
	/// </summary>
	public static void StartGame()
	{
        if (SaveManager.instance.needToLoadFirstTutorialMission)
            SessionData.instance.RunLevel(Config.instance.allLocationData[0].currentMission, false);
        else
        {
            SessionData.instance.SceneToLoad = "menu";
            SessionData.instance.PauseAfterLoadingDone = false;
            SessionData.instance.NeedServerConfigUpdate = true;    
        }
		GL.Clear(true, true, Color.black);
		Application.LoadLevel("loading_scene");
	}
	
	void PlayIntroMovie()
	{
		// Picks the xga file when the screen is wider than 960 pixels, otherwise wvga.
		iPhoneUtils.PlayMovie( "intro/intro_" + (Screen.width > 960 ? "xga" : "wvga") + ".3gp", Color.black, iPhoneMovieControlMode.CancelOnTouch, iPhoneMovieScalingMode.AspectFit );
        m_moviePlayed = true;
	}
	
	void UpdateIntroMovie()
	{
	}
}
