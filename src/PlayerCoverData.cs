/*
 * Holds a named player cover's health and defence multipliers read from one XML element. Both
 * default to 1 when the node is null, the attribute is absent or its text fails to parse.
 */
using System.Globalization;
using System.Xml;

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

    /// <summary>
    /// Parsing uses the invariant culture with NumberStyles.Float, so "1.5" and "1.5e0" both work
    /// on any locale. A null node yields a null controllerName.
    /// </summary>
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

            float coeff;
            if (node.Attributes["defenceCoeff"] != null)
            {
                // Malformed text leaves the coefficient at 1.
                if (float.TryParse(node.Attributes["defenceCoeff"].Value, NumberStyles.Float, CultureInfo.InvariantCulture, out coeff))
                    m_defenceCoeff = coeff;
            }

            if (node.Attributes["healthCoeff"] != null)
            {
                if (float.TryParse(node.Attributes["healthCoeff"].Value, NumberStyles.Float, CultureInfo.InvariantCulture, out coeff))
                    m_healthCoeff = coeff;
            }
        }
    }
}
