/*
 * Lazily created singleton that persists across scenes. It loads every locale from the packaged
 * strings XML, picks one from the system language with English as the fallback, and serves
 * translated text through getString.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Xml;

public class TextManager : MonoBehaviour 
{
	private static TextManager m_Instance;
	
	private Locale m_currentLocale;
	
	private string m_currentLocaleId = "en";
	
	private List<Locale> m_localesList;
	
	/// <summary>
	/// First access creates a GameObject kept across scene loads. Awake runs during AddComponent,
	/// so the string tables are already loaded when instance returns.
	/// </summary>
	public static TextManager instance
	{
		get 
		{
			if (m_Instance == null)
			{
				GameObject go = new GameObject("TextManager");
				DontDestroyOnLoad(go);
				m_Instance = go.AddComponent<TextManager>();
			}
			return m_Instance;
		}
	}
	
	public string currentLocaleId { get { return m_currentLocaleId; }}

	public List<Locale> localesList { get { return m_localesList; }}
	
	void Awake()
	{
		Const.InitDlcIfNeeded();
		Parse(DLC_Manager.instance.GetPackageXML("modwarsniper_strings.xml"));
		DLC_Manager.instance.UnloadXML("modwarsniper_strings.xml");
		updateSystemLocale();
	}
	
	private void Parse(XmlDocument doc)
	{
		// Cleared rather than replaced on a reparse, so callers holding the localesList object
		// keep the same list.
		if (m_localesList == null)
			m_localesList = new List<Locale>();
		else
			m_localesList.Clear();
		
		XmlNodeList localeNodes = doc.SelectNodes("modwarsniper_strings/locale");
		foreach(XmlNode localeNode in localeNodes)
		{
			m_localesList.Add(new Locale(localeNode));
		}
	}	
	
	public void ReapplyStringTable()
	{
		Parse(DLC_Manager.instance.GetPackageXML("modwarsniper_strings.xml"));
		DLC_Manager.instance.UnloadXML("modwarsniper_strings.xml");
	}
	
	public bool setLocale(string id)
	{
		// Builds of type "google" with the default build locale accept only English.
		if (id != "English" && AJavaTools.Properties.GetBuildType() == "google" && AJavaTools.Properties.GetBuildLocale() == "default")
		{
			return false;
		}
		Debug.Log("Locale is " + id);
		foreach (Locale l in m_localesList)
		{
			if (l.localeId.Equals(id))
			{
				m_currentLocale = l;
				m_currentLocaleId = id;
				Debug.Log("Locale " + m_currentLocaleId + " found");
				return true;
			}
		}
		// An unknown id leaves the current locale unchanged.
		return false;		
	}
	
	public static string getString(string id)
	{
		// Until a locale is set, ids come back untranslated.
		if (instance.m_currentLocale == null) { return id; }
		return instance.m_currentLocale.getText(id);
	}
	
	private void updateSystemLocale()
	{
		if (!setLocale(Application.systemLanguage.ToString()))
		{
			setLocale("English");
		}
	}
}
