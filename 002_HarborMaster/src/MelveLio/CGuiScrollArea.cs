/*
 * Scrolls a chain of GUI GameObjects inside a fixed rectangle using pointer drag with inertia,
 * optional snapping and optional clipping. Elements are held in a linked list whose order mirrors
 * a transform chain. Each element is parented to the one before it and offset by that one's size,
 * so moving only the head's localPosition scrolls them all. SetupScrollArea, run from Start or
 * Init, records the head, finds the input hit area and computes the allowed world rectangle. Each
 * ScreenUpdate turns input into a motion vector and adds the snapping pull.
 * RepositionScrollByMotionAmmount then clamps that vector against the rectangle and subtracts it
 * from the head.
 */
using UnityEngine;
using System;
using System.Collections.Generic;



namespace MelveLio
{
 [dralaviaCreateWrapper]
 public class CGuiScrollArea : CGuiElement
{
	/// <summary>
	/// Axes that may scroll, as bit flags that may be combined. Drag input and the bounds tests
	/// check each bit, but the insert methods only stack elements downward when the value is
	/// exactly VER, so HOR | VER lays elements out horizontally.
	/// </summary>
	[Flags]
	public enum EScrollFlags
	{
		HOR	= 1,
		VER	= 2
	}
	
	[SerializeField]
	public EScrollFlags m_eScrollFlags		= EScrollFlags.HOR;
	public 	bool		m_AutoScrollEnabled = false;
	public	float		m_AutoScrollSpeed	= 1.0f;
	
	
	//Dragging
	bool m_ChildButtonPressed				= false;
	bool m_ChildButtonDragging				= false;
	
	/// <summary>
	/// Gates only live drag input; inertia, snapping and bounds corrections still run when it is
	/// false.
	/// </summary>
	bool	m_ScrollAllowed = true;
	
	
	public	bool	ScrollAllowed
	{
		get { return m_ScrollAllowed; }
		set { m_ScrollAllowed = value; }
	}

	int		m_CurrentSnappingX = 0;
	/// <summary>
	/// Target local position of the head for ScrollToElement and GoToElement. Column x maps to -x
	/// times the snap width and row y to +y times the snap height, because content moves left to
	/// reveal later columns and up to reveal later rows.
	/// </summary>
	Vector3 m_LastMoveTo	= Vector3.zero;
	
	/// <summary>
	/// Head of the chain; scrolling, snapping and bounds corrections only ever move this object's
	/// localPosition.
	/// </summary>
	[SerializeField]
	GameObject 			m_FirstScrolledElement = null;
	
	
	public GameObject	FirstScrolledElement
	{
		get { return m_FirstScrolledElement; }
		set { m_FirstScrolledElement = value; }
	}
	
	GameObject						m_Empty;
	/// <summary>
	/// Kept in the same order as the parent chain; the insert and remove methods rewire transforms
	/// to match each list change.
	/// </summary>
	CDralaviaLinkedList< GameObject > 	m_ObjectList		= new CDralaviaLinkedList<GameObject>();
	/// <summary>
	/// Child element found by name whose HitTest decides whether a drag may scroll.
	/// </summary>
	CGuiElement						m_ScrollAreaInput;
	/// <summary>
	/// RepositionScrollByMotionAmmount does nothing unless the list holds more elements than this,
	/// so with 1 a single element never moves.
	/// </summary>
	int								m_ObjectCountScrollLimit = 0;

	
	public int ObjectCountScrollLimit
	{
		get { return m_ObjectCountScrollLimit; }
		set { m_ObjectCountScrollLimit = value; }
	}
	
	[SerializeField]
	bool			m_bUseClippingPlane	= false;
	public	bool	UseClippingPlane
	{
		get { return this.m_bUseClippingPlane; }
		set { this.m_bUseClippingPlane = value; }
	}
	
	[SerializeField]
	bool		m_bSnapActive		= false;
	public	bool	SnapActive
	{
		get { return m_bSnapActive; }
		set { m_bSnapActive = value; }
	}
	

	public	bool	ChildButtonPressed
	{
		get { return m_ChildButtonPressed; }
		set { m_ChildButtonPressed = value; }
	}
	
	public	bool	ChildButtonDragging
	{
		get { return m_ChildButtonDragging; }
		set { m_ChildButtonDragging = value; }
	}
	
	/// <summary>
	/// World-space rectangle the content must cover, with its origin at the lower-left corner. It
	/// is only filled in by SetupScrollArea, so it is an empty rect before Start or Init.
	/// </summary>
	Rect	m_FreeParentMotionSpace;
	
