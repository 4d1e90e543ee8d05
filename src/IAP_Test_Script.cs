/*
 * Debug screen for in-app purchases. It reports whether purchasing is available, whether a
 * transaction is running and whether the product data request has completed. It also lets the user
 * request product data for the configured product IDs. Every configured item is listed with its
 * soft and hard rewards and is marked AVAILABLE when an item with the same ID is in the available
 * list.
 */
using UnityEngine;

public class IAP_Test_Script : MonoBehaviour
{
    void OnGUI()
    {
        if (GUILayout.Button("\nCLOSE\n"))
        {
            Application.LoadLevel("main_test_scene");
        }

        GUILayout.Space(20.0f);

        // Returning here, before the scroll view begins, keeps the BeginScrollView/EndScrollView
        // pair below balanced.
        if(GlobalManager.instance == null)
        {
            GUILayout.Label("ERROR: No GlobalManager.instance");
            return;
        }

        GUILayout.Label("CInAppPurchase.IsAvailable: " + CInAppPurchase.IsAvailable());
        GUILayout.Label("CInAppPurchase.IsTransactionActive: " + CInAppPurchase.IsTransactionActive());
        GUILayout.Label("request product data complete: " + GlobalManager.instance.IAPRequestDataComplete);

        if(GUILayout.Button("\nREQUEST PRODUCT DATA\n"))
        {
            GlobalManager.instance.IAPRequestProductData(Config.IAP_List.productIDs);
        }

        m_scrollPos = GUILayout.BeginScrollView( m_scrollPos, GUILayout.Width( Camera.main.pixelWidth ), GUILayout.Height( Camera.main.pixelHeight - 50 ) );

        {
            foreach(IAPItem iap_item in Config.IAP_List.Items)
            {
                string str = "Item ID=" + iap_item.ID
                    + " product=" + iap_item.iap_product
                    + " rwd.sc=" + iap_item.reward.soft
                    + " rwd.hc=" + iap_item.reward.hard;

                // Availability is decided by ID match only, not by object identity.
                if(Config.IAP_List.availableItems.Find(delegate(IAPItem item){return item.ID == iap_item.ID;}) != null)
                {
                    str += " - AVAILABLE";
                }

                if(GUILayout.Button(str))
                {
                }
            }
        }

        GUILayout.EndScrollView();
    }

    private Vector2 m_scrollPos = new Vector2(0, 0);
}
