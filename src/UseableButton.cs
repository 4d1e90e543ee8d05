using UnityEngine;

/// <summary>
/// On a HUD button of a useable item (medkit, airstrike): the item it stands for, set by the HUD
/// from the backpack. A press (HUD and button enabled) uses one the player has, or else offers to
/// buy one (PopupBuyItem, or PopupBuyIAP when the money is short). The button's count_back/value
/// shows how many the player has. A medkit restores full health; an airstrike calls FakeStrike,
/// and cannot be pressed while a strike is on.
/// </summary>
public class UseableButton : MonoBehaviour
{
	public UseableItem item;

	SpriteText m_countText;

	void Start()
	{
		GetComponent<UIButton>().SetInputDelegate(Button_InputDelegate);
		m_countText = transform.FindChild("count_back/value").GetComponent<SpriteText>();
	}

	void Update()
	{
		if (item != null)
			m_countText.Text = item.quantity.ToString();
	}

	/// <summary>
	/// The store entry that sells this item (the first with its id).
	/// </summary>
	public StoreItem GetStoreItem()
	{
		return Config.store.GetItemByID(item.ID);
	}

	void Button_InputDelegate(ref POINTER_INFO ptr)
	{
		HUD_ControlsEventsHandling hud = HUD_ControlsEventsHandling.Instance;
		if (item == null || ptr.evt != POINTER_INFO.INPUT_EVENT.PRESS || !hud.GetEnabled()
			|| !((AutoSpriteControlBase)ptr.targetObj).enabled || (!IsMedkit && FakeStrike.IsActive))
			return;
		if (item.quantity > 0)
			UseItem();
		else
			hud.ShowBuyItemPopup(this);
	}

	bool IsMedkit { get { return item.ID.StartsWith("medikit"); } }

	/// <summary>
	/// Takes one of the item from the backpack and applies it.
	/// </summary>
	public void UseItem()
	{
		SaveManager.backpack.ConsumeItem(item.ID);
		if (IsMedkit)
			PlayerBehaviour.m_Instance.currentHealth = Config.commonSettings.PlayerHealth;
		else
			FakeStrike.StartStrike(null);
	}
}