	/// <summary>
	/// Holds the mouse position from the previous dragged frame. float.MinValue in every component
	/// means there is no sample yet, so the first frame of a press yields no delta.
	/// </summary>
	Vector3 m_CurrentMotionSpeed		= new Vector3(float.MinValue,float.MinValue,float.MinValue);
	Vector3 m_LastMotionSpeedPixel		= Vector3.zero;
	/// <summary>
	/// Drag velocity in pixels per second, kept after release so GetCurrentMoveAmount can coast on
	/// it.
	/// </summary>
	Vector3 m_LastMotionSpeed			= Vector3.zero;
	/// <summary>
	/// Size of one snap cell; the negative default makes both snap pull getters return 0 until
	/// SetSnapDimensions is called.
	/// </summary>
	Vector2 m_SnapDimensions			= new Vector2(-1.0f,-1.0f);
	[SerializeField]
	public float	m_fSpeedMax			= 1000.0f;
	/// <summary>
	/// Inertia factor: set to 1 on each real drag movement and reduced by delta time after release,
	/// so coasting fades linearly to zero over one second.
	/// </summary>
	float	m_CurrentSpeed				= 0.0f;
	/// <summary>
	/// Time accumulated over frames in which the pointer moved one pixel or less; dividing the next
	/// real delta by it keeps slow drags slow.
	/// </summary>
	float	m_InvalidSpeedCounter		= 0.0f;
	
	public	void SetSnapDimensions( Vector2 _SnapDimensions ) { m_SnapDimensions = _SnapDimensions; }
	
	CClippingSettings m_ClippingSettings;
	
	/// <summary>
	/// While true, MoveToActiveElement eases toward m_LastMoveTo instead of applying the snap pull;
	/// a drag that moves the pointer clears it.
	/// </summary>
	bool m_ScrollToElement		= false;
	
	/// <summary>
	/// Only starts an eased move. It takes effect through MoveToActiveElement, which runs only when
	/// SnapActive is set, and each frame closes a delta-time share of the remaining distance.
	/// </summary>
	public	void	ScrollToElement( int x, int y )
	{
		m_ScrollToElement = true;
		m_LastMoveTo = new Vector3( x * -m_SnapDimensions.x, y * m_SnapDimensions.y, 0.0f);
	}
	
	/// <summary>
	/// Jumps the head straight to the target and also sets m_ScrollToElement, so with snapping
	/// active later frames hold it there rather than pulling to the nearest cell.
	/// </summary>
	public	void	GoToElement( int x, int y )
	{
		m_ScrollToElement = true;
		
		m_LastMoveTo = new Vector3( x * -m_SnapDimensions.x, y * m_SnapDimensions.y, 0.0f);
		if( m_FirstScrolledElement )
		{
			m_FirstScrolledElement.transform.localPosition = m_LastMoveTo;
		}
		
	}
	/// <summary>
	/// Returns a pull between -1 and 1 toward the nearest cell boundary; the half-cell shift makes
	/// an aligned head land at fraction 0.5, where Sin returns 0. Example with width 100: x 10
	/// gives (10 + 50) / 100 = 0.6 and Sin gives 0.4. Because the motion is subtracted, x moves
	/// back toward 0.
	/// </summary>
	float GetXSnapPosition()
	{
		if( m_FirstScrolledElement != null && m_SnapDimensions.x > 0.0f )
		{
			float CurSelectedX = ( m_FirstScrolledElement.transform.localPosition.x + m_SnapDimensions.x * 0.5f ) / m_SnapDimensions.x;
			return Sin(CurSelectedX);
		}
		else
			return 0.0f;
		
	}
	
	/// <summary>
	/// Same pull on the vertical axis; a positive result lowers the head's y toward the nearest
	/// multiple of the cell height.
	/// </summary>
	float GetYSnapPosition()
	{
		if( m_FirstScrolledElement != null && m_SnapDimensions.y > 0.0f )
		{
			float CurSelectedY = ( m_FirstScrolledElement.transform.localPosition.y + m_SnapDimensions.y * 0.5f ) / m_SnapDimensions.y;
			return Sin(CurSelectedY);
		}
		else
			return 0.0f;
		
	}
	
	/// <summary>
	/// A clamped triangle wave: only the fractional part counts, and 4 * (0.5 - frac) is clamped to
	/// [-1, 1] and negated. Fractions 0 to 0.25 give -1, 0.5 gives 0, and 0.75 to 1 give +1. The
	/// pull is therefore strongest a quarter cell or more from alignment and fades to zero at it.
	/// </summary>
	float	Sin ( float x )
	{
		float integer = Mathf.Floor(x);
		float frac = x - integer;
		float ret = 4.0f * (0.5f - frac);

		if(ret>1.0f)
		{
			ret = 1.0f;
		}
		else if(ret<-1.0f)
		{
			ret = -1.0f;
		}
		return -ret;
	}
	
	
	
