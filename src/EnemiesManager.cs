using System.Collections.Generic;
using System.Text;
using System.Xml;
using UnityEngine;

/// <summary>
/// Runs the enemy waves of the mission (SessionData's missionData.waves, in order). The level's
/// enemy data (m_dataXml) holds per-type overrides and the waves:
///   &lt;enemies_data&gt;
///     &lt;enemy name="rebel1_1" health="20" .../&gt;            overrides of Enemy/Type/rebel1_1
///     &lt;wave id="wave_1" spawn_interval="1"&gt;
///       &lt;enemy type="rebel1_1" count="3" direction="12" distance="far,middle"/&gt;
///     &lt;/wave&gt;
///   &lt;/enemies_data&gt;
/// Each wave spawns its enemies one by one on the level's paths (BasePath objects), then passes
/// once none of them is left; after the last wave all enemies count as killed. A wave the level's data
/// lacks stops the waves (the mission goes on without them). direction (digits
/// 1-9, 0 = any) and distance (NavigationPath distance words) narrow the navigation paths; a path
/// without InfinitySpawn is used once per wave. Flying enemies take an AnimatedPath, tanks an
/// AnimatedTankPath, one enemy per path at a time. Enemies hold their fire until the player's first
/// shot alerts them (AlertAllEnemies).
/// </summary>
public class EnemiesManager : MonoBehaviour
{
	private class Spawn
	{
		public EnemyTypeData type;
		public int direction;
		public string distance;
	}

	private const string ENEMY_TYPE_PREFIX = "Enemy/Type/";

	private static EnemiesManager s_instance;

	public static EnemiesManager Instance
	{
		get { return s_instance; }
	}

	public static EnemiesManagerData Data
	{
		get { return s_instance.m_data; }
	}

	public EnemiesManagerData m_data;
	public TextAsset m_dataXml;

	public GameObject m_humanHitEffectPrefab;
	public GameObject m_machineHitEffectPrefab;
	public GameObject m_helicopterHitEffectPrefab;
	public GameObject m_jeepDestroyedPrefab;
	public GameObject m_tankDestroyedPrefab;
	public GameObject m_heliDestroyedPrefab;
	public AudioClip m_helicopterSound;
	public AudioClip m_helicopterShotSound;

	public float CoverCollectionRange = 3f;
	public float m_timeBeforeWave = 3f;
	public float m_spawnInterval = 1f;

	private XmlDocument m_doc;
	private string[] m_waves = new string[0];
	private int m_currentWaveNumber;
	private bool m_waveRunning;
	private bool m_finished;
	private bool m_alerted;
	private float m_timer;
	private float m_waveSpawnInterval;

	private readonly List<Spawn> m_pending = new List<Spawn>();
	private readonly List<EnemyInstance> m_activeEnemies = new List<EnemyInstance>();
	private readonly Dictionary<EnemyInstance, BasePath> m_enemyPaths = new Dictionary<EnemyInstance, BasePath>();

	public int CurrentWaveNumber
	{
		get { return m_currentWaveNumber; }
	}

	public List<EnemyInstance> ActiveEnemies
	{
		get { return m_activeEnemies; }
	}

	public bool Alerted
	{
		get { return m_alerted; }
	}

	void Awake()
	{
		s_instance = this;
		m_doc = new XmlDocument();
		if (m_dataXml != null)
		{
			m_doc.LoadXml(Encoding.UTF8.GetString(m_dataXml.bytes));
		}
	}

	void Start()
	{
		MissionData mission = SessionData.instance.missionData;
		if (mission != null)
		{
			m_waves = mission.waves;
		}
		m_currentWaveNumber = 0;
		m_finished = m_waves.Length == 0;
		m_timer = m_timeBeforeWave;
	}

	public XmlNode GetDataXmlNode(string name)
	{
		return m_doc.SelectSingleNode("enemies_data/enemy[@name='" + name + "']");
	}

	public void AlertAllEnemies()
	{
		m_alerted = true;
		foreach (EnemyInstance enemy in m_activeEnemies.ToArray())
		{
			enemy.SendMessage("OnAlert", SendMessageOptions.DontRequireReceiver);
		}
	}

	public void DeactivateEnemy(EnemyInstanceHuman enemy) { Deactivate(enemy); }
	public void DeactivateEnemy(EnemyInstanceJeep enemy) { Deactivate(enemy); }
	public void DeactivateEnemy(EnemyInstanceTank enemy) { Deactivate(enemy); }
	public void DeactivateEnemy(EnemyInstanceHelicopter enemy) { Deactivate(enemy); }

	private void Deactivate(EnemyInstance enemy)
	{
		m_activeEnemies.Remove(enemy);
		m_enemyPaths.Remove(enemy);
		Destroy(enemy.gameObject);
	}

	void Update()
	{
		if (m_finished || GameplayManager.m_Instance == null || GameplayManager.m_Instance.status != GameplayManager.Status.Playing)
			return;

		m_timer -= Time.deltaTime;
		if (!m_waveRunning)
		{
			if (m_timer <= 0)
				StartWave();
			return;
		}

		if (m_pending.Count > 0)
		{
			if (m_timer <= 0)
			{
				m_timer = m_waveSpawnInterval;
				TrySpawn(m_pending[0]);
			}
		}
		else if (m_activeEnemies.Count == 0)
		{
			m_waveRunning = false;
			GameplayManager.m_Instance.ProcessGameEvent(GameplayManager.GameEvent.WavePassed);
			if (m_currentWaveNumber + 1 < m_waves.Length)
			{
				m_currentWaveNumber++;
				m_timer = m_timeBeforeWave;
			}
			else
			{
				m_finished = true;
				GameplayManager.m_Instance.ProcessGameEvent(GameplayManager.GameEvent.AllEnemiesKilled);
			}
		}
	}

