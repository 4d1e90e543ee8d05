/*
 * Purchasable item read from XML, with a reward, a store product id that defaults to "none", and a
 * price whose scale depends on the build type.
 */
using UnityEngine;
using System.Xml;


public class IAPItem : Item 
{	
	private RewardData m_reward;
	private string m_iap_product;
	private float m_price;
	
	public IAPItem() {}

	public RewardData reward { get { return m_reward; }}
	
	public string iap_product
	{
		get { return m_iap_product; }
		set { m_iap_product = value; }
	}
	
	public float price
	{	
		// On a "tstore" build the stored price is divided by 100, so 990 reads as 9.9; other
		// builds return the price as stored.
		get { return AJavaTools.Properties.GetBuildType() == "tstore" ? m_price / 100f : m_price; }
		set { m_price = value; }
	}
	
	public string priceString
	{
		get 
		{
			if (AJavaTools.Properties.GetBuildType() == "tstore")
				return m_price + " WON";
			else
				return (m_price * 100f).ToString();
		}
	}
	
	public override bool FromNode(XmlNode node)
	{
		base.FromNode(node);
		
		m_reward = new RewardData(node.SelectSingleNode("reward"));
		
		if (node.Attributes["iap_product"] != null)
			m_iap_product = Item.XmlAttrStr(node, "iap_product");
		else
			m_iap_product = "none";

		if (node.Attributes["price"] != null)
			m_price = float.Parse(Item.XmlAttrStr(node, "price"));
		else
			m_price = 0;
					
		return true;
	}	
}
