using System;

/// <summary>
/// The tutorial of the first three missions: which step runs, and whether the tutorial (and the
/// gestures during it) are on. Not a component, so "enabled" can be the static switch the scripts
/// read. The steps themselves belong to the [end] issue.
/// </summary>
public class TutorialManager
{
	public enum StateId
	{
		START_FIRST_MISSION,
		FIRST_SHOOT,
		FIRST_KILLS,
		FIND_REFILLER,
		REFILL_AMMO,
		FIRST_KILLS_FINISH_OFF,
		HELICOPTER_INCOMING,
		BOOM,
		COME_TO_ONESELF,
		LOW_HEALTH,
		SWITCH_WEAPON,
		SECOND_KILLS,
		START_SECOND_MISSION,
		CHECK_CUR_WEAPON,
		SWITCH_SCOPE,
		ZOOM,
		SNIPERS_KILLS,
		AIRSTRIKE_PRESS,
		START_THIRD_MISSION,
		GRENADE_LAUNCHED
	}

	public static bool enabled;
	public static bool blasted;
	public static bool gesturesEnabled = true;

	static TutorialManager m_instance;

	public static TutorialManager Instance
	{
		get
		{
			if (m_instance == null)
				m_instance = new TutorialManager();
			return m_instance;
		}
	}

	public void StartFirstPart()
	{
		throw new NotImplementedException("[end]");
	}

	public void StartSecondPart()
	{
		throw new NotImplementedException("[end]");
	}

	public void StartThirdPart()
	{
		throw new NotImplementedException("[end]");
	}

	public void CheckEvents()
	{
		throw new NotImplementedException("[end]");
	}

	/// <summary>
	/// Ends the tutorial (or confirms there is none): every HUD control is unlocked and gestures are
	/// allowed again.
	/// </summary>
	public void Finish()
	{
		enabled = false;
		gesturesEnabled = true;
		if (HUD_TutorialHandler.Instance != null)
			HUD_TutorialHandler.Instance.UnlockControls();
	}
}
