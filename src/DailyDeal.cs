/*
 * Tracks one rotating store offer whose state is mostly static, so the most recently built
 * instance sets what all static members see. The current index is loaded lazily from the save and
 * moved forward by MoveNext once the deal has been shown. Each move skips weapon items the player
 * already owns and saves the result. Running and TimeString drive the display: the deal counts
 * down to local midnight and stops once its weapon is owned.
 */
using System;

using System.Xml;

public class DailyDeal
{
	/// <summary>
	/// Kept per instance, unlike the static fields below.
	/// </summary>
	int m_intervalMinutes;
	
	static bool m_started;
	static bool m_enabled;
	static ItemCollection<StoreItem> m_items;
	/// <summary>
	/// A value of -1 means not loaded yet, so the next read of currentIndex fetches the saved
	/// index.
	/// </summary>
	static int m_currentIndexInt;

	public DailyDeal(XmlNode node)
	{
		m_intervalMinutes = Item.XmlAttrInt(node, "intervalMinutes");
		m_enabled = Item.XmlAttrStr(node, "enabled") == "true";
		m_items = new ItemCollection<StoreItem>(node);
		m_currentIndexInt = -1;
	}

	public int intervalMinutes
	{
		get
		{
			return m_intervalMinutes;
		}
	}

	public static bool Running
	{
		get
		{
			// Runs only while today's date at midnight is not after the saved lastDailyDealTime; a
			// stored time before today stops the deal.
			return m_enabled && !isPurchased && System.DateTime.Now.Date <= SaveManager.instance.lastDailyDealTime;
		}
	}

	public static bool isPurchased 
	{
		get
		{

			// Only weapon items count as purchased, and only once they are in the inventory; other
			// kinds of item never report true.
			if (Config.weaponsCollection.GetItemByID(currentItem.ID)!=null && SaveManager.inventory.GetItemByID(currentItem.ID)!=null) {
				return true;
			} else {
				return false;
			}
		}
	}

	static int currentIndex
	{
		get
		{
			if (m_currentIndexInt < 0)
			{
				// Goes through the setter, so the saved index is range-checked, moved past owned
				// weapons and saved again.
				currentIndex = int.Parse(SaveManager.instance.GetValue<Int32>("currentDailyDealIndex", 0));
			}
			if (m_currentIndexInt >= m_items.Items.Count)
			{
				m_currentIndexInt = m_items.Items.Count - 1;
			}
			return m_currentIndexInt;

		}
		set
		{
			m_currentIndexInt = value;
			if (m_currentIndexInt < 0) { m_currentIndexInt = 0;}
			// Out-of-range values wrap to 0: with 3 items, MoveNext from index 2 sets 3, which
			// becomes 0.
			if (m_currentIndexInt >= m_items.Items.Count) { m_currentIndexInt = 0;}
			int startIndex = m_currentIndexInt;

			// Steps forward past owned weapon items, wrapping at the end. If it gets back to the
			// start, every item is owned and index 0 is kept.
			while (Config.weaponsCollection.GetItemByID(m_items.Items[m_currentIndexInt].ID)!=null && SaveManager.inventory.GetItemByID(m_items.Items[m_currentIndexInt].ID)!=null)
			{
				m_currentIndexInt++;
				if (m_currentIndexInt >= m_items.Items.Count){ m_currentIndexInt = 0;} 

				// all items already bought
				if (m_currentIndexInt == startIndex) {
					m_currentIndexInt = 0;
					break;
				}
			}
			
			SaveManager.instance.SetValue<int>("currentDailyDealIndex", m_currentIndexInt);
		}
	}

	public static string TimeString
	{
		get
		{
			// Example: at 21:15:30 local time this gives 02:44:30.
			DateTime expires = System.DateTime.Now.Date.AddDays(1);
			TimeSpan timeSpan = expires - System.DateTime.Now;
			
			return string.Format("{0:d2}:{1:d2}:{2:d2}", timeSpan.Hours, timeSpan.Minutes, timeSpan.Seconds);// this one shows seconds also
		}
	}

	public static StoreItem currentItem
	{
		get
		{
			int index = currentIndex;
			if (index < 0 || index > m_items.Items.Count - 1)
			{
				return null;
			}
			return m_items.Items[index];
		}
	}

	public static void MoveNext()
	{
		if (!Started)
		{
			return;
		}
		// The increment reads currentIndex and then writes it back, so the setter's wrap, skip and
		// save all apply.
		currentIndex++;
	}
	
	public static bool Started { get {
		// The save holds the flag as text, which bool.Parse turns back into a bool.
		return bool.Parse(SaveManager.instance.GetValue<bool>("dailyDealStarted", false));
	} }
	
	public static void MarkFirstShow()
	{
		SaveManager.instance.SetValue<bool>("dailyDealStarted", true);		
	}
}
