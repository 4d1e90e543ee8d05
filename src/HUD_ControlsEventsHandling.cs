/*
 * Drives the in-game touch HUD for the local player. Awake finds the child scene objects by path,
 * wires the button input delegates and registers ControlGroup wrappers. It also preloads weapon
 * icon textures and creates one hidden crosshair clone for each distinct crosshair prefab. Each
 * Update reads the PlayerBehaviour, PlayerEngineBehaviour, GameplayManager and SessionData
 * singletons and sets control visibility, ammo and health readouts, blood effects, the timer, the
 * crosshair and the reload animation, then updates every ControlGroup. Other gameplay code reaches
 * the one instance through the static Instance property to show enemy info, pain indicators,
 * shooting markers and powerups. The m_enabled flag gates input handling and most visibility.
 */
using UnityEngine;
using System.Collections.Generic;

public class HUD_ControlsEventsHandling : MonoBehaviour
{
    /// <summary>
    /// Compared with weapon.GetBulletsInClipPercentage(). At 20 or below, the ammo indicator
    /// animation plays; above 20 the indicator is reset to white and stopped.
    /// </summary>
    private const int LOW_AMMO_WARNING_PERCENTAGE = 20;
    /// <summary>
    /// Whole seconds left below which the timer turns red and animates: 9 triggers the warning, 10
    /// does not.
    /// </summary>
    private const int WARN_TIME = 10;

    /// <summary>
    /// States passed to the cover toggle button's SetState. COVER (0) is shown while the player is
    /// out of cover and UNCOVER (1) while in cover.
    /// </summary>
    enum CBState
    {
        COVER = 0,
        UNCOVER,
    }

    /// <summary>
    /// Holds every group created through AddControlGroup. UpdateControlGroups updates them in the
    /// order they were registered.
    /// </summary>
    List<ControlGroup> m_controls = new List<ControlGroup>();

    /// <summary>
    /// Blood spot placement bounds. ShowBloodSpot picks x in [210, 390) and y in [140, 260), since
    /// Random.Range on ints excludes the max, and flips each sign by a coin toss, so spots never
    /// sit near zero on either axis.
    /// </summary>
    private const int BLOOD_SPOT_POS_X_MAX = 390;
    private const int BLOOD_SPOT_POS_X_MIN = 210;
    private const int BLOOD_SPOT_POS_Y_MAX = 260;
    private const int BLOOD_SPOT_POS_Y_MIN = 140;

    /// <summary>
    /// Damage bands for ShowBloodSpots, measured as the drop in the HP bar fraction in one update.
    /// For example, a drop from 0.80 to 0.76 is 0.04, which lands in the third band (below 0.05).
    /// </summary>
    private const float BLOOD_SPOT_LEVEL_1 = 0.01f;
    private const float BLOOD_SPOT_LEVEL_2 = 0.03f;
    private const float BLOOD_SPOT_LEVEL_3 = 0.05f;

    /// <summary>
    /// Crosshair sway limits. The offset is clamped to ±50 on x and ±40 on y. The flexibility
    /// values scale the signed square root of the touch drag, and the shift speed sets how fast the
    /// offset and extra scale decay back toward zero.
    /// </summary>
    private const float MAX_COLLIMATOR_OFFSET_X = 50f;
    private const float MAX_COLLIMATOR_OFFSET_Y = 40f;
    private const float COLLIMATOR_FLEXIBILITY_X = 2f;
    private const float COLLIMATOR_FLEXIBILITY_Y = 1f;
    private const float COLLIMATOR_SHIFT_SPEED = 12f;
    /// <summary>
    /// Tolerance used by IsFloatEquals, so the health and armor bars are rewritten only when their
    /// value really changes.
    /// </summary>
    private const float EQUALS_TRESHOLD = 0.000001f;

    #region SCENE OBJECTS
    // ctrl / fireButton
    UIButton m_ctrlFireButton;
    // ctrl / scope
    UIStateToggleBtn m_ctrlScopeButton;
    // ctrl / moveLeftButton
    UIButton m_ctrlMoveLeftButton;
    // ctrl / moveRightButton
    UIButton m_ctrlMoveRightButton;
    /// <summary>
    /// Popup prefabs assigned in the inspector. ShowPauseMenu and ShowBuyItemPopup skip opening a
    /// popup when the matching field is null.
    /// </summary>
    public GameObject m_pauseMenu = null;
    public GameObject m_popupBuyItem = null;
    public GameObject m_popupBuyIAP = null;
    // ctrl / grenadeMarker
    GameObject m_grenadeMarker;
    /// <summary>
    /// Ammo icons on the move buttons. Update hides each one unless a refill point lies in that
    /// direction and that move group is enabled.
    /// </summary>
    UIButton m_leftAmmoIcon;
    UIButton m_rightAmmoIcon;
    // pauseButton
    UIButton m_ctrlPauseButton;
    // coverButton
    UIStateToggleBtn m_ctrlCoverButton;
    // health (PackedSprite)
    PackedSprite m_barsBack;
    // health / hpBar
    UIProgressBar m_ctrlHPBar;
    // health / armorBar
    UIProgressBar m_ctrlArmorBar;
    // enemyHealthBar / filler
    UIProgressBar m_enemyHealthBar;
    /// <summary>
    /// Parent of the enemy health filler bar. Its own renderer draws the bar's background and is
    /// toggled together with the filler.
    /// </summary>
    GameObject m_enemyHealthBackBar;

    SpriteText m_enemyDistanceText;
    GameObject m_weaponIcon;
    UIButton m_ctrlWeaponSwitchButton;
    // reloadButton 
    UIButton m_ctrlReloadButton;   

    /// <summary>
    /// Wrappers returned by AddControlGroup. Update sets their visibility and marking each frame
    /// from the player state.
    /// </summary>
    ControlGroup m_cgMedkit;
    ControlGroup m_cgAirstrike2;
    ControlGroup m_cgReload;
    ControlGroup m_cgMoveLeft;
    ControlGroup m_cgMoveRight;
    ControlGroup m_cgCover;
    ControlGroup m_cgScope;
    ControlGroup m_cgFire;
    ControlGroup m_cgSwitchWeapon;
    ControlGroup m_cgPause;
    ControlGroup m_cgScore;
    SpriteText m_HPText;
    SpriteText m_ArmorText;
    SpriteText m_TimerText;
    /// <summary>
    /// Cached timer renderer. Its enabled flag is set by InitTimer and is read by UpdateTimer as
    /// "the mission has a time limit and the HUD is enabled".
    /// </summary>
    Renderer m_TimerTextRenderer;
    /// <summary>
    /// Four spot objects that ShowBloodSpot addresses by index 0 to 3.
    /// </summary>
    List<GameObject> m_BloodSpotImages;
    /// <summary>
    /// Animations found under blood_flash. Update toggles their renderers and plays them when
    /// health is low.
    /// </summary>
    Animation[] m_BloodFlashImages;
    UIProgressBar m_ctrlRefillAmmo;
    PackedSprite m_ammoIndicator;
    GameObject m_shootingMarkerSample;
    /// <summary>
    /// Pool of three pain indicators. Element 0 is the scene object; MakeClonesToArray creates the
    /// other two in Awake without a parent.
    /// </summary>
    GameObject[] m_painIndicators = new GameObject[3];
    /// <summary>
    /// Screen centre in pixels, computed once in Awake. ShowPainIndicator subtracts it to turn a
    /// hit's screen point into an offset from the centre.
    /// </summary>
    Vector3 m_screenCenter;
    /// <summary>
    /// Offset written to the active crosshair part's localPosition. It starts at (0,0,-1), and its
    /// z component is never changed afterwards.
    /// </summary>
    Vector3 m_collimatorOffset = Vector3.back;

    PackedSprite m_reloadSprite;
    UVAnimation m_reloadAnim;

    SpriteText m_ctrlScoresCounter;
    SpriteText m_ctrlPowerupText;
    SimpleSprite m_ctrlPowerupImage;
    /// <summary>
    /// Height of the scores plate. SetPowerupText uses it for both the width and the height of the
    /// powerup image, so the image is square.
    /// </summary>
    float m_powerupPlateHeight;
    SpriteText m_ctrlAmmoCounter;
    SpriteText m_ctrlClipCounter;
    /// <summary>
    /// Last values written to the ammo counters and the timer text. Update and UpdateTimer rewrite
    /// those texts only when a value differs from these.
    /// </summary>
    int prev_bulletCount;
    int prev_clipSize;
    int prev_totalSize;
    int prev_time_secs;

    #endregion // SCENE OBJECTS

    #region GENERAL HUD FIELDS

    /// <summary>
    /// Assigned at the end of Awake and read through Instance and HudCamera.
    /// </summary>
    static HUD_ControlsEventsHandling m_Instance;

    /// <summary>
    /// True while the fire button is held. Update calls StopShoot if the player is shooting while
    /// this is false.
    /// </summary>
    bool m_FireButtonPressed;
    /// <summary>
    /// Recomputed each frame in Update from the engine's moving state, weapon changing and
    /// m_enabled. They drive control visibility and the slide gesture.
    /// </summary>
    bool m_canCover;
    bool m_canMove;
    bool m_canSwitchWeapon;
    bool m_canScope;
    bool m_canFire;

