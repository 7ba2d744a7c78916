/*
 * Static helpers that turn game state and localized texts into dialog parameters and queue the
 * matching dialog logic on CLogicQueueManager. Most go through ShowDialogCheckerFilter, which
 * queues nothing while a button filter is set or while a dialog of that type is already queued or
 * active. The fleet info dialog, the generic cannot-construct dialogs, the wrecking wharf dialog
 * and both level-up dialogs are queued directly instead. ShowCannotConstructDialog dispatches a
 * construction check result to the matching helper. The pier, dock, wharf and capacity helpers map
 * their input to a fixed building id that is passed to a missing-building dialog.
 */
using System;
using UnityEngine;

namespace HarborMaster.Gui
{
  public class CDialogHelper
  {
    //---------------------------------------------------------------------
    public static void ShowMaxFleetSizeInfoDialog()
    {
      int playerShipCount = CEntityManager.Instance.CountOwnShips(false);
      int maxFleetSize = CRStaticDataManager.Instance.GetMaxFleetSize(CPlayerManager.Instance.Level);
      // Example: with 4 ships and a limit of 5, text 10201 gets 4 and 5 as parameters, and since 4
      // < 5 text 10202 is appended after a blank line.
      string msg = CSingleton<CDralaviaLocaManager>.GetInstance().Get(10201, playerShipCount, maxFleetSize); 
      if (playerShipCount < maxFleetSize)
      {
        msg += "\n\n" + CSingleton<CDralaviaLocaManager>.GetInstance().Get(10202);
      }

      int targetLevel = -1;
      int newFleetSize = -1;
      // targetLevel and newFleetSize stay -1 when no next step is found; they are only used when
      // foundNextStep is true.
      bool foundNextStep = CRStaticDataManager.Instance.GetNextFleetSizeUpgrade(out targetLevel, out newFleetSize);
      if (foundNextStep)
      {
        msg += "\n\n" + CSingleton<CDralaviaLocaManager>.GetInstance().Get(10203, targetLevel, newFleetSize);
      }
      
      CRDialogIds dialogParams = new CRDialogIds("FleetInfo");
      dialogParams.TitleLocaId = 10200;
      // The description is passed as finished text rather than as a loca id, because it is
      // assembled from up to three localized parts.
      dialogParams.DescriptionText = msg;

      CLogicQueueManager.Instance.QueueLogic<CDialog>(dialogParams);
    }

    //---------------------------------------------------------------------
    public static void ShowCannotConstructDialog(CanConstructResultInfo _resultInfo)
    {
      // Any result outside the four cases below throws, so a new CanConstructResult value fails
      // here until it gets its own case.
      switch (_resultInfo.result)
      {       
        case CanConstructResult.NotEnoughResources:
          // Without a table of lacking resources, a generic dialog is queued directly, bypassing
          // the filter and the duplicate check.
          if (_resultInfo.lackingResources != null)
          {
            ShowLackingResourcesDialog(_resultInfo.lackingResources);
          }
          else
          {
            CLogicQueueManager.Instance.QueueLogic<CDialog>(new CRDialogIds("NotEnoughResources", 10000, 10005));
          }
          break;
        case CanConstructResult.MissingRequiredBuilding:
          // The stage ends up as a parameter of text 11006, next to the building's localized name.
          ShowMissingBuildingDialog(_resultInfo.missingBuildingId, _resultInfo.missingBuildingStage);
          break;
        case CanConstructResult.LevelTooLow:
          CLogicQueueManager.Instance.QueueLogic<CDialog>(new CRDialogIds("LevelTooLow", 10000, 10004));
          break;
        case CanConstructResult.NotEnoughEnergy:
          ShowNotEnoughEnergyDialog();
          break;
        default:
          throw new ArgumentOutOfRangeException();
      }
    }

    //---------------------------------------------------------------------
    public static void ShowLackingResourcesDialog(CResourceTable _lackingResources)
    {
      CMissingResourcesDialogParams args = new CMissingResourcesDialogParams();
      args.missingResources = _lackingResources;
      args.dialogMode = CanConstructResult.NotEnoughResources;

      ShowDialogCheckerFilter<CMissingResourcesDialog>(args);
    }

    //---------------------------------------------------------------------
    public static void ShowNotEnoughEnergyDialog()
    {
      CResourceTable energyTable = new CResourceTable();
      // The missing-resources dialog is reused with a one-row ENERGY table of amount 1; dialogMode
      // is what sets this case apart from the resources case.
      energyTable.AddRow(new CResourceTable.CTableRow(CRTypes.EResourceType.ENERGY, 1));
      CMissingResourcesDialogParams args = new CMissingResourcesDialogParams();
      args.missingResources = energyTable;
      args.dialogMode = CanConstructResult.NotEnoughEnergy;

      ShowDialogCheckerFilter<CMissingResourcesDialog>(args);
    }

