using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Xml;
using UnityEngine;

/// <summary>
/// The game's downloadable config: the settings, store and strings packages. Each starts from its
/// default package (StreamingAssets, AES) or the cached copy of a server version, and is handed
/// out as XML. Init fetches the server's package index; each package it names downloads its server
/// version, which SelectConfigSet applies (and caches).
/// </summary>
public class DLC_Manager : MonoBehaviour
{
	public const string DEFAULT_CONFIG_ALIAS = "default";
	public const string SERVER_CONFIG_ALIAS = "server";

	// Package file and the root element its XML must have.
	static readonly string[,] PACKAGES =
	{
		{ "modwarsniper_settings.xml", "modwarsniper_settings" },
		{ "modwarsniper_store.xml", "store_items" },
		{ "modwarsniper_strings.xml", "modwarsniper_strings" },
	};

	// Cached server versions sit directly in the cache folder (CACHE_PATH).
	const string CACHE_FOLDER = ".";
	// Beside the save (the current folder, where SaveManager keeps it on a desktop): Intro empties
	// persistentDataPath at every launch.
	const string CACHE_PATH = "dlc_cache";

	// The key the default packages are encrypted with (see CacheableServerTextDocument); the cache
	// uses it too.
	static readonly byte[] KEY = Encoding.ASCII.GetBytes("KEY_PLACEHOLDER_");

	static DLC_Manager m_instance;

	Dictionary<string, CacheableServerXML> m_packages = new Dictionary<string, CacheableServerXML>();
	string m_assetPath;
	string m_serverUrl;
	string m_version;
	WWW m_indexRequest;
	System.Diagnostics.Stopwatch m_updateClock;

	public static DLC_Manager instance
	{
		get
		{
			if (m_instance == null)
			{
				GameObject go = new GameObject("DLC_Manager");
				DontDestroyOnLoad(go);
				m_instance = go.AddComponent<DLC_Manager>();
			}
			return m_instance;
		}
	}

	public bool IsInitialized { get; private set; }

	public string CurrentConfigAlias { get; private set; }

	/// <summary>
	/// assetPath is the server's package index, url the content server, version the game's. The
	/// config is the server set when a package starts from its cached server version.
	/// </summary>
	public void Init(string assetPath, string url, string version)
	{
		m_assetPath = assetPath;
		m_serverUrl = url;
		m_version = version;
		CurrentConfigAlias = DEFAULT_CONFIG_ALIAS;
		m_packages.Clear();
		for (int i = 0; i < PACKAGES.GetLength(0); i++)
		{
			m_packages[PACKAGES[i, 0]] = new CacheableServerXML(PACKAGES[i, 0], CACHE_FOLDER, null, true, PACKAGES[i, 1]);
			if (m_packages[PACKAGES[i, 0]].status == CacheableServerTextDocument.PackageStatus.ST_CACHED)
				CurrentConfigAlias = SERVER_CONFIG_ALIAS;
		}
		m_indexRequest = new WWW(assetPath);
		m_updateClock = System.Diagnostics.Stopwatch.StartNew();
		IsInitialized = true;
	}

	void Update()
	{
		StartPackageUpdates();
	}

	/// <summary>
	/// Once the index has arrived, each package it names downloads its server version (the file of
	/// that name beside the index), checked against the index's md5 when it gives one:
	/// &lt;server_content&gt;&lt;package name="modwarsniper_store.xml" md5="..."/&gt;&lt;/server_content&gt;
	/// </summary>
	void StartPackageUpdates()
	{
		if (m_indexRequest == null || !m_indexRequest.isDone)
			return;
		WWW index = m_indexRequest;
		m_indexRequest = null;
		if (index.error != null)
		{
			DebugLog("[DLC_Manager] No server index " + index.url + ": " + index.error);
			return;
		}
		try
		{
			XmlDocument doc = new XmlDocument();
			doc.XmlResolver = null;
			doc.LoadXml(index.text);
			foreach (XmlNode node in doc.SelectNodes("server_content/package"))
			{
				CacheableServerXML package;
				if (m_packages.TryGetValue(node.Attributes["name"].Value, out package))
				{
					XmlAttribute md5 = node.Attributes["md5"];
					package.StartServerUpdate(new System.Uri(new System.Uri(m_assetPath), package.filename).ToString(), md5 != null ? md5.Value : null);
				}
			}
		}
		catch (System.Exception e)
		{
			DebugLogError("[DLC_Manager] Invalid server index " + index.url + ": " + e.Message);
		}
	}

