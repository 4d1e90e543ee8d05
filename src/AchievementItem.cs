using UnityEngine;
using System.Xml;

/// <summary>
/// Class represents the single achievement to play.
/// </summary>
public class AchievementItem : Item
{
    int m_count;
    string m_statId;
    string m_name;
    string m_desctription;  
    string m_achievementId;

    /// <summary>
    /// Template for the goal, when its fullfiled, achievement will be awarded.
    /// </summary>
    public int Value
    {
        get { return m_count; }        
    }

    /// <summary>
    /// Stat to compare with.
    /// </summary>
    public string StatID
    {
        get { return m_statId; }
    }

    /// <summary>
    /// Token name.
    /// </summary>
    public string Name
    {
        get { return m_name; }        
    }

    /// <summary>
    /// Achievement description.
    /// </summary>
    public string Description
    {
        get { return m_desctription; }        
    }

    /// <summary>
    /// Corresponding to internet source id name.
    /// </summary>
    public string AchievementId
    {
        get { return m_achievementId; }
    }

    /// <summary>
    /// Data load method.
    /// </summary>
    /// <param name="node">XML data.</param>
    /// <returns>Success.</returns>
    public override bool FromNode(XmlNode node)
    {
        base.FromNode(node);
        // count is the goal value that is compared against the stat named by statId.
        m_count = XmlAttrInt(node, "count");

        // Name, description and id are looked up as text keys; whatever getString returns for
        // unknown keys decides whether the null check below fails.
        m_name = TextManager.getString(XmlAttrStr(node, "name_id"));
        m_statId = XmlAttrStr(node, "statId");
        m_desctription = TextManager.getString(XmlAttrStr(node, "description_id"));
        m_achievementId = TextManager.getString(XmlAttrStr(node, "achievement_id"));

        // The item is invalid without a name, description or stat id; the achievement id is
        // allowed to be missing.
        if (m_name == null ||
            m_desctription == null ||
            m_statId == null)
            return false;
        else
            return true;
    }
}
