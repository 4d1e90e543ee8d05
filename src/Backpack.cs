using System;
using System.Collections.Generic;
using System.Xml;
using LitJson;


//BEGIN BACKPACK
//--------------- 
public class Backpack : ItemCollection<InventoryItem> {

	public Backpack(XmlNode node, Inventory inventory){
		this.Parse(node, inventory);
	}

	public InventoryItem armor {
		get {
			// Returns the first matching item, so list order decides which armour counts when
			// several are present.
			foreach (InventoryItem a in this.Items){
				if (Config.outfit.GetItemByID(a.ID)!= null) //make sure we found the armor id in Config.outfit
					return a;
			}
			return null;
		}
	}

	public InventoryItem[] weapons {
		get{
			//keeps only the items that GetItemByID finds in the weapons collection.
			return this.Items.FindAll( item => Config.weaponsCollection.GetItemByID(item.ID) != null ).ToArray();
		}
	}

	private void Parse(XmlNode xml, Inventory inventory){
		this.Items.Clear();
		XmlNodeList list = xml.SelectNodes("item");
		foreach(XmlNode node in list){
			string id = Item.XmlAttrStr(node, "id");
			// Ids missing from the inventory are skipped, so the backpack only holds items the
			// inventory already owns.
			InventoryItem item = inventory.GetItemByID(id);
			if(item!=null) this.Items.Add(item);
		}
	}

	public void ConsumeItem(string id){
		InventoryItem item = this.GetItemByID(id);
		// The quantity can drop below zero; the save is marked dirty even when the id is not in
		// the backpack.
		if (item != null) item.Quantity--;
		
		SaveManager.instance.SetDirty();
	}

	public void EquipArmor(string id){
		InventoryItem item = SaveManager.inventory.GetItemByID(id);
		if (item != null && Config.outfit.GetItemByID(id) != null) {
			// Only one armour piece is kept: the first outfit item found is removed before the new
			// one is added.
			InventoryItem oldArmor = this.armor;
			if (oldArmor != null) Items.Remove(oldArmor);
			Items.Add(item);
			
			SaveManager.instance.SetDirty();
			GlobalManager.LogEvent("FC_WEAPON_ARMOR_EQUIPPED", id, SaveManager.instance.currentChapter.number); //log id, and chapter
			AStats.Kontagent.LogEvent(id, new String[] { "st1", "Virtual_Goods", "st2", "Used", "st3", "Equipment", "l", SaveManager.instance.currentChapter.number.ToString() }); //kontagent log for weapon or armor tool game log
		}
	}

	public void EquipWeapon(string id, int slot) {

		if (slot < 0) //Check to make sure the slot is always positive
			return;

		InventoryItem item = SaveManager.inventory.GetItemByID(id);
		if (item != null && Config.weaponsCollection.GetItemByID(id) != null) {
			InventoryItem[] equippedWeapons = this.weapons;
			InventoryItem slotWeapon = null;
			
			// A slot at or past the current weapon count appends instead, so slot 5 with two
			// weapons lands in slot 2.
			if (slot < equippedWeapons.Length) slotWeapon = equippedWeapons[slot];
			
			if (slotWeapon != null){
				// Inserting before the old weapon and then removing it keeps the new weapon in the
				// same list position, so it stays in the same slot index. A weapon already in another
				// slot leaves that slot to the old weapon, so the two swap.
				int oldIndex = Items.IndexOf(item);
				Items.Insert(Items.IndexOf(slotWeapon), item);
				Items.Remove(slotWeapon);
				if (oldIndex >= 0 && slotWeapon != item) Items[oldIndex] = slotWeapon;
			}
			else if (!Items.Contains(item)) {
				Items.Add(item);
			}

			SaveManager.instance.SetDirty();
			GlobalManager.LogEvent("FC_WEAPON_ARMOR_EQUIPPED", id, SaveManager.instance.currentChapter.number); //log id, and chapter
			AStats.Kontagent.LogEvent(id, new String[] { "st1", "Virtual_Goods", "st2", "Used", "st3", "Weapons", "l", SaveManager.instance.currentChapter.number.ToString() }); //kontagent log for weapon or armor tool game log
		}
	}

}
