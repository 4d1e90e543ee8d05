/*
 * Tests the daily bonus, the daily deal and the SNTP test scene, all of which depend on a trusted
 * time fetched over SNTP. SntpResponder is an xUnit class fixture shared by every test in
 * DailyTests; it starts a Python SNTP stub on a free port, points SNTPClient.DefaultPort at it and
 * restores the earlier port on dispose. xUnit builds a new DailyTests instance for each test, so
 * the constructor puts the responder's port back after tests that switched to a DeadPort. MenuGame
 * prepares a save, passes the tutorial and starts the menu, and RunUntil steps frames while real
 * time passes until the SNTP answer arrives. Fields splits a logged invoke into its " | " fields,
 * which the tests read by position.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using DaveyM69.Components;
using UnityEngine;
using Xunit;

/// <summary>The SNTP responder of stubs/Servers on a free loopback port, with the game's SNTP client pointed at it.</summary>
public sealed class SntpResponder : IDisposable
{
	readonly Process process;
	/// <summary>
	/// Field initializers run before the constructor body, so this holds the port that was in use
	/// before the constructor replaces it.
	/// </summary>
	readonly int previousPort = SNTPClient.DefaultPort;
	public readonly int Port;

	public SntpResponder()
	{
		string dir = AppContext.BaseDirectory;
		while (!File.Exists(Path.Combine(dir, "stubs", "Servers", "sntp_server.py")))
			dir = Path.GetDirectoryName(dir);
		ProcessStartInfo start = new ProcessStartInfo("python3") { RedirectStandardOutput = true };
		start.ArgumentList.Add(Path.Combine(dir, "stubs", "Servers", "sntp_server.py"));
		start.ArgumentList.Add("--port");
		start.ArgumentList.Add("0");
		process = Process.Start(start);
		string line = process.StandardOutput.ReadLine(); // listening on 127.0.0.1:PORT
		Port = int.Parse(line.Substring(line.LastIndexOf(':') + 1));
		SNTPClient.DefaultPort = Port;
	}

	/// <summary>A loopback port nothing answers on.</summary>
	public static int DeadPort()
	{
		// Binding to port 0 gets a free port from the OS; the socket closes on return, so nothing
		// is bound to that port afterwards.
		using (UdpClient udp = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
			return ((IPEndPoint)udp.Client.LocalEndPoint).Port;
	}

	public void Dispose()
	{
		SNTPClient.DefaultPort = previousPort;
		process.Kill();
		process.Dispose();
	}
}

public class DailyTests : IClassFixture<SntpResponder>
{
	readonly SntpResponder responder;

	public DailyTests(SntpResponder responder)
	{
		this.responder = responder;
		// Reset for every test, because some tests switch DefaultPort to a dead port.
		SNTPClient.DefaultPort = responder.Port;
	}

	/// <summary>Runs frames while real time passes (the SNTP answer comes on its own thread) until done.</summary>
	static string RunUntil(Game game, Func<string, bool> done)
	{
		string printed = "";
		// At most 500 rounds of a 10 ms sleep plus one frame; done sees all output so far, and the
		// method returns after the limit either way, so callers check the outcome themselves.
		for (int i = 0; i < 500 && !done(printed); i++)
		{
			Thread.Sleep(10);
			printed += game.Run("frames 1");
		}
		return printed;
	}

	/// <summary>The menu on a passed-tutorial save that prepare writes to first, once the true time has come.</summary>
	static Game MenuGame(Action prepare, bool awaitTrueTime = true)
	{
		Game game = new Game();
		Assets.Register();
		// Runs after Assets.Register and before game.Start, so its writes to SaveManager are in
		// place when the game starts.
		prepare();
		Game.PassTutorial();
		game.Start();
		game.Run("wait 2");
		// With awaitTrueTime false the predicate is true at once and no frames run; otherwise
		// waits until TrustedLocalTime leaves DateTime.MinValue.
		RunUntil(game, printed => !awaitTrueTime || DailyBonus.TrustedLocalTime != DateTime.MinValue);
		return game;
	}

	static void SaveBonus(int daysAgo, int streak)
	{
		// Stored as "date;streak", with the date in the current culture's format; e.g.
		// SaveBonus(1, 1) saves yesterday with streak 1, which the next check turns into day 2.
		SaveManager.instance.SetValue<string>("dailyBonus_saveData", DateTime.Now.AddDays(-daysAgo).ToString() + ";" + streak);
	}

	static string[] Fields(string printed, string route)
	{
		foreach (string line in printed.Split('\n'))
			if (line.StartsWith("[invoke] " + route + " | "))
				return line.Trim().Split(" | ");
		return null;
	}

	[Fact]
	public void NewDayBonusIsShownAndPaidOnce()
	{
		using (Game game = MenuGame(() => SaveBonus(1, 1)))
		{
			int soft = SaveManager.instance.softCurrency;
			Xunit.Assert.Contains("_global.runDailyBonus | 2 | Day 1 | Day 2 | Day 3 | Day 4 | Day 5 | Daily bonus | 300 | daily_sc | soft",
				game.Run("flash check_daily_bonus"));
			Xunit.Assert.Equal(soft + 300, SaveManager.instance.softCurrency);
			// A second check in the same session shows nothing and pays nothing.
			Xunit.Assert.DoesNotContain("runDailyBonus", game.Run("flash check_daily_bonus"));
			Xunit.Assert.Equal(soft + 300, SaveManager.instance.softCurrency);
		}
	}

	// The first check ever and a second check the same day pay nothing; the next day extends the streak, a longer
	// gap restarts it; the day shown loops every 15 days. The save then holds today and the streak. daysAgo -1: no
	// bonus saved yet; shownDay 0: no bonus shown.
	[Theory]
	[InlineData(-1, 0, 0, 0)]
	[InlineData(0, 3, 0, 3)]
	[InlineData(3, 3, 1, 1)]
	[InlineData(1, 15, 1, 16)]
	public void StreakRules(int daysAgo, int streak, int shownDay, int savedStreak)
	{
		using (Game game = MenuGame(() => { if (daysAgo >= 0) SaveBonus(daysAgo, streak); }))
		{
			string[] shown = Fields(game.Run("flash check_daily_bonus"), "_global.runDailyBonus");
			// A null line counts as day 0; e.g. daysAgo 1 with streak 15 saves 16 and shows day 1.
			Xunit.Assert.Equal(shownDay, shown == null ? 0 : int.Parse(shown[1]));
			string[] saved = SaveManager.instance.GetValue<string>("dailyBonus_saveData", "").Split(';');
			// The saved date is today in every case, even when nothing is paid.
			Xunit.Assert.Equal(DateTime.Today, DateTime.Parse(saved[0]).Date);
			Xunit.Assert.Equal(savedStreak.ToString(), saved[1]);
		}
	}

	[Fact]
	public void WithoutTrueTimeNoBonusUntilARetryGetsIt()
	{
		// Set before the game starts, so the first SNTP request gets no answer.
		SNTPClient.DefaultPort = SntpResponder.DeadPort();
		using (Game game = MenuGame(() => SaveBonus(1, 1), false))
		{
			Xunit.Assert.Equal(DateTime.MinValue, DailyBonus.TrustedLocalTime);
			Xunit.Assert.DoesNotContain("runDailyBonus", game.Run("flash check_daily_bonus"));
			// Restoring the port and waiting gives the game time to retry and reach the responder.
			SNTPClient.DefaultPort = responder.Port;
			game.Run("wait 3");
			RunUntil(game, printed => DailyBonus.TrustedLocalTime != DateTime.MinValue);
			Xunit.Assert.Contains("_global.runDailyBonus | 2 |", game.Run("flash check_daily_bonus"));
		}
	}

	[Fact]
	public void TestButtonShowsTheDaysInTurnAndPaysEachKind()
	{
		using (Game game = MenuGame(() => { }))
		{
			HashSet<string> kinds = new HashSet<string>();
			// Sixteen presses cover a full 15-day cycle plus one wrap: day 16 expects (16 - 1) %
			// 15 + 1 = 1.
			for (int day = 1; day <= 16; day++)
			{
				int soft = SaveManager.instance.softCurrency, hard = SaveManager.instance.hardCurrency;
				string[] shown = Fields(game.Run("flash on_daily_bonus_test_buton"), "_global.runDailyBonus");
				Xunit.Assert.Equal((day - 1) % 15 + 1, int.Parse(shown[1]));
				string kind = shown[10];
				kinds.Add(kind);
				// Only the currency that matches the kind changes, by the amount in field 8.
				Xunit.Assert.Equal(kind == "soft" ? int.Parse(shown[8]) : 0, SaveManager.instance.softCurrency - soft);
				Xunit.Assert.Equal(kind == "hard" ? int.Parse(shown[8]) : 0, SaveManager.instance.hardCurrency - hard);
				if (kind == "useable" || kind == "weapon")
					Xunit.Assert.NotNull(SaveManager.inventory.GetItemByID(shown[9]));
			}
			// Every kind seen must be soft, hard or useable.
			Xunit.Assert.Subset(kinds, new HashSet<string> { "soft", "hard", "useable" });
		}
	}

	[Fact]
	public void DailyDealRunsAfterItsIntervalAndCanBeBought()
	{
		using (Game game = MenuGame(() => SaveManager.instance.softCurrency = 5000))
		{
			// The menu, now visible, moves the player past chapter 1: the deal clock starts now.
			game.Run("flash get_locations");
			Xunit.Assert.DoesNotContain("runDailyDeal", game.Run("flash check_daily_bonus"));
			// Back-dates the last deal one minute beyond the configured interval, so the next
			// check starts a deal.
			SaveManager.instance.lastDailyDealTime = DateTime.Now.AddMinutes(-Config.dailyDeal.intervalMinutes - 1);
			Xunit.Assert.Contains("_global.runDailyDeal | weapon_shotgun_01 | 1 | ", game.Run("flash check_daily_bonus"));
			Xunit.Assert.True(DailyDeal.Running);
			// Before buying, the item is offered to buy at 2000, the price charged below.
			Xunit.Assert.Contains("| 2 | buy | 2000 | 0 | 3000 | 0 |", game.Run("flash update_store_item weapon_shotgun_01"));
			int soft = SaveManager.instance.softCurrency;
			game.Run("flash buy_weapon weapon_shotgun_01 2000 0");
			Xunit.Assert.Equal(soft - 2000, SaveManager.instance.softCurrency);
			// After the purchase the item is in the inventory and the deal has stopped running.
			Xunit.Assert.Contains("| 2 | inventory | 3000 | 0 | 0 | 0 |", game.Run("flash update_store_item weapon_shotgun_01"));
			Xunit.Assert.False(DailyDeal.Running);
		}
	}

	[Fact]
	public void DealMovesOnANewDaySkippingOwnedWeapons()
	{
		using (Game game = MenuGame(() =>
		{
			SaveManager.instance.SetValue<int>("current_chapter_index", 2);
			SaveManager.instance.SetValue<bool>("dailyDealStarted", true);
			SaveManager.instance.SetValue<int>("currentDailyDealIndex", 2);
			SaveManager.instance.lastDailyDealTime = DateTime.Now.AddDays(-1);
			// Starts a deal a day ago at index 2 with the shotgun already owned; the next check
			// must move past owned weapons.
			SaveManager.inventory.AddItem("weapon_shotgun_01", 1);
		}))
		{
			Xunit.Assert.Contains("_global.runDailyDeal | medikit_01 | 3 | ", game.Run("flash check_daily_bonus"));
			Xunit.Assert.Equal("1", SaveManager.instance.GetValue<int>("currentDailyDealIndex", 0));
		}
	}

	[Fact]
	public void SntpSceneShowsTheServerTimeOrTheFailureValue()
	{
		using (Game game = new Game().Start("sntp_test_scene"))
		{
			const string label = "[label] server based true local time: ";
			game.Run("click GetNow");
			string printed = RunUntil(game, p => p.Contains(label));
			int at = printed.IndexOf(label) + label.Length;
			// Reads the label's text up to the end of its line and parses it as a date, which must
			// be within 5 s either way of the local clock.
			DateTime shown = DateTime.Parse(printed.Substring(at, printed.IndexOf('\n', at) - at));
			Xunit.Assert.InRange((DateTime.Now - shown).TotalSeconds, -5, 5);
			SNTPClient.DefaultPort = SntpResponder.DeadPort();
			game.Run("click GetNow");
			// RunUntil collects only output printed after it starts, so the label it finds comes
			// from the second click, which shows DateTime.MinValue in the current culture's
			// format.
			Xunit.Assert.Contains(label + DateTime.MinValue, RunUntil(game, p => p.Contains(label)));
		}
	}
}
