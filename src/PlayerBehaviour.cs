/*
 * Runs the player character as a state machine. Input calls such as StartShoot, StopShoot,
 * SwitchCover, nextWeapon and DoRun change m_state and start animations on the
 * PlayerModelBehaviour, and Update polls that model each frame to finish reloads, cover
 * transitions and two-part weapon swaps. Awake must run before OnStart: Awake sets the static
 * instance and loads player data, and OnStart builds the weapon list from the backpack, picks
 * armor, equips weapon 0 and sets health. Hits are scaled in cover and taken from armor before
 * health. When health reaches zero the player is marked dead and Update stops.
 */
using UnityEngine;
using System.Collections.Generic;


public class PlayerBehaviour : MonoBehaviour
{
	/// <summary>
	/// The "1" and "2" switching states are the two halves of a swap animation, and the weapon
	/// itself changes between them. IsInCover counts IdleCover, EnteringCover, ExitingCover,
	/// ReloadingCover and both SwitchingWeaponCover states.
	/// </summary>
	enum State
	{
		Idle,
		Reloading,
		Shooting,
		Run,
		IdleCover,
		EnteringCover,
		ExitingCover,
		ReloadingCover,
		SwitchingWeaponCover1,
		SwitchingWeaponCover2,
		SwitchingWeapon1,
		SwitchingWeapon2,
		Win,
		Lose
	}
	
	State m_state = State.Idle;
	
	bool m_dead = false;
	
	/// <summary>
	/// Set by DoReload when it leaves scope mode, so the Reloading branch of Update can turn the
	/// scope back on once the reload animation ends.
	/// </summary>
	bool m_switchScopeAfterReload = false;
	
	GameObject m_lensFlareObject = null;
	
	GameObject[] m_weaponsPrefabs = null;	
	
	Transform m_dummyForWeapon = null;
	
	int m_currentWeaponID = 0;
	WeaponBehaviour m_currentWeapon = null;
	/// <summary>
	/// Filled by OnStart in backpack order. m_currentWeaponID indexes this list, and weapon swaps
	/// step through it modulo its count.
	/// </summary>
	public readonly List<WeaponBehaviour> m_weaponsObjects = new List<WeaponBehaviour>();
	
	OutfitItem m_armorOutfitItem  = null;
	InventoryItem m_armorBackpackItem = null;
	/// <summary>
	/// Remaining armor points. OnStart reads them from the backpack item's Quantity as a percent of
	/// armor_hp, and onHit writes the remaining percent back to that Quantity.
	/// </summary>
	float m_armorHP = 0;
	
	bool m_invulnerable = false;
	
	float m_refillAmmoProgress = 0;
	
	PlayerModelBehaviour m_playerModel = null;
	
	float m_runTimeLeft = 0;
	
	bool m_wasInCoverBeforeRun = false;
	
	public float m_coverFOVChange = 20.0f;
			
	public float m_coverDamageCoeff = 0.5f;
			
	public bool Dead{get{return m_dead;}}
	public bool InScope{get{return m_currentWeapon.IsScopeMode;}}
	public bool invulnerable{get{return m_invulnerable;}}
	
	public int currentWeaponID{get{return m_currentWeaponID;}}
	/// <summary>
	/// For example, 150 points left of an armor_hp of 300 gives 50.
	/// </summary>
	public int armorPercent{get{return (int)(100 * m_armorHP / m_armorOutfitItem.armor_hp);}}
	
	public float refillAmmoProgress{get{return  m_refillAmmoProgress;}}
	
	
	
	public PlayerModelBehaviour getPlayerModelBehaviour()
	{
		return m_playerModel;
	}
	
	/// <summary>
	/// Set in Awake. The static Data property reads through it.
	/// </summary>
	public static PlayerBehaviour m_Instance = null;  
	
	private PlayerData m_playerData = null;
	public static  PlayerData Data{get{return m_Instance.m_playerData;}}
	
	/// <summary>
	/// Set by DoShot. TryShot uses it to stop a non-automatic weapon from firing again until a
	/// release clears it.
	/// </summary>
	bool m_waitToReleaseFireButton = false;
	
	bool m_isSecondaryShooting = false;
	
	/// <summary>
	/// Acts only when the current weapon has a secondary. It arms the secondary and sets the shared
	/// flags, so the next DoAction or TryShot fires through DoSecondaryShot. It does not call
	/// DoAction itself, so firing starts from Update.
	/// </summary>
	public void StartSecondaryShoot()
	{	
		if (m_currentWeapon.hasSecondaryWeapon())
		{
			WeaponBehaviour secondaryWeapon = m_currentWeapon.getSecondaryWeapon();
			secondaryWeapon.setShootingFlag(true);
			m_isSecondaryShooting = true;
			
			m_needToShoot = true;
			
		    m_fireButtonPressed = true;
		    m_waitToReleaseFireButton = false;
		}
		Debug.Log("StartSecondaryShoot()");
	}
	
