/*
 * Computes a scissor rectangle for GUI content and hands it to scissored shader variants. The
 * constructors and UpdateClipRect turn an element or a rect into four values scaled against the
 * screen, loading the shared static shaders when first needed. Apply then swaps each matching
 * renderer's shader for its scissored variant and sets _ScissorRect on it. CheckElementVisible
 * tests an element's edges against the same visible rect.
 */
using System;
using UnityEngine;

public class CClippingSettings
{
	/// <summary>
	/// Static, so every instance shares the shaders FindShader loads.
	/// </summary>
	private static Shader m_shaderNormal;
	private static Shader m_shaderReverse;
	private static Shader m_shaderReversePM;
	private static Shader m_shaderText;
	
	private static Shader m_shaderTextOutlineRemoved;
	private static Shader m_shaderTextOutlined;
	
	private Vector4 m_ScissorRect = new Vector4();
	
	private Rect m_VisibleRect;
	
	public CClippingSettings(CGuiElement _Element)
	{
		UpdateClipRect(_Element);
	}
	public CClippingSettings(Rect _VisibleRect, CGuiScreen _screen)
	{
		UpdateClipRect(_VisibleRect,_screen);
	}
	
	// make element rect (calc real backup size)
	private static Rect CalcElementScreenRect(CGuiElement _Element)
	{
		Vector2 vSize = _Element.Size;
		
		// Anchor plus position is the element centre; half the size is subtracted to get the
		// lower-left corner. For example, centre (100,50) and size (40,20) give Rect(80,40,40,20).
		Vector3 vAnchor = _Element.GetRelativeAnchor() + _Element.transform.position;
		vAnchor.x = vAnchor.x - vSize.x * 0.5f;
		vAnchor.y = vAnchor.y - (_Element.Size.y * 0.5f);
		
		return new Rect(vAnchor.x,vAnchor.y,_Element.Size.x,_Element.Size.y);
	}
		
	// calc rect in pixel and get the elements from screen
	public void UpdateClipRect(CGuiElement _Element)
	{
		CGuiScreen screen = _Element.GetScreen();
		UpdateClipRect(CalcElementScreenRect(_Element),screen);
	}
	
	// calc get position drom rect (exact as shader)
	public void UpdateClipRect(Rect _VisibleRect, CGuiScreen _screen)
	{
		bool camAdjust = _screen.DoCamAdjustment; 
		Vector2 screenMult = _screen.GetGuiScalingFactor();
		Vector3 screenOffset = _screen.GetCorrectionFactor();
		
		m_VisibleRect = _VisibleRect;
		
		// convert pixel screen to 0 to 1 px normals for shader
		Vector2 middleVector = new Vector2(512.0f,384.0f);
		// Without cam adjustment, the y divisor is scaled by the GUI scaling factor and x is
		// divided further by the correction factor's x.
		if(camAdjust == false)
		{
			middleVector.y = middleVector.y * screenMult.y;
		}
		
		m_ScissorRect = new Vector4();

		
		// x and y of the vector hold the horizontal min and max, z and w the vertical ones. For
		// example, xMin 256 and xMax 768 give 0.5 and 1.5 before any correction.
		m_ScissorRect.x = _VisibleRect.xMin / middleVector.x;
		m_ScissorRect.y = _VisibleRect.xMax / middleVector.x;
		if(camAdjust == false)
		{
			m_ScissorRect.x = m_ScissorRect.x / screenOffset.x;
			m_ScissorRect.y = m_ScissorRect.y / screenOffset.x;
		}
		
		m_ScissorRect.z = _VisibleRect.yMin / middleVector.y;
		m_ScissorRect.w = _VisibleRect.yMax / middleVector.y;
		
		// A lookup happens only while the cached shader is still null, but a shader that stays
		// missing is logged on every call.
		FindShader(ref m_shaderNormal, "dralavia/ScissoredBlendVertexColor");
		FindShader(ref m_shaderReversePM, "dralavia/ScissoredPremulVertexColor");
		FindShader(ref m_shaderReverse, "dralavia/ScissoredBlendShader2Colors");
		FindShader(ref m_shaderText, "dralavia/ScissoredTextShaderRemoveOutline");
		FindShader(ref m_shaderTextOutlineRemoved, "dralavia/ScissoredPackedTextMeshOutlineRemoved");
		FindShader(ref m_shaderTextOutlined, "dralavia/ScissoredPackedTextMeshOutlined");
	}
	
