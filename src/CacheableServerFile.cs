/*
 * Keeps one server-hosted text package in memory, taking it from an encrypted cache file, a
 * bundled encrypted default, or a fresh download. The constructor tries Pop and falls back to
 * SetDefaultVersion. Later, StartServerUpdate begins a download that callers poll through
 * isUpdateInProgress and hasValidServerUpdate. ApplyServerChangesIfAny then swaps the new data in
 * and writes it to the cache through Push. Subclasses parse through OnValidateData and
 * OnApplyData, and m_status records which source the current data came from.
 */
using UnityEngine;
using System;
using System.Xml;
using System.Text;
using System.IO;
using System.Security.Cryptography;


abstract internal class CacheableServerTextDocument	// abstract class
{
	//simple servier file cache implementation
	//for loading server files with caching policy for XML or JSON files

	public enum PackageStatus
	{
		ST_INVALID = 0,
		ST_DEFAULT = 1,
		ST_CACHED = 2,
		ST_SERVER = 3
	};
	
	protected string m_filename;

	private byte[]			m_data;
	
	/// <summary>
	/// Stays set after the download finishes until a successful apply clears it, so ServerURL and
	/// ErrorMessage keep describing the last request.
	/// </summary>
	private WWW				m_server_version_www = null;
	private string			m_cacheFolder;
	private string			m_cacheChecksum;
	/// <summary>
	/// Expected lowercase hex MD5 of the pending download; null skips the check.
	/// </summary>
	private string			m_serverChecksum;
	private bool			m_useCache;
	protected PackageStatus m_status;
	protected string		m_validate_error;

	abstract protected bool OnApplyData(byte[] newdata);
	abstract protected bool OnValidateData(byte[] new_data);

	//Construction
	public CacheableServerTextDocument(string filename,string cache_folder,string cache_checksum,bool use_cache )
	{
		m_filename 			= filename;
		m_cacheFolder 		= cache_folder;
		m_cacheChecksum 	= cache_checksum;
		m_useCache			= use_cache;
		// OnApplyData is virtual and runs here before any derived constructor body, so subclass
		// fields assigned in their constructor, such as the root node name, are still unset during
		// this first load.
		if ( Pop() == false)
		{
			SetDefaultVersion();
		}
	}
	//propeties
	public PackageStatus status
	{
		get { return m_status; }
	}
	
	public string filename
	{
		get { return m_filename; }
	}

	public string ServerURL
	{
		get
		{
			if(m_server_version_www != null)
				return m_server_version_www.url;
			
			return null;
		}
	}

	private void SetDefaultVersion()
	{
		try
		{
			// Blocks the calling thread, polling every 10 ms, until the bundled file has been
			// read; any failure in the request, decryption or parsing lands in the catch.
			WWW defaultRequest = new WWW(DLC_Manager.ConstructDefaultFilenameforPackage(m_filename));
			while (!defaultRequest.isDone)
			{
				System.Threading.Thread.Sleep(10);
			}
			
			byte[] keyBytes = Encoding.ASCII.GetBytes("KEY_PLACEHOLDER_");
			
			RijndaelManaged AES = new RijndaelManaged();

			// RijndaelManaged defaults to CBC with PKCS7 padding, and the same bytes serve as key
			// and IV, so the bundled file must have been encrypted with exactly these settings.
			ICryptoTransform decryptor = AES.CreateDecryptor(keyBytes, keyBytes);

			MemoryStream _Stream = new MemoryStream(defaultRequest.bytes);

			CryptoStream cs = new CryptoStream(_Stream, decryptor, CryptoStreamMode.Read);
			MemoryStream plain = new MemoryStream();
			cs.CopyTo(plain);
			byte[] bytes_with_default_values = plain.ToArray();
			
			// A rejected default resets m_data to null rather than keeping any earlier version.
			if(OnApplyData(bytes_with_default_values))
			{
				m_status = PackageStatus.ST_DEFAULT;
				m_data		= bytes_with_default_values;
				DLC_Manager.DebugLog("[DLC_Manager] Using default version for " + m_filename);
			}
			else
			{
				m_status = PackageStatus.ST_INVALID;
				m_data		= null;
				DLC_Manager.DebugLogError("[DLC_Manager] Default version not found for " + m_filename );
			}
		}
		catch (Exception e)
		{
			m_status = PackageStatus.ST_INVALID;
			m_data		= null;
			DLC_Manager.DebugLogError("[DLC_Manager] Failed loading default version for " + m_filename+" "+e.Message );
		}
	}

	public void ClearCache()
	{
		// This is the same path Pop reads and Push writes; reloading the default afterwards
		// replaces whatever was in memory, including a server version.
		string cacheFilename = DLC_Manager.ConstructCacheFilenameforPackage(m_cacheFolder + "/" + m_filename);
		if (File.Exists(cacheFilename))
		{	
			File.Delete(cacheFilename);
		}	
		SetDefaultVersion();
	}