	public void StopSecondaryShoot()
	{	
		// StopShoot runs while the secondary flag is still set, so a release-to-fire shot goes
		// through the secondary weapon.
		StopShoot();
		m_isSecondaryShooting = false;
		Debug.Log("StopSecondaryShoot()");
	}	
	
	public void StartShoot()
	{
		// The pressed flag is recorded even if the guard below returns early. Update can then
		// start firing once a reload or cover transition completes.
		m_fireButtonPressed = true;
		
		if (isWeaponChanging() || 
			m_state == State.ReloadingCover ||
			m_state == State.EnteringCover ||
			m_state == State.ExitingCover)
			return;	
		
		GameplayManager.m_Instance.ProcessGameEvent(GameplayManager.GameEvent.StartShoot);
			
		// In cover, pressing fire first leaves cover. The ExitingCover branch of Update starts
		// shooting when the exit animation ends.
		if (m_state == State.IdleCover)
		{
			DoUncover(true);
		}
		else
		{
			m_currentWeapon.setShootingFlag(true);
			
			m_needToShoot = true;
			
			m_isSecondaryShooting = false;
				
		    m_waitToReleaseFireButton = false;
			
			DoAction();
		}
	}
	
	public void StopShoot()
	{
		// EndShoot is sent before any guard, so it goes out even when the release itself is
		// ignored.
		GameplayManager.m_Instance.ProcessGameEvent(GameplayManager.GameEvent.EndShoot);
	
		if (m_fireButtonPressed == false)
			return;
	
		// During swaps and cover transitions the release is ignored and m_fireButtonPressed stays
		// true. The pending transition then behaves as if fire were still held.
		if (isWeaponChanging() || 
			m_state == State.ReloadingCover ||
			m_state == State.EnteringCover ||
			m_state == State.ExitingCover)
			return;
		
		m_fireButtonPressed = false;
		// Picks the weapon that was actually firing, so its parameters decide the release shot and
		// the automatic flag passed to DoIdle.
		WeaponBehaviour weapon = m_isSecondaryShooting ?
				m_currentWeapon.getSecondaryWeapon() :
				m_currentWeapon;
		
		WeaponParameters weaponParams = weapon.getCurrentParams;
		
		m_currentWeapon.setShootingFlag(false);
		if (m_currentWeapon.hasSecondaryWeapon())
		{
			m_currentWeapon.getSecondaryWeapon().setShootingFlag(false);
		}
		
		// Weapons with m_shootByReleaseFireButton fire here on release; TryShot never fires them.
		if (weapon.HaveBulletsInClip() && weaponParams.m_shootByReleaseFireButton )
		{
			DoShot(weaponParams);
		}
		
		m_needToShoot = false;
			
		m_waitToReleaseFireButton = false;
	
		// Returns to idle only if the clip still has bullets and no reload animation plays.
		// Otherwise the state is kept, and the Shooting branch of Update reloads an empty clip.
		if (m_currentWeapon.HaveBulletsInClip() && m_playerModel.IsReloading() == false)
		{
		    if (IsInCover())
		    {
		       DoIdleCover();
		    }
			else
			{
			   // Passing m_isFullAutomatic as playIdleAnimation lets a semi-automatic weapon keep
			   // its current animation instead of cutting to idle.
			   DoIdle(weaponParams.m_isFullAutomatic);
			}
		}
	}
	
	bool m_needToShoot = false;
	
	public bool IsShooting()
	{
		return m_needToShoot;
	}	
	
	void SetState(State state)
	{
		m_state = state;
	}

	bool m_fireButtonPressed = false; 

	void Awake()
	{
		m_Instance = this;
		
		// Every sound played by this class comes from this asset through Data.
		m_playerData  = (PlayerData)Resources.Load("Player/PlayerData", typeof(PlayerData));
		
		m_playerModel = gameObject.GetComponent<PlayerModelBehaviour>();
		
		LensFlare lensScriptObj = FindObjectOfType(typeof(LensFlare)) as LensFlare;
		if (lensScriptObj != null)
		{
			m_lensFlareObject = lensScriptObj.gameObject;
		}
	}
	
