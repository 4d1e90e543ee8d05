/*
 * Runs a scripted airstrike in waves. StartStrike hands a receiver to the registered instance, and
 * Update drives a state machine: Pause counts a timer down to Strike, Strike sets off explosions
 * at randomly picked child points as their times come, and Ending waits for the airplane animation
 * to stop before going Inactive and notifying the receiver. Explosions come from a pool built in
 * Awake, with new instances once the pool runs dry. The final blast of the final wave also hits
 * every enemy.
 */
using UnityEngine;
using System.Collections.Generic;

public class FakeStrike : MonoBehaviour {	
	public Explosion m_explosionPrefab;
	public Explosion m_lowendExplosionPrefab;
	private Explosion m_curExplosionPrefab;
	
	public float m_initialDelay = 2f;
	public int m_wavesCount = 3;
	public float m_timeBetweenWaves = 2f;
	
	public int m_explosionsCount = 10;
	private List<Explosion> m_prefetchedExplosions = new List<Explosion>();
	public float m_explosionDamage = 45f;
	public float m_explosionRadius = 8f;
	public float m_explosionsDelay = 1f;
	public float m_explosionsPeriod = 0.5f;
	public float m_massiveDamageAmount = 10f;
	
	int m_prefetchCount = 3;
	
	/// <summary>
	/// Set in Awake and used by the static StartStrike and IsActive, so a FakeStrike must have
	/// awoken before either is called.
	/// </summary>
	static FakeStrike s_instance;
	
	List<FakeStrikePoint> m_points;
	
	int m_wavesToSpawn;
	List<FakeStrikePoint> m_wavePoints;
	
	enum State {
		Inactive,
		Strike,
		Pause,
		Ending
	}
	
	GameObject m_airplane;
	float m_timer;
	
	MonoBehaviour m_eventReceiver;
	
	State m_state;
	
	public AudioClip m_aircraftSound;
	public AudioClip m_explosionSound;
	bool m_explosionSoundPlayed;
	
	public static void StartStrike(MonoBehaviour eventReceiver ) {
		s_instance.Strike(eventReceiver);
	}
	
	public static bool IsActive {
		get { return s_instance.m_state != State.Inactive; }
	}
	
	void Awake () {
		s_instance = this;
		m_points = new List<FakeStrikePoint>( GetComponentsInChildren<FakeStrikePoint>() );
		Transform airplaneTransform = Utils.FindTransform(transform, "AirstrikePlane");
		Assert.Test(airplaneTransform != null, "Cannot find AirstrikePlane in FakeStrike childs");
		m_airplane = airplaneTransform.gameObject;
		SetState(State.Inactive);
		
		m_curExplosionPrefab = m_explosionPrefab;
		string gpu = SystemInfo.graphicsDeviceName;
		// The listed GPU names keep the standard prefab; any other device uses the low-end prefab
		// when one is assigned.
		switch (gpu) {
			case "PowerVR SGX 543":
			case "PowerVR SGX 540":
			case "Mali-400 MP":
			case "Adreno 205":
			case "Adreno (TM) 220":
			case "Adreno 220":
			case "ULP GeForce":
				
			case "NVIDIA Tegra":
				break;
			default:
				if (m_lowendExplosionPrefab != null) {
					m_curExplosionPrefab = m_lowendExplosionPrefab;
				}
				break;
		}
		// Pool size is waves × explosions per wave × m_prefetchCount; with the defaults, 3 × 10 ×
		// 3 = 90 inactive instances.
		for (int i = 0; i < m_wavesCount * m_explosionsCount * m_prefetchCount; i++) {
			Explosion newExplosion = (Explosion)Instantiate(
				m_curExplosionPrefab, Vector3.zero, Quaternion.identity
			);
			newExplosion.transform.parent = transform;
			newExplosion.SoundPrefab = null;
			newExplosion.SetDamage(m_explosionDamage);
			newExplosion.DamageRadius = m_explosionRadius;

			newExplosion.gameObject.SetActiveRecursively(false);
			newExplosion.gameObject.name += i.ToString();
			m_prefetchedExplosions.Add(newExplosion);
		}
	}
	
	/// <summary>
	/// Enters Pause directly rather than through SetState, so DoPause does not overwrite the timer
	/// and the first wave waits m_initialDelay instead of m_timeBetweenWaves.
	/// </summary>
	void Strike (MonoBehaviour eventReceiver) {
		m_eventReceiver = eventReceiver;
		m_wavesToSpawn = m_wavesCount;
		m_timer = m_initialDelay;
		m_state = State.Pause;
		QualitySetter.AirStrikeStarted();
	}
	
	void SetState(State state) {
		m_state = state;
		switch(m_state) {
		case State.Inactive:
			DoInactive();
			break;
		case State.Strike:
			DoStrike();
			break;
		case State.Ending:
			break;
		case State.Pause:
			DoPause();
			break;
		}
	}
	
	void DoInactive () {
		m_airplane.SetActiveRecursively(false);
	}
	
	/// <summary>
	/// Entry action for each wave: restarts the airplane animation, picks and schedules this wave's
	/// points, and rearms the once-per-wave explosion sound.
	/// </summary>
	void DoStrike () {
		m_airplane.SetActiveRecursively(true);
		m_airplane.animation.Rewind();
		m_airplane.animation.Play();
		
		CollectWavePoints(m_explosionsCount);
		InitWavePoints(m_explosionsDelay, m_explosionsPeriod);
		
		ResetExplosionSound();
		PlayAircraftSound();
	}
	