	public void StartServerUpdate(string server_url,string checksum)
	{
		if (m_status == PackageStatus.ST_SERVER)
		{
			m_status = PackageStatus.ST_CACHED;//do not break playback, switch to cached version
		}

		// Random.Range with int arguments excludes the maximum, so the suffix is 0 to 9999, e.g.
		// "?4821"; any earlier request object is simply replaced.
		server_url = server_url + "?" + UnityEngine.Random.Range(0,10000);	// do not allow caching of remote files

		m_serverChecksum = checksum;
		m_server_version_www = new WWW(server_url);

	}

	public bool hasValidServerUpdate
	{
		get
		{
			if(m_server_version_www != null && 			// has request sent
			   m_server_version_www.isDone 			&&		// server request complete
			   m_server_version_www.error == null 	&&		// server request with no error
			   m_server_version_www.bytes != null &&
			   m_server_version_www.bytes.Length > 0)		// downloaded some bytes
			{
				byte[] newversion_bytes = m_server_version_www.bytes;
				if(m_serverChecksum != null)
				{
					// This is evaluated afresh on every read, so each read rehashes and reparses
					// the download. The hash is lowercase hex and the comparison is
					// case-sensitive, so the supplied checksum must be lowercase; a mismatch
					// returns false without parsing.
					string serverMd5 = GetMd5Hash(newversion_bytes);
					if(serverMd5 == m_serverChecksum)
					{
						return OnValidateData( newversion_bytes);
					}
				}
				else
				{
					return OnValidateData( newversion_bytes);
				}
			}	
			return false;
		}
	}

	public bool isUpdateInProgress
	{
		get
		{
			if(m_server_version_www != null)
			{
				return (!m_server_version_www.isDone);
			}	
			return false;
		}
	}
				
	public bool ApplyServerChangesIfAny()
	{
		bool ret = false;
		// The download is parsed twice, by OnValidateData and then by OnApplyData; a subclass may
		// validate more loosely than it applies, so this can pass and still fail below.
		if(hasValidServerUpdate)
		{
			if(OnApplyData(m_server_version_www.bytes))
			{
				m_data =  m_server_version_www.bytes;
				m_status = PackageStatus.ST_SERVER;
				DLC_Manager.DebugLog("[DLC_Manager] Applied server version for " + m_filename );
				// The cache is written only after the data is accepted. Clearing the request makes
				// hasValidServerUpdate false and ErrorMessage null until the next
				// StartServerUpdate; if the apply fails, the request is kept and later calls
				// reparse the same bytes.
				Push();
				ret = true;
				m_server_version_www = null;
			}
		}
		return ret;
	}

		
	private static string GetMd5Hash(byte[] input)
	{		
		MD5 md5Hasher = new MD5CryptoServiceProvider();
		byte[] data = md5Hasher.ComputeHash(input);		
		StringBuilder sBuilder = new StringBuilder();		
		for (int i = 0; i < data.Length; i++){
			// "x2" gives two lowercase hex digits per byte, e.g. 0x0A becomes "0a", so the 16-byte
			// MD5 becomes a 32-character string.
			sBuilder.Append(data[i].ToString("x2"));
		}		
		return sBuilder.ToString();
	}
	
	//Stream data manipulation

	bool Pop()//load cached version if any
	{
		if(!m_useCache)
		{
			return false;
		}
					
		string cacheFilename = DLC_Manager.ConstructCacheFilenameforPackage(m_cacheFolder+"/"+m_filename);		
		if(!File.Exists(cacheFilename))
		{
			m_status	= PackageStatus.ST_INVALID;
			m_data		= null;
			DLC_Manager.DebugLog("[DLC_Manager] Cached version not found for " + m_filename);
		}
		else
		{	
			//trying to load cache version of XML	
			m_status = PackageStatus.ST_INVALID;
			byte[] cachedVerison = null;
			// Status was preset to ST_INVALID, so Pop returns true only if OnApplyData accepts the
			// bytes; a checksum mismatch is thrown so it shares the catch's logging and reset.
			try
			{
				cachedVerison = File.ReadAllBytes(cacheFilename);	
				cachedVerison = DLC_Manager.DecryptBytes(cachedVerison);
				
				if (m_cacheChecksum != null)
				{
					string cacheMd5 = GetMd5Hash(cachedVerison);
					if (cacheMd5 != m_cacheChecksum)
					{
						throw new Exception(" invalid MD5 checksum");
					}
				}
				
				if(OnApplyData(cachedVerison))
				{
					m_data		= cachedVerison;
					m_status 	= PackageStatus.ST_CACHED;
					DLC_Manager.DebugLog("[DLC_Manager] Picked up cache for " + m_filename );
				}
			}
			catch(Exception e)
			{
				m_data		= null;
				DLC_Manager.DebugLog("[DLC_Manager] Failed reading cache " + m_filename + " " + e.Message);
			}
		}
		return m_status == PackageStatus.ST_CACHED;
	}

