/*
 * Draws a fading, animated grid overlay over the tile map. Init copies each tile-map child mesh
 * into a new mesh whose quads shrink to their edge midpoints. Each quad gets its own UVs and an
 * alpha set by whether the tile under it has the selected map flags. Show queues a request that
 * the state machine in LateUpdate consumes. That machine drives _ScissorRect from the fade value
 * and _AnimControl from a looping timer, and draws every mesh each frame while enabled.
 */
using UnityEngine;

public class CGridRenderer : MonoBehaviour 
{
    /// <summary>
    /// FadeIn and FadeOut move m_fFadeValue by twice CUtils.DeltaTime per frame, so a full fade
    /// spans 0.5 of DeltaTime's unit. Delay holds the fully shown grid.
    /// </summary>
    private enum EState {
        None,
        FadeIn,
        Delay,
        FadeOut
    };
    private EState m_eState = EState.None;
    /// <summary>
    /// Request set by Show. It is only taken in None and Delay, so a request made during a fade
    /// waits until that fade ends.
    /// </summary>
    private EState m_eNextState = EState.None;
    private Material m_Material;
    private float m_fAnimValue = -2.0f;
    private CGrid m_Grid;
    /// <summary>
    /// Flags the current vertex colors reflect. Init colors for Land, and SelectMapFlags skips the
    /// rebuild when asked for these again.
    /// </summary>
    private CGrid.EMapFlags m_LastUsedFlags = CGrid.EMapFlags.Land;

    /// <summary>
    /// One overlay mesh per tile-map MeshFilter. Vertices is kept so colors can be recomputed, and
    /// Matrix is the world matrix as it was at Init.
    /// </summary>
    private sealed class CMeshData {
        public Matrix4x4 Matrix;
        public   Mesh Mesh;
        public    Vector3[] Vertices;
    }

    private  CMeshData[] m_MeshDatas;
    private float m_fFadeValue;


    public void Init(CGrid _Grid) {
        m_Grid = _Grid;
        m_Material = (Material)Resources.Load("Materials/GridRendererMaterial", typeof(Material));

        MeshFilter[] MeshFilters = m_Grid.TileMap.renderData.GetComponentsInChildren<MeshFilter>();
        m_MeshDatas = new CMeshData[MeshFilters.Length];
        for (int i = 0; i < MeshFilters.Length; ++i)
        {
            Mesh OrigMesh = MeshFilters[i].mesh;

            m_MeshDatas[i] = new CMeshData();
            m_MeshDatas[i].Mesh = new Mesh();
            m_MeshDatas[i].Matrix = MeshFilters[i].transform.localToWorldMatrix;
            // The source vertices must come in groups of four, one per quad, because this and
            // every per-quad loop step by four.
            m_MeshDatas[i].Vertices = CreateVertices(OrigMesh.vertices);
            int n = OrigMesh.vertices.Length;
            Vector2[] Uvs = new Vector2[n];
            // Corners get UVs (0,0), (1,0), (0,1), (1,1) in order, the same corner layout
            // CreateVertices assumes.
            for (int iVert = 0; iVert < n; iVert += 4)
            {
                Uvs[iVert]     = new Vector2(0.0f, 0.0f);
                Uvs[iVert + 1] = new Vector2(1.0f, 0.0f);
                Uvs[iVert + 2] = new Vector2(0.0f, 1.0f);
                Uvs[iVert + 3] = new Vector2(1.0f, 1.0f);
            }
            m_MeshDatas[i].Mesh.vertices = m_MeshDatas[i].Vertices;
            // The shrunk vertices keep their count and order, so the source triangles index them
            // unchanged.
            m_MeshDatas[i].Mesh.triangles = OrigMesh.triangles;
            m_MeshDatas[i].Mesh.uv = Uvs;
            m_MeshDatas[i].Mesh.colors32 = CreateColors(m_MeshDatas[i].Vertices, m_LastUsedFlags);
        }

        enabled = false;
        // x = 1 is what UpdateFade writes for FadeIn at fade 0 (1 - 2*0), so the first fade-in
        // starts from this value.
        m_Material.SetVector("_ScissorRect", new Vector4(1.0f, 1.0f, -1.0f, 1.0f));
    }

    private void UpdateColors(CGrid.EMapFlags _Flags) {
        for (int i = 0; i < m_MeshDatas.Length; ++i) {
            m_MeshDatas[i].Mesh.colors32 = CreateColors(m_MeshDatas[i].Vertices, _Flags);
        }

        m_LastUsedFlags = _Flags;
    }

    private Color32[] CreateColors(Vector3[] _Vertices, CGrid.EMapFlags _Flags) {
        Color32[] Colors = new Color32[_Vertices.Length];
        for (int i = 0; i < _Vertices.Length; i += 4) {
            // Get Tilevalue of MeshRendererToRenderingMatrix coord.
            Vector3 Vertex = transform.TransformPoint(_Vertices[i + 1] + new Vector3(0.0f, 100.0f, 0.0f));
            bool b = false;
            int x, z;

            // The sample point is corner i+1 raised 100 in y and placed by this component's
            // transform, not by the stored mesh matrix. A point off the map leaves b false, so the
            // quad gets alpha 0.
            if (m_Grid.TileMap.GetTileAtPosition(Vertex, out x, out z)) {
                b = m_Grid.IsFlagSet(x, z, _Flags);
            }

            if (b) {
                Colors[i]     = new Color32(255, 255, 255, 255);
                Colors[i + 1] = new Color32(255, 255, 255, 255);
                Colors[i + 2] = new Color32(255, 255, 255, 255);
                Colors[i + 3] = new Color32(255, 255, 255, 255);
            }
            else {
                Colors[i]     = new Color32(255, 255, 255, 0);
                Colors[i + 1] = new Color32(255, 255, 255, 0);
                Colors[i + 2] = new Color32(255, 255, 255, 0);
                Colors[i + 3] = new Color32(255, 255, 255, 0);
            }
        }

        return Colors;
    }

