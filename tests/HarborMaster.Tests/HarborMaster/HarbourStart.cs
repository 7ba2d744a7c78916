using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using GameServerStandIn;
using SimpleJSON;
using UnityEngine;
using Xunit;

namespace HarborMaster.Tests.HarborMaster
{
    /// <summary>
    /// The engine scenes' objects, given when the engine stand-in loads a scene (scenes are engine
    /// assets and are not written): each GUI scene's screen with the elements its logic looks up,
    /// and the Terrain scene's roots and tile map.
    /// </summary>
    internal static class Scenes
    {
        /// <summary>
        /// Each GUI scene's elements: "Parent/Name:Type+Type" (types of the GUI framework and tk2d); "\\/" is a
        /// slash within a name.
        /// </summary>
        private static readonly Dictionary<string, string[]> s_Screens = new Dictionary<string, string[]>
        {
            { "LoadingScreen", new[] { "ProgressBarBG:CGuiImageSliced", "ProgressBar:CGuiImageSliced" } },
            { "TitleScreen", new[] { "BtnLogin:CGuiButton", "BtnPlayAnon:CGuiButton" } },
            { "MainGUI", new[] { "QuestArea:CGuiQuestList", "QuestArea/BtnQuestTemplate:CQuestButton", "QuestArea/BtnQuestTemplate/Button:CGuiButton|m_EventIdentifier=BtnQuest|m_Priority=1",
                "QuestArea/BtnQuestTemplate/ImgIconDone:CGuiImage", "QuestArea/BtnQuestTemplate/QuestGiverPortrait_01:CGuiImage", "QuestArea/BtnQuestTemplate/QuestBubble:CGuiImageSliced",
                "QuestArea/BtnQuestTemplate/TxQuestBubble:CGuiTextBox", "QuestArea/BtnQuestTemplate/QuestGiverBg:CGuiElement+Animation", "QuestArea/BtnQuestTemplate/Shine:CGuiElement+Animation", "QuestArea/QuestListRoot:CRShopList|m_iNumElementsHorizontal=1|m_NumElementsPerPage=3", "QuestArea/BtnArrowUp:CGuiButton", "QuestArea/BtnArrowDown:CGuiButton",
                "GuiButton_Inventory:CGuiButton|m_EventIdentifier=BtnInventory", "GuiButton_Inventory/BullsEye_active:CGuiImage",
                "GuiButton_Achievments:CGuiButton|m_EventIdentifier=BtnAchievement", "GuiButton_Achievments/BullsEye_active:CGuiImage", "TB_PlayerLevel:CGuiTextBox", "TB_PlayerFPLevel:CGuiTextBox", "SettingsBg:CGuiImageSliced",
                "StartPos:CGuiElement", "TargetPos:CGuiElement", "GuiElement_RadarActive:CGuiElement", "Lvl_PlayerInfo:CGuiElement",
                "Fillbar_XP:CGuiImage", "FP_PlayerInfo:CGuiElement", "Fillbar_PlayerFP:CGuiImage", "Energy_PlayerInfo:CGuiElement",
                "Fillbar_Energy:CGuiImage", "TB_EnergyTime:CGuiTextBox", "FP_Energy_PlayerInfo:CGuiElement", "Fillbar_FPEnergy:CGuiImage",
                "TB_FPEnergy:CGuiTextBox", "TB_PlayerFP:CGuiTextBox", "TB_PlayerXP:CGuiTextBox", "TB_RC:CGuiTextBox", "TB_VC:CGuiTextBox",
                "TB_Energy:CGuiTextBox", "TB_Wood:CGuiTextBox", "TB_Coal:CGuiTextBox", "TB_Ore:CGuiTextBox", "TB_Oil:CGuiTextBox",
                "RootClaimIcons:CGuiElement", "RootClaimIconsFront:CGuiElement", "RootOverheadButtons:CGuiElement", "RootOverheadProgressBars:CGuiElement",
                "FriendsList:CGuiFriendsList|m_ArrowLeftGameObject=FriendsList/ArrowLeft|m_iNumElementsHorizontal=5|m_NumElementsPerPage=5", "FriendsList/ArrowLeft:CGuiButton", "FriendActions:CGuiElement", "FriendActions/ButtonsRoot:CGuiElement",
                "FriendActions/ButtonsRoot/GuiButton_Visit:CGuiButton|m_EventIdentifier=BtnVisit", "FriendActions/ButtonsRoot/GuiButton_Remove:CGuiButton|m_EventIdentifier=BtnRemoveFriend", "SocialElements:CGuiElement", "SocialElements/socialElementsBg:CGuiImageSliced",
                "HarborTitleBg:CGuiElement", "TB_Testmode:CGuiTextBox", "GuiTextBox_invite:CGuiTextBox", "ImgAvatar:CGuiImage",
                "ActionElements:CGuiElement", "ActionElements/BtnBuild:CGuiButton", "BtnRadar:CGuiButton", "Profile:CGuiElement", "SettingsElement:CGuiElement", "MOBILESettingsElement:CGuiElement", "MOBILESettingsElement/AmbientButton:CGuiButton|m_EventIdentifier=AmbientBtn",
                "MOBILESettingsElement/SndButton:CGuiButton|m_EventIdentifier=SndBtn", "MOBILESettingsElement/SFXButton:CGuiButton|m_EventIdentifier=SFXBtn" } },
            { "BuildingHUD", new[] { "MenuBar:CGuiElement+CIsoPositionSyncer", "ButtonOK:CGuiButton|m_EventIdentifier=BtnOK", "ButtonInventory:CGuiButton|m_EventIdentifier=BtnInventory", "ButtonRemove:CGuiButton|m_EventIdentifier=BtnRemove" } },
            { "BuildingConstructionHUD", new[] { "MenuBar:CGuiElement+CIsoPositionSyncer", "ButtonConstruct:CGuiButton|m_EventIdentifier=BtnConstruct", "GuiImageEnergyCost:CGuiElement" } },
            { "ForeignHarborGUI", new string[0] },
            { "YesNoDialog", new[] { "TB_Title:CGuiTextBox", "TB_Info:CGuiTextBox", "GuiButton_Yes:CGuiButton|m_EventIdentifier=BtnYes",
        "GuiButton_Yes/TB:CGuiTextBox", "GuiButton_No:CGuiButton|m_EventIdentifier=BtnNo", "GuiButton_No/TB:CGuiTextBox" } },
            { "ShipMenu", new[] { "MenuBG:CGuiElement", "TB_Empty:CGuiElement", "ShopList:CRShopList|m_iNumElementsHorizontal=1|m_NumElementsPerPage=3",
        "ShipMenuButtonTemplate:CGuiElement+CShipMenuButton", "ShipMenuButtonTemplate/GuiImageSliced_BG:CGuiImageSliced", "ShipMenuButtonTemplate/Icon_Ship:CGuiImage",
        "ShipMenuButtonTemplate/TB_ShipName:CGuiTextBox", "ShipMenuButtonTemplate/TB_TravelTime:CGuiTextBox", "ShipMenuButtonTemplate/TB_TravelDestination:CGuiTextBox",
        "ShipMenuButtonTemplate/TB_TimeLimit:CGuiTextBox", "ShipMenuButtonTemplate/RCBuyButtonBG:CGuiElement", "ShipMenuButtonTemplate/RCBuyButtonBG/TB_RCBuy:CGuiTextBox",
        "ShipMenuButtonTemplate/RCBuyButton:CGuiButton|m_EventIdentifier=rcBuy", "ShipMenuButtonTemplate/Btn_CallIn:CGuiElement", "ShipMenuButtonTemplate/BtnRejectShip:CGuiButton|pos=150,0",
        "ShipMenuButtonTemplate/MainButton:CGuiButton|m_EventIdentifier=shipListButton" } },
            { "SmallDialog", new[] { "TB_smallDialogTitel:CGuiTextBox", "TB_Info:CGuiTextBox", "GuiButton_CloseBg:CGuiButton|m_EventIdentifier=BtnBGClose",
                "GuiButton_Ok:CGuiButton|m_EventIdentifier=BtnOk", "GuiButton_Ok/TB:CGuiTextBox" } },
            { "ShopMenu", new[] { "TB_HarborShopTitel:CGuiTextBox", "TabProduction:CGuiShopTab+CGuiElement|ShopList=TabProduction/List|RootElement=TabProduction|CategoryName=production|CategoryButton=TabProduction/BtnTab",
                "TabProduction/BtnTab:CGuiButton", "TabProduction/List:CGuiList|m_iNumElementsHorizontal=3|m_NumElementsPerPage=6" } },
            { "ResourcesYesNoDialog", new[] { "dialogBG:CGuiElement", "TB_Title:CGuiTextBox", "TB_Info:CGuiTextBox", "ResList:CGuiResourceList|m_resourceListRoot=ResList/Root|m_iconTemplate=ResList/Icon",
                "ResList/Root:CGuiElement", "ResList/Icon:CGuiResourceIcon+CGuiElement|ResourceImage=ResList/Icon/Image|ResourceTextBox=ResList/Icon/TB", "ResList/Icon/Image:CGuiImage", "ResList/Icon/TB:CGuiTextBox",
                "GuiButton_Yes:CGuiButton|m_EventIdentifier=BtnYes", "GuiButton_No:CGuiButton|m_EventIdentifier=BtnNo" } },
            { "WorldMap", new[] { "WaterRoot:CGuiElement", "ShipObjectImage:CGuiImage", "TxtTravelTime:CGuiTextBox", "Destination:CGuiElement", "Items:CGuiElement",
                "Item_01:CGuiImage", "Item_02:CGuiImage", "Item_03:CGuiImage", "Item_04:CGuiImage", "Item_05:CGuiImage", "Bonus:CGuiElement", "Bonus/shine_01:CGuiElement", "Bonus/shine_02:CGuiElement",
                "BonusResource:CGuiImage+Animation", "DestinationFlag:CGuiImage", "DestinationPlayerAvatar:CGuiElement+MeshRenderer", "TB_Destination:CGuiTextBox", "BtnTravel:CGuiButton|pos=300,-200",
                "socialElementsBg:CGuiImageSliced", "FriendsList:CGuiWorldMapFriendsList|m_ArrowLeftGameObject=FriendsList/ArrowLeft|m_iNumElementsHorizontal=5|m_NumElementsPerPage=5|pos=-200,-300",
                "FriendsList/ArrowLeft:CGuiButton|pos=-150,0" }.Concat(Enumerable.Range(0, 38).Select(i => "BtnCountry_" + i.ToString("00") + ":CGuiButton+Animation")).ToArray() }, // a country's animation plays while it is boosted
            { "MessageHUD", new[] { "TB_Message:CGuiTextBox" } },
            { "MessageHUDExtended", new[] { "MessageAnchor:CGuiElement", "AchievementObject:CGuiElement", "AchievementObject/tbHEADLINE:CGuiTextBox",
                "AchievementObject/TB_Message:CGuiTextBox", "MessageObject:CGuiElement", "MessageObject/tbHEADLINE:CGuiTextBox", "MessageObject/TB_Message:CGuiTextBox" } },
        };