	/// <summary>
	/// Index of the column nearest the viewport origin, rounding at half a cell. Example with width
	/// 100: x -240 gives (-240 + 50) / 100 = -1.9, floored to -2 and negated to 2. Returns -1
	/// without a head.
	/// </summary>
	public int GetSelectedElementX()
	{
		if( m_FirstScrolledElement != null )
		{		
			float CurSelectedX = ( m_FirstScrolledElement.transform.localPosition.x + m_SnapDimensions.x * 0.5f ) / m_SnapDimensions.x;
			
			int temp = -Mathf.FloorToInt(CurSelectedX);
			return temp;
		}
		else
			return -1;
	}
	
	/// <summary>
	/// Row index found the same way, without negation because rows are revealed by moving the head
	/// up: y 160 with height 100 gives floor(2.1) = 2.
	/// </summary>
	public int GetSelectedElementY()
	{
		if( m_FirstScrolledElement != null )
		{		
			float CurSelectedY = ( m_FirstScrolledElement.transform.localPosition.y + m_SnapDimensions.y * 0.5f ) / m_SnapDimensions.y;
			
			int temp = Mathf.FloorToInt(CurSelectedY);
			return temp;
		}
		else
			return -1;
	}
	
	/// <summary>
	/// Last column seen by MoveToActiveElement, used to play the scroll sound once per column
	/// change.
	/// </summary>
	int m_CurrentSelectedX = 0;
	
	
	public override void Start ()
	{
		SetupScrollArea();
		base.Start();
	}
	
	/// <summary>
	/// Resets the list to just the serialized head, so elements added earlier drop out of tracking
	/// while their transforms stay parented. The motion rectangle is the anchor-adjusted world
	/// position shifted by half the Size to its lower-left corner. Clipping settings are built from
	/// that same rectangle and applied to the head.
	/// </summary>
	void SetupScrollArea()
	{
		
		if( gameObject != null && gameObject.transform != null )
		{
			m_ScrollAreaInput = CUnityUtils.FindScript<CGuiElement>(gameObject,"ScrollAreaInput");
		}
		
		m_ObjectList.Clear();
		
		if( m_FirstScrolledElement != null ){
			m_ObjectList.AddLast(m_FirstScrolledElement);
		}
		
		Vector3 temp = GetRelativeAnchor() + transform.position;
		temp.x = temp.x-Size.x*0.5f;
		temp.y = temp.y-Size.y*0.5f;
		
		m_FreeParentMotionSpace = new Rect(temp.x,temp.y,Size.x,Size.y);
		
		if( m_bUseClippingPlane )
		{
			m_ClippingSettings = new CClippingSettings( m_FreeParentMotionSpace, GetScreen() );
			m_ClippingSettings.Apply(m_FirstScrolledElement);
		}
	}
	
	
	/// <summary>
	/// Does nothing unless clipping is enabled and SetupScrollArea has already built the settings.
	/// </summary>
	public void ApplyClippingSettings( GameObject _Target )
	{
		if( _Target != null )
		{
			if( m_bUseClippingPlane && m_ClippingSettings != null )
			{
				m_ClippingSettings.Apply( _Target );
			}
		}
	}
	
	
	public void Init()
	{
		Init(1);
	}
	
	/// <summary>
	/// Re-runs setup, which also clears the tracked list, then sets how many elements must be
	/// exceeded before scrolling happens.
	/// </summary>
	public void Init( int _ObjectCountScrollLimit )
	{
		SetupScrollArea();
		
		ObjectCountScrollLimit = _ObjectCountScrollLimit;
	}
	
	/// <summary>
	/// The list must be non-empty. The copy is not added to the list; one of the insert methods
	/// does that.
	/// </summary>
	public GameObject CloneLastElement()
	{
		GameObject temp = (GameObject)GameObject.Instantiate(m_ObjectList.Last.Value);
		return temp;
	}
	
	/// <summary>
	/// Returns the live list itself; changing it directly skips the transform rewiring that the
	/// insert and remove methods do.
	/// </summary>
	public LinkedList<GameObject> GetNodeList()
	{
		return m_ObjectList;
	}
	
