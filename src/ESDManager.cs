/*
 * Runs supply drops. DropBox spawns a box with a random fall animation at a random drop point and
 * makes this object the listener of the box's Explosive. OnExplode swaps in a wreck, rolls a
 * weighted powerup, applies it and shows it on the HUD. OnAutoDestruct only swaps in a wreck. Both
 * free the drop point, OnExplode only after the powerup time. Update counts that time down, starts
 * HUD blinking near the end and undoes timed effects at zero.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class ESDManager : MonoBehaviour 
{
	private const float m_fallSoundTimeOffset = 0.5f; //0.5 sec. before box destroying
	private const float m_powerupOffTime = 3.55f; //sec for blinking animation
	private const float m_minDisappearTime = 2f; //sec
	private const float m_maxDisappearTime = 3f; //sec
	
	public GameObject Box;
	public GameObject autodestroyedBox;
	public GameObject destroyedBox;
	
	public float deathTime = 3f;
	public float deathTimeOffset = 1f;
	
	/// <summary>
	/// Explosion effect taken from the box template's Explosive in Awake; cloned boxes get theirs
	/// cleared so only OnExplode spawns it.
	/// </summary>
	private GameObject m_explosionBox;
	private DropPoint[] m_dropPoints;
	private string[] m_boxAnimationNames;
	/// <summary>
	/// Set by OnAutoDestruct so a later OnExplode spawns no wreck or powerup; DropBox clears it for
	/// each new box.
	/// </summary>
	private bool m_isAutoDestruct;
	/// <summary>
	/// Seconds left on the active powerup; Update does nothing while it is zero or less.
	/// </summary>
	private float m_remainTime;
	private string m_curPowerupID;
	
	private AudioSource m_audioSource;
	
	private static ESDManager m_Instance = null;
	public static ESDManager Instance {
		get { return m_Instance; }
	}
	
	void Awake()
	{
		m_Instance = this;
		
		Assert.Test(Box != null, "Drop box not found");
		Assert.Test(autodestroyedBox != null, "Autodestoyed box not found");
		Assert.Test(destroyedBox != null, "Destroyed box not found");
		
		m_dropPoints = GetDropPoints();
		Assert.Test(m_dropPoints.Length > 0, "Can't find any drop points");
		
		m_boxAnimationNames = GetAnimationNames(Box);
		Assert.Test(m_boxAnimationNames.Length > 0, "Can't find any box animations");
		
		Explosive exp = Box.GetComponent ("Explosive") as Explosive;
		if (exp != null) {
			m_explosionBox = exp.m_explosionTemplate;
		}
		
		// Uses the object's own AudioSource for powerup sounds, or adds one that stays silent
		// until played.
		if (audio == null) {
			m_audioSource = gameObject.AddComponent<AudioSource>();
			m_audioSource.playOnAwake = false;
		}
		else {
			m_audioSource = audio;
		}
	}
	
	//
	//
	//
	private string[] GetAnimationNames(GameObject obj)
	{
		// Returns the names of the object's Animation states in enumeration order, or null when it
		// has no Animation component.
		if (obj != null && obj.animation != null)
		{
			List<string> names = new List<string>();
			foreach (AnimationState state in obj.animation)
			{
				names.Add(state.name);
			}
			return names.ToArray();
		}
	
		return null;
	}
	
	private Transform[] GetTransforms()
	{
		// GetComponentsInChildren includes this object's own Transform, so it is removed to leave
		// only descendants.
		List<Transform> transformList = new List<Transform>(transform.GetComponentsInChildren<Transform>());
		transformList.Remove(transform);
		
		return transformList.ToArray();
	}
	
	private DropPoint[] GetDropPoints()
	{
		// Every descendant transform becomes a free drop point; null is returned when there are
		// none.
		Transform[] transforms = GetTransforms();
		DropPoint[] points = null;
		
		if (transforms != null && transforms.Length > 0) 
		{
			int count = transforms.Length;
			points = new DropPoint[count];
			for (int i = 0; i < count; i++) {
				points[i] = new DropPoint(transforms[i], true);
			}
		}
		
		return points;
	}
	
	private void FreeDropPoint(Vector3 position) 
	{
		for (int i = 0; i < m_dropPoints.Length; i++) 
		{
			// Frees only the first occupied point at the given position, matched with Vector3
			// equality.
			if (!m_dropPoints[i].IsFree && m_dropPoints[i].transform.position == position) 
			{
				m_dropPoints[i].IsFree = true;
				break;
			}
		}
	}
	
	//
	//
	public bool CanDropBox() 
	{
		// Returns true only when every drop point is free, so a new box waits until all earlier
		// ones have cleared.
		bool canDrop = true;
		
		for (int i=0; i<m_dropPoints.Length; i++)
		if (!m_dropPoints[i].IsFree) 
		{
			canDrop = false;
			break;
		}
		
		return canDrop;
	}
	
	public void DropBox()
	{
		Assert.Test(m_dropPoints != null && m_dropPoints.Length > 0, "No drop points!");
		
        if (CanDropBox()) 
		{
			Debug.Log("Available 1 drop points at least");
			
            int dropPointIndex = Random.Range(0, m_dropPoints.Length);
			
			// The int Range excludes its maximum, so only the first Length - 2 names are fall
			// animations, and index + 2 names the matching burnt animation. With 4 names, index 0
			// or 1 pairs with 2 or 3.
			int boxAnimationIndex = Random.Range(0, m_boxAnimationNames.Length-2);
			
			Box.animation.playAutomatically = false;
			
			GameObject newBox = (GameObject) Instantiate(Box, m_dropPoints[dropPointIndex].transform.position, Box.transform.rotation);
			
			// OnAutoDestruct and OnExplode locate the drop point through the parent of the object
			// they receive.
			newBox.transform.parent = m_dropPoints[dropPointIndex].transform;
			
			float timeToWaitForDrop = newBox.animation[m_boxAnimationNames[boxAnimationIndex]].length;
			
			Explosive exp = newBox.GetComponent("Explosive") as Explosive;
			exp.m_explosionTemplate = null;
			exp.m_listener = gameObject;
			// The box lives for the configured expiration time plus the fall, so that time counts
			// from landing.
			exp.m_lifeTime = Config.commonSettings.boxExpirationTime + timeToWaitForDrop;
			if (exp.m_burntObjects!=null && exp.m_burntObjects.Length>0)
			{
				exp.m_burntObjectAnim = m_boxAnimationNames[boxAnimationIndex+2];
				exp.m_deathObjectLiveTime =  exp.m_burntObjects[0].animation[exp.m_burntObjectAnim].length + 1.0f; //adding time to cleanup yourself
			}
			newBox.animation.Play(m_boxAnimationNames[boxAnimationIndex]);
			newBox.animation.Sample();
			// The fall sound starts half a second before the fall animation ends.
			StartCoroutine(WaitAndPlayFallSound( timeToWaitForDrop - m_fallSoundTimeOffset, newBox.audio ));
			
			m_dropPoints[dropPointIndex].IsFree = false;
			m_isAutoDestruct = false;
			
			SaveManager.instance.incArcadeStatsForLocation(SessionData.instance.missionData.location_id, "supply_drops", 1);
		}
	}
	
	
	
	private IEnumerator WaitAndPlayFallSound(float time, AudioSource audioSource)
	{
		yield return new WaitForSeconds(time);	
		if (audioSource != null) {
			audioSource.Play();
		}
		else {
			Debug.LogWarning("ESDManager. Can't play fall sound!");
		}
	}
	
	private void OnAutoDestruct(GameObject obj)
	{
   		m_isAutoDestruct = true;
		
		// The wreck stays for its clip length, or for deathTime when it has no Animation, plus
		// deathTimeOffset.
		GameObject newBox = (GameObject) Instantiate(autodestroyedBox, obj.transform.position, obj.transform.rotation);
		newBox.transform.parent = obj.transform.parent;
		
		float time = deathTime;
		if (newBox.animation != null) {
			time = newBox.animation.clip.length;
		}
		Destroy(newBox, time + deathTimeOffset);
		
		FreeDropPoint(obj.transform.parent.position);
	}
	
	private void OnExplode(GameObject obj)
	{
   		if (!m_isAutoDestruct)
		{
			GameObject newBox = (GameObject) Instantiate(destroyedBox, obj.transform.position, obj.transform.rotation);
			newBox.transform.parent = obj.transform.parent;
			
			float time = deathTime;
			if (newBox.animation != null) {
				time = newBox.animation.clip.length;
			}
			
			if (m_explosionBox) {
				Instantiate(m_explosionBox, newBox.transform.position, m_explosionBox.transform.rotation);
			}
			
			Destroy(newBox, time + deathTimeOffset);
			
			string messageText = "Empty";
			
			// Weights are walked as ranges. With probabilities 0.3 and 0.5, a roll of 0.6 misses
			// [0, 0.3], the sum becomes 0.3, and the roll then falls in [0.3, 0.8], which picks
			// the second item. A roll above the total weight picks nothing, and the message stays
			// Empty.
			float randomValue = Random.Range(0f, 1f);
			string powerupID = "";
			float curProbabilitySum = 0f;
			
			PowerupItem powerupItem = null;
			
			foreach (PowerupItem item in Config.powerupsCollection.Items) {
				if (randomValue >= curProbabilitySum && 
					randomValue <= (curProbabilitySum + item.Probability)) 
				{	
					powerupItem = item;
					break;
				}
				else curProbabilitySum += item.Probability;
			}
			
			if (powerupItem != null) {
				
				messageText = powerupItem.Text;
				powerupID = powerupItem.ID;
				
				// Starts the countdown in Update and records which effect to undo when it ends.
				m_remainTime = powerupItem.expirationTime;
				m_curPowerupID = powerupItem.ID;
				
				float hideImageTime = 0.0f;
				string powerupImage = powerupItem.hudImage;
				
				Debug.Log("ESDManager. OnExplode. Powerup = " + powerupID + "  RandomValue = " + randomValue + 
							"  CurrentProbability = " + curProbabilitySum);
				
				SaveManager.instance.incArcadeStatsForLocation(SessionData.instance.missionData.location_id, "supplies_used", 1);
				
				switch (powerupID) 
				{
				case "medkit":
					
					// Medkit and airstrike act at once: their HUD image is cleared, and the
					// message is hidden after 2 to 3 seconds.
					PlayerBehaviour.m_Instance.currentHealth = Config.commonSettings.PlayerHealth;				
					hideImageTime = Random.Range(m_minDisappearTime, m_maxDisappearTime);
					StartCoroutine(WaitAndHidePowerupImage(hideImageTime));					
					
					powerupImage = "";
					
					break;
				
				case "airstrike":
					
					if (!FakeStrike.IsActive) {
						FakeStrike.StartStrike(null);
						hideImageTime = Random.Range(m_minDisappearTime, m_maxDisappearTime);
						StartCoroutine(WaitAndHidePowerupImage(hideImageTime));				
					}
					else {
						Debug.LogWarning("Air strike now using. Can't start use another air strike!");
					}
					
					powerupImage = "";
					
					break;
				
				case "score_multiplier_1":
				case "score_multiplier_2":
				case "score_multiplier_3":
					
					// Multiplier, invincibility, infinite ammo and critical hit stay in force
					// until Update resets them.
					SessionData.instance.setScoreMultiplier((int)powerupItem.Value);
					
					break;
				
				case "invincibility":
					
					GameplayManager.m_Instance.setInvincibility(true);
					
					break;
				
				case "infinite_ammo":
					
					GameplayManager.m_Instance.setInfiniteAmmo(true);
					
					break;
				
				case "critical_hit":
					
					GameplayManager.m_Instance.setCritsMinProb(powerupItem.Value);
					
					break;
				}

				HUD_ControlsEventsHandling.Instance.SetPowerupText(powerupItem.HudMessage, powerupImage);
				
				m_audioSource.clip = EnemiesManager.Data.PowerupSoundOn;
				m_audioSource.Play();
			}
			else {
				Debug.LogError("ESDManager. OnExplode. No powerup items!");
			}
			
			Utils.ShowMessageAtPoint(obj.transform.position, messageText, powerupItem != null ? powerupItem.hudImage : "");
			
			// The point stays busy through the powerup time plus half a second, so no new box
			// drops while a powerup runs.
			StartCoroutine(WaitAndFreeDropPoint(m_remainTime + m_fallSoundTimeOffset, 
				obj.transform.parent.position));	
		}
	}
	
	private IEnumerator WaitAndFreeDropPoint(float time, Vector3 position)
	{
		yield return new WaitForSeconds(time);
		
		FreeDropPoint(position);
	}
	
	private IEnumerator WaitAndHidePowerupImage(float time) {
		yield return new WaitForSeconds(time);	
		HUD_ControlsEventsHandling.Instance.SetPowerupText(string.Empty, string.Empty);
	}
	
	//
	//
	//
	void Update () 
	{	
		if (m_remainTime > 0) 
		{
			m_remainTime -= Time.deltaTime;
			// Blinking and the off sound start once, when under 3.55 seconds remain; the HUD's
			// blinking flag stops repeats.
			if (m_remainTime < m_powerupOffTime && !HUD_ControlsEventsHandling.Instance.isPowerupBlinking) 
			{
				HUD_ControlsEventsHandling.Instance.SetPowerupBlinking();
				
				m_audioSource.clip = EnemiesManager.Data.PowerupSoundOff;
				m_audioSource.Play();
			}
			
			if (m_remainTime <= 0) 
			{
				// Undoes the timed effect; medkit and airstrike need nothing.
				switch (m_curPowerupID) 
				{
				case "medkit":
					//Do nothing
					break;

				case "airstrike":
					//Do nothing
					break;

				case "score_multiplier_1":
				case "score_multiplier_2":
				case "score_multiplier_3":
					
					SessionData.instance.setScoreMultiplier(1);
					break;
				
				case "invincibility":
					
					GameplayManager.m_Instance.setInvincibility(false);
					break;

				case "infinite_ammo":
					
					GameplayManager.m_Instance.setInfiniteAmmo(false);	
					break;

				case "critical_hit":
					
					GameplayManager.m_Instance.setCritsMinProb(0f);
					break;
				}
				
				HUD_ControlsEventsHandling.Instance.SetPowerupText(string.Empty, string.Empty);
			}
		}
	}
	
	/// <summary>
	/// Inside ESDManager, this nested struct, not the top-level DropPoint component, is what
	/// DropPoint names. Being a struct, it is updated through its array index.
	/// </summary>
	private struct DropPoint
	{
		public Transform transform;
		public bool IsFree;
		
		public DropPoint(Transform transformPoint, bool free) 
		{
			transform = transformPoint;
			IsFree = free;	
		}
	}
}
