/*
 * Settings popup with three on/off toggle buttons for sound, music and gestures. Start localizes
 * the labels, caches the buttons and sets each button's state from AudioManager and the gestures
 * flag. Each Switch method flips one setting and then redraws all three states through
 * InitControls. Closing points the next menu at the pause menu object.
 */
using UnityEngine;

public class PopupSettingsMenu : PopupBase
{
    /// <summary>
    /// State indices passed to UIStateToggleBtn.SetState: 0 shows a setting as on, 1 shows it as
    /// off.
    /// </summary>
    private const int BTN_STATE_ON      = 0;
    private const int BTN_STATE_OFF     = 1;

    public GameObject m_pauseMenu;

    // controls
    private UIStateToggleBtn     m_soundButton;
    private UIStateToggleBtn     m_musicButton;
    private UIStateToggleBtn     m_gesturesButton;

    private Color COLOR_ON              = Color.black;
    private Color COLOR_OFF             = Color.white;

    private bool m_firstUpdate = false;

    protected override void Start()
    {
        base.Start();
        // Set before Build so the first Update runs InitControls once more, applying the button
        // states again one frame after Start.
        m_firstUpdate = true;
        Build();
    }

    void Build()
    {
        Utils.InitSpriteText(transform, "base/title", "settings_title", true);
        Utils.InitSpriteText(transform, "buttonSound/label", "settings_item_sound");
        Utils.InitSpriteText(transform, "buttonMusic/label", "settings_item_music");
        Utils.InitSpriteText(transform, "buttonGestures/label", "settings_item_gestures");

        Utils.InitSpriteText(transform, "buttonSound/on", "settings_value_on");
        Utils.InitSpriteText(transform, "buttonSound/off", "settings_value_off");
        Utils.InitSpriteText(transform, "buttonMusic/on", "settings_value_on");
        Utils.InitSpriteText(transform, "buttonMusic/off", "settings_value_off");
        Utils.InitSpriteText(transform, "buttonGestures/on", "settings_value_on");
        Utils.InitSpriteText(transform, "buttonGestures/off", "settings_value_off");

        // The buttons are found by child name, so InitControls needs Build to have run first.
        m_soundButton = transform.FindChild("buttonSound").GetComponent<UIStateToggleBtn>();
        m_musicButton = transform.FindChild("buttonMusic").GetComponent<UIStateToggleBtn>();
        m_gesturesButton = transform.FindChild("buttonGestures").GetComponent<UIStateToggleBtn>();

        InitControls();
    }

    protected override void Update()
    {
        base.Update();
        if(m_firstUpdate) {
            InitControls();
            m_firstUpdate = false;
        }
    }

    /// <summary>
    /// Reads the live values instead of tracking them, so every caller gets states that match the
    /// current settings.
    /// </summary>
    void InitControls()
    {
        bool isSound = AudioManager.Instance.sound;
        bool isMusic = AudioManager.Instance.music;
        bool isGesturesEnabled = HUD_ControlsEventsHandling.m_gesturesEnabled;

        m_soundButton.SetState(isSound ? BTN_STATE_ON : BTN_STATE_OFF);
        m_musicButton.SetState(isMusic ? BTN_STATE_ON : BTN_STATE_OFF);
        m_gesturesButton.SetState(isGesturesEnabled ? BTN_STATE_ON : BTN_STATE_OFF);
    }

    protected override void Close()
    {
        base.Close();
        // Assigned after base.Close returns, pointing the inherited next-menu field at the pause
        // menu.
        m_nextMenu = m_pauseMenu;
    }

    private void SwitchSound()
    {
        AudioManager.Instance.sound = !AudioManager.Instance.sound;
        InitControls();
    }

    private void SwitchMusic()
    {
        AudioManager.Instance.music = !AudioManager.Instance.music;
        InitControls();
    }

    private void SwitchGestures()
    {
        HUD_ControlsEventsHandling.m_gesturesEnabled = !HUD_ControlsEventsHandling.m_gesturesEnabled;
        // The new gestures value is copied into SaveManager's setting, while InitControls reads
        // the static field.
        SaveManager.instance.settingsGesturesEnabled = HUD_ControlsEventsHandling.m_gesturesEnabled;
        
        InitControls();
    }

}
