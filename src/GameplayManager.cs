/*
 * Runs one mission's outcome from a scene-wide singleton. Start sets status to Playing and seeds
 * the countdown from the mission data. Each Update calls CheckGameStatus, which runs the timer
 * while Playing and turns an elapsed timer into a game event. ProcessGameEvent passes every event
 * to SessionData first, then maps some of them to Win or Fail; both of those return at once when
 * status is already Win or Fail, so the first outcome stands. After an outcome, later frames
 * report stats and schedule DisplayMissionRecap after m_popupDelay, which Win and Fail set to the
 * length of the win or lose sound.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GameplayManager : MonoBehaviour
{
    public bool m_isWarTime = false;   // Has the war been declared?

	// Singleton for this instance of the gameplay manager
	public static GameplayManager m_Instance;
    /// <summary>
    /// Playing is the only state in which CheckGameTime runs and in which Win or Fail take effect;
    /// Win and Fail are never left in this class.
    /// </summary>
    public enum Status
    {
        Playing = 0,
        Win = 1,
        Fail = 2
    }
    
    // Status of the game
    private Status m_status;
    public Status status {
        get {
            return m_status;
        }
    } 
    
	// Show muzzle flash for player
	public bool m_showMuzzleFlashForPlayer = true;
    
    // Delay to display pop-ups
	private float m_popupDelay;
    
    // Game time left and animation thresholds
    private float m_gameTimeLeft = 0;
    /// <summary>
    /// Seconds left on the clock at which the timed win or lose animation starts. Each fires at
    /// most once per mission, guarded by m_timeConditionAnimated.
    /// </summary>
    private float m_winAnimationTime = 3.0f;
    private float m_loseAnimationTime = 1.0f;
    
    public float GameTimeLeft {
        get {
            return m_gameTimeLeft;
        }
    }
    
    // Crits
	private float m_critsProbMultiplier = 1.0f;
    public float critsProbMultiplier {
        get {
            return m_critsProbMultiplier;
        }
        set {
            m_critsProbMultiplier = value; 
        }
    }
    
    // Infinite ammo
    private bool m_hasInfiniteAmmo = false;
    public bool hasInfiniteAmmo {
        get {
            return m_hasInfiniteAmmo;
        }
    }
    public void setInfiniteAmmo(bool inf) {
        m_hasInfiniteAmmo = inf;
    }
    
    // Invincibility
    private bool m_invincibility = false;
    public bool hasInvincibility {
        get {
            return m_invincibility;
        }
    }
    public void setInvincibility(bool inv) {
        m_invincibility = inv;
    }
    
    // Min crits prob
    private float m_critsMinProbability = 0;
    public float critsMinProbability {
        get {
            return m_critsMinProbability;
        }
    }    
    public void setCritsMinProb(float prob) {
        m_critsMinProbability = prob;
    }
    
    // Arcade recap
    public string m_arcadeRecapPopup = string.Empty;
    
	void Awake()
	{
		// Only the listed GPU names keep the default of true. Any other name, including an unknown
		// one, turns the player's muzzle flash off.
		switch(SystemInfo.graphicsDeviceName) {
		case "PowerVR SGX 543": 
		case "PowerVR SGX 540": 
		case "Mali-400 MP": 
		case "Adreno 205": 
		case "Adreno (TM) 220": 
		case "Adreno 220": 
		case "ULP GeForce": 
		case "NVIDIA Tegra":
			break;
		default:
			m_showMuzzleFlashForPlayer = false; // Do not show the player's muzzle flash
			break;
		}

		// Set the singleton instance
		m_Instance = this;
        
		// Loaded additively, so the HUD scene is added on top of the gameplay scene instead of
		// replacing it.
		Application.LoadLevelAdditive("hud2_scene");   // Load-level-additive the HUD (which contains pause menu and bottoms)

		// Delay present on the pop-ups so the player can see the win animation. Pop-ups will appear starting from this time.
		m_popupDelay = 1;
	}

	// Use this for initialization
	void Start()
	{
		// Clearing m_timeConditionAnimated here lets the timed animation fire once for this
		// mission. With no mission data the timer stays at 0, but CheckGameTime also returns early
		// in that case.
		m_status = Status.Playing;

        // Initialize counters
        if (SessionData.instance.missionData != null)
        {
            m_gameTimeLeft = SessionData.instance.missionData.TimeLimitValue;
            m_timeConditionAnimated = false;
            
            if (SessionData.instance.missionType == MissionData.Type.Arcade) 
            {
                string missionLocation = SessionData.instance.missionData.location_id;
                // For example, location "desert" on wave 3 gives "desert  wave_3", with two spaces
                // before "wave_".
                string missionid = missionLocation + "  wave_" + EnemiesManager.Instance.CurrentWaveNumber;
                GlobalManager.LogEvent("FC_ARCADE_MISSION_STARTED", missionid, SessionData.instance.scores, SaveManager.instance.currentChapter.number);
            }
            else
            {
                GlobalManager.LogEvent("FC_MISSION_STARTED", SessionData.instance.missionData.id_string, SaveManager.instance.currentChapter.number);
            }
        }

        SceneLoader.CloseLoadingScreen();


        // In mission test mode, SessionData is asked to move on to the next mission after a delay.
        if (SessionData.instance.MissionsTestBehaviour)
        {
            SessionData.instance.TestNextMissionDelayed();
        }
	}
    
    // Updates game time left.
    // Checks for all loss/win conditions.
    void Update()
    {        
        // Runs every frame; while this component is disabled, Unity stops calling Update, and the
        // status checks stop with it.
        CheckGameStatus();
        
        // Check IAP products purchase status, fix for purchases which didnt complete after app has been suspended by huge payments dialogs
        if (PopupBuyIAP.Instance == null)
        {
            // Runs every frame for as long as no purchase popup instance exists.
            GlobalManager.instance.CheckIAPRetrievePurchasedProduct();
        }
    }
    
    private void ReportLeaderboards()
    {
        
    }
    
    // Checks if the current game status is in victory or failure (loose or win)
    void CheckGameStatus()
    {
        // The Win and Fail branches do the same work. While the recap call is still pending,
        // IsInvoking stops later frames from reporting stats and scheduling the recap again.
        switch (m_status)
        {
            case Status.Win:
                if (!IsInvoking("DisplayMissionRecap"))
                {
                    ReportStats();
                    
                    // Report leaderboards
                    ReportLeaderboards();
                    
                    GameStatistics.reportAcievements();
                    GlobalManager.LogEvent("FC_TOTAL_CURRENCY", SaveManager.instance.softCurrency.ToString(), SaveManager.instance.currentChapter.number, SaveManager.instance.hardCurrency);
            
                    Invoke("DisplayMissionRecap", m_popupDelay);
                }
                break;
            case Status.Fail:
                if (!IsInvoking("DisplayMissionRecap"))
                {
                    ReportStats();
                    
                    // Report leaderboards
                    ReportLeaderboards();
                    
                    GameStatistics.reportAcievements();
                    GlobalManager.LogEvent("FC_TOTAL_CURRENCY", SaveManager.instance.softCurrency.ToString(), SaveManager.instance.currentChapter.number, SaveManager.instance.hardCurrency);
                
                    Invoke("DisplayMissionRecap", m_popupDelay);
                }
                break;
            case Status.Playing:
                // Only a running mission advances the timer, so the clock freezes once an outcome
                // is set.
                CheckGameTime();
                break;     
        }    
    }
    
    // Checks for timed conds
    private bool m_timeConditionAnimated = false;
    /// <summary>
    /// Counts down m_gameTimeLeft by scaled frame time, so a zero timeScale stops the clock. For
    /// example, a win limit of 10 seconds starts the animation after 7 seconds, when 3 are left,
    /// and raises TimeElapsedWin once the value reaches 0 or less. Time limit types other than
    /// Loose and Win leave the countdown alone.
    /// </summary>
    void CheckGameTime()
    {
        SessionData data = SessionData.instance;
        MissionData mdata = data.missionData;
    
        if (mdata == null)
        {
            return;
        }
        
        switch (mdata.TimeLimitType)
        {
            case MissionData.TimeLimit.Loose:
                // Loose after this time
                m_gameTimeLeft -= Time.deltaTime;
                
                // Animate?
                if (!m_timeConditionAnimated && m_gameTimeLeft <= m_loseAnimationTime)
                {
                    AnimateTimedLoseCondition();
                    m_timeConditionAnimated = true;
                }
                    
                
                // Goes through ProcessGameEvent rather than calling Fail directly, so SessionData
                // also receives the timeout event.
                if (m_gameTimeLeft <= 0) 
                    ProcessGameEvent(GameEvent.TimeElapsedLoose);

                break;
            
            case MissionData.TimeLimit.Win:
                // Win after this time
                m_gameTimeLeft -= Time.deltaTime;
                
                // Animate?
                if (!m_timeConditionAnimated && m_gameTimeLeft <= m_winAnimationTime)
                {
                    AnimateTimedWinCondition();
                    m_timeConditionAnimated = true;
                }
                
                if (m_gameTimeLeft <= 0) 
                    ProcessGameEvent(GameEvent.TimeElapsedWin);
                break;
        }	
        
        // Checked after the switch, so the frame in which the timer ended the mission is not added
        // to the session time.
        if (status == Status.Playing) {
            data.UpdateTime(Time.deltaTime);
        }
    }
    
    private void PrepareFinish()
    {
        // Sets the end-of-mission state before the outcome: an invulnerable player, tutorial locks
        // lifted, the hint hidden and controls disabled. timeScale goes back to 1 because Invoke
        // and WaitForSeconds use scaled time; a paused or slowed game would otherwise hold back
        // the end animation and the delayed recap.
        PlayerBehaviour.m_Instance.SetInvulnerable(true);
        
        HUD_TutorialHandler.Instance.UnlockControls();
        HUD_TutorialHandler.Instance.HideHintPopup();
        HUD_ControlsEventsHandling.Instance.SetEnabled(false);
        
        Time.timeScale = 1;
    }
    
    // Fails the mission
    public void Fail(string reason)
    {
        // A later loss event cannot override an earlier win, and the reverse also holds; repeated
        // events after the end are ignored here.
        if (m_status == Status.Fail || m_status == Status.Win) {
            return;
        }
        
        // Show message
        if (SessionData.instance.missionType != MissionData.Type.Arcade)
        {
            HUD_MessageManager.Instance.ShowRecapMessage(TextManager.getString("mission_recap_title_failed"), Color.red);
        }
        
        PrepareFinish();
        
        // Status changes only after PrepareFinish. The next Update sees Fail and starts reporting.
        m_status = Status.Fail;
       
        SessionData.instance.OnFailLevel(reason);

        // Music is lowered while the lose sound plays. The same delay then drives the music
        // restore, the player's lose animation and the time before the recap.
        MusicController.Instance.SetVolume(0, 0.5f);
        m_popupDelay = PlayerBehaviour.Data.SoundLose.length;
        AudioManager.Play(PlayerBehaviour.Data.SoundLose);
        StartCoroutine(WaitAndEnableMusicVolume(m_popupDelay));

        PlayerBehaviour.m_Instance.DoLose(m_popupDelay);
        
        // The reason key is turned into localized text before logging, so the event carries the
        // displayed reason rather than the key.
        GlobalManager.LogEvent("FC_MISSION_FAILED", TextManager.getString(reason), SaveManager.instance.currentChapter.number);
        
        
        // Arcade recap message
        if (SessionData.instance.missionType == MissionData.Type.Arcade)
        {            
            // Don't display for TutorialLevels
            if (m_arcadeRecapPopup == null || m_arcadeRecapPopup == string.Empty)
            {
                // Arcade missions get a game-over message with the final score on a second line,
                // but only when no custom arcade recap popup is set.
                string reportStr = TextManager.getString("arcade_game_over");
                reportStr += "\n" + TextManager.getString("final_score") + SessionData.instance.scores;
                
                HUD_MessageManager.Instance.ShowRecapMessage(reportStr, Color.white);
            }
        }
    }

	// Wins the mission
	public void Win()
	{
		// Same first-outcome guard as Fail.
		if(m_status == Status.Fail || m_status == Status.Win) {
			return;
		}
		
		SessionData data = SessionData.instance;
        if (data.missionType != MissionData.Type.Arcade)
        {
        	HUD_MessageManager.Instance.ShowRecapMessage(TextManager.getString("mission_recap_title_complete"), Color.white);
        }
        
        // Check for Arcade mission - last one or not
        bool isLast = true;
        // Only arcade missions can be "not last". For example, with 5 arcade missions in the
        // location, index 3 is not last because 3 < 4, while index 4 is last. Other mission types
        // keep isLast true and always play the win sound.
        if (data.missionType == MissionData.Type.Arcade)
        {
            string locationId = data.missionData.location_id;
            
            int missionsCount = Config.instance.GetLocationArcadeMissions(locationId).Count;
            int curMissionIndex = SaveManager.instance.GetLocationCurrentMissionIndex(locationId, data.missionType);
            
            if (curMissionIndex < missionsCount - 1)
            {
                isLast = false;
            }
        }
		PrepareFinish();
		
        data.OnWinLevel();
        
        MusicController.Instance.SetVolume(0, 0.5f);
        // The delay uses the win sound's length even when the sound is not played, so every arcade
        // wave waits the same time before its recap.
        m_popupDelay = PlayerBehaviour.Data.SoundWin.length;
        if (isLast)                 // play win sound only on last level
        {
            AudioManager.Play(PlayerBehaviour.Data.SoundWin);
        }
		StartCoroutine(WaitAndEnableMusicVolume(m_popupDelay));
        
        if(m_status != Status.Fail) {
		    m_status = Status.Win;
		    // DoWin receives the same delay that is used to schedule the recap.
		    PlayerBehaviour.m_Instance.DoWin(m_popupDelay);
        }
        
        GameStatistics.addValue("completed_missions");
        
        // The completion event is logged only when mission data is present.
        if (data.missionData != null)
        {
            GlobalManager.LogEvent("FC_MISSION_COMPLETE", data.missionData.id_string, SaveManager.instance.currentChapter.number);
        }
        
        // Arcade recap message
        if (data.missionType == MissionData.Type.Arcade)
        {            
            // Don't display for TutorialLevels
            if (m_arcadeRecapPopup == null || m_arcadeRecapPopup == string.Empty)
            {
                // Shown only when SessionData reports that the whole arcade run is finished and no
                // custom recap popup is set.
                if (data.isArcadeModeFinished)
                {
                    string reportStr = TextManager.getString("arcade_you_win");
                    reportStr += "\n" + TextManager.getString("final_score") + data.scores;
                
                    HUD_MessageManager.Instance.ShowRecapMessage(reportStr, Color.white);
                }
            }
        }
	}
    
	// Wait and enable music volume
	IEnumerator WaitAndEnableMusicVolume(float time) 
	{
		// Uses scaled time, so the music stays lowered while timeScale is 0.
		yield return new WaitForSeconds(time);
        
        MusicController.Instance.SetVolume(1, 0.5f);
	}
    
    // Pauses the game and save the objects that had to be paused
    List<MonoBehaviour> m_listOfPaused = null;
    float m_savedTimeScale = 0;
    /// <summary>
    /// Records only scripts that are enabled at that moment, so Resume re-enables exactly those and
    /// leaves ones that were already off alone. This component is also disabled, so Update stops
    /// during the pause. A second call while paused does nothing because the list is not null.
    /// </summary>
    public void PauseGameplay() {
        if (m_listOfPaused == null) 
        {
            MonoBehaviour[] scripts = (MonoBehaviour[]) FindSceneObjectsOfType(typeof(MonoBehaviour));
            m_listOfPaused = new List<MonoBehaviour>();
            foreach (MonoBehaviour script in scripts) {
                if (script.enabled) {
                    m_listOfPaused.Add(script);
                    script.enabled = false;
                }
            }
            m_savedTimeScale = Time.timeScale;
            Time.timeScale = 0;
        }
    }
    /// <summary>
    /// Does nothing unless a pause is active. Clearing the list lets the next PauseGameplay take a
    /// fresh snapshot, and the timeScale saved before the pause is put back.
    /// </summary>
    public void ResumeGameplay() {
        if (m_listOfPaused != null) {
            foreach (MonoBehaviour script in m_listOfPaused) {
                script.enabled = true;	// Enable it
            }
            m_listOfPaused = null;
            Time.timeScale = m_savedTimeScale;
        }
    }
    
    // Reporting upon victory
    private void ReportStats()
    {
        // Called from both the Win and the Fail branches of CheckGameStatus. The session's highest
        // multikill is always written as kills_in_a_row; arcade missions also add their kill and
        // headshot counts to the per-location arcade stats.
        SessionData data = SessionData.instance;
        MissionData mdata = data.missionData;
        SaveManager savemanager = SaveManager.instance;
        
        GameStatistics.setValue("kills_in_a_row", data.max_multikills);
        
        if (data.missionType == MissionData.Type.Arcade)
        {
            string locId = mdata.location_id;
            int missionNum = savemanager.GetLocationCurrentMissionIndex(mdata.location_id, MissionData.Type.Arcade);
            int wave = 1 + (EnemiesManager.Instance.CurrentWaveNumber + Config.commonSettings.m_arcadeWavesCount*missionNum);
            
            // Arcade stuff
            savemanager.incArcadeStatsForLocation(locId, "kills", data.kill_human);
            savemanager.incArcadeStatsForLocation(locId, "maximum_multikill", data.max_multikills);
            savemanager.incArcadeStatsForLocation(locId, "headshots", data.headshots_total);
            savemanager.incArcadeStatsForLocation(locId, "headshots_in_a_row", data.HeadshotsOnly);
        }
    }
    
    // Displays the mission recap
    private void DisplayMissionRecap()
    {
        // An arcade mission with a popup resource path loads that prefab and runs it as a modal
        // popup; this component stays enabled on that path. Every other case sets the menu as the
        // scene to load, asks for a server config update, loads the loading scene and disables
        // this component.
        SessionData data = SessionData.instance;
        MissionData mdata = data.missionData;
        SaveManager savemanager = SaveManager.instance;
        
        // Special - check for checkpoints
        if (data.missionType == MissionData.Type.Arcade &&
            m_arcadeRecapPopup != null && m_arcadeRecapPopup != string.Empty)
        {
            // Show the arcade recap popup
            GameObject popup = Resources.Load(m_arcadeRecapPopup) as GameObject;
            if (popup != null) 
            {
                PopupsManager.instance.RunModalPopup(popup);
            }
            else
            {
                // A missing resource is only logged, and no popup or scene change follows.
                Debug.LogError("!!!!! ERROOR !!!!! GameplayManager::DisplayMissionRecap() popupArcadeCheckpointVictory resource not found");
            }
        }
        else 
        {
    		Debug.Log("mission recap");
            
            // Actually load the menu
            data.SceneToLoad = "menu";
            data.NeedServerConfigUpdate = true;
            Application.LoadLevel("loading_scene");
            
            // Disable this object
            this.enabled = false;
            
            // Fire generic achievement on Amazon builds
            if (AJavaTools.Properties.GetBuildType().Equals("amazon"))
            {
                Zenmetor.Plugins.ASocial.Amazon.Sync("Beat "+mdata.id_string, string.Empty);
            }
    	}
    }
    
    // Called when the war timer fires
    public void onWarTimer() {
        // Only the first call alerts every enemy; later calls just leave the flag true.
        if (!m_isWarTime) {
            EnemiesManager.Instance.AlertAllEnemies();
        }
        m_isWarTime = true;
    }
    
	// Call to restart the level
	public static void gameRestart()
	{
		// Reset values of the session		
		SessionData.instance.RestartLevel();

		// Reset the time scale (may be the game was paused when requested to restart)
        Time.timeScale = 1;
	}
    
    public void DoInstantWin() {
        // Routed through ProcessGameEvent, so SessionData receives InstantWin before Win runs.
        ProcessGameEvent(GameEvent.InstantWin);
    }
    
	/// <summary>
	/// Events without a case in ProcessGameEvent, such as VehicleKilled, WavePassed or StartShoot,
	/// only reach SessionData.ProcessGameEvent.
	/// </summary>
	public enum GameEvent {
		None                = 0,
		PlayerOutOfHealth   = 1,
		CivilianKilled      = 2,
		EnemyHumanKilled    = 3,
		VehicleKilled       = 4,
		HelicopterKilled    = 5,
		WavePassed          = 6,
		BossKilled          = 7,
		SpyReachedEnd       = 8,
		CaravanReachedEnd   = 9,
		AllEnemiesKilled    = 10,
		Headshot	        = 11,
		StartShoot	        = 12,
		EndShoot			= 13,
		InstantWin          = 14,
		InstantLose         = 15,
        TimeElapsedLoose    = 16,
        TimeElapsedWin      = 17
   }
   
    public void ProcessGameEvent(GameEvent gameEvent) 
    {        
        // SessionData sees every event, including those that arrive after the mission has ended,
        // before any outcome logic runs here.
        SessionData.instance.ProcessGameEvent(gameEvent);

		switch (gameEvent) 
		{
		case GameEvent.PlayerOutOfHealth:
            Fail("recap_fail_reason_killed");
            // The deaths counter goes up even if Fail returned early because the mission had
            // already ended.
            GameStatistics.addValue("deaths");
			break;
            
		case GameEvent.CivilianKilled:
            // Arcade missions ignore civilian kills as a loss condition, and boss kills as a win
            // condition.
            if (SessionData.instance.missionType != MissionData.Type.Arcade)
            {
                Fail("recap_fail_reason_civilian");
            }
			break;
            
		case GameEvent.BossKilled:
			if (SessionData.instance.missionType != MissionData.Type.Arcade) {
				Win();
			}
			break;
            
		case GameEvent.AllEnemiesKilled:
			Win();
			break;
            
		case GameEvent.InstantWin:
			Win();
			break;
		case GameEvent.InstantLose:
            Fail("recap_fail_reason_forfeit");
            // Logged after Fail, which may already have ended the mission; only with mission data.
            if (SessionData.instance.missionData != null)
                GlobalManager.LogEvent("FC_MISSION_QUIT", SessionData.instance.missionData.id_string, SaveManager.instance.currentChapter.number);
            break;
                
        case GameEvent.Headshot:
            HUD_MessageManager.Instance.AddMessage(TextManager.getString("headshot"), 0);
            break;
                
        case GameEvent.SpyReachedEnd:
            Fail("recap_fail_reason_spy");
			break;
                
        case GameEvent.CaravanReachedEnd:
            Fail("recap_fail_reason_caravan");
                break;
                
        case GameEvent.TimeElapsedLoose:
            Fail("recap_fail_reason_time_out");
            break;
                
        // Time windows
        case GameEvent.TimeElapsedWin:
            Win();
            // The counter goes up even when Win returns early because an outcome was already set.
            GameStatistics.addValue("timer_missions_completed");
            break;
        }
    }
    
    // Animation for time defined win conditions
    void AnimateTimedWinCondition()
    {
        // Runs once, when the win timer reaches m_winAnimationTime.
        FakeStrike.StartStrike(null);
    }
    
    // Animation for time defined lose conditions
    void AnimateTimedLoseCondition()
    {
    }
}