        /// <summary>
        /// Gives the loaded scene's objects, if the scene is one of those the tests know: the
        /// elements listed here and _more, the elements a test class lists for its own scenes.
        /// </summary>
        internal static void Give(string _scene, Dictionary<string, string[]> _more)
        {
            string[] elements, more;
            if (_scene == "Terrain")
            {
                Terrain();
                return;
            }
            bool known = s_Screens.TryGetValue(_scene, out elements) | _more.TryGetValue(_scene, out more);
            if (known)
            {
                Screen(_scene, (elements ?? new string[0]).Concat(more ?? new string[0]).ToArray());
            }
        }

        /// <summary>
        /// A GUI scene's screen object with its elements; the screen attaches to its logic on Start.
        /// </summary>
        internal static GameObject Screen(string _scene, params string[] _elements)
        {
            GameObject screen = new GameObject(_scene);
            screen.SetActive(false); // the scene's objects wake once all of them are loaded
            // The GUI camera that CGuiScreen finds on itself, orthographic as CGuiCreator.CreateGuiScreen makes it.
            screen.AddComponent<Camera>().orthographic = true;
            screen.GetComponent<Camera>().orthographicSize = 384;
            SetField(screen.AddComponent<CGuiScreen>(), "m_SceneName", _scene);
            List<KeyValuePair<GameObject, string>> links = new List<KeyValuePair<GameObject, string>>();
            foreach (string element in _elements)
            {
                string[] parts = element.Split('|');
                string[] nameAndTypes = parts[0].Split(':');
                string[] path = Names(nameAndTypes[0]);
                GameObject go = new GameObject(path[path.Length - 1]);
                go.transform.parent = Find(screen, path.Take(path.Length - 1)).transform;
                foreach (string type in nameAndTypes[1].Split('+'))
                {
                    go.AddComponent(ElementType(type));
                }
                // A button sends its name as its event.
                if (go.GetComponent<CGuiButton>() != null)
                {
                    go.GetComponent<CGuiButton>().EventIdentifier = go.name;
                }
                // An image draws a sprite of a (blank) sprite collection.
                if (go.GetComponent<CGuiImage>() != null && go.GetComponent<tk2dBaseSprite>() == null)
                {
                    go.AddComponent<tk2dSprite>();
                }
                if (go.GetComponent<tk2dBaseSprite>() != null)
                {
                    go.GetComponent<tk2dBaseSprite>().collection = new GameObject("SpriteCollection").AddComponent<tk2dSpriteCollectionData>();
                }
                for (int i = 1; i < parts.Length; i++)
                {
                    links.Add(new KeyValuePair<GameObject, string>(go, parts[i]));
                }
            }
            // "|m_Field=Value": a field of the element's first component, a number or another scene object's path;
            // "|pos=x,y": the element's place in its parent (elements sit at the parent's origin otherwise).
            foreach (KeyValuePair<GameObject, string> link in links)
            {
                string[] fieldAndPath = link.Value.Split('=');
                if (fieldAndPath[0] == "pos")
                {
                    float[] xy = fieldAndPath[1].Split(',').Select(v => float.Parse(v, System.Globalization.CultureInfo.InvariantCulture)).ToArray();
                    link.Key.transform.localPosition = new Vector3(xy[0], xy[1], 0f);
                    continue;
                }
                Component owner = link.Key.GetComponents<Component>()[1];
                FieldInfo field = Field(owner.GetType(), fieldAndPath[0]);
                if (field.FieldType.IsPrimitive || field.FieldType == typeof(string))
                {
                    field.SetValue(owner, Convert.ChangeType(fieldAndPath[1], field.FieldType, System.Globalization.CultureInfo.InvariantCulture));
                    continue;
                }
                GameObject target = Find(screen, Names(fieldAndPath[1]));
                field.SetValue(owner, field.FieldType == typeof(GameObject) ? (object)target : target.GetComponent(field.FieldType));
            }
            screen.SetActive(true);
            return screen;
        }

