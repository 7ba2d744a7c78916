/*
 * Drives the look and enabled state of a shop entry. SetAvailable enables or disables the main
 * button and greys out the sliced background, and SetShineVisible toggles a child element named
 * "Shine". Shaders and a texture for the states are looked up lazily and cached in static fields
 * shared by all buttons.
 */
using UnityEngine;

using HarborMaster;
using HarborMaster.Gui;


public class CBaseShopButton : MonoBehaviour {
	[HideInInspector] public CGuiElement rootElement;
	[HideInInspector] public CGuiButton button;
	[HideInInspector] public CGuiButton buttonInfo;

	static Shader m_GuiElementUnavailableShader = null;
	static Shader m_GuiElementAvailableShader = null;
	static Texture m_GuiElementUnavailableTexture = null;
	
	
	public static Shader GuiElementUnavailableShader
	{
		get
		{
			// Shader.Find runs again only while the cached value is null, so a failed lookup is
			// retried on the next access.
			if(m_GuiElementUnavailableShader == null)
			{
				m_GuiElementUnavailableShader = Shader.Find("dralavia/GuiUnavailable");
			}
			
			return m_GuiElementUnavailableShader;
		}
	}
	
	public static Shader GuiElementAvailableShader
	{
		get
		{
			if(m_GuiElementAvailableShader == null)
			{
				m_GuiElementAvailableShader = Shader.Find("dralavia/ScissoredBlendVertexColor");
			}
			
			return m_GuiElementAvailableShader;
		}
	}
	
	public static Texture GuiElementUnavailableTexture
	{
		get
		{
			if(m_GuiElementUnavailableTexture == null)
			{
				m_GuiElementUnavailableTexture = Resources.Load("Gui/Textures/background_gradient") as Texture2D;
			}
			
			return m_GuiElementUnavailableTexture;
		}
	}



	public void SetAvailable(bool _available)
	{
		ChangeMaterialShaderToAvailable(_available);
		button.Enabled = _available;
		if (buttonInfo != null)
		{
			// The info button is enabled in both states, so its details stay reachable for an
			// unavailable item.
			buttonInfo.Enabled = true;
		}
	}
	
	
	
	public void ChangeMaterialShaderToAvailable(bool _bAvailable)
	{
		GameObject guiImageObject = CUnityUtils.FindGameObject(gameObject, "GuiImageSliced_BG");
		if (guiImageObject != null)
		{
			CGuiImageSliced sliceImage = guiImageObject.GetComponent<CGuiImageSliced>();
			if (sliceImage != null)
			{
				if (_bAvailable)
				{
					sliceImage.gameObject.renderer.material.shader = GuiElementAvailableShader;
					CGuiHelper.SetSaturation(sliceImage.gameObject, 1.0f);
				}
				else
				{
					// The unavailable state keeps the current shader and only drops saturation to
					// 0.25, while the available branch restores both the shader and full
					// saturation.
					CGuiHelper.SetSaturation(sliceImage.gameObject, 0.25f);
				}
				return;
			}
		}
		CDralaviaDebug.LogError("Error changing shader!");
	}
	
	
	public void SetShineVisible(bool _Visible)
	{
		CGuiElement shineElement = CUnityUtils.FindScript<CGuiElement>(rootElement.gameObject, "Shine");
		if (shineElement)
		{
			shineElement.RenderActive = _Visible;
			shineElement.Enabled = _Visible;
		}
	}
}
