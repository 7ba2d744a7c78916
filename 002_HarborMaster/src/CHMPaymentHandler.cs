/*
 * Runs in-app purchases for the "android" product list and makes sure each purchase receipt
 * reaches the server through PaymentCommunication, even across restarts. The constructor reads the
 * products from XML. InitPayment hands their identifiers to the base handler, and PurchaseReady
 * attaches the store prices and marks payment as initialized. A successful PurchaseFinished builds
 * a CPaymentData, stores it in memory and in PlayerPrefs, records analytics and consumes the
 * product. While that data is pending, Update sends it whenever no request is in flight. An OK or
 * REFUSED response deletes it, and any other response keeps it so a later Update sends it again.
 */
using UnityEngine;
using System.Collections.Generic;
using HarborMaster;
using Dralavia.Xml;

/// <summary>
/// HM specific payment handler
/// </summary>
public class CHMPaymentHandler : CPaymentHandler
{
    /// <summary>
    /// PlayerPrefs key for the single pending purchase; saving a new purchase overwrites any
    /// receipt still pending under it.
    /// </summary>
    public static string PLAYERPREFS_PURCHASE_DATA = "purchase";

    #region PaymentCommunication

    ///<summary> Data saved for PaymentCommunication to the server. </summary>
    private sealed class CPaymentData
    {
        public string product_id;
        public string receipt;

        /// <summary>
        /// Serializes to a JSON object with keys "id" and "rcpt"; LoadFromStringSave reads the same
        /// keys, so the two methods must change together.
        /// </summary>
        public string ToStringForSave()
        {
            SimpleJSON.JSONNode jsonNode = new SimpleJSON.JSONClass();

            jsonNode["id"] = product_id;
            jsonNode["rcpt"] = receipt;

            return jsonNode.ToString();
        }
        public void LoadFromStringSave(string str)
        {
            SimpleJSON.JSONNode jsonNode = SimpleJSON.JSON.Parse(str);

            product_id = jsonNode.GetProp("id").Value;
            receipt = jsonNode.GetProp("rcpt").Value;
        }
    }

    /// <summary>
    /// Purchase not yet confirmed by the server; while non-null, Update keeps sending it. Set by
    /// SavePaymentData and LoadData, cleared only by DeletePaymentData.
    /// </summary>
    private CPaymentData m_PaymentData;
    /// <summary>
    /// Set only in PurchaseReady, so neither purchases nor resending a stored receipt start before
    /// the store products have been matched.
    /// </summary>
    private bool m_PaymentInitialized = false;
    /// <summary>
    /// True from PurchaseProduct until PurchaseFinished, blocking IsPaymentReady for that time.
    /// </summary>
    private bool m_PurchaseInitialized = false;
    /// <summary>
    /// True while a PaymentRequest awaits its response; without it Update would send a new request
    /// on every call.
    /// </summary>
    private bool m_PaymentCommunicationActive = false;
    /// <summary>
    /// Created by the first send and reused on retries; removed only on an OK or REFUSED response.
    /// </summary>
    CWaitingInfoPopup m_WaitingInfo;

    #endregion

    #region properties

    public bool IsPaymentInitialized
    {
        get { return m_PaymentInitialized; }
    }

    public bool IsPaymentReady
    {
        get
        {
            return
                m_PaymentInitialized &&
                !m_PurchaseInitialized &&
                !m_PaymentCommunicationActive;
        }
    }
    #endregion
    #region products

    /// <summary>
    /// Filled by LoadPackages in XML order; PurchaseProduct takes an index into this list.
    /// </summary>
    public List<CPaymentProductLocalClient> products;

    #endregion

    #region constructors

    // Singleton pattern
    protected CHMPaymentHandler()
    {
        // Parse config file for product & package-mapping
        LoadPackages();

        // Load PaymentCommunication here, because sometimes getting
        // products is not successfull but we still have to send
        // the receipt to the server
        PaymentCommunication.Init();

        // A receipt saved by an earlier session is loaded here and is sent by Update once
        // PurchaseReady has run.
        LoadData();
    }
    #endregion

    #region Singleton: CPaymentHandler

