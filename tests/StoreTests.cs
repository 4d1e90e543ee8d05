/*
 * Runs the menu's store through its movie commands: buying, equipping and upgrading weapons,
 * buying packs and useables, and replacing weapon parts. Each test then checks the save, the
 * player-info line and the item lines the movie receives. StoreGame shows the menu and sets cash
 * to 5000, so every test starts from a known balance. Info builds the expected player-info prefix
 * from the current chapter and the two balances. Prices are read from balance changes; a 3000
 * shotgun leaves 2000.
 */
using UnityEngine;
using Xunit;

/// <summary>The menu's store: purchases with game currency, equipment and weapon parts, from the start.</summary>
public class StoreTests
{
	/// <summary>The menu, shown, with cash enough for the store's weapons.</summary>
	static Game StoreGame()
	{
		Game game = Game.Menu();
		game.Run("flash get_locations");
		SaveManager.instance.softCurrency = 5000;
		return game;
	}

	/// <summary>The movie's player info line with these gold and cash balances.</summary>
	static string Info(int hard, int soft)
	{
		// The chapter is read at call time, so the expected line follows the save's current
		// chapter. The trailing " |" stops the cash value from matching the start of a longer
		// number.
		return "_global.setPlayerInfo | " + SaveManager.instance.currentChapter.number + " | " + hard + " | " + soft + " |";
	}

	[Fact]
	public void BuyingEquippingAndUpgradingAWeaponLastsPastARestart()
	{
		using (Game game = StoreGame())
		{
			string store = game.Run("flash get_all_store_data");
			Xunit.Assert.Contains("_global.setStoreItem | packs | pack_starter | 1 | Starter Pack |", store);
			Xunit.Assert.EndsWith("_root.onAllStoreDataLoaded |", store.Trim());

			// The 3000 price comes out of the 5000 cash, leaving 2000, while the gold stays at its
			// starting 10.
			string bought = game.Run("flash buy_weapon weapon_shotgun_01 3000 0");
			Xunit.Assert.Equal(2000, SaveManager.instance.softCurrency);
			Xunit.Assert.NotNull(SaveManager.inventory.GetItemByID("weapon_shotgun_01"));
			Xunit.Assert.Contains("_global.setStoreItem | weapons | weapon_shotgun_01 | 1 | Shotgun | 1 | 0 | weapon_shotgun_01 |  |  |  | 2 | inventory |", bought);
			Xunit.Assert.Contains(Info(10, 2000), bought);

			// Slot 1 is the second weapon slot. The shotgun takes it, and the assault rifle that
			// was there goes back to the inventory.
			string equipped = game.Run("flash equip_weapon weapon_shotgun_01 1");
			Xunit.Assert.Contains("_global.setPlayerBackpack | weapon_sniper_rifle_01 | weapon_shotgun_01 | armor_01", equipped);
			Xunit.Assert.Contains("| weapon_assault_rifle_01 |  |  |  | 1 | inventory |", equipped);

			// The laser sight is paid in gold, through the wallet.
			Xunit.Assert.Contains(Info(5, 2000), game.Run("flash buy_upgrades weapon_shotgun_01 part_laser_01"));
			// The laser now shows as owned, priced at 5 gold, which matches the drop from 10 to 5
			// gold.
			Xunit.Assert.Contains("_root.setUpgradeProperties | part_laser_01 | inventory | Laser Sight | hc | 5", game.Run("flash get_weapon_data weapon_shotgun_01"));

			// After a 4 s wait and a reset, a fresh start must read back the balances, the shotgun
			// in the second slot, and its single part.
			game.Run("wait 4");
			Engine.Reset();
			game.Start();
			game.Run("wait 2");
			Xunit.Assert.Equal(2000, SaveManager.instance.softCurrency);
			Xunit.Assert.Equal(5, SaveManager.instance.hardCurrency);
			Xunit.Assert.Equal("weapon_shotgun_01", SaveManager.backpack.weapons[1].ID);
			Xunit.Assert.Equal(new[] { "part_laser_01" }, SaveManager.weaponInstances.getPartsIDsByWeaponID("weapon_shotgun_01"));
		}
	}

