/*
 * Builds the building information screen for either a placed building or a bare stationary
 * description, depending on which params constructor was used. OnParams stores the params before
 * OnStart runs. OnStart locks entity input, binds the component panels by their root names and
 * always initialises the general panel. Unless a foreign harbor is loaded, it also initialises the
 * upgrade panel and at most one specialised panel, picked by an ordered type test.
 * AdjustSizeToBuildingInfoComponent then shrinks and shifts the layout to fit what was
 * initialised, and input stays locked until OnEnd runs.
 */
using UnityEngine;
using HarborMaster.Gui;
using MelveLio;

public class CBuildingInfoMenu2 : CGuiLogicBase
{
    private CBuildingInfoComponentGeneral generalComponent;
    private CBuildingInfoComponentUpgrade upgradeComponent;
    private CBuildingInfoComponentProduction productionComponent;
    private CBuildingInfoComponentHarborMaster harborMasterComponent;
    private CBuildingInfoComponentDryDock dryDockComponent;
    private CBuildingInfoComponentStorage storageComponent;
    private CBuildingInfoComponentPier pierComponent;
    private CBuildingInfoComponentDecoration decorationComponent;
    private CBuildingInfoComponentWrecking wreckingComponent;
    private CBuildingInfoComponentRepair repairComponent;
    private CBuildingInfoComponentEnergy energyComponent;
    private CBuildingInfoComponentNavigation navigationComponent;
    private CBuildingInfoComponentInfoProduction infoProductionComponent;
    private CBuildingInfoComponentCollector collectorComponent;
    /// <summary>
    /// The one specialised panel chosen in OnStart. It is null when no branch matched, when a
    /// foreign harbor is loaded, or when a decoration lacks harbor values, and the resize step
    /// reads it to decide how much space to remove.
    /// </summary>
    private CBaseBuildingInfoComponent activeComponent;
    /// <summary>
    /// Set in OnParams by an as-cast, so it is null if params of another type were passed. The two
    /// properties read through it, and building is null whenever the description-only constructor
    /// was used.
    /// </summary>
    private CBuildingInfoMenuParams2 p;

    public CEntityBuilding building
    {
        get
        {
            return p.building;
        }
    }

    public CEntityDescriptionStationary desc
    {
        get
        {
            return p.desc;
        }
    }

    public CBuildingInfoMenu2()
    {
        Scene = "BuildingInfoMenu";
        IsPopup = false;
    }

    public override void OnParams(CLogicParams _Params)
    {
        base.OnParams(_Params);

        p = _Params as CBuildingInfoMenuParams2;
    }