    /// <summary>
    /// Health fractions from 0 to 1, converted from config percentages in Awake. At or below the
    /// first, the flash blood shows and the beep starts; below the second, the fast flash animation
    /// plays.
    /// </summary>
    float m_HealthFirstBlood;
    float m_HealthSecondBlood;
    bool m_hudBloodEnabled;
    LowHealthBeep m_lowHealthBeep;
    /// <summary>
    /// Remembers last update's flash state, so the beep is started or stopped only when the state
    /// changes.
    /// </summary>
    bool m_flashBloodWasVisibleOnPreviousFrame;
    /// <summary>
    /// Master HUD switch set by SetEnabled. When false, the input delegates ignore presses, the
    /// crosshair is removed, gameplay controls hide and pain indicators are not added.
    /// </summary>
    bool m_enabled;
    
    Color COLOR_CROSSHAIR_NORMAL = Color.white;
    Color COLOR_CROSSHAIR_OUT_OF_RANGE = Color.red;
    Color COLOR_TIMER_NORMAL = Color.white;
    Color COLOR_TIMER_WARNING = Color.red;
    /// <summary>
    /// Set by SwitchScope when the player is not standing. Update calls SwitchScope again once the
    /// player is no longer in cover, then clears the flag.
    /// </summary>
    bool m_switchScopeAfterSwitchCover = false;

    /// <summary>
    /// Static copy of the gestures setting, read from SaveManager in Awake.
    /// </summary>
    public static bool m_gesturesEnabled;

    /// <summary>
    /// Гизмо положения информации о враге, относительно прицела
    /// </summary>
    Vector3 m_enemyInfoPosition;

    /// <summary>
    /// Uniform scale applied to the crosshair part, computed as 1 plus m_crosshairScale.
    /// SetCrosshairShootQuake sets m_crosshairScale to 0.1, and each frame decays it toward 0.
    /// </summary>
    Vector3 m_scopeScale;
    float m_crosshairScale;

    /// <summary>
    /// Child parts of the current crosshair, found by name in SetCrosshair. Either or both may be
    /// null.
    /// </summary>
    Transform m_collimatorPart;
    Transform m_scopePart;

    /// <summary>
    /// Maps a weapon item ID to its HUD icon. Awake fills it for backpack items that are weapons
    /// and whose texture loads.
    /// </summary>
    Dictionary<string, Texture2D> m_weaponImages;
    string m_currentWeaponID;

    /// <summary>
    /// Needs Awake to have run, because the LowHealthBeep component is added there.
    /// </summary>
    public void StopLowHealthBeep()
    {
        m_lowHealthBeep.StopBeep();
    }

    /// <summary>
    /// Текущий кроссхейр
    /// </summary>
    HUD_Crosshair m_currentCrosshairPrefab;
    GameObject m_currentCrosshair;
    /// <summary>
    /// Sprites of the current crosshair that SetCrosshairColor tints. SetCrosshair refills this
    /// when it switches to a new clone.
    /// </summary>
    PackedSprite[] m_currentCrosshairSprites;

    Animation m_tintAnimation;

    public Animation tintAnimation { get { return m_tintAnimation; } }

    /// <summary>
    /// Local position given to every cached crosshair clone under the HUD transform.
    /// </summary>
    Vector3 CROSSHAIR_POSITION = new Vector3(0f, 0f, 200f);

    /// <summary>
    /// Maps a crosshair prefab to its hidden clone, built in Awake from the player's weapons.
    /// SetCrosshair ignores any prefab missing from this map.
    /// </summary>
    Dictionary<HUD_Crosshair, GameObject> m_cachedCrosshairs;
    #endregion // GENERAL HUD FIELDS

    #region CachedData
    Camera m_HudCamera;
    
    /// <summary>
    /// Config PlayerHealth cached in Awake. Update divides the player's current health by it to get
    /// the HP bar fraction.
    /// </summary>
    float m_cachedBasePlayerHealth;
    
    #endregion

    /// <summary>
    /// Returns true when a and b differ by at most 0.000001.
    /// </summary>
    bool IsFloatEquals(float a, float b)
    {
        return Mathf.Abs(a - b) <= EQUALS_TRESHOLD;
    }

    /// <summary>
    /// Returns the Camera component on the same GameObject as the instance, so Instance must
    /// already be set.
    /// </summary>
    public static Camera HudCamera { get { return HUD_ControlsEventsHandling.Instance.camera; } }
    public static HUD_ControlsEventsHandling Instance
    {
        get
        {
            return m_Instance;
        }
    }


    private bool m_isPowerupBlinking = false;

    float m_powerupBlinkingFullTime;

    /// <summary>
    /// Shows the text and stops blinking. It then hides the image, and shows it again only when img
    /// names a texture that Resources.Load can find, setting full UVs and a square size equal to
    /// the plate height.
    /// </summary>
    public void SetPowerupText(string text, string img)
    {
        if (m_ctrlPowerupText)
        {
            m_ctrlPowerupText.Text = text;
            m_ctrlPowerupText.renderer.enabled = true;
            m_isPowerupBlinking = false;
        }
        m_ctrlPowerupImage.renderer.enabled = false;
        if (m_ctrlPowerupImage && img != null && img != string.Empty)
        {
            Texture tx = Resources.Load(img) as Texture2D;
            if (tx != null)
            {
                m_ctrlPowerupImage.renderer.material.mainTexture = tx;
                m_ctrlPowerupImage.SetUVs(new Rect(0f, 0f, 1f, 1f));
                m_ctrlPowerupImage.SetSize(m_powerupPlateHeight, m_powerupPlateHeight);
                m_ctrlPowerupImage.renderer.enabled = true;
            }
        }
    }

    public bool isPowerupBlinking { get { return m_isPowerupBlinking; } }

    /// <summary>
    /// Update then flashes the powerup text and image until SetPowerupText is called again.
    /// </summary>
    public void SetPowerupBlinking()
    {
        m_isPowerupBlinking = true;
    }