	void DoPause () {
		m_timer = m_timeBetweenWaves;
	}
	
	/// <summary>
	/// Shuffles a copy of all points by sorting on random keys, then removes random entries until
	/// pointsCount remain. With fewer points than pointsCount, all are kept.
	/// </summary>
	void CollectWavePoints (int pointsCount) {
		m_wavePoints = new List<FakeStrikePoint>(m_points);
		foreach (FakeStrikePoint point in m_wavePoints) {
			point.ShuffleNumber = Random.Range(int.MinValue, int.MaxValue);
		}
		m_wavePoints.Sort( delegate(FakeStrikePoint a, FakeStrikePoint b) {
			return a.ShuffleNumber.CompareTo(b.ShuffleNumber);
		});
		for (int pointsToRemove = m_wavePoints.Count - pointsCount, i = 0; i < pointsToRemove; i++ ) {
			m_wavePoints.RemoveAt(Random.Range(0, m_wavePoints.Count));
		}
	}
	
	/// <summary>
	/// Staggers the points in shuffled order; for example, delay 1 and period 0.5 give times 1, 1.5
	/// and 2 seconds from now.
	/// </summary>
	void InitWavePoints (float explosionsDelay, float explosionsPeriod) {
		float currentDelay = 0;
		foreach (FakeStrikePoint point in m_wavePoints) {
			point.SetExplosionTime(explosionsDelay + currentDelay);
			currentDelay += explosionsPeriod;
		}
	}
	
	void UpdateStrike () {
		List<FakeStrikePoint> pointsToExplode = m_wavePoints.FindAll(delegate(FakeStrikePoint point) {
			return point.NeedToExplode();
		});
		foreach (FakeStrikePoint point in pointsToExplode) {
			CreateExplosion(point.transform.position);
			m_wavePoints.Remove(point);
		}
		// An empty wave is over. With waves left, the strike pauses for m_timeBetweenWaves;
		// otherwise it moves to Ending.
		if (m_wavePoints.Count <= 0) {
			m_wavesToSpawn -= 1;
			if (m_wavesToSpawn <= 0) {
				SetState(State.Ending);
			} else {
				SetState(State.Pause);
			}
		}
	}
	
	void CreateExplosion (Vector3 position) {
		PlayExplosionSound();
		if (m_prefetchedExplosions.Count > 0) {
			Explosion explosion = m_prefetchedExplosions[0];
			explosion.gameObject.transform.position = position;
			explosion.gameObject.SetActiveRecursively(true);
			m_prefetchedExplosions.RemoveAt(0);
		} else {
			Explosion newExplosion = (Explosion)Instantiate(m_curExplosionPrefab, position, Quaternion.identity);
			newExplosion.transform.parent = transform;
			newExplosion.SoundPrefab = null;
			newExplosion.SetDamage(m_explosionDamage);
			newExplosion.DamageRadius = m_explosionRadius;
		}
		
		// Checked before UpdateStrike removes the point, so a count of 1 in the last wave marks
		// the strike's final explosion, even when several points fire in one frame.
		if (m_wavesToSpawn == 1 && m_wavePoints.Count == 1) { // Last missile
			ReduceEnemiesHealth(m_massiveDamageAmount);
		}
	}
	
	/// <summary>
	/// Sends every EnemyBehaviour in the scene an OnHit message carrying a body hit of
	/// m_massiveDamageAmount as Gun damage.
	/// </summary>
	void ReduceEnemiesHealth (float amount) {
		Debug.Log("Health reduced by " + amount);
		
		HitParametersObject param = HitParametersObject.create(m_massiveDamageAmount, false, WeaponParameters.WeaponType.Gun);	
		param.m_bodyPart = HitParametersObject.BodyPart.Body;
		
		Object[] enemies = FindObjectsOfType(typeof(EnemyBehaviour));
		foreach (Object o in enemies) {
			EnemyBehaviour behaviour = (EnemyBehaviour)o;
			behaviour.SendMessage("OnHit", param);
		}
	}
	
	void Update () {
		switch (m_state) {
		// Ending lasts until the airplane animation stops. The strike then goes inactive, sends
		// OnAirstrikeEnded to the receiver, and calls QualitySetter.AirStrikeEnded to pair the
		// AirStrikeStarted call made in Strike.
		case State.Ending:
			if (!m_airplane.animation.isPlaying) {
				SetState(State.Inactive);
				if (m_eventReceiver != null) {
					m_eventReceiver.SendMessage("OnAirstrikeEnded");
				}
				QualitySetter.AirStrikeEnded();
			}
			break;
		case State.Strike:
			UpdateStrike();
			break;
		case State.Pause:
			m_timer -= Time.deltaTime;
			if (m_timer <= 0f) {
				SetState(State.Strike);
			}
			break;
		}
	}
	
	void PlayAircraftSound () {
		AudioManager.Play(m_aircraftSound);
	}
	
	void ResetExplosionSound () {
		m_explosionSoundPlayed = false;
	}
	
	/// <summary>
	/// Plays at most once between ResetExplosionSound calls, that is, once per wave however many
	/// points explode.
	/// </summary>
	void PlayExplosionSound () {
		if (m_explosionSoundPlayed) return;
		AudioManager.Play(m_explosionSound);
		m_explosionSoundPlayed = true;
	}
}