        private static string[] Names(string _path)
        {
            return _path.Replace("\\/", "\u0001").Split('/').Select(n => n.Replace('\u0001', '/')).ToArray();
        }

        private static GameObject Find(GameObject _screen, IEnumerable<string> _names)
        {
            Transform t = _screen.transform;
            foreach (string name in _names)
            {
                t = CUnityUtils.FindGameObject(t.gameObject, name).transform;
            }
            return t.gameObject;
        }

        private static FieldInfo Field(Type _type, string _name)
        {
            for (Type t = _type; t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(_name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
                if (f != null) return f;
            }
            throw new ArgumentException(_name);
        }

        internal static void SetField(object _owner, string _name, object _value)
        {
            Field(_owner.GetType(), _name).SetValue(_owner, _value);
        }

        private static Type ElementType(string _name)
        {
            return typeof(CGuiElement).Assembly.GetTypes().Concat(typeof(CMainGUI).Assembly.GetTypes()).Concat(typeof(tk2dSprite).Assembly.GetTypes()).Concat(typeof(Animation).Assembly.GetTypes())
                .First(t => t.Name == _name && typeof(Component).IsAssignableFrom(t));
        }

        /// <summary>
        /// The Terrain scene: the roots of ships, buildings and water, the grid decorations, the
        /// camera under its iso-rotated root, and a 64 x 128 isometric tile map in the x/z plane with land (tile 0, int value 1)
        /// in the lower left 32 x 32 tiles and water elsewhere.
        /// </summary>
        private static void Terrain()
        {
            foreach (string root in new[] { "SceneRoot_Terrain", "Ships", "Buildings", "WaterRoot", "HighlightRectangles" })
            {
                new GameObject(root);
            }
            for (int i = 1; i < 12; i++)
            {
                new GameObject("DecorationBeforeLvl" + i);
            }
            GameObject camRoot = new GameObject("CamRoot");
            GameObject camera = new GameObject("Main Camera");
            camera.tag = "MainCamera";
            camera.transform.parent = camRoot.transform;
            camera.AddComponent<Camera>();
            camRoot.transform.rotation = CRGlobals.ISO_ROTATION_QUAT;
            GameObject mapObject = new GameObject("TileMap");
            mapObject.transform.localEulerAngles = new Vector3(90f, 0f, 0f);
            mapObject.transform.position = new Vector3(1555f, 0f, 3681f); // tile (10, 10) at the screen's centre
            tk2dTileMap map = mapObject.AddComponent<tk2dTileMap>();
            map.width = 64;
            map.height = 128;
            map.data.tileType = tk2dTileMapData.TileType.Isometric;
            map.data.tileSize = new Vector3(20f, 10f, 0f);
            map.data.tileInfo = new[] { new tk2dRuntime.TileMap.TileInfo { intVal = 1 } };
            for (int x = 0; x < 32; x++)
            {
                for (int y = 0; y < 32; y++)
                {
                    map.SetTile(x, y, 0, 0);
                }
            }
        }
    }