    /// <summary>
    /// The order of steps matters. Buttons first get Debug_InputDelegate, which is replaced by the
    /// gameplay delegates only when a PlayerBehaviour exists. Crosshair caching also needs the
    /// player. Instance is assigned last.
    /// </summary>
    void Awake()
    {
        // Blink period in seconds. Update shows the powerup only for the first 0.1 s of each 0.3 s
        // period.
        m_powerupBlinkingFullTime = 0.3f;

        #region INIT SCENE OBJECTS

        // ctrl
        m_ctrlFireButton = transform.FindChild("fireButton").GetComponent<UIButton>();
        m_ctrlFireButton.SetInputDelegate(Debug_InputDelegate);
        m_ctrlScopeButton = transform.FindChild("scopeButton").GetComponent<UIStateToggleBtn>();
        m_ctrlScopeButton.SetInputDelegate(Debug_InputDelegate);
        m_ctrlMoveLeftButton = transform.FindChild("moveLeftButton").GetComponent<UIButton>();
        m_ctrlMoveLeftButton.SetInputDelegate(Debug_InputDelegate);
        m_leftAmmoIcon = transform.FindChild("moveLeftButton/leftAmmoIcon").GetComponent<UIButton>();
        m_ctrlMoveRightButton = transform.FindChild("moveRightButton").GetComponent<UIButton>();
        m_ctrlMoveRightButton.SetInputDelegate(Debug_InputDelegate);
        m_rightAmmoIcon = transform.FindChild("moveRightButton/rightAmmoIcon").GetComponent<UIButton>();
        m_grenadeMarker = transform.FindChild("grenadeMarker").gameObject;

        m_grenadeMarker.renderer.enabled = false;

        // HEALTH BAR START
        m_barsBack = transform.FindChild("health").GetComponent<PackedSprite>();
        m_ctrlHPBar = transform.FindChild("health/hpBar").GetComponent<UIProgressBar>();
        m_ctrlArmorBar = transform.FindChild("health/armorBar").GetComponent<UIProgressBar>();
        m_HPText = transform.FindChild("health/hpBar/hp_text").GetComponent<SpriteText>();
        m_ArmorText = transform.FindChild("health/armorBar/armor_text").GetComponent<SpriteText>();
        // HEALTH BAR END

        m_ctrlRefillAmmo = transform.FindChild("reloadButton/refillAmmoBar").GetComponent<UIProgressBar>();

        m_ctrlReloadButton = transform.FindChild("reloadButton").GetComponent<UIButton>();
        m_ctrlReloadButton.SetInputDelegate(AmmoReload_InputDelegate);
        m_ammoIndicator = transform.FindChild("reloadButton/ammoIndicator").GetComponent<PackedSprite>();

        m_TimerText = transform.FindChild("timer").GetComponent<SpriteText>();
        m_TimerTextRenderer = m_TimerText.renderer;

        SpriteText scoresText = transform.FindChild("scores/scoresText").GetComponent<SpriteText>();
        scoresText.Text = TextManager.getString("score");
        m_ctrlScoresCounter = transform.FindChild("scores/scoresCounter").GetComponent<SpriteText>();
        // The whole scores branch is deactivated outside arcade missions. Update sets the scores
        // group's visibility only in arcade missions.
        if (SessionData.instance.missionType != MissionData.Type.Arcade)
        {
            transform.FindChild("scores").gameObject.SetActiveRecursively(false);
        }

        m_ctrlPowerupText = transform.FindChild("scores/powerupText").GetComponent<SpriteText>();
        m_ctrlPowerupImage = transform.FindChild("scores/image").GetComponent<SimpleSprite>();
        m_ctrlPowerupImage.renderer.enabled = false;
        m_powerupPlateHeight = transform.FindChild("scores").GetComponent<PackedSprite>().height;
        
        m_ctrlAmmoCounter = transform.FindChild("reloadButton/ammoCounter").GetComponent<SpriteText>();
        m_ctrlClipCounter = transform.FindChild("reloadButton/clipCounter").GetComponent<SpriteText>();

        prev_clipSize = 0;
        prev_bulletCount = 0;
        prev_time_secs = 0;

        m_enemyInfoPosition = new Vector3(0f, 0f, 200f);
        m_enemyDistanceText = transform.FindChild("enemyDistanceText").GetComponent<SpriteText>();
        m_enemyHealthBackBar = transform.FindChild("enemyHealthBar").gameObject;

        // The filler starts full (1). The following HideEnemyHealthBar hides the bar and the
        // distance text until ShowEnemyHealthBar is called.
        if (m_enemyHealthBackBar)
        {
            m_enemyHealthBar = m_enemyHealthBackBar.transform.FindChild("filler").GetComponent<UIProgressBar>();
            m_enemyHealthBar.Value = 1f;
        }
        HideEnemyHealthBar();

        // ctrl
        m_ctrlCoverButton = transform.FindChild("coverButton").GetComponent<UIStateToggleBtn>();
        m_ctrlCoverButton.SetInputDelegate(Debug_InputDelegate);
        m_weaponIcon = transform.FindChild("reloadButton/weaponIcon").gameObject;

        
        m_ctrlWeaponSwitchButton = transform.FindChild("weaponChangeButton").GetComponent<UIButton>();
        m_ctrlWeaponSwitchButton.SetInputDelegate(WeaponSwitch_InputDelegate);

        m_shootingMarkerSample = transform.FindChild("shootingMarker").gameObject;
        
        m_reloadSprite = transform.FindChild("reloadAnim").GetComponent<PackedSprite>();
        m_reloadAnim = m_reloadSprite.GetAnim("Reload");

        // Uses integer division, so a 1280x720 screen gives (640, 360, 0).
        m_screenCenter = new Vector3(Screen.width / 2, Screen.height / 2, 0);

        // The gameplay delegates replace the debug ones only when a player exists. The shooting
        // marker sample is hidden so that only its clones are drawn.
        if (PlayerBehaviour.m_Instance)
        {
            m_ctrlFireButton.SetInputDelegate(FireButton_InputDelegate);
            m_ctrlScopeButton.SetInputDelegate(ScopeButton_InputDelegate);
            m_ctrlMoveLeftButton.SetInputDelegate(MoveLeftButton_InputDelegate);
            m_ctrlMoveRightButton.SetInputDelegate(MoveRightButton_InputDelegate);
            m_ctrlCoverButton.SetInputDelegate(CoverButton_InputDelegate);

            // disable marker
            m_shootingMarkerSample.renderer.enabled = false;
        }

        // main menu
        m_ctrlPauseButton = transform.FindChild("pauseButton").GetComponent<UIButton>();
        m_ctrlPauseButton.SetInputDelegate(PauseButton_InputDelegate);
        
        // Each group pairs a control with the names of linked objects that ControlGroup handles
        // along with it.
        m_cgScore = AddControlGroup(transform.FindChild("scores").GetComponent<MonoBehaviour>(), new string[] { "scoresCounter", "scoresText"});
        m_cgPause = AddControlGroup(m_ctrlPauseButton);
        m_cgCover = AddControlGroup(m_ctrlCoverButton);
        m_cgSwitchWeapon = AddControlGroup(m_ctrlWeaponSwitchButton);
        m_cgMoveLeft = AddControlGroup(m_ctrlMoveLeftButton);
        m_cgMoveRight = AddControlGroup(m_ctrlMoveRightButton);
        m_cgFire = AddControlGroup(m_ctrlFireButton);
        m_cgScope = AddControlGroup(m_ctrlScopeButton);
        // The reload group carries the ammo counters, separator, indicator, weapon icon and refill
        // bar, so all of them follow the reload button's visibility.
        m_cgReload = AddControlGroup(
                m_ctrlReloadButton, 
                "ammoCounter", "clipCounter", "separator", 
                "ammoIndicator", "weaponIcon", "refillAmmoBar");
        m_cgMedkit = AddControlGroup(transform.FindChild("medikit_01").GetComponent<UIButton>(), "count_back", "count_back/value");
        m_cgAirstrike2 = AddControlGroup(transform.FindChild("airstrike_02").GetComponent<UIButton>(), "count_back", "count_back/value");

        m_enabled = true;

        m_switchScopeAfterSwitchCover = false;

        #endregion // INIT SCENE OBJECTS

        m_weaponImages = new Dictionary<string, Texture2D>();
        // Dictionary.Add requires each weapon ID to occur once among the backpack items that load
        // a texture.
        foreach (Item itm in SaveManager.backpack.Items)
        {
            CfgWeaponItem weapon = Config.weaponsCollection.GetItemByID(itm.ID);
            if (weapon == null) continue;

            Texture2D tx = Resources.Load("WeaponHUD/" + weapon.hud_image) as Texture2D;

            if (tx != null)
            {
                m_weaponImages.Add(weapon.ID, tx);
                Debug.Log("hud image " + weapon + " : " + tx);
            }
        }

		// The four spots start hidden. ShowBloodSpot reveals them, and Update hides each one again
		// once its animation stops.
		m_BloodSpotImages = new List<GameObject>();
        m_BloodSpotImages.Add(transform.FindChild("blood_spots/blood_1").gameObject);
        m_BloodSpotImages.Add(transform.FindChild("blood_spots/blood_2").gameObject);
        m_BloodSpotImages.Add(transform.FindChild("blood_spots/blood_3").gameObject);
        m_BloodSpotImages.Add(transform.FindChild("blood_spots/blood_4").gameObject);
        foreach (GameObject spotImage in m_BloodSpotImages)
        {
            spotImage.renderer.enabled = false;
        }

        GameObject flashBloodContainer = transform.FindChild("blood_flash").gameObject;
        // Collects every Animation under blood_flash. Their renderers start hidden until health
        // drops to the first blood level.
        m_BloodFlashImages = flashBloodContainer.transform.GetComponentsInChildren< Animation >();
        foreach (Animation flashImage in m_BloodFlashImages)
        {
            flashImage.renderer.enabled = false;
        }
        // Fills all three pool slots, then hides each indicator until AddPainIndicator uses it.
        MakeClonesToArray(transform.FindChild("painIndicator").gameObject, m_painIndicators);
        foreach (GameObject painIndicator in m_painIndicators)
        {
            painIndicator.renderer.enabled = false;
        }

        // For each weapon, instantiates the normal and the scope crosshair prefabs at most once
        // per prefab. Each clone is parented under the HUD with all its renderers disabled, ready
        // for SetCrosshair.
        m_cachedCrosshairs = new Dictionary<HUD_Crosshair, GameObject>();
        if (PlayerBehaviour.m_Instance)
        {

           foreach (WeaponBehaviour weap in PlayerBehaviour.m_Instance.m_weaponsObjects)
           {

               if(weap == null)
               {
                   continue;
               }

               // Skips a null crosshair and any prefab already cached by an earlier weapon.
               if (weap.getCurrentParams.m_Crosshair != null
                   && !m_cachedCrosshairs.ContainsKey(weap.getCurrentParams.m_Crosshair))
               {
                   GameObject go = (GameObject)GameObject.Instantiate(weap.getCurrentParams.m_Crosshair.gameObject);
                   go.transform.parent = transform;
                   go.transform.localPosition = CROSSHAIR_POSITION;
                   Renderer[] renderers = go.GetComponentsInChildren<Renderer>();
                   foreach (Renderer rend in renderers)
                   {
                       rend.enabled = false;
                   }
                   m_cachedCrosshairs.Add(weap.getCurrentParams.m_Crosshair, go);
               }

               if (weap.getCurrentParams.m_scopeCrosshair != null
                   && !m_cachedCrosshairs.ContainsKey(weap.getCurrentParams.m_scopeCrosshair))
               {
                   GameObject go = (GameObject)GameObject.Instantiate(weap.getCurrentParams.m_scopeCrosshair.gameObject);
                   go.transform.parent = transform;
                   go.transform.localPosition = CROSSHAIR_POSITION;
                   Renderer[] renderers = go.GetComponentsInChildren<Renderer>();
                   foreach (Renderer rend in renderers)
                   {
                       rend.enabled = false;
                   }
                   m_cachedCrosshairs.Add(weap.getCurrentParams.m_scopeCrosshair, go);
               }
           }

        }

        // Zero scale until the first Update decay step sets it to 1 plus m_crosshairScale.
        m_scopeScale = new Vector3();
        m_crosshairScale = 0;

        m_tintAnimation = transform.FindChild("tint").GetComponent<Animation>();
        m_gesturesEnabled = SaveManager.instance.settingsGesturesEnabled;

        PlayerHitsReactionData reactData = Config.playerHitsReactionData;
        // Config gives percentages; for example, 30 becomes 0.3.
        m_HealthFirstBlood = reactData.m_first_blood_health_level / 100f;
        m_HealthSecondBlood = reactData.m_second_blood_health_level / 100f;

        m_hudBloodEnabled = Config.commonSettings.hud_blood_enable;

        m_FireButtonPressed = false;

        // The beep component is created here and driven by the flash blood transitions in Update.
        m_lowHealthBeep = gameObject.AddComponent<LowHealthBeep>();
        m_cachedBasePlayerHealth = Config.commonSettings.PlayerHealth;

        m_Instance = this;
    }

