/*
 * Reads seven float thresholds for the player's hit reactions from one XML element into public
 * readonly fields. The values are fixed once the constructor returns.
 */
using System.Globalization;
using System.Xml;
/// <summary>
/// Thresholds for the player's hit reactions. All seven attributes are required; a missing one
/// throws NullReferenceException, and float.Parse reads a dot decimal and throws on malformed text.
/// </summary>
public class PlayerHitsReactionData
{
    /// <summary>
    /// No ordering between each min and max pair is checked, and every value is stored exactly as
    /// parsed.
    /// </summary>
    public readonly float m_min_hit_damage_level;
    public readonly float m_max_hit_damage_level;

    public readonly float m_first_blood_health_level;
    public readonly float m_second_blood_health_level;
    public readonly float m_blood_fog_health_level;

    public readonly float m_max_hit_damage_camera_delta;
    public readonly float m_min_hit_damage_camera_delta;

    public PlayerHitsReactionData(XmlNode node)
    {
        // Attributes are read in declaration order, so the first missing or malformed one stops
        // construction and no object is produced.
        m_min_hit_damage_level = float.Parse(node.Attributes["min_hit_damage_level"].Value, CultureInfo.InvariantCulture);
        m_max_hit_damage_level = float.Parse(node.Attributes["max_hit_damage_level"].Value, CultureInfo.InvariantCulture);
        m_first_blood_health_level = float.Parse(node.Attributes["first_blood_health_level"].Value, CultureInfo.InvariantCulture);
        m_second_blood_health_level = float.Parse(node.Attributes["second_blood_health_level"].Value, CultureInfo.InvariantCulture);
        m_blood_fog_health_level = float.Parse(node.Attributes["blood_fog_health_level"].Value, CultureInfo.InvariantCulture);
        m_max_hit_damage_camera_delta = float.Parse(node.Attributes["max_hit_damage_camera_delta"].Value, CultureInfo.InvariantCulture);
        m_min_hit_damage_camera_delta = float.Parse(node.Attributes["min_hit_damage_camera_delta"].Value, CultureInfo.InvariantCulture);
    }
}