	public void OnStart()
	{		
		int weaponLayer = LayerMask.NameToLayer("PlayerWeapon");		
		
		InventoryItem[] invItems = SaveManager.backpack.Items.ToArray();
		// Each backpack item can add a weapon, and it can also become the armor until an outfit
		// item has been found. The first outfit item in backpack order is the one worn.
		foreach(InventoryItem item in invItems)
		{
			if (Config.weaponsCollection.GetItemByID(item.ID) != null)
			{
				GameObject go = WeaponsHelper.createWeaponInstanceObject(item.ID);
				// Items whose instance can't be created add no weapon. The continue also skips the
				// armor check for that item.
				if (go == null)
					continue;
				
				if (SimLightsManager.Instance != null)
				{
					SimLighted simLighted = go.AddComponent<SimLighted>();
					simLighted.Init(go.transform);
				}
				
				// The root and every child go to the PlayerWeapon layer.
				Transform[] transforms = go.GetComponentsInChildren<Transform>();
                foreach(Transform t in transforms)
				{
					t.gameObject.layer = weaponLayer;
				}
				
				m_weaponsObjects.Add(go.GetComponent<WeaponBehaviour>());
			}
			
			//если есть бронежилет, то экипируем					
			if (m_armorBackpackItem == null)
			{
				OutfitItem outfitItem = Config.outfit.GetItemByID(item.ID);
				if (outfitItem != null)
				{
					m_armorOutfitItem = outfitItem;
					m_armorBackpackItem = item;
					// Quantity is capped at 100. For example, Quantity 60 with an armor_hp of 200
					// gives 120 armor points.
					float percent = Mathf.Min(100.0f, item.Quantity);
					m_armorHP = (percent * outfitItem.armor_hp / 100.0f);				
				}	
			}			
		}
		
		m_dummyForWeapon = Utils.FindTransform(gameObject.transform, "dummy_assault_right_hand");
		
		// SetWeaponID indexes m_weaponsObjects, so at least one weapon must have been created
		// above.
		SetWeaponID(0);
		
		m_dead = false;
		
		SetInvulnerable(false);
			
		string locationId = SessionData.instance.missionData.location_id;
		// In arcade missions past the first one of a location, health carries over from the saved
		// arcade value. All other missions start at the configured player health.
		if(SessionData.instance.missionType == MissionData.Type.Arcade && SaveManager.instance.GetLocationCurrentMissionIndex(locationId, MissionData.Type.Arcade) > 0)
		{
			SetHealth(SaveManager.instance.GetArcadeHealth(locationId));
		}
		else
		{
			SetHealth(Config.commonSettings.PlayerHealth);
		}
		
		DoIdle();
	}
	
	public void SetInvulnerable(bool invulnerable)
	{
		m_invulnerable = invulnerable;
	}
	
	/// <summary>
	/// Refills ammo only while sitting in IdleCover at a position with a dispenser; each weapon
	/// advances the shared m_refillAmmoProgress through the ref argument. Outside that case every
	/// weapon's refill timer is reset. When refilling stops while still in IdleCover, the plain
	/// idle-cover animation replaces the refill animation that DoIdleCover started.
	/// </summary>
	void UpdateWeaponRefill()
	{
		bool isWeaponAmmoRefilling = false;
		if (PlayerEngineBehaviour.Instance.CurrentPosition.HasDispencer && IsSittingInCover())
		{
			foreach(WeaponBehaviour weaponBehaviour in m_weaponsObjects)
			{
				if (weaponBehaviour.RefillAmmoFromPlayerPosition(ref m_refillAmmoProgress) == true)
				{
					isWeaponAmmoRefilling = true;
				}
			}
			
		}
		else
		{
			foreach(WeaponBehaviour weaponBehaviour in m_weaponsObjects)
			{
				weaponBehaviour.resetTimeToRefillAmmo();
			}
			isWeaponAmmoRefilling = false;
		}
			
		// Progress drops back to 0 on any frame where no weapon refilled.
		if (!isWeaponAmmoRefilling)
		{
			m_refillAmmoProgress = 0;
		}
		
		
		if (m_state == State.IdleCover && 
			m_ammoWasRefilledAtPreviousFrame  && 
			!isWeaponAmmoRefilling)
		{
			m_playerModel.DoIdleCover();
		}
		m_ammoWasRefilledAtPreviousFrame = isWeaponAmmoRefilling;
	}
	
	bool m_ammoWasRefilledAtPreviousFrame = false;
	