    /// <summary>
    /// Registers a new group in m_controls and returns that same group.
    /// </summary>
    ControlGroup AddControlGroup(MonoBehaviour control, params string[] linkedObjects)
    {
        m_controls.Add(new ControlGroup(control, linkedObjects));
        return m_controls[m_controls.Count - 1];
    }

    public void playTintAnimation(string name)
    {
        m_tintAnimation.Play(name);
    }

    /// <summary>
    /// Sets the speed of the named animation state after Play has started it.
    /// </summary>
    public void playTintAnimation(string name, float speed)
    {
        m_tintAnimation.Play(name);
        m_tintAnimation[name].speed = speed;
    }

    /// <summary>
    /// Slot 0 receives the sample itself and every later slot a fresh Instantiate copy. An empty
    /// array is left unchanged.
    /// </summary>
    private void MakeClonesToArray(GameObject sample, GameObject[] clones)
    {
        if(clones.Length > 0)
        {
            clones[0] = sample;
            for (int i = 1; i < clones.Length; i++)
            {
                clones[i] = GameObject.Instantiate(sample) as GameObject;
            }
        }
    }

    /// <summary>
    /// Links each backpack item that is a useable item to the HUD child named by its assetName, if
    /// that child has a UseableButton. Then it sets the timer's visibility.
    /// </summary>
    void Start()
    {
        // разместить кнопки юзабл айтемов
        foreach (InventoryItem itm in SaveManager.backpack.Items)
        {
            UseableItem useable = Config.useable.GetItemByID(itm.ID);
            if (useable == null) continue;
            Transform useableBtn = transform.FindChild(useable.assetName);
            if (useableBtn != null)
            {
                UseableButton button = useableBtn.GetComponent<UseableButton>();
                if (button)
                {
                    button.item = useable;
                }
                else
                {
                    Debug.Log("invalid object pretends to be useable item prefab - doesn't have UseableButton component: " + useable.ID);
                }
            }
        }

        InitTimer();
    }

    void UpdateControlGroups()
    {
        foreach (ControlGroup c in m_controls) c.Update();
    }

    /// <summary>
    /// Copies the sprite's colour into its mesh vertex colours, but only while its Animation is
    /// playing, so colour changes during the animation reach the mesh.
    /// </summary>
    void UpdateVertexColor(SpriteBase obj)
    {
        if (obj.animation.isPlaying)
        {
            obj.spriteMesh.UpdateColors(obj.color);
        }
    }

    public bool GetEnabled()
    {
        return m_enabled;
    }

    /// <summary>
    /// Disabling also clears the fire flag, so the next Update calls StopShoot if the player is
    /// still shooting.
    /// </summary>
    public void SetEnabled(bool isEnabled)
    {
        m_enabled = isEnabled;
        if (!isEnabled)
        {
            m_FireButtonPressed = false;
        }

        HideNonInteractive(!m_enabled);
    }

    /// <summary>
    /// Hides or shows the health and armor bars and texts. InitTimer then reads the m_enabled value
    /// that SetEnabled has already stored, so the timer hides whenever the HUD is disabled.
    /// </summary>
    public void HideNonInteractive(bool hide)
    {
        m_ctrlHPBar.Hide(hide);
        m_ctrlArmorBar.Hide(hide);
        m_HPText.Hide(hide);
        m_ArmorText.Hide(hide);
        m_barsBack.Hide(hide);
        InitTimer();
        if (hide)
        {
            m_TimerText.animation.Stop();
        }
    }

    /// <summary>
    /// Swaps the weapon icon only when the weapon ID differs from the last one shown and a texture
    /// exists for it. Without a texture, m_currentWeaponID keeps its old value and the lookup
    /// repeats each frame.
    /// </summary>
    void UpdateWeaponImage()
    {
        string weaponName = PlayerBehaviour.m_Instance.getCurrentWeapon().m_weaponItemID;
        if (weaponName != m_currentWeaponID)
        {
            if (m_weaponImages.ContainsKey(weaponName))
            {
                m_currentWeaponID = weaponName;
                Texture2D tx = m_weaponImages[weaponName];
                SimpleSprite sprite = m_weaponIcon.GetComponent<SimpleSprite>();
                sprite.SetUVs(new Rect(0f, 0f, 1f, 1f));
                sprite.renderer.material.mainTexture = tx;
                sprite.SetSize(tx.width, tx.height);
            }
        }
    }

    /// <summary>
    /// Square root that keeps the sign, for example 4 gives 2 and -9 gives -3, so large drags move
    /// the crosshair less than in proportion.
    /// </summary>
    float SignSqrt(float val)
    {
        return val >= 0 ? Mathf.Sqrt(val) : -Mathf.Sqrt(-val);
    }

    /// <summary>
    /// Runs only while a crosshair is active. Drag moves the offset only if a collimator part
    /// exists, but a scope part takes precedence as the transform being moved. The offset and scale
    /// then decay toward rest by the same factor.
    /// </summary>
    void UpdateCrosshairImages()
    {
        if (m_currentCrosshair != null)
        {
            float offset = m_currentCrosshair.GetComponent<HUD_Crosshair>().offset;
            // The bar sits above the crosshair by the crosshair's offset plus the bar height, and
            // the distance text sits below it by the offset.
            m_enemyInfoPosition.y = offset + m_enemyHealthBar.height;
            m_enemyHealthBackBar.transform.position = m_enemyInfoPosition;

            m_enemyInfoPosition.y = -offset;
            m_enemyDistanceText.transform.position = m_enemyInfoPosition;
            Transform crosshairPart = null;
            if (m_collimatorPart != null)
            {
                Vector3 dragDelta = PlayerEngineBehaviour.Instance.touchDelta;
                m_collimatorOffset.x += SignSqrt(dragDelta.x) * COLLIMATOR_FLEXIBILITY_X;
                m_collimatorOffset.y += SignSqrt(dragDelta.y) * COLLIMATOR_FLEXIBILITY_Y;
                crosshairPart = m_collimatorPart;
            }

            if (m_scopePart != null)
            {
                crosshairPart = m_scopePart;
            }

            if (crosshairPart != null)
            {
                m_collimatorOffset.x = Mathf.Min(m_collimatorOffset.x, MAX_COLLIMATOR_OFFSET_X);
                m_collimatorOffset.x = Mathf.Max(m_collimatorOffset.x, -MAX_COLLIMATOR_OFFSET_X);
                m_collimatorOffset.y = Mathf.Min(m_collimatorOffset.y, MAX_COLLIMATOR_OFFSET_Y);
                m_collimatorOffset.y = Mathf.Max(m_collimatorOffset.y, -MAX_COLLIMATOR_OFFSET_Y);

                // Decay factor clamped at 1. At 60 fps, deltaTime is about 0.0167, giving 0.2, so
                // the offset and extra scale lose 20% per frame; below 12 fps they reset in one
                // frame.
                float val = Mathf.Min(Time.deltaTime * COLLIMATOR_SHIFT_SPEED, 1f);
                m_collimatorOffset.x -= m_collimatorOffset.x * val;
                m_collimatorOffset.y -= m_collimatorOffset.y * val;

                m_crosshairScale -= m_crosshairScale * val;
                m_scopeScale.x = 1f + m_crosshairScale;
                m_scopeScale.y = 1f + m_crosshairScale;
                m_scopeScale.z = 1f + m_crosshairScale;


                crosshairPart.transform.localPosition = m_collimatorOffset;
                crosshairPart.transform.localScale = m_scopeScale;
            }
        }

    }

    /// <summary>
    /// Kick on each shot. Integer Random.Range excludes the max, so x moves by -2 to 1 and y by 5
    /// to 9, and the scale grows by 10% before decaying.
    /// </summary>
    public void SetCrosshairShootQuake()
    {
        m_crosshairScale = 0.1f;
        m_collimatorOffset.x += Random.Range(-2, 2);
        m_collimatorOffset.y += Random.Range(5, 10);
    }

	/// <summary>
	/// On pause, opens the pause menu only when no SceneLoader exists, this component is enabled
	/// and no popup is already active. Resuming does nothing.
	/// </summary>
	void OnApplicationPause(bool pause) 
	{
		if(!pause) 
		{
		}
		else 
		{
			if( FindObjectOfType(typeof(SceneLoader))!=null ) return;
			if (enabled && !PopupsManager.instance.isPopupActive)
			{
				ShowPauseMenu();
			}
		}
	}

