#region using

using UnityEngine;

#endregion

public class CProgressBar
{
    protected float m_fMin;
    protected float m_fMinNormalized = 0f;
    protected float m_fMax = 100.0f;
    protected float m_fMaxNormalized = 1.0f;
    protected float m_fDif = 100.0f;
    protected float m_fDifNormalized = 1.0f;

    protected Vector2[] m_OrigUVs;
    protected Vector3[] m_OrigVerts;

    protected Vector2 m_UVSize;
    protected Vector2 m_VertSize;

    protected bool m_bInverse;
    protected EUVMode m_eUVMode;
    protected EVertMode m_eVertMode;

    protected Mesh m_Mesh;
    protected tk2dSprite m_Bar;

    public CProgressBar
    (
    )
    {
    }

    public void
    Init
    (
        Mesh       _Mesh,
        bool       _bInverse,
        EUVMode    _eUVMode,
        EVertMode  _eVertMode
    )
    {
        m_bInverse = _bInverse;
        m_eVertMode = _eVertMode;
        m_eUVMode = _eUVMode;
        m_Mesh = _Mesh;

        PostInit();
    }

    public void
    Init
    (
        tk2dSprite _Sprite,
        bool       _bInverse,
        EUVMode _eUVMode,
        EVertMode  _eVertMode
    )
    {
        m_bInverse = _bInverse;
        m_eVertMode = _eVertMode;
        m_Bar = _Sprite;
        m_eUVMode = _eUVMode;

        PostInit();
    }

    private void
    PostInit
    (
    )
    {
        if ((m_OrigUVs == null) &&
            (m_Mesh == null) && 
            (m_Bar != null) &&
            (m_OrigUVs == null))
        {
            MeshFilter meshFilter = m_Bar.gameObject.GetComponent<MeshFilter>();

            if (meshFilter != null)
            {
                m_Bar.Mesh = meshFilter.mesh;
            }
            else
            {
                CDralaviaDebug.LogError("CCCLifeBar.PostInit failed for object: " + m_Bar.name);
                return;
            }
        }

        if (m_Mesh == null)
        {
            m_Mesh = m_Bar.Mesh; 
        }

        // It should be cloned but it crashes
        m_OrigUVs = new Vector2[m_Mesh.uv.Length];;
        m_Mesh.uv.CopyTo(m_OrigUVs, 0);

        if (m_eUVMode == EUVMode.GROW_AUTODETECT)
        {
            // Simple autodetection..
            if (m_OrigUVs.Length > 2)
            {
                if ((m_eVertMode == EVertMode.GROW_LEFT_TO_RIGHT) || 
                    (m_eVertMode ==  EVertMode.GROW_RIGHT_TO_LEFT))
                {
                    if (Mathf.Approximately(m_OrigUVs[0].x, m_OrigUVs[1].x))
                    {
                        m_eUVMode = EUVMode.GROW_TOP_TO_BOTTOM;
                    }
                    else
                    {
                        m_eUVMode = EUVMode.GROW_LEFT_TO_RIGHT;
                    }
                }
                else
                {
                    if (Mathf.Approximately(m_OrigUVs[0].x, m_OrigUVs[1].x))
                    {
                        m_eUVMode = EUVMode.GROW_LEFT_TO_RIGHT;
                    }
                    else
                    {
                        m_eUVMode = EUVMode.GROW_TOP_TO_BOTTOM;
                    }
                }
            }
        }

        m_UVSize.x = m_OrigUVs[2].x - m_OrigUVs[0].x;
        m_UVSize.y = m_OrigUVs[1].y - m_OrigUVs[0].y;

        if ((m_UVSize.x == 0.0f) || (m_UVSize.y == 0.0f))
        {
            m_UVSize.x = m_OrigUVs[1].x - m_OrigUVs[0].x;
            m_UVSize.y = m_OrigUVs[2].y - m_OrigUVs[0].y;
        }

        // It should be cloned but it crashes
        m_OrigVerts = new Vector3[m_Mesh.vertices.Length];
        m_Mesh.vertices.CopyTo(m_OrigVerts, 0);

        m_VertSize.x = m_OrigVerts[1].x - m_OrigVerts[0].x;
        m_VertSize.y = m_OrigVerts[0].y - m_OrigVerts[2].y;

    }