    /// <summary>
    /// Creates the instance on first access
    /// </summary>
    /// <value>The instance.</value>
    public static CHMPaymentHandler Instance
    {
        get
        {
            // Created lazily on first access; the instance is kept in the base class field
            // s_Instance.
            if (s_Instance == null)
            {
                s_Instance = new CHMPaymentHandler();
            }

            return (CHMPaymentHandler) s_Instance;
        }
    }

    #endregion

    #region CPaymentHandler

    public void InitPayment()
    {
        // Identifiers go out in list order; initialization finishes only when the PurchaseReady
        // override below is called.
        base.InitPayment(GetProductIdentifiers(), CRGlobals.ANDROID_BASE64_LICENSE_KEY);
    }

    /// <summary>
    /// Reads only the first "packagelist" element whose id is "android"; each of its child nodes
    /// becomes one product with id "id" and a diamond count from "rc".
    /// </summary>
    private void LoadPackages()
    {
        // Determine platform
        string platformId = "android";

        // Get xml nodes
        XmlElement productsNode = CMiscUtils.LoadXmlFromFile("Assets/Resources/Data/payment_packages.xml") as XmlElement;
        CDralaviaDebug.Assert(productsNode != null, "payment_packages.xml could not be loaded!");

        products = new List<CPaymentProductLocalClient>();

        foreach (XmlNode child in productsNode.ChildNodes)
        {
            // Skips non-element nodes, other element names and lists for other platform ids.
            if (child.NodeType != XmlNodeType.Element || child.Name != "packagelist" || child.Attributes["id"].Text != platformId)
                continue;

            foreach (XmlNode product in child.ChildNodes)
            {
                // Read xml data
                string identifier = product.Attributes["id"].Text;
                string diamonds = product.Attributes["rc"].Text;

                CPaymentProductLocalClient p = new CPaymentProductLocalClient();
                p.Identifier = identifier;
                // int.Parse throws a FormatException for values such as "12.5", which would abort
                // loading.
                p.Diamonds = int.Parse(diamonds);

                products.Add(p);

                CDralaviaDebug.Log("PaymentHandler: Added product: " + p.ToString());
            }

            // Only needed platformId node
            // Just doing a break for future changes
            break;
        }

        // Logs 0 when no matching list exists, leaving an empty product list.
        CDralaviaDebug.Log("PaymentHandler: Num Products loaded: " + products.Count);
    }

    /// <summary>
    /// Gets the product identifiers.
    /// </summary>
    /// <returns>The product identifiers.</returns>
    public string[] GetProductIdentifiers()
    {
        // Index i in the result is the same product as products[i].
        string[] ids = new string[products.Count];
        for (int i = 0; i < products.Count; i++)
        {
            ids[i] = products[i].Identifier;
        }

        return ids;
    }

    /// <summary>
    /// Matches each local product to the store product with the same identifier; products without a
    /// match keep a null Product, so PurchaseProduct rejects them. Initialization is flagged even
    /// if some products did not match.
    /// </summary>
    protected override void PurchaseReady(List<CPaymentProduct> _products)
    {
        base.PurchaseReady(_products);

        for (int i = 0; i < products.Count; i++)
        {
            foreach (CPaymentProduct product in _products)
            {
                if (product.Identifier == products[i].Identifier)
                {
                    products[i].Product = product;
                    products[i].FormattedPrice = product.FormattedPrice;
                }
            }

            // Only an empty price string logs an error; a product without a match keeps its
            // previous price.
            if (products[i].FormattedPrice == string.Empty)
            {
                CDralaviaDebug.LogError("api product not exists: " + products[i].Identifier);
            }
        }

        m_PaymentInitialized = true;
    }

    /// <summary>
    /// An index is accepted only if it lies within the list and its product was matched by
    /// PurchaseReady; with 3 products, index 3 fails the Count check.
    /// </summary>
    public void PurchaseProduct(int _productIdx)
    {
        // Check products
        if (_productIdx < 0 
            || products == null 
            || products.Count <= _productIdx 
            || products[_productIdx].Product == null)
        {
            CDralaviaDebug.LogWarning("products or product idx invalid!");
            return;
        }

        if (CPaymentManager.Instance != null)
        {
            CDralaviaDebug.Log("Try to purchase product: " + products[_productIdx].Identifier);
            // Set before the call, so IsPaymentReady is false until PurchaseFinished clears it.
            m_PurchaseInitialized = true;
            CPaymentManager.Instance.PurchaseProduct(products[_productIdx].Product);
        }
        else
        {
            CDralaviaDebug.LogWarning("Payment manager not initialized");
        }
    }

