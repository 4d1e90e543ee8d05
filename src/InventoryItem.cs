
/// <summary>
/// An owned item and its quantity ("id" and "quantity" attributes, as CountableItem reads and
/// writes them); inventory and backpack hold these.
/// </summary>
public class InventoryItem : CountableItem
{
	public InventoryItem() { }

	public InventoryItem(string id, int quantity) : base(id, quantity) { }
}