    public void SetValue (float _fValue)
    {
        float fValue = (_fValue - m_fMin) / (m_fMax - m_fMin);

        SetValueNormalized (fValue);

    }

    public void SetValueNormalized
    (
        float _fValue
    )
    {
        float fValue = m_fMinNormalized + (m_fDifNormalized * _fValue);

        if (m_bInverse)
        {
            fValue = 1.0f - fValue;
        }

        Vector2[] uvs = new Vector2[4];

        switch (m_eUVMode)
        {
            case EUVMode.GROW_TOP_TO_BOTTOM:
                {
                    if (m_OrigUVs[0].y == m_OrigUVs[2].y)
                    {
                        uvs[0] = m_OrigUVs[0];
                        uvs[1] = new Vector2(m_OrigUVs[0].x + 0.0f*m_UVSize.x, m_OrigUVs[0].y + fValue*m_UVSize.y);
                        uvs[2] = m_OrigUVs[2];
                        uvs[3] = new Vector2(m_OrigUVs[2].x + 0.0f*m_UVSize.x, m_OrigUVs[2].y + fValue*m_UVSize.y);
                    }
                    else
                    {
                        uvs[0] = m_OrigUVs[0];
                        uvs[1] = m_OrigUVs[1];
                        uvs[2] = new Vector2(m_OrigUVs[0].x + 0.0f*m_UVSize.x, m_OrigUVs[0].y + fValue*m_UVSize.y);
                        uvs[3] = new Vector2(m_OrigUVs[1].x + 0.0f*m_UVSize.x, m_OrigUVs[1].y + fValue*m_UVSize.y);
                    }
                }
                break;

            case EUVMode.GROW_LEFT_TO_RIGHT:
                {
                    if (m_OrigUVs[0].x == m_OrigUVs[1].x)
                    {
                        uvs[0] = m_OrigUVs[0];
                        uvs[1] = m_OrigUVs[1];
                        uvs[2] = new Vector2(m_OrigUVs[0].x + fValue*m_UVSize.x, m_OrigUVs[0].y + 0.0f*m_UVSize.y);
                        uvs[3] = new Vector2(m_OrigUVs[1].x + fValue*m_UVSize.x, m_OrigUVs[1].y + 0.0f*m_UVSize.y);
                    }
                    else
                    {
                        uvs[0] = m_OrigUVs[0];
                        uvs[1] = new Vector2(m_OrigUVs[0].x + fValue*m_UVSize.x, m_OrigUVs[0].y + 0.0f*m_UVSize.y);
                        uvs[2] = m_OrigUVs[2];
                        uvs[3] = new Vector2(m_OrigUVs[2].x + fValue*m_UVSize.x, m_OrigUVs[2].y + 0.0f*m_UVSize.y);
                    }
                }
                break;
        }

        m_Mesh.uv = uvs;

        Vector3[] vertices = new Vector3[4];

        switch (m_eVertMode)
        {
            case EVertMode.GROW_LEFT_TO_RIGHT:
                {
                    vertices[0] = m_OrigVerts[0];
                    vertices[1] = new Vector2(m_OrigVerts[0].x + fValue*m_VertSize.x, m_OrigVerts[0].y);
                    vertices[2] = m_OrigVerts[2];
                    vertices[3] = new Vector2(m_OrigVerts[2].x + fValue*m_VertSize.x, m_OrigVerts[2].y);
                }
                break;

            case EVertMode.GROW_RIGHT_TO_LEFT:
                {
                    vertices[0] = new Vector2(m_OrigVerts[1].x - fValue*m_VertSize.x, m_OrigVerts[0].y);
                    vertices[1] = m_OrigVerts[1];
                    vertices[2] = new Vector2(m_OrigVerts[3].x - fValue*m_VertSize.x, m_OrigVerts[2].y);
                    vertices[3] = m_OrigVerts[3];
                }
                break;

            case EVertMode.GROW_BOTTOM_TO_TOP:
                {
                    vertices[0] = m_OrigVerts[0];
                    vertices[1] = m_OrigVerts[1];
                    vertices[2] = new Vector2(m_OrigVerts[0].x + 0.0f*m_VertSize.x, m_OrigVerts[0].y - fValue*m_VertSize.y);
                    vertices[3] = new Vector2(m_OrigVerts[1].x + 0.0f*m_VertSize.x, m_OrigVerts[1].y - fValue*m_VertSize.y);
                }
                break;
        }

        m_Mesh.vertices = vertices;
    }

