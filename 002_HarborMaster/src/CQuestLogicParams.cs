/*
 * Passes a single quest into a logic as its parameter.
 */
using Dralavia;
using HarborMaster;


public class CQuestLogicParams : CLogicParams
{
    public CQuest Quest;
}