    public override void PurchaseFinished(CPaymentManager.EPurchaseResult result, CPaymentTransaction trans, string msg)
    {
        // Cleared for every result, so a failed or cancelled purchase does not block the next one.
        m_PurchaseInitialized = false;

        // Only OK with a non-null transaction counts as success; OK with a null transaction falls
        // into the else branch.
        if (result == CPaymentManager.EPurchaseResult.OK && trans != null)
        {
            // Successful transaction
            CDralaviaDebug.Log("PurchaseFinished: " + trans.Identifier + "; " + trans.ProductIdentifier);

            // We need to remove the payment dialog because the use choose sth right
            CLogicManager.Instance.RemoveLogic(typeof(CPaymentDialog));

            // We have the purchase data set
            CPaymentData pd = PreparePaymentData(trans);


            // Analytics
            {
                double revenue; string currencyString;
                CMiscUtils.ParseCurrencyString(trans.Product.FormattedPrice, out revenue, out currencyString);

                Dralavia.Plugins.CMobileAppTrackingPurchaseEvent analyticsData = new Dralavia.Plugins.CMobileAppTrackingPurchaseEvent();
                analyticsData.packageId = pd.product_id;
                analyticsData.revenue = revenue;
                analyticsData.currencySymbol = currencyString;
                analyticsData.receipt = pd.receipt;

                Dralavia.Plugins.CMobileAppTrackingManager.Instance.TrackEvent(Dralavia.Plugins.EMobileAppTrackingEvent.Payment, analyticsData);
            }

            // Consumed after PreparePaymentData has saved the receipt, so the receipt is kept for
            // the later send in Update.
            CPaymentManager.Instance.ConsumeProduct(trans.ProductIdentifier);
        }
        else
        {
            // Only ERROR shows the failure dialog; every other non-success result shows the
            // cancelled dialog.
            if (result == CPaymentManager.EPurchaseResult.ERROR)
            {
                // Error on transaction
                CRDialogIds dialogData = new CRDialogIds(
                    "PaymentIAPFailed",
                    11200,
                    94);
                
                CLogicQueueManager.Instance.QueueLogic<CDialog>(dialogData);
            }
            else //Cancelled by User
            {
                CRDialogIds dialogData = new CRDialogIds(
                    "PaymentIAPCanceled",
                    11200,
                    95);
                
                CLogicQueueManager.Instance.QueueLogic<CDialog>(dialogData);
            }
        }
    }

    #endregion
    #region routine methods: Payment Communication

    /// <summary>
    /// Check our stored Transaction
    /// </summary>
    public void Update()
    {
        // Re-Send payment request
        if (m_PaymentInitialized && m_PaymentData != null && !m_PaymentCommunicationActive)
        {
            CDralaviaDebug.Log("(Re-)Sending payment request to alvario.");
            // Set before the request so later Update calls wait for this response.
            m_PaymentCommunicationActive = true;

            // Add waiting info popup
            if (m_WaitingInfo == null)
            {
                string msg = CSingleton<CDralaviaLocaManager>.GetInstance().Get(98);

                CWaitingInfoPopupParams wipp = new CWaitingInfoPopupParams("PaymentInProgress", msg);
                wipp.doPopup = false;

                m_WaitingInfo = CLogicManager.Instance.AddLogicExclusive<CWaitingInfoPopup>(wipp);
            }

            // Call payment
            PaymentCommunication.Instance.delegatePaymentResponse += PaymentCommunicationResult;
            // The handler is added just before each request and removed first thing in
            // PaymentCommunicationResult, so it runs once per request.
            PaymentCommunication.Instance.PaymentRequest(m_PaymentData.product_id, m_PaymentData.receipt);
        }
    }