	public int GetNodeListCount()
	{
		if (m_ObjectList != null)
		{
			return m_ObjectList.Count;
		}
		return 0 ;
	}
	
	
	/// <summary>
	/// Parents the new element to the current last one, offset downward by that element's height
	/// for VER and to the right by its width otherwise, so positions chain. An element added to an
	/// empty list is parented to the scroll area at its origin and becomes the head. If the
	/// previous element has no CGuiElement, the error is logged and the local position is left as
	/// is.
	/// </summary>
	public LinkedListNode<GameObject> AppendElement( GameObject _Element )
	{
		LinkedListNode<GameObject> lastElement = m_ObjectList.Last;
		
		if( lastElement != null)
		{
			_Element.transform.parent  = lastElement.Value.transform;
			CGuiElement ge = lastElement.Value.GetComponent<CGuiElement>();
			if(ge!=null)
			{
				if(m_eScrollFlags == EScrollFlags.VER)
					_Element.transform.localPosition = new Vector3(0,-ge.Size.y,0);
				else
					_Element.transform.localPosition = new Vector3(ge.Size.x,0,0);
			}
			else
			{
				CDralaviaDebug.LogError("Non Gui Element in Scroll Area: " + _Element.name );
			}
		}
		else
		{
			_Element.transform.parent  = transform;
			_Element.transform.localPosition = Vector3.zero;
		}
		
		if(m_ObjectList.Count == 0)
		{
			m_FirstScrolledElement = _Element;
		}
		
		return m_ObjectList.AddLast(_Element);
		
	}
	
	/// <summary>
	/// Splices into the transform chain: the new element hangs under _AfterThis, and the old
	/// successor is re-parented under the new element, offset by the new element's size. Everything
	/// after it therefore shifts by that size. The empty-list check only logs before AddAfter runs.
	/// </summary>
	public  LinkedListNode<GameObject>  InsertElementAfter( GameObject _Element, LinkedListNode<GameObject> _AfterThis )
	{
		if(_AfterThis!=null)
		{
			_Element.transform.parent = _AfterThis.Value.transform;
			CGuiElement ge = _AfterThis.Value.GetComponent<CGuiElement>();
			if(ge!=null)
			{
				if(m_eScrollFlags == EScrollFlags.VER)
					_Element.transform.localPosition = new Vector3(0,-ge.Size.y,0);
				else
					_Element.transform.localPosition = new Vector3(ge.Size.x,0,0);
			}
			else
			{
				CDralaviaDebug.LogError("Non Gui Element in Scroll Area: " + _Element.name );
			}
			
			if(_AfterThis.Next!=null)
			{
				_AfterThis.Next.Value.transform.parent = _Element.transform;
				CGuiElement ge2 = _Element.GetComponent<CGuiElement>();

				if(ge2!=null)
				{
					if(m_eScrollFlags == EScrollFlags.VER)
						_AfterThis.Next.Value.transform.localPosition = new Vector3(0,-ge2.Size.y,0);
					else
						_AfterThis.Next.Value.transform.localPosition = new Vector3(ge2.Size.x,0,0);
				}
				else
				{
					CDralaviaDebug.LogError("Non Gui Element in Scroll Area: " + _Element.name );
				}

			}
			
		}
		

		if(m_ObjectList.Count == 0)
		{
			CDralaviaDebug.LogError("Problems with m_ObjectList: Cannot add after an object in an empty list!");
		}
		
		return m_ObjectList.AddAfter( _AfterThis , _Element);
	}
	
	
	/// <summary>
	/// The new element takes the old head's parent at local zero, and the old head becomes its
	/// child, offset by the new element's size. Any scroll offset the old head had is not carried
	/// over. On an empty list this falls back to AppendElement.
	/// </summary>
	public  LinkedListNode<GameObject>  PrependElement( GameObject _Element )
	{
		if(m_ObjectList.Count>0)
		{
			LinkedListNode<GameObject> firstElement = m_ObjectList.First;
			Transform parent = firstElement.Value.transform.parent;
			if(firstElement!=null)
			{
				CGuiElement ge = _Element.GetComponent<CGuiElement>();
				if(ge!=null)
				{
					if(m_eScrollFlags == EScrollFlags.VER)
						firstElement.Value.transform.localPosition = new Vector3(0,-ge.Size.y,0);
					else
						firstElement.Value.transform.localPosition = new Vector3(ge.Size.x,0,0);
				}
			}
			else
			{
				CDralaviaDebug.LogError("Non Gui Element in Scroll Area: " + _Element.name );
			}
			
			firstElement.Value.transform.parent  = _Element.transform;
			
			_Element.transform.parent = parent;
			_Element.transform.localPosition = Vector3.zero;
			
			m_FirstScrolledElement = _Element;
			
			return m_ObjectList.AddFirst(_Element);
		}
		else
		{
			return AppendElement(_Element);
		}			
	}
	
	
	/// <summary>
	/// _BeforeThis must not be null. Inserting before the head goes through PrependElement so that
	/// m_FirstScrolledElement is updated.
	/// </summary>
	public  LinkedListNode<GameObject>  InsertElementBefore( GameObject _Element, LinkedListNode<GameObject> _BeforeThis )
	{
		LinkedListNode<GameObject> prevNode = _BeforeThis.Previous;	
		if( prevNode == null )
		{
			return PrependElement(_Element);
		}
		return InsertElementAfter(_Element, prevNode);
	}	
	

