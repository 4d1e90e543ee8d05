using System;
using UnityEngine;

/// <summary>
/// On a HUD button of a useable item (medkit, airstrike): the item it stands for, set by the HUD
/// from the backpack. Using the item belongs to the [items] issue.
/// </summary>
public class UseableButton : MonoBehaviour
{
	public UseableItem item;

	/// <summary>
	/// The store entry that sells this item (the first with its id).
	/// </summary>
	public StoreItem GetStoreItem()
	{
		return Config.store.GetItemByID(item.ID);
	}

	public void UseItem()
	{
		throw new NotImplementedException("[items]");
	}
}
