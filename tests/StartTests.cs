/*
 * Checks the game's start paths. A fresh save goes into the first tutorial mission, and a passed
 * tutorial goes into the menu and its map. Save round trips use Engine.Reset and a restart, and
 * the settings parser is tested for chapter order and culture handling. The assembly attribute
 * turns off parallel runs for every test class, because the tests share static singletons,
 * PlayerPrefs, the save file and the current culture. Two tests feed Config's private Parse,
 * through reflection, edited copies of the package XML.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Xml;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class StartTests
{
	[Fact]
	public void FreshSaveLoadsTheFirstTutorialMission()
	{
		using (Game game = new Game().Start())
		{
			game.Run("wait 1");
			Xunit.Assert.Contains("[scene] loading_scene", game.Output);
			// Same checks that the session holds the very first mission object of the first
			// location, not an equal copy.
			Xunit.Assert.Same(Config.instance.allLocationData[0].missions[0], SessionData.instance.missionData);
		}
	}

	[Fact]
	public void PassedTutorialReachesTheMenuAndItsMap()
	{
		using (Game game = Game.Menu())
		{
			Xunit.Assert.Contains("[scene] menu", game.Output);
			// The first map request closes the loading screen; the menu, now visible, moves the player past the
			// tutorial chapter, and the map then shows a pin per open mission.
			game.Run("flash get_locations");
			Xunit.Assert.True(Menu.Instance.m_menuVisible);
			string map = game.Run("flash get_locations");
			Xunit.Assert.Contains("_root.addMission | location_0", map);
			Xunit.Assert.Contains("_root.addMission | location_1", map);
			// Trim drops the trailing newline, so EndsWith checks that onAllMissionsAdded is the
			// last line printed, after every addMission.
			Xunit.Assert.EndsWith("_root.onAllMissionsAdded", map.Trim());
			Xunit.Assert.Contains("_root.showMission", game.Run("flash get_location_mission location_0 normal"));
			// A drag of the map moves the movie's map by the same float offsets.
			Xunit.Assert.Contains("_root.MoveMap | 12.5 | -3", game.Run("flash scroll_map 12.5 -3"));
		}
	}

	[Fact]
	public void PlayerInfoTextsAndSettingsReachTheMovie()
	{
		using (Game game = Game.Menu())
		{
			string info = game.Run("flash get_player_info");
			Xunit.Assert.Contains("_global.setPlayerInfo", info);
			Xunit.Assert.Contains(SaveManager.instance.softCurrency.ToString(), info);
			Xunit.Assert.Contains("_global.addText | IDS_LOCATION_TITLE_1 | " + TextManager.getString("location_0_title"), game.Run("flash get_texts"));
			game.Run("flash setting_switched music off");
			// The switch writes straight into the save's music flag.
			Xunit.Assert.False(SaveManager.instance.settingsMusic);
			Xunit.Assert.Contains("[sound] ButtonPress", game.Run("flash play_sound Sound.ButtonPress"));
		}
	}

	[Fact]
	public void SecondStartReadsTheSaveTheFirstWrote()
	{
		using (Game game = Game.Menu())
		{
			game.Run("flash setting_switched sound off");
			int soft = SaveManager.instance.softCurrency + 250;
			SaveManager.instance.softCurrency = soft;
			// The save is written explicitly before Engine.Reset drops the in-memory state. The
			// restart then reads the file back, and the 250 extra cash and the sound switch must
			// both survive.
			SaveManager.instance.Save();
			Engine.Reset();
			game.Start();
			game.Run("wait 2");
			Xunit.Assert.Equal(soft, SaveManager.instance.softCurrency);
			Xunit.Assert.False(SaveManager.instance.settingsSound);
			// Reset makes a new save, which flags the first tutorial mission for loading again.
			SaveManager.instance.Reset();
			Xunit.Assert.True(SaveManager.instance.needToLoadFirstTutorialMission);
			// What is bought on a new save is gone after the next reset.
			game.Run("flash buy_weapon weapon_shotgun_01 3000 0");
			SaveManager.instance.Reset();
			Xunit.Assert.Null(SaveManager.inventory.GetItemByID("weapon_shotgun_01"));
			Xunit.Assert.Null(SaveManager.weaponInstances.GetItemByID("weapon_shotgun_01"));
		}
	}

	[Fact]
	public void ACorruptSaveIsReplacedByTheNextSave()
	{
		using (Game game = new Game())
		{
			// The save file in the working directory is overwritten with text that cannot be read
			// as a save. The first start must still run, and its Save replaces the file, so the
			// second start reads settingsSound back as false.
			System.IO.File.WriteAllText("modwarsniper_save.dat", "not a save");
			game.Start().Run("wait 1");
			SaveManager.instance.settingsSound = false;
			SaveManager.instance.Save();
			Engine.Reset();
			game.Start().Run("wait 1");
			Xunit.Assert.False(SaveManager.instance.settingsSound);
		}
	}

	[Fact]
	public void MissionsStayGroupedByChapterWithinTheirLocation()
	{
		using (new Game())
		{
			Assets.Register();
			Xunit.Assert.NotNull(Config.instance);
			// Clone keeps the edits off the document the package manager returns. The store
			// document is only read, so it is passed as is.
			XmlDocument settings = (XmlDocument)DLC_Manager.instance.GetPackageXML("modwarsniper_settings.xml").Clone();
			XmlDocument store = DLC_Manager.instance.GetPackageXML("modwarsniper_store.xml");
			// Moves the second and third chapter-1 missions of location_0 behind the chapter-2 ones: they must come
			// back beside the first.
			XmlNode list = settings.SelectSingleNode("modwarsniper_settings/mission_list");
			// not(@type) keeps to normal missions. The loop starts at 1, leaving the first in
			// place and appending each later one at the end of mission_list. For example,
			// chapter-1 A, B, C before chapter-2 D become A, D, B, C.
			XmlNodeList chapterOne = list.SelectNodes("mission[@location_id='location_0'][@chapter_index='1'][not(@type)]");
			for (int i = 1; i < chapterOne.Count; i++)
				list.AppendChild(list.RemoveChild(chapterOne[i]));
			// Parse is private and per instance, so reflection invokes it on the live Config with
			// the edited settings.
			typeof(Config).GetMethod("Parse", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(Config.instance, new object[] { settings, store });
			List<MissionData> missions = Config.instance.GetLocationMissions("location_0");
			// Each adjacent pair must be non-decreasing in chapter_index; in the example, B and C
			// must end up before D again.
			for (int i = 1; i < missions.Count; i++)
				Xunit.Assert.True(missions[i - 1].chapter_index <= missions[i].chapter_index);
			// An unknown location gives null, not an empty list.
			Xunit.Assert.Null(Config.instance.GetLocationMissions("location_9"));
		}
	}

	[Fact]
	public void DotDecimalsOfTheSettingsReadTheSameInACommaDecimalCulture()
	{
		// The culture is saved here and restored in finally, so a failed assertion cannot leave
		// the comma culture for later tests.
		CultureInfo culture = CultureInfo.CurrentCulture;
		try
		{
			using (new Game())
			{
				Assets.Register();
				Xunit.Assert.NotNull(Config.instance);
				XmlDocument settings = (XmlDocument)DLC_Manager.instance.GetPackageXML("modwarsniper_settings.xml").Clone();
				XmlDocument store = DLC_Manager.instance.GetPackageXML("modwarsniper_store.xml");
				// The city's second mission holds out for 90.5 s, with covers at half defence (a malformed health
				// coefficient keeps 1); a hit of 5.5 is the least that shows.
				XmlElement timed = (XmlElement)settings.SelectSingleNode("//mission[time_limit]");
				timed.SelectSingleNode("time_limit").Attributes["time"].Value = "90.5";
				foreach (string cover in new[] { "cover", "playerCover" })
				{
					XmlElement node = (XmlElement)timed.AppendChild(settings.CreateElement(cover));
					node.SetAttribute("name", "sandbags");
					node.SetAttribute("defenceCoeff", "0.5");
					// The trailing x makes the health value malformed in any culture, so 1 is
					// expected. Read with the current culture, "0.5" and "90.5" would not give 0.5
					// and 90.5 in de-DE, where the comma is the decimal separator.
					node.SetAttribute("healthCoeff", "1,5x");
				}
				((XmlElement)settings.SelectSingleNode("//player_hits_reactions")).SetAttribute("min_hit_damage_level", "5.5");
				// The switch happens only after the XML is built and just before Parse, so only
				// the parse runs under the comma culture.
				CultureInfo.CurrentCulture = new CultureInfo("de-DE");
				typeof(Config).GetMethod("Parse", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(Config.instance, new object[] { settings, store });
				// Index 1 is expected to be the mission the //mission[time_limit] query edited
				// above.
				MissionData mission = Config.instance.GetLocationMissions("location_1")[1];
				Xunit.Assert.Equal(90.5f, mission.TimeLimitValue);
				Xunit.Assert.Equal(new[] { 0.5f, 1f }, new[] { mission.covers[0].defenceCoeff, mission.covers[0].healthCoeff });
				PlayerCoverData playerCover = mission.getPlayerCoverDataByName("sandbags");
				Xunit.Assert.Equal(new[] { 0.5f, 1f }, new[] { playerCover.defenceCoeff, playerCover.healthCoeff });
				Xunit.Assert.Equal(5.5f, Config.playerHitsReactionData.m_min_hit_damage_level);
			}
		}
		finally
		{
			CultureInfo.CurrentCulture = culture;
		}
	}
}
