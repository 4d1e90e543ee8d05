/*
 * Asks whether to enable gesture controls. Action turns them on and saves the choice, while a
 * close through the override turns them off and saves that.
 */
using System;
using UnityEngine;

public class PopupGestures : PopupBase 
{
	public GameObject m_pauseMenu;
	
	private static PopupGestures m_instance;
	
	public static PopupGestures Instance { get { return m_instance; } }
	
	
	protected override void Start()
	{
		base.Start();
		Build();
	}
	
	private void Build()
	{
		Utils.InitSpriteText(transform, "base/title", "tutorial_gestures_title", true);
		Utils.InitSpriteText(transform, "buttonYes/text", "btn_yes");
		Utils.InitSpriteText(transform, "buttonNo/text", "btn_no");
		Utils.InitSpriteText(transform, "message", "tutorial_gestures_message");
		
		m_instance = this;
	}
	
	private void Action()
	{
		HUD_ControlsEventsHandling.m_gesturesEnabled = true;
		SaveManager.instance.settingsGesturesEnabled = HUD_ControlsEventsHandling.m_gesturesEnabled;

		// base.Close is called directly so the overridden Close does not reset the flag to false.
		base.Close();
	}


	/// <summary>
	/// Any close routed through this override saves gestures as disabled.
	/// </summary>
	protected override void Close ()
	{
		HUD_ControlsEventsHandling.m_gesturesEnabled = false;
		SaveManager.instance.settingsGesturesEnabled = HUD_ControlsEventsHandling.m_gesturesEnabled;
		
		base.Close();
	}
}
