using System.Collections.Generic;

/// <summary>
/// Game side of in-app payment: starts the payment manager with the product identifiers and the
/// store's licence key, and receives the store's answers. The game's subclass keeps its one
/// instance in s_Instance.
/// </summary>
public abstract class CPaymentHandler
{
    protected static CPaymentHandler s_Instance;

    /// <summary>
    /// Asks the store for these products; PurchaseReady follows once the store has answered.
    /// </summary>
    public void InitPayment(string[] _productIdentifiers, string _licenseKey)
    {
        CPaymentManager.Init(this, _licenseKey);
        CPaymentManager.Instance.RequestProducts(_productIdentifiers);
    }

    internal void OnProductsReceived(List<CPaymentProduct> _products)
    {
        PurchaseReady(_products);
    }

    /// <summary>
    /// The products the store offers of those asked for; empty when the store could not list
    /// them.
    /// </summary>
    protected virtual void PurchaseReady(List<CPaymentProduct> _products)
    {
        CDralaviaDebug.Log("PaymentHandler: store offers " + _products.Count + " products");
    }

    /// <summary>
    /// The store's answer to a purchase; the transaction is given only when result is OK.
    /// </summary>
    public abstract void PurchaseFinished(CPaymentManager.EPurchaseResult result, CPaymentTransaction trans, string msg);
}
