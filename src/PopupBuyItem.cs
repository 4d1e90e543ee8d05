/*
 * Offers the store item behind the UseableButton param for purchase with in-game currency. Build
 * fills the balances, price groups, title, caption and image, and greys out the buy button when
 * the item is unaffordable. Buy records the purchase and uses the item when it has stock, and
 * GotoBank forwards the same param to the IAP popup. The bank button is hidden outside development
 * builds.
 */
using System;
using UnityEngine;

public class PopupBuyItem : PopupBase 
{
	private const float ITEM_SCALE_WIDTH = 1.35f;
	private const float ITEM_SCALE_HEIGHT = 0.914f;
	
		
	public GameObject m_popupBuyIAP;

	private UseableButton m_useableButton;
	private StoreItem m_storeItem;
	
	private string m_itemId;
	private string m_itemAsset;
	
	private int m_priceSoft;
	private int m_priceHard;
	
	private static PopupBuyItem m_instance;

    private PopupSubtleHint m_hintPopup;

    /// <summary>
    /// Applied to the buy caption when the player cannot afford the item: black at 30% alpha.
    /// </summary>
    private Color COLOR_DISABLED = new Color(0f, 0f, 0f, 0.3f);


    public static PopupBuyItem Instance { get { return m_instance; } }

    protected override void Awake()
    {
        base.Awake();
        // Looked up in Awake so ShowHintPopup and HideHintPopup work even before Start.
        m_hintPopup = transform.FindChild("MapCamera/popupSubtleHint").GetComponent<PopupSubtleHint>();
       
    }

	protected override void Start()
	{
		base.Start();
		Build();
	}
	
	/// <summary>
	/// A price group is shown only for a positive price; a zero price hides every renderer under it
	/// and leaves its text unset.
	/// </summary>
	private void InitPriceGroup(GameObject grp, int price)
	{
		bool visible = price > 0;
		if (price > 0)
		{
			Utils.SetCurrencyText(grp, price, 7);
		}
		
		Renderer[] children = grp.GetComponentsInChildren<Renderer>();
		foreach (Renderer child in children)
		{
			child.enabled = visible;
		}
	}
	
	private void InitCurrentMoneySlot()
	{
		SaveManager sm = SaveManager.instance;
		// Displayed balances add the fake currency amounts to the saved ones.
		int softMoney = sm.softCurrency + sm.fakeSoftCurrency;
		int hardMoney = sm.hardCurrency + sm.fakeHardCurrency;
		
		Utils.SetCurrencyText(transform.FindChild("money/soft").gameObject, softMoney);
		Utils.SetCurrencyText(transform.FindChild("money/hard").gameObject, hardMoney);
	}
		
	private void Build()
	{
		m_useableButton = (UseableButton)param;
		m_itemId = m_useableButton.item.ID;

		m_storeItem = m_useableButton.GetStoreItem();
        // With no store item, only the bank and close buttons are set up; prices, captions and
        // image stay as they are in the prefab.
        if (m_storeItem != null)
        {
            InitCurrentMoneySlot();

            m_priceSoft = m_storeItem.PriceSoft;
            m_priceHard = m_storeItem.PriceHard;

            // init captions
            SpriteText itemText = transform.FindChild("item/nameBack/nameText").GetComponentInChildren<SpriteText>();
            SpriteText titleText = transform.FindChild("base/title").GetComponentInChildren<SpriteText>();

            InitPriceGroup(transform.FindChild("item/soft").gameObject, m_priceSoft);
            InitPriceGroup(transform.FindChild("item/hard").gameObject, m_priceHard);
            itemText.Text = m_storeItem.Name;
            titleText.Text = string.Format(TextManager.getString("buy_item_title"), m_storeItem.Name).ToUpper();



            UIButton buttonBuy = transform.FindChild("item/buttonOk").GetComponent<UIButton>();
            SpriteText captionBuy = buttonBuy.transform.FindChild("text").GetComponent<SpriteText>();
            if (!m_storeItem.EnoughMoneyForBuy())
            {
                captionBuy.SetColor(COLOR_DISABLED);
                buttonBuy.SetControlState(UIButton.CONTROL_STATE.DISABLED);
            }
            captionBuy.Text = TextManager.getString("btn_buy_item");

            // init image
            m_itemAsset = m_storeItem.Image;
            Texture2D texture = Resources.Load("UsableItems/" + m_itemAsset) as Texture2D;
            SimpleSprite picture = transform.FindChild("item/image").GetComponent<SimpleSprite>();
            picture.SetUVs(new Rect(0, 0, 1, 1));
            picture.renderer.material.mainTexture = texture;
            // The texture size is stretched by the two factors; for example, a 100x100 texture is
            // drawn at 135 by 91.4.
            picture.SetSize(texture.width * ITEM_SCALE_WIDTH, texture.height * ITEM_SCALE_HEIGHT);
        }

        if (!Configuration.Instance.IS_DEVELOPMENT_BUILD)
        {
            transform.FindChild("buttonBank").GetComponent<UIButton>().Hide(true);
            transform.FindChild("buttonBank/text").GetComponent<SpriteText>().Hide(true);
        }

        // The close button is hidden while the tutorial is on.
        transform.FindChild("base/buttonClose").GetComponentInChildren<UIButton>().Hide(TutorialManager.enabled);
        m_instance = this;
    }
	
	private void Buy()
	{
		SaveManager.inventory.BuyStoreItemFromGameplay(m_storeItem);
        // The quantity check comes after the purchase is recorded.
        if (m_useableButton.item.quantity > 0)  // на случай, когда просто покупается предмет для магазина
        {
		    m_useableButton.UseItem();
        }
		Close();
	}

    public void ShowHintPopup(string message)
    {
        m_hintPopup.ShowHintPopup(message);
    }
    public void HideHintPopup()
    {
        m_hintPopup.HideHintPopup();
    }
	
	/// <summary>
	/// Passes the same UseableButton on to PopupBuyIAP, whose Start casts param back to it.
	/// </summary>
	private void GotoBank()
	{
		m_nextMenu = m_popupBuyIAP;
		m_nextParam = param;
		Close();
	}
}
