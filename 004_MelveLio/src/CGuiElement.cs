/*
 * A GUI element component that keeps its own doubly linked list of child elements, built from the
 * transform hierarchy when the element is enabled or started and dropped when it is disabled. Each
 * frame a screen can walk this tree twice: ScreenUpdate descends into children and then notifies
 * an optional receiver, and ScreenPostUpdate pushes each parent's effective enabled and
 * render-active flags down and syncs the Unity renderer. Hit tests turn a screen point into world
 * space through the camera of the nearest CGuiScreen ancestor. They then test an axis-aligned
 * rectangle of Size, shifted by the alignment anchor. Gizmo drawing shows the same rectangle in
 * the editor.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
[Serializable()]
public class CGuiElement : CGuiCallbackReceiver
{
	/// <summary>
	/// Alignment picks where the transform position sits on the rectangle; see GetRelativeAnchor.
	/// </summary>
	public enum EAlignH
	{
		Left,
		Center,
		Right
	}
	public enum EAlignV
	{
		Top,
		Center,
		Bottom
	}
	/// <summary>
	/// When true, gizmos are drawn for any rendering camera, not only this element's screen camera.
	/// </summary>
	public static bool DrawGizmosEditor = false;
	//-------------------------
	protected CGuiElement m_Parent;
	/// <summary>
	/// Intrusive sibling list: the parent holds head and tail, each child holds its neighbours and
	/// parent.
	/// </summary>
	protected CGuiElement m_FirstChild;
	protected CGuiElement m_LastChild;
	protected CGuiElement m_Next;
	protected CGuiElement m_Prev;
	protected bool m_bDirty = true;
	/// <summary>
	/// Rectangle width and height used by hit testing and gizmos.
	/// </summary>
	[SerializeField]
	public Vector2 m_vSize = new Vector2(100, 100);
	[SerializeField]
	EAlignH m_eAlignH = EAlignH.Center;
	[SerializeField]
	EAlignV m_eAlignV = EAlignV.Center;
	[SerializeField]
	bool m_bRenderActive = true;
	/// <summary>
	/// Copied from the parent's effective value in UpdateGuiStates; combined with the own flag in
	/// RenderActive.
	/// </summary>
	bool m_bRenderActiveInherited = true;
	[SerializeField]
	bool m_bEnabled = true;
	bool m_bEnabledInherited = true;
	bool m_bVisible = true;
	/// <summary>
	/// Cached by GetScreen.
	/// </summary>
	CGuiScreen m_Screen;
	Renderer m_Renderer;
	Collider m_Collider;
	IScreenUpdateReceiver m_ScreenUpdateReceiver;
	/// <summary>
	/// Linear search from the head; on a match it relinks the neighbours, moves head or tail if the
	/// child was at an end, and clears the child's own links. Example: removing B from A-B-C leaves
	/// A-C. It returns false for null or a non-child.
	/// </summary>
	protected bool RemoveChild(CGuiElement _RemoveMe)
	{
		if(null != _RemoveMe)
		{
			for(CGuiElement CurrentChild = m_FirstChild; null != CurrentChild; CurrentChild = CurrentChild.m_Next)
			{
				if(CurrentChild == _RemoveMe)
				{
					CGuiElement nextChild = CurrentChild.m_Next;
					CGuiElement prevChild = CurrentChild.m_Prev;
					if(null != prevChild)
					{
						prevChild.m_Next = nextChild;
					}
					else
					{
						m_FirstChild = nextChild;
					}
					if(null != nextChild)
					{
						nextChild.m_Prev = prevChild;
					}
					else
					{
						m_LastChild = prevChild;
					}
					CurrentChild.m_Parent = null;
					CurrentChild.m_Next = null;
					CurrentChild.m_Prev = null;
					return true;
				}
			}
		}
		return false;
	}
	/// <summary>
	/// Appends at the tail without checking membership, so the child must first be detached from
	/// any list; SetParent removes it from the old parent before calling this.
	/// </summary>
	protected void AppendChild(CGuiElement _NewChild)
	{
		if(null != _NewChild)
		{
			CGuiElement lastChild = m_LastChild;
			if(null == lastChild)
			{
				_NewChild.m_Parent = this;
				m_FirstChild = _NewChild;
				m_LastChild = _NewChild;
			}
			else
			{
				_NewChild.m_Prev = lastChild;
				lastChild.m_Next = _NewChild;
				_NewChild.m_Parent = this;
				m_LastChild = _NewChild;
			}
		}
	}
	// for testing only
	protected void CheckForDoubleEntries()
	{
		// HashSet.Add returns false for an element already seen, which fires the assert.
		HashSet<CGuiElement> childSet = new HashSet<CGuiElement>();
		CGuiElement element = m_FirstChild;
		while(element.m_Next != null)
		{
			CDralaviaDebug.Assert(childSet.Add(element), "Entry already in list!: " + element.name);
			element = element.m_Next;
		}
	}
	//-------------------------
	// ACCESS
	public Vector2 Size { 
		get { return m_vSize; } 
		set 
		{ 
			m_vSize = value; 
			// Lets subclasses rebuild geometry whenever the size changes.
			OnResize();
		} 
	}
	public bool RenderActiveInherited { 
		get { return m_bRenderActiveInherited; } 
	}
	public bool EnabledInherited { 
		get { return m_bEnabledInherited; }
		protected set { m_bEnabledInherited = value; } 
	}
	public IScreenUpdateReceiver ScreenUpdateReceiver {
		get { return m_ScreenUpdateReceiver; }
		set { m_ScreenUpdateReceiver = value; }
	}

	//---------------------
	protected void SetCollider(Collider _Collider)
	{
		m_Collider = _Collider;
	}
	Renderer GetRenderer()
	{
		return m_Renderer;
	}

	public CGuiElement ClearParent()
	{
		CGuiElement oldParent = m_Parent;
		transform.parent = null;
		SetParent((CGuiElement)null);
		return oldParent;
	}

	/// <summary>
	/// A transform without a CGuiElement resolves to null, which fully detaches this element,
	/// including its transform parent.
	/// </summary>
	public void SetParent(Transform _Parent)
	{
		CGuiElement parentComponent = null;
		if(null != _Parent)
		{
			parentComponent = _Parent.GetComponent<CGuiElement>();
		}
		SetParent(parentComponent);
	}
	/// <summary>
	/// The transform parent is always updated, but the child list is only touched when the parent
	/// actually changes, so setting the same parent twice does not append twice. It returns the
	/// previous logical parent.
	/// </summary>
	public CGuiElement SetParent(CGuiElement _Parent)
	{
		CGuiElement oldParent = m_Parent;
		if(null != _Parent)
		{
			transform.parent = _Parent.transform;
			if(oldParent != _Parent)
			{
				if(null != oldParent)
				{
					oldParent.RemoveChild(this);
				}
				if(null != _Parent)
				{
					_Parent.AppendChild(this);
				}
			}
		}
		else
		{
			if(null != oldParent)
			{
				oldParent.RemoveChild(this);
			}
			m_Parent = null;
			transform.parent = null;
		}
		return oldParent;
	}
	public CGuiElement GetParent()
	{
		return m_Parent;
	}
	/// <summary>
	/// Only when no logical parent exists, and only the immediate transform parent is checked; a
	/// non-element parent leaves this element unlinked.
	/// </summary>
	protected void SetDefaultParent()
	{
		if(!m_Parent)
		{
			Transform parent = gameObject.transform.parent;
			CGuiElement parentGuiElement = null;
			if(null != parent)
			{
				parentGuiElement = parent.GetComponent<CGuiElement>();
			}
			if(null != parentGuiElement)
			{
				SetParent(parentGuiElement);
			}
		}
	}
	/// <summary>
	/// Enable and disable link and unlink the element, so disabled objects drop out of the
	/// list-based update traversals.
	/// </summary>
	void OnEnable()
	{
		SetDefaultParent();
	}
	void OnDisable()
	{
		CGuiElement parentComponent = m_Parent;
		if(null != parentComponent)
		{
			parentComponent.RemoveChild(this);
		}
		m_Parent = null;
	}


	// overrides
	public virtual EAlignV AlignV { 
		get { return m_eAlignV; } 
		set { m_eAlignV = value; UpdateVertices(); } 
	}
	public virtual EAlignH AlignH { 
		get { return m_eAlignH; } 
		set { m_eAlignH = value; UpdateVertices(); } 
	}
	public bool Enabled { 
		// The own flag and the flag inherited from the parent must both be true.
		get { return m_bEnabled && m_bEnabledInherited; } 
		set { m_bEnabled = value; } 
	}
	public bool RenderActive { 
		get { return m_bRenderActive && m_bRenderActiveInherited; } 
		set { m_bRenderActive = value; } 
	}
	public bool OwnRenderActive { 
		get { return m_bRenderActive; } 
	}
	public bool OwnEnabled { 
		get { return m_bEnabled; } 
	}

	/// <summary>
	/// Offset from the transform position to the rectangle's centre. Example: Size (100,50), Left
	/// and Top give (50,-25), so the rectangle extends right of and below the position; Center
	/// gives 0 on that axis.
	/// </summary>
	public Vector3 GetRelativeAnchor()
	{
		// use outer vertices here...
		float outerX = 0.0f;
		float outerY = 0.0f;
		switch(m_eAlignH)
		{
		case EAlignH.Left :
     		outerX = Size.x * 0.5f;
			break;
		case EAlignH.Right :
     		outerX = Size.x * -0.5f;
			break;
		case EAlignH.Center :
			break;
		}
		switch(m_eAlignV)
		{
		case EAlignV.Top :
     		outerY = Size.y * -0.5f;
			break;
		case EAlignV.Bottom :
			outerY = Size.y * 0.5f;
			break;
		}
		return new Vector3(outerX, outerY, 0.0f);
	}
	public virtual void UpdateVertices()
	{
	}
	protected virtual void OnResize()
	{
	}

	/// <summary>
	/// Walks from this object up the transform chain and returns the first CGuiTextComponent found,
	/// or null at the root.
	/// </summary>
	CGuiTextComponent GetTextComponent()
	{
		GameObject parent = gameObject;
		while(null != parent)
		{
			MonoBehaviour comp = parent.GetComponent<CGuiTextComponent>();
			if(null != comp)
			{
				return comp as CGuiTextComponent;
			}
			if(null != parent.transform.parent)
			{
				parent = parent.transform.parent.gameObject;
			}
			else
			{
				break;
			}
		}
		return null;
	}

	/// <summary>
	/// The screen point is clamped to the camera's view rect, then converted to world space; this
	/// element is tested before its descendants.
	/// </summary>
	public bool HitTestSelfAndChilds(Vector3 _vPos)
	{
		Camera cameraParent = GetCamera();
		if(null != cameraParent)
		{
			Vector3 vWorldPos = cameraParent.ScreenToWorldPoint(CUnityUtils.ClampCameraViewRect(cameraParent, _vPos));
			if(HitTestWorldCoords(vWorldPos))
			{
				return true;
			}
			return HitTestChildsWorldCoords(vWorldPos);
		}
		return false;
	}

	/// <summary>
	/// GetComponentsInChildren also returns this object's own element, hence the e != this check;
	/// it searches all descendants through transforms, not the linked child list.
	/// </summary>
	public bool HitTestChildsWorldCoords(Vector3 _vViewPortPos)
	{
		CGuiElement[] childElements = gameObject.GetComponentsInChildren<CGuiElement>();
		foreach(CGuiElement e in childElements)
		{
			if(null != e && e != this)
			{
				if(e.HitTestWorldCoords(_vViewPortPos))
				{
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Returns false when no CGuiScreen ancestor supplies a camera.
	/// </summary>
	public bool HitTest(Vector3 _vPos)
	{
 		Camera cameraParent = GetCamera();
		if(null != cameraParent)
		{
			Vector3 vWorldPos = cameraParent.ScreenToWorldPoint(CUnityUtils.ClampCameraViewRect(cameraParent, _vPos));
			return HitTestWorldCoords(vWorldPos);
		}
		return false;
	}

	public virtual bool HitTestWorldCoords(Vector3 _vWorldPos)
	{
		return HitTestWorldCoords(_vWorldPos, Size);
	}

	/// <summary>
	/// Edges are inclusive. Example: position (0,0), Size (100,50), Left/Top gives anchor (50,-25),
	/// so hits need x in [0,100] and y in [-50,0]. Size is added to the world position directly, so
	/// transform scale and rotation are not applied.
	/// </summary>
	public bool HitTestWorldCoords(Vector3 _vWorldPos, Vector2 _size)
	{
		float vLeftX, vRightX, vBottomY, vTopY;
		Vector3 vAnchor = GetRelativeAnchor() + transform.position;
		vLeftX = vAnchor.x - _size.x * 0.5f; 
		vRightX = vAnchor.x + _size.x * 0.5f; 
		vBottomY = vAnchor.y - _size.y * 0.5f;
		vTopY = vAnchor.y + _size.y * 0.5f;

		if(_vWorldPos.x >= vLeftX && _vWorldPos.x <= vRightX && _vWorldPos.y >= vBottomY && _vWorldPos.y <= vTopY)
		{
			return true;
		}
		return false;
	}
	/// <summary>
	/// Caches the first lookup; the Unity bool check makes a destroyed collider count as missing.
	/// </summary>
	public Collider GetCollider()
	{
		if(m_Collider)
		{
			return m_Collider;
		}
		m_Collider = gameObject.collider;
		return m_Collider;
	}
	/// <summary>
	/// The element is first linked to its parent and sized. Position adjustment runs only in play
	/// mode. The renderer is cached before its enabled state is synced.
	/// </summary>
	public virtual void Start()
	{
		SetDefaultParent();
		OnResize();
		if(gameObject)
		{
			CGuiPositionAdjComponent positionAdj = gameObject.GetComponent<CGuiPositionAdjComponent>();
			if(positionAdj)
			{
				if(Application.isPlaying)
				{
					transform.position = positionAdj.Init(transform.position);
				}
			}
		}

		if(!m_Renderer)
		{
			m_Renderer = gameObject.renderer;
		}
		UpdateUnityRendererState();
	}
	/// <summary>
	/// Only the element's own enabled flag is checked, so a disabled element skips its whole
	/// subtree and its receiver.
	/// </summary>
	public virtual void ScreenUpdate()
	{
		if(m_bEnabled)
		{
			ScreenUpdateChilds();
			if(null != m_ScreenUpdateReceiver)
			{
				m_ScreenUpdateReceiver.ScreenUpdate();
			}
		}
	}
	protected void ScreenUpdateChilds()
	{
		for(CGuiElement CurrentChild = m_FirstChild; null != CurrentChild; CurrentChild = CurrentChild.m_Next)
		{
			CurrentChild.ScreenUpdate();
			continue;
		}
	}
	/// <summary>
	/// Pulls inherited flags from the parent before applying them and before recursing, so flags
	/// flow top-down in one pass; a null parent keeps the previous inherited values.
	/// </summary>
	public virtual void ScreenPostUpdate(CGuiElement _Parent)
	{
		UpdateGuiStates(_Parent);
		UpdateUnityRendererState();
		ScreenPostUpdateChilds();
	}
	protected void UpdateGuiStates(CGuiElement _Parent)
	{
		if(_Parent)
		{
			m_bRenderActiveInherited = _Parent.RenderActive;
			m_bEnabledInherited = _Parent.Enabled;
		}
	}
	protected void ScreenPostUpdateChilds()
	{
		for(CGuiElement CurrentChild = m_FirstChild; null != CurrentChild; CurrentChild = CurrentChild.m_Next)
		{
			CurrentChild.ScreenPostUpdate(this);
			continue;
		}
	}
	public void UpdateUnityRendererState()
	{
		if(GetRenderer())
		{
			// The renderer is written only when its state differs from RenderActive.
			bool bRendererEnabled = GetRenderer().enabled;
			bool bActive = RenderActive;
			if(bRendererEnabled != bActive)
			{
				GetRenderer().enabled = bActive;
			}
		}
	}

	protected virtual void OnDrawGizmosSelected()
	{
		DrawElementGizmos(Color.red);
	}
	protected virtual void OnDrawGizmos()
	{
		DrawElementGizmos(Color.green);
	}
	/// <summary>
	/// Drawn only in the editor, for a non-empty rectangle, and when the camera now rendering is
	/// this screen's camera or DrawGizmosEditor is set.
	/// </summary>
	protected void DrawElementGizmos(Color _GizmoColor)
	{
		if(CDralaviaAppInfo.IsInEditor())
		{
			if(Size.x > 0 || Size.y > 0)
			{
				if(Camera.current == GetCamera() || DrawGizmosEditor)
				{
					Vector3[] vVertices = new Vector3[4];
					// Negating y makes anchor minus half size the top-left corner; the four
					// vertices then run top-left, top-right, bottom-right, bottom-left in local
					// space.
					Vector3 vSize = (Vector3)Size; vSize.y = -vSize.y;
					Vector3 vAnchor = GetRelativeAnchor();
					Vector3 vOffset = vAnchor;
					vOffset -= vSize * 0.5f;
					vVertices[0] = transform.TransformPoint(vOffset);
					vVertices[1] = transform.TransformPoint(vOffset + new Vector3(vSize.x, 0, 0));
					vVertices[2] = transform.TransformPoint(vOffset + vSize);
					vVertices[3] = transform.TransformPoint(vOffset + new Vector3(0, vSize.y, 0));
					// The previous gizmo color is restored, so the pivot sphere below uses it, not
					// the frame color.
					Color tmpColor = Gizmos.color;
					Gizmos.color = _GizmoColor;
					Gizmos.DrawLine(vVertices[0], vVertices[1]);
					Gizmos.DrawLine(vVertices[1], vVertices[2]);
					Gizmos.DrawLine(vVertices[2], vVertices[3]);
					Gizmos.DrawLine(vVertices[3], vVertices[0]);
					Gizmos.color = tmpColor;
					// draw center frame
					Gizmos.DrawSphere(transform.TransformPoint(0,0,0), 3);
				}
			}
		}
	}
	public void DrawDebugFrame()
	{
		DrawDebugFrame(new Vector3(0,0,0));
	}
	/// <summary>
	/// Same frame with an extra local offset; it only draws when a renderer is enabled, and it uses
	/// whatever gizmo color is current.
	/// </summary>
	public void DrawDebugFrame(Vector3 _vOffset)
	{
		if(CDralaviaAppInfo.IsInEditor())
		{
			if(Size.x > 0 || Size.y > 0)
			{
				if(renderer && renderer.enabled)
				{
					Vector3[] vVertices = new Vector3[4];
					Vector3 vSize = (Vector3)Size; vSize.y = -vSize.y;
					Vector3 vAnchor = GetRelativeAnchor();
					_vOffset += vAnchor;
					_vOffset -= vSize * 0.5f;
					vVertices[0] = transform.TransformPoint(_vOffset);
					vVertices[1] = transform.TransformPoint(_vOffset + new Vector3(vSize.x, 0, 0));
					vVertices[2] = transform.TransformPoint(_vOffset + vSize);
					vVertices[3] = transform.TransformPoint(_vOffset + new Vector3(0, vSize.y, 0));
					Gizmos.DrawLine(vVertices[0], vVertices[1]);
					Gizmos.DrawLine(vVertices[1], vVertices[2]);
					Gizmos.DrawLine(vVertices[2], vVertices[3]);
					Gizmos.DrawLine(vVertices[3], vVertices[0]);
				}
			}
		}
	}

	public Camera GetCamera()
	{
		CGuiScreen screenParent = GetScreen();
		if(screenParent)
		{
			Camera cameraParent = screenParent.GetComponent<Camera>();
			return cameraParent;
		}
		return null;
	}

	/// <summary>
	/// The result is cached; if the cached screen is destroyed, the Unity null check makes it look
	/// missing, so the search runs again.
	/// </summary>
	public CGuiScreen GetScreen()
	{
		if(!m_Screen && gameObject)
		{
			m_Screen = GetScreen(gameObject);
		}
		return m_Screen;
	}

	/// <summary>
	/// Starts at the given object itself and walks up until a CGuiScreen is found or the root is
	/// passed.
	/// </summary>
	public static CGuiScreen GetScreen(GameObject _Object)
	{
		while(_Object)
		{
			CGuiScreen gs = _Object.GetComponent<CGuiScreen>();
			if(gs)
			{
				return gs;
			}
			if(!_Object.transform.parent)
			{
				break;
			}
			_Object = _Object.transform.parent.gameObject;
		}
		return null;
	}
	protected bool IsVisible()
	{
		return m_bVisible && RenderActive;
	}

	public void PlayAnimQueued(string _AnimName) {
		Animation anim = animation;
		if(anim)
		{
			// PlayNow starts the clip at once, and StopSameLayer stops other clips on its layer.
			anim.PlayQueued(_AnimName, QueueMode.PlayNow, PlayMode.StopSameLayer);
		}
	}

	public void StopAnim(string _AnimName) {
		Animation anim = animation;
		if(anim)
		{
			// Stop() with no argument halts every animation on the component.
			anim.Stop();
		}
	}
	/// <summary>
	/// Recursion follows immediate transform children that carry a CGuiElement; a child without one
	/// ends the descent on that branch.
	/// </summary>
	public void SetLayer(int _Layer) {
		gameObject.layer = _Layer;

		SetLayerChilds( _Layer);
	}

	protected void SetLayerChilds(int _Layer){
		Transform chils = gameObject.transform;

		int childCount = chils.childCount;
		for(int i = 0;i < childCount;i++)
		{
			Transform c = chils.GetChild(i);
			if(null != c) 
			{
				GameObject go = c.gameObject;
				if(null != go) 
				{
					CGuiElement ge = go.GetComponent<CGuiElement>();
					if(null != ge && ge != this) 
					{
						ge.SetLayer (_Layer);
					}
				}
			}
		}
	}

	/// <summary>
	/// Pre-order: this element reacts before its children, using the same transform-based descent
	/// as SetLayer.
	/// </summary>
	public void OnResolutionChangedRecursive()
	{
		OnResolutionChanged();
		OnResolutionChangedRecursiveChilds();
	}
	public virtual void OnResolutionChanged()
	{

	}
	void OnResolutionChangedRecursiveChilds()
	{
		Transform chils = gameObject.transform;
		
		int childCount = chils.childCount;
		for(int i = 0;i < childCount;i++)
		{
			Transform c = chils.GetChild(i);
			if(null != c) 
			{
				GameObject go = c.gameObject;
				if(null != go) 
				{
					CGuiElement ge = go.GetComponent<CGuiElement>();
					if(null != ge && ge != this) 
					{
						ge.OnResolutionChangedRecursive();
					}
				}
			}
		}
	}
}
