/*
 * Reads a daily bonus setup from XML into an enabled flag and an ordered list of days, each with a
 * caption and weighted rewards. Callers pass 1-based days: GetDayCaptions returns the five-day
 * block that holds a day, and GetRandomReward draws one of that day's rewards by weight. Korean or
 * Japanese caption attributes replace the base text by system language, except in the google build
 * with the default locale.
 */
using System.Xml;
using Device = AJavaTools.Properties;

public class DailyBonusConfig
{
	public DailyBonusConfig (XmlNode node)
	{
		// bool.Parse accepts only "true" or "false" text, in any letter case, and throws on
		// anything else.
		m_enabled = bool.Parse(Item.XmlAttrStr(node, "enabled"));
		
		XmlNodeList dayNodes = node.SelectNodes("day");
		m_Days = new DailyBonusConfig.Day[dayNodes.Count];
		int i=0;
		foreach (XmlNode dayNode in dayNodes){
			m_Days[i] = new DailyBonusConfig.Day(dayNode);
			i++;
		}
	}
	
	private bool m_enabled;
	public bool Enabled {
		get { return m_enabled; }
	}
	
	private DailyBonusConfig.Day[] m_Days;
	public string[] GetDayCaptions(int current_day)
	{
		// Integer division snaps the 1-based day down to the start of its five-day block: day 7
		// gives 5 * (6 / 5) = 5, so indices 5 to 9 are read. The config must hold days through the
		// end of that block.
		int first_day = 5 * ((current_day - 1) / 5);
		string[] day_captions = new string[5];
		for (int i=0; i<5; i++) day_captions[i] = m_Days[first_day+i].Caption;
		return day_captions;
	}
	
	public DailyBonusConfig.Day.PossibleReward GetRandomReward(int current_day)
	{
		return m_Days[current_day-1].RandomReward;
	}
	
	
	public class Day
	{
		public Day (XmlNode node)
		{
			Caption = Item.XmlAttrStr(node, "caption");
			// Localized captions are skipped only when both checks match; a missing language
			// attribute keeps the base caption.
			if (Device.GetBuildType() != "google" || Device.GetBuildLocale() != "default") 
			{
				if (UnityEngine.Application.systemLanguage == UnityEngine.SystemLanguage.Korean) 
				{
					if (node.Attributes["captionKO"] != null)
						Caption = Item.XmlAttrStr(node, "captionKO");
				}
				else if (UnityEngine.Application.systemLanguage == UnityEngine.SystemLanguage.Japanese) 
				{
					if (node.Attributes["captionJA"] != null)
						Caption = Item.XmlAttrStr(node, "captionJA");
				}
			}
			
			
			XmlNodeList possibleItemNodes = node.SelectNodes("possible_item");
			m_possibleRewards = new DailyBonusConfig.Day.PossibleReward[possibleItemNodes.Count];
			int i=0;
			foreach (XmlNode possibleItemNode in possibleItemNodes){
				m_possibleRewards[i] = new DailyBonusConfig.Day.PossibleReward(possibleItemNode);
				i++;
			}
		}
		
		private DailyBonusConfig.Day.PossibleReward[] m_possibleRewards;
		public string Caption;
		
		public DailyBonusConfig.Day.PossibleReward RandomReward{
			get{
				// Draws 0 to 99 and subtracts each weight in order until the value goes negative.
				// With weights 50, 30, 20 and a draw of 60, 60 - 50 = 10, then 10 - 30 < 0, so
				// index 1 is picked. Weights summing under 100 leave the rest to the last reward,
				// and at least one reward is required.
				int rnd_value = UnityEngine.Random.Range(0, 100);
				
				int i = -1;
				do {
					i++;
					rnd_value -= m_possibleRewards[i].Probabililty;
				} while (rnd_value >= 0 && (i < (m_possibleRewards.Length-1)));
				
				return m_possibleRewards[i];
			}
		}
		
		public class PossibleReward
		{
			public PossibleReward (XmlNode node)
			{
				ID = Item.XmlAttrStr(node, "id");
				Amount = Item.XmlAttrInt(node, "amount");
				Probabililty = Item.XmlAttrInt(node, "probability");
				// Without reward_caption, the caption falls back to the amount as text.
				if (node.Attributes["reward_caption"] != null)
					Caption = Item.XmlAttrStr(node, "reward_caption");
				else
					Caption = Amount.ToString();
				
				if (Device.GetBuildType() != "google" || Device.GetBuildLocale() != "default") 
				{
					if (UnityEngine.Application.systemLanguage == UnityEngine.SystemLanguage.Korean) 
					{
						if (node.Attributes["reward_captionKO"] != null)
							Caption = Item.XmlAttrStr(node, "reward_captionKO");
					}
					else if (UnityEngine.Application.systemLanguage == UnityEngine.SystemLanguage.Japanese) 
					{
						if (node.Attributes["reward_captionJA"] != null)
							Caption = Item.XmlAttrStr(node, "reward_captionJA");
					}
				}
				
				Image = Item.XmlAttrStr(node, "reward_image");
				if (Image.Contains("iap_hc"))
					Image = Image + "_gc";
			}
			
			public string ID;
			public int Amount;
			public int Probabililty;
			public string Caption;
			public string Image;
		}
	}
	
}