	public void Apply(GameObject _Target)
	{
		Apply(_Target,false);
	}
	// get clipping settings into shaders
	public void Apply(GameObject _Target, bool _IgnoreChilds)
	{
		if(_Target != null)
		{
			Renderer[] rendChilds; 
			// With _IgnoreChilds only the target's own renderer is processed.
			if(_IgnoreChilds)
			{
				rendChilds = new Renderer[1];
				rendChilds[0] = _Target.GetComponent<Renderer>();
			}
			else
			{
				rendChilds = _Target.GetComponentsInChildren<Renderer>();
			}

			foreach(Renderer childRend in rendChilds)
			{
				// The name is read from sharedMaterial, and material is touched only on a match,
				// which in Unity gives that renderer its own material copy. The scissored shader
				// names contain the same substrings, so applying again matches and only refreshes
				// the rect. Renderers that match none are left as they are.
				if(childRend.sharedMaterial.shader.name.Contains("BlendVertexColor") == true)
				{
					childRend.material.shader = m_shaderNormal;			
					childRend.material.SetVector("_ScissorRect",m_ScissorRect);
				}
				else if(childRend.sharedMaterial.shader.name.Contains("PremulVertexColor") == true)
				{
					childRend.material.shader = m_shaderReversePM;
					childRend.material.SetVector("_ScissorRect",m_ScissorRect);
				}
				else if(childRend.sharedMaterial.shader.name.Contains("BlendShader2Colors") == true)
				{
					childRend.material.shader = m_shaderReverse;
					childRend.material.SetVector("_ScissorRect",m_ScissorRect);
				}
				else if(childRend.sharedMaterial.shader.name.Contains("PackedTextMeshOutlineRemoved") == true)
				{
					childRend.material.shader = m_shaderTextOutlineRemoved;
					
					childRend.material.SetVector("_ScissorRect",m_ScissorRect);
				}
				else if(childRend.sharedMaterial.shader.name.Contains("PackedTextMeshOutlined") == true)
				{
					childRend.material.shader = m_shaderTextOutlined;
					
					childRend.material.SetVector("_ScissorRect",m_ScissorRect);
				}
				else if(childRend.sharedMaterial.shader.name.Contains("TextShaderRemoveOutline") == true)
				{
					childRend.material.shader = m_shaderText;
					childRend.material.SetVector("_ScissorRect",m_ScissorRect);
				}
			}
		}
	}
	
	public bool CheckElementVisible(CGuiElement _Element)
	{
		if(_Element != null)
		{
			Vector2 elementSize = _Element.Size;
			
			Vector3 anchorPos = _Element.GetRelativeAnchor() + _Element.transform.position;
			
			float minX = anchorPos.x - elementSize.x * 0.5f;
			float minY = anchorPos.y - _Element.Size.y * 0.5f;
			float maxX = minX + _Element.Size.x;
			float maxY = minY + _Element.Size.y;
			
			// Counts as visible when one of the element's left or right edges lies in the rect's x
			// range and one of its bottom or top edges lies in the y range. For example, rect x 0
			// to 100 and element x 90 to 130 pass on x.
			if((minX >= m_VisibleRect.xMin && minX <= m_VisibleRect.xMax) ||
				(maxX >= m_VisibleRect.xMin && maxX <= m_VisibleRect.xMax))	
			{
				if((minY >= m_VisibleRect.yMin && minY <= m_VisibleRect.yMax) ||
					(maxY >= m_VisibleRect.yMin && maxY <= m_VisibleRect.yMax))
				{
					return true;
				}
			}
		}
		return false;
	}
	
	private void FindShader(ref Shader _shader, string _name)
	{
		if(_shader == null)
			_shader = Shader.Find(_name);
		
		if(_shader == null) CDralaviaDebug.LogError("Could not find shader! (" + _name + ")",CDralaviaLogType.NORMAL);
	}
}
