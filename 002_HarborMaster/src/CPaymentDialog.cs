/*
 * Opens a store dialog that lists up to six purchasable products from CHMPaymentHandler and
 * forwards a tapped pack to its PurchaseProduct by index. OpenDialog blocks a second copy with a
 * static flag that only OnEnd clears, then adds the dialog exclusively with the handler's product
 * list as params. OnStart instantiates one button template per product into a 3-by-2 grid under
 * the PaymentBG element, fills the price and diamond labels, and picks one of three render
 * variants. Button events carry the product index after a fixed prefix, which OnGuiButtonReleased
 * parses back.
 */
using UnityEngine;


public class CPaymentDialog : CGuiLogicBase
{
	private static bool sDialogIsOpened = false;

	private CPaymentDialogParams m_params;
	private string m_EventIdentifierPrefix;

	static CPaymentDialog()
	{
	}

	/// <summary>
	/// The pack buttons' events are the prefix followed by the product index.
	/// </summary>
	public CPaymentDialog()
	{
		Scene = "PaymentDialog";
		m_EventIdentifierPrefix = "BtnPaymentProduct";
	}

	public static void OpenDialog()
	{
		// Returns without effect while a dialog is open; if the handler instance is null, nothing
		// opens and the flag stays false.
		if(sDialogIsOpened)
			return;

		if(CHMPaymentHandler.Instance != null)
		{
			CPaymentDialogParams Params = new CPaymentDialogParams(CHMPaymentHandler.Instance.products.ToArray());
            CLogicManager.Instance.AddLogicExclusive<CPaymentDialog>(Params);

			sDialogIsOpened = true;
		}
	}

	public override void OnParams(CLogicParams _Params)
	{
		base.OnParams(_Params);
		m_params = (CPaymentDialogParams) _Params;
	}

	public override void OnStart()
	{
		CPaymentManager.Instance.CheckConsumableProducts(null, true);

		base.OnStart();

        GameObject coinPrefab = (GameObject)Resources.Load("GuiButton_TemplatePayment");

		CGuiElement dialogBg = FindElement("PaymentBG");

		if(dialogBg != null)
		{
			if(coinPrefab != null)
			{
				float xOffset = 200.0f;

                float yOffsetTop = 170.0f;
                float yOffsetBottom = yOffsetTop - 115.0f;

				Vector3 vPlacementPoint = new Vector3(-xOffset, 0, 150.0f);

				// Slots beyond the product count are skipped, and products past index 5 are never
				// shown.
				for(int i = 0; i < 6; i++)
				{
					if(m_params != null && m_params.Products != null && m_params.Products.Length > i)
					{
						GameObject coin = (GameObject) Object.Instantiate(coinPrefab);
						coin.name = coin.name + i;

						// Columns step -200, 0, 200 from the left: indices 0 and 3 restart at
						// -xOffset, and the others add xOffset to the previous x.
						if(i % 3 == 0)
                        {
                            vPlacementPoint.x = -xOffset;
                        }
						else
                        {
                            vPlacementPoint.x += xOffset;
                        }

                        // Indices 0–2 sit at y 55 (170 - 115) and indices 3–5 at y -115.
                        if (i < 3)
                        {
                            vPlacementPoint.y = yOffsetBottom;
                        }
                        else
                        {
                            vPlacementPoint.y = - (yOffsetTop - yOffsetBottom);
                        }

						coin.transform.position = vPlacementPoint;
						coin.transform.parent = dialogBg.transform;
						CUnityUtils.SetLayerRecursive(coin.gameObject, dialogBg.gameObject.layer); 

						CGuiButton btn = coin.GetComponent<CGuiButton>();
						if(btn != null)
						{
							btn.Priority = 10.0f;
							// For example, product 4 gets the event BtnPaymentProduct4, which
							// OnGuiButtonReleased turns back into index 4.
							btn.EventIdentifier = m_EventIdentifierPrefix + i;
						}

                        CGuiTextBox priceTextBox = CUnityUtils.FindScript<CGuiTextBox>(coin.gameObject, "TB");
                        if (priceTextBox != null)
						{
                            priceTextBox.Text = m_params.Products[i].FormattedPrice;
						}

                        CGuiTextBox diamondsTextBox = CUnityUtils.FindScript<CGuiTextBox>(coin.gameObject, "TB_Icon");
						if(diamondsTextBox != null)
						{
							diamondsTextBox.Text = m_params.Products[i].Diamonds.ToString();
						}

						CGuiElement renderComponent1 = CUnityUtils.FindScript<CGuiElement>(coin.gameObject, "RC1");
						CGuiElement renderComponent2 = CUnityUtils.FindScript<CGuiElement>(coin.gameObject, "RC2");
						CGuiElement renderComponent3 = CUnityUtils.FindScript<CGuiElement>(coin.gameObject, "RC3");

						if(renderComponent1 != null && renderComponent2 != null && renderComponent3 != null)
						{
							bool Active1 = false; 
							bool Active2 = false; 
							bool Active3 = false; 

							// Products 0–1 show RC1, 2–3 show RC2 and 4–5 show RC3; the variant is
							// switched only when all three elements exist.
							if(i < 2)
							{
								Active1 = true; 
								Active2 = false; 
								Active3 = false; 
							}
							else if(i < 4)
							{
								Active1 = false; 
								Active2 = true; 
								Active3 = false; 
							}
							else
							{
								Active1 = false; 
								Active2 = false; 
								Active3 = true; 
							}

							renderComponent1.Enabled = Active1;
							renderComponent1.RenderActive = Active1;

							renderComponent2.Enabled = Active2;
							renderComponent2.RenderActive = Active2;

							renderComponent3.Enabled = Active3;
							renderComponent3.RenderActive = Active3;
						}
					}
				}
			}
		}
	}

	public override void OnUpdate()
	{
		base.OnUpdate();
	}

	public override void OnGuiButtonReleased(CGuiButton _Button, string _EventIdentifier)
	{
		if(_EventIdentifier == "BtnClose")
		{
			CLogicManager.Instance.RemoveLogic(this);
		}
		else if (_EventIdentifier.StartsWith(m_EventIdentifierPrefix))
		{
			try
			{
				// The suffix after the prefix is converted to an int; a non-numeric suffix throws,
				// and the catch logs the message instead of purchasing.
				int productIndex = System.Convert.ToInt32(_EventIdentifier.Substring(m_EventIdentifierPrefix.Length, _EventIdentifier.Length - m_EventIdentifierPrefix.Length));
				CHMPaymentHandler.Instance.PurchaseProduct(productIndex);
			}
			catch (System.Exception e)
			{
				string exceptionText = e.Message;
				CDralaviaDebug.LogError("PaymentDialog: " + exceptionText);
			}
		}
	}

	public override void OnEnd()
	{
		base.OnEnd();
		// Clearing the flag here lets OpenDialog open the dialog again once this one has ended.
		sDialogIsOpened = false;
	}
}