	void Update()
	{
		// Once dead, nothing below runs, including ammo refill.
		if (m_dead)
			return;
		
		UpdateWeaponRefill();
		
		switch(m_state)
		{
			
		case State.Idle:
			
			DoAction();
			break;
		case State.IdleCover:
			
			DoAction();
			break;
						
		case State.Shooting:
			
			// Waits until the weapon reports it has stopped shooting. Then an empty clip starts a
			// reload, and otherwise DoAction fires again if a shot is still requested.
			if (m_currentWeapon.NotShooting())
			{
				if (m_currentWeapon.HaveBulletsInClip() == false)
				{
					DoReload();
				}
				else
				{
					DoAction();
				}				
			}
			
			break;		
						
		case State.Run: 
			
			UpdateRun();
			break;		
		
		case State.EnteringCover:
			
			if (m_playerModel.IsEnteredCover())
			{
			
				//если к моменту входа в укрытие приходиться в нем перезаряжаться, то уходим в перезарядку,
				//иначе - в ожидание
				float bulletsInClipPercentage = m_currentWeapon.GetBulletsInClipPercentage();
				// For example, 25 percent left with clipCount 2 reloads in cover, while 25 percent
				// with clipCount 0 just idles.
				if (bulletsInClipPercentage < 30 && m_currentWeapon.clipCount > 0)
				{
					DoReloadCover();				
				}				
				else
				{	
					DoIdleCover();
				}				
			}
			
			break;
									
		case State.ExitingCover:
			
			if (m_playerModel.IsExitedCover())
			{
				
				// Fire was pressed in cover, which is why StartShoot called DoUncover, so firing
				// resumes as soon as the exit animation completes.
				if (m_fireButtonPressed == true)	
				{
					m_currentWeapon.setShootingFlag(true);
					m_needToShoot = true;
					m_isSecondaryShooting = false;
					
					m_waitToReleaseFireButton = false;
					
					DoAction();
				}
				else
				{
					DoIdle();
				}				
			}
			break;
			
		case State.Reloading:
			
			if (m_playerModel.IsReloading() == false)	
			{
				// ReloadStart ran when the reload began; ReloadFinish waits until the model
				// reports the reload animation is over.
				m_currentWeapon.ReloadFinish();
				
				if (m_switchScopeAfterReload)
				{							
					switchScope();
				}
				
				// A held button goes straight to TryShot rather than through DoAction.
				if (m_fireButtonPressed == true)				
					TryShot();
				else
					DoIdle();
			}		
			break;

		case State.ReloadingCover:
			
			if (m_playerModel.IsReloading() == false)	
			{
				m_currentWeapon.ReloadFinish();
				
				// Holding fire after a cover reload leaves cover so the player can shoot.
				if (m_fireButtonPressed == true)				
					DoUncover(true);
				else
					DoIdleCover();
			}			
			break;
			

		case State.SwitchingWeapon1:
			
			if (m_playerModel.AnimationComplete == true)	
			{
               // The weapon changes between the two halves of the swap animation. For example,
               // with 3 weapons, ID 2 wraps to 0.
               SetWeaponID((m_currentWeaponID + 1) % m_weaponsObjects.Count);
			   
               SetState(State.SwitchingWeapon2);
               m_playerModel.DoWeaponSwapPart02();
			}
						
			break;
		
		case State.SwitchingWeapon2:
			
			if (m_playerModel.AnimationComplete == true)	
			{
               //Если у оружия нет патронов, то надо будет сразу перезарядиться
               	WeaponBehaviour weaponToCheck = m_isSecondaryShooting ?
						m_currentWeapon.getSecondaryWeapon() : 
						m_currentWeapon;				
				
			
				WeaponParameters weaponParams = weaponToCheck.getCurrentParams;			
				// After the swap, an empty clip with reserve bullets (m_bulletsCount > 0) reloads
				// at once.
				if (weaponToCheck.HaveBulletsInClip() == false && weaponParams.m_bulletsCount > 0)
				{
                   DoReload();
				}
				else
				{											
				   DoIdle();
				}				
			}			
			
			break;
			

		case State.SwitchingWeaponCover1:
			
			if (m_playerModel.AnimationComplete == true)	
			{
               SetWeaponID((m_currentWeaponID + 1) % m_weaponsObjects.Count);
              
               SetState(State.SwitchingWeaponCover2);
               m_playerModel.DoWeaponSwapCoverPart02();
			}			
			
			break;
		
		case State.SwitchingWeaponCover2:
			
			if (m_playerModel.AnimationComplete == true)	
			{
              	WeaponBehaviour weaponToCheck = m_isSecondaryShooting ?
						m_currentWeapon.getSecondaryWeapon() : 
						m_currentWeapon;				
				
			
				WeaponParameters weaponParams = weaponToCheck.getCurrentParams;			
				// Cover counterpart of the check above; the reload and the idle both stay in
				// cover.
				if (weaponToCheck.HaveBulletsInClip() == false && weaponParams.m_bulletsCount > 0)
				{
                   DoReloadCover();
				}
				else
				{											
					DoIdleCover();
				}


			}			
			
			break;
			
		}
	}
	
	/// <summary>
	/// Only counts down the run time. Nothing here leaves Run; DoIdleCoverAfterRun, DoWin and
	/// DoLose set the next state.
	/// </summary>
	void UpdateRun()
	{	
	    m_runTimeLeft -= Time.deltaTime;
		if (m_runTimeLeft <= 0)
		{
			return;
		}
	}
	
	/// <summary>
	/// Does nothing unless a shot has been requested. A reload is started only from Idle. From
	/// IdleCover or Shooting it calls TryShot, which ignores an empty clip.
	/// </summary>
	public void DoAction()
	{
		if (m_needToShoot)
		{
			WeaponBehaviour weaponToCheck = m_isSecondaryShooting ?
						m_currentWeapon.getSecondaryWeapon() : 
						m_currentWeapon;
			
			
			WeaponParameters weaponParams = weaponToCheck.getCurrentParams;
			if (m_state == State.Idle && weaponToCheck.HaveBulletsInClip() == false && weaponParams.m_bulletsCount > 0)
			{
				DoReload();
			}
			else
			{						
		        TryShot();
			}			
		}
	}
		
