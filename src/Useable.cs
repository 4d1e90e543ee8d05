using System.Xml;

/// <summary>
/// The useable items of the settings (useable_items node).
/// </summary>
public class Useable : ItemCollection<UseableItem>
{
	public Useable(XmlNode xml) : base(xml) { }
}
