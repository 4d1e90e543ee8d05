/*
 * Save-data collection of id/count statistics. An entry is created the first time an id is set or
 * added to, and each change marks the save dirty; reading an unknown id gives 0.
 */
using UnityEngine;
using System.Xml;


	public class GameStatisticsCollection : ItemCollection<GameStatisticsItem>
	{
		public GameStatisticsCollection(XmlNode node) : base(node)
		{    }


    /// <summary>
    /// Appends without checking for an existing id, so callers look the id up first.
    /// </summary>
    public GameStatisticsItem createNewItem(string id, int val)    
    {
        GameStatisticsItem newItem = new GameStatisticsItem(id, val);        
        Items.Add (newItem);
		return newItem;
    }

		public int getStatisticValue(string id)
		{
			GameStatisticsItem item = GetItemByID(id);
			if (item == null)
			{
				return 0;
			}
			return item.Count;
		}
		
		public void setStatisticValue(string id, int val)
		{
			GameStatisticsItem item = GetItemByID(id);
			if (item == null)
			{
				item = createNewItem(id, val);
			}
			item.Count = val;
        	SaveManager.instance.SetDirty();
		}
	
	

		/// <summary>
		/// Returns the new total; for example, adding 3 to a missing id creates it at 0 and returns
		/// 3.
		/// </summary>
		public int addStatisticValue(string id, int val)
		{
			GameStatisticsItem item = GetItemByID(id);
			if (item == null)
			{
				item = createNewItem(id, 0);
			}
			item.Count += val;
        	SaveManager.instance.SetDirty();
		    return item.Count;
		}
	}

	public class GameStatisticsItem : Item
	{
		int m_count = 0;
		
		public GameStatisticsItem () {  }
		
		public GameStatisticsItem (string id) : base(id)  { }
		
		public GameStatisticsItem (string id, int count) : base(id) 
		{
			m_count = count;
		}
		
		public int Count 
		{
			get { return m_count; }
			set { m_count = value; }
		}

		/// <summary>
		/// Always returns true, so ItemCollection keeps every parsed entry.
		/// </summary>
		public override bool FromNode(XmlNode node)
		{
			base.FromNode(node);
			m_count = Item.XmlAttrInt(node, "count");
			return true;
		}

	    public override void ToNode(XmlNode node) 
	    {
	        base.ToNode(node);
	        Item.AddAtrribute(node, "count", m_count.ToString());    
	    }
	}