	bool IsUpdateInProgress
	{
		get
		{
			if (m_indexRequest != null)
				return true;
			foreach (CacheableServerXML package in m_packages.Values)
			{
				if (package.isUpdateInProgress)
					return true;
			}
			return false;
		}
	}

	public XmlDocument GetPackageXML(string packageName)
	{
		return m_packages[packageName].XmlDoc;
	}

	/// <summary>
	/// Drops the parsed document; the next GetPackageXML parses the package again.
	/// </summary>
	public void UnloadXML(string packageName)
	{
		m_packages[packageName].UnloadDoc();
	}

	/// <summary>
	/// Switches every package that has a valid downloaded server version to it; true when any did.
	/// An update still downloading is waited for, until DLC_UPDATE_TIME_LIMIT_SECONDS after Init.
	/// </summary>
	public bool SelectConfigSet()
	{
		while (IsUpdateInProgress && m_updateClock.Elapsed.TotalSeconds < Const.DLC_UPDATE_TIME_LIMIT_SECONDS)
		{
			System.Threading.Thread.Sleep(10);
			StartPackageUpdates();
		}
		bool changed = false;
		foreach (CacheableServerXML package in m_packages.Values)
		{
			if (package.ApplyServerChangesIfAny())
				changed = true;
		}
		if (changed)
			CurrentConfigAlias = SERVER_CONFIG_ALIAS;
		return changed;
	}

	/// <summary>
	/// Back to the default packages, dropping the cached server versions.
	/// </summary>
	public void FallbackToDefaultConfigSet()
	{
		foreach (CacheableServerXML package in m_packages.Values)
		{
			package.ClearCache();
		}
		CurrentConfigAlias = DEFAULT_CONFIG_ALIAS;
	}

	public string InfoString()
	{
		StringBuilder info = new StringBuilder("DLC config: " + CurrentConfigAlias + " (" + m_version + ", " + m_serverUrl + ")");
		foreach (CacheableServerXML package in m_packages.Values)
		{
			info.Append("\n" + package.filename + ": " + package.status);
		}
		return info.ToString();
	}

	public void DrawDebugGUI(int detail)
	{
		GUILayout.Label("initialized: " + IsInitialized + ", config: " + CurrentConfigAlias);
		GUILayout.Label("index: " + m_assetPath);
		if (detail > 0)
		{
			foreach (CacheableServerXML package in m_packages.Values)
			{
				package.DrawDebugGUI();
			}
		}
	}

	/// <summary>
	/// A file in the cache folder.
	/// </summary>
	public static string ConstructCacheFilenameforPackage(string filename)
	{
		Directory.CreateDirectory(CACHE_PATH);
		return CACHE_PATH + "/" + filename;
	}

	/// <summary>
	/// The default package shipped with the game, as a WWW url: file://DATA/StreamingAssets/NAME.
	/// </summary>
	public static string ConstructDefaultFilenameforPackage(string filename)
	{
		return "file://" + Application.dataPath + "/StreamingAssets/" + filename;
	}

	public static byte[] EncryptBytes(byte[] data)
	{
		using (Aes aes = Aes.Create())
		using (ICryptoTransform encryptor = aes.CreateEncryptor(KEY, KEY))
		{
			return encryptor.TransformFinalBlock(data, 0, data.Length);
		}
	}

	public static byte[] DecryptBytes(byte[] data)
	{
		using (Aes aes = Aes.Create())
		using (ICryptoTransform decryptor = aes.CreateDecryptor(KEY, KEY))
		{
			return decryptor.TransformFinalBlock(data, 0, data.Length);
		}
	}

	public static void DebugLog(string message)
	{
		Debug.Log(message);
	}

	public static void DebugLogError(string message)
	{
		Debug.LogError(message);
	}
}
