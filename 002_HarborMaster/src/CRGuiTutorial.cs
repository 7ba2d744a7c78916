/*
 * Shows a tutorial popup from scene Tut_01, whose text box takes its localization ID from the
 * params received before OnStart; releasing the BtnHelp button removes the logic.
 */
using UnityEngine;

public class CRGuiTutorial : CGuiLogicBase
{
    private CRTutorialParams m_TutorialParams;

    private CGuiTextBox m_InfoTxt;

    public CRGuiTutorial()
    {
        Scene = "Tut_01";
    }

    public override void OnParams( CLogicParams _Params )
    {
        // Params of any other type throw on this cast, while null is kept and leaves the text
        // untouched in OnStart.
        m_TutorialParams = ( CRTutorialParams )_Params;
    }

    public override void OnStart()
    {
        m_InfoTxt = FindElement("TB_infoTxt") as CGuiTextBox;

        if( m_TutorialParams != null )
        {
            m_InfoTxt.LocaId = m_TutorialParams.textLocaID;
        }
    }

    public override void OnGuiButtonReleased( CGuiButton _Button, string _EventIdentifier )
    {
        switch ( _EventIdentifier )
        {
            case "BtnHelp":
                CLogicManager.Instance.RemoveLogic( this );
            break;
        }
    }

    public override void OnEnd()
    {
        base.OnEnd();
    }
}
