/*
 * Drives one inventory slot in the shop GUI. Awake caches the button and the child title, image
 * and count widgets by name. The setters and FromDescription then write through those cached
 * references, so Awake must run first.
 */
using UnityEngine;

using HarborMaster;
using HarborMaster.Gui;

public class CInventoryButton : CBaseShopButton
{
    private CGuiTextBox m_TbTitle;
    private CGuiImage m_IObject;
    private CGuiTextBox m_TbCount;

    /// <summary>
    /// rootElement and button are fields of CBaseShopButton.
    /// </summary>
    public void Awake()
    {
        rootElement = GetComponent<CGuiElement>();
        CDralaviaDebug.Assert(rootElement != null);

        button = CUnityUtils.FindScript<CGuiButton>(gameObject, "Btn_Inventory");
        CDralaviaDebug.Assert(button != null);

        m_TbTitle = CUnityUtils.FindScript<CGuiTextBox>(gameObject, "TB_Title");
        m_IObject = CUnityUtils.FindScript<CGuiImage>(gameObject, "ObjectImage");
        m_TbCount = CUnityUtils.FindScript<CGuiTextBox>(gameObject, "TB_Count");
    }

    public void SetCount(int count)
    {
        m_TbCount.Text = count.ToString();
    }

    public void SetResources(CResourceTable _resources)
    {
        for (int i = 0; i < _resources.GetNumRows(); ++i)
        {
            CResourceTable.CTableRow r = _resources.GetRow(i);

            // Compares each required amount with the amount the player owns.
            if (r.amount > CPlayerManager.Instance.GetResourceAmount(r.type))
            {
                Material redTextMaterial = CGuiHelper.RedTextMaterial;
            }
        }
    }

    public void SetTitleText(int _locaId)
    {
        m_TbTitle.LocaId = _locaId;
    }

    public void FromDescription(CInventoryItemDescription _Description)
    {
        m_IObject.Sprite.spriteId = m_IObject.Sprite.GetSpriteIdByName(_Description.Spritename);

        float ImageWidth = 70.0f;

        Bounds bounds = m_IObject.Sprite.GetBounds();
        Vector3 size = bounds.size;
        Vector3 Scale = m_IObject.Sprite.scale;
        // Uniform scale that gives the sprite an unscaled height of 70 units; a sprite 35 units
        // tall at scale 1 gets scale 2.
        float scaleX = ImageWidth / (size.y / Scale.y);
        m_IObject.Sprite.scale = new Vector3(scaleX, scaleX, 1);
        m_IObject.Enabled = true;
        m_IObject.RenderActive = true;

        m_TbTitle.LocaId = _Description.TitleLocaId;
    }
}