	/// <summary>
	/// The per-frame work needs both the player and engine singletons. The delayed scope switch,
	/// back key handling, shoot release and group updates run after that work.
	/// </summary>
	void Update()
	{
        if (m_isPowerupBlinking)
        {
            // Visible while Time.time modulo 0.3 is under 0.1, which is one third of each period.
            if (Time.time % m_powerupBlinkingFullTime < 0.1f)
            {
                m_ctrlPowerupText.renderer.enabled = true;
                m_ctrlPowerupImage.renderer.enabled = true;
            }
            else
            {
                m_ctrlPowerupText.renderer.enabled = false;
                m_ctrlPowerupImage.renderer.enabled = false;
            }
        }

        PlayerBehaviour player = PlayerBehaviour.m_Instance;
        PlayerEngineBehaviour engine = PlayerEngineBehaviour.Instance;

        bool playerMoving = false;

        // Without an engine, the can-flags keep their values from the previous frame.
        if (engine != null)
        {
            playerMoving = engine.isMoving;
            m_canFire = !playerMoving && m_enabled;
            m_canMove = !playerMoving && m_enabled;

            m_canScope = (!playerMoving && !player.isWeaponChanging()) && m_enabled;
            m_canCover = (engine.CurrentPosition.CanCover && (!playerMoving && !player.isWeaponChanging()) && m_enabled);

            m_canSwitchWeapon = (!playerMoving && !player.isWeaponChanging()) && m_enabled;
        }

        if (engine != null && player != null)
        {
            WeaponBehaviour weapon = player.getCurrentWeapon();
            int numPoints = engine.Points.Count;
            int posId = engine.CurrentPositionID;
            bool isReload = player.IsReloading();

            // Moving needs a neighbouring point. With 3 points and posId 2, right is unavailable;
            // with posId 0, left is unavailable.
            bool moveLeftAvailable = m_canMove && posId > 0;
            bool moveRightAvailable = m_canMove && posId < numPoints - 1;

            bool refillerLeft = engine.IsRefillerLeft();
            bool refillerRight = engine.IsRefillerRight();

            m_grenadeMarker.renderer.enabled = GrenadeHandler.HaveGrenades;

            if (SessionData.instance.missionType == MissionData.Type.Arcade)
                m_cgScore.SetVisibility(m_enabled);
            m_cgPause.SetVisibility(m_enabled);

            m_cgMedkit.SetVisibility(m_canFire);
            m_cgAirstrike2.SetVisibility(m_canFire);
            m_cgReload.SetVisibility(m_canFire);
            m_cgCover.SetVisibility(m_canCover);
            m_cgScope.SetVisibility(m_canScope);
            m_cgSwitchWeapon.SetVisibility(m_canSwitchWeapon);
            m_cgFire.SetVisibility(m_canFire);
            m_cgMoveLeft.SetVisibility(moveLeftAvailable);
            m_cgMoveRight.SetVisibility(moveRightAvailable);

            // An ammo icon hides when its side has no refill point or its move group is disabled.
            m_rightAmmoIcon.Hide(!refillerRight || !m_cgMoveRight.Enabled());
            m_leftAmmoIcon.Hide(!refillerLeft || !m_cgMoveLeft.Enabled());
            UpdateWeaponImage();
            UpdateCrosshairImages();

            UpdatePainIndicators();
            UpdateTimer();

            m_reloadSprite.renderer.enabled = isReload;

            int shotCount, bulletsInClip, clipSize, bulletsTotal;
            // Infinite ammo shows 99 in the clip and a reserve of (999 + 99 - 99) = 999, with one
            // bullet per shot.
            if (GameplayManager.m_Instance.hasInfiniteAmmo || weapon.getCurrentParams.m_hasInfiniteAmmo)
            {
                bulletsInClip = 99;
                clipSize = 99;
                bulletsTotal = 999 + clipSize;
                shotCount = 1;
            }
            else
            {
                shotCount = weapon.getCurrentParams.m_shotCount;
                bulletsInClip = weapon.GetBullets();
                clipSize = weapon.getCurrentParams.m_clipSize;
                bulletsTotal = weapon.getCurrentParams.m_bulletsCount;
            }

            // Rewrites the counters and the low-ammo indicator only when the clip, the total or
            // the clip size changes.
            if (bulletsInClip != prev_bulletCount || bulletsTotal != prev_totalSize || clipSize != prev_clipSize)
            {
                prev_bulletCount = bulletsInClip;
                prev_clipSize = clipSize;
                prev_totalSize = bulletsTotal;

                // Counters are divided by shots per trigger pull using integer division; for
                // example, 24 bullets with shotCount 8 show 3.
                m_ctrlAmmoCounter.Text = (bulletsInClip / shotCount).ToString();
                m_ctrlClipCounter.Text = ((bulletsTotal - bulletsInClip) / shotCount).ToString();

                if (weapon.GetBulletsInClipPercentage() <= LOW_AMMO_WARNING_PERCENTAGE)
                {
                    m_ammoIndicator.animation.Play();
                }
                else
                {
                    m_ammoIndicator.SetColor(Color.white);
                    m_ammoIndicator.animation.Stop();
                }
            }

            // When all ammo is gone, the cover button is marked if no refill point is adjacent.
            // Otherwise the move button toward the refill point is marked, and its ammo icon gets
            // the marked colour.
            m_cgCover.SetMarked(bulletsTotal <= 0 && !refillerLeft && !refillerRight);
            m_cgMoveLeft.SetMarked(bulletsTotal <= 0 && refillerLeft);
            m_cgMoveRight.SetMarked(bulletsTotal <= 0 && refillerRight);

            m_leftAmmoIcon.SetColor(bulletsTotal <= 0 && refillerLeft ? ControlGroup.COLOR_MARKED : ControlGroup.COLOR_ENABLED);
            m_rightAmmoIcon.SetColor(bulletsTotal <= 0 && refillerRight ? ControlGroup.COLOR_MARKED : ControlGroup.COLOR_ENABLED);

            UpdateVertexColor(m_ammoIndicator);

            SessionData data = SessionData.instance;

            if (data.missionType == MissionData.Type.Arcade)
            {
                m_ctrlScoresCounter.Text = data.scores.ToString();
            }

            // The refill bar follows the player's refill progress only at positions that have a
            // dispenser.
            if (PlayerEngineBehaviour.Instance.CurrentPosition.HasDispencer)
            {
                m_ctrlRefillAmmo.Value = PlayerBehaviour.m_Instance.refillAmmoProgress;
            }

            // Fraction of base health, clamped at 0 from below. For example, 45 of 150 gives 0.3,
            // shown as 30; CeilToInt shows 0.304 as 31.
            float healthValue = player.currentHealth / m_cachedBasePlayerHealth;

            if (healthValue < 0)
            {
                healthValue = 0;
            }

            if (!IsFloatEquals(m_ctrlHPBar.Value,healthValue))
            {
                // Positive when health dropped. This value chooses the blood spot band in
                // ShowBloodSpots.
                float hpDelta = m_ctrlHPBar.Value - healthValue;
                int showingHealthValue = Mathf.CeilToInt(healthValue * 100);

                m_ctrlHPBar.Value = healthValue;
                m_HPText.Text = showingHealthValue.ToString();

                if (healthValue < 1)
                {
                    if (m_ctrlHPBar.animation != null)
                    {
                        m_ctrlHPBar.animation.Play();
                    }
					
					if (m_hudBloodEnabled)
					{
						ShowBloodSpots( hpDelta );
					}
				}


                // At or below the first blood level, the flash images show and play; otherwise
                // they are hidden.
                bool isVisibleFlashBlood = healthValue <= m_HealthFirstBlood;

				if ( m_hudBloodEnabled )
				{
					bool isFastVisible = healthValue < m_HealthSecondBlood;
	                foreach (Animation flashImage in m_BloodFlashImages)
	                {
	                    flashImage.renderer.enabled = isVisibleFlashBlood;
	                    if (isVisibleFlashBlood)
	                    {
	                        flashImage.animation.Play( isFastVisible ? "lowHealthBloodFast" : "lowHealthBlood");
	                    }
	                }
				}

                // Starts the beep on the update where flash blood first appears and stops it on
                // the update where it disappears.
                if (!m_flashBloodWasVisibleOnPreviousFrame)
                {
                    if (isVisibleFlashBlood)
                    {
                        m_lowHealthBeep.StartBeep();
                    }
                }
                else
                {
                    if (!isVisibleFlashBlood)
                    {
                        m_lowHealthBeep.StopBeep();
                    }
                }

                m_flashBloodWasVisibleOnPreviousFrame = isVisibleFlashBlood;
            }
            UpdateVertexColor(m_ctrlHPBar);

            // Hides any blood spot whose animation has finished, which frees its slot for
            // ShowBloodSpot.
            if ( m_hudBloodEnabled )
			{
				foreach (GameObject spotImage in m_BloodSpotImages)
	            {
	                if (!spotImage.animation.isPlaying)
	                {
	                    spotImage.renderer.enabled = false;
	                }
	            }
			}

            // расчёт процентов брони игрока
            int armor = player.armorPercent;
            // Armor comes as a whole percent. The bar stores a fraction, so the two are compared
            // on the 0 to 100 scale.
            if (!IsFloatEquals(armor, m_ctrlArmorBar.Value * 100))
            {
                m_ctrlArmorBar.Value = armor / 100f;
                m_ArmorText.Text = armor.ToString();
            }

            // Mirrors the player state on the toggle buttons: in cover shows UNCOVER, and scope
            // mode shows state 1.
            m_ctrlCoverButton.SetState(player.IsInCover() ? (int)CBState.UNCOVER : (int)CBState.COVER);
            m_ctrlScopeButton.SetState(weapon.IsScopeMode ? 1 : 0);

            // No crosshair is shown while the HUD is disabled, the player is in cover or
            // reloading. Otherwise the crosshair follows the weapon's current prefab.
            if (!m_enabled || player.IsInCover() || player.IsReloading())
            {
                if (m_currentCrosshair != null)
                {
                    SetCrosshair(null);
                }
            }
            else
            {
                if (m_currentCrosshairPrefab != weapon.CurrentCrosshairPrefab)
                {
                    SetCrosshair(weapon.CurrentCrosshairPrefab);
                }
            }

            // Sets the framerate to frames divided by reload time left, so the animation ends with
            // the reload. For example, 20 frames and 1.6 s give 12.5 fps. The speed is set only
            // when the animation starts.
            if (player.IsReloading())
            {
                if (!m_reloadSprite.IsAnimating())
                {
                    float tleft = player.getPlayerModelBehaviour().reloadTimeLeft;
                    m_reloadAnim.framerate = m_reloadAnim.GetFrameCount() / tleft;
                    m_reloadSprite.PlayAnim(m_reloadAnim);
                }
            }
            else
            {
                if (m_reloadSprite.IsAnimating())
                {
                    m_reloadSprite.StopAnim();
                }
            }
        }

        // Finishes a scope request made from cover once the player is out of cover.
        if (m_switchScopeAfterSwitchCover && !player.IsInCover())
        {
            m_switchScopeAfterSwitchCover = false;
            SwitchScope();
        }

        UpdateBackKey();

        SimulateEventsByKeyboard();

        // Stops shooting when the player is firing but the fire button is no longer held.
        if (player != null && player.IsShooting() && !m_FireButtonPressed)
        {
            StopShoot();
        }

        // Runs last, so the groups apply the visibility and marking set earlier in this frame.
        UpdateControlGroups();
    }

