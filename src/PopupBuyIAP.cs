/*
 * Shows a bank of real-money currency packs for the store item behind the UseableButton passed as
 * param, then drives one purchase through GlobalManager's IAP calls. Start fills the text, hides
 * every item slot, and SendBankItems re-enables one slot per IAP item whose reward is in the
 * currency the store item is priced in. A tap disables all slots, requests product data and sets
 * m_waitingBankItems. Update polls GlobalManager each frame, calls BuyItemCall once the data
 * arrives, then waits on m_waitingIAPpurchase, and both waits share the m_iapTimeout countdown.
 * When GlobalManager reports a purchased product, the reward is applied, analytics are logged and
 * the popup closes toward m_popupIAPResult with the outcome in m_nextParam.
 */
using System;
using UnityEngine;

public class PopupBuyIAP : PopupBase
{
	/// <summary>
	/// Popup opened after this one closes; it receives either the reward or a failure message key
	/// through m_nextParam.
	/// </summary>
	public GameObject m_popupIAPResult;
	
	const bool WAIT_BANK_ITEMS_ON_START = false;
	private const float SIMULATION_REQUEST_TIME = 3.0f;
	
	/// <summary>
	/// True when the store item has a soft price above zero; it picks the currency name shown and
	/// which reward field a bank item must have to be listed.
	/// </summary>
	private bool m_isPriceSoft;
	/// <summary>
	/// Direct children of the "items" node in hierarchy order; AddBankItem fills them by index.
	/// </summary>
	private Transform[] m_itemSlots;
	private static PopupBuyIAP m_instance;
	
	/// <summary>
	/// Set after a tap while product data for the chosen item is requested; Update counts down
	/// m_iapTimeout and starts the purchase once the request completes with no error.
	/// </summary>
	private bool m_waitingBankItems;
	/// <summary>
	/// Set by BuyItemCall while the store handles the purchase; cleared in Update when the purchase
	/// completes or the network is gone.
	/// </summary>
	private bool m_waitingIAPpurchase;
    private float m_iapSimulationRequestTimeLeft;
	
	/// <summary>
	/// Seconds left before a wait fails. RequestBankItems and every tap reset it from
	/// iap_request_timeout_sec, and whichever wait flag is set decrements it by Realtime.deltaTime
	/// each frame.
	/// </summary>
	private float m_iapTimeout;
	
	private IAPItem m_iapItem;
	
	private UseableButton m_useableButton;
	private StoreItem m_storeItem;
	
    private UIButton m_closeButton;
	private SpriteText m_resultText;
	
	private Renderer m_waitAnimRenderer;
	private Renderer m_waitAnimBackRenderer;
	
	private ManualAnimation m_animWait;
	
	
	/// <summary>
	/// IAP item chosen by the last tap; BuyItemCall and the purchase-result branch in Update read
	/// its product, price and reward.
	/// </summary>
	private IAPItem m_buyItem;
	
	public static PopupBuyIAP Instance { get { return m_instance; } }
	
	/// <summary>
	/// A disabled slot's button stops taking input and every renderer under the slot is hidden, so
	/// the slot is both invisible and untappable.
	/// </summary>
	private void EnableSlot(Transform slot, bool enable)
	{
        UIButton button = slot.GetComponentInChildren<UIButton>();
        button.enabled = enable;
            
		Renderer[] childRenderers = slot.GetComponentsInChildren<Renderer>();
		foreach (Renderer renderer in childRenderers)
		{
			renderer.renderer.enabled = enable;
		}
	}
	
	/// <summary>
	/// Shows the saved soft and hard balances; BuyBankItem calls it again after crediting a reward
	/// so the labels show the new totals.
	/// </summary>
	private void InitCurrentMoneySlot()
	{
		int softMoney = SaveManager.instance.softCurrency;
		int hardMoney = SaveManager.instance.hardCurrency;
		
		Utils.SetCurrencyText(transform.FindChild("money/soft").gameObject, softMoney);
		Utils.SetCurrencyText(transform.FindChild("money/hard").gameObject, hardMoney);
	}
	
	/// <summary>
	/// Only direct children are collected, in index order; grandchildren are left out, and a parent
	/// with no children gives an empty array.
	/// </summary>
	private Transform[] GetAllChilds(Transform parent)
	{
		int cnt = parent.GetChildCount();
		Transform[] children = new Transform[cnt];
		for (int i = 0; i < cnt; ++i)
		{
			children[i] = parent.GetChild(i);
		}
		return children;
	}
	