    /// <summary>
    /// Each new corner is the midpoint of one quad edge, turning the quad into an inset diamond.
    /// Corners (0,0,0), (1,0,0), (0,0,1), (1,0,1) become (0.5,0,0), (1,0,0.5), (0,0,0.5),
    /// (0.5,0,1).
    /// </summary>
    private Vector3[] CreateVertices(Vector3[] _OrigVertices) {
        Vector3[] Vertices = new Vector3[_OrigVertices.Length];
        for (int i = 0; i < _OrigVertices.Length; i += 4) {
            Vertices[i]     = Vector3.Lerp(_OrigVertices[i], _OrigVertices[i + 1], 0.5f);
            Vertices[i + 1] = Vector3.Lerp(_OrigVertices[i + 1], _OrigVertices[i + 3], 0.5f);
            Vertices[i + 2] = Vector3.Lerp(_OrigVertices[i], _OrigVertices[i + 2], 0.5f);
            Vertices[i + 3] = Vector3.Lerp(_OrigVertices[i + 2], _OrigVertices[i + 3], 0.5f);
        }

        return Vertices;
    }
	
    /// <summary>
    /// Show(false) does not disable the component at once. It disables itself when FadeOut reaches
    /// zero.
    /// </summary>
    public void Show(bool _Show) {
        if (_Show) {
            enabled = true;
            m_eNextState = EState.FadeIn;
        }
        else {
            m_eNextState = EState.FadeOut;
        }
    }
    public void SelectMapFlags(CGrid.EMapFlags _Flags) {
        if (m_LastUsedFlags != _Flags) {
            UpdateColors(_Flags);
        }
    }

    private void LateUpdate() 
    {
        float fDeltaT = CUtils.DeltaTime;

        switch(m_eState) {
            case EState.None: {
                if (m_eNextState != EState.None) {
                    m_eState = m_eNextState;
                    m_eNextState = EState.None;
                }
                break;
            }
            case EState.FadeIn: {
                UpdateAnimation(fDeltaT);

                // From 0 with a delta of 0.1 per frame, the value reaches 1.0 on the fifth frame,
                // then clamps and switches to Delay.
                m_fFadeValue += fDeltaT * 2.0f;
                if (m_fFadeValue >= 1.0f) {
                    m_fFadeValue = 1.0f;
                    // UpdateFade runs before the state change so that it still takes the FadeIn
                    // branch for the final value. FadeOut below does the same.
                    UpdateFade(m_fFadeValue);
                    m_eState = EState.Delay;
                }
                else {
                    UpdateFade(m_fFadeValue);
                }
                break;
            }
            case EState.Delay: {
                if (m_eNextState != EState.None) {
                    m_eState = m_eNextState;
                    m_eNextState = EState.None;
                }

                UpdateAnimation(fDeltaT);
                break;
            }
            case EState.FadeOut: {
                UpdateAnimation(fDeltaT);

                m_fFadeValue -= fDeltaT * 2.0f;
                if (m_fFadeValue <= 0.0f) {
                    m_fFadeValue = 0.0f;
                    UpdateFade(m_fFadeValue);
                    m_eState = EState.None;
                    enabled = false;
                }
                else {
                    UpdateFade(m_fFadeValue);
                }
                break;
            }
        }

        if (m_MeshDatas != null) {
            for (int i = 0; i < m_MeshDatas.Length; ++i) {
                Graphics.DrawMesh(m_MeshDatas[i].Mesh, m_MeshDatas[i].Matrix, m_Material, gameObject.layer, null);
            }
        }
    }
    /// <summary>
    /// FadeIn moves x from 1 to -1 as fade goes from 0 to 1 (fade 0.25 gives 0.5). FadeOut holds x
    /// at -1 and moves y from 1 at fade 1 to -1 at fade 0 (fade 0.25 gives 1 - 1.5 = -0.5). Other
    /// states leave the vector unchanged.
    /// </summary>
    private void UpdateFade(float _FadeValue) {
        // Modify Scissor
        if (m_eState == EState.FadeIn) {
            m_Material.SetVector("_ScissorRect", new Vector4(1.0f - (2.0f * _FadeValue), 1.0f, -1.0f, 1.0f));
        }
        else if (m_eState == EState.FadeOut) {
            m_Material.SetVector("_ScissorRect", new Vector4(-1.0f, 1.0f - (2.0f * (1.0f - _FadeValue)), -1.0f, 1.0f));
        }
    }

    /// <summary>
    /// Saw-tooth over -2..2: the value grows by delta and jumps back to -2 once past 2. Show never
    /// resets it, so the motion continues across fades.
    /// </summary>
    private void UpdateAnimation(float _DeltaT) {
        // Modify Anim-Material-Shader
        m_fAnimValue += _DeltaT;
        if (m_fAnimValue > 2.0f) m_fAnimValue = -2.0f;
        m_Material.SetFloat("_AnimControl", m_fAnimValue);
    }
}