    public void
    SetValueNormalized
    (
        float _fValueMin,
        float _fValueMax
    )
    {
        float fValueMax = m_fMinNormalized + (m_fDifNormalized * _fValueMax);
        float fValueMin = m_fMinNormalized + (m_fDifNormalized * _fValueMin);

        if (m_bInverse)
        {
            fValueMax = 1.0f - fValueMax;
        }

        Vector2[] uvs = new Vector2[4];

        switch (m_eUVMode)
        {
            case EUVMode.GROW_TOP_TO_BOTTOM:
                {
                    uvs[0] = new Vector2(m_OrigUVs[0].x + 0.0f*m_UVSize.x, m_OrigUVs[0].y + fValueMin*m_UVSize.y);
                    uvs[1] = new Vector2(m_OrigUVs[0].x + 0.0f*m_UVSize.x, m_OrigUVs[0].y + fValueMax*m_UVSize.y);
                    uvs[2] = new Vector2(m_OrigUVs[2].x + 0.0f*m_UVSize.x, m_OrigUVs[2].y + fValueMin*m_UVSize.y);
                    uvs[3] = new Vector2(m_OrigUVs[2].x + 0.0f*m_UVSize.x, m_OrigUVs[2].y + fValueMax*m_UVSize.y);
                }
                break;

            case EUVMode.GROW_LEFT_TO_RIGHT:
                {
                    if (m_OrigUVs[0].x == m_OrigUVs[1].x)
                    {
                        uvs[0] = new Vector2(m_OrigUVs[0].x + fValueMin*m_UVSize.x, m_OrigUVs[0].y);
                        uvs[1] = new Vector2(m_OrigUVs[1].x + fValueMin*m_UVSize.x, m_OrigUVs[1].y);
                        uvs[2] = new Vector2(m_OrigUVs[0].x + fValueMax*m_UVSize.x, m_OrigUVs[0].y);
                        uvs[3] = new Vector2(m_OrigUVs[1].x + fValueMax*m_UVSize.x, m_OrigUVs[1].y);
                    }
                    else
                    {
                        uvs[0] = new Vector2(m_OrigUVs[0].x + fValueMin*m_UVSize.x, m_OrigUVs[0].y);
                        uvs[1] = new Vector2(m_OrigUVs[0].x + fValueMax*m_UVSize.x, m_OrigUVs[0].y);
                        uvs[2] = new Vector2(m_OrigUVs[2].x + fValueMin*m_UVSize.x, m_OrigUVs[2].y);
                        uvs[3] = new Vector2(m_OrigUVs[2].x + fValueMax*m_UVSize.x, m_OrigUVs[2].y);
                    }
                }
                break;
        }

        m_Mesh.uv = uvs;

        Vector3[] vertices = new Vector3[4];

        switch (m_eVertMode)
        {
            case EVertMode.GROW_LEFT_TO_RIGHT:
                {
                    vertices[0] = new Vector2(m_OrigVerts[0].x + fValueMin*m_VertSize.x, m_OrigVerts[0].y);
                    vertices[1] = new Vector2(m_OrigVerts[0].x + fValueMax*m_VertSize.x, m_OrigVerts[0].y);
                    vertices[2] = new Vector2(m_OrigVerts[2].x + fValueMin*m_VertSize.x, m_OrigVerts[2].y);
                    vertices[3] = new Vector2(m_OrigVerts[2].x + fValueMax*m_VertSize.x, m_OrigVerts[2].y);
                }
                break;

            case EVertMode.GROW_BOTTOM_TO_TOP:
                {
                    vertices[0] = new Vector2(m_OrigVerts[0].x + 0.0f*m_VertSize.x, m_OrigVerts[0].y - fValueMin*m_VertSize.y);
                    vertices[1] = new Vector2(m_OrigVerts[1].x + 0.0f*m_VertSize.x, m_OrigVerts[1].y - fValueMin*m_VertSize.y);
                    vertices[2] = new Vector2(m_OrigVerts[0].x + 0.0f*m_VertSize.x, m_OrigVerts[0].y - fValueMax*m_VertSize.y);
                    vertices[3] = new Vector2(m_OrigVerts[1].x + 0.0f*m_VertSize.x, m_OrigVerts[1].y - fValueMax*m_VertSize.y);
                }
                break;
        }

        m_Mesh.vertices = vertices;

    }