    /// <summary>
    /// The program from its start: a GameObject carrying CRGameInit, the engine scenes' objects
    /// given as each scene loads, the game server stand-in reached through http_proxy, the title
    /// screen's BtnPlayAnon, then the loadup and CGameLogic bringing up the harbour that the
    /// server holds for the new player (Save, when set); on a new device (UseDevice), so PlayerPrefs start empty.
    /// </summary>
    public abstract class HarbourTestBase : GameServiceTestBase
    {
        protected readonly GameServer Server;
        protected string UserId;
        /// <summary>
        /// The elements of the scenes a test class's jobs open, beyond those Scenes lists (same format).
        /// </summary>
        protected readonly Dictionary<string, string[]> MoreScenes = new Dictionary<string, string[]>();
        private static readonly string s_PersistentDataPath = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
        private readonly string m_Devices = Path.Combine(Path.GetTempPath(), "HarbourDevices-" + Guid.NewGuid().ToString("N"));

        protected HarbourTestBase()
        {
            Server = GameServer.Start();
            Environment.SetEnvironmentVariable("http_proxy", Server.ProxyUrl);
            EngineLoop.LevelLoaded += _scene => Scenes.Give(_scene, MoreScenes);
            UseDevice("player");
            PaymentTests.HandlerReset.Reset(); // the program's payment handler is made anew in each run
        }

