/*
 * Registers this component with OuyaSDK as listener for purchases, product lists and receipts, and
 * on start asks for the receipt list so that an earlier purchase of any identifier in
 * OuyaGameObject.Singleton.Purchasables sets IsOuya.BoughtFullgame. BuyIttleDew requests the
 * purchase and stores in a static flag whether the pause menu asked; the purchase callbacks read
 * that flag to pick the scene to load. Product lists are cached in m_products by identifier. The
 * object survives scene loads and unregisters its listeners when destroyed.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class OuyaIAP : MonoBehaviour, OuyaSDK.IGetProductsListener, OuyaSDK.IPurchaseListener, OuyaSDK.IGetReceiptsListener {
	private Dictionary<string, OuyaSDK.Product> m_products = new Dictionary<string, OuyaSDK.Product>();
	/// <summary>
	/// Static because BuyIttleDew is static while the SDK calls back on the instance; it keeps its
	/// value until the next BuyIttleDew call.
	/// </summary>
	static bool fromPauseMenu = false;
	
	void Start() {
		if (!IsOuya.WellIsIt) return;
		
		DontDestroyOnLoad(gameObject);
		
		OuyaSDK.registerPurchaseListener(this);
		OuyaSDK.registerGetProductsListener(this);
		OuyaSDK.registerGetReceiptsListener(this);
		
		// Reset before the receipts arrive; a matching receipt or a successful purchase later sets
		// it true.
		IsOuya.BoughtFullgame = false;
		
		OuyaSDK.requestReceiptList();
	}
	
	void OnDestroy() {
		if (!IsOuya.WellIsIt) return;
		
		OuyaSDK.unregisterPurchaseListener(this);
		OuyaSDK.unregisterGetProductsListener(this);
		OuyaSDK.unregisterGetReceiptsListener(this);
	}
	
	public static void BuyIttleDew(bool fromPauseMenu = false) {
		OuyaIAP.fromPauseMenu = fromPauseMenu;
		
		// Always buys the first entry, so Purchasables must hold at least one identifier.
		OuyaSDK.requestPurchase(new OuyaSDK.Purchasable(OuyaGameObject.Singleton.Purchasables[0]));
	}
	public void OuyaPurchaseOnSuccess(OuyaSDK.Product product) {
		Debug.Log("Ouya unlocked game.");
		IsOuya.BoughtFullgame = true;
		
		// A purchase from the pause menu continues asynchronously into Intro05; otherwise the
		// Restart scene is loaded at once.
		if (fromPauseMenu) Application.LoadLevelAsync("Intro05");
		else Application.LoadLevel("Restart");
	}
	
	public void OuyaPurchaseOnFailure(int errorCode, string errorMessage) {
		Debug.Log(string.Format("Failed purchase (ErrorCode: {0}, Message: {1})", errorCode, errorMessage));
		// The pause menu has torn the world down before asking, so it goes on into Intro05 as on success.
		if (fromPauseMenu) Application.LoadLevelAsync("Intro05");
	}
	
	public void OuyaGetReceiptsOnSuccess(List<OuyaSDK.Receipt> receipts) {
		Debug.Log("Received Receipts list!");
		
		// Any purchasable identifier counts, not just the first one, and the method returns at the
		// first match, so later receipts are not examined.
		foreach (OuyaSDK.Receipt receipt in receipts) {
			for (int i = 0; i < OuyaGameObject.Singleton.Purchasables.Length; i++) {
				if (receipt.getIdentifier() == OuyaGameObject.Singleton.Purchasables[i]) {
					Debug.Log(string.Format("Had Receipt for Ittle Dew! Bought on {0} for {1} US cents!", receipt.getPurchaseDate(), receipt.getPriceInCents()));
					IsOuya.BoughtFullgame = true;
					return;
				}
			}
		}
		Debug.Log("Didn't find Receipt for Ittle Dew.");
	}
	
	public void OuyaGetReceiptsOnFailure(int errorCode, string errorMessage) {
		Debug.Log(string.Format("Request Receipts failed (ErrorCode: {0}, Message: {1})", errorCode, errorMessage));
	}
	
	public void OuyaGetProductsOnSuccess(List<OuyaSDK.Product> products) {
		Debug.Log("Received products list!");
		AddProductsHandler(products);
	}
	
	public void OuyaGetProductsOnFailure(int errorCode, string errorMessage) {
		Debug.Log(string.Format("Failed to receive products list (ErrorCode: {0}, Message: {1})", errorCode, errorMessage));
	}

	private void AddProductsHandler(List<OuyaSDK.Product> products) {
		// An exception thrown while reading or logging a product is caught and logged here, so it
		// does not escape the callback; products already added stay cached.
		try {
			foreach (OuyaSDK.Product product in products) {
				Debug.Log("Product identifier=" + product.getIdentifier());
				Debug.Log("Product name=" + product.getName());
				Debug.Log("Product price=" + product.getPriceInCents());
				// The first product seen for an identifier is kept, and later duplicates are
				// ignored.
				if (!m_products.ContainsKey(product.getIdentifier())) {
					m_products[product.getIdentifier()] = product;
				}
			}
		} catch (Exception e) {
			Debug.LogError(string.Format("Failed to addProducts exception={0}", e));
		}
	}
}
