using System.Xml;

/// <summary>
/// Collection of achievements loaded from XML file.
/// </summary>
public class AchievementsCollection : ItemCollection<AchievementItem>
{
    /// <summary>
    /// Delegates to ItemCollection::ItemCollection.
    /// </summary>
    /// <param name="node">XML item.</param>
    public AchievementsCollection(XmlNode node)
        : base(node)
    {
    }
}