        public override void Dispose()
        {
            Application.RegisterLogCallback(null); // CRGameInit's
            ScreenTests.CloseScreens();
            base.Dispose();
            Environment.SetEnvironmentVariable("http_proxy", null);
            Server.Stop();
            Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", s_PersistentDataPath);
            if (Directory.Exists(m_Devices)) Directory.Delete(m_Devices, true);
        }

        /// <summary>
        /// Starts the program and plays anonymously; returns once the harbour is up
        /// (HandleLoadupAfterSignInComplete ran). _save, if given, is the new player's harbour on the server.
        /// </summary>
        protected CGameLogic StartHarbour(CSerializedGame _save = null)
        {
            if (_save != null)
            {
                Server.NewUserGame = _save.ToJSON().ToString();
            }
            new GameObject("GameInit").AddComponent<CRGameInit>();
            Started<CTitleScreen>().OnGuiButtonReleased(null, "BtnPlayAnon");
            return HarbourUp();
        }

        /// <summary>
        /// Ends the running program as closing the app would (its objects and managers go, PlayerPrefs
        /// stay) and starts it again.
        /// </summary>
        protected void Restart()
        {
            Application.RegisterLogCallback(null);
            ScreenTests.CloseScreens();
            MasterManagerReset.Reset();
            EngineLoop.Reset();
            EngineLoop.LevelLoaded += _scene => Scenes.Give(_scene, MoreScenes);
            PaymentTests.HandlerReset.Reset();
            new GameObject("GameInit").AddComponent<CRGameInit>();
        }

        /// <summary>
        /// The program runs on the device named _name from here on: its PlayerPrefs live in a folder of
        /// their own (the engine stand-in's UNITY_PERSISTENT_DATA_PATH), kept until the test ends.
        /// </summary>
        protected void UseDevice(string _name)
        {
            Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", Path.Combine(m_Devices, _name));
        }

