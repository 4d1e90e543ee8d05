/*
 * Catalog of purchasable items parsed from XML and filtered against the product ids the store
 * reports as available.
 */
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

public class IAPCollection : ItemCollection<IAPItem> 
{
		private string[] m_productIDs;
	
		public IAPCollection(XmlNode node) : base(node)
		{	}
	
	
		/// <summary>
		/// Rebuilt on every read. Items with iap_product "none" are always listed, and store-backed
		/// ones only when their product id appears in the store's list; a null list drops all
		/// store-backed items.
		/// </summary>
		public List<IAPItem> availableItems
		{
			get
			{
		 		List<IAPItem> list = new List<IAPItem>(Items.Count);
				string[] availableProducts = GlobalManager.instance.IAPGetProductData();
            	foreach (IAPItem item in Items)
				{
					if (item.iap_product == "none")
					{
						list.Add(item);
					}
					else if (availableProducts != null)
					{
						for (int i = 0; i < availableProducts.Length; i++)
						{
							if (availableProducts[i] == item.iap_product)
							{
								list.Add(item);
								break;
							}
						}
					}
				}
				return list;
			}
		}
		
		public bool IsAvailable(string itemID)
		{
			return availableItems.Find(delegate(IAPItem item) { return item.ID == itemID; }) != null;
		}
		
	    /// <summary>
	    /// Store product ids of all store-backed items, or null when there are none.
	    /// </summary>
	    public string[] productIDs
		{
			get
			{
				List<IAPItem> productsList = Items.FindAll(delegate(IAPItem item) { return item.iap_product != "none"; }); 
				if (productsList == null || productsList.Count== 0)
					return null;
				
				string[] productIds = new string[productsList.Count];
				for (int i = 0; i < productsList.Count; i++)
					productIds[i] = productsList[i].iap_product;
				return productIds;
			}
		}
	}