    private void PaymentCommunicationResult(PaymentCommunication.EResponseType a, string b)
    {
        PaymentCommunication.Instance.delegatePaymentResponse -= PaymentCommunicationResult;
        // Cleared after unsubscribing so the next Update may send again if the data is still
        // pending.
        m_PaymentCommunicationActive = false;

        // OK and REFUSED both end the attempt by deleting the pending data; any other result
        // leaves the data and the waiting popup in place.
        switch (a)
        {
            case PaymentCommunication.EResponseType.OK:
                {
                    CDralaviaDebug.Log("PaymentCommunication success!");

                    // Reset payment data
                    DeletePaymentData();

                    // remove waiting info popup
                    if (m_WaitingInfo != null)
                    {
                        CLogicManager.Instance.RemoveLogic(m_WaitingInfo);
                        m_WaitingInfo = null;
                    }

                    CRDialogIds dialogData = new CRDialogIds(
                        "PaymentSuccess",
                        49,
                        97);

                    CLogicQueueManager.Instance.QueueLogic<CDialog>(dialogData);
                    break;
                }

            case PaymentCommunication.EResponseType.REFUSED:
                {
                    CDralaviaDebug.LogWarning("PaymentCommunication refused: " + a.ToString() + " message: " + b);

                    // Reset payment data
                    DeletePaymentData();

                    // remove waiting info popup
                    if (m_WaitingInfo != null)
                    {
                        CLogicManager.Instance.RemoveLogic(m_WaitingInfo);
                        m_WaitingInfo = null;
                    }

                    CRDialogIds dialogData = new CRDialogIds(
                        "PaymentRefused",
                        11200,
                        93);

                    CLogicQueueManager.Instance.QueueLogic<CDialog>(dialogData);
                    break;
                }

            default:
                {
                    // The data stays pending, so the next Update call sends the same request
                    // again.
                    CDralaviaDebug.LogError("PaymentCommunication error: " + a.ToString() + " message: " + b);
                    break;
                }
        }
    }

    #endregion

    #region Save Purchase Data

    /// <summary>
    /// Prepares the purchase data for communication and payment.
    /// Save it if necessary.
    /// This method is called after a successfull purchase
    /// </summary>
    /// <returns>The google purchase data.</returns>
    /// <param name="trans">The finished transaction</param>
    private CPaymentData PreparePaymentData(CPaymentTransaction trans)
    {
        CPaymentData pd = new CPaymentData();

        // A dummy transaction carries its receipt directly and needs no wrapping.
        if (trans is CPaymentDummyTransaction)
        {
            string receipt = ((CPaymentDummyTransaction)trans).Receipt;
            pd.product_id = trans.ProductIdentifier;

            pd.receipt = receipt;
            SavePaymentData(pd);
            return pd;
        }

        pd.product_id = trans.ProductIdentifier;

        // Every non-dummy transaction is cast to CPaymentAndroidTransaction; any other type throws
        // InvalidCastException here.
        CPaymentAndroidTransaction at = (CPaymentAndroidTransaction)trans;

        SimpleJSON.JSONNode standardContainer = new SimpleJSON.JSONClass();
        // The receipt is a JSON object holding the URL-unescaped purchase JSON, the developer
        // payload (an empty string when null) and the signature.
        standardContainer["json"] = UnityEngine.WWW.UnEscapeURL(at.OriginalJson);
        standardContainer["developerPayload"] = at.DeveloperPayload != null ? at.DeveloperPayload : "";
        standardContainer["signature"] = at.Signature;

        pd.receipt = standardContainer.ToString();

        SavePaymentData(pd);

        return pd;
    }

    private void SavePaymentData(CPaymentData pd)
    {
        // Memory and PlayerPrefs are updated together so Update and the next session see the same
        // pending purchase.
        m_PaymentData = pd;
        string _data = pd.ToStringForSave();
        
        // Save piece of information
        PlayerPrefs.SetString(PLAYERPREFS_PURCHASE_DATA, _data);
    }

    private void LoadData()
    {
        // Without a saved key, m_PaymentData stays null and Update sends nothing.
        if (PlayerPrefs.HasKey(PLAYERPREFS_PURCHASE_DATA))
        {
            string _data = PlayerPrefs.GetString(PLAYERPREFS_PURCHASE_DATA);

            CPaymentData pd = new CPaymentData();
            pd.LoadFromStringSave(_data);
            m_PaymentData = pd;
        }
    }

    private void DeletePaymentData()
    {
        // Clears the in-memory and the stored copy, ending all further resends.
        m_PaymentData = null;
        PlayerPrefs.DeleteKey(PLAYERPREFS_PURCHASE_DATA);
    }

    #endregion
}