	public void DoIdle()
	{
		DoIdle(true);
	}
	/// <summary>
	/// With playIdleAnimation false, only the state changes and the model keeps its current
	/// animation.
	/// </summary>
	public void DoIdle(bool playIdleAnimation)
	{
		SetState(State.Idle);
		if (playIdleAnimation)
		{
          m_playerModel.DoIdle(InScope);
		}
	}
	
	/// <summary>
	/// If any weapon needs ammo at a dispenser position, it plays the refill animation and sound.
	/// UpdateWeaponRefill switches back to plain idle cover once refilling stops.
	/// </summary>
	public void DoIdleCover()
	{
		SetState(State.IdleCover);
		
		bool needsRefill = false;
		if (PlayerEngineBehaviour.Instance.CurrentPosition.HasDispencer)
		{
			foreach(WeaponBehaviour weaponBehaviour in m_weaponsObjects)
			{
				if (weaponBehaviour.NeedToRefill())
				{
					needsRefill = true;
					break;
				}
			}
		}
		
		
		if (needsRefill)
		{
			m_playerModel.DoRefillCover();
			AudioManager.Play(Data.AmmoRefillSound);
		}
		else
		{
			m_playerModel.DoIdleCover();
		}
	}
	
	/// <summary>
	/// Leaves scope first and remembers to return to it. The weapon's m_reloadTime sets the length
	/// of the reload animation.
	/// </summary>
	public void DoReload()
	{
		m_switchScopeAfterReload = false;
		
		if (InScope)
		{			
		    switchScope();
			m_switchScopeAfterReload = true;
		}
		
		SetState(State.Reloading);
		m_playerModel.DoReload(m_currentWeapon.getCurrentParams.m_reloadTime);
		
		m_currentWeapon.ReloadStart();
	}
	
	/// <summary>
	/// Unlike DoReload, it does not touch the scope or pass a reload time.
	/// </summary>
	public void DoReloadCover()
	{
		SetState(State.ReloadingCover);
		m_playerModel.DoReloadCover();
		
		m_currentWeapon.ReloadStart();
	}	

	
	/// <summary>
	/// When starting from cover, the camera shift moves toward the target position's cover shift
	/// over the whole run. StopShoot clears firing before the state becomes Run.
	/// </summary>
	public void DoRun(Quaternion rotationAfterRunStart, 
		              float totalRunTime, 
					  string animationName, 
					  bool runningLeft)
	{
	   m_wasInCoverBeforeRun = IsInCover();
	
	   if (m_wasInCoverBeforeRun)
	   {
			ChangeCameraShiftToTargetPoint(totalRunTime);
	   }
	   
	   StopShoot();

	   m_runTimeLeft = totalRunTime;
	   SetState(State.Run);
	   AudioManager.Play(Data.ChangePositionSound);
	   m_playerModel.DoRun(animationName, totalRunTime, m_wasInCoverBeforeRun);
	}
	
	/// <summary>
	/// Sets Shooting and the wait-for-release flag before firing. If the weapon reports a failed
	/// shot, StopShoot runs at once. onWarTimer is called on every attempt, whether it succeeds or
	/// not.
	/// </summary>
	public void DoShot(WeaponParameters weaponParams)
	{
		m_waitToReleaseFireButton = true;
		SetState(State.Shooting);
		
		bool shotWasSuccess = false;
		
		if (m_isSecondaryShooting)
		{
			shotWasSuccess = m_currentWeapon.DoSecondaryShot();
		}
		else
		{
		    shotWasSuccess = m_currentWeapon.DoShot();
		}
		
		if (shotWasSuccess)
		{
		   m_playerModel.DoShoot(weaponParams, InScope);
		}
		else
		{
	       StopShoot();
		}
		
		GameplayManager.m_Instance.onWarTimer();
	}
	
	public void DoHit()
	{
		//здесь достаточно делать simple recoil
		m_currentWeapon.incWanderCoef(0);
	}
	