	/// <summary>
	/// param must be the UseableButton that opened the popup. A soft price above zero selects soft
	/// currency, otherwise the hard price and name are used, so an item with both prices counts as
	/// soft.
	/// </summary>
	protected override void Start()
	{
		base.Start();
		
		m_useableButton = (UseableButton)param;
		m_storeItem = m_useableButton.GetStoreItem();

		m_isPriceSoft = (m_storeItem.PriceSoft > 0);
		int price = m_isPriceSoft ? m_storeItem.PriceSoft : m_storeItem.PriceHard;
		string currencyName = TextManager.getString(m_isPriceSoft ? "sc_name" : "hc_name_gc");

		GameObject itemsRoot = transform.FindChild("items").gameObject;

		SpriteText messageText = transform.FindChild("messageText").GetComponent<SpriteText>();
		messageText.Text = string.Format(TextManager.getString("buy_iap_message"), m_storeItem.Name, price, currencyName);
		
		SpriteText titleText = transform.FindChild("base/title").GetComponent<SpriteText>();
		titleText.Text = string.Format(TextManager.getString("buy_iap_title"), m_storeItem.Name).ToUpper();
		
		m_waitAnimBackRenderer = transform.FindChild("waitAnim/back").GetComponent<Renderer>();
		m_waitAnimRenderer = transform.FindChild("waitAnim/anim").GetComponent<Renderer>();
		m_animWait = new ManualAnimation(transform.FindChild("waitAnim/anim").GetComponent<PackedSprite>(), "animWait");
        //Remove the wait sequence until we find a way for it not to crash on Kindle
        if (!(AJavaTools.Properties.GetBuildType().Equals("amazon")))
        {
		    m_animWait.Play();
        }
		
		m_resultText = transform.FindChild("resultText").GetComponent<SpriteText>();
		m_resultText.renderer.enabled = false;
		
        m_closeButton = transform.FindChild("base/buttonClose").GetComponent<UIButton>();

		// All slots start hidden; SendBankItems re-enables only the ones it fills, so unused slots
		// stay invisible.
		m_itemSlots = GetAllChilds(itemsRoot.transform);
		foreach(Transform slot in m_itemSlots)
		{
			EnableSlot(slot, false);
		}

		InitCurrentMoneySlot();
		GlobalManager.LogEvent("FC_BANK_ENTER", "game", SaveManager.instance.currentChapter.number);
        m_instance = this;

        RequestBankItems();
	}
	
	/// <summary>
	/// m_waitingBankItems is not set here, so this timeout does not run down until a tap starts a
	/// wait, and that tap resets it anyway.
	/// </summary>
	private void RequestBankItems()
	{
        m_iapTimeout = Config.commonSettings.iap_request_timeout_sec;
		SendBankItems();
	}
	
	/// <summary>
	/// An n past the last slot is logged and dropped. The button's GameObject name is set to the
	/// item ID so BuyButton_InputDelegate can look up the IAP item from the tapped button.
	/// </summary>
	private void AddBankItem(int n, string id, string name, string asset)
	{
		if (n >= m_itemSlots.Length)
		{
			Debug.Log("Too many available IAP items. Not enought slots. :-(");
			return;
		}
		
		Transform slot = m_itemSlots[n];
		
		SpriteText nameText = slot.FindChild("nameBack/nameText").GetComponentInChildren<SpriteText>();
		Texture2D texture = Resources.Load("UsableItems/" + asset) as Texture2D;
		SimpleSprite picture = slot.FindChild("image").GetComponent<SimpleSprite>();
		// Full UV rect plus the texture's own pixel size, so the picture is drawn unscaled.
		picture.SetUVs(new Rect(0,0,1,1));
		picture.renderer.material.mainTexture = texture;
		picture.SetSize(texture.width, texture.height);
		Debug.Log("storeItem.image: " + texture);
		
		nameText.Text = name;
		
		UIButton button = slot.GetComponentInChildren<UIButton>();
		SpriteText caption = button.transform.FindChild("text").GetComponent<SpriteText>();
		caption.Text = TextManager.getString("btn_buy_iap");

        button.SetInputDelegate(BuyButton_InputDelegate);
		button.name = id;
		
		EnableSlot(slot, true);
	}
	
