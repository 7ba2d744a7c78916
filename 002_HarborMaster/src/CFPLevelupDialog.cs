/*
 * Level-up popup logic. The level passed in CFPLevelupDialogParams is formatted into the title
 * text, a fixed localized description fills the info box, and a level-up sound plays. The exit,
 * background-close and OK events each remove the logic from the logic manager; other button events
 * do nothing here.
 */
using UnityEngine;

public class CFPLevelupDialog : CGuiLogicBase
{
	private CGuiButton m_OkButton;
	private CFPLevelupDialogParams m_Params;
	private CGuiTextBox m_TitleTextBox;
	private CGuiTextBox m_DescriptionTextBox;
	
	public CFPLevelupDialog ()
	{
		this.Scene = "FP_LevelupDialog";
	}
	
	public CGuiTextBox TitleTextBox {
		get {
			return this.m_TitleTextBox;
		}
	}
	
	private void SetTitleTextBox (CGuiTextBox _textBox)
	{
		this.m_TitleTextBox = _textBox;
	}
	
	public CGuiTextBox DescriptionTextBox {
		get {
			return this.m_DescriptionTextBox;
		}
	}
	
	private void SetDescriptionTextBox (CGuiTextBox _textBox)
	{
		this.m_DescriptionTextBox = _textBox;
	}
	
	public override void OnParams (CLogicParams _Params)
	{
		base.OnParams (_Params);
		// Stays null when the params are of another type, and OnStart then fails when it reads the
		// level, so CFPLevelupDialogParams must reach OnParams before OnStart.
		this.m_Params = (_Params as CFPLevelupDialogParams);
	}
	
	public override void OnStart ()
	{
		this.PopUp ("GuiNull");
		base.OnStart ();
		this.SetTitleTextBox (base.FindElement ("TB_smallDialogTitel") as CGuiTextBox);
		this.TitleTextBox.Text = CDralaviaLocaManager.GetInstance ().Get (10100, this.m_Params.level);
		this.SetDescriptionTextBox (base.FindElement ("TB_Info") as CGuiTextBox);
		this.DescriptionTextBox.Text = CDralaviaLocaManager.GetInstance ().Get (10105);
		this.m_OkButton = (base.FindElement ("GuiButton_Ok") as CGuiButton);
		// Only the OK button is asserted; the two text boxes found by name are used without a
		// check.
		CDralaviaDebug.Assert (this.m_OkButton != null);
		CAudioManager.Instance.Play ("sfx_hud_level_up");
	}
	
	public override void OnGuiButtonReleased (CGuiButton _Button, string _EventIdentifier)
	{
		base.OnGuiButtonReleased (_Button, _EventIdentifier);
		this.HandleButtonReleased (_Button, _EventIdentifier);
	}
	
	private void HandleButtonReleased (CGuiButton _Button, string _EventIdentifier)
	{
		if (_EventIdentifier == "BtnExit" || _EventIdentifier == "BtnBGClose") {
			CLogicManager.Instance.RemoveLogic (this);
		} else if (_EventIdentifier == "BtnOk") {
			CLogicManager.Instance.RemoveLogic (this);
		}
	}
}
