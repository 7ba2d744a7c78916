/*
 * Tutorial dialog parameters extend the dialog ids with a dialog node and sprite name, forwarding
 * the ids to the base; a separate class holds one text id.
 */
using System;

using Dralavia;
using HarborMaster;


namespace HarborMaster
{
    public class CTutorialDialogLogicParams : CRDialogIds
    {
        public CQuestTutorialDialogNode TutDialogNode;
        public string SpriteName;

        public CTutorialDialogLogicParams(string _Identifier, int titleID, int descriptionID) : base(_Identifier, titleID, descriptionID) {}
    }
}

public class CRTutorialParams : CLogicParams
{
    public Int32 textLocaID;
}