    public void SetNormalizedBorders
    (
        float _fMin,
        float _fMax
    )
    {
        m_fMinNormalized = _fMin;
        m_fMaxNormalized = _fMax;
        m_fDifNormalized = m_fMaxNormalized - m_fMinNormalized;
    }

    public void SetBorders
    (
        float _fMin,
        float _fMax
    )
    {
        m_fMin = _fMin;
        m_fMax = _fMax;
        m_fDif = m_fMaxNormalized - m_fMinNormalized;
    }
}

public class CProgressBarWithBG : CProgressBar
{
    private CGuiImage m_Background;
    private tk2dBaseSprite m_ExtBackground;

    public void 
    Init
    (
        CGuiImage _Background, 
        Mesh _BarMesh, 
        bool _bInverse, 
        EUVMode _eUVMode, 
        EVertMode _eVertMode
    )
    {
        m_Background = _Background;
        Init (_BarMesh, _bInverse, _eUVMode, _eVertMode);
    }

    public void 
    Init
    (
        CGuiImage _Background, 
        tk2dSprite _BarSprite, 
        bool _bInverse, 
        EUVMode _eUVMode, 
        EVertMode _eVertMode
    )
    {
        m_Background = _Background;
        Init (_BarSprite, _bInverse, _eUVMode, _eVertMode);
    }

    public void 
    Init
    (
        CGuiImage _Background, 
        CGuiImage _BarSprite, 
        bool _bInverse, 
        EUVMode _eUVMode, 
        EVertMode _eVertMode
    )
    {
        if (_BarSprite as CGuiImageSliced != null)
        {
            string sError = "CProgressBarWithBG only works with guiimages not with guiimagesliced as progressbar-sprite!!!";
#if UNITY_EDITOR
            Debug.LogError (sError);
#else
            CDralaviaDebug.LogError(sError);
#endif
        }

        m_Background = _Background;
        Init (_BarSprite.Sprite, _bInverse, _eUVMode, _eVertMode);
    }

    public void 
    Init
    (
        tk2dBaseSprite _Background, 
        tk2dSprite _BarSprite, 
        bool _bInverse, 
        EUVMode _eUVMode, 
        EVertMode _eVertMode
    )
    {
        m_ExtBackground = _Background;
        Init (_BarSprite, _bInverse, _eUVMode, _eVertMode);
    } 

    public bool
    Visible
    {
        get
        {
            if (m_Background != null)
            {
                return (m_Background.RenderActive);
            }

            if (m_ExtBackground != null)
            {
                return m_ExtBackground.renderer.enabled;
            }

            return false;
        }
        set
        {
            if (m_Background != null)
            {
                m_Background.RenderActive = value;
                m_Background.Enabled = value;
            }
            else if (m_ExtBackground != null)
            {
                m_ExtBackground.renderer.enabled = value;

                if (m_Bar != null)
                {
                    m_Bar.renderer.enabled = value;
                }
            }
        }
    }

    public Transform Transform
    {
        get
        {
            if (m_Background != null)
            {
                return m_Background.transform;
            }

            if (m_ExtBackground != null)
            {
                return m_ExtBackground.transform;
            }

            return null;
        }
    }

    public CGuiImage BackgroundImage 
    {
        get
        {
            return m_Background;
        }
        set
        {
            m_Background = value;
        }
    }
}
