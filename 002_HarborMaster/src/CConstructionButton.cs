/*
 * Drives one category button in the construction shop. Awake looks up the label, icon, button and
 * root element among the child objects by name and asserts on each. FromGlobals then fills them
 * from a named global value entry: the button's event identifier, the icon's sprite, and the
 * label's localisation id.
 */
using UnityEngine;
using HarborMaster;
using HarborMaster.KPI;
using HarborMaster.Gui;
using Dralavia.Xml;

public class CConstructionButton : CBaseShopButton
{
	private CGuiTextBox m_CategoryText;
	private CGuiImage m_CategoryIcon;
	private CGuiButton m_CategoryButton;

	// properties
	public CGuiButton CategoryButton 
    {
        get { return this.m_CategoryButton; }
        set { this.m_CategoryButton = value; }
    }


	// monobehaviour methods
	public void Awake()
	{
		// Child objects are found by their exact names, so renaming them in the prefab trips these
		// asserts.
		m_CategoryText = CUnityUtils.FindScript<CGuiTextBox>(this.gameObject, "TBCategory");
		CDralaviaDebug.Assert(m_CategoryText != null);
		m_CategoryIcon = CUnityUtils.FindScript<CGuiImage>(this.gameObject, "ImgIcon");
		CDralaviaDebug.Assert(m_CategoryIcon != null);
		m_CategoryButton = CUnityUtils.FindScript<CGuiButton>(this.gameObject, "BtnCategory");
		CDralaviaDebug.Assert(m_CategoryButton != null);
		rootElement = this.GetComponent<CGuiElement>();
		CDralaviaDebug.Assert(rootElement != null);
	}


    // methods
	public void SetTitleText(int _locaId)
	{
		m_CategoryText.LocaId = _locaId;
	}

	public void FromGlobals(string _GlobalValueName, CGlobalValue _Global)
	{
		// button's event identifier is constructed as BtnCat:[GlobalValueName] (i.e. BtnCat:Structures)
		m_CategoryButton.EventIdentifier = "BtnCat:" + _GlobalValueName;

		// "SpriteName" and "LocaId" are the keys this code reads from the global entry.
		string spriteName = _Global.GetValueString("SpriteName");
		int locaId = _Global.GetInt("LocaId");

		// The new sprite is picked by name within the icon's current sprite collection.
		CUnityUtils.ChangeSpriteSameCollection(m_CategoryIcon.Sprite, spriteName);
		m_CategoryText.LocaId = locaId;
	}
}
