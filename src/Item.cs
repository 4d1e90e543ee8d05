using System;
using System.Xml;

/// <summary>
/// Base of every XML-backed item: an "id" attribute, plus the attribute helpers the items and
/// collections use. A missing attribute reads as null (string) or 0 (numbers).
/// </summary>
public class Item
{
	string m_id;

	public Item() { }

	public Item(string id)
	{
		m_id = id;
	}

	public string ID
	{
		get { return m_id; }
	}

	public virtual bool FromNode(XmlNode node)
	{
		m_id = XmlAttrStr(node, "id");
		return true;
	}

	public virtual void ToNode(XmlNode node)
	{
		AddAtrribute(node, "id", m_id);
	}

	public static string XmlAttrStr(XmlNode node, string name)
	{
		XmlAttribute attribute = node.Attributes[name];
		return attribute != null ? attribute.Value : null;
	}

	public static int XmlAttrInt(XmlNode node, string name)
	{
		string value = XmlAttrStr(node, name);
		return value != null ? int.Parse(value) : 0;
	}

	public static float XmlAttrFloat(XmlNode node, string name)
	{
		string value = XmlAttrStr(node, name);
		return value != null ? float.Parse(value, System.Globalization.CultureInfo.InvariantCulture) : 0f;
	}

	public static void AddAtrribute(XmlNode node, string name, string value)
	{
		XmlAttribute attribute = node.OwnerDocument.CreateAttribute(name);
		attribute.Value = value;
		node.Attributes.Append(attribute);
	}

	/// <summary>
	/// A list attribute: ids separated by commas, semicolons or spaces; empty when missing.
	/// </summary>
	protected static string[] XmlAttrList(XmlNode node, string name)
	{
		string value = XmlAttrStr(node, name);
		if (value == null)
			return new string[0];
		return value.Split(new char[] { ',', ';', ' ' }, StringSplitOptions.RemoveEmptyEntries);
	}
}