	/// <summary>
	/// The list must be non-empty; the returned last node can be passed to InsertElementAfter.
	/// </summary>
	public LinkedListNode<GameObject> PrepareLastElementForCloning()
	{
		GameObject last = m_ObjectList.Last.Value;
		PrepareElementForCloning(last);
		
		return m_ObjectList.Last;
	}	

	/// <summary>
	/// Also applies this area's clipping to the object, which only takes effect when clipping is on
	/// and set up.
	/// </summary>
	public void PrepareElementForCloning( GameObject go )
	{
		tk2dBaseSprite[] childSprites	= go.GetComponentsInChildren< tk2dBaseSprite >();
		// cloned game objects are all new instances
		// we need to restore a non-dirty state by setting the cloned flag
		foreach ( tk2dBaseSprite childSprite in childSprites )
		{
			if ( childSprite != null )
			{
				childSprite.IsCloned = true;
			}
		}
		
		ApplyClippingSettings(go);
	}	
	
	/// <summary>
	/// Returns null when the object is not in the list.
	/// </summary>
	public  GameObject RemoveElement( GameObject _Element )
	{
		LinkedListNode<GameObject> node = m_ObjectList.Find(_Element);
		return RemoveElement(node);
	}
	
	
	/// <summary>
	/// Closes the gap in the chain: the successor takes over the removed element's parent and local
	/// position, moving into its slot, and the rest follow. Removing the head makes the successor
	/// the new head. The removed object is detached to the scene root and returned, not destroyed.
	/// </summary>
	public  GameObject RemoveElement( LinkedListNode<GameObject> node )
	{
		if (node != null)
		{
			GameObject go = node.Value;
			
			if(node.Next!=null)
			{
				node.Next.Value.transform.parent = go.transform.parent;
				node.Next.Value.transform.localPosition = go.transform.localPosition;
			}
			
			if( node == m_ObjectList.First )
			{
				m_FirstScrolledElement = ( node.Next != null ) ? node.Next.Value : null;
			}
				
			go.transform.parent = null;
				
			m_ObjectList.Remove(node);
				
			return go;
				
		}
		return null;
	}
	
	/// <summary>
	/// Detaches the element, then destroys it through GameObject.Destroy, which is deferred to the
	/// end of the frame.
	/// </summary>
	public void RemoveElementAndDestroy( GameObject _Element )
	{
		GameObject destroyed = RemoveElement(_Element);
		GameObject.Destroy(destroyed);
	}
	
	public void RemoveElementAndDestroyImmediate( GameObject _Element )
	{
		GameObject destroyed = RemoveElement(_Element);
		GameObject.DestroyImmediate(destroyed);
	}
	
	/// <summary>
	/// The squared velocity is multiplied by the linear inertia factor, so the threshold of 200
	/// mixes both. A 20 pixel per second drag gives 400 and stops counting at half inertia, where
	/// 400 * 0.5 = 200 is not above it.
	/// </summary>
	public	bool	IsScrolling()
	{
		float sqrD = m_LastMotionSpeed.sqrMagnitude * m_CurrentSpeed;
		return ( sqrD > 200.0f );
	}
	
	public override	void	ScreenUpdate()
	{
		base.ScreenUpdate();
		
		if(!IsVisible() || !Enabled)
		{
			return;
		}
		
		if( ! Input.GetButton("Fire1") )
		{
			ChildButtonDragging = false;
		}
		


		// A child control that owns the press freezes the area and kills inertia; snapping and
		// bounds checks are skipped as well.
		if( ChildButtonPressed || ChildButtonDragging )
		{
			m_CurrentSpeed = 0.0f;
			return;
		}
		
		// A new press drops the old velocity and the previous mouse sample, so the first frame
		// cannot jump from a stale position.
		if ( Input.GetButtonDown( "Fire1" ) )
		{
			m_CurrentMotionSpeed = new Vector3(float.MinValue,float.MinValue,float.MinValue);
			m_LastMotionSpeedPixel = Vector3.zero;
			m_LastMotionSpeed = Vector3.zero;
		}
		
		
		//Check if the inputmanager allows scrolling
		bool bScrollOK = false;
		// Drag input counts only when an input manager exists, the hit area was found, scrolling
		// is allowed and the pointer is inside the hit area. Otherwise the motion is inertia only.
		if( CInputManager.Instance != null && m_ScrollAreaInput != null)
		{
			if( ScrollAllowed && m_ScrollAreaInput.HitTest(Input.mousePosition) )
					bScrollOK = true;
		}
		
		Vector3 motionSpace = GetCurrentMoveAmount(bScrollOK);
		
		//Clipping
		ClampMoveToParams(ref motionSpace);
		
		//Snapping
		MoveToActiveElement(ref motionSpace);
		
		//Finally do the move
		RepositionScrollByMotionAmmount(motionSpace, false);
	}
	
