/*
 * A generic grid list of GUI elements that splits its children into pages, lets the user reorder
 * them by dragging with the mouse, and scrolls either page by page through arrow buttons or freely
 * by touch swipe, chosen by m_SwipeEnabled. Setters and list edits only raise dirty flags through
 * SetDirty, and ScreenPostUpdate consumes them once per frame: a rebuild runs SetElementPositions,
 * then a refresh runs RefreshList and CreatePageGraphics. RefreshList places the generated swipe
 * parent, which holds every element, at the current scroll or page offset. Page changes store a
 * target offset in m_vListTargetPosition and set m_fPageChangeTimer to 0, which keeps
 * ScreenPostUpdate re-flagging the list until the eased animation ends. ScreenUpdate drives
 * HandleDragging every frame and, in swipe mode, the HandleSwipe touch state machine that
 * accumulates m_CurrentSwipeDistance.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CFixedDragAndDropList<T> : CGuiElement where T : CGuiElement
{
    #region added

    /// <summary>
    /// Touch position where the current swipe began; in the NotSwiping state it is compared with
    /// the live touch, so a swipe only starts after the finger has moved more than 2 units (squared
    /// distance over 4).
    /// </summary>
    private Vector2 m_vLastFirstSwipePos;

    public CDralaviaLinkedList<T> Elements
    {
        get { return m_Elements; }
    }

    /// <summary>
    /// Seconds a page-change animation lasts; RefreshList divides m_fPageChangeTimer by it and
    /// clamps the result to 0..1.
    /// </summary>
    [SerializeField] private float m_PageAnimationDuration = 1.0f;

    [SerializeField] private float m_PagePadding;

    public float PagePadding
    {
        get { return m_PagePadding; }
        set
        {
            m_PagePadding = value;
            SetDirty();
        }
    }

    /// <summary>
    /// Seconds a dragged element must rest over an arrow button before the page turns;
    /// HandleDragging adds Time.deltaTime to m_PageClickTimer and requires the total to be strictly
    /// greater than this value.
    /// </summary>
    [SerializeField] private float m_DragPageButtonTime = 1.0f;

    public float DragPageButtonTime
    {
        get { return m_DragPageButtonTime; }
        set
        {
            m_DragPageButtonTime = value;
            SetDirty();
        }
    }

    /// <summary>
    /// Number of columns in the grid; SetElementPositions raises values below 1 to 1 before laying
    /// out, and vertical GetTotalSwipeDistance replaces 0 with 1.
    /// </summary>
    [SerializeField] private int m_iNumElementsHorizontal;

    public int NumElementsHorizontal
    {
        get { return m_iNumElementsHorizontal; }
        set
        {
            m_iNumElementsHorizontal = value;
            SetDirty();
        }
    }

    /// <summary>
    /// Gap added after each element's width, and in several size calculations also after its
    /// height; this setter does not call SetDirty, so the new value only shows after something else
    /// triggers a rebuild.
    /// </summary>
    [SerializeField] private float m_fHorizontalFillPadding;

    public float HorizontalFillPadding
    {
        get { return m_fHorizontalFillPadding; }
        set { m_fHorizontalFillPadding = value; }
    }

    /// <summary>
    /// True when the elements do not fit on one page, e.g. 7 elements with 6 per page.
    /// </summary>
    public bool IsMultiPage
    {
        get { return Elements.Count > NumElementsPerPage; }
    }

    /// <summary>
    /// Selects the paging and swipe axis: false moves along x, true along y; the setter does not
    /// mark the list dirty.
    /// </summary>
    [SerializeField]
    public bool m_bIsVertical;

    public bool IsVertical
    {
        get { return m_bIsVertical; }
        set { m_bIsVertical = value; }
    }

    /// <summary>
    /// Only read in vertical mode: HandleSwipe ignores touches while the list has no more elements
    /// than this, and UpdateArrowButtonVisibility uses it to find the last page the right arrow may
    /// reach.
    /// </summary>
    [SerializeField] private int m_iNumVerticalElementsShown;

    public int NumVerticalElementsShown
    {
        get { return m_iNumVerticalElementsShown; }
        set { m_iNumVerticalElementsShown = value; }
    }

    #endregion

    #region Event handling

    /// <summary>
    /// Raised through TriggerOnElementStartDragging with the element that a mouse press landed on.
    /// </summary>
    private Action<T> ElementStartDragging;

    /// <summary>
    /// Removing before adding keeps a listener from being registered twice when added repeatedly;
    /// the Synchronized attribute makes the add and remove methods lock on this instance.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
    public void AddElementStartDragging(Action<T> _Listener)
    {
        ElementStartDragging -= _Listener;
        ElementStartDragging += _Listener;
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
    public void RemoveElementStartDragging(Action<T> _Listener)
    {
        ElementStartDragging -= _Listener;
    }

    /// <summary>
    /// Raised on drop with the dragged element and the element it was dropped onto, or null as the
    /// second argument when it landed on no valid target.
    /// </summary>
    private Action<T, T> ElementStopDragging;

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
    public void AddElementStopDragging(Action<T, T> _Listener)
    {
        ElementStopDragging -= _Listener;
        ElementStopDragging += _Listener;
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
    public void RemoveElementStopDragging(Action<T, T> _Listener)
    {
        ElementStopDragging -= _Listener;
    }

    #endregion

    /// <summary>
    /// Local z given to every appended element, so children sit in front of or behind the list by
    /// this amount.
    /// </summary>
    [SerializeField] private float m_ChildElementZOffset = -25f;

    [SerializeField] private GameObject m_ArrowLeftGameObject;

    [SerializeField] private GameObject m_ArrowRightGameObject;

    [SerializeField] private CGuiButton m_ButtonArrowLeft;

    [SerializeField] private CGuiButton m_ButtonArrowRight;

    /// <summary>
    /// Parent for the page indicator objects made by CreatePageGraphics; it must be assigned
    /// whenever m_CurPagePrefab is, because each instance is parented to it.
    /// </summary>
    [SerializeField] private CGuiElement m_CurPageRoot;

    [SerializeField] private float m_CurPageOffset;

    [SerializeField] private GameObject m_CurPagePrefab;

    /// <summary>
    /// Elements per page; it is an integer divisor in ScreenUpdate, IncrementPage, SetPage,
    /// GetMaxPage and the layout modulo, so it must be positive.
    /// </summary>
    [SerializeField] private int m_NumElementsPerPage;

    /// <summary>
    /// Zero-based page shown in page mode; changed by IncrementPage, DecrementPage and SetPage, and
    /// pulled back by ScreenUpdate when elements are removed.
    /// </summary>
    private int m_CurrentPage;

    public int NumElementsPerPage
    {
        get { return m_NumElementsPerPage; }
        set
        {
            m_NumElementsPerPage = value;
            SetDirty();
        }
    }

    /// <summary>
    /// Called from UpdateElement with each element and its zero-based list index on every list
    /// refresh.
    /// </summary>
    public CDralaviaGenericDelegate<Action<T, int>> ElementUpdated;
    /// <summary>
    /// List order is both the layout order and the index used to decide which page an element
    /// belongs to.
    /// </summary>
    protected CDralaviaLinkedList<T> m_Elements = new CDralaviaLinkedList<T>();

    public int CurrentPage
    {
        get { return m_CurrentPage; }
    }

    public virtual T CurrentHoveringElement
    {
        get { return m_CurrentHoveringElement; }
        set { m_CurrentHoveringElement = value; }
    }

    public virtual T LastHoveringElement
    {
        get { return m_LastHoveringElement; }
        set { m_LastHoveringElement = value; }
    }

    /// <summary>
    /// Element under the mouse since the press; null whenever no drag is active, which is what the
    /// drag and drop branches test.
    /// </summary>
    protected T m_DraggingElement;
    protected T m_CurrentHoveringElement;
    protected T m_LastHoveringElement;
    /// <summary>
    /// World offset from the pointer to the dragged element, with the drag z offset added, so the
    /// element keeps its grab point instead of jumping to the cursor.
    /// </summary>
    protected Vector3 m_DraggingElementOffset;
    /// <summary>
    /// Pointer position from the last frame the button was held; the drop test uses it because the
    /// release frame runs the drop branch instead of updating it.
    /// </summary>
    protected Vector3 m_LastMousePos;
    /// <summary>
    /// Added to the drag offset's z when a drag starts and subtracted from the element's local z on
    /// drop.
    /// </summary>
    [SerializeField] private float m_DraggingElementZOffset;

    [SerializeField] private float m_PaddingVertical;

    public float PaddingVertical
    {
        get { return m_PaddingVertical; }
        set
        {
            m_PaddingVertical = value;
            SetDirty();
        }
    }

    [SerializeField] private float m_PaddingHorizontal;

    public float PaddingHorizontal
    {
        get { return m_PaddingHorizontal; }
        set
        {
            m_PaddingHorizontal = value;
            SetDirty();
        }
    }

    [SerializeField] private EAlignH m_ElementHorizontalAlignment = EAlignH.Center;
    [SerializeField] private EAlignV m_ElementVerticalAlignment = EAlignV.Center;

    public EAlignH HorizontalAlignment
    {
        get { return m_ElementHorizontalAlignment; }
        set
        {
            m_ElementHorizontalAlignment = value;
            SetDirty();
        }
    }

    public EAlignV VerticalAlignment
    {
        get { return m_ElementVerticalAlignment; }
        set
        {
            m_ElementVerticalAlignment = value;
            SetDirty();
        }
    }

    public float DraggingElementZOffset
    {
        get { return m_DraggingElementZOffset; }
        set
        {
            m_DraggingElementZOffset = value;
            SetDirty();
        }
    }

    public GameObject ArrowRight
    {
        get { return m_ArrowRightGameObject; }
    }

    public GameObject ArrowLeft
    {
        get { return m_ArrowLeftGameObject; }
    }

    /// <summary>
    /// When false, HandleDragging returns at once, so no press, move or drop is processed.
    /// </summary>
    [SerializeField] private bool m_bDragDropEnabled = true;
    /// <summary>
    /// Set by SetArrowButtons(false); while true, UpdateArrowButtonVisibility leaves the arrows
    /// untouched.
    /// </summary>
    protected bool m_bHideArrowButtons;

    public bool DragDropEnabled
    {
        get { return m_bDragDropEnabled; }
        set { m_bDragDropEnabled = value; }
    }

    /// <summary>
    /// Index of the first element on the current page; e.g. page 2 with 6 per page gives 12, and
    /// EndActivePos gives the exclusive bound 18.
    /// </summary>
    public int StartActivePos
    {
        get { return m_CurrentPage * NumElementsPerPage; }
    }

    public int EndActivePos
    {
        get { return StartActivePos + NumElementsPerPage; }
    }

    #region Get&Set

    public float ChildElementZOffset
    {
        get { return m_ChildElementZOffset; }
        set { m_ChildElementZOffset = value; }
    }

    public EAlignH ElementHorizontalAlignment
    {
        get { return m_ElementHorizontalAlignment; }
        set { m_ElementHorizontalAlignment = value; }
    }

    public EAlignV ElementVerticalAlignment
    {
        get { return m_ElementVerticalAlignment; }
        set { m_ElementVerticalAlignment = value; }
    }

    /// <summary>
    /// Time the dragged pointer has spent over an arrow; shared by both arrows and reset only by a
    /// page turn or a drop.
    /// </summary>
    private float m_PageClickTimer;
    public CGuiButton ButtonArrowLeft { get { return m_ButtonArrowLeft; } set { m_ButtonArrowLeft = value; } }

    public CGuiButton ButtonArrowRight { get { return m_ButtonArrowRight; } set { m_ButtonArrowRight = value; } }

    public CGuiElement CurPageRoot { get { return m_CurPageRoot; } set { m_CurPageRoot = value; } }

    public float CurPageOffset { get { return m_CurPageOffset; } set { m_CurPageOffset = value; } }

    public GameObject CurPagePrefab { get { return m_CurPagePrefab; } set { m_CurPagePrefab = value; } }

    /// <summary>
    /// Set on the first frame the dragged pointer is over the left or right arrow; the timer only
    /// grows on later frames, and leaving the arrow does not clear the flag.
    /// </summary>
    private bool m_bArrowL;
    private bool m_bArrowR;
    #endregion

    #region Overrides of CGuiElement

    /// <summary>
    /// This function is called when the object becomes enabled and active.
    /// </summary>
    public override void Start()
    {
        // Fills in arrow button references missing in the inspector from the arrow GameObjects,
        // then creates the swipe parent so elements can be appended.
        base.Start();
        if (m_ArrowLeftGameObject)
        {
            if (m_ButtonArrowLeft == null)
            {
                m_ButtonArrowLeft = m_ArrowLeftGameObject.GetComponent<CGuiButton>();
            }
        }
        if (m_ArrowRightGameObject)
        {
            if (m_ButtonArrowRight == null)
            {
                m_ButtonArrowRight = m_ArrowRightGameObject.GetComponent<CGuiButton>();
            }
        }

        CreateListRootObject();
    }

    /// <summary>
    /// ScreenUpdate is called once per frame
    /// </summary>
    public override void ScreenUpdate()
    {
        base.ScreenUpdate();

        // handle dragging
        HandleDragging();

        // In page mode, keeps the current page valid after removals: with 13 elements and 6 per
        // page the last page is (13-1)/6 = 2; if the list drops to 6 elements the last page is 0,
        // and page 2 steps back one animated page per frame.
        if (!m_SwipeEnabled)
        {
            int iMaxPages = (m_Elements.Count - 1) / m_NumElementsPerPage;
            if (m_CurrentPage > iMaxPages)
                DecrementPage();
        }
        else
        {
            HandleSwipe();
        }
    }

    /// <summary>
    /// ScreenPostUpdate is called each frame while its within the screen.
    /// </summary>
    /// <param name="_Parent">The parent element</param>
    public override void ScreenPostUpdate(CGuiElement _Parent)
    {
        base.ScreenPostUpdate(_Parent);

        // While a page animation runs (timer at 0 or above), the list is re-flagged every frame so
        // RefreshList can advance it.
        if (m_fPageChangeTimer >= 0)
        {
            SetDirtyListPosition();
        }

        // Layout runs before the refresh so RefreshList moves elements that already sit in their
        // grid slots.
        if (m_bRebuildList)
        {
            SetElementPositions();
            m_bRebuildList = false;
        }

        // The refresh waits while the list is not rendered; the flag stays set until RenderActive
        // is true.
        if (m_bRefreshList && RenderActive)
        {
            RefreshList();
            CreatePageGraphics();
            m_bRefreshList = false;
        }
    }

    #endregion

    /// <summary>
    /// Handles the three mouse phases on "Fire1": press selects the element under the pointer, hold
    /// moves it and tracks hovering and arrow dwell, and release reorders the list and raises the
    /// stop event.
    /// </summary>
    private void HandleDragging()
    {
        if (!m_bDragDropEnabled)
            return;

        Vector3 v3MousePos;

        /* ********** START DRAGGING ********** */
        if (Input.GetButtonDown("Fire1") && HitTest(Input.mousePosition))
        {
            // The loop does not break, so if several elements are under the pointer the last one
            // in list order is dragged, and the start event fires once for every element hit.
            T dragTarget = null;

            Vector3 pos = Input.mousePosition;

            foreach (T element in m_Elements)
            {
                if (!element.HitTest(pos))
                    continue;

                dragTarget = element;
                m_DraggingElement = dragTarget;
                Vector3 difference = dragTarget.transform.position - pos;

                m_DraggingElementOffset = difference;

                TriggerOnElementStartDragging(dragTarget);

                // The z offset is added after the start event, so listeners see the offset without
                // it.
                m_DraggingElementOffset.z += DraggingElementZOffset;

                m_LastMousePos = pos;
            }
        }

        /* ********** DRAG ********** */
        if (Input.GetButton("Fire1"))
        {
            // Each held frame the dragged element follows the pointer with its grab offset.
            v3MousePos = Input.mousePosition;
            if (m_DraggingElement != null)
            {
                m_DraggingElement.transform.position = v3MousePos + m_DraggingElementOffset;

                // The first other element in list order that is under the pointer and is not
                // already the hovered one becomes CurrentHoveringElement, and the previous one
                // moves to LastHoveringElement; leaving all elements does not clear the hover.
                T currentHover = null;
                foreach (T element in m_Elements)
                {
                    if (element == m_DraggingElement)
                        continue;

                    currentHover = element;
                    if (currentHover != CurrentHoveringElement && currentHover.HitTest(v3MousePos))
                    {
                        if (CurrentHoveringElement != LastHoveringElement)
                        {
                            LastHoveringElement = CurrentHoveringElement;
                        }

                        CurrentHoveringElement = currentHover;

                        break;
                    }
                }

                // handle arrow clicks
                if (m_ButtonArrowLeft != null && m_ButtonArrowLeft.HitTest(v3MousePos))
                {
                    // The left arrow wins if both arrows are hit. The first frame over it only
                    // arms the flag; later frames add time, and once it passes
                    // m_DragPageButtonTime the page turns and the flag clears, so each further
                    // turn needs a new arming frame plus a full dwell, e.g. about 61 frames at 60
                    // fps for 1 second.
                    if (m_bArrowL)
                    {
                        m_PageClickTimer += Time.deltaTime;
                        if (m_PageClickTimer > m_DragPageButtonTime)
                        {
                            DecrementPage();
                            CDralaviaDebug.Log("PageDecrementedAction");
                            m_PageClickTimer = 0.0f;
                            m_bArrowL = false;
                        }
                    }
                    else
                    {
                        m_bArrowL = true;
                        CDralaviaDebug.Log("HitLeftButton");
                    }
                }
                else if (m_ButtonArrowRight != null && m_ButtonArrowRight.HitTest(v3MousePos))
                {
                    if (m_bArrowR)
                    {
                        m_PageClickTimer += Time.deltaTime;
                        if (m_PageClickTimer > m_DragPageButtonTime)
                        {
                            IncrementPage();
                            m_PageClickTimer = 0.0f;
                            m_bArrowR = false;
                        }
                    }
                    else
                    {
                        m_bArrowR = true;
                    }
                }
            }

            // Recorded on every held frame, even when nothing is dragged.
            m_LastMousePos = v3MousePos;
        }

        /* ********** STOP DRAGGING ********** */
        else if (m_DraggingElement != null)
        {
            // Reached on the first frame the button is no longer held while a drag is active; the
            // arrow dwell state is cleared for the next drag.
            m_bArrowL = false;
            m_bArrowR = false;
            CDralaviaDebug.Log("Reset");
            m_PageClickTimer = 0.0f;

            bool bInsertAdded = false;

            int iCounter = 0;

            // A drop only counts on another element, which without swipe must have its index on
            // the current page, tested at the last recorded pointer position.
            foreach (T element in m_Elements)
            {
                if (element != m_DraggingElement && element.HitTest(m_LastMousePos) &&
                    (m_SwipeEnabled || (iCounter >= m_CurrentPage * m_NumElementsPerPage &&
                    iCounter < (m_CurrentPage * m_NumElementsPerPage) + m_NumElementsPerPage)))
                {
                    // Moves the dragged element in front of the target: for A B C D, dropping D on
                    // B gives A D B C, and dropping A on C gives B A C D.
                    InsertBefore(m_DraggingElement, element);
                    TriggerOnElementStopDragging(m_DraggingElement, element);
                    bInsertAdded = true;
                    break;
                }

                // The counter also counts the dragged element, so it is the element's index in the
                // list as it was before the drop.
                ++iCounter;
            }
            if (!bInsertAdded)
            {
                TriggerOnElementStopDragging(m_DraggingElement, null);
            }

            // Removes the drag z again; SetDirty then relays out the list, snapping the dropped
            // element into its new slot.
            Vector3 pos = m_DraggingElement.transform.localPosition;
            pos.z -= DraggingElementZOffset;
            m_DraggingElement.transform.localPosition = pos;
            SetDirty();
            m_DraggingElement = null;
        }
    }

    /// <summary>
    /// True re-evaluates arrow visibility from the page state; false disables and hides both arrows
    /// whatever the page count.
    /// </summary>
    public void SetArrowButtons(bool _active)
    {
        m_bHideArrowButtons = !_active;

        if (!m_bHideArrowButtons)
        {
            UpdateArrowButtonVisibility();
        }
        else
        {
            if (m_ButtonArrowLeft)
            {
                m_ButtonArrowLeft.Enabled = false;
                m_ButtonArrowLeft.RenderActive = false;
            }
            if (m_ButtonArrowRight)
            {
                m_ButtonArrowRight.Enabled = false;
                m_ButtonArrowRight.RenderActive = false;
            }
        }
    }

    public void UpdateArrowButtonVisibility()
    {
        if (m_bHideArrowButtons)
            return;

        // Arrows only appear when the list holds more elements than one page.
        bool bShowArrows = true;
        if (m_Elements == null || m_Elements.Count <= NumElementsPerPage)
        {
            bShowArrows = false;
        }

        // In swipe mode the page comes from the scroll distance, rounded up for the left arrow, so
        // a list scrolled 0.3 pages counts as page 1 and shows the left arrow.
        int iPage;
        if (!m_SwipeEnabled)
            iPage = CurrentPage;
        else
            iPage = CalcCurrentPage(false);

        if (m_ButtonArrowLeft)
        {
            bool bShowLeft = iPage > 0 && bShowArrows;
            m_ButtonArrowLeft.Enabled = bShowLeft;
            m_ButtonArrowLeft.RenderActive = bShowLeft;
        }

        if (m_ButtonArrowRight)
        {
            bool bHasNextPage;
            if (m_Elements == null || m_Elements.Count == 0)
            {
                bHasNextPage = false;
            }
            else
            {
                // For the right arrow the swipe page is rounded down, so 0.3 pages counts as page
                // 0 against the last page.
                if (m_SwipeEnabled)
                    iPage = CalcCurrentPage(true);

                // Vertically the last page allows for the rows already visible, e.g. 20 elements,
                // 8 shown and 4 per page give (20 - 1 - 4) / 4 = 3, so the right arrow shows while
                // the page is below 3.
                if (!IsVertical)
                    bHasNextPage = iPage < GetMaxPage();
                else
                    bHasNextPage = iPage < (GetTotalListCount() - 1 - (NumVerticalElementsShown - m_NumElementsPerPage)) / m_NumElementsPerPage;
            }
            m_ButtonArrowRight.Enabled = bHasNextPage && bShowArrows;
            m_ButtonArrowRight.RenderActive = bHasNextPage && bShowArrows;
        }
    }

    protected virtual void RefreshList()
    {
        // Arrow visibility is updated even for an empty list, which then returns without moving
        // anything.
        UpdateArrowButtonVisibility();

        if (m_Elements.Count == 0)
            return;

        if (m_bRefreshList)
        {
            int iIndex = 0;
            var pos = new Vector2();
            // CalcPosition from the target to zero yields the part of the offset still to travel.
            // In page mode the parent is placed at that remainder, easing from the target to zero.
            // In swipe mode the travelled share is subtracted from the target each frame and
            // applied to the swipe distance: with target 100 at half time, about 70.7 is applied
            // and 29.3 stays as the new target.
            if (m_fPageChangeTimer >= 0)
            {
                m_fPageChangeTimer += Time.deltaTime;
                pos = CalcPosition(m_vListTargetPosition, default(Vector2), Mathf.Clamp(m_fPageChangeTimer / m_PageAnimationDuration, 0.0f, 1.0f));

                if (m_SwipeEnabled)
                {
                    pos = m_vListTargetPosition - pos;
                    m_vListTargetPosition -= pos;
                }
                // Past the duration the interpolator is clamped to 1, so the last frame consumes
                // the whole remainder before the animation is marked idle with -1.
                if (m_fPageChangeTimer > m_PageAnimationDuration)
                {
                    m_fPageChangeTimer = -1f;
                    m_vListTargetPosition = new Vector2(0, 0);
                }
            }
            // In swipe mode the parent sits exactly at the scroll distance along the list axis.
            if (m_SwipeEnabled)
            {
                if (!IsVertical)
                    m_CurrentSwipeDistance -= pos.x;
                else
                {
                    m_CurrentSwipeDistance -= pos.y;
                }

                pos = Vector2.zero;
                if (!IsVertical)
                    pos += new Vector2(m_CurrentSwipeDistance, 0);
                else
                {
                    pos += new Vector2(0, m_CurrentSwipeDistance);
                }
            }

            // Page mode enables only elements whose index lies in [StartActivePos, EndActivePos);
            // swipe mode enables all of them. Each element is then passed to UpdateElement with
            // its zero-based index.
            foreach (T element in m_Elements)
            {
                if (!SwipeEnabled)
                {
                    if (iIndex >= StartActivePos && iIndex < EndActivePos)
                    {
                        element.Enabled = true;
                    }
                    else
                    {
                        element.Enabled = false;
                    }
                }
                else
                    element.Enabled = true;
                UpdateElement(element, iIndex++);
            }
            m_SwipeParent.transform.localPosition = new Vector3(pos.x, pos.y, 0.0f);
            m_bRefreshList = false;
        }
    }

    /// <summary>
    /// Called by RemoveAllElements before the elements are destroyed.
    /// </summary>
    public void ResetListPosition()
    {
        foreach (T element in m_Elements)
        {
            if (IsVertical)
                element.transform.localPosition = element.transform.localPosition + new Vector3(0, m_CurrentSwipeDistance, 0);
            else
                element.transform.localPosition = element.transform.localPosition + new Vector3(m_CurrentSwipeDistance, 0, 0);
            m_vListTargetPosition = Vector2.zero;
            m_CurrentSwipeDistance = 0.0f;
        }
        CDralaviaDebug.Log("!!!!!!!!! m_CurrentSwipeDistance " + m_CurrentSwipeDistance);
    }

    /// <summary>
    /// Virtual hook called by RefreshList for every element; the base version only forwards to
    /// ElementUpdated.
    /// </summary>
    protected virtual void UpdateElement(T element, int pos)
    {
        InvokeElementUpdated(element, pos);
    }

    private void InvokeElementUpdated(T element, int pos)
    {
        if (ElementUpdated != null)
        {
            ElementUpdated.Invoke(element, pos);
        }
    }

    /// <summary>
    /// Computes the local start point of the grid from the list's top-left corner and its
    /// alignments, using the first element's size as the size of every element, so the list must
    /// not be empty. _delta returns a row step: the negative first height for Top and Center, the
    /// positive first height for Bottom, and 0 in y when a page is a single row.
    /// </summary>
    private Vector2 CalcElementStartPosition(out Vector2 _delta)
    {
        Vector2 delta = default(Vector2);
        _delta = default(Vector2);
        Vector2 currentPos = GetThisTopLeft();
        T smallest = m_Elements.First.Value;
        Vector2 smallestSize = smallest.Size;
        float fSize = -smallestSize.y;
        delta.y = fSize;
        _delta = delta;

        switch (VerticalAlignment)
        {
            case EAlignV.Top:
                break;
            case EAlignV.Center:
                // delta.y is zeroed first, so this line moves the start to the list's vertical
                // centre.
                delta.y = 0;
                currentPos.y -= (Size.y * 0.5f) - delta.y * 0.5f;
                // iHeight ends as the number of rows shown: e.g. 10 elements, 3 columns, 6 per
                // page give list rows 4, page rows 2 and ceil(10/3) = 4, so 2 rows. The column
                // count must be nonzero here, which SetElementPositions ensures.
                int iHeight = Mathf.Min(NumElementsPerPage, m_Elements.Count);

                iHeight = Mathf.Min(NumElementsPerPage, (m_Elements.Count / m_iNumElementsHorizontal) + (m_Elements.Count % m_iNumElementsHorizontal != 0 ? 1 : 0));

                iHeight = Mathf.Min(iHeight, (NumElementsPerPage / m_iNumElementsHorizontal) + (NumElementsPerPage % m_iNumElementsHorizontal == 0 ? 0 : 1));

                if (m_Elements.Count >= m_iNumElementsHorizontal)
                    iHeight = Mathf.Min(iHeight, Mathf.CeilToInt((float)m_Elements.Count / (float)m_iNumElementsHorizontal));

                // Sums the heights of the first iHeight elements in list order and raises the
                // start by half the sum, e.g. two rows of 50 raise it by 50.
                var walk = m_Elements.First;
                for (int i = 0; i < iHeight && i < m_Elements.Count; i++)
                {
                    delta.y += walk.Value.Size.y;
                    walk = walk.Next;
                }

                delta.y /= 2;
                currentPos.y += delta.y;

                break;
            case EAlignV.Bottom:
                currentPos.y += -Size.y + smallest.Size.y;
                delta = default(Vector2);
                delta.y = m_Elements.First.Value.Size.y;
                _delta = delta;
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }

        switch (HorizontalAlignment)
        {
            case EAlignH.Left:
                break;
            case EAlignH.Center:
                delta.x = 0;
                currentPos.x += Size.x * 0.5f;

                // Sums width plus padding of the first row and moves the start left by half, e.g.
                // 3 columns of width 80 with padding 10 give 270, so x = left + width/2 - 135.
                int iWidth = Mathf.Min(m_iNumElementsHorizontal, m_Elements.Count);
                var pWalk = m_Elements.First;
                for (int i = 0; i < iWidth; i++)
                {
                    delta.x += pWalk.Value.Size.x;
                    delta.x += m_fHorizontalFillPadding;
                    pWalk = pWalk.Next;
                }

                delta.x /= 2;
                currentPos.x -= delta.x;
                break;
            // Right alignment starts at the right edge without subtracting the row width.
            case EAlignH.Right:
                currentPos.x += Size.x;
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }

        // When a page is one row, no vertical row step is reported.
        if (m_NumElementsPerPage == m_iNumElementsHorizontal)
            _delta.y = 0;

        return currentPos;
    }

    /// <summary>
    /// Turns the centre anchor into the top-left corner with y growing upward, e.g. anchor (0,0)
    /// and size (200,100) give (-100,50).
    /// </summary>
    protected Vector2 GetThisTopLeft()
    {
        Vector2 size = Size;
        Vector3 position = GetRelativeAnchor();
        position.x -= 0.5f * size.x;
        position.y += 0.5f * Size.y;
        return position;
    }

    /// <summary>
    /// The element is removed first, so the target node is looked up in the list without it; the
    /// target must be in the list.
    /// </summary>
    public void InsertBefore(T insertingElement, T targetElement)
    {
        m_Elements.Remove(insertingElement);
        m_Elements.AddBefore(m_Elements.Find(targetElement), insertingElement);
        SetDirty();
    }

    public void InsertLast(T insertingElement)
    {
        m_Elements.Remove(insertingElement);
        m_Elements.AddLast(insertingElement);
        SetDirty();
    }

    /// <summary>
    /// Protected virtual so derived lists can react to drops; the base version only raises the
    /// delegate when it has listeners.
    /// </summary>
    protected virtual void TriggerOnElementStopDragging(T element, T targetElement)
    {
        if (ElementStopDragging != null)
        {
            ElementStopDragging(element, targetElement);
        }
    }

    protected virtual void TriggerOnElementStartDragging(T element)
    {
        if (ElementStartDragging != null)
        {
            ElementStartDragging(element);
        }
    }

    public void SortElements(IComparer<T> _comparer)
    {
        // Copies the elements to a List, sorts it with the given comparer and rebuilds the linked
        // list in that order; List.Sort is not stable, so elements the comparer treats as equal
        // may change order.
        List<T> tList = new List<T>(m_Elements.Count);

        foreach (T t in m_Elements)
        {
            tList.Add(t);
        }

        tList.Sort(_comparer);

        m_Elements.Clear();

        for (int i = 0; i < tList.Count; ++i)
        {
            m_Elements.AddLast(tList[i]);
        }

        SetDirty();
    }

    public virtual void AppendElement(T element, bool _addLast)
    {
        // Creates the swipe parent if Start has not run yet, so elements can be appended before
        // the list starts.
        if (m_SwipeParent == null)
        {
            CreateListRootObject();
        }

        // Null elements and elements already in the list are ignored.
        if (element != null && !m_Elements.Contains(element))
        {
            // The scale is captured before reparenting and restored afterwards.
            Vector3 scale = element.transform.localScale;
            if (_addLast)
            {
                m_Elements.AddLast(element);
            }
            else
            {
                m_Elements.AddFirst(element);
            }
            element.SetParent(m_SwipeParent);
            Vector3 position = element.transform.position;
            position.z = transform.position.z + m_ChildElementZOffset;
            element.transform.position = position;
            // The world z write is followed by a local z write, so the element ends at local z
            // m_ChildElementZOffset under the swipe parent.
            Vector3 localPos = element.transform.localPosition;
            localPos.z = m_ChildElementZOffset;
            element.transform.localPosition = localPos;
            element.SetLayer(gameObject.layer);
            element.transform.localScale = scale;
            SetDirty();

            // Every CGuiButton inside the new element gets a SwipeTolerance of 20.
            CGuiButton[] _children = element.GetComponentsInChildren<CGuiButton>();
            if (_children != null)
            {
                if (_children.Length > 0)
                {
                    foreach (CGuiButton child in _children)
                    {
                        child.SwipeTolerance = 20.0f;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Unity's Destroy takes effect at the end of the frame; the element leaves the list
    /// immediately.
    /// </summary>
    public virtual void RemoveElement(T element)
    {
        m_Elements.Remove(element);
        Destroy(element.gameObject);
        SetDirty();
    }

    /// <summary>
    /// Each element is detached from its parent before being destroyed, then the list is emptied
    /// and marked for rebuild.
    /// </summary>
    public void RemoveAllElements()
    {
        ResetListPosition();
        foreach (T element in m_Elements)
        {
            element.SetParent((CGuiElement)null);
            Destroy(element.gameObject);
        }

        m_Elements.Clear();
        SetDirty();
    }

    /// <summary>
    /// All three flags start true so the first ScreenPostUpdate lays out and refreshes the list and
    /// the first PagePosition call computes a value.
    /// </summary>
    private bool m_bRebuildList = true;
    private bool m_bRefreshList = true;
    private bool m_bResetPagePostion = true;

    /// <summary>
    /// The context menu entry lets the refresh be forced from the editor; a full rebuild also
    /// implies a position refresh.
    /// </summary>
    [ContextMenu("ForceRefresh")]
    public virtual void SetDirty()
    {
        m_bRebuildList = true;
        SetDirtyListPosition();
    }

    /// <summary>
    /// Requests only a repositioning and marks the cached PagePosition for recalculation, without
    /// recomputing the grid.
    /// </summary>
    public virtual void SetDirtyListPosition()
    {
        m_bRefreshList = true;
        m_bResetPagePostion = true;
    }

    [ExecuteInEditMode]
    private void ExecuteInEditMode()
    {
        SetDirty();
        ScreenUpdate();
    }

    #region ButtonClickEvents

    /// <summary>
    /// Maps releases of the left and right arrow buttons to page changes and returns false for
    /// every button.
    /// </summary>
    public bool OnGuiButtonReleased(CGuiButton button, string eventIdentifier)
    {
        string DebugString = "OnGuiButtonReleased";

        CDralaviaDebug.Log(DebugString);

        if ((null != button) && (null != m_ButtonArrowLeft))
        {
            CDralaviaDebug.Log(((button != null) ? button.name : "button is null") + " " + (m_ButtonArrowLeft != null ? m_ButtonArrowLeft.name : "m_ButtonArrowLeft is null"));
        }

        if (button == m_ButtonArrowLeft)
        {
            DecrementPage();
        }
        else if (button == m_ButtonArrowRight)
        {
            IncrementPage();
        }

        return false;
    }

    protected virtual void DecrementPage()
    {
        // Page mode turns back only from pages above 0. The target is a negative page width
        // horizontally or a positive page height vertically, and setting the timer to 0 starts the
        // animation.
        if (!m_SwipeEnabled)
        {
            if (m_CurrentPage > 0)
            {
                --m_CurrentPage;
                CreatePageGraphics();

                if (!IsVertical)
                {
                    if (m_Elements.First != null)
                    {
                        T firstElement = m_Elements.First.Value;
                        Vector2 vFirstElementSize = firstElement.Size;
                        m_vListTargetPosition = new Vector2(-vFirstElementSize.x, 0);
                    }
                    m_vListTargetPosition = new Vector2(-GetPageSize(), 0);
                }
                else
                {
                    m_vListTargetPosition = new Vector2(0, GetPageSize());
                }

                m_fPageChangeTimer = 0.0f;
                SetDirtyListPosition();
            }
        }
        else
        {
            // Swipe mode rounds up to the current page, signs it like the scroll distance and adds
            // one page toward the start. With page size 100 and distance -250: ceil(2.5) = 3 gives
            // -300, plus 100 gives -200, so the target is (-50,0) and RefreshList brings the
            // distance to -200.
            float pos = CalcCurrentPage(false) * GetPageSize();

            if (m_CurrentSwipeDistance < 0)
                pos *= -1.0f;

            var correction = 0.0f;

            if (!IsVertical)
                correction += GetPageSize();
            else
            {
                correction -= GetPageSize();
            }
            pos += correction;

            float clamped = ClampCurrentSwipeDistance(pos);
            var newPeriod = Mathf.Abs(clamped - m_CurrentSwipeDistance);
            // A step under 0.1 means the list already sat on that page boundary, so one more page
            // is added; at distance 0 both tries clamp to 0 and nothing moves.
            if (Mathf.Abs(newPeriod) <= 0.1f)
            {
                pos += correction;
                clamped = ClampCurrentSwipeDistance(pos);
                newPeriod = Mathf.Abs(clamped - m_CurrentSwipeDistance);
            }
            if (!IsVertical)
                m_vListTargetPosition = new Vector2(-newPeriod, 0);
            else
            {
                m_vListTargetPosition = new Vector2(0, newPeriod);
            }
            m_fPageChangeTimer = 0.0f;
            SetDirtyListPosition();
        }
    }

    /// <summary>
    /// Moves one page forward, mirroring DecrementPage: page mode checks and increases the page
    /// index, swipe mode computes a clamped scroll step.
    /// </summary>
    protected virtual void IncrementPage()
    {
        string DebugString = "IncrementPage";

        CDralaviaDebug.Log(DebugString);

        if (!m_SwipeEnabled)
        {
            // The last page index is (count - 1) / perPage, e.g. 13 elements at 6 per page allow
            // pages 0 to 2.
            if (m_CurrentPage < (m_Elements.Count - 1) / m_NumElementsPerPage)
            {
                ++m_CurrentPage;
                CreatePageGraphics();
                // The target is a positive page width horizontally or a negative page height
                // vertically, eased back to zero by RefreshList.
                if (!IsVertical)
                {
                    T firstElement = m_Elements.First.Value;
                    m_vListTargetPosition = new Vector2(firstElement.Size.x, 0);
                    m_vListTargetPosition = new Vector2(GetPageSize(), 0);
                }
                else
                    m_vListTargetPosition = new Vector2(0, -GetPageSize());
                m_fPageChangeTimer = 0.0f;
                SetDirtyListPosition();
            }
        }
        else
        {
            // Swipe mode rounds down: with page size 100 and distance -250, floor(2.5) = 2 gives
            // -200, minus 100 gives -300; that is clamped to the scroll range and the target
            // becomes (50,0).
            float pos = CalcCurrentPage(true) * GetPageSize();

            if (m_CurrentSwipeDistance < 0)
                pos *= -1.0f;

            var correction = 0.0f;

            if (!IsVertical)
                correction -= GetPageSize();
            else
            {
                correction += GetPageSize();
            }
            pos += correction;

            float clamped = ClampCurrentSwipeDistance(pos);
            var newPeriod = Mathf.Abs(clamped - m_CurrentSwipeDistance);
            if (Mathf.Abs(newPeriod) <= 0.1f)
            {
                pos += correction;
                clamped = ClampCurrentSwipeDistance(pos);
                newPeriod = Mathf.Abs(clamped - m_CurrentSwipeDistance);
            }

            if (!IsVertical)
                m_vListTargetPosition = new Vector2(newPeriod, 0);
            else
            {
                m_vListTargetPosition = new Vector2(0, -newPeriod);
            }
            m_fPageChangeTimer = 0.0f;
            SetDirtyListPosition();
        }
    }
    #endregion

    /// <summary>
    /// Jumps without animation and clamps to the valid range, e.g. 13 elements at 6 per page turn
    /// SetPage(5) into page 2; the indicators are updated immediately.
    /// </summary>
    public void SetPage(int page)
    {
        m_CurrentPage = Mathf.Clamp(page, 0, (m_Elements.Count - 1) / m_NumElementsPerPage);
        CreatePageGraphics();
        SetDirtyListPosition();
    }

    /// <summary>
    /// Since -cos(x + π/2) equals sin x, this is start + (end - start) * sin(π/2 * t): an ease-out
    /// that is already about 70.7% of the way at t = 0.5.
    /// </summary>
    private Vector2 CalcPosition(Vector2 start, Vector2 end, float interpolator)
    {
        return start + (end - start) * (-1) * Mathf.Cos((Mathf.PI / 2) * interpolator + (Mathf.PI / 2));
    }

    /// <summary>
    /// Rounds up, e.g. 13 elements at 6 per page give 3 pages, and an empty list gives 0.
    /// </summary>
    public int NumPages
    {
        get { return Mathf.CeilToInt((float)m_Elements.Count / m_NumElementsPerPage); }
    }

    private List<GameObject> m_PageGraphics = new List<GameObject>();

    /// <summary>
    /// Rebuilds the indicators only when their count differs from NumPages, then dims all but the
    /// current page's indicator to half alpha.
    /// </summary>
    private void CreatePageGraphics()
    {
        if (m_PageGraphics.Count != NumPages)
        {
            foreach (GameObject go in m_PageGraphics)
            {
                GameObject exGo = go;
                Destroy(exGo);
            }
            m_PageGraphics.Clear();

            // Indicator i is placed at offset * (i - NumPages / 2), e.g. 3 pages with offset 20
            // give -30, -10 and 10. Without a prefab nothing is created, so the count check fails
            // again on every call.
            for (int i = 0; i < NumPages; ++i)
            {
                if (m_CurPagePrefab != null)
                {
                    GameObject go = Instantiate(m_CurPagePrefab) as GameObject;
                    go.transform.parent = m_CurPageRoot.transform;
                    Vector3 v = go.transform.localPosition;
                    if (!IsVertical)
                        v = new Vector3(-(m_CurPageOffset * (NumPages / 2.0f)) + (m_CurPageOffset * i), 0, 0);
                    else
                    {
                        v = new Vector3(0, -(m_CurPageOffset * (NumPages / 2.0f)) + (m_CurPageOffset * i), 0);
                    }
                    go.transform.localPosition = v;
                    go.layer = gameObject.layer;
                    m_PageGraphics.Add(go);
                }
            }
        }

        // The highlight follows m_CurrentPage, which only IncrementPage, DecrementPage, SetPage
        // and ScreenUpdate change.
        for (int i = 0; i < NumPages; ++i)
        {
            if (m_PageGraphics.Count > i && m_PageGraphics[i] != null)
            {
                CGuiImage image = m_PageGraphics[i].GetComponent<CGuiImage>();
                if (image)
                {
                    Color color = image.Sprite.color;
                    color.a = (i == m_CurrentPage) ? 1.0f : 0.5f;
                    image.Sprite.color = color;
                }
            }
        }
    }

    #region Swipe

    /// <summary>
    /// Chooses between swipe scrolling (true) and page-by-page mode with enabled and disabled
    /// elements (false).
    /// </summary>
    [SerializeField] private bool m_SwipeEnabled = true;

    /// <summary>
    /// Size used for hit testing instead of the element's own size when both swiping and
    /// m_SwipeSizeEnabled are on.
    /// </summary>
    [SerializeField]
    public Vector2 m_vSwipeSize = new Vector2(100.0f, 100.0f);

    [SerializeField] private bool m_SwipeSizeEnabled;

    public bool SwipeEnabled
    {
        get { return m_SwipeEnabled; }
        set { m_SwipeEnabled = value; }
    }

    public bool SwipeSizeEnabled
    {
        get { return m_SwipeSizeEnabled; }
        set { m_SwipeSizeEnabled = value; }
    }

    public enum eSwipeState : int
    {
        NotSwiping = 0,
        Swiping = 1,
        PostSwipe = 2
    }

    /// <summary>
    /// Starting in Swiping means the first moving touch scrolls at once, without the start
    /// threshold or hit test of NotSwiping.
    /// </summary>
    private eSwipeState m_eState = eSwipeState.Swiping;

    /// <summary>
    /// Touch position from the previous swiping frame; on release it also gives the last frame's
    /// movement, which becomes the glide speed.
    /// </summary>
    private Vector2 m_Position;
    private Vector2 m_LastSwipePos;
    /// <summary>
    /// Scroll offset along the list axis: horizontally between the negative total distance and 0,
    /// vertically between 0 and the total distance.
    /// </summary>
    private float m_CurrentSwipeDistance;
    /// <summary>
    /// Glide progress from 0 to 1; it grows by twice deltaTime, so a glide lasts half a second.
    /// </summary>
    private float m_fPostSwipePageTimer;
    /// <summary>
    /// On the first swiping frame the current touch is used as the previous one, so that frame adds
    /// no distance.
    /// </summary>
    private bool m_bFirstSwipeFrame = true;
    /// <summary>
    /// Cached result of PagePosition, recomputed only after SetDirtyListPosition.
    /// </summary>
    private float m_PagePosition;

    public Vector2 SwipeSize
    {
        get { return m_vSwipeSize; }
        set { m_vSwipeSize = value; }
    }

    public eSwipeState SwipeState
    {
        get { return m_eState; }
    }

    /// <summary>
    /// Reads or writes the scroll distance directly; the setter neither clamps nor marks the list
    /// dirty.
    /// </summary>
    public float ListPosition
    {
        get { return m_CurrentSwipeDistance; }
        set { m_CurrentSwipeDistance = value; }
    }

    /// <summary>
    /// Set from the release movement when a swipe ends and used as the starting per-frame step of
    /// the glide.
    /// </summary>
    [SerializeField] private float m_SwipeSpeed = 1.0f;

    [SerializeField] private float m_SwipeDistance = 200.0f;

    /// <summary>
    ///    The speed with which we are swiping
    /// </summary>
    public float SwipeSpeed
    {
        get { return m_SwipeSpeed; }
        set { m_SwipeSpeed = value; }
    }

    public float SwipeDistance
    {
        get { return m_SwipeDistance; }
        set { m_SwipeDistance = value; }
    }

    /// <summary>
    /// Touch state machine for swipe mode. NotSwiping waits for a touch that moves inside the list,
    /// Swiping adds the finger's per-frame movement to the distance, and PostSwipe glides on with
    /// decaying speed. The distance is clamped at the end of each frame.
    /// </summary>
    private void HandleSwipe()
    {
        // Nothing scrolls when all elements fit on a page, or in vertical mode when all fit the
        // visible count.
        if (m_Elements == null || m_Elements.Count <= NumElementsPerPage || (IsVertical && m_Elements.Count <= NumVerticalElementsShown))
            return;

        // Swiping is suspended while a global button filter exists and reports neither arrow
        // button allowed in the pressed state.
        if (CGuiButton.ButtonFilter != null &&
            m_ButtonArrowLeft != null &&
            !CGuiButton.ButtonFilter.ButtonAllowed(m_ButtonArrowLeft, CStateObjects.EState.STATE_PRESSED) &&
            m_ButtonArrowRight != null &&
            !CGuiButton.ButtonFilter.ButtonAllowed(m_ButtonArrowRight, CStateObjects.EState.STATE_PRESSED))
        {
            return;
        }

        if (m_SwipeEnabled && m_Elements.Count > 0)
        {
            Vector2 CurrPos = Vector2.zero;

            bool bIsBegan = false;
            bool bIsEnd = false;
            bool bCurTouchInRadius = false;

            // Only the first touch is read; mouse input does not reach this state machine.
            if (Input.touchCount > 0)
            {
                Touch CurTouch = Input.GetTouch(0);

                bIsBegan = CurTouch.phase == TouchPhase.Began;
                bIsEnd = CurTouch.phase == TouchPhase.Ended || CurTouch.phase == TouchPhase.Canceled;
                bCurTouchInRadius = CurTouch.phase == TouchPhase.Moved || CurTouch.phase == TouchPhase.Stationary;
                CurrPos = CurTouch.position;
            }

            // Any touch release, in any state, re-enables the arrows and the input manager's
            // scrolling.
            if (bIsEnd)
            {
                SetArrowButtons(true);
                CInputManager.Instance.EnableScrolling = true;
            }

            switch (m_eState)
            {
                case eSwipeState.NotSwiping:
                    if (bIsBegan)
                    {
                        // The start point is only recorded for touches that begin inside the list.
                        if (HitTest(CurrPos))
                        {
                            m_vLastFirstSwipePos = CurrPos;
                            m_LastSwipePos = CurrPos;
                            m_Position = CurrPos;
                        }
                    }
                    // Once the finger is more than 2 units from the start and still inside,
                    // swiping begins and the input manager's scrolling is turned off.
                    if (bCurTouchInRadius)
                    {
                        Vector2 SwipeDistance = m_vLastFirstSwipePos - CurrPos;
                        if (SwipeDistance.sqrMagnitude > 4.0f)
                        {
                            if (HitTest(CurrPos))
                            {
                                m_eState = eSwipeState.Swiping;
                                CInputManager.Instance.EnableScrolling = false;
                                m_vLastFirstSwipePos = CurrPos;
                                m_LastSwipePos = CurrPos;
                            }
                        }
                    }
                    break;
                case eSwipeState.Swiping:
                    if (bCurTouchInRadius)
                    {
                        if (!m_bFirstSwipeFrame)
                        {
                            m_Position = m_LastSwipePos;
                        }
                        else
                        {
                            m_Position = CurrPos;
                            m_bFirstSwipeFrame = false;
                        }
                        // Adds this frame's movement, e.g. a touch moving from x 300 to x 290
                        // subtracts 10 and shifts the list left.
                        m_LastSwipePos = CurrPos;
                        if (!IsVertical)
                            m_CurrentSwipeDistance += m_LastSwipePos.x - m_Position.x;
                        else
                            m_CurrentSwipeDistance += m_LastSwipePos.y - m_Position.y;
                        SetDirtyListPosition();
                    }
                    else if (bIsEnd)
                    {
                        // The swipe ends in NotSwiping unless the last frame moved more than 0.2
                        // units, in which case that movement becomes the glide speed.
                        m_eState = CFixedDragAndDropList<T>.eSwipeState.NotSwiping;
                        SetDirtyListPosition();
                        float CurSpeed;
                        if (!IsVertical)
                            CurSpeed = (CurrPos.x - m_Position.x);
                        else
                            CurSpeed = (CurrPos.y - m_Position.y);

                        if (Mathf.Abs(CurSpeed) > 0.2f)
                        {
                            m_SwipeSpeed = CurSpeed;
                            m_eState = eSwipeState.PostSwipe;
                            m_fPostSwipePageTimer = 0.0f;
                            SetDirtyListPosition();
                        }
                    }
                    break;
                case eSwipeState.PostSwipe:
                    // A new touch during a glide stops it and resumes direct swiping at the new
                    // position, without a hit test.
                    if (bIsBegan)
                    {
                        CInputManager.Instance.EnableScrolling = false;
                        m_eState = CFixedDragAndDropList<T>.eSwipeState.Swiping;
                        m_SwipeSpeed = 0.0f;
                        m_LastSwipePos = CurrPos;
                        m_Position = CurrPos;
                    }
                    else
                    {
                        m_fPostSwipePageTimer += Time.deltaTime * 2;
                        if (m_fPostSwipePageTimer >= 1.0f)
                        {
                            m_SwipeSpeed = 0.0f;
                            m_eState = eSwipeState.NotSwiping;
                            SetDirtyListPosition();
                        }
                        else
                        {
                            // Each frame adds speed * (1 - sin(π/2 * t)), e.g. speed 12 adds 12 at
                            // the start, about 3.5 at t = 0.5 and 0 at t = 1.
                            float Speed;
                            if (!IsVertical)
                            {
                                Vector2 v2 = CalcPosition(new Vector2(m_SwipeSpeed, 0), new Vector2(), m_fPostSwipePageTimer);
                                Speed = v2.x;
                            }
                            else
                            {
                                Speed = CalcPosition(new Vector2(0, m_SwipeSpeed), new Vector2(), m_fPostSwipePageTimer).y;
                            }
                            m_CurrentSwipeDistance += Speed;
                            SetDirtyListPosition();
                        }
                    }
                    break;
            }

            {
                // If clamping changed the distance during a glide, the glide stops at the edge
                // instead of pushing further.
                float ret = m_CurrentSwipeDistance;
                m_CurrentSwipeDistance = ClampCurrentSwipeDistance(m_CurrentSwipeDistance);
                if (ret != m_CurrentSwipeDistance)
                {
                    if (m_eState == eSwipeState.PostSwipe)
                    {
                        m_SwipeSpeed = 0.0f;
                        m_eState = eSwipeState.NotSwiping;
                        SetDirtyListPosition();
                    }
                }
            }

        }
    }

    /// <summary>
    /// In swipe mode with m_SwipeSizeEnabled, tests against SwipeSize instead of the element's own
    /// Size.
    /// </summary>
    public override bool HitTestWorldCoords(Vector3 _vWorldPos)
    {
        Vector2 v2Size = Size;

        if (SwipeEnabled)
        {
            if (SwipeSizeEnabled)
            {
                v2Size = SwipeSize;
            }
        }

        return HitTestWorldCoords(_vWorldPos, v2Size);
    }

    /// <summary>
    /// Horizontal scrolling runs from the negative total distance to 0 and vertical from 0 to the
    /// total distance; with Threshold at 0 there is no overscroll.
    /// </summary>
    protected float ClampCurrentSwipeDistance(float _currentSwipeDistance)
    {
        float MaxSwipeDistance, MinSwipeDistance;

        if (!IsVertical)
        {
            MinSwipeDistance = GetTotalSwipeDistance();
            MaxSwipeDistance = 0;
        }
        else
        {
            MinSwipeDistance = 0;
            MaxSwipeDistance = GetTotalSwipeDistance();
        }
        float Threshold = 0.0f;
        _currentSwipeDistance = Mathf.Clamp(_currentSwipeDistance, MinSwipeDistance - Threshold, MaxSwipeDistance - Threshold);
        return _currentSwipeDistance;
    }

    /// <summary>
    /// Extra rows counted into the vertical scroll range.
    /// </summary>
    protected int m_iPlaceholderElements;

    /// <summary>
    /// Returns the scroll length: a negative x distance for horizontal lists, a positive y distance
    /// for vertical ones, and 0 for an empty list.
    /// </summary>
    protected float GetTotalSwipeDistance()
    {
        if (m_Elements == null || m_Elements.Count == 0)
        {
            return 0;
        }

        if (!IsVertical)
        {
            // Horizontal scrolling moves one column at a time: e.g. 14 elements, 6 per page, 3
            // columns give last page 2, so 6 columns, less 1 because the last page's 2 elements
            // leave a column empty; with width 80 and padding 10 the result is -450.
            int iMaxPage = Mathf.CeilToInt((float)Elements.Count / (float)NumElementsPerPage) - 1;

            int iPagedCount = (iMaxPage * m_iNumElementsHorizontal);

            int iRest = Elements.Count % NumElementsPerPage;
            if (iRest > 0)
            {
                if (iRest < NumElementsHorizontal)
                {
                    iPagedCount -= (NumElementsHorizontal - iRest);
                }
            }

            T firstElement = m_Elements.First.Value;
            Vector2 vFirstElementSize = firstElement.Size;
            return -((vFirstElementSize.x + m_fHorizontalFillPadding) * iPagedCount);
        }

        // A column count of 0 is replaced in the field itself so the division below cannot fail.
        if (NumElementsHorizontal == 0) m_iNumElementsHorizontal = 1;

        float height = Size.y;
        float paradete = GetElementSizeWithPadding().y;

        // Vertical range is all rows times row height minus the visible height, e.g. 10 elements
        // in 2 columns of height 50 with padding 10 in a 200-high list give 5 * 60 - 200 = 100.
        int toalElements = Mathf.CeilToInt((float)Elements.Count / (float)NumElementsHorizontal);
        toalElements += m_iPlaceholderElements;
        return toalElements * paradete - height;
    }

    /// <summary>
    /// Size of one paging step: a whole row of columns in page mode and a single column or row in
    /// swipe mode, all based on the first element; 0 for an empty list.
    /// </summary>
    protected float GetPageSize()
    {
        if (m_Elements == null || m_Elements.First == null || m_Elements.First.Value == null)
        {
            return 0;
        }

        if (!IsVertical)
        {
            if (!SwipeEnabled)
            {
                T firstElement = m_Elements.First.Value;
                Vector2 vFirstElementSize = firstElement.Size;

                return (vFirstElementSize.x + m_fHorizontalFillPadding) * NumElementsHorizontal;
            }
            T firstElementOfSwipe = m_Elements.First.Value;
            Vector2 vFirstElementSizeOfSwipe = firstElementOfSwipe.Size;
            return vFirstElementSizeOfSwipe.x + m_fHorizontalFillPadding;
        }
        // Vertical page mode also multiplies by the column count and pads the height with the
        // horizontal fill padding.
        if (!SwipeEnabled)
        {
            T firstElement = m_Elements.First.Value;
            Vector2 vFirstElementSize = firstElement.Size;
            return (vFirstElementSize.y + m_fHorizontalFillPadding) * NumElementsHorizontal;
        }
        T firstElementOfSwipe2 = m_Elements.First.Value;
        return firstElementOfSwipe2.Size.y + m_fHorizontalFillPadding;
    }

    // Value may vary between 0 and NumPages
    protected int CalcCurrentPage(bool _increasing)
    {
        float v;

        if (!IsVertical)
            v = m_vListTargetPosition.x;
        else
            v = m_vListTargetPosition.y;

        // The pending target is subtracted so that mid-animation the result is the page being
        // moved to. Rounding to two decimals absorbs float error, e.g. 2.999 pages become 3.00, so
        // floor gives 3 rather than 2.
        float remainder = Mathf.Round(100.0f * (Mathf.Abs(m_CurrentSwipeDistance - v)) / GetPageSize()) / 100.0f;
        if (_increasing)
        {
            return (int)(remainder);
        }

        return Mathf.CeilToInt(remainder);
    }

    public float PagePosition()
    {
        bool TMP;
        return PagePosition(out TMP);
    }

    /// <summary>
    /// Same page calculation as CalcCurrentPage without rounding to a whole page, recomputed only
    /// after SetDirtyListPosition; _calcDone tells whether this call recomputed it.
    /// </summary>
    public float PagePosition(out bool _calcDone)
    {
        _calcDone = false;
        if (m_bResetPagePostion)
        {
            float v;

            if (!IsVertical)
                v = m_vListTargetPosition.x;
            else
                v = m_vListTargetPosition.y;

            m_PagePosition = Mathf.Round(100.0f * (Mathf.Abs(m_CurrentSwipeDistance - v)) / GetPageSize()) / 100.0f;
            m_bResetPagePostion = false;
            _calcDone = true;
        }
        return m_PagePosition;
    }

    /// <summary>
    /// Page mode uses the last page index; swipe mode truncates the scroll length in page steps,
    /// e.g. 450 / 90 gives 5.
    /// </summary>
    protected int GetMaxPage()
    {
        if (m_Elements == null || m_Elements.Count == 0)
        {
            return 0;
        }

        if (!SwipeEnabled)
        {
            return (m_Elements.Count - 1) / m_NumElementsPerPage;
        }

        float SwipeDistance = GetTotalSwipeDistance();

        return (int)(Mathf.Abs(SwipeDistance) / GetPageSize());
    }

    private CGuiElement m_SwipeParent;

    /// <summary>
    /// Creates, once, the child that holds every element; it starts at x -10000 and stays there
    /// until a refresh of a non-empty list moves it.
    /// </summary>
    protected void CreateListRootObject()
    {
        if (m_SwipeParent == null)
        {
            GameObject go = new GameObject("SwipeGuiElement");
            m_SwipeParent = go.AddComponent<CGuiElement>();
            m_SwipeParent.SetParent(transform.GetComponent<CGuiElement>());
            m_SwipeParent.transform.localPosition = new Vector3(-10000, 0, 0);
            m_SwipeParent.SetLayer(gameObject.layer);
        }
    }

    /// <summary>
    /// The first element stands in for all; the horizontal fill padding is added to both width and
    /// height.
    /// </summary>
    protected Vector2 GetElementSizeWithPadding()
    {
        if (m_Elements == null || m_Elements.Count == 0)
        {
            CDralaviaDebug.Log("list contains no element");
            return Vector2.zero;
        }

        return new Vector2(m_Elements.First.Value.Size.x + m_fHorizontalFillPadding,
                           m_Elements.First.Value.Size.y + m_fHorizontalFillPadding);
    }

    /// <summary>
    /// Shifts each element from its own anchor to the grid cell according to the first element's
    /// alignment, then applies the list padding except on the side the list is aligned to. E.g. an
    /// 80x50 centred element with vertical padding 5 and horizontal padding 4 in a Top/Center list
    /// gives (44, -25).
    /// </summary>
    protected Vector2 GetElementAlignOffset()
    {
        if (m_Elements == null || m_Elements.Count == 0)
        {
            CDralaviaDebug.Log("list contains no element");
            return Vector2.zero;
        }

        Vector3 res = new Vector3();
        EAlignH EStoreH = m_Elements.First.Value.AlignH;
        switch (EStoreH)
        {
            case EAlignH.Left:
                break;
            case EAlignH.Center:
                res.x = (m_Elements.First.Value.Size.x) / 2;
                break;
            case EAlignH.Right:
                res.x = (m_Elements.First.Value.Size.x);
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }
        EAlignV EStoreV = m_Elements.First.Value.AlignV;
        switch (EStoreV)
        {
            case EAlignV.Top:
                break;
            case EAlignV.Center:
                res.y = -(m_Elements.First.Value.Size.y) / 2;
                break;
            case EAlignV.Bottom:
                res.y = -(m_Elements.First.Value.Size.y);
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }

        res.y += PaddingVertical;
        res.x += PaddingHorizontal;
        if (VerticalAlignment == EAlignV.Top)
            res.y -= PaddingVertical;
        if (HorizontalAlignment == EAlignH.Right)
            res.x -= PaddingHorizontal;

        return res;
    }

    /// <summary>
    /// Offset still to be animated along the list axis; zero when idle.
    /// </summary>
    private Vector2 m_vListTargetPosition;
    /// <summary>
    /// -1 means no page animation; 0 or more is the elapsed animation time.
    /// </summary>
    private float m_fPageChangeTimer = -1f;

    private Vector2 m_ElementSizeWithPadding;
    private Vector3 m_ElementAlignOffset;
    private Vector3 m_ElementStartPosition = Vector3.zero;

    /// <summary>
    /// Places each element at start + alignment offset + cell + page shift. With 3 columns and 6
    /// per page, indices 0 to 2 fill the first row, 3 starts a row one padded height lower, and 6,
    /// at a page start, goes back to the top row shifted right by three column widths. In vertical
    /// mode rows keep going down instead.
    /// </summary>
    protected virtual void SetElementPositions()
    {
        if (m_Elements == null || m_Elements.Count == 0)
        {
            CDralaviaDebug.Log("list contains no element");
            return;
        }
        // Keeps the column count usable as a divisor in the start position and the row test below.
        if (m_iNumElementsHorizontal < 1)
            m_iNumElementsHorizontal = 1;
        m_ElementSizeWithPadding = GetElementSizeWithPadding();
        m_ElementAlignOffset = GetElementAlignOffset();

        Vector2 delta;
        m_ElementStartPosition = CalcElementStartPosition(out delta);
        // All elements share the first element's current local z.
        m_ElementStartPosition.z = m_Elements.First.Value.transform.localPosition.z;
        if (delta != Vector2.zero)
            CDralaviaDebug.Log("!!!! delta necessary? " + delta);
        int iCounter = 0;
        Vector3 v3CurrentPos = Vector3.zero;
        Vector3 v3PagedPos = Vector3.zero;

        foreach (T element in m_Elements)
        {
            bool bNewRow = true;

            if (iCounter != 0)
            {
                bNewRow = (iCounter % NumElementsHorizontal) == 0;
            }

            // A page change is only acted on when it also starts a new row, so pages that are not
            // a whole number of rows are not split.
            bool bPageChange = (iCounter % NumElementsPerPage) == 0;

            if (NumElementsHorizontal > 1 && !bNewRow)
            {
                v3CurrentPos.x += m_ElementSizeWithPadding.x;
            }

            if (iCounter > 0 && bNewRow)
            {
                v3CurrentPos.x = 0;

                // Horizontal lists start a new page to the right, back at the top row; vertical
                // lists only move down one row.
                if (!IsVertical && bPageChange)
                {
                    v3CurrentPos.y = 0;
                    v3PagedPos.x += NumElementsHorizontal * m_ElementSizeWithPadding.x;
                }
                else
                {
                    v3CurrentPos.x = 0;
                    v3CurrentPos.y -= m_ElementSizeWithPadding.y;
                }
            }

            element.transform.localPosition = m_ElementStartPosition + m_ElementAlignOffset + v3CurrentPos + v3PagedPos;

            iCounter++;
        }
        CDralaviaDebug.LogWarning("SetElementPositions !!!!!!!!!!!!!!!!!");

        m_bRebuildList = false;
    }

    /// <summary>
    /// Virtual count used by the vertical right-arrow check; the base returns the number of
    /// elements.
    /// </summary>
    protected virtual int GetTotalListCount()
    {
        return m_Elements.Count;
    }

    #endregion
}
