/// <summary>
/// A product as the store offers it; FormattedPrice is the store's price text, e.g. "0.99 EUR".
/// </summary>
public class CPaymentProduct
{
    public string Identifier;
    public string FormattedPrice;
}
