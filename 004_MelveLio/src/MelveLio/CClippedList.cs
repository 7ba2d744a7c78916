/*
 * Generic drag-and-drop list that confines its elements' game objects to a clip rectangle. The
 * rectangle is derived from the list's size, anchor, world position, lossy scale and four padding
 * values. UpdateClipRect computes it and either creates or updates a single CClippingSettings.
 * That object is applied to each element when it is appended, to all elements again in Start, and
 * after a resolution change. Changing a padding only marks the list dirty; the rectangle itself is
 * rebuilt only at those points.
 */
using UnityEngine;

namespace MelveLio
{
    public class CClippedList<T> : CFixedDragAndDropList<T>
        where T : CGuiElement
    {
        [SerializeField]
        private float m_VisiblePaddingLeft = 0f;
        [SerializeField]
        private float m_VisiblePaddingright = 0f;
        [SerializeField]
        private float m_VisiblePaddingTop = 0f;
        [SerializeField]
        private float m_VisiblePaddingBottom = 0f;
        
        /// <summary>
        /// Added in world units after centring, without lossyScale; subclasses can set it to shift
        /// the clip area.
        /// </summary>
        protected Vector3 m_vClipRectAdditionalOffset = Vector3.zero;
        /// <summary>
        /// Null until the first UpdateClipRect call, which can come from AppendElement before
        /// Start.
        /// </summary>
        private CClippingSettings m_ClippingSettings;

        public CClippedList()
            : base()
        {

        }

        public float VisiblePaddingLeft
        {
            get { return m_VisiblePaddingLeft; }
            set
            {
                m_VisiblePaddingLeft = value;
                SetDirty();
            }
        }

        public float VisiblePaddingright
        {
            get { return m_VisiblePaddingright; }
            set
            {
                m_VisiblePaddingright = value;
                SetDirty();
            }
        }

        public float VisiblePaddingTop
        {
            get { return m_VisiblePaddingTop; }
            set
            {
                m_VisiblePaddingTop = value;
                SetDirty();
            }
        }

        public float VisiblePaddingBottom
        {
            get { return m_VisiblePaddingBottom; }
            set
            {
                m_VisiblePaddingBottom = value;
                SetDirty();
            }
        }

        public override void Start()
        {
            base.Start();

            UpdateClipRect();
            // Elements appended before Start got the clip rect of that time.
            foreach (T element in m_Elements)
            {
                m_ClippingSettings.Apply(element.gameObject);
            }
        }

        private void UpdateClipRect()
        {
            Vector2 vAlignedSize = Size;

            Vector3 vPosition = GetRelativeAnchor();
            vPosition = vPosition + base.gameObject.transform.position;

            // Moves from the anchor point to the lower-left corner of the content area. Example:
            // size (200, 100), anchor plus position at the origin, scale 1, padding 10 left and
            // right, 5 top and bottom give the corner (-100, -50) and a rect at (-110, -55) sized
            // 220 by 110.
            vPosition.x = vPosition.x - (0.5f * vAlignedSize.x) * base.gameObject.transform.lossyScale.x;
            vPosition.y = vPosition.y - (0.5f * Size.y) * base.gameObject.transform.lossyScale.y;

            vPosition = vPosition + m_vClipRectAdditionalOffset;

            float left = vPosition.x - m_VisiblePaddingLeft * base.gameObject.transform.lossyScale.x;
            // The bottom edge is moved by the bottom padding, scaled by lossyScale like width
            // and height.
            float bottom = vPosition.y - m_VisiblePaddingBottom * base.gameObject.transform.lossyScale.y;
            // Both paddings of an axis widen the rect, while only left and bottom also shift its
            // origin.
            float width = (Size.x + m_VisiblePaddingLeft + m_VisiblePaddingright) * base.gameObject.transform.lossyScale.x;
            float height = (Size.y + m_VisiblePaddingBottom + m_VisiblePaddingTop) * base.gameObject.transform.lossyScale.y;

            Rect ClipRect = new Rect(left, bottom, width, height);

            if (m_ClippingSettings == null)
            {
                m_ClippingSettings = new CClippingSettings(ClipRect, GetScreen());
            }
            else
            {
                m_ClippingSettings.UpdateClipRect(ClipRect, GetScreen());
            }
        }

        public void AppendElement(T element)
        {
            // Defaults to adding the element at the end of the list.
            AppendElement(element, true);
        }

        public override void AppendElement(T element, bool _addLast)
        {
            // A null element skips clipping but is still passed on to the base list.
            if(element != null)
            {
                // Appending before Start makes the clip settings here; Start updates and reapplies them.
                if (m_ClippingSettings == null)
                {
                    UpdateClipRect();
                }
                m_ClippingSettings.Apply(element.gameObject);
            }
            
            base.AppendElement(element, _addLast);
        }

        public override void OnResolutionChanged()
        {
            base.OnResolutionChanged();
            UpdateClipRect();

            // Reapplies the settings so that existing elements pick up the recomputed rect.
            foreach (T element in m_Elements)
            {
                CGuiElement component = element as CGuiElement;
                m_ClippingSettings.Apply(component.gameObject);
            }
        }

        public override void ScreenUpdate()
        {
            // Adds nothing to the base update; clipping is not refreshed here.
            base.ScreenUpdate();
        }
    }
}
