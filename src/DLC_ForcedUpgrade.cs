/*
 * Checks once per launch whether this build's version is listed as obsolete in a server XML file,
 * and exposes the result through the singleton's properties. Start picks the URL from the build
 * type, the package name and the development flag. Update polls the request, parses it, records
 * the upgrade URL and quit flag, and writes or deletes a version-specific marker file. The request
 * is dropped once it completes, so the check is not retried.
 */
using UnityEngine;
using System.Xml;
using System;
using System.Text;
using System.IO;

// Downloads version data from server and check it against this version. If this version is obsolete,
// shows a forced upgrade message.
public class DLC_ForcedUpgrade : MonoBehaviour {
	
	private WWW m_www = null;
		
	private bool m_needToShowForcedUpgrade = false;
	private bool m_needToQuit;
	private string m_upgradeURL;

	//static Instance
	private static DLC_ForcedUpgrade m_instance = null;
	public static DLC_ForcedUpgrade instance
	{
		get {
			return m_instance; 
		}
	}
	
	void Awake ()
	{
		// Only the first instance becomes the singleton; later ones stay alive and still run their
		// own download.
		if (m_instance == null)
		{
			m_instance = this;
		}
	}
	
	void Start ()
	{		
		// Quitting is the default unless the matching entry supplies must_quit.
		m_needToQuit = true;
		m_needToShowForcedUpgrade = false;
		Debug.Log("[DLC_ForcedUpgrade] intialized.  m_needToShowForcedUpgrade" + m_needToShowForcedUpgrade);
		
		string url;

		// Build type is checked before package name; each branch picks the staging or the live
		// file from the development flag.
		if (AJavaTools.Properties.GetBuildType().Equals("amazon"))
		{	
			if(Configuration.Instance.IS_DEVELOPMENT_BUILD)
			{
			    url = "http://staging.example/forced_upgrade/stage_test/fu_data_android_amazon.xml";
			}
			else
			{
				url = "http://cdn.example/forced_upgrade/live/fu_data_android_amazon.xml";
			}
		}
		else if(AJavaTools.Properties.GetBuildType().Equals("tstore"))
		{
			if(Configuration.Instance.IS_DEVELOPMENT_BUILD)
			{
				url = "http://staging.example/tstore/forced_upgrade/stage_test/fu_data_android.xml";
			}
			else
			{
				url = "http://cdn.example/tstore/forced_upgrade/live/fu_data_android.xml";
			}
		}
		else if(AJavaTools.GameInfo.GetPackageName().Equals("com.zenmetor.modwarsniper_apac"))
		{
			if(Configuration.Instance.IS_DEVELOPMENT_BUILD)
			{
				url = "http://staging.example/apac/forced_upgrade/stage_test/fu_data_android.xml";
			}
			else
			{
				url = "http://cdn.example/apac/forced_upgrade/live/fu_data_android.xml";
			}
		}
		else
		{
			if(Configuration.Instance.IS_DEVELOPMENT_BUILD)
			{
			    url = "http://staging.example/forced_upgrade/stage_test/fu_data_android.xml";
			}
			else
			{
				url = "http://cdn.example/forced_upgrade/live/fu_data_android.xml";
			}
		}
		
		m_www = new WWW(url);
	}
	
	string MyVersionString()
	{
		return "3.0.3";
	}
	
	string LockFilename()
	{
		return DLC_Manager.ConstructCacheFilenameforPackage("fu" + MyVersionString() + ".dat");
	}
	
	void Update ()
	{
		
		try
		{
		
			bool currentVersionIsObsolete = false;
		
			if(m_www != null)
			{
				if(m_www.isDone && m_www.error == null)
				{
					Debug.Log("[DLC_ForcedUpgrade] downloaded.");

					// This literal is separate from the one in MyVersionString; both must change
					// together for the match and the marker filename to agree.
					string currentVersion = "3.0.3";
				
					UTF8Encoding encoding_utf8 = new UTF8Encoding();

					XmlDocument doc = new XmlDocument();				
					doc.XmlResolver = null;
					doc.LoadXml(encoding_utf8.GetString(m_www.bytes));				
				
					XmlNodeList nodes = doc.SelectNodes("forced_upgrade/obsolete_version");
				
					Debug.Log("[DLC_ForcedUpgrade] " + nodes.Count + " nodes found" );
					foreach(XmlNode node in nodes)
					{
						// The match is on exact text, and only the first matching entry counts. An
						// entry without a version attribute throws, and the catch then abandons
						// the check.
						if (currentVersion.CompareTo(node.Attributes["version"].Value) == 0)
						{
							currentVersionIsObsolete = true;
							if (node.Attributes["upgrade_url"] != null)
							{
								m_upgradeURL = node.Attributes["upgrade_url"].Value;
							}
							if (node.Attributes["must_quit"] != null)
							{
								// bool.Parse accepts only true or false, in any letter case; other
								// text throws and abandons the check with the show flag unset.
								m_needToQuit = bool.Parse( node.Attributes["must_quit"].Value );
							}
							break;
						}
					}
				
					Debug.Log("[DLC_ForcedUpgrade] is my version obsolete? - " + currentVersionIsObsolete );
				
					if (currentVersionIsObsolete)
					{
						// Stored as URL;flag using bool's ToString, e.g. "…;True"; a missing
						// upgrade_url leaves the URL part empty.
						File.WriteAllText(LockFilename(), m_upgradeURL + ";" + m_needToQuit);
						m_needToShowForcedUpgrade = true;
					}
					else
					{
						if ( File.Exists(LockFilename()) )
						{
							File.Delete( LockFilename() );
						}
						m_needToShowForcedUpgrade = false;
					}
				}
			
				// This is also reached after a failed download, so an error clears the request and
				// leaves the flags set in Start.
				if(m_www.isDone == true)//anything server well
				{
					m_www = null;
				}
			}
		}
		catch (Exception e)
		{
			m_www = null;
			Debug.Log("Exception while processing froced upgrade data, aborting: " + e.Message);
		}
	}
	
	public bool NeedToShowForcedUpgrade
	{
		get
		{
			return m_needToShowForcedUpgrade;
		}
	}
	
	public bool NeedToQuit
	{
		get
		{
			return m_needToQuit;
		}
	}
	
	public string UpgradeURL
	{
		get
		{
			return m_upgradeURL;
		}
	}
}
