/*
 * A CGuiImage variant for sliced sprites. On Start it reuses an existing tk2dSlicedSprite or adds
 * one with legacyMode turned off. SetDimensions then resizes it either by scaling the sprite or by
 * writing the sliced dimensions directly.
 */
using UnityEngine;

/// <summary>
/// Represents a widget backed by a texture. Sliced version for tk2dSlicedSprite. 
/// </summary>

public class CGuiImageSliced : CGuiImage
{
	// public API
	
	public tk2dSlicedSprite SlicedSprite
	{
		get
		{
			if( m_Sprite == null )
				m_Sprite = gameObject.GetComponent< tk2dSlicedSprite >();
			return m_Sprite as tk2dSlicedSprite;
		}
		set { m_Sprite = value; }
	}

	protected override void CheckAndAddComponent()
	{
		m_Sprite = gameObject.GetComponent< tk2dSlicedSprite >();
		if( m_Sprite == null )
		{
			tk2dSlicedSprite _spr = gameObject.AddComponent< tk2dSlicedSprite >();
			_spr.legacyMode = false;
			m_Sprite = _spr;
		}
	}
	
	public override void UpdateVertices()
	{
		if ( m_Sprite != null )
		{
			m_Sprite.AnchorOffset = GetRelativeAnchor();
			m_Sprite.AnchorOffset = new Vector3( m_Sprite.AnchorOffset.x / m_Sprite.scale.x, m_Sprite.AnchorOffset.y / m_Sprite.scale.y, m_Sprite.AnchorOffset.z / m_Sprite.scale.z );
			
			m_Sprite.UpdateVertices();
		}
	}

	public void SetDimensions( Vector3 _NewSize )
	{
		// Legacy sliced sprites get their size from their scale, so they go through ScaleToSize.
		// Other sliced sprites keep their size in dimensions, which is also where RecalculateSize
		// reads it from.
		if( SlicedSprite.legacyMode )
			ScaleToSize( _NewSize );
		else
		{
			Size = _NewSize;
			SlicedSprite.dimensions = _NewSize;
			UpdateVertices();
		}
	}
}
