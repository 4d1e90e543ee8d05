using System.Xml;

/// <summary>
/// Per-cover player multipliers. Both coefficients default to 1, and a null node yields those
/// defaults with no name.
/// </summary>
public class PlayerCoverData
{
    private string m_controllerName;
    private float m_healthCoeff;
    private float m_defenceCoeff;

    public string controllerName
    {
        get { return m_controllerName; }
    }

    public float healthCoeff
    {
        get
        {
            return m_healthCoeff;
        }
    }

    public float defenceCoeff
    {
        get
        {
            return m_defenceCoeff;
        }
    }

    public PlayerCoverData(XmlNode node)
    {
        m_healthCoeff = 1f;
        m_defenceCoeff = 1f;

        if (node != null)
        {
            if (node.Attributes["name"] != null)
            {
                m_controllerName = node.Attributes["name"].Value;
            }

            if (node.Attributes["defenceCoeff"] != null)
            {
                // TryParse writes 0 on failure, so malformed text sets the coefficient to 0 rather
                // than leaving it at 1.
                float.TryParse(node.Attributes["defenceCoeff"].Value, out m_defenceCoeff);
            }

            if (node.Attributes["healthCoeff"] != null)
            {
                float.TryParse(node.Attributes["healthCoeff"].Value, out m_healthCoeff);
            }
        }
    }
}
