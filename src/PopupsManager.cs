using UnityEngine;
using System.Collections;

/// <summary>
/// Launcher and manager for the popup objects (menus with buttons, fields and links)
/// </summary>
public class PopupsManager : MonoBehaviour
{
    /// <summary>
    /// Opens and closes popups; while any is open the game is paused and the HUD is disabled.
    /// </summary>
    static PopupsManager m_Instance;
    ArrayList popups;
    protected float m_savedTimeScale;

    #region Singleton methods
    public static PopupsManager instance
    {
        get
        {
            // Lazily finds a manager in the scene, or creates one on a new GameObject if none
            // exists.
            if (m_Instance == null)
            {
                //  FindObjectOfType(...) returns the first PopupsManager object in the scene.
                m_Instance = FindObjectOfType(typeof(PopupsManager)) as PopupsManager;

                // none found so we will create then
                if (m_Instance == null)
                {
                    GameObject go = new GameObject("PopupsManager");
                    m_Instance = go.AddComponent<PopupsManager>();
                }
            }

            return m_Instance;
        }
    }
    #endregion

    void Awake()
    {
        popups = new ArrayList();
    }

    /// <summary>
    /// Instantiates an object, activates its actions and activates modality (freezes the program until the user interacts with popup)
    /// </summary>
    public GameObject RunModalPopup(GameObject sample)
    {
        return RunModalPopup(sample, null);
    }
    /// <summary>
    /// Variation of previous method with parameters, that reinitialize the popup
    /// </summary>
    public GameObject RunModalPopup(GameObject sample, object param)
    {
        if(sample == null)
            return null;

        // Disable HUD
        if (HUD_ControlsEventsHandling.Instance)
            HUD_ControlsEventsHandling.Instance.SetEnabled( false );

        // Only the first popup saves the time scale and mutes audio, so nested popups do not save
        // the 0 that an earlier modal popup set.
        if(popups.Count <= 0)
        {
            AudioManager.Instance.SetVolumeAllSound(0f);
            m_savedTimeScale = Time.timeScale;
        }

        // Freeze game
        Time.timeScale = 0f;
        
        // Create popup
        GameObject popup = (GameObject)Instantiate(sample);
        // Every popup is tracked so ClosePopup can restore time and sound once the list becomes
        // empty.
        popups.Add(popup);

        PopupBase popupBase = popup.GetComponent<PopupBase>();

        // param is assigned after Instantiate, so the popup's Awake runs before param is set; only
        // Start and later see it.
        if (popupBase)
            popupBase.param = param;

        return popup;
    }
    /// <summary>
    /// Run non-modal popup
    /// </summary>
    public GameObject RunPopup(GameObject sample, object param)
    {
        if(sample == null)
            return null;

        // Non-modal popups do not freeze time or mute sound, yet they still count toward the open
        // popup total.
        if(popups.Count <= 0)
        {
            m_savedTimeScale = Time.timeScale;
        }

        GameObject popup = (GameObject)Instantiate(sample);
        popups.Add(popup);

        PopupBase popupBase = popup.GetComponent<PopupBase>();

        if (popupBase)
            popupBase.param = param;

        return popup;
    }


    /// <summary>
    /// Close all popup objects
    /// </summary>
    public void CloseAllPopups()
    {
        foreach(GameObject popup in popups)
        {
            // Destroys the root of each popup's hierarchy, not just the popup object itself.
            Destroy(popup.transform.root.gameObject);
        }

        // Closing them all unfreezes the game and restores the volume, as closing the last one in
        // ClosePopup does.
        if(popups.Count > 0)
        {
            Time.timeScale = m_savedTimeScale;
            AudioManager.Instance.SetVolumeAllSound(1f);
        }
        popups.Clear();

        // The HUD comes back only while the match status is Playing.
        if (HUD_ControlsEventsHandling.Instance && GameplayManager.m_Instance && 
            GameplayManager.m_Instance.status == GameplayManager.Status.Playing)
            HUD_ControlsEventsHandling.Instance.SetEnabled( true );
    }


    /// <summary>
    /// Destroy popup object
    /// </summary>
    public void ClosePopup(GameObject popup)
    {
        Transform root = popup.transform.root;
        
        // Removed from the list before the count check below, so closing the last popup unpauses
        // the game.
        popups.Remove(popup);

        Destroy(root.gameObject);

        if (HUD_ControlsEventsHandling.Instance && GameplayManager.m_Instance && 
            GameplayManager.m_Instance.status == GameplayManager.Status.Playing)
            HUD_ControlsEventsHandling.Instance.SetEnabled( true );

        if(popups.Count <= 0)
        {
            // Unfreeze game
            Time.timeScale = m_savedTimeScale;
            AudioManager.Instance.SetVolumeAllSound(1f);
        }
    }


    /// <summary>
    /// Property is true if there are some popup objects opened
    /// </summary>
    public bool isPopupActive
    {
        get
        {
            return popups.Count > 0;
        }
    }
}