	/// <summary>
	/// Three gates apply in turn. A semi-automatic weapon still waiting for release stops shooting.
	/// Release-to-fire weapons return here and fire only in StopShoot. An empty clip does nothing
	/// and leaves the state unchanged.
	/// </summary>
	public void TryShot()
	{
		WeaponBehaviour weaponToCheck = m_isSecondaryShooting ?
						m_currentWeapon.getSecondaryWeapon() : 
						m_currentWeapon;
		
		
		WeaponParameters weaponParams = weaponToCheck.getCurrentParams;
		if (weaponParams.m_isFullAutomatic == false && m_waitToReleaseFireButton != false)
		{
		  StopShoot();
		   return;
		}
	
	if (weaponParams.m_shootByReleaseFireButton)
	{
			return;
	}
		
		if (weaponToCheck.HaveBulletsInClip())
		{
			DoShot(weaponParams);
		}	
	}
	
	
	/// <summary>
	/// Ignored while invulnerable, or while running when hit by a Launcher.
	/// </summary>
	public void onHit(HitParametersObject hitParams)
	{
		if (m_invulnerable || (IsRunning() == true && hitParams.m_weaponType == WeaponParameters.WeaponType.Launcher))
			return;
			
		
		AudioManager.Play(Data.HitSound);



		// With hasInvincibility no damage is applied, but the hit sound, recoil and camera kick
		// still happen.
		if (!GameplayManager.m_Instance.hasInvincibility)
		{
		
		    float damage = hitParams.m_damage;
		    if (IsInCover())
		    {
		       // For example, 30 damage in cover with a coefficient of 0.5 becomes 15.
		       damage *= m_coverDamageCoeff;
		    }
		
			damage = Mathf.RoundToInt(damage);
			
			if(m_armorHP > 0)
			{
				// Statistics count only the part the armor absorbs, the smaller of the armor left
				// and the damage.
				GameStatistics.addValue("armor_damage", Mathf.RoundToInt(Mathf.Min(m_armorHP, damage)));
			}
			
			if (m_armorHP > 0)
			{
				m_armorHP -= damage;
				// Overflow goes to health. For example, 10 armor hit for 25 leaves -15, so health
				// drops by 15 and armor is set to 0.
				if (m_armorHP < 0)
				{
					SetHealth(m_currentHealth - (-m_armorHP));
					m_armorHP = 0;
				}	
				
				// The remaining percent is written back to the backpack item in the same form
				// OnStart reads it.
				int percent = Mathf.RoundToInt(100 * m_armorHP / m_armorOutfitItem.armor_hp);
				m_armorBackpackItem.Quantity = percent;
			}
			else
			{
				SetHealth(m_currentHealth - damage);
			}
		}
		
		DoHit();
		
		//reaction	
		PlayerHitsReactionData playerHitsReactionData = Config.playerHitsReactionData;
		
		float deltaValue = 0;
		// Damage below m_min_hit_damage_level leaves deltaValue at 0, so the camera does not move.
		if (hitParams.m_damage >=  playerHitsReactionData.m_max_hit_damage_level)
		{
		   deltaValue = playerHitsReactionData.m_max_hit_damage_camera_delta;	
		}
		else
		if (hitParams.m_damage >= playerHitsReactionData.m_min_hit_damage_level)
		{
		   deltaValue = playerHitsReactionData.m_min_hit_damage_camera_delta;	
		}
		
		// The first axis is kicked randomly within ±deltaValue, and the second only within
		// 0..deltaValue.
		PlayerEngineBehaviour.Instance.rotateCamera(new Vector3(Random.Range(-deltaValue, deltaValue),
	 	                             Random.Range(0, deltaValue),
		                                          0));
	}	

	float m_currentHealth = 0;
	/// <summary>
	/// Ignored once dead. In the tutorial, health is floored at 5 percent of the configured value;
	/// with PlayerHealth 100 it never goes below 5, so death can't be reached. At zero or below,
	/// the death animation plays (the cover variant if in cover), the low-health beep stops and
	/// PlayerOutOfHealth is sent.
	/// </summary>
	void SetHealth(float value)
	{
		if (m_dead)
			return;
		
		m_currentHealth = value;
	
	
		if( TutorialManager.enabled)
		{
			float healthLimit = Config.commonSettings.PlayerHealth;
			if (m_currentHealth <  healthLimit * 0.05f)
				m_currentHealth = healthLimit * 0.05f;
		}
		
		
		if (m_currentHealth <= 0)
		{	
			m_playerModel.DoDeath(IsInCover());
			
			m_dead = true;
			
			HUD_ControlsEventsHandling.Instance.StopLowHealthBeep();
	    	GameplayManager.m_Instance.ProcessGameEvent(GameplayManager.GameEvent.PlayerOutOfHealth);	
		}
	}
	
	public float currentHealth{
		get{
			return m_currentHealth;
		}
		set{
			SetHealth(value);
		}
	}	
	
	/// <summary>
	/// Refused while running or during a cover transition. Otherwise it starts the first half of
	/// the standing or cover swap, and Update completes it.
	/// </summary>
	public void nextWeapon()
	{
		switch(m_state)
		{
		case State.Run:			
		case State.EnteringCover:
		case State.ExitingCover:				
			return;
			
		default:
			if (IsInCover() == false)
			{
                SetState(State.SwitchingWeapon1);
                m_playerModel.DoWeaponSwapPart01();
			}
			else
			{
                SetState(State.SwitchingWeaponCover1);
                m_playerModel.DoWeaponSwapCoverPart01();
			}
			AudioManager.Play(Data.ChangeWeaponSound);
			break;
		}
	}
	
