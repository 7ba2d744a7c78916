/*
 * Exercises the game's HTTP client against a local GameServer that each test instance starts, with
 * the process's http_proxy variable pointed at that server. Each test first gets a user id through
 * user_info, then seeds the server with users, games, news or friend states. It then drives the
 * client's managers and pumps EngineLoop until a callback fires or the server's recorded state
 * changes. The helpers wrap the callback-based requests: they subscribe, issue the call, wait with
 * a bound and unsubscribe. Dispose clears the proxy variable and then stops the server.
 */
using System;
using System.Linq;
using GameServerStandIn;
using SimpleJSON;
using UnityEngine;
using Xunit;

namespace HarborMaster.Tests.HarborMaster
{
    /// <summary>
    /// The game's HTTP calls against the game server stand-in on loopback (stubs/GameServer).
    /// </summary>
    public class GameServiceHttpTests : GameServiceTestBase
    {
        /// <summary>
        /// xUnit builds a new class instance for each test, so each test starts and stops its own
        /// server.
        /// </summary>
        private readonly GameServer m_Server;

        public GameServiceHttpTests()
        {
            m_Server = GameServer.Start();
            // The variable is set before the managers start, so their requests are sent through
            // the local server's proxy URL.
            Environment.SetEnvironmentVariable("http_proxy", m_Server.ProxyUrl);
            StartManagers();
        }

        public override void Dispose()
        {
            base.Dispose();
            // The variable is cleared before the server stops, so later code in the same process
            // does not route requests to a stopped server.
            Environment.SetEnvironmentVariable("http_proxy", null);
            m_Server.Stop();
        }

        [Fact]
        public void UserInfoAndNewsAreReceivedAndDeserialised()
        {
            CRequestUserInfoParams portalLogin = Device("device-1");
            portalLogin.oauthToken = "token";
            portalLogin.oauthSecret = "secret";
            string userId = RequestUserInfo(portalLogin);
            Assert.False(string.IsNullOrEmpty(userId));
            Assert.False(CUserInfoManager.Instance.IsAnonymous);
            Assert.False(string.IsNullOrEmpty(CUserInfoManager.Instance.userName));

            // Unix seconds now; the news item runs from a minute ago to an hour ahead, so it is
            // current when requested.
            int now = (int)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalSeconds;
            m_Server.AddNews("{\"_id\":3,\"begin\":{\"sec\":" + (now - 60) + "},\"end\":{\"sec\":" + (now + 3600)
                + "},\"imagelink\":\"http://img.example/n.png\",\"topic\":\"Regatta\",\"message\":\"Sail!\",\"frequency\":\"Daily\"}");
            CAsyncResponse response = null;
            CNewsManager.GetInstance().GetPlayerNews(r => response = r);
            Assert.True(EngineLoop.RunUntil(() => response != null, 600));
            Assert.IsType<COkResponse>(response);

            CNewsManager.GetInstance().Activate();
            Assert.True(CLogicQueueManager.Instance.IsLogicQueuedOrActive<CGuiLogicNews>());
        }

        [Fact]
        public void SignInUpdateAndForeignHarborGoThroughTheSignedProtocol()
        {
            string userId = RequestUserInfo(Device("device-2"));
            // The game carries "wd":7 in its "d" block, and sign-in must turn that into
            // player.wood of 7.
            m_Server.SetGame(userId, "{\"d\":{\"vc\":0,\"rc\":0,\"en\":0,\"wd\":7,\"co\":0,\"oi\":0,\"or\":0,\"xp\":0},\"h\":{\"na\":\"Home\",\"lv\":0}}");
            m_Server.AddUser("f1", "Anna");
            m_Server.SetGame("f1", "{\"h\":{\"na\":\"Anna's Harbor\",\"lv\":2}}");

            CSignInData data = ((CSignInResponse)SignIn()).data;
            Assert.Equal(7, data.game.player.wood);

            StartPlaying();
            // The clone gets the new wood value, so the signed-in data itself is left unchanged.
            CSerializedPlayer player = (CSerializedPlayer)data.game.player.Clone();
            player.wood = 9;
            CGameServiceManager.Instance.SyncPlayerData(player);
            Assert.True(EngineLoop.RunUntil(() => JSON.Parse(m_Server.GetGame(userId))["d"]["wd"].AsInt == 9, 3000));
            // The last "upd" post must be signed: its sum is the MD5 of the msg followed by the
            // value calculated from CHTTPGameServiceRequest.NAME.
            GameServer.Call update = m_Server.Calls.Last(c => MessageType(c) == "upd");
            Assert.Equal(CMiscUtils.MD5(update.Form["msg"] + CMiscUtils.Calculate(CHTTPGameServiceRequest.NAME)), update.Form["sum"]);

            CForeignHarborData foreign = RequestForeignHarbor("f1");
            Assert.Equal("Anna's Harbor", foreign.game.harbor.harborName);
        }

