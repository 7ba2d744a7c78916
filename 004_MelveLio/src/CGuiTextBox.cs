/*
 * A GUI text element that finds or adds a tk2dTextMesh and a CGuiTextComponent on its GameObject,
 * copies the component's text into the mesh, and keeps the mesh's anchor offset, text area and
 * display anchor in step with the element's alignment and size. Start runs its setup once, guarded
 * by a flag, and the Text setter calls it first, so text can be set before Unity's own Start. When
 * clipping is on, a clip rectangle is built around the anchored text. Helper methods measure the
 * rendered text and shrink its scale until it fits.
 */
using UnityEngine;

[ExecuteInEditMode]
public class CGuiTextBox : CGuiElement
{
	//////////////////////////////////////////////////////////////////////////
	// Variables

	public tk2dTextMesh																m_TextMesh					 = null;

	public CGuiTextComponent														m_TextComponent				 = null;

	private bool																	m_bStarted					 = false;

	private CClippingSettings m_clipping;

	[SerializeField]
	private bool																	m_bClipped					 = false;

	//////////////////////////////////////////////////////////////////////////
	// Methods
	
	//@see CGuiElement
	#region CGuiElement Overload
	public new Vector3 Scale
	{
		get { if(m_TextMesh != null) {return m_TextMesh.scale; } else { return Vector3.zero; } }
		set { if(m_TextMesh != null) {m_TextMesh.scale = value; m_TextMesh.Commit(); } }
	}

	public Color Color
	{
		get { if(m_TextMesh != null) {return m_TextMesh.color; } else { return Color.magenta; } }
		set { if(m_TextMesh != null) {m_TextMesh.color = value; m_TextMesh.Commit(); } }
	}

	public string Text
	{
		get { if(m_TextComponent != null) {return m_TextComponent.Text; } else if(m_TextMesh != null) {return m_TextMesh.text; } else { return null; } }
		// Start runs first so both components exist. Text then goes through the text component if
		// there is one; otherwise it goes straight into the mesh, which needs Commit to rebuild.
		set { Start(); if(m_TextComponent != null) {m_TextComponent.Text = value; } else if(m_TextMesh != null) {m_TextMesh.text = value; m_TextMesh.Commit();} }
	}
	
	public override EAlignH AlignH
	{
		get
		{
			return base.AlignH;
		}
		set
		{
			base.AlignH						 = value;
			// Changing alignment reapplies the display anchor straight away, not on a later
			// update.
			Anchor();
		}
	}
	
	public override EAlignV AlignV
	{
		get
		{
			return base.AlignV;
		}
		set
		{
			base.AlignV						 = value;
			Anchor();
		}
	}

	public new int LocaId
	{
		get
		{
			return m_TextComponent ? m_TextComponent.LocaId : 0;
		}

		set
		{
			if(m_TextComponent)
			{
				m_TextComponent.LocaId = value;
			}
		}
	}


	public bool Clipped
	{
		get { return this.m_bClipped; }
		set { this.m_bClipped = value; }
	}
	#endregion //CGuiElement Overload


	#region CGuiElement Overload Methods

	public override void Start()
	{
		if(m_bStarted)
		{
			return;
		}

		//Setup TextMesh Component
		m_TextMesh							 = gameObject.GetComponent<tk2dTextMesh>();
		if(m_TextMesh == null)
			m_TextMesh						 = gameObject.AddComponent<tk2dTextMesh>();
		m_TextMesh.AnchorOffset				 = GetRelativeAnchor();
		m_TextMesh.TextArea					 = Size;
		
		//Get textcomponent
		m_TextComponent						 = gameObject.GetComponent<CGuiTextComponent>();
		if(m_TextComponent == null)
			m_TextComponent					 = gameObject.AddComponent<CGuiTextComponent>();
		m_TextComponent.TextBox				 = this;
		

		if(this.m_bClipped)
		{
			// The clip rect's corner is the world position plus the anchor offset, minus half the
			// size. With a 200x50 box at the origin and zero offset, it spans (-100,-25) to
			// (100,25).
			Vector2 anchorPosition = (Vector2)this.transform.position + new Vector2(m_TextMesh.AnchorOffset.x, m_TextMesh.AnchorOffset.y) - (0.5f * Size);
			m_clipping = new CClippingSettings(new Rect(anchorPosition.x, anchorPosition.y, Size.x, Size.y), GetScreen());
			this.m_clipping.Apply(this.gameObject);

			if(this.transform.parent != null)
			{
				Vector3 pos = this.transform.localPosition;
				if(pos.z == 0)
				{
					this.transform.localPosition = new Vector3(this.transform.localPosition.x, this.transform.localPosition.y, this.transform.localPosition.z - 0.1f);
				}
			}
		}

		// Pushes the component's current text into the mesh before anchoring.
		OnTextComponentChanged(); //initial dispatch.

		Anchor();

		base.Start();

		m_bStarted = true;
	}
	
	public void OnTextComponentChanged()
	{
		if(m_TextComponent != null)
		{
			m_TextMesh.text = m_TextComponent.Text;
			if(!m_TextMesh.charsLimited)
			{
				m_TextMesh.maxChars = -1;
			}
			m_TextMesh.Commit();
		}
	}

	public override void UpdateVertices()
	{
		if(m_TextMesh != null)
		{
			m_TextMesh.AnchorOffset		 = GetRelativeAnchor();
		}
	}
	
	protected override void OnResize()
	{
		if(m_TextMesh != null)
		{
			m_TextMesh.TextArea			 = Size;
		}
		
		base.OnResize();
	}
	#endregion //CGuiElement Overload Methods
		
	public bool CheckDimensions()
	{
		if(m_TextMesh != null)
		{
			Vector2 _vDim				 = m_TextMesh.GetMeshDimensionsForString(m_TextMesh.text, true);
			
			// Text fits only if both absolute mesh extents are within m_vSize. With no mesh, the
			// text counts as fitting.
			if(Mathf.Abs(_vDim.x) > m_vSize.x || Mathf.Abs(_vDim.y) > m_vSize.y)
				return false;
		}
		
		return true;
	}
	
	public Vector2 GetTextDimensions()
	{
		Vector2	_vDim				 = m_TextMesh.GetMeshDimensionsForString(m_TextMesh.text, true);
				_vDim.y					 = -_vDim.y;
		return _vDim;
	}

	public void FitToSize()
	{
		if(m_TextComponent != null)
		{
			// Each pass multiplies the scale by 0.95, so four passes leave about 0.81 of the
			// start. The loop ends only once CheckDimensions reports a fit.
			while(!CheckDimensions())
			{
				m_TextMesh.scale		 = m_TextMesh.scale * 0.95f;
			}

			m_TextMesh.Commit();
		}
	}
	
	public void SetTextParameters(object[] _Parameters)
	{
		// Uses the current LocaId, which reads as 0 when there is no text component.
		Text							 = CDralaviaLocaManager.GetInstance().Get(LocaId, _Parameters);
	}
	
	public void SetTextParameters(int _LocaId, object[] _Parameters)
	{
		Text							 = CDralaviaLocaManager.GetInstance().Get(_LocaId, _Parameters);
	}

	private void Anchor()
	{
		// Packs vertical and horizontal alignment into one index: AlignV 1 with AlignH 2 gives 5,
		// which is TextAnchor.MiddleRight.
		TextAnchor _zTextAnchor			 = (TextAnchor)((int)AlignV * 3 + (int)AlignH);

		if(m_TextMesh != null)
		{
			m_TextMesh.SetDisplayAnchor(_zTextAnchor);
		}
	}
}
