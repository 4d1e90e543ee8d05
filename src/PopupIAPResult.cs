/*
 * Shows the outcome of a bank purchase from the params PopupBuyIAP pushes: the UseableButton at
 * index 0, then a RewardData on success or a message key on failure.
 */
using System;
using UnityEngine;

public class PopupIAPResult : PopupBase 
{
	private UseableButton m_useableButton;
	
	public GameObject m_popupBuyIAP;
	
	protected override void Start()
	{
		base.Start();
		
		m_useableButton = (UseableButton)PopParamsFromList(param, 0);

		// Success is judged by the item's quantity, not by a flag in the params, so index 1 is
		// cast to RewardData only when quantity is positive.
		if (m_useableButton.item.quantity > 0)
		{
			Utils.InitSpriteText(transform, "base/title", "iap_result_title_success");
			Utils.InitSpriteText(transform, "buttonAction/text", "iap_result_button_success");
			
			RewardData reward = (RewardData)PopParamsFromList(param, 1);
			
			SpriteText messageText = transform.FindChild("message").GetComponent<SpriteText>();
			messageText.Text = string.Format(TextManager.getString("iap_result_message_success"), reward.ToString(), m_useableButton.GetStoreItem().Name);
		}
		else
		{
			Utils.InitSpriteText(transform, "base/title", "iap_result_title_fail");
			Utils.InitSpriteText(transform, "buttonAction/text", "iap_result_button_fail");
			
			string messageId = (string)PopParamsFromList(param, 1);
			Utils.InitSpriteText(transform, "message", messageId);
		}
	}
	
	private void Action()
	{
		if (m_useableButton.item.quantity > 0)
		{
			// Uses the item once when it has stock, then closes.
			m_useableButton.UseItem();
		}
		
		Close();
	}
}