	private void StartWave()
	{
		m_waveRunning = true;
		m_timer = 0;
		m_waveSpawnInterval = m_spawnInterval;
		m_pending.Clear();
		// Each wave comes with a supply box while the level's drop points are free.
		if (ESDManager.Instance != null)
			ESDManager.Instance.DropBox();

		string waveId = m_waves[m_currentWaveNumber];
		XmlNode wave = m_doc.SelectSingleNode("enemies_data/wave[@id='" + waveId + "']");
		if (wave == null)
		{
			Debug.LogError("EnemiesManager: wave \"" + waveId + "\" not found");
			m_finished = true;
			return;
		}
		if (wave.Attributes["spawn_interval"] != null)
			m_waveSpawnInterval = float.Parse(wave.Attributes["spawn_interval"].Value, System.Globalization.CultureInfo.InvariantCulture);

		foreach (XmlNode node in wave.SelectNodes("enemy"))
		{
			string typeName = node.Attributes["type"].Value;
			EnemyTypeData type = Resources.Load(ENEMY_TYPE_PREFIX + typeName, typeof(EnemyTypeData)) as EnemyTypeData;
			if (type == null)
			{
				Debug.LogError("EnemiesManager: enemy type \"" + typeName + "\" not found");
				continue;
			}
			int count = node.Attributes["count"] != null ? int.Parse(node.Attributes["count"].Value) : 1;
			for (int i = 0; i < count; i++)
			{
				Spawn spawn = new Spawn();
				spawn.type = type;
				spawn.direction = node.Attributes["direction"] != null ? int.Parse(node.Attributes["direction"].Value) : 0;
				spawn.distance = node.Attributes["distance"] != null ? node.Attributes["distance"].Value : null;
				m_pending.Add(spawn);
			}
		}

		foreach (Object o in FindObjectsOfType(typeof(NavigationPath)))
		{
			((NavigationPath)o).ClearSpawnUsage();
		}

		if (m_data != null && m_data.m_waveStartSounds != null && m_data.m_waveStartSounds.Length > 0)
			AudioManager.Play(m_data.WaveStartSound);
	}

	/// <summary>
	/// Spawns the enemy on a free path. Without a path for it the enemy is dropped from the wave;
	/// when it cannot be placed (no free node now) it is tried again after the spawn interval.
	/// </summary>
	private void TrySpawn(Spawn spawn)
	{
		BasePath path = FindPath(spawn);
		if (path == null)
		{
			Debug.LogWarning("EnemiesManager: no path for enemy \"" + spawn.type.name + "\"");
			m_pending.Remove(spawn);
			return;
		}

		GameObject enemyObject = spawn.type.Create(this);
		EnemyInstance enemy = enemyObject.GetComponent<EnemyInstance>();
		enemy.Set(spawn.type, path);
		if (!enemy.TryToPlace())
		{
			Destroy(enemyObject);
			return;
		}

		m_pending.Remove(spawn);
		NavigationPath navigationPath = path as NavigationPath;
		if (navigationPath != null)
			navigationPath.UseForSpawn();
		m_activeEnemies.Add(enemy);
		m_enemyPaths[enemy] = path;
		enemyObject.SendMessage("OnSpawn", SendMessageOptions.DontRequireReceiver);
		if (m_alerted)
			enemyObject.SendMessage("OnAlert", SendMessageOptions.DontRequireReceiver);
	}

	private BasePath FindPath(Spawn spawn)
	{
		List<BasePath> candidates = new List<BasePath>();
		EnemyTypeData.eMoveType moveType = spawn.type.MoveType();

		if (moveType == EnemyTypeData.eMoveType.Flying || spawn.type is EnemyTypeDataTank)
		{
			System.Type pathType = moveType == EnemyTypeData.eMoveType.Flying ? typeof(AnimatedPath) : typeof(AnimatedTankPath);
			foreach (Object o in FindObjectsOfType(pathType))
			{
				BasePath path = (BasePath)o;
				if (!m_enemyPaths.ContainsValue(path))
					candidates.Add(path);
			}
		}
		else
		{
			List<NavigationPath> general = new List<NavigationPath>();
			foreach (Object o in FindObjectsOfType(typeof(NavigationPath)))
			{
				NavigationPath path = (NavigationPath)o;
				if (path.MoveType != moveType || (!path.InfinitySpawn && path.WasUsedForSpawn)
					|| !path.SuitableForDirectionInt(spawn.direction)
					|| (spawn.distance != null && !path.SuitableForDistanceStr(spawn.distance)))
					continue;
				if (path.ThreatStatus == spawn.type.ThreatStatus)
					candidates.Add(path);
				else if (path.ThreatStatus == EnemyTypeData.ThreatStatusType.General)
					general.Add(path);
			}
			// Types without paths of their own (a boss, say) use the general ones.
			if (candidates.Count == 0)
				candidates.AddRange(general);
		}

		if (candidates.Count == 0)
			return null;
		return candidates[Random.Range(0, candidates.Count)];
	}
}