	/// <summary>
	/// Walks store items in config order, skipping those with no IAP entry. An item is listed only
	/// if its reward in the popup's currency is above zero and it is available in gameplay. n
	/// counts only listed items, so slots fill with no gaps. Example for a soft-priced popup: A has
	/// no IAP entry, B has soft reward 500 and C has only a hard reward; only B is listed, in slot
	/// 0.
	/// </summary>
	private void SendBankItems()
	{
		int n = 0;
		foreach (StoreItem storeItem in Config.store.Items)
		{
            IAPItem iapItem = Config.IAP_List.GetItemByID(storeItem.ID);
            if (iapItem == null){
                //This is probably an item that cannot be purchased with money, then we skip it and continue with the next one	
                continue;	
            }
			int reward = m_isPriceSoft ? iapItem.reward.soft : iapItem.reward.hard;
			//we want to hide what we don't want users to see at the Bank
			if (reward > 0 && storeItem.gameplay_available){
				AddBankItem(n, storeItem.ID, storeItem.Name, storeItem.Image);
				
				n++;
			}
		}
	}
	
	/// <summary>
	/// Ignores every pointer event except a tap. All slots are disabled so no further slot can be
	/// tapped while waiting, then the timeout is reset and product data is requested before Update
	/// takes over. With no network, the failure popup follows instead.
	/// </summary>
	public void BuyButton_InputDelegate(ref POINTER_INFO ptr)
    {
		if (ptr.evt != POINTER_INFO.INPUT_EVENT.TAP)
			return;

        string id = ((UIButton)ptr.targetObj).name;

        foreach (Transform slot in m_itemSlots)
        {
            EnableSlot(slot, false);
        }
        m_iapTimeout = Config.commonSettings.iap_request_timeout_sec;
        if (NativeUtils.IsNetworkAvailable())
        {
            m_buyItem = Config.IAP_List.GetItemByID(id);
            // An ID with no IAP entry sets no wait flag, so the popup stays open with every slot
            // disabled and nothing pending.
            if (m_buyItem != null)
            {
                // Product IDs are sent lower-cased for the data request.
                GlobalManager.instance.IAPRequestProductData(new string[] { m_buyItem.iap_product.ToLower() });
                m_waitingBankItems = true;
            }
        }
        else
        {
            ShowNetworkFailResultPopup();
        }
    }

    /// <summary>
    /// Logs the click with the price in hundredths (price 1.99 logs about 199), starts the store
    /// purchase and sets the purchase wait. The currency value logged is the soft reward when it is
    /// nonzero, otherwise the hard reward.
    /// </summary>
    private void BuyItemCall()
    {
        Debug.Log("Item price = " + m_buyItem.price);
        AStats.Kontagent.LogEvent("Purchase_Button_Clicked",
            new string[] {
                    "st1", "Economy",
                    "st2", "IAP",
                    "v", (m_buyItem.price * 100.0f).ToString(),
                    "l", SaveManager.instance.currentChapter.number.ToString()
            });

        GlobalManager.instance.IAPBuyProduct(m_buyItem.iap_product);
        m_waitingIAPpurchase = true;

        int currencyValue = m_buyItem.reward.hard;
        if (m_buyItem.reward.soft != 0)
        {
            currencyValue = m_buyItem.reward.soft;
        }

        GlobalManager.LogEvent("FC_IAP_CLICKED", m_buyItem.iap_product, currencyValue, 2);
    }
	
	/// <summary>
	/// Called from Update when a purchase is reported. It credits the reward, records the store
	/// item as bought and refreshes the balances. It then closes toward m_popupIAPResult with the
	/// button and RewardData, which PopupIAPResult pops at indices 0 and 1.
	/// </summary>
	private void BuyBankItem(IAPItem iapItem)
	{
		Debug.Log("BuyBankItem, id = " + iapItem.ID);
		
		SaveManager.instance.ApplyReward(iapItem.reward, iapItem.ID, "CREDIT_GC_PURCHASE");
		SaveManager.inventory.BuyStoreItemFromGameplay(m_storeItem);
		InitCurrentMoneySlot();
		
		m_nextMenu = m_popupIAPResult;
		m_nextParam = PushParamsToList( m_useableButton, iapItem.reward );
		base.Close();
	}
	
	/// <summary>
	/// On builds whose type is "amazon" no next menu is set and the popup just closes; otherwise
	/// PopupIAPResult shows the failure message key. The network and disabled variants below follow
	/// the same rule.
	/// </summary>
	private void ShowFailResultPopup()
	{
        if (!(AJavaTools.Properties.GetBuildType().Equals("amazon")))
        {
            m_nextMenu = m_popupIAPResult;
            m_nextParam = PushParamsToList(m_useableButton, "iap_result_message_fail");
        }
		base.Close();
	}

