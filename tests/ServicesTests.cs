/*
 * Drives the game from its start through the bank, in-app purchase, Facebook and ad flows, and
 * checks both the movie's output lines and the save afterwards. Each test sets the purchase and ad
 * plug-ins' static test switches before starting a game. Those switches outlive a test, so Dispose
 * puts each back and logs out of Facebook. The product list a test sets decides two things: which
 * bank items get a product index and which show -1, and whether a buy pays or fails. With answers
 * switched off, a buy ends only on the configured timeout.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;
using Facebook = Zenmetor.Plugins.ASocial.Facebook;

/// <summary>Bank and in-app purchase, Facebook and ads, from the start.</summary>
public class ServicesTests : IDisposable
{
	const string FailBox = "_global.runMessageBox | PURCHASE FAILED";

	/// <summary>The plug-in stand-ins keep their state in statics: each test leaves them as it found them.</summary>
	public void Dispose()
	{
		// xUnit disposes the class instance after each of its tests, pass or fail, so these resets
		// run between every pair of tests.
		CInAppPurchase.TestSetAvailableProducts();
		CInAppPurchase.TestMakePurchasesPay(false);
		CInAppPurchase.TestNoAnswers = false;
		AAds.Tapjoy.Points = 0;
		// Logout only when a session is open; the login test leaves one open, and the other tests
		// never log in.
		if (Facebook.IsLoggedIn())
			Facebook.Logout();
		GarvaNixNetworkTests.Suspend();
	}

	/// <summary>The last setStoreItem line the movie got for a bank item.</summary>
	static string BankLine(string output, string id)
	{
		// Last is used so that if an item is printed more than once, the newest line counts. The
		// trailing " |" stops an id from also matching a longer id that begins with it. If no line
		// matches, Last throws and the test fails.
		return output.Split('\n').Last(l => l.Contains("_global.setStoreItem | bank | " + id + " |"));
	}

	[Fact]
	public void BankListsTheProductsTheStoreHasAndAnUnpaidPurchaseFails()
	{
		// Only hc_20 is listed. The assertions below expect android_iap_hc_01 to carry index 0 and
		// android_iap_hc_02, whose product is not in the list, to carry -1.
		CInAppPurchase.TestSetAvailableProducts("hc_20");
		using (Game game = new Game().Start("menu"))
		{
			string bank = game.Run("frames 2", "flash request_bank_items", "frames 2");
			Xunit.Assert.Contains("| iap | 0 |", BankLine(bank, "android_iap_hc_01"));
			Xunit.Assert.Contains("| iap | -1 |", BankLine(bank, "android_iap_hc_02"));
			Xunit.Assert.Contains("_root.reloadBankContainer", bank);

			int hard = SaveManager.instance.hardCurrency;
			// Purchases are not set to pay here, so even a listed product fails. The failure line
			// carries st1 and the product id, and the hard currency must be unchanged.
			string buy = game.Run("flash panel_action android_iap_hc_01 iap buy", "frames 2");
			Xunit.Assert.Contains("[billing] buy hc_20 -> failed", buy);
			Xunit.Assert.Contains(FailBox, buy);
			Xunit.Assert.Contains("FC_IAP_PURCHASE_FAILED st1 hc_20", buy);
			Xunit.Assert.Equal(hard, SaveManager.instance.hardCurrency);
			// The wallet's gold button tries to buy vip_1, which fails the same way.
			string vip = game.Run("flash gWallet_gold", "frames 2");
			Xunit.Assert.Contains("[billing] buy vip_1 -> failed", vip);
			Xunit.Assert.Contains(FailBox, vip);
			// armor_02 costs more gold than the player has: the pack the store has is offered, nothing to upgrade to.
			Xunit.Assert.Contains("_root.setIapsForItem | android_iap_hc_01 | \n", game.Run("flash request_iaps_for_item armor_02 100", "frames 2"));
		}
	}

	[Fact]
	public void AProductTheStoreDoesNotHaveNeverPaysWhileOneItHasDoes()
	{
		// Purchases now pay, but hc_01's product hc_20 is not listed, so its buy still fails.
		// sc_01 maps to the listed sc_2000, so its buy pays and adds exactly 2000 cash.
		CInAppPurchase.TestMakePurchasesPay(true);
		CInAppPurchase.TestSetAvailableProducts("sc_2000");
		using (Game game = new Game().Start("menu"))
		{
			int hard = SaveManager.instance.hardCurrency, soft = SaveManager.instance.softCurrency;
			string missing = game.Run("frames 2", "flash panel_action android_iap_hc_01 iap buy", "frames 2");
			Xunit.Assert.Contains(FailBox, missing);
			Xunit.Assert.Equal(hard, SaveManager.instance.hardCurrency);

			string paid = game.Run("flash panel_action android_iap_sc_01 iap buy", "frames 2");
			Xunit.Assert.DoesNotContain(FailBox, paid);
			Xunit.Assert.Contains("| purchase_success", paid);
			Xunit.Assert.Equal(soft + 2000, SaveManager.instance.softCurrency);
		}
	}

	[Fact]
	public void APurchaseTheStoreNeverAnswersTimesOut()
	{
		// With no answers the buy hangs. The test first checks one second short of
		// iap_request_timeout_sec: no failure box, and IAPBuyProductComplete still false. Two more
		// seconds pass the timeout, by which point the waiting indicator is off and the box shows.
		// With a 10 s timeout, the checks fall at 9 s and 11 s.
		CInAppPurchase.TestNoAnswers = true;
		using (Game game = new Game().Start("menu"))
		{
			float timeout = Config.commonSettings.iap_request_timeout_sec;
			Xunit.Assert.DoesNotContain(FailBox, game.Run("flash panel_action android_iap_hc_01 iap buy", "wait " + (timeout - 1)));
			Xunit.Assert.False(GlobalManager.instance.IAPBuyProductComplete);
			string end = game.Run("wait 2");
			Xunit.Assert.Contains("_global.enableWaiting | false", end);
			Xunit.Assert.Contains(FailBox, end);
		}
	}

	[Fact]
	public void IapTestSceneMarksTheProductsTheStoreReturned()
	{
		CInAppPurchase.TestSetAvailableProducts("sc_2000");
		using (Game game = new Game().Start("iap_test_scene"))
		{
			// The item lines are read from game.Output, the whole run's output. Only sc_2000's
			// item must be marked AVAILABLE; hc_20's must not be.
			string shown = game.Run("frames 1", "click REQUEST PRODUCT DATA", "frames 2");
			Xunit.Assert.Contains("request product data complete: True", shown);
			Xunit.Assert.Contains("Item ID=android_iap_sc_01 product=sc_2000 rwd.sc=2000 rwd.hc=0 - AVAILABLE", game.Output);
			Xunit.Assert.DoesNotContain("product=hc_20 rwd.sc=0 rwd.hc=20 - AVAILABLE", game.Output);
		}
	}

	[Fact]
	public void FacebookLoginPaysOnceAndThePostAndRequestAreSent()
	{
		using (Game game = new Game().Start("menu"))
		{
			// fb_login_hc_reward is paid on the first login only. A second press of the same
			// button must leave the gold where the first left it.
			int hard = SaveManager.instance.hardCurrency;
			game.Run("frames 2", "flash facebook_map_button", "frames 2");
			Xunit.Assert.True(Facebook.IsLoggedIn());
			Xunit.Assert.Equal(hard + Config.commonSettings.fb_login_hc_reward, SaveManager.instance.hardCurrency);
			game.Run("flash facebook_map_button", "frames 2");
			Xunit.Assert.Equal(hard + Config.commonSettings.fb_login_hc_reward, SaveManager.instance.hardCurrency);

			game.Run("flash facebook_share_positive");
			// Sent records each outgoing call as a string, and Last is the newest. The post starts
			// with the boast link and its description text; the friends request ends with the
			// notification text.
			Xunit.Assert.StartsWith("post " + Config.commonSettings.fb_boast_level_link + " | " + TextManager.getString("fb_boast_level_description"), Facebook.Sent.Last());
			game.Run("flash facebook_friends_button");
			Xunit.Assert.EndsWith(" | " + TextManager.getString("fb_challenge_friends_notification"), Facebook.Sent.Last());
		}
	}

	[Fact]
	public void FacebookTestSceneButtonsLogInPostAndRequest()
	{
		using (Game game = new Game().Start("facebook_test_sandbox"))
		{
			string shown = game.Run("frames 1", "click Login", "click Share (post to wall)", "click SendRequestToFriend");
			Xunit.Assert.Contains("[label] Facebook login status: LOGGED IN", shown);
			Xunit.Assert.Contains("[facebook] post " + Config.commonSettings.fb_boast_level_link, shown);
			// The request text is fb_challenge_friends_message formatted with the two arguments
			// the test expects the scene to pass.
			Xunit.Assert.Contains("[facebook] request " + string.Format(TextManager.getString("fb_challenge_friends_message"), "XXX", "XXXXXXXX"), shown);
			Xunit.Assert.Contains("[facebook] logged out", game.Run("click Logout !"));
		}
	}

	[Fact]
	public void AdCountersSavedInPrefsShowTheAdsWhenDue()
	{
		using (Game game = new Game())
		{
			// The tutorial pass and both prefs are written before Start, so the launch reads them.
			// With FADsF at 8, the full-screen ad shows and FADsF is back at 0. With iPC at 1, the
			// prestitial shows on the first map request and iPC drops to 0.
			Game.PassTutorial();
			PlayerPrefs.SetInt("FADsF", 8);
			PlayerPrefs.SetInt("iPC", 1);
			game.Start();
			game.Run("wait 2");
			Xunit.Assert.Contains("[ads] tapjoy full screen ad", game.Output);
			Xunit.Assert.Equal(0, PlayerPrefs.GetInt("FADsF", -1));

			// The menu becomes visible on the second launch: the prestitial.
			Xunit.Assert.Contains("[ads] custom show prestitial", game.Run("flash get_locations"));
			Xunit.Assert.Equal(0, PlayerPrefs.GetInt("iPC", -1));
			Xunit.Assert.Contains("[ads] banner show", game.Run("flash enable_map 1"));
			Xunit.Assert.Contains("[ads] banner hide", game.Run("flash enable_map 0"));
			// Opening the store shows an ad and sets FADsSF to 1.
			Xunit.Assert.Contains("[ads] playhaven store_launch", game.Run("flash on_open_store store", "wait 1"));
			Xunit.Assert.Equal(1, PlayerPrefs.GetInt("FADsSF", -1));
			Xunit.Assert.Contains("[ads] tapjoy offer wall", game.Run("flash get_free_gold"));
			Xunit.Assert.Contains("[ads] playhaven more_games (blocking)", game.Run("flash get_more_games"));

			int balance = GWalletHelper.GetBalance();
			// Points found on the ad plug-in are moved into the wallet within two frames, and the
			// plug-in's count is zeroed. The balance therefore rises by exactly the 5 set here.
			AAds.Tapjoy.Points = 5;
			game.Run("frames 2");
			Xunit.Assert.Equal(balance + 5, GWalletHelper.GetBalance());
			Xunit.Assert.Equal(0, AAds.Tapjoy.Points);
			// Back from the background, the featured-ad launch counter advances.
			game.Run("pause on", "pause off");
			Xunit.Assert.Equal(1, PlayerPrefs.GetInt("FADsF", -1));
		}
	}
}
