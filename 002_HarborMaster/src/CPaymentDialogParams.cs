/*
 * Carries the product list into CPaymentDialog; each CPaymentProductLocalClient pairs an
 * identifier with its diamond count, its store product and a display price string that starts
 * empty.
 */
using UnityEngine;

public class CPaymentDialogParams : CLogicParams
{
	public CPaymentProductLocalClient[] Products;

	public CPaymentDialogParams(CPaymentProductLocalClient[] _Products)
	{
		Products = _Products;
	}
}


public class CPaymentProductLocalClient
{
	public string Identifier;
    public int Diamonds;
    public CPaymentProduct Product;

	public string FormattedPrice = string.Empty;

	public override string ToString()
	{
		string returnValue = string.Concat(new string[]
        { 
				Identifier, 
				": Diamonds: ",
				Diamonds.ToString(),
                " FormattedPrice: ",
				FormattedPrice
		});
		return returnValue;
	}
}
