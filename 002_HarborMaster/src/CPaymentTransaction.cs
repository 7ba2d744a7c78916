/// <summary>
/// A purchase the store reports as paid: Identifier is the store's order id, Product the bought
/// product (null if the store did not list it).
/// </summary>
public class CPaymentTransaction
{
    public string Identifier;
    public string ProductIdentifier;
    public CPaymentProduct Product;
}

/// <summary>
/// A purchase of a store that hands over one ready receipt text.
/// </summary>
public class CPaymentDummyTransaction : CPaymentTransaction
{
    public string Receipt;
}

/// <summary>
/// A Google Play purchase: the purchase data as signed by the store, its signature and the
/// developer payload sent with the purchase.
/// </summary>
public class CPaymentAndroidTransaction : CPaymentTransaction
{
    public string OriginalJson;
    public string Signature;
    public string DeveloperPayload;
}
