/*
 * Player inventory of item quantities, with purchase paths that charge soft and hard currency, log
 * analytics events and then add the item. AddItem does the granting: it merges with an existing
 * entry, caps outfit items at 100 and equips them, and registers a weapon instance the first time
 * a weapon is owned.
 */
using System;
using System.Xml;
using UnityEngine;
using AStats;


	public class Inventory : ItemCollection<InventoryItem>
	{
		public Inventory(XmlNode node) : base(node)
		{	}


	public void BuyItemWithPrice(string itemID, int itemQuantity, int priceSoft, int priceHard)
	{
		// This id is exempt only from the Sink analytics events; it is still charged and added.
		if (!itemID.Equals("weapon_sniper_rifle_01"))		// ignore p1 rifle 
		{
			if (priceHard > 0)
				Kontagent.LogEvent("Sink" , new string[]{"st1" , "Economy" , "st2" , "Gold" , "v" , "-" + priceHard ,"l",SaveManager.instance.currentChapter.number.ToString(),  "ABTestGroup", SaveManager.instance.ABgroup.ToString() });
			
			if (priceSoft > 0)
				Kontagent.LogEvent("Sink" , new string[]{"st1" , "Economy" , "st2" , "Cash" , "v" , "-" + priceSoft ,"l",SaveManager.instance.currentChapter.number.ToString(),  "ABTestGroup", SaveManager.instance.ABgroup.ToString() });
		}
		// Soft currency is taken from the save, and hard currency through GWalletHelper with a
		// debit reason and the item id.
		SaveManager.instance.softCurrency -= priceSoft;
		GWalletHelper.SubtractCurrency(priceHard, "DEBIT_IN_APP_PURCHASE", itemID);
		SaveManager.inventory.AddItem(itemID, itemQuantity);
		Logger.log("buy\t" + itemID + "\t" + priceSoft.ToString() + "\t" + priceHard.ToString());
		if (TutorialManager.enabled)
		GlobalManager.LogEvent("FC_BOUGHT_IN_TUTORIAL", itemID, SaveManager.instance.currentChapter.number, priceSoft + priceHard);
	}

	public void BuyStoreItemFromGameplay(StoreItem item)
	{
        SaveManager save = SaveManager.instance;

        // While either fake balance is positive, the purchase is paid from both fake balances, and
        // no Sink events are logged and no real currency is spent.
        if (save.fakeHardCurrency > 0 || save.fakeSoftCurrency > 0)    
        {
            save.fakeSoftCurrency -= item.PriceSoft;
            save.fakeHardCurrency -= item.PriceHard;
        }
        else
        {
            if (item.PriceHard > 0)
                Kontagent.LogEvent("Sink", new string[] { "st1", "Economy", "st2", "Gold", "v", "-" + item.PriceHard, "l", SaveManager.instance.currentChapter.number.ToString(), "ABTestGroup", SaveManager.instance.ABgroup.ToString() });

            if (item.PriceSoft > 0)
                Kontagent.LogEvent("Sink", new string[] { "st1", "Economy", "st2", "Cash", "v", "-" + item.PriceSoft, "l", SaveManager.instance.currentChapter.number.ToString(), "ABTestGroup", SaveManager.instance.ABgroup.ToString() });

            save.softCurrency -= item.PriceSoft;
            GWalletHelper.SubtractCurrency(item.PriceHard, "DEBIT_IN_APP_PURCHASE", item.ID);
        }

        SaveManager.inventory.AddItem(item.ID, item.Quantity);

        // Arcade missions log the price before the chapter; other missions log the chapter before
        // the price.
        if (SessionData.instance.missionType == MissionData.Type.Arcade)
        {
            string location = SessionData.instance.missionData.location_id + "  wave_" + EnemiesManager.Instance.CurrentWaveNumber;
            GlobalManager.LogEvent("FC_ARCADE_MODE_GAMEPLAY_ITEM_PURCHASED", item.ID, item.PriceHard + item.PriceSoft, SaveManager.instance.currentChapter.number);
        }
        else
        {
            GlobalManager.LogEvent("FC_GAMEPLAY_ITEM_PURCHASED", item.ID, SaveManager.instance.currentChapter.number, item.PriceHard + item.PriceSoft);
        }
        if (TutorialManager.enabled)
            GlobalManager.LogEvent("FC_BOUGHT_IN_TUTORIAL", item.ID, SaveManager.instance.currentChapter.number, item.PriceHard + item.PriceSoft);
	}
	
	public void AddItem(string id, int quantity)
	{
		// Negative quantities are ignored; a quantity of zero still creates an entry.
		if (quantity < 0)
		{
			return;
		}
		InventoryItem item = GetItemByID(id);
		if (item != null) 
		{
			item.Quantity += quantity;
		}
		else 
		{
			item = new InventoryItem(id, quantity);			
			Items.Add(item);
	   	}
		
	   	// Outfit items are capped at 100 and equipped on every add.
	   	if (Config.outfit.GetItemByID(id) != null)
	   	{
	   		item.Quantity = Mathf.Min(100, item.Quantity);
	   		SaveManager.backpack.EquipArmor(id);
	   	}
	
	   	// A weapon gets an instance only when none exists, so repeat purchases only raise the
	   	// count.
	   	if (Config.weaponsCollection.GetItemByID(id) != null 
	   		&& SaveManager.weaponInstances.GetItemByID(id) == null)
	   	{
	   		SaveManager.weaponInstances.AddWeapon(id);
	   	}
		
		SaveManager.instance.SetDirty();
	}



	}
