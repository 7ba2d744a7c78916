/*
 * Manages the visuals attached to one game entity: overhead GUI elements, world-space particle
 * effects and a time progress bar, all tracked by string id. Each kind is kept in a dictionary for
 * lookup and a list that holds insertion order. Adding, removing, showing or hiding overhead UI
 * only sets a dirty flag, and the next OnUpdate call runs RearrangeOverheadUI. That method shows
 * the progress bar alone when it is visible, and otherwise only the most recently added overhead
 * element. Anchor positions come from the model root's transform plus rotated offsets, and
 * subclasses may override them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using HarborMaster.Gui;
using HarborMaster;

public class CVisual : MonoBehaviour
{
    public enum EAttachPosition
    {
        CLAIM_POSITION,
        FLOOR_POSITION,
        PARTICLE_POSITION,
    }

    /// <summary>
    /// Static, so one switch covers every instance. It only gates the cyan claim sphere in
    /// OnDrawGizmos.
    /// </summary>
    public static bool DrawClaimIconPosition = false;

    protected CEntity m_entity;
    protected SGridPos m_GridPosition = SGridPos.Invalid;
    [SerializeField]
    protected Vector3 m_vOffsetClaim = new Vector3(256f, 512, 0f);
    [SerializeField]
    protected Vector3 m_vOffsetParticle = new Vector3(0f, 0f, 0f);

    private bool m_bOffsetParticleCalculated = false;

    public CEntity entity { get { return m_entity; } set { m_entity = value; } }
    public SGridPos GridPosition { get { return m_GridPosition; } set { m_GridPosition = value; } }
    public Vector3 OffsetClaim { get { return m_vOffsetClaim; } set { m_vOffsetClaim = value; } }
    public Vector3 OffsetParticle { get { return m_vOffsetParticle; } set { m_vOffsetParticle = value; } }

    private MelveLio.CGuiTimeProgressBar m_ProgressBar = null;
    private bool m_bProgressBarVisible = false;
    private bool m_bProgressBarRCButtonVisible = false;
    /// <summary>
    /// Set by every overhead add, remove, show or hide call and cleared in OnUpdate, so several
    /// changes within one update lead to a single rearrange.
    /// </summary>
    private bool m_bOverheadUIDirty = false;

    private Dictionary<string, CGuiElement> m_overheadElementsById = new Dictionary<string, CGuiElement>();
    /// <summary>
    /// Holds insertion order, which the dictionary does not. RearrangeOverheadUI treats the last
    /// entry as the one element to show.
    /// </summary>
    private List<string> m_overheadElements = new List<string>();
    private Dictionary<string, GameObject> m_particlesById = new Dictionary<string, GameObject>();
    /// <summary>
    /// Holds particle ids in the order they were added, next to the lookup dictionary above.
    /// </summary>
    private List<string> m_particles = new List<string>();

    public virtual Vector3 GetClaimPosition()
    {
        Transform trans = GetModelRoot().transform;
        // With an identity rotation and the model root at the origin, the default offset gives
        // (256, 512, 0). A 90 degree yaw swings the x part of the offset onto the z axis.
        return trans.position + (trans.rotation * m_vOffsetClaim);
    }

    public virtual Vector3 GetParticlePosition()
    {
        Transform trans = GetModelRoot().transform;
        return trans.position + (trans.rotation * m_vOffsetParticle);
    }

    public virtual Vector3 GetFloorCenterPosition()
    {
        return GetModelRoot().transform.position;
    }

    public virtual void OnInit()
    {
    }

    public virtual GameObject GetModelRoot()
    {
        return gameObject;
    }

    public void AddOverheadElement(string _elementId, string _prefab)
    {
        if (!m_overheadElementsById.ContainsKey(_elementId))
        {
            // Runs only for a new id. A duplicate id keeps the existing element but still marks
            // the layout dirty.
            CGuiElement element = CGuiFactory.CreateOverheadElement(_prefab);
            CMainGUI.currentInstance.AddOverheadElement(element);

            CIsoPositionSyncer isoPos = element.GetComponent<CIsoPositionSyncer>();
            isoPos.syncToEntity = m_entity;
            isoPos.Sync();

            // New elements start hidden. Only RearrangeOverheadUI decides which element becomes
            // visible.
            element.Enabled = false;
            element.RenderActive = false;

            m_overheadElements.Add(_elementId);
            m_overheadElementsById[_elementId] = element;
        }

        m_bOverheadUIDirty = true;
    }

    public void RemoveOverheadElement(string _elementId)
    {
        if (!m_overheadElementsById.ContainsKey(_elementId))
        {
            return;
        }

        // Fetched before the entry is removed so the element's GameObject can still be destroyed.
        CGuiElement element = m_overheadElementsById[_elementId];

        m_overheadElementsById.Remove(_elementId);
        m_overheadElements.Remove(_elementId);

        Destroy(element.gameObject);
        m_bOverheadUIDirty = true;
    }

    public void AddParticle(string _particleId, string _prefab, EAttachPosition _attachPosition)
    {
        GameObject particle = null;
        // A duplicate id is ignored silently. No dirty flag is set, because particles take no part
        // in the overhead layout.
        if (!m_particlesById.ContainsKey(_particleId))
        {
            UnityEngine.Object preObject = Resources.Load(_prefab);
            GameObject gameObject = (Instantiate(preObject)) as GameObject;

            particle = (GameObject)gameObject;
            // Parented to the model root, so the particle moves with the model after it is placed.
            particle.transform.parent = GetModelRoot().transform;

            // The floor centre is the default, and the switch overrides it for the other attach
            // positions.
            Vector3 pos = GetFloorCenterPosition();
            switch (_attachPosition)
            {
                case EAttachPosition.CLAIM_POSITION:
                    pos = GetClaimPosition();
                    break;
                case EAttachPosition.FLOOR_POSITION:
                    pos = GetFloorCenterPosition();
                    break;
                case EAttachPosition.PARTICLE_POSITION:
                    pos = GetParticlePosition();
                    break;
            }

            // Raises the chosen anchor by 200 world units. For example, a claim anchor at y 512
            // places the particle at y 712.
            pos.y += 200f;
            particle.transform.position = pos;

            m_particles.Add(_particleId);
            m_particlesById[_particleId] = particle;
        }
    }

    public void RemoveParticle(string _particleId)
    {
        if (!m_particlesById.ContainsKey(_particleId))
        {
            return;
        }

        GameObject particle = m_particlesById[_particleId];

        m_particlesById.Remove(_particleId);
        m_particles.Remove(_particleId);

        Destroy(particle);
    }

    public void ShowProgressBar()
    {
        m_bProgressBarVisible = true;
        m_bOverheadUIDirty = true;
    }

    public void HideProgressBar()
    {
        m_bProgressBarVisible = false;
        m_bOverheadUIDirty = true;
    }

    public void SetProgressBarRCButtonVisible(bool _visible)
    {
        m_bProgressBarRCButtonVisible = _visible;
        m_bOverheadUIDirty = true;
    }

    /// <summary>
    /// Layout rule: a visible progress bar hides every other element. Otherwise only the last added
    /// element is shown.
    /// </summary>
    private void RearrangeOverheadUI()
    {
        if (m_bProgressBarVisible)
        {
            if (m_ProgressBar == null)
            {
                // Created lazily the first time the bar is shown. Later hides only disable it, so
                // it is reused.
                m_ProgressBar = CGuiFactory.CreateOverheadTimeProgressBar();
                m_ProgressBar.SetPercentage(0f);
                CMainGUI.currentInstance.AddOverheadProgressBar(m_ProgressBar);

                CIsoPositionSyncer isoPos = m_ProgressBar.GetComponent<CIsoPositionSyncer>();
                isoPos.syncToEntity = m_entity;
                isoPos.Sync();
            }

            m_ProgressBar.SetRCButtonVisible(m_bProgressBarRCButtonVisible);

            m_ProgressBar.Enabled = true;
            m_ProgressBar.RenderActive = true;

            for (int i = 0; i < m_overheadElements.Count; ++i)
            {
                string name = m_overheadElements[i];
                m_overheadElementsById[name].Enabled = false;
                m_overheadElementsById[name].RenderActive = false;
            }
        }
        else
        {
            if (m_ProgressBar != null)
            {
                m_ProgressBar.Enabled = false;
                m_ProgressBar.RenderActive = false;
            }

            for (int i = 0; i < m_overheadElements.Count; ++i)
            {
                string name = m_overheadElements[i];

                // Only the last index is enabled. For ids ["a","b","c"] only c shows, and after c
                // is removed, b shows on the next update. An empty list does nothing.
                bool bEnabled = (i == (m_overheadElements.Count - 1));
                m_overheadElementsById[name].Enabled = bEnabled;
                m_overheadElementsById[name].RenderActive = bEnabled;
            }
        }
    }

    public void SetProgressBarPercentage(float _pct)
    {
        // Calls made before the bar exists, that is before ShowProgressBar and a following
        // OnUpdate, are dropped.
        if (m_ProgressBar != null)
        {
            m_ProgressBar.SetPercentage(_pct);
        }
    }

    public void SetProgressBarRemainingTime(SRTimeSpan _time)
    {
        if (m_ProgressBar != null)
        {
            m_ProgressBar.SetRemainingTimeText(_time);
        }
    }

    public virtual void OnUpdate()
    {
        if (m_bOverheadUIDirty)
        {
            // Rearranging first and clearing the flag afterwards means a change made during the
            // rearrange would be lost.
            this.RearrangeOverheadUI();
            m_bOverheadUIDirty = false;
        }
    }

    public void OnOverheadButtonPressed(string _buttonId)
    {
        // Button presses are forwarded only when an entity is assigned.
        if (entity != null)
        {
            entity.OnOverheadButtonPressed(_buttonId);
        }
    }

    public virtual void OnDrawGizmos()
    {
        if (!DrawClaimIconPosition)
            return;

        // The previous gizmo colour is restored afterwards so that other gizmo drawing keeps its
        // own colour.
        var saveColor = Gizmos.color;
        Gizmos.color = Color.cyan;

        Vector3 claim = GetClaimPosition();
        Gizmos.DrawSphere(claim, 30f);

        Gizmos.color = saveColor;
    }

    public virtual void OnDrawGizmosSelected()
    {
    }

    public void OnDestroy()
    {
        // Destroy gui elements
        for (int i = 0; i < m_overheadElements.Count; ++i)
        {
            string name = m_overheadElements[i];
            // Unity's overloaded null check is also true for elements that were already destroyed.
            if (m_overheadElementsById[name] != null)
            {
                // Deactivated first because Destroy takes effect only at the end of the frame, and
                // this hides the element at once.
                m_overheadElementsById[name].gameObject.SetActive(false);
                Destroy(m_overheadElementsById[name].gameObject);
            }
        }
        
        // Also destroy progressbar
        if (m_ProgressBar != null)
        {
            m_ProgressBar.gameObject.SetActive(false);
            Destroy(m_ProgressBar.gameObject);
        }
    }
}