    //---------------------------------------------------------------------
    private static void ShowDialogCheckerFilter<T>(CLogicParams arg) where T : CLogic
    {
      // While a button filter is set, the dialog is dropped, not deferred.
      if (CGuiButton.ButtonFilter != null) return;
      // At most one queued or active instance per dialog type: a second call while one is pending
      // is dropped, even if its parameters differ.
      if (!CLogicQueueManager.Instance.IsLogicQueuedOrActive<T>())
        CLogicQueueManager.Instance.QueueLogic<T>(arg);
    }

    //---------------------------------------------------------------------
    public static void ShowNoHelpActionLeftDialog()
    {
      CRDialogIds dParams = new CRDialogIds("NoHelpActionLeft", 10000, 10020);
      // Reads visitedPlayer.Name, so this needs a visited player to be set on CVisitManager.
      dParams.DescriptionLocaParams = new object[] { CVisitManager.Instance.visitedPlayer.Name };
      ShowDialogCheckerFilter<CDialog>(dParams);
    }

    //---------------------------------------------------------------------
    public static void ShowNoMatchingPiersFreeDialog(CRTypes.EShipSize _size, CRTypes.EShipType _type)
    {
      string shipSizeText = CSingleton<CDralaviaLocaManager>.GetInstance().Get(CRTypes.GetLocaIdForShipSize(_size));
      string shipTypeText = CSingleton<CDralaviaLocaManager>.GetInstance().Get(CRTypes.GetLocaIdForShipType(_type));

      // Size and type combinations not listed below leave -1, and the dialog is still queued with
      // that id.
      int buildingId = -1;
      // Example: MEDIUM and TOURIST give building id 15; SMALL and CARGO give 11.
      switch (_size)
      {
        case CRTypes.EShipSize.SMALL:
          switch (_type)
          {
            case CRTypes.EShipType.CARGO:
              buildingId = 11;
              break;
            case CRTypes.EShipType.TOURIST:
              buildingId = 14;
              break;
          }
          break;
        case CRTypes.EShipSize.MEDIUM:
          switch (_type)
          {
            case CRTypes.EShipType.CARGO:
              buildingId = 12;
              break;
            case CRTypes.EShipType.TOURIST:
              buildingId = 15;
              break;
          }
          break;
        case CRTypes.EShipSize.LARGE:
          switch (_type)
          {
            case CRTypes.EShipType.CARGO:
              buildingId = 13;
              break;
            case CRTypes.EShipType.TOURIST:
              buildingId = 16;
              break;
          }
          break;
      }

      string titleText = CSingleton<CDralaviaLocaManager>.GetInstance().Get(10000);
      string bodyText = CSingleton<CDralaviaLocaManager>.GetInstance().Get(11002, shipTypeText, shipSizeText);

      CMissingBuildingDialogParams args = new CMissingBuildingDialogParams();
      args.titleText = titleText;
      args.bodyText = bodyText;
      args.buildingId = buildingId;

      ShowDialogCheckerFilter<CMissingBuildingDialog>(args);
    }

    //---------------------------------------------------------------------
    public static void ShowNoMatchingWreckingWharfFreeDialog(CRTypes.EShipSize _size)
    {
      string shipSizeText = CSingleton<CDralaviaLocaManager>.GetInstance().Get(CRTypes.GetLocaIdForShipSize(_size));

      int buildingId = -1;
      // Example: LARGE gives 33; any size outside the three cases keeps -1.
      switch (_size)
      {
        case CRTypes.EShipSize.SMALL:
          buildingId = 31;
          break;
        case CRTypes.EShipSize.MEDIUM:
          buildingId = 32;
          break;
        case CRTypes.EShipSize.LARGE:
          buildingId = 33;
          break;
      }

      string titleText = CSingleton<CDralaviaLocaManager>.GetInstance().Get(10000);
      string bodyText = CSingleton<CDralaviaLocaManager>.GetInstance().Get(11003, shipSizeText);

      CMissingBuildingDialogParams args = new CMissingBuildingDialogParams();
      args.titleText = titleText;
      args.bodyText = bodyText;
      args.buildingId = buildingId;

      // Queued directly, unlike the floating dock variant, so repeated calls can queue several of
      // these dialogs.
      CLogicQueueManager.Instance.QueueLogic<CMissingBuildingDialog>(args);
    }

    //---------------------------------------------------------------------
    public static void ShowNoMatchingFloatingDockFreeDialog(CRTypes.EShipSize _size)
    {
      string shipSizeText = CSingleton<CDralaviaLocaManager>.GetInstance().Get(CRTypes.GetLocaIdForShipSize(_size));

      int buildingId = -1;
      // Same scheme as the wrecking wharf dialog, with ids 51 to 53 by size.
      switch (_size)
      {
        case CRTypes.EShipSize.SMALL:
          buildingId = 51;
          break;
        case CRTypes.EShipSize.MEDIUM:
          buildingId = 52;
          break;
        case CRTypes.EShipSize.LARGE:
          buildingId = 53;
          break;
      }

      string titleText = CSingleton<CDralaviaLocaManager>.GetInstance().Get(10000);
      string bodyText = CSingleton<CDralaviaLocaManager>.GetInstance().Get(11004, shipSizeText);

      CMissingBuildingDialogParams args = new CMissingBuildingDialogParams();
      args.titleText = titleText;
      args.bodyText = bodyText;
      args.buildingId = buildingId;

      ShowDialogCheckerFilter<CMissingBuildingDialog>(args);
    }