	#region hud scrollbar stuff
	
	/// <summary>
	/// The huge motion always trips the vertical bounds test, so the result is a clamp that aligns
	/// the head's top edge with the top of the area.
	/// </summary>
	public void MoveToTop()
	{
		RepositionScrollByMotionAmmount(new Vector3(0,100000000,0), true);	
	}
	
	/// <summary>
	/// Likewise trips the horizontal test and aligns the head's left edge with the area's left
	/// edge.
	/// </summary>
	public void MoveToLeft()
	{
		RepositionScrollByMotionAmmount(new Vector3(-10000000,0,0), true);	
	}
	
	/// <summary>
	/// Aligns the last element's right edge with the area's right edge.
	/// </summary>
	public void MoveToRight()
	{
		RepositionScrollByMotionAmmount(new Vector3(10000000,0,0), true);	
	}
	
	/// <summary>
	/// Aligns the last element's bottom edge with the bottom of the area.
	/// </summary>
	public void MoveToBottom()
	{
		RepositionScrollByMotionAmmount(new Vector3(0,-100000000,0), true);	
	}
	
	/// <summary>
	/// Moves the content 5 units toward negative y, since motion is subtracted, still subject to
	/// the bounds.
	/// </summary>
	internal void PressDown()
	{
		RepositionScrollByMotionAmmount(new Vector3(0,5,0), true);	
	}
	
	/// <summary>
	/// Moves the content 5 units up, still subject to the bounds.
	/// </summary>
	internal void PressUp()
	{
		RepositionScrollByMotionAmmount(new Vector3(0,-5,0), true);	
	}
	
	#endregion
	
	

	/// <summary>
	/// Checks if your maxScroll limit matches all elements and moves the scrollarea
	/// </summary>
	public void CheckBoundaries()
	{
		// A forced zero motion runs only the bounds corrections, pulling the content back flush
		// with the area after elements change.
		RepositionScrollByMotionAmmount( Vector3.zero, true );	
	}
	
	#region private methods
		
