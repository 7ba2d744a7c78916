/*
 * Specialises the entity visual for ships. The model root is the first child not named
 * "CounterRotation", and it takes the place of the GameObject itself for positions, rotation and
 * visibility. A requested rotation angle is shifted by a constant offset and applied to both the
 * model root and the effects root. During initialisation, if a counter-rotation child exists, the
 * effects root is moved under a "RestoreRotation" object. On each update the ship's height is
 * recomputed from its distance to a camera ray origin, and that object is pushed down by the same
 * amount.
 */
using UnityEngine;

/// <summary>
/// With this attribute, the component's Unity callbacks also run in the editor outside play mode.
/// </summary>
[ExecuteInEditMode]
public class CVisualShip : CVisual
{
    /// <summary>
    /// Added to the angle in SetRotationAngle and subtracted in GetRotationAngle. For example,
    /// angle 0 gives a local yaw of 225.00002, and reading it back gives 0 again before
    /// normalisation.
    /// </summary>
    public const float VISUAL_ROTATION_ANGLE_OFFSET = 225.00002f;

    private GameObject m_modelRoot;
    private float m_startHeight = 0f;
    private GameObject m_effectsRoot = null;
    private GameObject m_restoreRotation = null;

    public override void OnInit()
    {
        base.OnInit();

        m_startHeight = transform.position.y;

        m_effectsRoot = CUnityUtils.FindGameObject(gameObject, "EffectsRoot");
        if (m_effectsRoot == null)
        {
            // Fallback lookup used when no child is named "EffectsRoot".
            m_effectsRoot = CUnityUtils.FindGameObject(gameObject, "Ani_Fahrtwasser");
        }

        CDralaviaDebug.Assert(m_effectsRoot != null);

        GameObject counterGo = CUnityUtils.FindGameObject(gameObject, "CounterRotation");
        if (counterGo != null)
        {
            // Detached first so it is no longer under the ship while the counter rotation is set
            // up.
            m_effectsRoot.transform.parent = null;
        }
        if (counterGo != null)
        {
            // The counter object cancels ISO_ROTATION_QUAT locally, while RestoreRotation gets
            // that rotation back in world space.
            counterGo.transform.localRotation = Quaternion.Inverse(CRGlobals.ISO_ROTATION_QUAT);
            m_restoreRotation = CUnityUtils.FindGameObject(gameObject, "RestoreRotation");
            if (m_restoreRotation != null)
                m_restoreRotation.transform.rotation = CRGlobals.ISO_ROTATION_QUAT;
        }

        if (counterGo != null && m_restoreRotation != null)
        {
            // Reparented only when both helper objects exist, so the effects follow the vertical
            // offset that UpdateWASsinkingCounterRotation applies.
            m_effectsRoot.transform.parent = m_restoreRotation.transform;
        }
    }

    public void SyncToGridPosition()
    {
        var tilemap = CTerrain.Current.Grid.TileMap;
        var gridPos = GridPosition;
        var pos = tilemap.GetTileCenterPosition(gridPos.x, gridPos.y);
        transform.position = pos;
    }

    public override GameObject GetModelRoot()
    {
        // Cached after the first lookup. If every child is named CounterRotation, the loop ends
        // with the last child cached.
        if (m_modelRoot == null)
        {
            CDralaviaDebug.Assert(transform.childCount > 0);
            for (int i = 0; i < transform.childCount; i++)
            {
                m_modelRoot = transform.GetChild(i).gameObject;
                if (m_modelRoot.name != "CounterRotation")
                    break;
            }
        }

        return m_modelRoot;
    }

    public void SetRotationAngle(float aAngle)
    {
        Quaternion quat = Quaternion.Euler(0, aAngle + VISUAL_ROTATION_ANGLE_OFFSET, 0);
        GetModelRoot().transform.localRotation = quat;

        if (m_effectsRoot != null)
        {
            m_effectsRoot.transform.localRotation = quat;
            // Local position and scale are reset relative to whatever parent the effects root has
            // at the time.
            m_effectsRoot.transform.localPosition = Vector3.zero;
            m_effectsRoot.transform.localScale = Vector3.one;
        }
    }

    public float GetRotationAngle()
    {
        float angle = GetModelRoot().transform.localRotation.eulerAngles.y - VISUAL_ROTATION_ANGLE_OFFSET;
        angle = HarborMaster.Spline.MathUtils.NormalizeAngleInDegree(angle);
        return angle;
    }

    public void MakeInvisible()
    {
        // Only the model root is deactivated, so this component and its effects root stay active.
        GetModelRoot().SetActive(false);
    }

    public void MakeVisible()
    {
        GetModelRoot().SetActive(true);
    }

    public override void OnUpdate()
    {
        base.OnUpdate();

        UpdateWASsinkingCounterRotation();
    }

    private void UpdateWASsinkingCounterRotation()
    {
        // Screen point at the left edge (x is 0) and at the top of the screen.
        Vector3   center = new Vector3(0f * Screen.width, Screen.height, 0f);
        Ray       ray = CCamera2DSmooth.Instance.camera.ScreenPointToRay(center);

        Vector3   pos = transform.position;
        Vector3   diff = pos - ray.origin;
        // Manhattan-style distance with z weighted double. For example, dx 100 and dz -50 give a
        // height of 200.
        float     y = Mathf.Abs(diff.x) + Mathf.Abs(diff.z) * 2f;

        pos.y = y;
        transform.position = pos;

        if (m_restoreRotation != null)  //! because only in this case there is a FX rotation object in prefab
        {
            Vector3 dpos = m_restoreRotation.transform.localPosition;
            // Sets the local y to the negative of the height just given to the ship.
            dpos.y = - y;
            m_restoreRotation.transform.localPosition = dpos;
        }
    }
}