	/// <summary>
	/// Does nothing while running. The scope toggles only when standing and not swapping.
	/// HidePlayerInScope hides the model and weapon while scoped. The idle animation is refreshed
	/// for the new scope state unless a swap is playing.
	/// </summary>
	public void switchScope()
	{
		if (IsRunning())
			return;
		
		if (IsInCover() == false && isWeaponChanging() == false)
		{
			m_currentWeapon.switchScope();
			
			if (m_currentWeapon.getCurrentParams.HidePlayerInScope)
			{
				bool visible = !InScope;
				m_playerModel.SetVisible(visible);
				m_currentWeapon.SetVisible(visible);
			}
			
		}
        if (isWeaponChanging() == false)
            m_playerModel.DoIdle(InScope);
	}
	
	/// <summary>
	/// Deactivates every weapon and detaches the old one from the hand dummy. It then attaches the
	/// new weapon at the dummy's origin and reactivates it. applyState receives the FOV difference;
	/// for example, a new FOV of 40 after 60 gives -20. On the first call there is no old weapon,
	/// so the difference is 0.
	/// </summary>
	public void SetWeaponID(int weaponID)
	{
		foreach(WeaponBehaviour weapon in m_weaponsObjects)
			weapon.gameObject.SetActiveRecursively(false);
		
		if (m_currentWeapon && m_currentWeapon.gameObject.transform.parent == m_dummyForWeapon)
			m_currentWeapon.gameObject.transform.parent = null;
		
		WeaponBehaviour oldWeapon = m_currentWeapon;
		
		m_currentWeaponID = weaponID;
		m_currentWeapon = m_weaponsObjects[m_currentWeaponID];
		
		float FOVDif = 0;
		
		if(oldWeapon)
		{
			FOVDif = m_currentWeapon.GetFOV() - oldWeapon.GetFOV();
		}
		
		
		
		m_currentWeapon.gameObject.transform.parent = m_dummyForWeapon;		
		m_currentWeapon.gameObject.transform.localPosition = Vector3.zero;
		m_currentWeapon.gameObject.transform.localRotation = Quaternion.identity;
		
		m_currentWeapon.gameObject.SetActiveRecursively(true);
		
		m_currentWeapon.applyState(FOVDif);
	}	
	
	public WeaponBehaviour getCurrentWeapon()
	{
		return m_currentWeapon;
	}
	
	public bool IsInCover()
	{
        bool isInCover = false;
		switch (m_state)
		{
		    case State.IdleCover:
		    case State.EnteringCover:
		    case State.ExitingCover:
		    case State.ReloadingCover:			
		    case State.SwitchingWeaponCover1:
		    case State.SwitchingWeaponCover2: 
			   isInCover = true;
			   break;
		}
		return isInCover;
	}
	
	public bool IsSittingInCover()
	{
		bool isSittingInCover = false;
		switch (m_state)
		{
		    case State.IdleCover:
			   isSittingInCover = true;
			   break;
		}
		return isSittingInCover;
	}
	
	public bool isWeaponChanging()
	{
        return m_state == State.SwitchingWeapon1 ||
			   m_state == State.SwitchingWeapon2 ||
			   m_state == State.SwitchingWeaponCover1 ||
			   m_state == State.SwitchingWeaponCover2;
	}

	public bool IsRunning()
	{
        return m_state == State.Run;
	}

	public bool IsReloading()
	{
        return m_state == State.Reloading || m_state == State.ReloadingCover;
	}

	/// <summary>
	/// IsInCover already includes both transitions, so this is true exactly when the state is not a
	/// cover state.
	/// </summary>
	public bool IsStanding()
	{
        return !(IsInCover() || m_state == State.EnteringCover || m_state == State.ExitingCover);
	}
	
	public bool IsCoverTransition()
	{
		return m_state == State.EnteringCover || m_state == State.ExitingCover;
	}

	/// <summary>
	/// True only in Idle, Reloading, Shooting, IdleCover and ReloadingCover.
	/// </summary>
	public bool  CanChangePosition
	{		
        get
	    {
		    switch (m_state)
		    {
		       case State.Idle:
			   
		       case State.Reloading:
		       case State.Shooting:			
			   
		       case State.IdleCover:
		       case State.ReloadingCover:			
			      return true;
		   }
		   return false;
	   }
	}
	
	Vector3 GetCameraShiftInCover(PlayerPosition playerPosition, bool goingToCover)
	{
		return goingToCover ? playerPosition.CameraShift : new Vector3(0, 0, 0);
	}