	/// <summary>
	/// Unless forced, motion with squared length 0.1 or less is ignored. pos1 is the first
	/// element's top-left corner and pos2 the last element's bottom-right, both in world space. The
	/// tests ask where those corners would land after the motion is subtracted. If an edge would
	/// pull inside the area, that axis's motion and the inertia are zeroed and the head is shifted
	/// flush. Only the first matching test runs per axis, so content smaller than the area aligns
	/// to the left or top.
	/// </summary>
	void RepositionScrollByMotionAmmount( Vector3 _MotionAmount, bool _bForce )
	{
		if( m_FirstScrolledElement != null && m_ObjectList.Count > m_ObjectCountScrollLimit )
		{
			if(_MotionAmount.sqrMagnitude > 0.1 || _bForce)
			{
				//This is only to check boundaries
				GameObject firstObj = m_ObjectList.First.Value;
				
				CGuiElement firstObjGUi = firstObj.GetComponent<CGuiElement>();
				
				Vector3 pos1 = firstObj.transform.position;
	
				Vector3 r1 = firstObjGUi.GetRelativeAnchor();

				r1.x = r1.x-firstObjGUi.Size.x*0.5f;
				r1.y = r1.y+firstObjGUi.Size.y*0.5f;
				
				pos1 = pos1 +r1;
				
				
				
				
				GameObject lastObj = m_ObjectList.Last.Value;
				
				CGuiElement LastObjGUi = lastObj.GetComponent<CGuiElement>();
				
				Vector3 pos2 = lastObj.transform.position;
	
				Vector3 r2 = LastObjGUi.GetRelativeAnchor();

				r2.x = r2.x-LastObjGUi.Size.x*0.5f;
				r2.y = r2.y+LastObjGUi.Size.y*0.5f;
				
				pos2 = pos2 +r2;
				
				
				pos2.x  = pos2.x +LastObjGUi.Size.x;
				pos2.y  = pos2.y -LastObjGUi.Size.y;
				
				
				if( ( m_eScrollFlags & EScrollFlags.HOR ) != 0 )
				{
					if(pos1.x - _MotionAmount.x > m_FreeParentMotionSpace.xMin )
					{
						_MotionAmount.x = 0;
						m_CurrentSpeed =0;
						float diff = pos1.x - m_FreeParentMotionSpace.xMin;
						m_FirstScrolledElement.transform.localPosition -= new Vector3(diff,0,0);
						
					}
					else if( pos2.x  - _MotionAmount.x < m_FreeParentMotionSpace.xMax)
					{
						_MotionAmount.x = 0;
						m_CurrentSpeed =0;
						float diff = m_FreeParentMotionSpace.xMax - pos2.x;
						m_FirstScrolledElement.transform.localPosition += new Vector3(diff,0,0);
					}
					
				}
				
				if( ( m_eScrollFlags & EScrollFlags.VER ) != 0 )
				{
					if(pos1.y - _MotionAmount.y < m_FreeParentMotionSpace.yMax)
					{
						_MotionAmount.y = 0;
						m_CurrentSpeed =0;
						float diff =  m_FreeParentMotionSpace.yMax - pos1.y;
						m_FirstScrolledElement.transform.localPosition += new Vector3(0,diff,0);
					}
					else if(pos2.y - _MotionAmount.y > m_FreeParentMotionSpace.yMin && ( m_eScrollFlags & EScrollFlags.VER ) != 0)
					{
						_MotionAmount.y = 0;
						m_CurrentSpeed =0;
						float diff = pos2.y - m_FreeParentMotionSpace.yMin;
						m_FirstScrolledElement.transform.localPosition -= new Vector3(0,diff,0);
					}
				}
				
				
				
				// Components zeroed by a clamp drop out here, so a blocked axis stops while the
				// other still moves.
				m_FirstScrolledElement.transform.localPosition -= _MotionAmount;
						
			}
		}
	}


		
	
	void ClampMoveToParams( ref Vector3 motionSpace)
	{
		//Clamp not implemented at the moment!
		return;
	}
	
	
	/// <summary>
	/// Adds the snap pull or the eased move to this frame's motion. This runs before the bounds
	/// check, so neither can push content past the edges. The pull reaches 300 units per second.
	/// The eased move adds the remaining distance times delta time: 100 units away at 0.02 s adds
	/// 2.
	/// </summary>
	void MoveToActiveElement( ref Vector3 motionSpace)
	{
		if( m_bSnapActive )
		{	
			int SelectedX = GetSelectedElementX();
			
			// Plays the scroll sound once each time the nearest column changes, including changes
			// caused by dragging.
			if(m_CurrentSelectedX != SelectedX)
			{
				m_CurrentSelectedX = SelectedX;
				if( CAudioManager.Instance!=null )
					CAudioManager.Instance.Play("sfx_gui_menu_scroll");
			}
			
			
			Vector3 moveTo = Vector3.zero;
			Vector3 lastPos = Vector3.zero;
			
			if(!m_ScrollToElement)
			{
				moveTo.x = GetXSnapPosition() * 300.0f;
				
				moveTo.y = GetYSnapPosition() * 300.0f;
				
				moveTo = moveTo * CUtils.DeltaTimeUnaffected;
			}
			else
			{
				// Head minus target: because the motion is subtracted, the head moves toward
				// m_LastMoveTo.
				lastPos = m_FirstScrolledElement.transform.localPosition - m_LastMoveTo;
				lastPos = lastPos * CUtils.DeltaTimeUnaffected;
			}
			
			motionSpace =  motionSpace + moveTo + lastPos;
			

		}
		
	}

