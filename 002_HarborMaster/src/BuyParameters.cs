/*
 * Plain data holders for buying: a cost and description id go in, while success (and for upgrades
 * the entity and new stage) comes back.
 */
using System;

using HarborMaster;


public class BuyParameters : CLogicParams
{
    public Int32 VCCosts;
    public Int32 descriptionLocaId;
}

public class BuyResult : CLogicResult
{
    public Boolean m_Successfull;
}

public class UpgradeResult : BuyResult
{
    public CEntityStationary Entity;
    public Int32 newStage;
}