    public override void OnStart()
    {
        PopUp("BuildingInfo_BG");
        base.OnStart();

        CDralaviaDebug.Assert(p != null);
        CDralaviaDebug.Assert(p.desc != null);

         // Paired with the UnlockInput in OnEnd, so input to entities stays locked until this
         // logic ends.
         CEntityManager.Instance.LockInput();

        // Every panel is bound here whether or not it is used. upgradeComponent in particular is
        // read unconditionally by AdjustSizeToBuildingInfoComponent.
        generalComponent = FindElement("GeneralRoot") as CBuildingInfoComponentGeneral;
        CDralaviaDebug.Assert(generalComponent != null, "CBuildingInfoComponentGeneral is missing on GeneralRoot");
        upgradeComponent = FindElement("UpgradeRoot") as CBuildingInfoComponentUpgrade;
        CDralaviaDebug.Assert(upgradeComponent != null, "CBuildingInfoComponentUpgrade is missing on UpgradeRoot");
        productionComponent = FindElement("ProductionRoot") as CBuildingInfoComponentProduction;
        CDralaviaDebug.Assert(productionComponent != null, "CBuildingInfoComponentProduction is missing on ProductionRoot");
        harborMasterComponent = FindElement("HarborMasterRoot") as CBuildingInfoComponentHarborMaster;
        CDralaviaDebug.Assert(harborMasterComponent != null, "CBuildingInfoComponentHarborMaster is missing on HarborMasterRoot");
        dryDockComponent = FindElement("DryDockRoot") as CBuildingInfoComponentDryDock;
        CDralaviaDebug.Assert(dryDockComponent != null, "CBuildingInfoComponentDryDock is missing on DryDockRoot");
        storageComponent = FindElement("InfoStorageRoot") as CBuildingInfoComponentStorage;
        CDralaviaDebug.Assert(storageComponent != null, "CBuildingInfoComponentStorage is missing on InfoStorageRoot");
        pierComponent = FindElement("InfoPierRoot") as CBuildingInfoComponentPier;
        CDralaviaDebug.Assert(pierComponent != null, "CBuildingInfoComponentPier is missing on InfoPierRoot");
        decorationComponent = FindElement("InfoDecoRoot") as CBuildingInfoComponentDecoration;
        CDralaviaDebug.Assert(decorationComponent != null, "CBuildingInfoComponentDecoration is missing on InfoDecoRoot");
        wreckingComponent = FindElement("InfoWreckingWharfRoot") as CBuildingInfoComponentWrecking;
        CDralaviaDebug.Assert(wreckingComponent != null, "CBuildingInfoComponentWrecking is missing on InfoWreckingWharfRoot");
        repairComponent = FindElement("InfoRepairRoot") as CBuildingInfoComponentRepair;
        CDralaviaDebug.Assert(repairComponent != null, "CBuildingInfoComponentRepair is missing on InfoRepairRoot");
        energyComponent = FindElement("InfoEnergyRoot") as CBuildingInfoComponentEnergy;
        CDralaviaDebug.Assert(energyComponent != null, "CBuildingInfoComponentRepair is missing on InfoEnergyRoot");
        navigationComponent = FindElement("InfoNavigationRoot") as CBuildingInfoComponentNavigation;
        CDralaviaDebug.Assert(navigationComponent != null, "CBuildingInfoComponentNavigation is missing on InfoNavigationRoot");
        infoProductionComponent = FindElement("InfoProductionRoot") as CBuildingInfoComponentInfoProduction;
        CDralaviaDebug.Assert(infoProductionComponent != null, "CBuildingInfoComponentProduction is missing on InfoProductionRoot");
        collectorComponent = FindElement("CollectorRoot") as CBuildingInfoComponentCollector;
        CDralaviaDebug.Assert(collectorComponent != null, "CBuildingInfoComponentCollector is missing on InfoProductionRoot");

        generalComponent.Init(this);

        // In a foreign harbor only the general panel is initialised and activeComponent stays
        // null, so the resize step removes the larger offset whenever the upgrade panel is not
        // enabled.
        if(CEntityManager.Instance.isForeignHarborLoaded == false)
        {
            // The building != null tests protect the description-only case, where p.building was
            // never set.
            if (building != null && p.building.IsUpgradable())
                upgradeComponent.Init(this);

            // The first matching test wins, so a building with a collect producer gets the
            // collector panel even if it is also a resource producer. When building is null, only
            // the description-only production branch and the storage, decoration, power and
            // navigation branches can match, since these test the description or class id rather
            // than the building.
            if (building != null && desc.GetProducerDescription<CCollectProducer>() != null)
                activeComponent = collectorComponent.Init(this);
            else if (building != null && building.IsResourceProducer())
                activeComponent = productionComponent.Init(this);
            else if (building == null && desc.GetProducerDescription<CBuildingResourceProducer>() != null)
                activeComponent = infoProductionComponent.Init(this);
            else if (building != null && building is CEntityHarborMaster)
                activeComponent = harborMasterComponent.Init(this);
            else if (building != null && building is CEntityDryDock)
                activeComponent = dryDockComponent.Init(this);
            else if (CEntityStorage.IsStorageBuildingType(p.desc.m_ClassId))
                activeComponent = storageComponent.Init(this);
            else if (building != null && building is CEntityPierBase)
                activeComponent = pierComponent.Init(this);
            else if (p.desc.m_ClassId == CEntityFactory.GetTypeId(typeof(CEntityDecoration)))
            {
                // A decoration without harbor values gets no panel, and because this branch
                // already matched, the later tests are not tried.
                var val = desc.GetHarborValuesDescription();
                if (null != val)
                    activeComponent = decorationComponent.Init(this);
            }
            else if (p.desc.m_ClassId == CEntityFactory.GetTypeId(typeof(CEntityPowerStation)))
                activeComponent = energyComponent.Init(this);
            else if (p.desc.m_ClassId == CEntityFactory.GetTypeId(typeof(CEntityNavigationBuilding)))
                activeComponent = navigationComponent.Init(this);
            else if (building != null && building is CEntityWreckingWharf)
                activeComponent = wreckingComponent.Init(this);
            else if (building != null && building is CEntityFloatingDock)
                activeComponent = repairComponent.Init(this);
        }

        // Runs after the panels are initialised, so upgradeComponent.Enabled and activeComponent
        // reflect this building; it also runs in a foreign harbor.
        AdjustSizeToBuildingInfoComponent();
    }