    private void UpdatePainIndicators()
    {
        foreach (GameObject painIndicator in m_painIndicators)
        {
            if (!painIndicator.animation.isPlaying)
            {
                painIndicator.renderer.enabled = false;
            }
        }
    }

    /// <summary>
    /// Uses the first hidden indicator in the pool. When all three are showing, the hit is dropped.
    /// </summary>
    public void AddPainIndicator( Vector3 position )
    {
		if( !m_hudBloodEnabled || !m_enabled ) return;
        foreach (GameObject painIndicator in m_painIndicators)
        {
            if (ShowPainIndicator(position, painIndicator))
            {
                return;
            }
        }

    }

    /// <summary>
    /// Rotates the indicator toward the hit: it takes the angle between the centre-to-hit screen
    /// vector and the left direction, and the cross product's z sign makes it negative. For
    /// example, a hit straight below gives 90 degrees and straight above gives -90.
    /// </summary>
    public bool ShowPainIndicator(Vector3 position, GameObject painIndicator)
    {
        if (!painIndicator.renderer.enabled)
        {
            painIndicator.renderer.enabled = true;
            Vector3 scr = Camera.main.WorldToScreenPoint(position);
            scr -= m_screenCenter;
            scr.z = 0;

            Vector3 perpZ = Vector3.Cross(scr, Vector3.left);
            float angle = Vector3.Angle(scr, Vector3.left);
			if (perpZ.z > 0.0) angle = -angle;
            Vector3 angles = Vector3.zero;
            angles.z = angle;
            painIndicator.animation.Play();
            painIndicator.transform.eulerAngles = angles;
            return true;
        }
        return false;
    }

    void SimulateEventsByKeyboard()
    {              
    }

