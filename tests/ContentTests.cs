/*
 * Checks that content downloaded from a server is applied, cached and rejected correctly, by
 * running a Python stub content server as a child process and routing the game's web requests to
 * it through the http_proxy environment variable. ContentServer owns a fresh temp folder, Put
 * writes files under it by relative path, and PutStore writes a modified store package together
 * with an index that names it with an MD5. Each test creates the server before the game starts, so
 * the proxy is already set when the game fetches content. Dispose kills the process, clears the
 * proxy and deletes the folder, while Stop alone leaves the proxy naming a silent port.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;
using Xunit;

/// <summary>The content server stand-in on a free loopback port, serving a new folder; http_proxy points WWW at it.</summary>
sealed class ContentServer : IDisposable
{
	/// <summary>
	/// Prefix under Root where PutStore writes the store package and its index; the forced-upgrade
	/// test uses Put with a different prefix.
	/// </summary>
	public const string Configs = "content-stage.example/configs_v2/3.0.3/stage_android/";
	/// <summary>
	/// A GUID in "N" format (32 hex digits without dashes) gives each instance its own folder,
	/// which Dispose deletes recursively.
	/// </summary>
	public readonly string Root = Path.Combine(Path.GetTempPath(), "content-" + Guid.NewGuid().ToString("N"));
	readonly Process process;

	public ContentServer()
	{
		string repo = AppContext.BaseDirectory;
		// Walks up from the test binaries' folder until an ancestor holds the stub script, so the
		// script must lie in some ancestor folder.
		while (!File.Exists(Path.Combine(repo, "stubs/Servers/content_server.py")))
			repo = Path.GetDirectoryName(repo);
		Directory.CreateDirectory(Root);
		// Standard output is redirected so the constructor can read the line in which the script
		// announces its port.
		ProcessStartInfo start = new ProcessStartInfo("python3") { RedirectStandardOutput = true };
		// Port 0 lets the operating system pick a free port.
		foreach (string arg in new[] { Path.Combine(repo, "stubs/Servers/content_server.py"), "--port", "0", "--root", Root })
			start.ArgumentList.Add(arg);
		process = Process.Start(start);
		Environment.SetEnvironmentVariable("http_proxy", "http://" + process.StandardOutput.ReadLine().Substring("listening on ".Length));
	}

	public void Put(string path, byte[] data)
	{
		// Creates the intermediate folders first, since paths such as Configs have several
		// segments.
		Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(Root, path)));
		File.WriteAllBytes(Path.Combine(Root, path), data);
	}

	/// <summary>Serves the default store package with one text replaced, named in the index with its MD5 (or a wrong one).</summary>
	public byte[] PutStore(string from, string to, bool rightMd5 = true)
	{
		// Decrypts the shipped store, replaces every occurrence of from with to, and serves the
		// result as plain UTF-8 bytes.
		byte[] store = Encoding.UTF8.GetBytes(Encoding.UTF8.GetString(DLC_Manager.DecryptBytes(
			File.ReadAllBytes(Path.Combine(Application.dataPath, "StreamingAssets/modwarsniper_store.xml")))).Replace(from, to));
		Put(Configs + "modwarsniper_store.xml", store);
		// The hash covers exactly the served bytes, in lowercase hex; the other choice is 32 '0'
		// characters, the same length as a real digest.
		string md5 = rightMd5 ? Convert.ToHexString(MD5.HashData(store)).ToLowerInvariant() : new string('0', 32);
		Put(Configs + "server_content.xml", Encoding.UTF8.GetBytes("<server_content><package name=\"modwarsniper_store.xml\" md5=\"" + md5 + "\"/></server_content>"));
		// Returned so a test can compare it with the copy the game caches.
		return store;
	}

	/// <summary>Stops the server; http_proxy still names its port, where nothing answers now.</summary>
	public void Stop()
	{
		if (!process.HasExited)
			process.Kill();
		// Waits in both cases, so the process has ended before the caller goes on.
		process.WaitForExit();
	}

	public void Dispose()
	{
		Stop();
		// Null removes the variable.
		Environment.SetEnvironmentVariable("http_proxy", null);
		Directory.Delete(Root, true);
	}
}

public class ContentTests
{
	/// <summary>
	/// Ends at the opening quote of the rifle's soft price, so appending e.g. 1500 and a quote
	/// matches that one attribute only.
	/// </summary>
	const string RiflePrice = "id=\"weapon_assault_rifle_01\" name=\"weapon_assault_rifle_01_name\" image=\"weapon_assault_rifle_01\" price_soft=\"";
	const string CachedStore = "dlc_cache/modwarsniper_store.xml";

	static string RifleInStore(Game game)
	{
		// Returns the first output line for the rifle's setStoreItem call, or null if there is
		// none.
		return Array.Find(game.Run("flash get_all_store_data").Split('\n'), line => line.Contains("setStoreItem | weapons | weapon_assault_rifle_01 |"));
	}

	[Fact]
	public void ServerStorePriceIsAppliedCachedAndUsedOfflineOnTheNextStart()
	{
		using (ContentServer server = new ContentServer())
		{
			byte[] store = server.PutStore(RiflePrice + "1500\"", RiflePrice + "1234\"");
			using (Game game = Game.Menu())
			{
				Xunit.Assert.Contains("| 1234 |", RifleInStore(game));
				Xunit.Assert.Equal("server", DLC_Manager.instance.CurrentConfigAlias);
				// The cached file, once decrypted, must equal the served bytes exactly.
				Xunit.Assert.Equal(store, DLC_Manager.DecryptBytes(File.ReadAllBytes(Path.Combine(game.Folder, CachedStore))));

				// With the server stopped and the engine reset, the restart cannot download, so
				// the price 1234 can only come from the cache.
				server.Stop();
				Engine.Reset();
				game.Start();
				game.Run("wait 2");
				Xunit.Assert.Contains("| 1234 |", RifleInStore(game));
				Application.LoadLevel("dlc_test_scene");
				string shown = game.Run("frames 2");
				Xunit.Assert.Contains("[label] initialized: True, config: server", shown);
				Xunit.Assert.Contains("[label] active version status: ST_CACHED", shown);
			}
		}
	}

	[Theory]
	[InlineData(false, RiflePrice + "1500\"", RiflePrice + "1234\"")]              // wrong MD5: the download is not taken
	[InlineData(true, "intervalMinutes=\"1440\"", "intervalMinutes=\"daily\"")]   // Config can't parse it: back to the default set
	public void ServerStoreThatFailsItsChecksLeavesTheDefaultSet(bool rightMd5, string from, string to)
	{
		using (ContentServer server = new ContentServer())
		{
			server.PutStore(from, to, rightMd5);
			using (Game game = Game.Menu())
			{
				Xunit.Assert.Contains("| 1500 |", RifleInStore(game));
				// The "Applied" line appears only in the right-MD5 case; that download is still
				// dropped afterwards.
				Xunit.Assert.Equal(rightMd5, game.Output.Contains("Applied server version for modwarsniper_store.xml"));
				Xunit.Assert.Equal("default", DLC_Manager.instance.CurrentConfigAlias);
				// Falling back to the default set leaves no cache file behind.
				Xunit.Assert.False(File.Exists(Path.Combine(game.Folder, CachedStore)));
			}
		}
	}

	[Fact]
	public void ForcedUpgradeNamingThisVersionShowsTheMessageBoxWithTheUpgradeUrl()
	{
		using (ContentServer server = new ContentServer())
		{
			server.Put("staging.example/forced_upgrade/stage_test/fu_data_android.xml", Encoding.UTF8.GetBytes(
				"<forced_upgrade><obsolete_version version=\"3.0.3\" upgrade_url=\"http://127.0.0.1/upgrade\" must_quit=\"false\"/></forced_upgrade>"));
			using (Game game = Game.Menu())
			{
				// The first visible menu shows the level-up after the tutorial (saved); the next start shows the box.
				game.Run("flash get_locations", "wait 4");
				Engine.Reset();
				game.Start();
				game.Run("wait 2");
				// Polls at most 500 times with 10 ms sleeps (about 5 s of real time), because the
				// download finishes in real time rather than in frames.
				for (int i = 0; i < 500 && !DLC_ForcedUpgrade.instance.NeedToShowForcedUpgrade; i++)
				{
					System.Threading.Thread.Sleep(10);
					game.Run("frames 1");
				}
				Xunit.Assert.Contains("_global.runMessageBox | UPDATE REQUIRED", game.Run("flash get_locations"));
				// Pressing button 1 of the forcedupgrade box opens the upgrade URL.
				Xunit.Assert.Contains("[url] http://127.0.0.1/upgrade", game.Run("flash message_box_button_pressed 1 forcedupgrade"));
			}
		}
	}
}