	[Fact]
	public void AWeaponEquippedIntoTheOtherSlotSwapsWithTheWeaponThere()
	{
		using (Game game = StoreGame())
		{
			// The sniper rifle is in slot 0, so equipping the assault rifle there swaps the two.
			// Single checks that the rifle is not duplicated in the backpack.
			string equipped = game.Run("flash equip_weapon weapon_assault_rifle_01 0");
			Xunit.Assert.Contains("_global.setPlayerBackpack | weapon_assault_rifle_01 | weapon_sniper_rifle_01 | armor_01", equipped);
			Xunit.Assert.Single(SaveManager.backpack.Items.FindAll(item => item.ID == "weapon_assault_rifle_01"));
		}
	}

	[Fact]
	public void APackAddsEachOfItsItemsOnWhatIsOwnedAndArmourStopsAtAHundred()
	{
		using (Game game = StoreGame())
		{
			SaveManager.backpack.armor.Quantity = 30;
			// The pack is bought twice at 10 gold each, taking the gold from 10 to -10. The second
			// buy's output is kept for the item and backpack lines.
			game.Run("flash buy_pack pack_starter 0 10");
			string again = game.Run("flash buy_pack pack_starter 0 10");
			// The pack: 3 medkits, 2 airstrikes and heavy armour at 100, on 3 medkits, 2 airstrikes and a vest at 30.
			Xunit.Assert.Equal(9, SaveManager.backpack.GetItemByID("medikit_01").Quantity);
			Xunit.Assert.Equal(6, SaveManager.backpack.GetItemByID("airstrike_02").Quantity);
			Xunit.Assert.Equal("armor_02", SaveManager.backpack.armor.ID);
			Xunit.Assert.Equal(100, SaveManager.backpack.armor.Quantity);
			Xunit.Assert.Equal(30, SaveManager.inventory.GetItemByID("armor_01").Quantity);
			Xunit.Assert.Contains("_global.setStoreItem | equip | armor_02 | 100 | Heavy Armor | 2 | 100% |", again);
			Xunit.Assert.Contains("_global.setPlayerBackpack | weapon_sniper_rifle_01 | weapon_assault_rifle_01 | armor_02", again);
			Xunit.Assert.Equal(-10, SaveManager.instance.hardCurrency);

			// A useable bought in the store shows its count; a negative quantity adds nothing.
			Xunit.Assert.Contains("_global.setStoreItem | equip | airstrike_01 | 1 | Light Airstrike | 0 | 1 |", game.Run("flash buy_equip airstrike_01 1 0 3"));
			SaveManager.inventory.AddItem("airstrike_01", -1);
			Xunit.Assert.Equal(1, SaveManager.inventory.GetItemByID("airstrike_01").Quantity);
		}
	}

	[Fact]
	public void APartTakesThePlaceOfThePartOfItsType()
	{
		using (Game game = StoreGame())
		{
			// The sniper rifle starts with the first scope.
			game.Run("flash buy_upgrades weapon_sniper_rifle_01 part_scope_02 part_silencer_01 part_scope_02");
			Xunit.Assert.Equal(new[] { "part_scope_02", "part_silencer_01" }, SaveManager.weaponInstances.getPartsIDsByWeaponID("weapon_sniper_rifle_01"));
			Xunit.Assert.Equal(5000 - 1200 - 800 - 1200, SaveManager.instance.softCurrency);
			string page = game.Run("flash get_weapon_data weapon_sniper_rifle_01");
			// The replaced first scope is listed back in the store at its 500 cash price, not in
			// the inventory.
			Xunit.Assert.Contains("_root.setUpgradeProperties | part_scope_01 | store | Scope | sc | 500", page);
			Xunit.Assert.Contains("_root.setUpgradeProperties | part_scope_02 | inventory | Long Range Scope | sc | 1200", page);
		}
	}
}
