/*
 * Runs in edit mode too, watching the tk2dSprite on the same object and rebuilding colours or
 * vertices when its colour or scale differs from the cached value.
 */
using UnityEngine;

[ExecuteInEditMode]
[AddComponentMenu("2D Toolkit/dralavia/tk2dSpriteUpdater")]
[System.Serializable]
public class CSpriteColorUpdate : MonoBehaviour
{
    tk2dSprite m_Sprite;
    /// <summary>
    /// The cached colour starts as magenta with zero alpha, so a sprite of any other colour gets
    /// UpdateColors on its first frame. Scale is seeded from the sprite, so vertices are not
    /// rebuilt then.
    /// </summary>
    Color m_Color = new Color(1.0f,0,1.0f,0);
    Vector3 m_Scale = new Vector3(1,1,1);

    void Update()
    {
        if (m_Sprite == null)
        {
            m_Sprite = gameObject.GetComponent<tk2dSprite>();
            if (m_Sprite != null)
            {
                m_Scale = m_Sprite.scale;
            }
        }
        if (m_Sprite != null)
        {
            if (m_Sprite.color != m_Color)
            {
                m_Sprite.UpdateColors();
                m_Color = m_Sprite.color;
            }
            if (m_Sprite.scale !=m_Scale)
            {
                m_Sprite.UpdateVertices();
                m_Scale = m_Sprite.scale;
            }
        }
    }
}
