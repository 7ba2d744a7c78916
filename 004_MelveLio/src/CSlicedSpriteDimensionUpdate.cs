/*
 * Runs in the editor as well as in play mode and watches the tk2dSlicedSprite on the same object,
 * looking it up again each frame until one is found. Whenever its dimensions differ from the last
 * seen value, they are stored and reassigned, and the vertices are rebuilt.
 */
using UnityEngine;

[ExecuteInEditMode]
[AddComponentMenu("2D Toolkit/dralavia/tk2dSlicedSpriteDimensionUpdater")]
[System.Serializable]
public class CSlicedSpriteDimensionUpdate : MonoBehaviour
{
    tk2dSlicedSprite m_Sprite;
    Color m_Color = new Color(1.0f,0,1.0f,0);
    Vector2 m_Dimensions = new Vector2(0,0);

    void Update()
    {
        if (m_Sprite == null)
        {
                m_Sprite = gameObject.GetComponent<tk2dSlicedSprite>();
                if (m_Sprite != null)
                {
                    m_Dimensions = m_Sprite.dimensions;
                }
        }
        if (m_Sprite != null)
        {
         if (m_Sprite.dimensions != m_Dimensions)
         {
             m_Dimensions = m_Sprite.dimensions;
             m_Sprite.dimensions = m_Dimensions;
             m_Sprite.UpdateVertices();
         }
        }
    }
}