        /// <summary>
        /// Returns once the loadup has brought up the harbour (HandleLoadupAfterSignInComplete ran).
        /// </summary>
        protected CGameLogic HarbourUp()
        {
            Assert.True(EngineLoop.RunUntil(() => CGameLogic.currentInstance != null && CGameLogic.currentInstance.LoadupAfterSignInComplete, 3000));
            Assert.Null(CLogicManager.Instance.GetLogic<CErrorScreenLogic>());
            UserId = CUserInfoManager.Instance.userId;
            return CGameLogic.currentInstance;
        }

        /// <summary>
        /// The GUI logic of type T once it has started with its screen.
        /// </summary>
        protected static T Started<T>() where T : CLogicGui
        {
            // The logic queue lets a popup start 10 frames after the last one at the earliest.
            Assert.True(EngineLoop.RunUntil(() => CLogicManager.Instance.GetLogic<T>() != null && CLogicManager.Instance.GetLogic<T>().m_bStarted, 60));
            return CLogicManager.Instance.GetLogic<T>();
        }

        /// <summary>
        /// The player presses the button named _button on _logic's screen: its handler gets the button's event.
        /// </summary>
        protected static void Press(CLogicGui _logic, string _button)
        {
            CGuiButton button = _logic.FindElement<CGuiButton>(_button);
            Assert.NotNull(button);
            _logic.OnGuiButtonReleased(button, button.EventIdentifier);
            EngineLoop.RunFrame();
        }

        /// <summary>
        /// The player presses the button of _entity's overhead element (under MainGUI's
        /// RootOverheadButtons) that sends _event: MainGUI's handler gets it.
        /// </summary>
        protected static void PressOverhead(CEntity _entity, string _event)
        {
            CGuiButton button = CMainGUI.currentInstance.FindElement("RootOverheadButtons").GetComponentsInChildren<CIsoPositionSyncer>()
                .Where(s => s.syncToEntity == _entity).SelectMany(s => s.GetComponentsInChildren<CGuiButton>()).Single(b => b.EventIdentifier == _event);
            CMainGUI.currentInstance.OnGuiButtonReleased(button, button.EventIdentifier);
            EngineLoop.RunFrame();
        }

        /// <summary>
        /// MainGUI's radar button opens the ship menu: _ship's entry in it.
        /// </summary>
        protected static CShipMenuButton ShipMenuEntry(CEntityShip _ship)
        {
            Press(CMainGUI.currentInstance, "BtnRadar");
            Assert.True(EngineLoop.RunUntil(() => CLogicManager.Instance.GetLogicBySceneName<CLogicGui>("ShipMenu") != null && CLogicManager.Instance.GetLogicBySceneName<CLogicGui>("ShipMenu").m_bStarted, 30));
            EngineLoop.RunFrames(2);
            return CLogicManager.Instance.GetLogicBySceneName<CLogicGui>("ShipMenu").FindElement("ShopList").GetComponentsInChildren<CShipMenuButton>().Single(e => e.ship == _ship);
        }

        /// <summary>
        /// The player types _text on the on-screen keyboard that the game opened, in place of its text so far.
        /// </summary>
        protected static void Type(string _text)
        {
            Assert.True(TouchScreenKeyboard.visible);
            TouchScreenKeyboard.s_Shown.text = _text;
            EngineLoop.RunFrame();
        }

        /// <summary>
        /// The player clicks where _camera shows the world point _at: the pointer there for a frame, Fire1 down for a frame, then up.
        /// </summary>
        protected static void Click(Camera _camera, Vector3 _at)
        {
            Input.mousePosition = _camera.WorldToScreenPoint(_at);
            EngineLoop.RunFrame();
            Input.s_Buttons.Add("Fire1");
            EngineLoop.RunFrame();
            Input.s_Buttons.Remove("Fire1");
            EngineLoop.RunFrames(2);
        }

        /// <summary>
        /// The player taps _button where its screen's camera shows it: the button itself takes the
        /// press and sends its event up through its parents.
        /// </summary>
        protected static void Tap(CGuiButton _button)
        {
            Click(_button.GetCamera(), _button.transform.position);
        }

