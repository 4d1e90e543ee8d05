/*
 * Drives the tutorial's control locking on the HUD by switching individual HUD buttons on and off
 * and pointing a blinking arrow at one of them. Awake registers each button under a sequential id
 * and ORs that id's bit into MASK_ALL. Start picks the tutorial part from the save flags.
 * TutorialManager then calls LockControls with a state id, and that state decides which bits are
 * enabled and which control the arrow points at. UnlockControls restores every control and hides
 * the arrow. Update blinks the arrow and polls TutorialManager.CheckEvents each frame.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class HUD_TutorialHandler : MonoBehaviour
{
	#region private_members

	private const int FIRE_OFFSET = 28;

	private AutoSpriteControlBase m_flashingItem;
	private float m_flashTime;
	
	/// <summary>
	/// Wraps one registered HUD child object together with a type tag, BUTTON or USEABLE_BUTTON,
	/// which decides which component the enabled property reads.
	/// </summary>
	private class HUDControl
	{
		public const int BUTTON = 0;
		public const int USEABLE_BUTTON = 1;
		public GameObject control;
		public int type;
		public HUDControl( GameObject control, int type)
		{
			this.control = control;
			this.type = type;
		}

		public bool enabled
		{
			// USEABLE_BUTTON controls report UseableButton.enabled, and every other type reports
			// AutoSpriteControlBase.enabled.
			get
			{
				switch( type)
				{
					case USEABLE_BUTTON: return control.GetComponent<UseableButton>().enabled;
				}
				return control.GetComponent<AutoSpriteControlBase>().enabled;
			}
			set
			{
				switch( type)
				{
					case USEABLE_BUTTON:
						control.GetComponent<AutoSpriteControlBase>().enabled = value;
					break;
					default:
						control.GetComponent<AutoSpriteControlBase>().enabled = value;
					break;
				}
			}
		}
	}
	
	#endregion // private_members

	#region public members
	public static HUD_TutorialHandler Instance { get { return m_Instance; } }
	public AutoSpriteControlBase activeControl { get { return m_flashingItem; } }
	public GameObject m_gesturesMenu;

	#endregion // public members

	#region private_members
	private static HUD_TutorialHandler m_Instance;

	private PopupSubtleHint m_hintPopup;

	private List<HUDControl> controls = new List<HUDControl>();

	/// <summary>
	/// Bitmask of every registered control id, built up in AddControlToList. With the ten controls
	/// added in Awake it ends as 0x3FF.
	/// </summary>
	private int MASK_ALL = 0;

	/// <summary>
	/// Each of these ids is filled by reference in Awake, in call order: MEDKIT 0, AIRSRIKE_02 1,
	/// MOVE_LEFT 2, MOVE_RIGHT 3, MOVE_AMMO_RIGHT 4, MOVE_AMMO_LEFT 5, COVER 6, WEAPON_CHANGE 7,
	/// SCOPE 8, FIRE 9.
	/// </summary>
	private int MEDKIT			= 0;
	private int AIRSRIKE_02		= 0;
	private int MOVE_LEFT		= 0;
	private int MOVE_RIGHT		= 0;
	private int MOVE_AMMO_LEFT	= 0;
	private int MOVE_AMMO_RIGHT	= 0;
	private int COVER			= 0;
	private int WEAPON_CHANGE	= 0;
	private int RELOAD			= 0;
	private int SCOPE			= 0;
	private int FIRE			= 0;

	private PackedSprite arrow;

	private void AddControlToList( String controlName, ref int id)
	{
		AddControlToList( controlName, ref id, HUDControl.BUTTON);
	}
	
	/// <summary>
	/// The id is the control's index in the list, so bit n of any mask refers to controls[n]. The
	/// id &amp; 0x1F keeps the shift inside an int's 32 bits. The child must exist, or the
	/// .gameObject access throws.
	/// </summary>
	private void AddControlToList( String controlName, ref int id, int type)
	{
		id = controls.Count;

		MASK_ALL |= 1 << (id & 0x1F);

		controls.Add( new HUDControl( transform.FindChild(controlName).gameObject, type));
	}
	#endregion // private members

	#region unity messages
	/// <summary>
	/// The arrow starts hidden and only appears once LockControls chooses a control to flash. The
	/// singleton is published last, after every child lookup has succeeded.
	/// </summary>
	void Awake()
	{
		m_flashingItem = null;

		arrow = transform.Find( "tutorialArrow").GetComponent<PackedSprite>();
		arrow.renderer.enabled = false;

		AddControlToList( "medikit_01", ref MEDKIT, HUDControl.USEABLE_BUTTON);
		AddControlToList( "airstrike_02", ref AIRSRIKE_02, HUDControl.USEABLE_BUTTON);
		AddControlToList( "moveLeftButton", ref MOVE_LEFT);
		AddControlToList( "moveRightButton", ref MOVE_RIGHT);
		AddControlToList( "moveRightButton/rightAmmoIcon", ref MOVE_AMMO_RIGHT);
		AddControlToList( "moveLeftButton/leftAmmoIcon", ref MOVE_AMMO_LEFT);
		AddControlToList( "coverButton", ref COVER);
		AddControlToList( "weaponChangeButton", ref WEAPON_CHANGE);
		AddControlToList( "scopeButton", ref SCOPE);
		AddControlToList( "fireButton", ref FIRE);


		m_hintPopup = transform.FindChild("popupSubtleHint").GetComponent<PopupSubtleHint>();
		m_Instance = this;
	}

	/// <summary>
	/// The save flags are checked in priority order, first, second, then boss tutorial. When none
	/// of them is set, the tutorial is finished immediately.
	/// </summary>
	void Start()
	{
		if ( SaveManager.instance.needToLoadFirstTutorialMission)
		{
			TutorialManager.Instance.StartFirstPart();
		}
		else if ( SaveManager.instance.needToLoadSecondTutorialMission)
		{
			TutorialManager.Instance.StartSecondPart();
		}
		else if ( SaveManager.instance.needToLoadBossTutorialMission)
		{
			TutorialManager.Instance.StartThirdPart();
		}
		else
		{
			TutorialManager.Instance.Finish();
		}
	}
	#endregion // unity messages

	#region private functions

	/// <summary>
	/// Converts a control id into its single bit, so Mask(COVER) | Mask(FIRE) gives 64 | 512 = 576.
	/// </summary>
	private int Mask( int id)
	{
		return 1 << id;
	}

	#endregion // private

	#region public functions
	public void SetAllControlsEnabled( bool enabled)
	{
		SetControlsEnabledByMask( enabled, MASK_ALL);
	}

	/// <summary>
	/// Walks the list with a running index and changes only the controls whose bit is set in the
	/// mask. For example, mask 576 touches indices 6 and 9 and leaves the others as they are.
	/// </summary>
	public void SetControlsEnabledByMask( bool enabled, int mask)
	{
		int i = 0;

		foreach( HUDControl control in controls)
		{
			if ( (1 << i & mask) != 0)
			{
				control.enabled = enabled;
			}
			i++;
		}
	}

	public void SetControlEnabled( bool enabled, int id)
	{
		controls[ id].enabled = enabled;
	}

	/// <summary>
	/// Places the arrow relative to the flashing control's position, with z fixed at 90, and
	/// rotates it around z by arrowAngle degrees. It reads m_flashingItem, so ChooseFlashControl
	/// must run first.
	/// </summary>
	private void SetArrowTranform( float xOffset, float yOffset, float arrowAngle)
	{
		Vector3 trans = m_flashingItem.transform.position;
		trans.x += xOffset;
		trans.y += yOffset;
		trans.z = 90;
		arrow.transform.position = trans;
		arrow.transform.localEulerAngles = new Vector3(0, 0, arrowAngle);
	}

	/// <summary>
	/// Records the control the arrow targets and re-enables just that control, after the caller has
	/// disabled everything.
	/// </summary>
	private void ChooseFlashControl( int controlId)
	{
		m_flashingItem = controls[ controlId].control.GetComponent<AutoSpriteControlBase>();
		controls[ controlId].enabled = true;
	}

	/// <summary>
	/// Most states disable all controls first and then re-enable a subset or flash a single
	/// control. The HELICOPTER_INCOMING, SECOND_KILLS and SNIPERS_KILLS states only disable the
	/// masked controls and leave the rest unchanged. pars is read only by FIND_REFILLER.
	/// </summary>
	public void LockControls( TutorialManager.StateId stateId, params object[] pars)
	{
		switch ( stateId)
		{
		case TutorialManager.StateId.START_FIRST_MISSION:
			SetAllControlsEnabled( false);
			break;
		
		case TutorialManager.StateId.FIRST_SHOOT:
			SetAllControlsEnabled( false);
			ChooseFlashControl( FIRE);
			SetArrowTranform( -m_flashingItem.width + FIRE_OFFSET, m_flashingItem.height - FIRE_OFFSET, 135f);
			break;

		case TutorialManager.StateId.FIRST_KILLS:
			SetAllControlsEnabled( false);
			SetControlEnabled( true, FIRE);
			break;
		
		case TutorialManager.StateId.FIND_REFILLER:
			SetAllControlsEnabled( false);
			
			// pars[0] must be a boxed int. A value of -1 flashes the left ammo icon and enables
			// moving left, and any other value selects the right side.
			if ( (int)( pars[ 0]) == -1 )
			{
				ChooseFlashControl( MOVE_AMMO_LEFT);
				SetControlEnabled( true, MOVE_LEFT);
				SetArrowTranform( m_flashingItem.width, 0, 0);
			}
			else
			{
				ChooseFlashControl( MOVE_AMMO_RIGHT);
				SetControlEnabled( true, MOVE_RIGHT);
				SetArrowTranform( -m_flashingItem.width, 0f, 180f);
			}
			break;
		
		case TutorialManager.StateId.REFILL_AMMO:
			SetAllControlsEnabled( false);
			ChooseFlashControl( COVER);
			SetArrowTranform( -m_flashingItem.width, m_flashingItem.height, 135f);
			break;
		
		case TutorialManager.StateId.FIRST_KILLS_FINISH_OFF:
			SetAllControlsEnabled( false);
			SetControlsEnabledByMask( true, Mask( COVER) | Mask( FIRE));
			break;
		
		case TutorialManager.StateId.HELICOPTER_INCOMING:
			SetControlsEnabledByMask( false, Mask(SCOPE) | Mask(AIRSRIKE_02) | Mask(MEDKIT) | Mask(WEAPON_CHANGE));
			break;
		
		case TutorialManager.StateId.BOOM:
			SetAllControlsEnabled( false);
			break;
		
		case TutorialManager.StateId.COME_TO_ONESELF:
			SetAllControlsEnabled( false);
			break;
		
		case TutorialManager.StateId.LOW_HEALTH:
			SetAllControlsEnabled( false);
			ChooseFlashControl( MEDKIT);
			SetArrowTranform( -m_flashingItem.width/2, -m_flashingItem.height, 270f);
			break;
		
		case TutorialManager.StateId.SWITCH_WEAPON:
			SetAllControlsEnabled( false);
			ChooseFlashControl( WEAPON_CHANGE);
			SetArrowTranform( -m_flashingItem.width, m_flashingItem.height, 135f);
			break;
		
		case TutorialManager.StateId.SECOND_KILLS:
			SetControlsEnabledByMask( false, Mask(SCOPE) | Mask(AIRSRIKE_02) | Mask(MEDKIT));
			break;
		
		case TutorialManager.StateId.START_SECOND_MISSION:
			SetAllControlsEnabled( false);
			break;
		
		case TutorialManager.StateId.CHECK_CUR_WEAPON:
			SetAllControlsEnabled( false);
			break;
		
		case TutorialManager.StateId.SWITCH_SCOPE:
			SetAllControlsEnabled( false);
			ChooseFlashControl( WEAPON_CHANGE);
			SetArrowTranform( -m_flashingItem.width, m_flashingItem.height, 135f);
			break;
		
		case TutorialManager.StateId.ZOOM:
			SetAllControlsEnabled( false);
			ChooseFlashControl( SCOPE);
			SetArrowTranform( m_flashingItem.width, m_flashingItem.height, 45f);
			break;
		
		case TutorialManager.StateId.SNIPERS_KILLS:
			SetControlsEnabledByMask( false, Mask(AIRSRIKE_02) | Mask(MEDKIT));
			break;
		
		case TutorialManager.StateId.AIRSTRIKE_PRESS:
			SetAllControlsEnabled( false);
			ChooseFlashControl( AIRSRIKE_02);
			SetArrowTranform( -m_flashingItem.width/2, -m_flashingItem.height, 270f);
			break;
		
		case TutorialManager.StateId.START_THIRD_MISSION:
			SetAllControlsEnabled( false);
			break;

		case TutorialManager.StateId.GRENADE_LAUNCHED:
			SetAllControlsEnabled( false);
			ChooseFlashControl( MOVE_AMMO_RIGHT);
			SetControlEnabled( true, MOVE_RIGHT);
			SetArrowTranform( -m_flashingItem.width, 0, 180f);
			break;
		
		}
		// m_flashingItem is cleared only in Awake and UnlockControls, so a control chosen in an
		// earlier state still shows the arrow here. Resetting m_flashTime restarts the blink
		// phase.
		if ( m_flashingItem != null)
		{
			arrow.renderer.enabled = true;
		}

		m_flashTime = 0;
	}

	/// <summary>
	/// The flashing control's renderer is forced back on before the arrow is hidden and the target
	/// is cleared.
	/// </summary>
	public void UnlockControls()
	{
		SetAllControlsEnabled(true);
		if ( m_flashingItem != null)
		{
			m_flashingItem.renderer.enabled = true;
			m_flashingItem = null;
			arrow.renderer.enabled = false;
		}

	}

	/// <summary>
	/// Does nothing while TutorialManager.enabled is false. Otherwise, while a control is flashing,
	/// the arrow's renderer toggles whenever more than 0.5 s has built up, giving roughly a
	/// one-second on-off cycle.
	/// </summary>
	public void Update()
	{
		if ( !TutorialManager.enabled)
			return;

		float dt = Realtime.deltaTime;

		if (m_flashingItem != null)
		{
			m_flashTime += dt; 
			if ( m_flashTime > 0.5f)
			{
				m_flashTime = 0;
				arrow.renderer.enabled = !arrow.renderer.enabled;
			}
		}
		
		TutorialManager.Instance.CheckEvents();
	}

	public void ShowHintPopup( String messageId)
	{
		m_hintPopup.ShowHintPopup( messageId);
	}

	public void ShowGesturesPopup()
	{
		// Unity's object truth test skips the popup when no gestures menu is assigned.
		if (m_gesturesMenu)
		{
			PopupsManager.instance.RunModalPopup(m_gesturesMenu);
		}
	}

	public void HideHintPopup()
	{
		m_hintPopup.HideHintPopup();
	}
	#endregion //public functions
	
	#region // event handlers//
	/// <summary>
	/// Only TAP events dismiss the hint popup, and every other pointer event is ignored.
	/// </summary>
	public void HintButton_InputDelegate( ref POINTER_INFO ptr )
	{
		switch ( ptr.evt )
		{
			case POINTER_INFO.INPUT_EVENT.TAP:
				HideHintPopup();
				break;
		}
	}

	#endregion
}