    private void ShowNetworkFailResultPopup()
    {
        if (!(AJavaTools.Properties.GetBuildType().Equals("amazon")))
        {
            m_nextMenu = m_popupIAPResult;
            m_nextParam = PushParamsToList(m_useableButton, "iap_result_message_fail_network");
        }
        base.Close();
    }

    private void ShowIAPDisableResultPopup()
    {
        if (!(AJavaTools.Properties.GetBuildType().Equals("amazon")))
        {
            m_nextMenu = m_popupIAPResult;
            m_nextParam = PushParamsToList(m_useableButton, "iap_disabled_text");
        }
        base.Close();
    }
	
	/// <summary>
	/// Each frame runs three stages in order: the product-data wait, delivery of any purchased
	/// product, then the purchase wait. A timeout in either wait shows the failure popup and
	/// returns before the later stages run.
	/// </summary>
	protected override void Update()
	{
		base.Update();
		
		if (m_waitingBankItems)
		{
			m_iapTimeout -= Realtime.deltaTime;
			if (m_iapTimeout <= 0.0f)
			{
				ShowFailResultPopup();
				return;
			}
			
			if (GlobalManager.instance.IAPRequestDataComplete)
			{
				if (GlobalManager.instance.IAPErrorCodeValue == GlobalManager.IAPErrorCode.IAPNoError)
				{
					m_waitingBankItems = false;
					BuyItemCall();
				}
				else
				{
					// On a data error, the request is sent again for every configured product ID
					// and the wait continues, still bounded by the same m_iapTimeout.
					GlobalManager.instance.IAPRequestProductData(Config.IAP_List.productIDs);
					m_waitingBankItems = true;
					Debug.Log("IAp Request data fail.");
				}
				
				Debug.Log( "Hello 3" + m_waitingBankItems);
			}
		}
		
		
		// Polled every frame whatever the wait state; a non-null ID means a purchase finished and
		// its reward is applied here.
		string purchased_product_id = GlobalManager.instance.IAPRetrievePurchasedProduct();
		if (purchased_product_id != null)
		{
			// Matched by exact product ID, while the data request above used the lower-cased ID.
			IAPItem iapItem = Config.IAP_List.Items.Find(item => item.iap_product == purchased_product_id);
			Debug.Log("applying reward for purchase " + purchased_product_id);
			BuyBankItem(iapItem);
			// The hard reward is reported when positive, otherwise the soft reward.
			int currencyValue = iapItem.reward.hard > 0 ? iapItem.reward.hard : iapItem.reward.soft;
			
            // The price is rounded to whole units here, while the analytics below use hundredths
            // cast to int; a price of 4.99 gives 5 here and about 499 below.
            GlobalManager.LogEvent("FC_IAP_PURCHASED", purchased_product_id, currencyValue, Mathf.RoundToInt(iapItem.price));
            Debug.Log("Purchased price (float) = " + iapItem.price + "  int = " + Mathf.RoundToInt(iapItem.price));
			AStats.Kontagent.LogEvent("Purchase_Button_Successful",
                new string[] 
                {
					"st1", "Economy",
                    "st2", "IAP",
                    "v", ((int)(iapItem.price * 100.0f)).ToString(),
                    "l", SaveManager.instance.currentChapter.number.ToString()
                });
            AStats.Kontagent.RevenueTracking((int)(iapItem.price * 100.0f));
			
			// Known product ID patterns map to a package name for a separate analytics event, and
			// unmatched IDs log no package event. The category is GOLD when the ID contains "HC",
			// otherwise CASH.
			string itemName = null;
			if (purchased_product_id.Contains("com.zenmetor.modwarsniper.HC_20"))
			{
				itemName = "Small_Crate_of_Gold";
			}
			else if (purchased_product_id.Contains("com.zenmetor.modwarsniper.HC_30"))
			{
				itemName = "Medium_Crate_of_Gold";
			}
			else if (purchased_product_id.Contains("com.zenmetor.modwarsniper.HC_40"))
			{
				itemName = "Large_Crate_of_Gold";
			}
			else if (purchased_product_id.Contains("com.zenmetor.modwarsniper.HC_50"))
			{
				itemName = "Huge_Crate_of_Gold";
			}
			else if (purchased_product_id.Contains("com.zenmetor.modwarsniper.SC_20"))
			{
				itemName = "Small_Crate_of_War_Cash";
			}
			else if (purchased_product_id.Contains("com.zenmetor.modwarsniper.SC_30"))
			{
				itemName = "Medium_Crate_of_War_Cash";
			}
			else if (purchased_product_id.Contains("com.zenmetor.modwarsniper.SC_40"))
			{
				itemName  = "Large_Crate_of_War_Cash";
			}
			else if (purchased_product_id.Contains("com.zenmetor.modwarsniper.SC_50"))
			{
				itemName = "Huge_Crate_of_War_Cash";
			}
			
			if (itemName != null)
			{
				AStats.Kontagent.LogEvent(itemName,
	                new string[] 
	                {
						"st1", "Purchase_Package",
	                    "st2", purchased_product_id.Contains("HC") ? "GOLD" : "CASH",
	                    "v", ((int)(iapItem.price * 100.0f)).ToString(),
	                    "l", SaveManager.instance.currentChapter.number.ToString()
	                });
			}
		}
		
		// The wait ends on purchase completion or on network loss. Either a non-success error code
		// or no network shows the failure popup. Cancel and operation-failed codes are also logged
		// with the reward value and its currency type.
		if (m_waitingIAPpurchase)
		{
			m_iapTimeout -= Realtime.deltaTime;
			if (m_iapTimeout <= 0.0f)
			{
				ShowFailResultPopup();
				return;
			}
			
			if (GlobalManager.instance.IAPBuyProductComplete ||	((NativeUtils.IsNetworkAvailable() == false) ))
			{
				m_waitingIAPpurchase = false;
				
				if (GlobalManager.instance.IAPErrorCodeValue != GlobalManager.IAPErrorCode.IAPNoError ||
					(NativeUtils.IsNetworkAvailable() == false))
				{
					ShowFailResultPopup();
				}
				
				// The currency type defaults to BANK with the hard reward, and becomes WARCASH
				// with the soft reward when that is nonzero.
				int currencyType = (int) Currency.CurrencyType.BANK;
				int currencyValue = m_buyItem.reward.hard;
				if (m_buyItem.reward.soft != 0)
				{
					currencyType = (int) Currency.CurrencyType.WARCASH;
					currencyValue = m_buyItem.reward.soft;
				}
				
				if (GlobalManager.instance.IAPErrorCodeValue == GlobalManager.IAPErrorCode.IAPBuyProductCancel)
				{
					AStats.Kontagent.LogEvent("Purchase_Button_Cancelled",
	                    new string[]
	                    {
							"st1", "Economy",
							"st2", "IAP",
							"v", (m_buyItem.price * 100.0f).ToString(),
							"l", SaveManager.instance.currentChapter.number.ToString()
						});
					
                    GlobalManager.LogEvent("FC_IAP_PURCHASE_CANCELLED", m_buyItem.iap_product, currencyValue, currencyType);
				}
				else if (GlobalManager.instance.IAPErrorCodeValue == GlobalManager.IAPErrorCode.IAPOperationFailed)
				{
					AStats.Kontagent.LogEvent("Purchase_Button_Failed",
					    new string[]
					    {
							"st1", "Economy",
							"st2", "IAP",
							"v", (m_buyItem.price * 100.0f).ToString(),
							"l", SaveManager.instance.currentChapter.number.ToString()
						});
					
					GlobalManager.LogEvent("FC_IAP_PURCHASE_FAILED", m_buyItem.iap_product, currencyValue, currencyType);
				}
			}
		}

        // Runs every frame, even when no wait is active, so the spinner and close button track the
        // flags.
        UpdateWaitAnimationVisible();
    }
	
	private void ShowResultMessage(string text)
	{
		m_resultText.Text = text;
		m_resultText.renderer.enabled = true;
	}
	/// <summary>
	/// While either wait flag is set, shows the spinner and its background and hides the close
	/// button. On "amazon" builds none of this runs, so this method never hides the close button
	/// there.
	/// </summary>
	private void UpdateWaitAnimationVisible()
	{
        if (!(AJavaTools.Properties.GetBuildType().Equals("amazon")))
        {
		    m_waitAnimRenderer.enabled = m_waitingIAPpurchase || m_waitingBankItems;
		    m_waitAnimBackRenderer.enabled = m_waitingIAPpurchase || m_waitingBankItems;
		    m_animWait.Update(Realtime.deltaTime);
            m_closeButton.Hide(m_waitingIAPpurchase || m_waitingBankItems);
        }
    }
    /// <summary>
    /// ShowFailResultPopup, BuyBankItem and the other result paths call base.Close directly, so
    /// they close even while the close button is hidden.
    /// </summary>
    protected override void Close()
    {
        // не давать закрывать попап до тех пор, пока нет ответа о результате покупки
        if (m_closeButton.IsHidden() == false)
        {
            base.Close();
        }
    }
}