	/// <summary>
	/// During a live drag, the pointer delta is capped at m_fSpeedMax * dt, divided by the time
	/// since the last real movement to get a velocity, and returned scaled by dt. At a steady frame
	/// rate this gives back the delta: 10 pixels at dt 0.02 is 500 per second, returning 10. After
	/// release, or outside the hit area, the stored velocity coasts while m_CurrentSpeed decays.
	/// </summary>
	Vector3 GetCurrentMoveAmount( bool bControll)
	{
		float MaxSpeedFrame = m_fSpeedMax * CUtils.DeltaTimeUnaffected;
		
		
		if ( bControll )
		{
			if ( Input.GetButton( "Fire1" ) )
			{

				if ( m_CurrentMotionSpeed.x != float.MinValue
					|| m_CurrentMotionSpeed.y != float.MinValue
					|| m_CurrentMotionSpeed.z != float.MinValue )
				{
			
					// Previous minus current position, so dragging right gives negative motion,
					// which the subtraction in RepositionScrollByMotionAmmount turns into content
					// following the pointer.
					Vector3 motionSpeedPixel = m_CurrentMotionSpeed - Input.mousePosition;
					if((m_eScrollFlags & EScrollFlags.VER) == 0)
					{
						motionSpeedPixel.y = 0;
					}
					if((m_eScrollFlags & EScrollFlags.HOR) == 0)
					{
						motionSpeedPixel.x = 0;
					}	
					if ( motionSpeedPixel.sqrMagnitude > 1.0f )
					{
						m_LastMotionSpeedPixel = motionSpeedPixel;
						m_ScrollToElement = false;
						
						if(m_LastMotionSpeedPixel.sqrMagnitude > MaxSpeedFrame*MaxSpeedFrame)
						{
							m_LastMotionSpeedPixel.Normalize();
							m_LastMotionSpeedPixel = m_LastMotionSpeedPixel*MaxSpeedFrame;
						}
						
											
						// The counter is near zero when the previous frame also moved, so this
						// frame's delta time is used instead to avoid dividing by zero. After
						// still frames it holds their summed time: 10 pixels after 0.04 s gives
						// 250 per second.
						if(m_InvalidSpeedCounter<0.0001f)
						{
							m_InvalidSpeedCounter =CUtils.DeltaTimeUnaffected;
						}
						
						
						
						
						m_LastMotionSpeed = m_LastMotionSpeedPixel / m_InvalidSpeedCounter;
						m_InvalidSpeedCounter = 0.0f;
						m_CurrentSpeed = 1.0f;
					}
					else
					{
						//Cursor position has not changed enough
						m_InvalidSpeedCounter += CUtils.DeltaTimeUnaffected;
					}
				}
			
				// Stored even when the delta was too small, so the next delta is always measured
				// from the latest frame.
				m_CurrentMotionSpeed = Input.mousePosition;
				
				return m_LastMotionSpeed*CUtils.DeltaTimeUnaffected *m_CurrentSpeed;
			}

			
		}
		
		if(m_CurrentSpeed>0)
		{
			m_CurrentSpeed -= CUtils.DeltaTimeUnaffected;	
			if(m_CurrentSpeed<0)
				m_CurrentSpeed =0;
		}
			
		
		
		return m_LastMotionSpeed*CUtils.DeltaTimeUnaffected *m_CurrentSpeed;
	}
	
	
	#endregion


	#region editor methods
	
	protected void OnDrawGizmosSelected() 
	{
		DrawImage( Color.red );
	}
	
	protected void OnDrawGizmos() 
	{
		DrawImage( Color.grey );
	}
	
	/// <summary>
	/// Skipped when both size components are zero or less, or when the drawing camera is not this
	/// element's camera. Otherwise it draws the element's own gizmo, then the motion rectangle in
	/// green at the element's depth; that rectangle stays empty until setup has run.
	/// </summary>
	private void DrawImage( Color defaultColor)
	{
		if( CDralaviaAppInfo.IsInEditor() )
		{
			if(Size.x <= 0 && Size.y <= 0)
			{
				return;
			}
			
			if( Camera.current != GetCamera() )
			{
				return;
			}
			
			DrawElementGizmos(defaultColor);
			
			Vector3[] vertices = new Vector3[4];
			Color gizmosColor = Gizmos.color;
			
			vertices[0] = new Vector3(m_FreeParentMotionSpace.xMin,m_FreeParentMotionSpace.yMin, transform.position.z);
			vertices[1] = new Vector3(m_FreeParentMotionSpace.xMax,m_FreeParentMotionSpace.yMin, transform.position.z);
			vertices[2] = new Vector3(m_FreeParentMotionSpace.xMax,m_FreeParentMotionSpace.yMax, transform.position.z);
			vertices[3] = new Vector3(m_FreeParentMotionSpace.xMin,m_FreeParentMotionSpace.yMax, transform.position.z);
			
			
			Gizmos.color = Color.green;
			
			Gizmos.DrawLine ( vertices[0], vertices[1] );
			Gizmos.DrawLine ( vertices[1], vertices[2] );
			Gizmos.DrawLine ( vertices[2], vertices[3] );
			Gizmos.DrawLine ( vertices[3], vertices[0] );
		}
	}
	
	/// <summary>
	/// Without clipping settings every element counts as visible.
	/// </summary>
	public bool IsVisible( CGuiElement _GuiElement )
	{
		if(m_ClippingSettings != null)
        {
            return m_ClippingSettings.CheckElementVisible(_GuiElement);
        }
        else
        {
            return true;
        }
	}
	#endregion
}
}
