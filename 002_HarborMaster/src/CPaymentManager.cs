using System.Collections.Generic;

/// <summary>
/// Talks to the Google Play store: lists products, buys and consumes them, and hands every answer
/// to the payment handler. Created by CPaymentHandler.InitPayment.
/// </summary>
public class CPaymentManager
{
    public enum EPurchaseResult
    {
        OK,
        ERROR,
        CANCELLED
    }

    private static CPaymentManager s_Instance;

    private CPaymentHandler m_Handler;
    private string[] m_ProductIdentifiers = new string[0];
    private List<CPaymentProduct> m_Products = new List<CPaymentProduct>();
    private bool m_ProductsReceived = false;
    private bool m_CheckingConsumables = false;
    private bool m_FinishConsumables = false;
    private System.Action<int> m_ConsumablesChecked;

    public static CPaymentManager Instance
    {
        get { return s_Instance; }
    }

    private CPaymentManager()
    {
        GoogleIABManager.queryInventorySucceededEvent += OnQueryInventorySucceeded;
        GoogleIABManager.queryInventoryFailedEvent += OnQueryInventoryFailed;
        GoogleIABManager.purchaseSucceededEvent += OnPurchaseSucceeded;
        GoogleIABManager.purchaseFailedEvent += OnPurchaseFailed;
    }

    internal static void Init(CPaymentHandler _handler, string _licenseKey)
    {
        if (s_Instance == null)
        {
            s_Instance = new CPaymentManager();
        }
        s_Instance.m_Handler = _handler;
        s_Instance.m_ProductsReceived = false;
        GoogleIAB.init(_licenseKey);
    }

    internal void RequestProducts(string[] _productIdentifiers)
    {
        m_ProductIdentifiers = _productIdentifiers;
        GoogleIAB.queryInventory(m_ProductIdentifiers);
    }

    public void PurchaseProduct(CPaymentProduct _product)
    {
        GoogleIAB.purchaseProduct(_product.Identifier, string.Empty);
    }

    /// <summary>
    /// Tells the store the bought product is used up, so it can be bought again.
    /// </summary>
    public void ConsumeProduct(string _productIdentifier)
    {
        GoogleIAB.consumeProduct(_productIdentifier);
    }

    /// <summary>
    /// Looks for products the store holds as bought but not consumed (the game ended between
    /// purchase and consume). With _finishPurchases each is handed to the handler as a finished
    /// purchase. _callback, if given, gets the number found.
    /// </summary>
    public void CheckConsumableProducts(System.Action<int> _callback, bool _finishPurchases)
    {
        m_CheckingConsumables = true;
        m_FinishConsumables = _finishPurchases;
        m_ConsumablesChecked = _callback;
        GoogleIAB.queryInventory(m_ProductIdentifiers);
    }

    private void OnQueryInventorySucceeded(List<GooglePurchase> _purchases, List<GoogleSkuInfo> _skus)
    {
        m_Products = new List<CPaymentProduct>();
        foreach (GoogleSkuInfo sku in _skus)
        {
            CPaymentProduct product = new CPaymentProduct();
            product.Identifier = sku.productId;
            product.FormattedPrice = sku.price;
            m_Products.Add(product);
        }

        if (!m_ProductsReceived)
        {
            m_ProductsReceived = true;
            m_Handler.OnProductsReceived(m_Products);
        }

        if (m_CheckingConsumables)
        {
            m_CheckingConsumables = false;
            if (m_FinishConsumables)
            {
                foreach (GooglePurchase purchase in _purchases)
                {
                    m_Handler.PurchaseFinished(EPurchaseResult.OK, CreateTransaction(purchase), string.Empty);
                }
            }
            if (m_ConsumablesChecked != null)
            {
                m_ConsumablesChecked(_purchases.Count);
            }
        }
    }

    /// <summary>
    /// The handler still gets an (empty) product list, so a stored receipt can be sent.
    /// </summary>
    private void OnQueryInventoryFailed(string _error)
    {
        CDralaviaDebug.LogError("PaymentManager: store inventory failed: " + _error);
        m_CheckingConsumables = false;
        if (!m_ProductsReceived)
        {
            m_ProductsReceived = true;
            m_Handler.OnProductsReceived(new List<CPaymentProduct>());
        }
    }

    private void OnPurchaseSucceeded(GooglePurchase _purchase)
    {
        m_Handler.PurchaseFinished(EPurchaseResult.OK, CreateTransaction(_purchase), string.Empty);
    }

    private void OnPurchaseFailed(string _error, int _response)
    {
        EPurchaseResult result = (_response == GoogleIAB.BILLING_RESPONSE_RESULT_USER_CANCELED) ? EPurchaseResult.CANCELLED : EPurchaseResult.ERROR;
        m_Handler.PurchaseFinished(result, null, _error);
    }

    private CPaymentTransaction CreateTransaction(GooglePurchase _purchase)
    {
        CPaymentAndroidTransaction trans = new CPaymentAndroidTransaction();
        trans.Identifier = _purchase.orderId;
        trans.ProductIdentifier = _purchase.productId;
        trans.Product = m_Products.Find(p => p.Identifier == _purchase.productId);
        trans.OriginalJson = _purchase.originalJson;
        trans.Signature = _purchase.signature;
        trans.DeveloperPayload = _purchase.developerPayload;
        return trans;
    }
}