    /// <summary>
    /// Escape opens the pause menu, but only while the HUD is enabled.
    /// </summary>
    void UpdateBackKey()
    {
        if (!m_enabled) return;
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            ShowPauseMenu();
        }
    }

    #region CROSSHAIRS
    /// <summary>
    /// Toggles every renderer of the current crosshair clone; it does nothing when none is set.
    /// </summary>
    void SetCurrentCrosshairVisibility(bool visibility)
    {
        if (m_currentCrosshair != null)
        {
            Renderer[] renderers = m_currentCrosshair.GetComponentsInChildren<Renderer>();
            foreach (Renderer rend in renderers)
            {
                rend.enabled = visibility;
            }
        }
    }

    /// <summary>
    /// A non-null prefab is used only if it is cached. The clone is swapped only when it differs:
    /// the old one is hidden and the new one's parts and sprites are found. Null hides the current
    /// clone and clears the crosshair fields.
    /// </summary>
    void SetCrosshair(HUD_Crosshair crosshair)
    {
        if (crosshair != null)
        {
            if (crosshair.name.Contains("scope"))
            {
                Debug.Log("scope");
            }
            if (!m_cachedCrosshairs.ContainsKey(crosshair)) return;
            m_currentCrosshairPrefab = crosshair;
            GameObject newCrosshair = m_cachedCrosshairs[crosshair];
            if (newCrosshair != m_currentCrosshair)
            {
                SetCurrentCrosshairVisibility(false);
                m_currentCrosshair = newCrosshair;
                m_collimatorPart = m_currentCrosshair.transform.FindChild("collimatorPart");
                m_scopePart = m_currentCrosshair.transform.FindChild("scopePart");
                m_currentCrosshairSprites = m_currentCrosshair.GetComponentsInChildren<PackedSprite>();
                SetCurrentCrosshairVisibility(true);
            }
        }
        else
        {
            SetCurrentCrosshairVisibility(false);
            m_currentCrosshair = null;
            m_collimatorPart = null;
            m_scopePart = null;
            m_currentCrosshairPrefab = null;
        }
    }
    #endregion

    #region BLOOD SPOTS
    /// <summary>
    /// Returns true with even odds, because Random.Range(0, 2) yields 0 or 1.
    /// </summary>
    bool ThrowCoin()
    {
        return Random.Range(0, 2) == 0;
    }

    /// <summary>
    /// Includes both bounds: RandomRange(0, 1) returns 0 or 1.
    /// </summary>
    int RandomRange( int min, int max )
    {
        return Random.Range(min, max+1);
    }

    /// <summary>
    /// If the requested spot is already showing, it tries the next lower index, and gives up below
    /// 0. For example, when 2 is busy and 1 is free, spot 1 shows.
    /// </summary>
    bool ShowBloodSpot(int spotId)
    {
        if (spotId < 0)
        {
            return false;
        }
        GameObject spotImage = m_BloodSpotImages[spotId];
        if (spotImage.renderer.enabled)
        {
            return ShowBloodSpot(spotId - 1);
        }
        int x = Random.Range(BLOOD_SPOT_POS_X_MIN, BLOOD_SPOT_POS_X_MAX);
        x = ThrowCoin() ? x : -x;
        int y = Random.Range(BLOOD_SPOT_POS_Y_MIN, BLOOD_SPOT_POS_Y_MAX);
        y = ThrowCoin() ? y : -y;
        
        spotImage.renderer.enabled = true;
        spotImage.animation.Play();
        spotImage.transform.position = new Vector3( x, y, 100.0f );
        return true;
    }

    /// <summary>
    /// Bigger damage picks higher spot indices or two spots. For example, 0.02 shows spot 1 or 2,
    /// and 0.06 shows spot 3, or spot 0 or 1 plus spot 2.
    /// </summary>
    void ShowBloodSpots(float damage)
    {
        if (damage < BLOOD_SPOT_LEVEL_1)
        {
            ShowBloodSpot( RandomRange( 0, 1 ));
        }
        else if (damage < BLOOD_SPOT_LEVEL_2)
        {
            ShowBloodSpot( RandomRange( 1, 2 ));
        }
        else if (damage < BLOOD_SPOT_LEVEL_3)
        {
            if (ThrowCoin())
            {
                ShowBloodSpot(RandomRange(2, 3));
            }
            else
            {
                ShowBloodSpot(RandomRange(0, 1));
                ShowBloodSpot(RandomRange(1, 2));
            }
        }
        else
        {
            if (ThrowCoin())
            {
                ShowBloodSpot(3);
            }
            else
            {
                ShowBloodSpot(RandomRange(0, 1));
                ShowBloodSpot(2);
            }
        }
    }
    #endregion // BLOOD SPOTS

    /// <summary>
    /// Screen centre in pixels with integer division, computed on each call.
    /// </summary>
    public Vector3 CrosshairScreenPos()
    {
        return new Vector3(Screen.width / 2, Screen.height / 2, 0);
    }

    #region ENEMY INFO
    /// <summary>
    /// Shows the enemy bar and distance text only when the player is out of cover and the current
    /// weapon is not a Launcher.
    /// </summary>
    public void ShowEnemyHealthBar()
    {
        if (!PlayerBehaviour.m_Instance.IsInCover() &&
            PlayerBehaviour.m_Instance.getCurrentWeapon().getCurrentParams.m_weaponType != WeaponParameters.WeaponType.Launcher)
        {
            if (m_enemyHealthBar)
            {
                m_enemyHealthBar.Hide(false);
            }
            if (m_enemyHealthBackBar)
            {
                m_enemyHealthBackBar.renderer.enabled = true;
            }

            m_enemyDistanceText.Hide(false);
        }
    }
    /// <summary>
    /// Hides the enemy info and returns the crosshair to its normal colour.
    /// </summary>
    public void HideEnemyHealthBar()
    {
        if (m_enemyHealthBar)
        {
            m_enemyHealthBar.Hide(true);
        }
        if (m_enemyHealthBackBar)
        {
            m_enemyHealthBackBar.renderer.enabled = false;
        }
        m_enemyDistanceText.Hide(true);

        SetCrosshairColor(COLOR_CROSSHAIR_NORMAL);
    }

    public void SetCrosshairColor(Color color)
    {
        if(m_currentCrosshairSprites != null)
        {
            foreach(PackedSprite sprite in m_currentCrosshairSprites)
            {
                sprite.SetColor(color);
            }
        }
    }

    /// <summary>
    /// At or beyond the weapon's m_effectiveRange2, shows the out-of-range text and a red
    /// crosshair. Closer than that, clears the text and restores the normal colour.
    /// </summary>
    public void SetEnemyDistance(float enemyDistance)
    {
        if (PlayerBehaviour.m_Instance.getCurrentWeapon().getCurrentParams.m_effectiveRange2 <= enemyDistance)
        {
            m_enemyDistanceText.SetColor(Color.red);
            m_enemyDistanceText.Text = TextManager.getString("gameplay_out_of_range");
            SetCrosshairColor(COLOR_CROSSHAIR_OUT_OF_RANGE);
        }
        else
        {
            m_enemyDistanceText.Text = string.Empty;
            SetCrosshairColor(COLOR_CROSSHAIR_NORMAL);
        }
    }

    public void SetEnemyHealthBarValue(float value)
    {
        if (m_enemyHealthBar)
        {
            m_enemyHealthBar.Value = value;
        }
    }
    #endregion // ENEMY INFO

    #region SHOOTING MARKERS
    /// <summary>
    /// Adds at most one marker per transform: a clone of the sample, parented under the HUD, that
    /// follows tr with the given world offset.
    /// </summary>
    public void AddMarkerForTransform(Transform tr, Vector3 world_offset)
    {
        if (FindMarkerForTransform(tr) != null) return;
        if (m_shootingMarkerSample)
        {
            GameObject newMarker = (GameObject)Object.Instantiate(m_shootingMarkerSample);
            HUD_PlacementByWorldTransform marker = newMarker.GetComponent<HUD_PlacementByWorldTransform>();
            if (marker)
            {
                marker.target_transform = tr;
                marker.renderer.enabled = true;
                marker.transform.parent = transform;
                marker.world_offset_vector = world_offset;
            }
        }
    }

    /// <summary>
    /// Scans every HUD_PlacementByWorldTransform under the HUD and returns the first whose target
    /// is tr, or null.
    /// </summary>
    GameObject FindMarkerForTransform(Transform tr)
    {
        HUD_PlacementByWorldTransform[] markers = GetComponentsInChildren<HUD_PlacementByWorldTransform>();
        foreach (HUD_PlacementByWorldTransform marker in markers)
        {
            if (marker.target_transform == tr)
            {
                return marker.gameObject;
            }
        }
        return null;
    }

    public void RemoveMarkerForTransform(Transform tr)
    {
        GameObject marker = FindMarkerForTransform(tr);
        if (marker)
        {
            GameObject.Destroy(marker);
        }
    }

    /// <summary>
    /// Destroys every marker except the sample.
    /// </summary>
    public void RemoveAllMarkers()
    {
        HUD_PlacementByWorldTransform[] markers = GetComponentsInChildren<HUD_PlacementByWorldTransform>();
        foreach (HUD_PlacementByWorldTransform marker in markers)
        {
            if (marker.gameObject != m_shootingMarkerSample)
            {
                GameObject.Destroy(marker.gameObject);
            }
        }
    }

    /// <summary>
    /// Returns the targets of pressed markers, leaving out the sample.
    /// </summary>
    public List<Transform> GetPressedMarkersTransforms()
    {
        List<Transform> transforms = new List<Transform>();

        HUD_PlacementByWorldTransform[] markers = GetComponentsInChildren<HUD_PlacementByWorldTransform>();
        foreach (HUD_PlacementByWorldTransform marker in markers)
        {
            if (marker.gameObject != m_shootingMarkerSample)
            {
                if (marker.pressed)
                    transforms.Add(marker.target_transform);
            }
        }
        return transforms;
    }

    /// <summary>
    /// Passes the state to the marker's SwitchMarker handler through Unity's SendMessage.
    /// </summary>
    public void SwitchMarkerForTransform(Transform tr, bool state)
    {
        GameObject marker = FindMarkerForTransform(tr);
        if (marker)
        {
            marker.SendMessage("SwitchMarker", state);
        }
    }
    #endregion // SHOOTING MARKERS

    #region TIMER

    /// <summary>
    /// The timer is visible only when the mission exists, uses a time limit and the HUD is enabled.
    /// </summary>
    void InitTimer()
    {
        bool usesTimeLimit = false;
        if (SessionData.instance.missionData != null)
        {
            usesTimeLimit = SessionData.instance.missionData.TimeLimitType != MissionData.TimeLimit.NotUsed;
        }
        m_TimerTextRenderer.enabled = usesTimeLimit && m_enabled;
    }

    /// <summary>
    /// Updates only when the whole-second value changes. For example, 75 seconds shows "01:15".
    /// </summary>
    void UpdateTimer()
    {
        if (SessionData.instance.missionData == null) return;

        if (m_TimerTextRenderer.enabled)
        {
            int secs = (int)GameplayManager.m_Instance.GameTimeLeft;
            if (prev_time_secs != secs)
            {
                prev_time_secs = secs;
                if (secs < WARN_TIME)
                {
                    m_TimerText.SetColor(COLOR_TIMER_WARNING);
                    if (m_enabled)
                        m_TimerText.animation.Play();
                }
                else
                {
                    m_TimerText.SetColor(COLOR_TIMER_NORMAL);
                }
                m_TimerText.Text = string.Format("{0:D2}:{1:D2}", secs / 60, secs % 60);
            }
        }
    }
    #endregion // TIMER

    #region INPUT DELEGATES

    /// <summary>
    /// Each button handler acts only on a PRESS while the HUD and the pressed control are enabled.
    /// </summary>
    public void ScopeButton_InputDelegate(ref POINTER_INFO ptr)
    {
        if (CheckControlPressed(ptr))
        {
            SwitchScope();
        }
    }

    public void CoverButton_InputDelegate(ref POINTER_INFO ptr)
    {
        if (CheckControlPressed(ptr))
        {

            SwitchCover();
        }
    }

    public void PauseButton_InputDelegate(ref POINTER_INFO ptr)
    {
        if (CheckControlPressed(ptr)) ShowPauseMenu();
    }

    /// <summary>
    /// Press starts shooting while the HUD is enabled. Any release, tap or drag off the button
    /// stops shooting, even while the HUD is disabled.
    /// </summary>
    public void FireButton_InputDelegate(ref POINTER_INFO ptr)
    {
        if (ptr.targetObj == null) return;
        AutoSpriteControlBase sprite = ptr.targetObj as AutoSpriteControlBase;

        if (sprite == null)
            return;

        if (sprite.enabled)
        {
            switch (ptr.evt)
            {
                case POINTER_INFO.INPUT_EVENT.PRESS:
                    if (m_enabled)
                        StartShoot();
                    break;
                case POINTER_INFO.INPUT_EVENT.RELEASE:
                case POINTER_INFO.INPUT_EVENT.TAP:
                case POINTER_INFO.INPUT_EVENT.MOVE_OFF:
                case POINTER_INFO.INPUT_EVENT.RELEASE_OFF:
                    StopShoot();
                    break;
            }
        }
    }

    /// <summary>
    /// Casts targetObj to AutoSpriteControlBase, so these delegates expect to be attached to such
    /// controls.
    /// </summary>
    private bool CheckControlPressed(POINTER_INFO ptr)
    {
        return m_enabled && ptr.evt == POINTER_INFO.INPUT_EVENT.PRESS
            && ((AutoSpriteControlBase)ptr.targetObj).enabled == true;
    }

    public void WeaponSwitch_InputDelegate(ref POINTER_INFO ptr)
    {
        if (CheckControlPressed(ptr))
        {
            NextWeapon();
        }
    }

    public void AmmoReload_InputDelegate(ref POINTER_INFO ptr)
    {
        if (CheckControlPressed(ptr))
        {
            AmmoReload();
        }
    }

    public void MoveLeftButton_InputDelegate(ref POINTER_INFO ptr)
    {
        if (CheckControlPressed(ptr))
        {
            MovePlayerLeft();
        }
    }

    public void MoveRightButton_InputDelegate(ref POINTER_INFO ptr)
    {
        if (CheckControlPressed(ptr))
        {
            MovePlayerRight();
        }
    }

    void Debug_InputDelegate(ref POINTER_INFO ptr)
    {
        if (!m_enabled) return;
        if (ptr.evt == POINTER_INFO.INPUT_EVENT.PRESS)
        {
            print("[HUD] pressed " + ptr.targetObj);
            HUD_MessageManager.Instance.AddMessage("adfasf", 0);
        }
    }
    #endregion // INPUT DELEGATES

    /// <summary>
    /// A pinch in (negative delta) leaves scope, or takes cover when standing. A pinch out leaves
    /// cover, or enters scope. Both directions respect the enabled state of the cover and scope
    /// buttons and ignore the gesture while the player runs.
    /// </summary>
    void OnZoomJesture(float delta)
    {
        if (!m_enabled) return;
        if (PlayerBehaviour.m_Instance)
        {
            if (PlayerBehaviour.m_Instance.IsRunning()) return;

            // zoom in
            if (delta < 0)
            {
                if (PlayerBehaviour.m_Instance.getCurrentWeapon().IsScopeMode)
                {
                    if (m_ctrlScopeButton.enabled)
                    {
                        SwitchScope();
                    }
                }
                else if (PlayerBehaviour.m_Instance.IsStanding())
                {
                    if (m_ctrlCoverButton.enabled)
                        PlayerBehaviour.m_Instance.SwitchCover();
                }
            }
            // zoom out
            else if (delta > 0)
            {
                if (PlayerBehaviour.m_Instance.IsInCover())
                {
                    if (m_ctrlCoverButton.enabled)
                        PlayerBehaviour.m_Instance.SwitchCover();
                }
                else if (!PlayerBehaviour.m_Instance.getCurrentWeapon().IsScopeMode && m_ctrlScopeButton.enabled)
                {
                    SwitchScope();
                }
            }
        }
    }

    /// <summary>
    /// Vertical motion beyond 30 acts like the zoom gesture and is checked first. Horizontal motion
    /// beyond 30 moves one point left or right within the point range, leaving scope first.
    /// </summary>
    void OnTwoFingerSlideJesture(Vector3 delta_v)
    {
        if (!m_enabled) return;
        float zoom_thrld = 30f;
        float slide_thrld = 30f;
        if (PlayerBehaviour.m_Instance)
        {
            if (PlayerBehaviour.m_Instance.IsRunning()) return;
            if (delta_v.y < (-zoom_thrld))
            {
                if (PlayerBehaviour.m_Instance.getCurrentWeapon().IsScopeMode)
                {
                    if (m_ctrlScopeButton.enabled)
                    {
                        SwitchScope();
                    }
                }
                else if (PlayerBehaviour.m_Instance.IsStanding())
                {
                    if (m_ctrlCoverButton.enabled)
                        PlayerBehaviour.m_Instance.SwitchCover();
                }
            }
            // zoom out
            else if (delta_v.y > zoom_thrld)
            {
                if (PlayerBehaviour.m_Instance.IsInCover())
                {
                    if (m_ctrlCoverButton.enabled)
                        PlayerBehaviour.m_Instance.SwitchCover();
                }
                else if (!PlayerBehaviour.m_Instance.getCurrentWeapon().IsScopeMode && m_ctrlScopeButton.enabled)
                {
                    SwitchScope();
                }
            }
            else if (m_canMove && delta_v.x < (-slide_thrld))
            {
                if (m_ctrlMoveLeftButton.enabled)
                {
                    int toMove = PlayerEngineBehaviour.Instance.CurrentPositionID - 1;
                    if (toMove >= 0)
                    {
                        if (PlayerBehaviour.m_Instance.getCurrentWeapon().IsScopeMode)
                        {
                            SwitchScope();
                        }
                        PlayerEngineBehaviour.Instance.MoveToPositionID(toMove, false);
                    }
                }
            }
            else if (m_canMove && delta_v.x > slide_thrld)
            {
                if (m_ctrlMoveRightButton.enabled)
                {
                    int toMove = PlayerEngineBehaviour.Instance.CurrentPositionID + 1;
                    if (toMove < PlayerEngineBehaviour.Instance.Points.Count)
                    {
                        if (PlayerBehaviour.m_Instance.getCurrentWeapon().IsScopeMode)
                        {
                            SwitchScope();
                        }
                        PlayerEngineBehaviour.Instance.MoveToPositionID(toMove, false);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Has no bounds check. The button's group is visible only when posId is above 0, and scope
    /// mode is left before moving.
    /// </summary>
    void MovePlayerLeft()
    {
        if (PlayerBehaviour.m_Instance.getCurrentWeapon().IsScopeMode)
            SwitchScope();
        int toMove = PlayerEngineBehaviour.Instance.CurrentPositionID - 1;
        PlayerEngineBehaviour.Instance.MoveToPositionID(toMove, false);
    }

    /// <summary>
    /// The button's group is visible only when a point exists to the right.
    /// </summary>
    void MovePlayerRight()
    {
        if (PlayerBehaviour.m_Instance.getCurrentWeapon().IsScopeMode)
            SwitchScope();
        int toMove = PlayerEngineBehaviour.Instance.CurrentPositionID + 1;
        PlayerEngineBehaviour.Instance.MoveToPositionID(toMove, false);
    }

    /// <summary>
    /// Ignored while reloading. If the player is not standing, it switches cover first and queues
    /// the scope switch for Update.
    /// </summary>
    void SwitchScope()
    {
        if (PlayerBehaviour.m_Instance.IsReloading()) return;

        if (!PlayerBehaviour.m_Instance.IsStanding())
        {
            SwitchCover();
            m_switchScopeAfterSwitchCover = true;
        }
        else
        {
            PlayerBehaviour.m_Instance.switchScope();
        }
    }

    /// <summary>
    /// Drops scope before changing cover, and hides the enemy info if the player ends up in cover.
    /// </summary>
    void SwitchCover()
    {
        if (PlayerBehaviour.m_Instance.getCurrentWeapon().IsScopeMode)
            PlayerBehaviour.m_Instance.switchScope();
        PlayerBehaviour.m_Instance.SwitchCover();

        if (PlayerBehaviour.m_Instance.IsInCover())
            HideEnemyHealthBar();
    }

    /// <summary>
    /// Reloads only when the clip is not full and reserve ammo remains. For example, clip size 30
    /// with 12 loaded and a total of 50 leaves a reserve of 38, so it reloads, using the cover
    /// variant when in cover.
    /// </summary>
    void AmmoReload()
    {
        PlayerBehaviour player = PlayerBehaviour.m_Instance;
        WeaponBehaviour currentWeapon = player.getCurrentWeapon();
        if (player.IsReloading()
            || player.IsRunning()
            || player.IsCoverTransition()
            || currentWeapon.getCurrentParams.m_hasInfiniteAmmo)
        {
            return;
        }

        int bulletsInClip = currentWeapon.GetBullets();
        int bulletsInReserve = currentWeapon.getCurrentParams.m_bulletsCount - bulletsInClip;
        int clipSize = currentWeapon.getCurrentParams.m_clipSize;

        if (bulletsInClip < clipSize && bulletsInReserve > 0)
        {
            if (player.IsInCover()) player.DoReloadCover();
            else player.DoReload();
        }
    }

    private void ShowPauseMenu()
    {
        if (m_pauseMenu)
        {
            PopupsManager.instance.RunModalPopup(m_pauseMenu);
        }
    }

    /// <summary>
    /// Logs the click, then opens the item purchase popup when money is enough, or the in-app
    /// purchase popup otherwise.
    /// </summary>
    public void ShowBuyItemPopup(UseableButton button)
    {
        GlobalManager.LogEvent("FC_GAMEPLAY_ITEM_CLICKED", button.item.ID, SaveManager.instance.currentChapter.number);
        if (button.GetStoreItem().EnoughMoneyForBuy())
        {
            if (m_popupBuyItem)
            {
                PopupsManager.instance.RunModalPopup(m_popupBuyItem, button);
            }
        }
        else
        {
            if (m_popupBuyIAP)
            {
                PopupsManager.instance.RunModalPopup(m_popupBuyIAP, button);
            }
        }
    }

    /// <summary>
    /// The flag is set even if shooting cannot start now, so Update will not stop a shot started
    /// later.
    /// </summary>
    void StartShoot()
    {
        m_FireButtonPressed = true;
        if (!PlayerBehaviour.m_Instance.IsReloading() && !PlayerEngineBehaviour.Instance.isMoving )
            PlayerBehaviour.m_Instance.StartShoot();
    }

    void StopShoot()
    {
        m_FireButtonPressed = false;
        PlayerBehaviour.m_Instance.StopShoot();
    }

    /// <summary>
    /// Leaves scope before asking the player to switch to the next weapon.
    /// </summary>
    void NextWeapon()
    {
        if (PlayerBehaviour.m_Instance.getCurrentWeapon().IsScopeMode)
            SwitchScope();
        PlayerBehaviour.m_Instance.nextWeapon();
    }
}
