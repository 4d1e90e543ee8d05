/*
 * Development menu handlers that change live game state: low health, blur, muzzle flash, a huge
 * health and ammo mode, skipping early base missions and the tutorial, toggling the HUD camera and
 * FPS counters, instant win and mission restart.
 */
using System;
using UnityEngine;


public class PopupDebugMenu : PopupBase 
{
	
	protected void Button1()
	{
		// Sets health to 1% of the configured maximum.
		PlayerBehaviour.m_Instance.currentHealth = Config.commonSettings.PlayerHealth * 0.01f;
		Close();
	}
	
	protected void Button2()
	{
		MonoBehaviour blurEffect = Camera.main.transform.GetComponent<BlurEffect>();

        blurEffect.enabled = !blurEffect.enabled;
	}

	protected void Button_MF()
	{
		GameplayManager.m_Instance.m_showMuzzleFlashForPlayer = !GameplayManager.m_Instance.m_showMuzzleFlashForPlayer;
	}
	
	protected void Button3()
	{
		Close();
		// Raises the configured maximum too, so current health and total bullets are both set to
		// the same large value.
		Config.commonSettings.PlayerHealth = 100500;
		PlayerBehaviour.m_Instance.getCurrentWeapon().SetBulletsTotal(100500);
		PlayerBehaviour.m_Instance.currentHealth = Config.commonSettings.PlayerHealth;
	}
	
	protected void Button4()
	{
		Close();
		// Advances location_0's base mission index until it is past 2, then ends the tutorial.
		while (SaveManager.instance.GetLocationCurrentMissionIndex("location_0", MissionData.Type.Base) <= 2)
		{
			SaveManager.instance.IncreaseLocationCurrentMissionIndex("location_0", MissionData.Type.Base);
		}
		TutorialManager.Instance.Finish();
	}

    protected void Button5()
	{
		Close();
		if(HUD_ControlsEventsHandling.Instance.camera.enabled)
		{
			HUD_ControlsEventsHandling.Instance.camera.enabled = false;
		}
		else
		{
			HUD_ControlsEventsHandling.Instance.camera.enabled = true;
		}
		
		// Each FPS counter is flipped on its own, regardless of the camera state.
		FPSCounterBehaviour[] fpsCounters = (FPSCounterBehaviour[])GameObject.FindSceneObjectsOfType(typeof(FPSCounterBehaviour));
		foreach(FPSCounterBehaviour fpsCounter in fpsCounters )
		{
			fpsCounter.enabled = !fpsCounter.enabled;
		}
	}

    private void Debug_InstantWin()
    {
        Close();
        // DoInstantWin is invoked by name after 0.1 seconds instead of being called now.
        GameplayManager.m_Instance.Invoke("DoInstantWin", 0.1f);
    }
	
	void RestartMission()
	{
		Close();
		SessionData.instance.RestartLevel();
	}
}
