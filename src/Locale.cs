/*
 * One language's string table, read from a locale node. Strings missing an id or a text are
 * skipped, and the first of duplicate ids wins.
 */
using UnityEngine;
using System.Collections;
using System.Xml;


public class Locale
{
	private string m_localeId;
	
	private Hashtable m_strings = new Hashtable();
	
	public Locale(XmlNode node)
	{
		m_localeId = node.Attributes["id"].Value;
		
		XmlNodeList stringNodes = node.SelectNodes("string");
		foreach(XmlNode stringNode in stringNodes)
		{		
			if (stringNode.Attributes["id"] == null || stringNode.Attributes["text"] == null)
			{
				
			}
			else			
			{
				string string_id = stringNode.Attributes["id"].Value;
				string string_text = stringNode.Attributes["text"].Value;
				if (!m_strings.ContainsKey(string_id))
				{
					m_strings.Add(string_id, string_text);
				}
			}
		}
	}

	public string localeId { get { return m_localeId; }}
	
	/// <summary>
	/// Falls back to the id itself when no text exists, so an unknown key displays as the key.
	/// </summary>
	public string getText(string id)
	{
		if (!m_strings.ContainsKey(id))
			return id;
		else
			return (string)m_strings[id];
		
	}
}
