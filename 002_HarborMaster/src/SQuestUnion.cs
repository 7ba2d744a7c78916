/*
 * Pairs a quest with a flag saying whether to delete it.
 */
using System;

using HarborMaster;


internal struct SQuestUnion
{
    public CQuest Quest;
    public Boolean bDeleteQuest;
}