    /// <summary>
    /// Removes unused space from the layout. Example: with the upgrade panel disabled and no active
    /// panel the offset is 164, so the background, ContentBg and SafeKlicks lose 328 in height, and
    /// the close button, active panel and general panel move down by 164. With an active panel the
    /// figures are 164 and 82, and with the upgrade panel enabled nothing changes.
    /// </summary>
    private void AdjustSizeToBuildingInfoComponent()
    {
        CGuiImageSliced bgImage;
        Vector2 initialImageSize = Vector2.zero;
        float heightOffset = 0f;

        if (!upgradeComponent.Enabled)
        {
            if (this.activeComponent == null)
                heightOffset = 164f;
            else
                heightOffset = 82f;
        }

        if (heightOffset > 0f)
        {
            bgImage = FindElement("BuildingInfo_BG") as CGuiImageSliced;
            initialImageSize = bgImage.Size;
            // Heights in this block shrink by twice the offset while positions move by the offset
            // once; every element here follows that 2:1 ratio.
            bgImage.ScaleToSize(new Vector2(initialImageSize.x, bgImage.Size.y - heightOffset * 2f));

            ((CGuiImage)FindElement("ContentBg")).ScaleToSize(new Vector2(((CGuiImageSliced)FindElement("ContentBg")).Size.x, ((CGuiImageSliced)FindElement("ContentBg")).Size.y - heightOffset * 2f));
            
            CGuiElement btnCloseBg = FindElement("BtnCloseBg");
            btnCloseBg.transform.localPosition = new Vector3(btnCloseBg.transform.localPosition.x,  btnCloseBg.transform.localPosition.y - heightOffset, btnCloseBg.transform.localPosition.z);
            
            CGuiElement safeKlicksElement = FindElement("SafeKlicks");
            safeKlicksElement.Size = new Vector2(safeKlicksElement.Size.x, safeKlicksElement.Size.y - heightOffset * 2f);

            if (this.activeComponent != null)
                activeComponent.transform.localPosition = new Vector3(activeComponent.transform.localPosition.x,  activeComponent.transform.localPosition.y - heightOffset, activeComponent.transform.localPosition.z);
            
            generalComponent.transform.localPosition = new Vector3(generalComponent.transform.localPosition.x,  generalComponent.transform.localPosition.y - heightOffset, generalComponent.transform.localPosition.z);
        }
    }

    public override void OnEnd()
    {
        base.OnEnd();

        // Guards against the entity manager singleton no longer existing when this logic ends.
        if(CEntityManager.Instance != null)
            CEntityManager.Instance.UnlockInput();
    }

    public override void OnUpdate()
    {
        base.OnUpdate();
    }

    public override void OnGuiButtonReleased(CGuiButton _Button, string _EventIdentifier)
    {
        base.OnGuiButtonReleased(_Button, _EventIdentifier);

        // Both close identifiers remove this logic through the same call CloseSelf uses; other
        // identifiers only reach the base handler.
        switch (_EventIdentifier)
        {
            case "BtnExit":
            case "BtnBGClose": CLogicManager.Instance.RemoveLogic(this); break;
        }
    }

    /// <summary>
    /// Called by the panels, for example after a successful collect or before the dry dock queues
    /// the ship shop.
    /// </summary>
    public void CloseSelf()
    {
        CLogicManager.Instance.RemoveLogic(this);
    }
}

/// <summary>
/// Carries either a placed building with its stationary description, or a description alone; the
/// menu tells the two apart by whether building is null.
/// </summary>
public class CBuildingInfoMenuParams2 : CLogicParams
{
    public CEntityBuilding building;
    public CEntityDescriptionStationary desc;

    public CBuildingInfoMenuParams2(CEntityBuilding _building)
    {
        building = _building;
        // The description is read from the building, so this constructor needs a non-null
        // building.
        desc = _building.DescriptionContainer.StationaryDescription;
    }

    public CBuildingInfoMenuParams2(CEntityDescriptionStationary _desc)
    {
        desc = _desc;
    }
}
