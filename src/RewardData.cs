/*
 * Holds a pair of soft and hard amounts, built empty, from two integers, or from an XML element.
 * Pairs are combined by + and * into new instances.
 */
using System.Xml;
using UnityEngine;

public class RewardData
{
    private int m_soft;
    private int m_hard;

    public int soft
    {
        get { return m_soft; }
        set { m_soft = value; }
    }

    public int hard
    {
        get { return m_hard; }
        set { m_hard = value; }
    }

    public RewardData()
    {
        m_soft = 0;
        m_hard = 0;
    }

    public RewardData(int soft, int hard)
    {
        m_soft = soft;
        m_hard = hard;
    }

    /// <summary>
    /// A null node, a missing attribute or unparseable text all give 0, because TryParse writes 0
    /// to its out field on failure.
    /// </summary>
    public RewardData(XmlNode node)
    {
        m_soft = 0;
        m_hard = 0;

        if (node != null)
        {
            if (node.Attributes["hard"] != null)
                int.TryParse(node.Attributes["hard"].Value, out m_hard);

            if (node.Attributes["soft"] != null)
                int.TryParse(node.Attributes["soft"].Value, out m_soft);
        }
    }

    /// <summary>
    /// Negative amounts count as non-empty.
    /// </summary>
    public bool IsEmpty()
    {
        return m_soft == 0 && m_hard == 0;
    }

    /// <summary>
    /// Non-positive amounts are left out. Soft 100 and hard 5 give "100" plus the soft name, a
    /// comma, then "5" plus the hard name. Hard alone gives only the hard part, and both zero give
    /// an empty string.
    /// </summary>
    public override string ToString()
    {
        string res = string.Empty;

        if (m_soft > 0)
            res += string.Format("{0} {1}", m_soft, TextManager.getString("sc_name"));

        if (m_hard > 0)
        {
            if (m_soft > 0)
                res += ",";

            if (m_soft > 0)
                res += " ";

            res += string.Format("{0} {1}", m_hard, TextManager.getString("hc_name_gc"));
        }

        return res;
    }

    /// <summary>
    /// Both operands must be non-null, and neither is modified.
    /// </summary>
    public static RewardData operator+(RewardData rwd1, RewardData rwd2)
    {
        return new RewardData(rwd1.soft + rwd2.soft, rwd1.hard + rwd2.hard);
    }

    public static RewardData operator *(RewardData rwd, int n)
    {
        return new RewardData(rwd.soft * n, rwd.hard * n);
    }
}