    //---------------------------------------------------------------------
    public static void ShowMissingBuildingDialog(int _buildingId, int _stage)
    {
      // The building's own loca id supplies its name for text 11006, and the same id is passed on
      // so the dialog can refer to that building.
      CEntityDescriptionStationary missingBuilding = CEntityFactory.Instance.GetStationaryDescription(_buildingId);
      string missingBuildingName = CSingleton<CDralaviaLocaManager>.GetInstance().Get(missingBuilding.m_LocaId);
      string titleText = CSingleton<CDralaviaLocaManager>.GetInstance().Get(10000);
      string bodyText = CSingleton<CDralaviaLocaManager>.GetInstance().Get(11006, missingBuildingName, _stage);

      CMissingBuildingDialogParams args = new CMissingBuildingDialogParams();
      args.titleText = titleText;
      args.bodyText = bodyText;
      args.buildingId = _buildingId;

      ShowDialogCheckerFilter<CMissingBuildingDialog>(args);
    }

    //---------------------------------------------------------------------
    public static void ShowLevelupDialog(int _level)
    {
      CLogicQueueManager.Instance.QueueLogic<CLevelupDialog>(new CLevelupDialogParams(_level));
    }

    //---------------------------------------------------------------------
    public static void ShowFriendshipLevelupDialog(int _level)
    {
      CLogicQueueManager.Instance.QueueLogic<CFPLevelupDialog>(new CFPLevelupDialogParams(_level));
    }

    //---------------------------------------------------------------------
    public static void ShowCapacityLimitReachedDialog(CResourceTable.CTableRow _row)
    {
      // The overloads only extract type and amount and forward them to the enum-based version.
      ShowCapacityLimitReachedDialog(_row.type, _row.amount);
    }

    //---------------------------------------------------------------------
    public static void ShowCapacityLimitReachedDialog(CResourceItemData _itemData)
    {
      ShowCapacityLimitReachedDialog(_itemData.type, _itemData.amount);
    }

    //---------------------------------------------------------------------
    public static void ShowCapacityLimitReachedDialog(CRTypes.EResourceType _type, int _amount)
    {
      int buildingId = -1;
      // Example: ORE maps to building 147; other resource types keep -1, which the Assert below
      // reports.
      switch (_type)
      {
        case CRTypes.EResourceType.COAL:
          buildingId = 145;
          break;
        case CRTypes.EResourceType.WOOD:
          buildingId = 148;
          break;
        case CRTypes.EResourceType.OIL:
          buildingId = 146;
          break;
        case CRTypes.EResourceType.ORE:
          buildingId = 147;
          break;
      }
      CDralaviaDebug.Assert(buildingId != -1, "Capacity limit dialog: No building id assigned to that resource type: " + _type);

      string resourceName = CSingleton<CDralaviaLocaManager>.GetInstance().Get(CRTypes.GetLocaIdForResource(_type));
      // The description of the storage building supplies its localized name for text 10121.
      CEntityDescriptionStationary resBuilding = CEntityFactory.Instance.GetStationaryDescription(buildingId);
      string buildingName = CSingleton<CDralaviaLocaManager>.GetInstance().Get(resBuilding.m_LocaId);

      string msg = CSingleton<CDralaviaLocaManager>.GetInstance().Get(10121, resourceName, buildingName);
      string title = CSingleton<CDralaviaLocaManager>.GetInstance().Get(10000); 

      CMissingBuildingDialogParams mbdParams = new CMissingBuildingDialogParams();
      mbdParams.titleText = title;
      mbdParams.bodyText = msg;
      mbdParams.buildingId = buildingId;

      ShowDialogCheckerFilter<CMissingBuildingDialog>(mbdParams);
    }

    //---------------------------------------------------------------------
    public static bool ShowErrorDialogIfMaxFleetSizeReached()
    {
      // Returns true when the dialog was shown, so callers can stop the action that would add a
      // ship.
      int maxFleetSize = CRStaticDataManager.Instance.GetMaxFleetSize(CPlayerManager.Instance.Level);
      int playerShipCount = CEntityManager.Instance.CountOwnShips(false);
      CDralaviaDebug.Log("ship count: "+ playerShipCount + " maxFleetSize: " + maxFleetSize);
      // Reaching the limit counts as full: with a limit of 5, the fifth ship already triggers the
      // dialog.
      if (playerShipCount >= maxFleetSize)
      {
        ShowMaxFleetSizeInfoDialog();
        return true;
      }
      return false;
    }

  }
}
