using System.Linq;
using SimpleJSON;
using UnityEngine;
using Xunit;

namespace HarborMaster.Tests.HarborMaster
{
    /// <summary>
    /// Ship and production jobs, entered from the program's start (HarbourTestBase).
    /// </summary>
    public class ShipJobsTests : HarbourTestBase
    {
        public ShipJobsTests()
        {
            MoreScenes["MainGUI"] = new[] { "BtnRadar:CGuiButton" };
            MoreScenes["ShipMenu"] = new[] { "MenuBG:CGuiElement", "TB_Empty:CGuiElement", "ShopList:CRShopList|m_iNumElementsHorizontal=1|m_NumElementsPerPage=3",
                "ShipMenuButtonTemplate:CGuiElement+CShipMenuButton", "ShipMenuButtonTemplate/GuiImageSliced_BG:CGuiImageSliced", "ShipMenuButtonTemplate/Icon_Ship:CGuiImage",
                "ShipMenuButtonTemplate/TB_ShipName:CGuiTextBox", "ShipMenuButtonTemplate/TB_TravelTime:CGuiTextBox", "ShipMenuButtonTemplate/TB_TravelDestination:CGuiTextBox",
                "ShipMenuButtonTemplate/TB_TimeLimit:CGuiTextBox", "ShipMenuButtonTemplate/RCBuyButtonBG:CGuiElement", "ShipMenuButtonTemplate/RCBuyButtonBG/TB_RCBuy:CGuiTextBox",
                "ShipMenuButtonTemplate/RCBuyButton:CGuiButton|m_EventIdentifier=rcBuy", "ShipMenuButtonTemplate/Btn_CallIn:CGuiElement", "ShipMenuButtonTemplate/BtnRejectShip:CGuiButton",
                "ShipMenuButtonTemplate/MainButton:CGuiButton|m_EventIdentifier=shipListButton" };
        }

        [Fact]
        public void AShipFromTheSaveDocksAtAPierUnloadsAndLoads()
        {
            CSerializedGame save = Save(100, 10, 0);
            AddBuilding(save, 1, 10, 1, new SGridPos(20, 31)); // a small cargo pier on the last land row
            CSerializedShip ship = new CSerializedShip();
            ship.uid = 2;
            ship.id = 1000000; // Ships.xml: the small cargo ship
            ship.state = CEntityShip.EState.OFFSHORE;
            ship.numTravelsDone = 0;
            save.ships.Add(ship);
            CSerializedProducer trip = new CSerializedProducer();
            trip.uid = 0;
            trip.ownerUid = 2;
            trip.typeId = CEntityFactory.GetTypeId(typeof(COffshoreProducer));
            trip.state = CRProducerBase.EState.RUNNING;
            trip.beginTime = SRDateTime.Now().Seconds - 10;
            trip.duration = 600;
            trip.userdata2 = (int)CRTypes.EWorldLocation.CYPRUS;
            save.producers.Add(trip);
            StartHarbour(save);
            CEntityShip cargoShip = (CEntityShip)CEntityManager.Instance.GetEntityByUID(2);
            CEntityDockableBuilding pier = (CEntityDockableBuilding)CEntityManager.Instance.GetEntityByUID(1);
            Assert.Equal(CEntityShip.EState.OFFSHORE, cargoShip.state);

            // The trip ends: the ship brings its destination as cargo and waits on the radar.
            cargoShip.GetProducer<COffshoreProducer>().SetTimeRemain(SRTimeSpan.Zero);
            RunUntil(() => cargoShip.IsReadyToEnterHarbor());
            Assert.Equal(CRTypes.EWorldLocation.CYPRUS, cargoShip.cargo);

            // MainGUI's radar button opens the ship menu; the ship's button calls it in.
            Press(CMainGUI.currentInstance, "BtnRadar");
            Assert.True(EngineLoop.RunUntil(() => CLogicManager.Instance.GetLogicBySceneName<CLogicGui>("ShipMenu") != null && CLogicManager.Instance.GetLogicBySceneName<CLogicGui>("ShipMenu").m_bStarted, 30));
            CLogicGui menu = CLogicManager.Instance.GetLogicBySceneName<CLogicGui>("ShipMenu");
            EngineLoop.RunFrames(2);
            CShipMenuButton entry = menu.FindElement("ShopList").GetComponentsInChildren<CShipMenuButton>().Single(b => b.ship == cargoShip);
            Click(entry.button);
            Assert.True(EngineLoop.RunUntil(() => cargoShip.state == CEntityShip.EState.READY_FOR_UNLOADING, 3000));
            Assert.Same(pier, cargoShip.pier);
            Assert.Equal(pier.GetDockingPosition(), cargoShip.GridPosition);

            // The overhead button over the ship starts the unloading: Ships.xml's 60 s at the pier's stage.
            EngineLoop.RunFrames(2);
            PressOverhead("shipUnloading");
            CShipUnloader unloader = cargoShip.GetProducer<CShipUnloader>();
            Assert.Equal(CEntityShip.EState.UNLOADING, cargoShip.state);
            Assert.Equal(60, unloader.TimeSpan.SecondsTotal);
            unloader.SetTimeRemain(SRTimeSpan.Zero);
            RunUntil(() => cargoShip.state == CEntityShip.EState.READY_FOR_LOADING);
            Assert.Equal(CRTypes.EWorldLocation.NONE, cargoShip.cargo);

            // Then the loading button, and the ship is ready to depart.
            EngineLoop.RunFrames(2);
            PressOverhead("shipLoading");
            Assert.Equal(CEntityShip.EState.LOADING, cargoShip.state);
            cargoShip.GetProducer<CShipLoader>().SetTimeRemain(SRTimeSpan.Zero);
            RunUntil(() => cargoShip.state == CEntityShip.EState.READY_FOR_DEPARTURE);
            Assert.Equal(1, cargoShip.numTravelsDone);
        }

        /// <summary>
        /// The player presses the overhead button with the event _event that MainGUI shows over an
        /// entity: MainGUI's handler gets it, as it gets the overhead buttons' events.
        /// </summary>
        private static void PressOverhead(string _event)
        {
            CGuiButton button = CMainGUI.currentInstance.FindElement("RootOverheadButtons").GetComponentsInChildren<CGuiButton>().Single(b => b.EventIdentifier == _event);
            CMainGUI.currentInstance.OnGuiButtonReleased(button, button.EventIdentifier);
            EngineLoop.RunFrame();
        }
    }
}
