using UnityEngine;

/// <summary>
/// Receives the results of IAP operations and stores them in GlobalManager as an error code plus a
/// completion flag for each operation.
/// </summary>
public class InAppPurchaseDelegate : ICInAppPurchaseDelegate {
	
	private GlobalManager globalManager;
	
	public InAppPurchaseDelegate( GlobalManager globalManager ) {
		this.globalManager = globalManager;
	}
	
	//
	//SyncTransactions
	//
   	override  public void SyncTransactionsComplete ( ICInAppPurchaseDelegate.SyncTransactionsState state, ICInAppPurchaseTransaction[] transactions ) {
		switch (state) {
		case SyncTransactionsState.Valid: { //Transaction is valid
			Debug.Log("IAP->SyncTransactions() valid");
			// Transactions are only logged here. Nothing from them is recorded.
			if( transactions != null ) {
				foreach(ICInAppPurchaseTransaction transaction in transactions) {
						Debug.Log(transaction.GetProductIdentifier());
				}
			}
			globalManager.IAPErrorCodeValue = GlobalManager.IAPErrorCode.IAPOperationComplete;
			break;
		}
		case SyncTransactionsState.Fail: { //Error, no products found
			Debug.Log("IAP->SyncTransactions() failed");
			globalManager.IAPErrorCodeValue = GlobalManager.IAPErrorCode.IAPOperationFailed;
			break;
		}
		default:
    		Debug.Log("IAP->SyncTransactions() returned weird code");
			globalManager.IAPErrorCodeValue = GlobalManager.IAPErrorCode.IAPOperationWeirdCode;
			break;
		}
		// The completion flag is set after the error code, so code waiting on the flag finds the
		// result already stored.
		globalManager.IAPSyncTransactionComplete = true;
	}
	
	//
	//RequestProductData
	//
   	override public void RequestProductDataComplete ( ICInAppPurchaseDelegate.RequestProductDataState state, ICInAppPurchaseProduct[] validProducts ) {
		bool allNeeded = false;
		switch (state) {
		case RequestProductDataState.Success: { //valid product ids were returned
			ICInAppPurchaseProduct[] products = null;
			if(validProducts != null) { //Product(s) can be valid, but it does not mean that it available for the current device or build (not production id for AppStore)
				Debug.Log("IAP->Product is valid");	
				products = validProducts;
				foreach(ICInAppPurchaseProduct product in validProducts) {
					Debug.Log(product.GetProductIdentifier());
				}
				allNeeded = true;
			} else { //there is no products valid for this build (you are trying to use production product code with development/test build?)
				Debug.Log("IAP->Product is not valid for this device or build");
			}
			// On Success a null product list is still passed on and still reported as complete.
			globalManager.IAPSetProductData(products);
			globalManager.IAPErrorCodeValue = GlobalManager.IAPErrorCode.IAPOperationComplete;
			break;
		}
		// Timeout and Fail leave the stored product data untouched.
		case RequestProductDataState.Timeout: { 
			Debug.Log("IAP->RequestProductData() - time is out"); //RequestProductData timed out
			globalManager.IAPErrorCodeValue = GlobalManager.IAPErrorCode.IAPRequestProductTimeout;
			break;
		}
		case RequestProductDataState.Fail: {
			Debug.Log("IAP->RequestProductData() failed"); //request is failed
			globalManager.IAPErrorCodeValue = GlobalManager.IAPErrorCode.IAPOperationFailed;
			break;
		}
		default:
    		Debug.Log("IAP->RequestProductData() returned weird code");
			globalManager.IAPErrorCodeValue = GlobalManager.IAPErrorCode.IAPOperationWeirdCode;
			break;
		}
		globalManager.IAPRequestDataComplete = true;	
	}
	
	//
	//BuyProduct
	//
	override public void BuyProductComplete ( ICInAppPurchaseDelegate.BuyProductState state, ICInAppPurchaseTransaction transaction ) {
		bool purchaseSucceeded = false;
		PlayHaven.PurchaseResolution purchaseResolution = PlayHaven.PurchaseResolution.Error;
		switch (state) {
		case BuyProductState.Success: { //product was purchased
			// A Success without a transaction still reports complete but adds no product ID.
			if( transaction != null ) {
				Debug.Log("IAP->BuyProduct() succedded, productIdentifier: " + transaction.GetProductIdentifier());
				globalManager.IAPAddPurchasedProductID ( transaction.GetProductIdentifier() );
				purchaseSucceeded = true;
			} else {
				Debug.Log("IAP->Internal IAP error? BuyProduct() succedded, but there is no transaction");
			}
			purchaseResolution = PlayHaven.PurchaseResolution.Buy;
			globalManager.IAPErrorCodeValue = GlobalManager.IAPErrorCode.IAPOperationComplete;
			break;
		}
		// Cancel has its own error code, so it can be told apart from a failure.
		case BuyProductState.Cancel: {
			Debug.Log("IAP->BuyProduct() cancelled"); //operation is cancelled by user
			purchaseResolution = PlayHaven.PurchaseResolution.Cancel;
			globalManager.IAPErrorCodeValue = GlobalManager.IAPErrorCode.IAPBuyProductCancel;
			break;
		}
		case BuyProductState.Fail: {
			Debug.Log("IAP->BuyProduct() failed"); //error occurred while connection to billing service 
			globalManager.IAPErrorCodeValue = GlobalManager.IAPErrorCode.IAPOperationFailed;
			break;
		}
		default: 
			Debug.Log("IAP->BuyProduct() returned weird code"); //weird return code
			globalManager.IAPErrorCodeValue = GlobalManager.IAPErrorCode.IAPOperationWeirdCode;
			break;
		}
		// Set on every outcome, including unknown state codes, so anything waiting on it always
		// ends.
		globalManager.IAPBuyProductComplete = true;
	}

	//
	//subscription
	//
   	override public void SubscriptionReceived ( string receipt ) {
		//Not used yet
	}
}
