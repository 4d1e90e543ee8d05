/*
 * An Item with an integer quantity that is saved to and read from a "quantity" XML attribute.
 * Setting the quantity through the property marks the save data dirty.
 */
using UnityEngine;
using System.Xml;


public class CountableItem : Item
	{
		int m_quantity;
		
		public CountableItem()
		{
			m_quantity = 0;			
		}
		
		public CountableItem(string id, int quantity) : base(id) 
		{
			m_quantity = quantity ;
		}
		
		public int Quantity 
		{
			get { return m_quantity; }
			set  
			{ 
				m_quantity = value; 
				SaveManager.instance.SetDirty();
			}
		}
	
		public override bool FromNode(XmlNode node)
		{
			// A missing or unparsable attribute yields 1. TryParse writes 0 when it fails, so the
			// fallback is restored afterwards; for example, "abc" gives 1.
			int quantity = 1;
			base.FromNode(node);
	
			m_quantity = quantity;
	
			if (node.Attributes["quantity"] != null)
			{
				if (!int.TryParse(node.Attributes["quantity"].Value, out m_quantity))
				{
					m_quantity = quantity;
				}
			}
			return true;
		}

	    public override void ToNode(XmlNode node) 
	    {
	        base.ToNode(node);
	        Item.AddAtrribute(node, "quantity", m_quantity.ToString());    
	    }	
	}
