// Stands in for the OUYA ODK Unity plug-in (the console SDK: billing, pause button, controller
// input): OuyaSDK with its listeners and store types, OuyaGameObject and OuyaInputManager.
// Billing answers unpaid: the receipt list is empty and a purchase fails, unless a test sets
// OuyaSDK.TestApprovesPurchases.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class OuyaSDK
{
    public interface IPauseListener { void OuyaOnPause(); }
    public interface IPurchaseListener
    {
        void OuyaPurchaseOnSuccess(Product product);
        void OuyaPurchaseOnFailure(int errorCode, string errorMessage);
    }
    public interface IGetProductsListener
    {
        void OuyaGetProductsOnSuccess(List<Product> products);
        void OuyaGetProductsOnFailure(int errorCode, string errorMessage);
    }
    public interface IGetReceiptsListener
    {
        void OuyaGetReceiptsOnSuccess(List<Receipt> receipts);
        void OuyaGetReceiptsOnFailure(int errorCode, string errorMessage);
    }

    public enum OuyaPlayer { player1 }

    public class Product
    {
        private readonly string identifier, name;
        private readonly int priceInCents;
        public Product(string identifier, string name, int priceInCents) { this.identifier = identifier; this.name = name; this.priceInCents = priceInCents; }
        public string getIdentifier() { return identifier; }
        public string getName() { return name; }
        public int getPriceInCents() { return priceInCents; }
    }

    public class Receipt
    {
        private readonly string identifier;
        private readonly DateTime purchaseDate;
        private readonly int priceInCents;
        public Receipt(string identifier, DateTime purchaseDate, int priceInCents) { this.identifier = identifier; this.purchaseDate = purchaseDate; this.priceInCents = priceInCents; }
        public string getIdentifier() { return identifier; }
        public DateTime getPurchaseDate() { return purchaseDate; }
        public int getPriceInCents() { return priceInCents; }
    }

    public class Purchasable
    {
        internal readonly string identifier;
        public Purchasable(string identifier) { this.identifier = identifier; }
    }

    /// <summary>Only a test sets this: while true, requestPurchase succeeds.</summary>
    public static bool TestApprovesPurchases;

    private static readonly List<IPauseListener> pauseListeners = new List<IPauseListener>();
    private static readonly List<IPurchaseListener> purchaseListeners = new List<IPurchaseListener>();
    private static readonly List<IGetProductsListener> productsListeners = new List<IGetProductsListener>();
    private static readonly List<IGetReceiptsListener> receiptsListeners = new List<IGetReceiptsListener>();

    public static void registerPauseListener(IPauseListener l) { pauseListeners.Add(l); }
    public static void unregisterPauseListener(IPauseListener l) { pauseListeners.Remove(l); }
    public static void registerPurchaseListener(IPurchaseListener l) { purchaseListeners.Add(l); }
    public static void unregisterPurchaseListener(IPurchaseListener l) { purchaseListeners.Remove(l); }
    public static void registerGetProductsListener(IGetProductsListener l) { productsListeners.Add(l); }
    public static void unregisterGetProductsListener(IGetProductsListener l) { productsListeners.Remove(l); }
    public static void registerGetReceiptsListener(IGetReceiptsListener l) { receiptsListeners.Add(l); }
    public static void unregisterGetReceiptsListener(IGetReceiptsListener l) { receiptsListeners.Remove(l); }

    /// <summary>Nothing was ever bought here: every receipts listener hears an empty list.</summary>
    public static void requestReceiptList()
    {
        foreach (IGetReceiptsListener l in receiptsListeners.ToArray()) l.OuyaGetReceiptsOnSuccess(new List<Receipt>());
    }

    /// <summary>Fails for every purchase listener, unless a test approves purchases.</summary>
    public static void requestPurchase(Purchasable purchasable)
    {
        foreach (IPurchaseListener l in purchaseListeners.ToArray())
        {
            if (TestApprovesPurchases) l.OuyaPurchaseOnSuccess(new Product(purchasable.identifier, purchasable.identifier, 0));
            else l.OuyaPurchaseOnFailure(-1, "No store here.");
        }
    }
}

/// <summary>The plug-in's scene object: the identifiers of the game's purchasables.</summary>
public class OuyaGameObject : MonoBehaviour
{
    public static OuyaGameObject Singleton { get; private set; }
    public string[] Purchasables = new string[0];

    void Awake() { Singleton = this; }
}

/// <summary>The console's controller: no console controller is attached, so nothing is pressed.</summary>
public static class OuyaInputManager
{
    public class PlayerKeyState { public bool m_buttonSystem; }

    public static bool GetButtonDown(string button, OuyaSDK.OuyaPlayer player) { return false; }
    public static PlayerKeyState getPlayerKeyState(OuyaSDK.OuyaPlayer player) { return new PlayerKeyState(); }
}