	/// <summary>
	/// Ignored once dead. The camera FOV and the move done by PlayerEngineBehaviour both last as
	/// long as the enter-cover animation.
	/// </summary>
	void DoCover(bool changeFOV)
	{		
		if (m_dead)
			return;
				
		m_playerModel.DoEnterCover();
		SetState(State.EnteringCover);			
		AudioManager.Play(Data.CoverEnterSound);
		
		if (InScope)
		{			
		    switchScope();			
		}
		
		if (changeFOV)
		{
			// Widens the FOV by m_coverFOVChange. DoUncover subtracts the same amount, so cover
			// entry and exit cancel out.
			CameraController.Instance.AddFOV(m_coverFOVChange, m_playerModel.EnterCoverDuration());
		    CameraController.Instance.SetShift(GetCameraShiftInCover(PlayerEngineBehaviour.Instance.CurrentPosition, true));
		}

		
		PlayerEngineBehaviour.Instance.EnterCover(m_playerModel.EnterCoverDuration());
	}

	void ChangeCameraShiftToTargetPoint(float changeTime)
	{
		Vector3 shiftVector = GetCameraShiftInCover(PlayerEngineBehaviour.Instance.TargetPosition, true);
		
		CameraController.Instance.SetShift(shiftVector);
		
        CameraController.Instance.StartCameraFOVShiftChange(changeTime);
	}

	/// <summary>
	/// Mirror of DoCover. It narrows the FOV, clears the cover shift and times the move to the exit
	/// animation.
	/// </summary>
	void DoUncover(bool changeFOV)
	{
		m_playerModel.DoExitCover();
		SetState(State.ExitingCover);		
		AudioManager.Play(Data.CoverExitSound);
		
		if (changeFOV)
		{
			CameraController.Instance.AddFOV(-m_coverFOVChange, m_playerModel.ExitCoverDuration());
		    CameraController.Instance.SetShift(GetCameraShiftInCover(PlayerEngineBehaviour.Instance.CurrentPosition, false));
		}
		
		PlayerEngineBehaviour.Instance.ExitCover(m_playerModel.ExitCoverDuration());
	}
	
	/// <summary>
	/// Toggles between cover and standing. It is refused while shooting, running, in a cover
	/// transition, reloading in cover or swapping while standing. Entering cover is also counted in
	/// statistics.
	/// </summary>
	public void SwitchCover()
	{
        switch (m_state)
        {
		   case State.Shooting:
		   case State.Run:	
		   case State.EnteringCover:
		   case State.ExitingCover:
		   case State.ReloadingCover:			
		   case State.SwitchingWeapon1:
		   case State.SwitchingWeapon2: 
			   return;
		   
		   default:
			
		     if (IsInCover() == false)
			 {
				 DoCover(true);				 
				 GameStatistics.addValue("taken_cover");
			 }
			 else
			 {
		         DoUncover(true);
			 }	
			 
			 break;
		}
	}

	/// <summary>
	/// Ends a run. The player returns to cover if the run started there and otherwise stands,
	/// reloading first if the clip is empty.
	/// </summary>
	public void DoIdleCoverAfterRun()
	{	
		if (m_dead)
			return;

	    if (m_wasInCoverBeforeRun)
		{
			if (!m_currentWeapon.HaveBulletsInClip())	
			{
                DoReloadCover();
			}
			else 
			{					
	           DoIdleCover();	
			}			
		    
			return;
		} 
		
		    if (!m_currentWeapon.HaveBulletsInClip())
		    {
                DoReload();
			    return;
		    }
		
		DoIdle();
	}
	
	/// <summary>
	/// Leaves scope, and skips the win animation if the player is mid-run. Update has no Win case,
	/// so the state machine stays idle from here on.
	/// </summary>
	public void DoWin(float celebrationTime)
	{
		if (InScope)
		{			
		    switchScope();			
		}
		
		if (m_state != State.Run)
		    m_playerModel.DoWin(celebrationTime);
		
		SetState(State.Win);
		
		AnimateCameraAtGameEnd(celebrationTime);
	}
	public void DoLose(float celebrationTime)
	{
		
		if (InScope)
		{			
		    switchScope();			
		}
				
		// The lose animation plays only if the player is alive and not running.
		if (m_dead == false && m_state != State.Run)
		    m_playerModel.DoLose(0);
		
		SetState(State.Lose);
		
		AnimateCameraAtGameEnd(celebrationTime);
	}
	
	/// <summary>
	/// The FOV and shift change takes a quarter of the celebration time; for example, 4 seconds
	/// gives 1. The camera pulls back by 1.2 on z and looks at the world position of the body
	/// collider's origin.
	/// </summary>
	void AnimateCameraAtGameEnd(float celebrationTime)
	{
		CameraController.Instance.StartCameraFOVShiftChange(0.25f * celebrationTime);
        CameraController.Instance.SetShift(new Vector3(0, 0, -1.2f));
		PlayerEngineBehaviour.Instance.ResetPlayerRotationAtEnd(0.25f * celebrationTime);

		CameraController.Instance.LookAt(PlayerModelBehaviour.Instance.bodyCollider.transform.TransformPoint(Vector3.zero));
	}

	
	public bool IsWin()
	{
        return m_state == State.Win;
	}
	public bool IsLose()
	{
        return m_state == State.Lose;
	}
}
