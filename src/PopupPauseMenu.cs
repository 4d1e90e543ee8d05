/*
 * Pause menu with resume, forfeit, settings and, in development builds only, a debug button.
 * ExitToMap, Settings and DebugMenu each close the popup and name the next popup to show.
 */
using UnityEngine;

public class PopupPauseMenu : PopupBase 
{
	public GameObject m_settingsMenu;
	public GameObject m_yesNoMenu;
    public GameObject m_debugMenu;

	protected override void Start()
	{
		base.Start();
		
		Utils.InitSpriteText(transform, "base/title", "pause_menu_title", true);
		Utils.InitSpriteText(transform, "buttonResume/text", "pause_menu_item_resume");
		Utils.InitSpriteText(transform, "buttonForfeit/text", "pause_menu_item_forfeit");
		Utils.InitSpriteText(transform, "buttonSettings/text", "pause_menu_item_settings");

        if (!Configuration.Instance.IS_DEVELOPMENT_BUILD)
        {
            transform.FindChild("buttonDebug").GetComponent<UIButton>().Hide(true);
            transform.FindChild("buttonDebug/text").GetComponent<SpriteText>().Hide(true);
        }
		
		// In the tutorial the forfeit button is hidden, and resume and settings shift by half a
		// button height in opposite directions.
		if(TutorialManager.enabled)
		{
			transform.FindChild("buttonForfeit").GetComponent<UIButton>().Hide(true);
			transform.FindChild("buttonForfeit/text").GetComponent<SpriteText>().Hide(true);
			
			UIButton button = transform.FindChild("buttonResume").GetComponent<UIButton>();
			button.transform.Translate(0f, -button.height/2f, 0f);
			
			button = transform.FindChild("buttonSettings").GetComponent<UIButton>();
			button.transform.Translate(0f, button.height/2f, 0f);
		}
	}
	
	private void ExitToMap()
	{
        Close();
        m_nextMenu = m_yesNoMenu;
        // The yes/no menu gets its title, message and caption keys for forfeiting.
        m_nextParam = PushParamsToList("forfeit_title", "forfeit_message", "btn_yes", "btn_no");
	}
	
	private void Settings()
	{
		Close();
		m_nextMenu = m_settingsMenu;
	}

    private void DebugMenu()
    {
        Close();
        m_nextMenu = m_debugMenu;
    }
}
