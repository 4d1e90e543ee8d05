/*
 * Static front for named integer statistics kept in the save data, plus helpers that count kills
 * per weapon and report achievement progress.
 */
using UnityEngine;
using System.Collections.Generic;

public class GameStatistics : MonoBehaviour
{

  
    public static void addValue(string id)
    {
        addValue (id,1);
    }
    
    /// <summary>
    /// Only ever raises a value: it stores val and returns true when val exceeds the current value.
    /// For example, a current 50 with val 40 leaves 50 and returns false.
    /// </summary>
    public static bool setValue (string id , int val)
    {   
		 bool ret = false;
        int curVal = SaveManager.gameStatistic.getStatisticValue(id);
        if (curVal < val)
        {
         SaveManager.gameStatistic.setStatisticValue(id,val);
            ret = true;
        }
		return ret;
    }

    /// <summary>
    /// Sum of the arcade score statistics for locations 0 to 3.
    /// </summary>
    public static int ArcadeGrandTotal
    {
        get
        {
            return getValue("arcade_scores_location_0") + getValue("arcade_scores_location_1") +
                getValue("arcade_scores_location_2") + getValue("arcade_scores_location_3");
        }
    }
    
    public static int getValue(string id)
    {      
        return SaveManager.gameStatistic.getStatisticValue(id);
    }
    
    public static void addValue (string id, int val)
    {
       SaveManager.gameStatistic.addStatisticValue(id, val);
    }
    
    public static void addKillByWeapon(WeaponParameters.WeaponType weaponType)
    {
		// Weapon types without a case here record no kill.
		switch(weaponType)
		{
			case WeaponParameters.WeaponType.Gun:
				addValue ("kills_with_assaultrifle");
				break;
			case WeaponParameters.WeaponType.Launcher:
				addValue ("kills_with_gl");
				break;
			case WeaponParameters.WeaponType.Shotgun:
				addValue ("kill_with_shotgun");
				break;
			case WeaponParameters.WeaponType.SniperRifle:
				addValue ("kill_with_sniperrifle");
				break;
		}
	}
	
	/// <summary>
	/// For each achievement, logs an earned event whenever its statistic has reached the target,
	/// and reports percent progress. For example, 30 of 120 gives 25; a zero target or a reached
	/// target reports 100.
	/// </summary>
	public static void reportAcievements()
	{
		List<AchievementItem> achList = Config.achievementsCollection.Items;
		foreach (AchievementItem item in achList)
		{
			int maxVal = item.Value;
			int curVal = GameStatistics.getValue(item.StatID);
			if (maxVal <= curVal)
			{
				GlobalManager.LogEvent("FC_ACHIEVEMENT_EARNED", item.Name, SaveManager.instance.currentChapter.number);
			}
			float percent = 100.0f;
			if (maxVal != 0 && curVal < maxVal)
			{
				percent = (float)curVal / (float)maxVal * 100.0f;
			}
			GlobalManager.instance.ReportAchievement(item.AchievementId, percent);
			
		}		
	}
}
