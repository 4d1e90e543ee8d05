/*
 * Keeps the state of one play session alive across scene loads as a lazily created singleton: the
 * running mission, kill and headshot counters, score, elapsed time and the win, fail and
 * high-score flags. RunLevel stores a mission, resets the counters and loads the loading scene.
 * During play, ProcessGameEvent and UpdateTime build up stats and grant rewards through
 * SaveManager, while Update ends stale multikill streaks. OnWinLevel or OnFailLevel then settles
 * the session by writing progress, arcade scores and analytics events. RestartLevel replays the
 * stored mission, and the missions-test methods chain RunLevel over a list of missions.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class SessionData : MonoBehaviour
{
    /// <summary>
    /// Backing field for the singleton; it stays null until the first read of instance.
    /// </summary>
    private static SessionData m_Instance;
    public static SessionData instance
    {
        get
        {
            // On first access a new GameObject is created. DontDestroyOnLoad keeps it, and this
            // component, alive through Application.LoadLevel, so the session stats survive the
            // trip through the loading scene.
            if ( m_Instance == null )
            {
                var go = new GameObject("SessionData");
                DontDestroyOnLoad(go);
                m_Instance = go.AddComponent<SessionData>();
            }

            return m_Instance;
        }

    }

    /// <summary>
    /// Each headshot pushes a dummy value, so only the count matters. It is the current run of
    /// consecutive headshots, and it is cleared by a wave pass or by a shot that lands no headshot.
    /// </summary>
    Stack<float> m_headshots_only = new Stack<float>();
    public int HeadshotsOnly
    {
        get
        {
            // Below the configured threshold the property reports 0. For example, with a threshold
            // of 3, two headshots in a row read as 0 and three read as 3.
            if (m_headshots_only.Count < Config.instance.reputationBonus.headshots_only_starts_from)
                return 0;
            return m_headshots_only.Count;
        }
    }
    /// <summary>
    /// Snapshot of the headshot count taken at StartShoot. EndShoot compares against it to tell
    /// whether the shot added a headshot.
    /// </summary>
    int m_headshots_list_size_at_start_of_shooting = 0;

    /// <summary>
    /// Holds the Time.timeSinceLevelLoad of each human kill in the current streak. The top of the
    /// stack is the latest kill, which Update checks to end the streak.
    /// </summary>
    Stack<float> m_multikill = new Stack<float>();
    public int Multikill
    {
        get
        {
            // Uses the same threshold rule as HeadshotsOnly: streaks shorter than
            // multikill_starts_from read as 0.
            if ( m_multikill.Count < Config.instance.reputationBonus.multikill_starts_from )
                return 0;
            return m_multikill.Count;
        }
    }

    /// <summary>
    /// Set only when an arcade win does not reach a new checkpoint, meaning the arcade run is
    /// complete. Reset clears it.
    /// </summary>
    bool m_isArcadeModeFinished = false;
    public bool isWon = false;
    public bool isHighscore = false;
    public bool isArcadeFinished = false;

    public bool isArcadeModeFinished 
    {
        get 
        {
            return m_isArcadeModeFinished;
        }
    }

    int m_scores;
    int m_scoreMultiplier = 1;
    public int scores
    {
        get { return m_scores; }
    }

    /// <summary>
    /// The gain is scaled by the current multiplier unless ignoreMultiplier is true. For example,
    /// with a multiplier of 2, incScores(5) adds 10 and returns 10.
    /// </summary>
    public int incScores(int val, bool ignoreMultiplier)
    {
        int valConsideringMulti = val;
        if(!ignoreMultiplier)
            valConsideringMulti *= m_scoreMultiplier;

        // The total never drops below zero. With 20 points and a scaled value of -60, the score
        // becomes 0.
        m_scores = Mathf.Max (0, m_scores + valConsideringMulti);
        // Returns the scaled amount, not the actual change. In the clamped case above it returns
        // -60, even though only 20 points were removed.
        return valConsideringMulti;
    }

    public int incScores(int val) {
        return incScores(val, false);
    }

    /// <summary>
    /// The multiplier persists until it is set again; Reset does not restore it to 1.
    /// </summary>
    public void setScoreMultiplier( int coeff )
    {
        m_scoreMultiplier = coeff;
    }

    int m_kill_human;
    public int kill_human { get { return m_kill_human; } }

    int m_kill_jeep;
    public int kill_jeep { get { return m_kill_jeep; } }

    int m_kill_boss;
    public int kill_boss { get { return m_kill_boss; } }

    int m_kill_heli;
    public int kill_heli { get { return m_kill_heli; } }

    int m_waves_passed;
    public int waves_passed { get { return m_waves_passed; } }

    float m_time;
    public float time { get { return m_time; } }

    int m_max_multikills;
    public int max_multikills { get { return m_max_multikills; } }

    int m_headshots_total;
    public int headshots_total { get { return m_headshots_total; } }

    string m_failReason;
    public string failReason { get { return m_failReason; } }

    /// <summary>
    /// RunLevel sets this to true, and TestNextMission sets it back to false after calling
    /// RunLevel.
    /// </summary>
    public bool PauseAfterLoadingDone = true;

    /// <summary>
    /// Recomputed on every read by matching the loaded scene's name against each entry's
    /// level_to_load. It is null when no entry matches, so callers reading title from it depend on
    /// the current scene having a config entry.
    /// </summary>
    private LocationData locationData
    {
        get
        {
            string level_name = Application.loadedLevelName;

            return Config.instance.allLocationData.Find( item => { return item.level_to_load == level_name; } );
        }
    }

    private MissionData m_missionData = null;
    public string SceneToLoad;
    public bool NeedServerConfigUpdate = false;
    public int arcadeFinalScore = 0;
    public string arcadeFinalLocationName = string.Empty;
    /// <summary>
    /// Static, so the missing-config message is logged at most once per run of the app, even across
    /// repeated lookups.
    /// </summary>
    static bool s_showErrorOnce = true;

    public MissionData missionData
    {
        get
        {
            // When no mission was set through RunLevel, the property falls back to the first
            // mission of the current scene's location and caches it. If no location matches, it
            // stays null and the lookup is retried on the next read.
            if ( m_missionData == null )
            {
                LocationData currentLocationData = locationData;
                if ( currentLocationData != null )
                {
                    m_missionData = currentLocationData.missions[0];
                }
                else
                {
                    if (s_showErrorOnce)
                    {
                        s_showErrorOnce = false;
                        Debug.Log("location " + Application.loadedLevelName + " does not have mission information in config file");
                    }
                }
            }
            return m_missionData;
        } 
    }

    public MissionData.Type missionType
    {
        get
        {
            // Reports Unknown instead of throwing when no mission can be resolved.
            return missionData != null ? missionData.missionType : MissionData.Type.Unknown;
        }
    }

    bool m_isElite;

    // functions
    public void RunLevel( MissionData mission_data, bool isElite )
    {
        // The mission must be stored before Reset, which reads missionData.location_id to load the
        // saved arcade score, and before SceneToLoad is taken from it.
        m_missionData = mission_data;
        m_isElite = isElite;

        // Clears the result flags that OnWinLevel and OnFailLevel set for the previous run.
        isHighscore = false;
        isArcadeFinished = false;
        isWon = false;
        
        Reset();

        PauseAfterLoadingDone = true;
        SceneToLoad = missionData.locationData.level_to_load;

        NeedServerConfigUpdate = false;
        // Loads the intermediate scene; the real target scene is kept in SceneToLoad.
        Application.LoadLevel( "loading_scene" );

        // The analytics event is labelled Elite_Mission, Arcade or Mission, and elite takes
        // precedence over the mission type.
        if ( m_isElite )
        {
            AStats.Kontagent.LogEvent(
                "Mission_" + SaveManager.instance.currentChapter.number + "_Started",
                "st1", "Elite_Mission",
                "st2", "Progression",
                "l", SaveManager.instance.currentChapter.number.ToString()
            );
        }
        else
        {
            if(missionType == MissionData.Type.Arcade)
            {
                AStats.Kontagent.LogEvent(
                    "Mission_" + SaveManager.instance.currentChapter.number + "_Started",
                    "st1", "Arcade",
                    "l", SaveManager.instance.currentChapter.number.ToString()
                );
            }
            else
            {
                AStats.Kontagent.LogEvent(
                    "Mission_" + SaveManager.instance.currentChapter.number + "_Started",
                    "st1", "Mission",
                    "st2", "Progression",
                    "l", SaveManager.instance.currentChapter.number.ToString()
                );
            }
        }

        if ( m_isElite )
            GlobalManager.LogEvent("FC_ELITE_MISSION_STARTED", instance.missionData.id_string, SaveManager.instance.currentChapter.number);

        // Marks the location's arcade progress for reset. A win that reaches a checkpoint clears
        // this flag again.
        SaveManager.instance.SetArcadeResetFlag(missionData.location_id, true);

        int approximated_waves_passed = SaveManager.instance.getArcadeStatsForLocation(m_missionData.location_id, "waves_passed");
        // Integer division rounds the stored wave count down to a whole multiple of
        // m_arcadeWavesCount. For example, 13 passed waves with a block size of 5 become 10, so
        // waves after the last full block are dropped.
        approximated_waves_passed = (approximated_waves_passed / Config.commonSettings.m_arcadeWavesCount) * Config.commonSettings.m_arcadeWavesCount;
        SaveManager.instance.setArcadeStatsForLocation(m_missionData.location_id, "waves_passed", approximated_waves_passed);
    }

    public void OnFailLevel(string reason)
    {
        // The reason is stored even when no mission is known, but analytics and progress updates
        // happen only when one is.
        m_failReason = reason;
        if ( missionData != null )
        {
            if ( !m_isElite )
            {
                Logger.log("lose" + "\t" + missionData.location_id + "\t" + SaveManager.instance.GetLocationCurrentMissionIndex( missionData.location_id, missionData.missionType ) + "\t" + m_time);

                if ( missionType == MissionData.Type.Arcade )
                {
                    // Only positive scores are offered to the statistics store, and its return
                    // value decides isHighscore.
                    if ( m_scores > 0 )
                        isHighscore = GameStatistics.setValue("arcade_scores_" + missionData.location_id, m_scores);
                    // Captures the final score and location title before the arcade progress for
                    // the location is reset.
                    arcadeFinalScore = m_scores;
                    arcadeFinalLocationName = locationData.title;
                    isArcadeFinished = true;
                    SaveManager.instance.resetArcadeForLocation( missionData.location_id );

                    GlobalManager.LogEvent("FC_ARCADE_MISSION_FAILED", instance.missionData.id_string, m_scores, SaveManager.instance.currentChapter.number);

                    // The reason string decides between the Quit and Failure analytics events.
                    if (m_failReason.Equals("recap_fail_reason_forfeit"))
                    {
                        AStats.Kontagent.LogEvent(
                            "Mission_" + SaveManager.instance.currentChapter.number + "_Quit",
                            "st1", "Arcade",
                            "l", SaveManager.instance.currentChapter.number.ToString()
                        );
                    }
                    else
                    {
                        AStats.Kontagent.LogEvent(
                            "Mission_" + SaveManager.instance.currentChapter.number + "_Failure",
                            "st1", "Arcade",
                            "l", SaveManager.instance.currentChapter.number.ToString()
                        );
                    }
                }
                else
                {
                    if (m_failReason.Equals("recap_fail_reason_forfeit"))
                    {
                        AStats.Kontagent.LogEvent(
                            "Mission_" + SaveManager.instance.currentChapter.number + "_Quit",
                            "st1", "Mission",
                            "st2", "Progression",
                            "st3", "Mission_Not_Completed",
                            "l", SaveManager.instance.currentChapter.number.ToString()
                        );
                    }
                    else
                    {
                        AStats.Kontagent.LogEvent(
                            "Mission_" + SaveManager.instance.currentChapter.number + "_Failure",
                            "st1", "Mission",
                            "st2", "Progression",
                            "st3", "Mission_Not_Completed",
                            "l", SaveManager.instance.currentChapter.number.ToString()
                        );
                    }
                }
            }
            else
            {
                // Elite failures log "Elite" in place of the mission index and never touch the
                // arcade stats.
                Logger.log("lose" + "\t" + missionData.location_id + "\tElite" + "\t" + m_time);

                if (m_failReason.Equals("recap_fail_reason_forfeit"))
                {
                    AStats.Kontagent.LogEvent(
                        "Mission_" + SaveManager.instance.currentChapter.number + "_Quit",
                        "st1", "Elite_Mission",
                        "st2", "Progression",
                        "st3", "Mission_Not_Completed",
                        "l", SaveManager.instance.currentChapter.number.ToString()
                    );
                }
                else
                {
                    AStats.Kontagent.LogEvent(
                        "Mission_" + SaveManager.instance.currentChapter.number + "_Failure",
                        "st1", "Elite_Mission",
                        "st2", "Progression",
                        "st3", "Mission_Not_Completed",
                        "l", SaveManager.instance.currentChapter.number.ToString()
                    );
                }

                GlobalManager.LogEvent("FC_ELITE_MISSION_FAILED", instance.missionData.id_string, SaveManager.instance.currentChapter.number);
            }
        }
    }

    public void OnWinLevel()
    {
        // Captured before IncreaseLocationCurrentMissionIndex runs, so the arcade check near the
        // end can tell whether this win advanced the location's mission index.
        int current_mission_index = missionData != null ? SaveManager.instance.GetLocationCurrentMissionIndex( missionData.location_id, missionType ) : 0;
        SaveManager save_manager = SaveManager.instance;

        isWon = true;

        if ( missionData != null )
        {

            if ( !m_isElite )
            {
                Logger.log("win" + "\t" + missionData.location_id + "\t" + save_manager.GetLocationCurrentMissionIndex( missionData.location_id, missionType ) + "\t" + m_time );

                if ( missionType == MissionData.Type.Arcade )
                {
                    // The arcade score is saved before the index advances, so a later Reset at a
                    // checkpoint continues from it.
                    save_manager.SetArcadeScores(missionData.location_id, m_scores);
                    if ( m_scores > 0 )
                        isHighscore = GameStatistics.setValue("arcade_scores_" + missionData.location_id, m_scores);

                    AStats.Kontagent.LogEvent(
                        "Mission_" + save_manager.currentChapter.number + "_Completed",
                        "st1", "Arcade",
                        "l", save_manager.currentChapter.number.ToString()
                    );
                    AStats.Kontagent.LogEvent(
                        "Mission_" + save_manager.currentChapter.number + "_Checkpoint_Reached",
                        "st1", "Arcade",
                        "l", save_manager.currentChapter.number.ToString()
                    );
                    GlobalManager.LogEvent( "FC_ARCADE_MISSION_COMPLETE", instance.missionData.id_string, m_scores, save_manager.currentChapter.number);
                }
                else
                {
                    AStats.Kontagent.LogEvent(
                        "Mission_" + save_manager.currentChapter.number + "_Completed",
                        "st1", "Mission",
                        "st2", "Progression",
                        "l", save_manager.currentChapter.number.ToString()
                    );
                }
                // Only non-elite wins advance the location's mission index; elite wins mark the
                // elite mission as passed instead.
                save_manager.IncreaseLocationCurrentMissionIndex( missionData.location_id, missionType );
            }
            else // m_isElite
            {
                Logger.log("win" + "\t" + missionData.location_id + "\tElite" + "\t" + m_time );
                save_manager.SetEliteMissionPassed(save_manager.currentChapter.number, missionData.location_id);

                AStats.Kontagent.LogEvent(
                    "Mission_" + save_manager.currentChapter.number + "_Completed",
                    "st1", "Elite_Mission",
                    "st2", "Progression",
                    "l", save_manager.currentChapter.number.ToString()
                );

                GlobalManager.LogEvent("FC_ELITE_MISSION_COMPLETE", instance.missionData.id_string, save_manager.currentChapter.number);
            }

            // Every win with a known mission pays reward_per_mission. Arcade wins also add its
            // soft amount to the location's total_reward stat.
            save_manager.ApplyReward(m_missionData.reward_per_mission, "Mission " + instance.missionData.id_string + " Complete", "CREDIT_IN_GAME_AWARD");

            if (m_missionData.missionType == MissionData.Type.Arcade)
            {
                save_manager.incArcadeStatsForLocation(m_missionData.location_id, "total_reward", m_missionData.reward_per_mission.soft);
            }

            // Progress and rewards are saved before the arcade checkpoint handling below.
            save_manager.Save();

            if(missionType == MissionData.Type.Arcade)
            {
                // If the index moved, the player reached a checkpoint. The code keeps the player's
                // health, clears the reset flag RunLevel set, switches to the next arcade mission
                // and shows the checkpoint popup. Otherwise the arcade run is over.
                if ( current_mission_index != save_manager.GetLocationCurrentMissionIndex(missionData.location_id, missionType) )
                {
                    // A checkpoint is not the end of the run, so no high-score result is shown for
                    // it.
                    isHighscore = false;
                    
                    save_manager.SetArcadeHealth(missionData.location_id, PlayerBehaviour.m_Instance.currentHealth);
                    save_manager.SetArcadeResetFlag(missionData.location_id, false);

                    // Later events, and RestartLevel, now use the next arcade mission rather than
                    // the one just won.
                    m_missionData = locationData.currentArcadeMission;
                    PopupsManager.instance.CloseAllPopups();
                    
                    GameObject arcadeCheckpointPopup = Resources.Load("popupArcadeCheckpoint") as GameObject;
                    if(arcadeCheckpointPopup != null)
                    {
                        PopupsManager.instance.RunModalPopup(arcadeCheckpointPopup);
                    }
                    else
                    {
                        Debug.LogError("!!!!! ERROOR !!!!! GameplayManager::DisplayMissionRecap() popupArcadeCheckpointVictory resource not found");
                    }
                }
                else
                {
                    // Final branch: record the end result, reset the location's arcade progress
                    // and flag the mode as finished.
                    arcadeFinalScore = m_scores;
                    arcadeFinalLocationName = locationData.title;
                    isArcadeFinished = true;
                    save_manager.resetArcadeForLocation( missionData.location_id );
                    m_isArcadeModeFinished = true;

                    GameStatistics.setValue("complete_arcade_" + missionData.location_id, 1);
                }
            }
        }
    }

    public void RestartLevel()
    {
        // Does nothing if no mission has been run or resolved into the field yet.
        if (m_missionData != null)
        {
            RunLevel(m_missionData, m_isElite);
        }
    }

    void Update()
    {
        // The streak ends once the latest kill is more than 2 seconds old. For example, a kill at
        // 10.0 is cleared once time passes 12.0. The count check keeps Peek off an empty stack.
        if (m_multikill.Count > 0)
            if (m_multikill.Peek() + 2 < Time.timeSinceLevelLoad)
                m_multikill.Clear();
    }

    public void ProcessGameEvent( GameplayManager.GameEvent evt )
    {
        // Checks the field rather than the property, so no config lookup happens. Events that
        // arrive before a mission is stored are ignored.
        if ( m_missionData == null )
        {
            return;
        }

        switch ( evt )
        {
            case GameplayManager.GameEvent.EnemyHumanKilled:
                m_kill_human++;
                m_multikill.Push(Time.timeSinceLevelLoad);

                // The statistic receives the current streak length, not the total kill count.
                GameStatistics.setValue("kills_in_a_row", m_multikill.Count);

                if (m_multikill.Count >= Config.instance.reputationBonus.multikill_starts_from)
                {
                    // The best multikill is recorded only after the streak reaches the configured
                    // threshold.
                    if (m_max_multikills < m_multikill.Count) m_max_multikills = m_multikill.Count;
                    HUD_MessageManager.Instance.AddMessage(TextManager.getString("multikill_x") + m_multikill.Count, 1);
                }

                if (missionData != null)
                {
                    // Human kills pay reward_kill_ai. For arcade missions its soft amount is also
                    // added to total_reward.
                    SaveManager.instance.ApplyReward(m_missionData.reward_kill_ai, "Reward AI Killed", "CREDIT_IN_GAME_AWARD");
                    if (m_missionData.missionType == MissionData.Type.Arcade)
                    {
                        SaveManager.instance.incArcadeStatsForLocation(m_missionData.location_id, "total_reward", m_missionData.reward_kill_ai.soft);
                    }
                }
                break;

            case GameplayManager.GameEvent.BossKilled:
                m_kill_boss++;
                SaveManager.instance.ApplyReward(m_missionData.reward_kill_boss, "Reward Boss Killed", "CREDIT_IN_GAME_AWARD");
                if (m_missionData.missionType == MissionData.Type.Arcade)
                {
                    SaveManager.instance.incArcadeStatsForLocation(m_missionData.location_id, "total_reward", m_missionData.reward_kill_boss.soft);
                }
                // Arcade boss kills also increment the location's bosses_eliminated stat.
                if (instance.missionType == MissionData.Type.Arcade)
                {
                    SaveManager.instance.incArcadeStatsForLocation(missionData.location_id, "bosses_eliminated", 1);
                }
                break;

            case GameplayManager.GameEvent.VehicleKilled:
                m_kill_jeep++;
                SaveManager.instance.ApplyReward(m_missionData.reward_kill_vehicle, "Reward Vehicle Killed", "CREDIT_IN_GAME_AWARD");
                if (m_missionData.missionType == MissionData.Type.Arcade)
                {
                    SaveManager.instance.incArcadeStatsForLocation(m_missionData.location_id, "total_reward", m_missionData.reward_kill_vehicle.soft);
                }
                break;

            case GameplayManager.GameEvent.HelicopterKilled:
                m_kill_heli++;
                SaveManager.instance.ApplyReward(m_missionData.reward_kill_heli, "Reward Helicopter Killed", "CREDIT_IN_GAME_AWARD");
                if (m_missionData.missionType == MissionData.Type.Arcade)
                {
                    SaveManager.instance.incArcadeStatsForLocation(m_missionData.location_id, "total_reward", m_missionData.reward_kill_heli.soft);
                }
                break;

            case GameplayManager.GameEvent.WavePassed:
                m_waves_passed++;

                // Passing a wave ends the current headshot streak.
                m_headshots_only.Clear();
                if (missionData != null)
                {
                    SaveManager.instance.ApplyReward(m_missionData.reward_per_wave, "Wave Complete", "CREDIT_IN_GAME_AWARD");
                    if (m_missionData.missionType == MissionData.Type.Arcade)
                    {
                        // Arcade stats count waves; RunLevel rounds this count down to a block
                        // boundary.
                        SaveManager.instance.incArcadeStatsForLocation(m_missionData.location_id, "waves_passed", 1);
                        SaveManager.instance.incArcadeStatsForLocation(m_missionData.location_id, "reward_per_wave", m_missionData.reward_per_wave.soft);
                    }
                }

                break;

            case GameplayManager.GameEvent.StartShoot:
                // Snapshot taken so that EndShoot can detect a shot without a headshot.
                m_headshots_list_size_at_start_of_shooting = m_headshots_only.Count;
                break;

            case GameplayManager.GameEvent.EndShoot:
                // If the count did not grow during the shot, the streak is cleared. For example, 3
                // at StartShoot and still 3 at EndShoot resets it, while 4 keeps it.
                if (m_headshots_list_size_at_start_of_shooting >= m_headshots_only.Count)
                {
                    m_headshots_only.Clear();
                }
                break;

            case GameplayManager.GameEvent.Headshot:
                m_headshots_only.Push( 1 ); // push something meaningless
                // The total headshot count is independent of the streak and is zeroed only by
                // Reset.
                m_headshots_total++;
                if ( m_headshots_only.Count >= Config.instance.reputationBonus.headshots_only_starts_from )
                {
                    HUD_MessageManager.Instance.AddMessage(TextManager.getString("headshots_in_a_row_x") + m_headshots_only.Count, 1);
                }
                break;
        }
    }

    public void UpdateTime( float delta )
    {
        // Accumulates whatever deltas the caller supplies. Reset zeroes it, and the win and lose
        // log lines report it.
        m_time += delta;
    }

    // misc
    public void Reset()
    {
        // Zeroes the per-run counters. The score multiplier, m_waves_passed and failReason are
        // left as they are.
        m_kill_human = 0;
        m_kill_jeep = 0;
        m_kill_boss = 0;
        m_kill_heli = 0;
        m_time = 0.0f;
        m_max_multikills = 0;
        m_headshots_total = 0;
        // The score starts from the saved arcade score for the location rather than 0, so arcade
        // scoring continues across checkpoints. This needs missionData to be non-null.
        m_scores = SaveManager.instance.GetArcadeScores(missionData.location_id);
        m_isArcadeModeFinished = false;

        m_multikill.Clear();
        m_headshots_only.Clear();
        isWon = false;
    }

    // missions test
    private bool m_missionsTestBehaviour = false;
    public bool MissionsTestBehaviour { get { return m_missionsTestBehaviour; } }
    private List<MissionData> m_missionsToTest;

    /// <summary>
    /// Keeps a reference to the caller's list; TestNextMission removes entries from it, so that
    /// list is consumed.
    /// </summary>
    public void BeginMissionsTest(List<MissionData> missions)
    {
        m_missionsTestBehaviour = true;
        m_missionsToTest = missions;

        TestNextMission();
    }

    public void TestNextMission()
    {
        // When the list is empty, test mode ends and the test scene loads.
        if(m_missionsToTest.Count <= 0)
        {
            m_missionsTestBehaviour = false;
            Application.LoadLevel("main_test_scene");
            return;
        }

        MissionData mission = m_missionsToTest[0];
        // Takes the first mission from the front of the list, so missions run in list order.
        m_missionsToTest.RemoveAt(0);

        Logger.log("MissionsTester: loading mission \"" + mission.title + "\", memory before load = " + NativeUtils.GetCurrentMemoryBytes());

        RunLevel(mission, false);
        
        // Must come after RunLevel, because RunLevel sets PauseAfterLoadingDone back to true.
        PauseAfterLoadingDone = false;
    }

    public void TestNextMissionDelayed()
    {
        // Invoke looks up TestNextMission by its name string after 3 seconds, so renaming that
        // method breaks this call without a compile error.
        Invoke("TestNextMission", 3.0f);
    }
}
