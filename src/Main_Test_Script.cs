using UnityEngine;

public class Main_Test_Script : MonoBehaviour
{
    public static bool dbg_run_menu_tutorial = false;
    public static bool dbg_unlock_all_weapons = false;


    void Start()
    {
        GlobalManager.instance.HideAd();
    }

    void Update()
    {
        if (string.IsNullOrEmpty(m_build_tag))
        {
            m_build_tag = AJavaTools.Properties.GetBuildTag();
        }
    }

    void OnGUI()
    {
        m_scrollpos = GUILayout.BeginScrollView(m_scrollpos, GUILayout.Width(Camera.main.pixelWidth), GUILayout.Height(Camera.main.pixelHeight - 50.0f));
        GUILayout.Label("build tag: " + m_build_tag);

        GUILayout.Space(10.0f);
        if (GUILayout.Button("\nCLOSE\n"))
        {
            Intro.StartGame();
        }

        GUILayout.Space(10.0f);
        if (GUILayout.Button("\nARCADE MODE\n"))
        {
            Application.LoadLevel("arcade_test_scene");
        }

        GUILayout.Space(10.0f);
        if (GUILayout.Button("\nALL MISSIONS\n"))
        {
            Application.LoadLevel("mission_test_scene");
        }

        GUILayout.Space(10.0f);
        if (GUILayout.Button("\nTEST ALL MISSIONS\n"))
        {
            Application.LoadLevel("missions_test_scene");
        }


        GUILayout.Space(10.0f);
        if (GUILayout.Button("\nWEAPONS\n"))
        {
            Application.LoadLevel("weapons_test_scene");
        }

        GUILayout.Space(10.0f);
        if (GUILayout.Button("\nFACEBOOK\n"))
        {
            Application.LoadLevel("facebook_test_sandbox");
        }

        GUILayout.BeginHorizontal();
        GUILayout.Label("SC: " + SaveManager.instance.softCurrency);
        if (GUILayout.Button("\nAdd 10000"))
        {
            SaveManager.instance.softCurrency += 10000;
        }
        GUILayout.EndHorizontal();

        GUILayout.BeginHorizontal();
        GUILayout.Label("HC: " + SaveManager.instance.hardCurrency);
        if (GUILayout.Button("\nAdd 1000"))
        {
            GWalletHelper.AddCurrency(1000, "CREDIT_IN_GAME_AWARD", "Cheat");
        }
        GUILayout.EndHorizontal();

        GUILayout.BeginHorizontal();
        GUILayout.Label("Debug: " + QualitySetter.DebugString);
        GUILayout.EndHorizontal();

        GUILayout.Space(10.0f);
        if (GUILayout.Button("\nDLC STATUS\n"))
        {
            Application.LoadLevel("dlc_test_scene");
        }

        GUILayout.Space(10.0f);
        if (GUILayout.Button("\nSNTP TEST\n"))
        {
            Application.LoadLevel("sntp_test_scene");
        }

        GUILayout.Space(10.0f);
        if (GUILayout.Button("\nIAP TEST\n"))
        {
            Application.LoadLevel("iap_test_scene");
        }

        GUILayout.Space(10.0f);
        DailyBonus.UseServerTime = GUILayout.Toggle(DailyBonus.UseServerTime, "Use Server Time for Daily bonus");

        GUILayout.Space(10.0f);

        if (GUILayout.Button("\nClear save\n"))
        {
            SaveManager.instance.Reset();
            Intro.StartGame();
        }

        GUILayout.Space(20.0f);
        if (GUILayout.Button("\nNext Level\n"))
        {
            int levelNumber = SaveManager.instance.currentChapter.number;
            foreach (LocationData loc in Config.instance.allLocationData)
            {
                while (loc.currentMission.chapter_index <= levelNumber && loc.currentMission != loc.missions[loc.missions.Count - 1])
                {
                    SaveManager.instance.IncreaseLocationCurrentMissionIndex(loc.location_id, MissionData.Type.Base);
                }
            }
            Intro.StartGame();
        }

        GUILayout.Space(20.0f);
        dbg_unlock_all_weapons = GUILayout.Toggle(dbg_unlock_all_weapons, "UNLOCK ALL WEAPONS");

        GUILayout.Space(20.0f);
        if (GUILayout.Button("\nSend Local Notification\n"))
        {
            ANotificationManager.ScheduleNotificationSecFromNow(10, "Local Notification Test", string.Empty);
        }

        GUILayout.Space(20.0f);
        if (GUILayout.Button("\nStart loading leaderboards\n"))
        {
            Debug.Log ( "MainTestScript. Start loading leaderboards." );

#if UNITY_EDITOR

#else
            GlobalManager.instance.StartLoadingLeaderboards();
#endif
        }

        GUILayout.Space(20.0f);

        GUILayout.BeginHorizontal();
        GUILayout.Label("Toggle Android Quality: " + AndroidQualitySettings.Quality);
        if (GUILayout.Button("\n+1"))
        {
            ToggleAndroidQuality(1);
        }
        if (GUILayout.Button("\n-1"))
        {
            ToggleAndroidQuality(-1);
        }
        GUILayout.EndHorizontal();

        GUILayout.EndScrollView();
    }

    void ToggleAndroidQuality(int step)
    {
        int currentLevel = (int)AndroidQualitySettings.Quality;

        System.Array values = System.Enum.GetValues(typeof(AndroidQuality));
        System.Array.Sort(values);
        int maxLevel = (int)values.GetValue(values.GetUpperBound(0));

        currentLevel += step;
        if (currentLevel < 0) currentLevel = maxLevel;
        if (currentLevel > maxLevel) currentLevel = 0;

        AndroidQualitySettings.OverrideQualitySetting((AndroidQuality)currentLevel);
    }

    private Vector2 m_scrollpos = new Vector2(0, 0);
    private string m_build_tag;
}