        [Fact]
        public void AnswerWithAWrongChecksumIsRefused()
        {
            RequestUserInfo(Device("device-3"));
            // The server now corrupts its answer's checksum, so the client must reject the sign-in
            // with ERR_RESPONSE_CHECKSUM and stay in PRE_SIGN_IN.
            m_Server.BreakChecksum = true;

            CErrorResponse error = (CErrorResponse)SignIn();

            Assert.Equal(CErrorResponse.ERR_RESPONSE_CHECKSUM, error.errorCode);
            Assert.Equal(EGameServiceState.PRE_SIGN_IN, CGameServiceManager.Instance.state);
        }

        [Fact]
        public void FriendsAreListedAddedAcceptedAndRejected()
        {
            string userId = RequestUserInfo(Device("device-4"));
            m_Server.AddUser("f1", "Anna");
            m_Server.AddUser("f2", "Ben");
            m_Server.AddUser("f3", "Cleo");
            m_Server.AddUser("f4", "Dan");
            // f1 is a friend, f2 and f3 have sent requests, and f4 has no relation until
            // AddFriend.
            m_Server.SetFriendState(userId, "f1", (int)Friend.EState.FRIEND);
            m_Server.SetFriendState(userId, "f2", (int)Friend.EState.RECEIVED_REQUEST);
            m_Server.SetFriendState(userId, "f3", (int)Friend.EState.RECEIVED_REQUEST);

            CFriendsManager friends = CFriendsManager.GetInstance();
            CAsyncResponse listed = null;
            friends.DelayedInit();
            friends.AllFriendsObtainedDelegate += (Action<CAsyncResponse>)(r => listed = r);
            friends.RequestFriends();
            Assert.True(EngineLoop.RunUntil(() => listed != null, 600));
            // Only the FRIEND entry is listed as a friend, while the two received requests are
            // kept apart.
            Assert.Equal(new[] { "f1" }, friends.GetFriends().Select(f => f.Id));
            Assert.Equal(2, friends.GetRequestingFriends().Count);

            // Answered waits for each callback and requires a null error, so these three requests
            // run one after another.
            Answered(a => friends.AcceptFriendRequest("f2", a));
            Answered(a => friends.RejectFriendRequest("f3", a));
            Answered(a => friends.AddFriend("f4", a));

            Assert.Equal(Friend.EState.FRIEND, friends.GetFriend("f2").State);
            // A rejected request is kept with the state SENT_REJECTION rather than dropped; with
            // f2 accepted as well, no requests remain.
            Assert.Equal(Friend.EState.SENT_REJECTION, friends.GetFriend("f3").State);
            Assert.Equal(Friend.EState.SENT_REQUEST, friends.GetFriend("f4").State);
            Assert.Empty(friends.GetRequestingFriends());
        }

        //-----------------------------------------------------------------------------------------

        private static CRequestUserInfoParams Device(string _udid)
        {
            CRequestUserInfoParams p = new CRequestUserInfoParams();
            p.deviceId = _udid;
            return p;
        }

        /// <summary>
        /// user_info as the loadup does it: the user info manager and the session take the answer.
        /// </summary>
        private static string RequestUserInfo(CRequestUserInfoParams _params)
        {
            CAsyncResponse response = null;
            Action<CAsyncResponse> onUserInfo = r => response = r;
            // The handler is one-shot: it is removed after the answer, so repeated calls do not
            // stack handlers.
            CAlvarioInteractionManager.Instance.delegateUserInfoResponse += onUserInfo;
            CAlvarioInteractionManager.Instance.RequestUserInfo(_params);
            Assert.True(EngineLoop.RunUntil(() => response != null, 600));
            CAlvarioInteractionManager.Instance.delegateUserInfoResponse -= onUserInfo;
            CSerializedUserInfo info = ((CRequestUserInfoResponse)response).data;
            // As at load-up, the answer fills the user info manager, and its session id becomes
            // the session for all later calls.
            CUserInfoManager.Instance.DeSerialize(info);
            CAlvarioInteractionManager.Instance.ChangeSessionId(info.sessionId);
            return info.userId;
        }

        private static CForeignHarborData RequestForeignHarbor(string _friendId)
        {
            CForeignHarborData foreign = null;
            Action<CForeignHarborData> onForeign = d => foreign = d;
            CGameServiceManager.Instance.delegateForeignHarborResponseReceived += onForeign;
            CGameServiceManager.Instance.RequestForeignHarbor(_friendId);
            Assert.True(EngineLoop.RunUntil(() => foreign != null, 600));
            CGameServiceManager.Instance.delegateForeignHarborResponseReceived -= onForeign;
            return foreign;
        }

        /// <summary>
        /// The call gets a callback taking an error, and a null error counts as success.
        /// </summary>
        private static void Answered(Action<Action<CErrorResponse>> _call)
        {
            bool answered = false;
            CErrorResponse error = null;
            _call(e => { error = e; answered = true; });
            Assert.True(EngineLoop.RunUntil(() => answered, 600));
            Assert.Null(error);
        }

        private static string MessageType(GameServer.Call _call)
        {
            string msg;
            // Only posts to gameService.php that carry a msg form field have a type; every other
            // call yields null.
            if (!_call.Path.EndsWith("gameService.php") || !_call.Form.TryGetValue("msg", out msg))
            {
                return null;
            }
            return JSON.Parse(msg)["t"].Value;
        }
    }
}
