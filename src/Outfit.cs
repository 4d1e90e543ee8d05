using System;
using System.Xml;
using UnityEngine;


/// <summary>
/// Represents an Outfit. Contains OutfitItems
/// </summary>
public class Outfit : ItemCollection<OutfitItem> 
{
	/// <summary>
	/// Items are built by the base collection from the given XML node.
	/// </summary>
	public Outfit(XmlNode node) : base(node) {}
}

/// <summary>
/// Represents an OutfitItem
/// </summary>
public class OutfitItem : Item
{
	private string m_assetFilename;
	private int m_armor_hp;
		
	public OutfitItem() : base() {}
	public int armor_hp
	{
		get
		{
			return m_armor_hp;
		}
	}

    public override bool FromNode(XmlNode node)
    {
        // Base attributes are read first; asset and armor_hp are added on top.
        base.FromNode(node);

        m_assetFilename = XmlAttrStr(node, "asset");
        m_armor_hp      = XmlAttrInt(node, "armor_hp");

        return true;
    }

    /// <summary>
    /// Loads the prefab from the Resources Folder, Assumes the file extension is .prefab.
    /// Returns null if resource file does not exist
    /// </summary>
    /// <returns></returns>
    public UnityEngine.Object GetPrefab()
    {
        // The asset attribute is a Resources path with no extension; the result is null when
        // nothing of type GameObject is found at that path.
        return Resources.Load(m_assetFilename, typeof(GameObject));
    }
}
