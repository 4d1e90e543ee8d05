using System.Collections.Generic;
using System.Xml;


/// <summary>
/// Represents a Packs, Contains instances of pack_item
/// </summary>
public class Packs : ItemCollection<PackItem> 
{
	/// <summary>
	/// Pack items are built by the base collection from the given XML node.
	/// </summary>
	public Packs(XmlNode node) : base(node) {}
}

/// <summary>
/// Represents a pack_item, Contains some amount of countableitem
/// </summary>
public class PackItem : Item
{
    private readonly List<CountableItem> m_items = new List<CountableItem>();
    
	public PackItem() : base() {}

    public List<CountableItem> Items 
    { 
        get { return m_items; } 
    }

    public override bool FromNode(XmlNode node)
    {
        base.FromNode(node);

        // Clearing first keeps a repeated FromNode call from appending duplicates.
        m_items.Clear();

        // Only direct child elements named item are read, each as one CountableItem.
        XmlNodeList nodes = node.SelectNodes("item");
        foreach (XmlNode n in nodes)
        {
            CountableItem ci = new CountableItem();
            ci.FromNode(n);
            m_items.Add(ci);
        }

        return true;
    }
}
