using UnityEngine;

/// <summary>
/// Represents a widget backed by a texture.
/// </summary>

[ExecuteInEditMode]
public class CGuiImage : CGuiElement
{
	// public API

	protected tk2dBaseSprite m_Sprite = null;

	/// <summary>
	/// The getter only finds a plain tk2dSprite; a sliced sprite set through the setter or added by
	/// the subclass comes back as null here.
	/// </summary>
	public tk2dSprite Sprite
	{
		get
		{
			if( m_Sprite == null )
				m_Sprite = gameObject.GetComponent< tk2dSprite >();
			return m_Sprite as tk2dSprite;
		}
		set { m_Sprite = value; }
	}

	/// <summary>
	/// Recalculates the dimensions from the sprite.
	/// </summary>
	public void RecalculateSize()
	{
		if ( m_Sprite != null )
		{
			bool spriteSizeFound = true;

			// Non-legacy sliced sprites carry their own dimensions, so the mesh-vertex measurement
			// below is skipped for them.
			if ( m_Sprite is tk2dSlicedSprite )
			{
				tk2dSlicedSprite _slicedSprite = m_Sprite as tk2dSlicedSprite;

				if ( _slicedSprite.legacyMode == false )
				{
					spriteSizeFound = false;
					Size = _slicedSprite.dimensions;
				}
			}

			if ( spriteSizeFound == true )
			{
				// Vertices 0 to 1 span the width and 1 to 2 the height, scaled by the sprite's own
				// scale; a definition with fewer than four positions leaves Size unchanged.
				tk2dSpriteDefinition _spriteDef = m_Sprite.collection.spriteDefinitions[ m_Sprite.spriteId ];
				if ( ( _spriteDef != null ) && ( _spriteDef.positions.Length >= 4 ) )
				{
					Vector2 _size = new Vector2();
					_size.x = ( _spriteDef.positions[ 1 ].x - _spriteDef.positions[ 0 ].x ) * m_Sprite.scale.x;
					_size.y = ( _spriteDef.positions[ 2 ].y - _spriteDef.positions[ 1 ].y ) * m_Sprite.scale.y;

					Size = _size;
				}
			}
		}
	}

	/// <summary>
	/// This function instances a new mesh so it doesn't change all other widgets
	/// </summary>
	public void InstantiateMesh()
	{
		// Writing .mesh on a copy of sharedMesh keeps edits from reaching every widget that shares
		// the original mesh.
		GetComponent< MeshFilter >().mesh = ( Mesh )GameObject.Instantiate( GetComponent< MeshFilter >().sharedMesh );
	}

	// public message handlers

	// OnStart event handler
	public override void Start()
	{
		// The sprite must exist before base.Start runs, because the base start may size or lay out
		// the element.
		CheckAndAddComponent();
		
		base.Start();
	}

	// Code that adds the actual sprite component. Override this when you'd like to change the
	// component added, for example when a tk2dSprite or tk2dSlicedSprite needs to be added
	protected virtual void CheckAndAddComponent()
	{
		m_Sprite = gameObject.GetComponent< tk2dSprite >();
		if ( m_Sprite == null )
			m_Sprite = gameObject.AddComponent< tk2dSprite >();
	}
	
	public void ScaleToHSize( float _fSizeH )
	{
		RecalculateSize();
		
		// Ratio of wanted to current width; the scale is multiplied uniformly so the aspect ratio
		// is kept, e.g. width 50 to 100 doubles both axes. A zero current width divides by zero.
		float _fScaleRatioX = _fSizeH / m_vSize.x;
		m_Sprite.scale *= _fScaleRatioX;

		Vector2 _NewSize = Size;
		_NewSize *= _fScaleRatioX;
		Size = _NewSize;
	}

	public void ScaleToVSize( float _fSizeV )
	{
		RecalculateSize();
		
		float _fScaleRatioY = _fSizeV / m_vSize.y;
		m_Sprite.scale *= _fScaleRatioY;

		Vector2 _NewSize = Size;
		_NewSize *= _fScaleRatioY;
		Size = _NewSize;
	}

	public void ScaleToSize( Vector2 _NewSize )
	{
		RecalculateSize();

		// Each axis is scaled on its own, so the aspect ratio can change; e.g. 40x20 to 80x10
		// gives ratios 2 and 0.5.
		float _fScaleRatioX = _NewSize.x / m_vSize.x;
		float _fScaleRatioY = _NewSize.y / m_vSize.y;
		
		Vector3 ScaleVector = m_Sprite.scale;
		ScaleVector.x *= _fScaleRatioX;
		ScaleVector.y *= _fScaleRatioY;
		m_Sprite.scale = ScaleVector;
		
		Size = _NewSize;
	}

	public void ScaleToSize( float _fSizeX, float _fSizeY )
	{
		ScaleToSize( new Vector2( _fSizeX, _fSizeY ) );
	}
	
	public override void UpdateVertices()
	{
		if ( m_Sprite != null )
		{
			m_Sprite.AnchorOffset = GetRelativeAnchor();
			// The anchor is divided by the sprite scale because tk2d applies scale after the
			// offset, so the offset lands at the right place in unscaled units.
			m_Sprite.AnchorOffset = new Vector3( m_Sprite.AnchorOffset.x / m_Sprite.scale.x, m_Sprite.AnchorOffset.y / m_Sprite.scale.y, m_Sprite.AnchorOffset.z / m_Sprite.scale.z );
					
			m_Sprite.UpdateVertices();
		}
	}
}
