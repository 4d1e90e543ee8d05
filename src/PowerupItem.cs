/*
 * Powerup entry read from an XML node. FromNode lets the base Item parse shared attributes, then
 * reads value, probability and time, plus three text keys resolved through TextManager.getString.
 * The probability is stored raw here and later divided by the total in PowerupsCollection, which
 * is why it has a setter.
 */
using UnityEngine;

using System.Xml;

/// <summary>
/// Represents a powerup
/// </summary>
public class PowerupItem : Item
{
    private float m_value;

    private float m_probability;

    private float m_expirationTime;

    private string m_text;
    private string m_hudImage;
    private string m_hudMessage;

	public  PowerupItem() : base() {}

    public float Value
    {
        get { return m_value; }
    }

    public float Probability
    {
        get { return m_probability; }
        set { m_probability = value; }
    }

    public float expirationTime
    {
        get { return m_expirationTime; }
    }

    public string Text
    {
        get { return m_text; }
    }

    public string hudImage
    {
        get { return m_hudImage; }
    }

    public string HudMessage
    {
        get { return m_hudMessage; }
    }

    public override bool FromNode(XmlNode node)
    {
        base.FromNode(node);

        m_value = XmlAttrFloat(node, "value");


        m_probability = XmlAttrFloat(node, "probability");
        // Zero is accepted; only a negative probability or time fails, both here and in the return
        // value.
        Assert.Test(m_probability >= 0, "Probabiliy must be greater than zero");

        m_expirationTime = XmlAttrFloat(node, "time");
        Assert.Test(m_expirationTime >= 0, "Time must be greater than zero");

        m_text = TextManager.getString(Item.XmlAttrStr(node, "text"));
        m_hudImage = TextManager.getString(Item.XmlAttrStr(node, "hud_image"));
        m_hudMessage = TextManager.getString(Item.XmlAttrStr(node, "hud_message"));

        // The caller gets false when the probability or time is negative, whatever the assertions
        // did above.
        return m_probability >= 0 && m_expirationTime >= 0;
    }
}
