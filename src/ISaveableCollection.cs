using System.Xml;

/// <summary>
/// A collection that writes its items under a node of the save file.
/// </summary>
public interface ISaveableCollection
{
	void Save(XmlNode xml);
}
