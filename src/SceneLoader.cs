using UnityEngine;

/// <summary>
/// The loading screen of loading_scene. It survives the load of SessionData.SceneToLoad (after
/// applying a server config update when the session asks for one) and stays up until the loaded
/// scene calls CloseLoadingScreen; when the session asks to pause after loading, the game then
/// waits, paused, for a tap before the screen goes. Closing it over the menu, at once or on the
/// tap, makes the menu visible.
/// </summary>
public class SceneLoader : MonoBehaviour
{
	static SceneLoader s_instance;

	bool m_waitingForTap;
	float m_savedTimeScale;

	void Awake()
	{
		// An older screen still waiting for its tap gives back the time scale and goes first.
		if (s_instance != null && s_instance.m_waitingForTap)
		{
			Time.timeScale = s_instance.m_savedTimeScale;
			Destroy(s_instance.gameObject);
		}
		s_instance = this;
		DontDestroyOnLoad(gameObject);
	}

	void Start()
	{
		SessionData session = SessionData.instance;
		if (session.NeedServerConfigUpdate)
		{
			Config.instance.ApplyServerChangesIfAny();
		}
		Application.LoadLevel(session.SceneToLoad);
	}

	void Update()
	{
		if (m_waitingForTap && (Input.GetMouseButtonDown(0) || Input.touchCount > 0))
		{
			Time.timeScale = m_savedTimeScale;
			Destroy(gameObject);
			if (Menu.Instance != null)
				Menu.Instance.OnBecomeVisible();
		}
	}

	void OnDestroy()
	{
		if (s_instance == this)
			s_instance = null;
	}

	public static void CloseLoadingScreen()
	{
		if (s_instance == null || s_instance.m_waitingForTap)
			return;
		if (SessionData.instance.PauseAfterLoadingDone)
		{
			s_instance.m_waitingForTap = true;
			s_instance.m_savedTimeScale = Time.timeScale;
			Time.timeScale = 0f;
		}
		else
		{
			Destroy(s_instance.gameObject);
			if (Menu.Instance != null)
				Menu.Instance.OnBecomeVisible();
		}
	}
}