        /// <summary>
        /// The player taps the terrain's tile _pos at its centre.
        /// </summary>
        protected static void Tap(SGridPos _pos)
        {
            Click(CCamera2DSmooth.Instance.camera, CTerrain.TileMap.GetTileCenterPosition(_pos.x, _pos.y));
        }

        /// <summary>
        /// Runs frames until _done holds: producers advance once per second of real time
        /// (CProductionManager steps when SRDateTime.Now changes).
        /// </summary>
        protected static void RunUntil(Func<bool> _done)
        {
            Stopwatch clock = Stopwatch.StartNew();
            while (!_done() && clock.Elapsed.TotalSeconds < 10)
            {
                EngineLoop.RunFrame();
                Thread.Sleep(20);
            }
            Assert.True(_done());
        }

        /// <summary>
        /// The KPI types the server stand-in received for this user, in order.
        /// </summary>
        protected int[] KpiTypes()
        {
            return Server.Kpis.Where(k => k.StartsWith(UserId + " ")).Select(k => JSON.Parse(k.Substring(UserId.Length + 1))["t"].AsInt).ToArray();
        }

        /// <summary>
        /// The player collects _quest's reward once it can be had: its button in MainGUI's quest list, then the
        /// quest window's (HarborQuests) finish button.
        /// </summary>
        protected static void CollectQuest(CQuest _quest)
        {
            Assert.True(EngineLoop.RunUntil(() => _quest.RewardCollectable, 30));
            Tap(CMainGUI.currentInstance.FindElement("QuestArea").GetComponentsInChildren<CGuiButton>().Single(b => b.UserData == _quest));
            CQuestLogic window = Started<CQuestLogic>();
            Assert.Same(_quest, window.Quest);
            Press(window, "QuestSucceedBtn");
        }

        protected static CSerializedGame Save(int _vc, int _energy, int _xp)
        {
            CSerializedGame game = new CSerializedGame();
            game.player.vc = _vc;
            game.player.energy = _energy;
            game.player.xp = _xp;
            game.harbor.harborName = "Home";
            AddBuilding(game, 0, 1, 1, new SGridPos(2, 2)); // the harbour master at stage 1
            return game;
        }

        /// <summary>
        /// A small cargo ship of the save (Ships.xml) in _state, at the pier _pierUid if it is docked, after _travels trips.
        /// </summary>
        protected static CSerializedShip AddShip(CSerializedGame _game, int _uid, CEntityShip.EState _state, int _pierUid, int _travels)
        {
            CSerializedShip ship = new CSerializedShip();
            ship.uid = _uid;
            ship.id = 1000000;
            ship.state = _state;
            ship.destinationUID = _pierUid;
            ship.numTravelsDone = _travels;
            _game.ships.Add(ship);
            return ship;
        }

        /// <summary>
        /// A small cargo ship of the save out on a trip to Cyprus that began 10 s ago and lasts 600 s.
        /// </summary>
        protected static void AddShipOnTrip(CSerializedGame _game, int _uid)
        {
            AddShip(_game, _uid, CEntityShip.EState.OFFSHORE, 0, 0);
            CSerializedProducer trip = new CSerializedProducer();
            trip.uid = _uid;
            trip.ownerUid = _uid;
            trip.typeId = CEntityFactory.GetTypeId(typeof(COffshoreProducer));
            trip.state = CRProducerBase.EState.RUNNING;
            trip.beginTime = SRDateTime.Now().Seconds - 10;
            trip.duration = 600;
            trip.userdata2 = (int)CRTypes.EWorldLocation.CYPRUS;
            _game.producers.Add(trip);
        }

        protected static CSerializedStationary AddBuilding(CSerializedGame _game, int _uid, int _id, int _stage, SGridPos _pos)
        {
            CSerializedStationary building = new CSerializedStationary();
            building.uid = _uid;
            building.id = _id;
            building.stage = _stage;
            building.gridPos = _pos;
            _game.stationaries.Add(building);
            return building;
        }

        /// <summary>
        /// A quest the save holds as done, e.g. the last tutorial quest (its id: the checksum of its name).
        /// </summary>
        protected static void AddDoneQuest(CSerializedGame _game, string _name)
        {
            CSerializedQuest quest = new CSerializedQuest();
            quest.uid = CChecksumCalculator.Instance.ComputeChecksum(_name);
            quest.isDone = true;
            _game.quests.Add(quest);
        }
    }
}