	void Push() // cache version
	{
		if(!m_useCache)
		{
			return;
		}
		
		if(m_data != null)
		{
			try
			{
				// The file holds the EncryptBytes form that Pop reverses with DecryptBytes. Only
				// IOException is caught, so other write errors reach the caller of
				// ApplyServerChangesIfAny.
				File.WriteAllBytes(DLC_Manager.ConstructCacheFilenameforPackage(m_cacheFolder + "/" +m_filename), DLC_Manager.EncryptBytes(m_data));
				DLC_Manager.DebugLog("[DLC_Manager] Written cache for " + m_filename);
			}
			catch(System.IO.IOException e)
			{
				DLC_Manager.DebugLogError("[DLC_Manager] Failed to write cache for " + m_filename + "\n" + e.Message);
			}
		}
	}

	public string ErrorMessage
	{
		get
		{
			// Either part may be null, which concatenates as empty text.
			if(m_server_version_www != null)
				return m_server_version_www.error + " " + m_validate_error;

			return null;
		}
	}
}


//XmlFile

internal class CacheableServerXML : CacheableServerTextDocument
{
	private XmlDocument m_doc;
	
	private string  m_rootNodeName;

	private byte[]  m_cached_data;
	private bool	m_can_restore_doc;
	
	public XmlDocument XmlDoc
	{
		get
		{
			// Rebuilds from the bytes saved by the last successful OnApplyData. m_can_restore_doc
			// is never cleared, so after one UnloadDoc every null m_doc is rebuilt; before any
			// successful apply this returns null.
			if(m_doc != null)
				return m_doc;
			
			if(m_can_restore_doc == true)
			{
				m_doc = new XmlDocument();				
				m_doc.XmlResolver = null;
				UTF8Encoding encoding = new UTF8Encoding();
				string documentAsString = encoding.GetString(m_cached_data);
				m_doc.LoadXml(documentAsString);
			}
							
			return m_doc;
		}
	}

	//Construction
	public CacheableServerXML(string package_name,
			string cache_folder,
			string cache_checksum,
			bool use_cache,
			string root_node_name)
		:base(package_name, cache_folder, cache_checksum, use_cache)
	{
		//check for structure
		m_rootNodeName = root_node_name;
	}

	protected override bool OnApplyData(byte[] new_data)
	{
		bool ret_value = false;
			
		if(new_data != null)
		{
			XmlDocument loaded_doc = new XmlDocument();
			// A null XmlResolver stops the parser from fetching external DTDs or entities named in
			// the text.
			loaded_doc.XmlResolver = null;
			try
			{
				UTF8Encoding encoding = new UTF8Encoding();
				string documentAsString = encoding.GetString(new_data);
				loaded_doc.LoadXml(documentAsString);
				// For example, with "config" expected, a document whose top element is <settings>
				// is rejected.
				if(m_rootNodeName != null)
				{
					if(loaded_doc.DocumentElement == null ||
					   loaded_doc.DocumentElement.Name != m_rootNodeName)
					{
						throw new Exception("invalid root element");
					}
				}
			}
			catch(Exception e)
			{
				// The status shown is that of the version still held, since a rejected document
				// changes neither m_doc nor m_status.
				m_validate_error = "[DLC_Manager] Failed to parse xml package" + m_filename + " ( status:"+m_status +")\n" +e.Message ;
					
				DLC_Manager.DebugLogError(m_validate_error);
				
				loaded_doc = null;
			}
			if(loaded_doc != null)// 100% OK
			{
				m_doc = loaded_doc;
				m_cached_data = new_data;
				ret_value = true;
			}	
		}
		return ret_value;
	}

	protected override bool OnValidateData(byte[] new_data)
	{
		bool ret_value = false;
			
		if(new_data != null)
		{
			XmlDocument loaded_doc = new XmlDocument();
			loaded_doc.XmlResolver = null;
			try
			{
				UTF8Encoding encoding = new UTF8Encoding();
				string documentAsString = encoding.GetString(new_data);
				// This checks only that the XML is well-formed, not the root element name that
				// OnApplyData enforces.
				loaded_doc.LoadXml(documentAsString);
				ret_value = true;
			}
			catch(Exception e)
			{
				m_validate_error = "[DLC_Manager] Failed to validate xml package" + m_filename + " : " +e.Message ;
				DLC_Manager.DebugLogError(m_validate_error);
				loaded_doc = null;
			}
			
		}
		return ret_value;
	}
	//XmlDecumentManipulation	
	public void UnloadDoc()
	{
		// Without cached bytes there would be nothing to rebuild from, so the document stays
		// loaded.
		if(m_cached_data != null)
		{
			m_doc = null;
			m_can_restore_doc = true;
		}
	}
	
	
	bool cb_showTOC = false;	// debug gui overall switch
	
	/// <summary>
	/// This uses GUILayout, so it must run inside an OnGUI pass; reading XmlDoc here reparses an
	/// unloaded document.
	/// </summary>
	public void DrawDebugGUI()
	{
		GUILayout.Label("filename: " + m_filename);
		GUILayout.Label("active version status: " + status.ToString());
		GUILayout.Label("downloading status: " + (isUpdateInProgress? "downloading":"idle"));
		GUILayout.Label("error message: " + ErrorMessage);
		if(XmlDoc != null)
		{	
			cb_showTOC = GUILayout.Toggle(cb_showTOC, "show contents");
			if(cb_showTOC)
			{
				GUILayout.Label(XmlDoc.OuterXml);
			}
		}		
	}
}
