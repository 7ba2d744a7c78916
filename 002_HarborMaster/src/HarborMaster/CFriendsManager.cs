/*
 * Keeps a cache of the player's friends, keyed by id, and fills it from server responses to
 * friends.php commands (getlist, add, delete, accept, reject) sent through CHttpRequestManager2.
 * Each response record is merged into the cache by OnReceivedFriend. Handlers set
 * m_AllFriendsObtainedCalled instead of notifying listeners directly, and the next OnUpdateManager
 * tick clears it and invokes AllFriendsObtainedDelegate with a COkResponse. The static instance
 * exists only between OnAddManager and OnRemoveManager, and DelayedInit must run before
 * RequestFriends. The getters filter the cached entries by friend state and sort them for display.
 */
using Dralavia;
using Dralavia.Http;
using Dralavia.Xml;
using SimpleJSON;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace HarborMaster {
    //--------------------------------------------------------------------------
    sealed class CFriendsManager : CDralaviaManagerBase {
        //----------------------------------------------------------------------
        private static CFriendsManager m_Instance;
        /// <summary>
        /// Keyed by the server's "id" string. OnReceivedFriend creates or updates entries in place
        /// but never removes them, so a deleted friend stays here with state NONE and the getters
        /// filter it out.
        /// </summary>
        private Dictionary<string, Friend> m_Friends = new Dictionary<string, Friend>();
        /// <summary>
        /// Invoked from OnUpdateManager with a COkResponse once the flag is set, or directly from
        /// OnReceivedPlayerFriends with the error object when the list request fails; it is checked
        /// for null and Valid before each call.
        /// </summary>
        public CDralaviaGenericDelegate<Action<CAsyncResponse>> AllFriendsObtainedDelegate;
        /// <summary>
        /// Set by the response handlers and by the stub path, and reset by the next
        /// OnUpdateManager, so several responses arriving in one frame produce a single
        /// notification.
        /// </summary>
        private bool m_AllFriendsObtainedCalled;
        /// <summary>
        /// Only DelayedInit sets this flag, and RequestFriends asserts on it.
        /// </summary>
        private bool m_url_initialized;
        //----------------------------------------------------------------------
        public static CFriendsManager GetInstance() {
            // Null before OnAddManager and after OnRemoveManager.
            return m_Instance;
        }
        //----------------------------------------------------------------------
        public bool IsInitialized() {
            return m_url_initialized;
        }
        //----------------------------------------------------------------------
        public void ResetFriendList() {
            // The field is given a new dictionary rather than cleared, so a dictionary obtained
            // earlier from GetFriendsDictionary keeps its old contents.
            m_Friends = new Dictionary<string, Friend>();
        }
        //----------------------------------------------------------------------
        protected override void OnAddManager() {
            m_Instance = this;
            base.OnAddManager();
        }
        public void DelayedInit() {
            m_url_initialized = true;
        }
        protected override void OnRemoveManager() {
            base.OnRemoveManager();
            m_Instance = null;
        }
        //----------------------------------------------------------------------
        public bool IsFull() {
            // Counts only what GetFriends keeps, so incoming requests do not count toward the
            // limit; each call builds and sorts a new list.
            return GetFriends().Count >= CRGlobals.FRIENDS_LIST_MAX_LENGTH;
        }
        //----------------------------------------------------------------------
        protected override void OnUpdateManager(float a_Delta) {
            base.OnUpdateManager(a_Delta);
            if (m_AllFriendsObtainedCalled) {
                // The flag is cleared before the delegate runs, so if the delegate sets it again,
                // another notification follows on the next update.
                m_AllFriendsObtainedCalled = false;
                if (AllFriendsObtainedDelegate != null) {
                    if (AllFriendsObtainedDelegate.Valid) {
                        AllFriendsObtainedDelegate.Invoke(new COkResponse());
                    }
                }
            }
        }
        //----------------------------------------------------------------------
        public void AddFriend(string a_FriendId, Action<CErrorResponse> a_OnResult) {
            // The id is URL-escaped here. a_OnResult travels as the request's user data and is
            // invoked by OnReceivedAddFriend.
            string url = CAlvarioInteractionManager.Instance.BuildInterfaceUrl("friends.php") + "&cmd=add&id=" + UnityEngine.WWW.EscapeURL(a_FriendId);
            CHttpRequestManager2.Instance.AddRequest(url, OnReceivedAddFriend, a_OnResult);
        }
        //----------------------------------------------------------------------
        internal void OnReceivedAddFriend(CHttpRequest2 a_Request) {
            CErrorResponse errorIfAny = CAlvarioInteractionManager.GetErrorIfAny(a_Request);
            if (errorIfAny != null) {
                CDralaviaDebug.LogError("Could not get friends. ErrorCode: " + errorIfAny.errorCode + " Err: " + errorIfAny.errorText);
            }
            // The caller's callback receives the error, or null on success, and runs before the
            // record is merged, so inside it GetFriend still shows the old state.
            if (a_Request.m_UserData is Action<CErrorResponse>) {
                (a_Request.m_UserData as Action<CErrorResponse>).Invoke(errorIfAny);
            }
            if (errorIfAny == null) {
                // The string overload also sets the notification flag.
                OnReceivedFriend(a_Request.m_Response.text);
            }
        }
        //----------------------------------------------------------------------
        public void RemoveFriend(String a_Id, Action<CErrorResponse> a_OnResult) {
            // The response is merged into the cache by OnReceivedRemoveFriend.
            string url = CAlvarioInteractionManager.Instance.BuildInterfaceUrl("friends.php") + "&cmd=delete" + "&id=" + a_Id;
            CHttpRequestManager2.Instance.AddRequest(url, OnReceivedRemoveFriend, a_OnResult);
        }
        //----------------------------------------------------------------------
        void OnReceivedRemoveFriend(CHttpRequest2 a_Request) {
            CErrorResponse errorIfAny = CAlvarioInteractionManager.GetErrorIfAny(a_Request);
            if (errorIfAny != null) {
                CDralaviaDebug.LogError("Could not remove friends. ErrorCode: " + errorIfAny.errorCode + " Err: " + errorIfAny.errorText);
            }
            if (a_Request.m_UserData is Action<CErrorResponse>) {
                (a_Request.m_UserData as Action<CErrorResponse>).Invoke(errorIfAny);
            }
            // An error object whose code is 0 is also treated as success here, so its body is
            // merged and listeners are notified.
            if (errorIfAny == null || errorIfAny.errorCode == 0) {
                OnReceivedFriend(a_Request.m_Response.text);
                m_AllFriendsObtainedCalled = true;
            }
        }
        //----------------------------------------------------------------------
        public void AcceptFriendRequest(string a_FriendId, Action<CErrorResponse> a_OnResult) {
            string url = CAlvarioInteractionManager.Instance.BuildInterfaceUrl("friends.php") + "&cmd=accept" + "&id=" + a_FriendId.ToString();
            CHttpRequestManager2.Instance.AddRequest(url, OnReceivedAcceptFriend, a_OnResult);
        }
        //----------------------------------------------------------------------
        internal void OnReceivedAcceptFriend(CHttpRequest2 a_Request) {
            CErrorResponse errorIfAny = CAlvarioInteractionManager.GetErrorIfAny(a_Request);
            // On success the record is merged and the flag is set before the caller's callback
            // runs, the reverse of the order used for add and remove.
            if (errorIfAny == null) {
                OnReceivedFriend(a_Request.m_Response.text);
                m_AllFriendsObtainedCalled = true;
            } else {
                CDralaviaDebug.LogError("Could not accept friend. ErrorCode: " + errorIfAny.errorCode + " Err: " + errorIfAny.errorText);
            }
            if (a_Request.m_UserData is Action<CErrorResponse>) {
                (a_Request.m_UserData as Action<CErrorResponse>).Invoke(errorIfAny);
            }
        }
        //----------------------------------------------------------------------
        public void RejectFriendRequest(string a_FriendId, Action<CErrorResponse> a_OnResult) {
            string url = CAlvarioInteractionManager.Instance.BuildInterfaceUrl("friends.php") + "&cmd=reject" + "&id=" + a_FriendId.ToString();
            CHttpRequestManager2.Instance.AddRequest(url, OnReceivedRejectFriend, a_OnResult);
        }
        //----------------------------------------------------------------------
        internal void OnReceivedRejectFriend(CHttpRequest2 a_Request) {
            CErrorResponse errorIfAny = CAlvarioInteractionManager.GetErrorIfAny(a_Request);
            // Same order as accept: the cache is updated first, then the callback receives the
            // error or null.
            if (errorIfAny == null) {
                OnReceivedFriend(a_Request.m_Response.text);
                m_AllFriendsObtainedCalled = true;
            } else {
                CDralaviaDebug.LogError("Could not reject friend. ErrorCode: " + errorIfAny.errorCode + " Err: " + errorIfAny.errorText);
            }
            if (a_Request.m_UserData is Action<CErrorResponse>) {
                (a_Request.m_UserData as Action<CErrorResponse>).Invoke(errorIfAny);
            }
        }
        //----------------------------------------------------------------------
        public void RequestFriends() {
            CDralaviaDebug.Assert(m_url_initialized);

            // With server interaction disabled, fifteen stub friends are written into the cache
            // and listeners are notified on the next update, without any request.
            if (CRGlobals.ALVARIO_INTERACTION_ENABLED) {
                string url = CAlvarioInteractionManager.Instance.BuildInterfaceUrl("friends.php") + "&cmd=getlist";
                // No user data is passed, so the outcome reaches callers only through
                // AllFriendsObtainedDelegate.
                CHttpRequestManager2.Instance.AddRequest(url, OnReceivedPlayerFriends);
            } else {
                AddStubFriends();
                m_AllFriendsObtainedCalled = true;
            }
        }
        //----------------------------------------------------------------------
        internal void OnReceivedPlayerFriends(CHttpRequest2 a_Request) {
            CErrorResponse errorIfAny = CAlvarioInteractionManager.GetErrorIfAny(a_Request);
            if (errorIfAny == null) {
                CDralaviaDebug.Log("Received PlayerFriends: " + a_Request.m_Response.text);
                OnReceivedPlayerList(a_Request.m_Response.text);
            } else {
                CDralaviaDebug.LogWarning("Received PlayerFriends Error: " + errorIfAny.ToString());
                // On failure the delegate gets the error right away rather than on the next
                // update, and the flag stays unset, so no OK notification follows.
                if (AllFriendsObtainedDelegate != null && AllFriendsObtainedDelegate.Valid) {
                    AllFriendsObtainedDelegate.Invoke(errorIfAny);
                }
            }
        }
        //----------------------------------------------------------------------
        internal void OnReceivedPlayerList(string a_NewPlayerFriendsText) {
            // A null body or the literal text "false" counts as invalid. The flag is still set at
            // the end, so listeners receive an OK even in that case.
            if (a_NewPlayerFriendsText != null && a_NewPlayerFriendsText != "false") {
                JSONNode newPlayerFriends = SimpleJSON.JSON.Parse(a_NewPlayerFriendsText);
                // Each top-level element is merged in turn. Cached friends missing from the list
                // are left untouched rather than removed.
                for (int elementIndex = 0; elementIndex < newPlayerFriends.Count; elementIndex++) {
                    OnReceivedFriend(newPlayerFriends[elementIndex]);
                }
                CDralaviaDebug.Log("friend count " + newPlayerFriends.Count);
            } else {
                CDralaviaDebug.LogError("OnReceivedPlayerList invalid data!");
            }
            m_AllFriendsObtainedCalled = true;
        }

        //----------------------------------------------------------------------
        void OnReceivedFriend(string a_Json) {
            // Parses a single record, merges it and flags listeners; used for the responses to
            // add, delete, accept and reject.
            OnReceivedFriend( SimpleJSON.JSON.Parse(a_Json));
            m_AllFriendsObtainedCalled = true;
        }

        //----------------------------------------------------------------------
        void OnReceivedFriend(JSONNode a_NewFriend) {
            string id = (string)a_NewFriend["id"];
            // A missing "st" field keeps the cached state; an explicit -1 is NONE, no relation
            // (the answer to a delete), so the friend leaves GetFriends.
            int state = a_NewFriend.GetProp("st", int.MinValue);
            Friend player_friend = null;
            // An entry is created the first time an id appears. Later partial records then
            // overwrite only the fields they carry.
            if (!m_Friends.TryGetValue(id, out player_friend)) {
                player_friend = new Friend();
                m_Friends[id] = player_friend;
            }
            player_friend.Id = id;
            // The current value is passed as the default, so a record without "name" or "img"
            // keeps the cached value.
            player_friend.Name = a_NewFriend.GetProp("name", player_friend.Name);
            player_friend.PictureUrl = a_NewFriend.GetProp("img", player_friend.PictureUrl);
            // "x" can only clear isRemovable; a later record with a nonzero "x" does not set it
            // back.
            if (a_NewFriend["x"] != null && a_NewFriend["x"].AsInt == 0) {
                player_friend.isRemovable = false;
            }
            // "xp" and "v" are overwritten only when present in the record.
            if (a_NewFriend["xp"] != null) {
                player_friend.XP = a_NewFriend["xp"].AsInt;
            }
            if (a_NewFriend["v"] != null) {
                player_friend.HelpActions = a_NewFriend["v"].AsInt;
            }
            // int.MinValue is the sentinel for a missing "st", so the cached state is kept.
            if (state != int.MinValue)
            {
                player_friend.StateFromInt(state);
            }
            CDralaviaDebug.Log("Friend added/updated " + player_friend.ToString() + "\n");
        }

        //----------------------------------------------------------------------
        public Dictionary<string, Friend> GetFriendsDictionary() {
            return m_Friends;
        }
        //----------------------------------------------------------------------
        public Friend GetFriend(string id) {
            // Unknown ids return null instead of throwing.
            if (!m_Friends.ContainsKey(id)) {
                return null;
            }
            return m_Friends[id];
        }
        //------------------------------------------------------------------------
        public string GetFriendNameFromID(string id) {
            Friend player_friend = GetFriend(id);
            if (player_friend != null) {
                return player_friend.Name;
            }
            // Unknown ids fall back to a localized text from CDralaviaLocaManager.
            return CSingleton<CDralaviaLocaManager>.GetInstance().Get(21211);
        }

        //----------------------------------------------------------------------
        public List<Friend> GetFriends() {
            List<Friend> friends = new List<Friend>(m_Friends.Count);
            foreach(Friend f in m_Friends.Values) {
                // Entries with state NONE, RECEIVED_REQUEST or SENT_REJECTION are excluded, so
                // incoming requests are listed separately by GetRequestingFriends.
                if (f.State != Friend.EState.NONE) {
                    if (f.State != Friend.EState.RECEIVED_REQUEST && f.State != Friend.EState.SENT_REJECTION) {
                        friends.Add(f);
                    }
                }
            }
            // Id "0" sorts first, then lower numeric state, then higher XP. For example, with
            // equal states, a.XP 500 and b.XP 300 give -200, so a comes first.
            friends.Sort(delegate (Friend a, Friend b) {
                if (a.Id == "0") return -1;
                if (b.Id == "0") return 1;
                if ((int)a.State != (int)b.State) return (int)a.State - (int)b.State;
                return (int)(b.XP - a.XP);
            });
            return friends;
        }
        //----------------------------------------------------------------------
        public List<Friend> GetConfirmedFriends() {
            List<Friend> friends = new List<Friend>(m_Friends.Count);
            foreach (Friend f in m_Friends.Values) {
                if (f.State == Friend.EState.FRIEND) {
                    friends.Add(f);
                }
            }
            // All entries here are FRIEND, so the state comparison always ties and the order is id
            // "0" first, then XP descending.
            friends.Sort(delegate (Friend a, Friend b) {
                if (a.Id == "0") return -1;
                if (b.Id == "0") return 1;
                if ((int)a.State != (int)b.State) return (int)a.State - (int)b.State;
                return (int)(b.XP - a.XP);
            });
            return friends;
        }

        //----------------------------------------------------------------------
        public List<Friend> GetRequestingFriends() {
            // Incoming requests only, left unsorted in dictionary enumeration order.
            List<Friend> friends = new List<Friend>(8);
            foreach (Friend f in m_Friends.Values) {
                if (f.State == Friend.EState.RECEIVED_REQUEST) {
                    friends.Add(f);
                }
            }
            return friends;
        }

        //----------------------------------------------------------------------
        public void AddStubFriends() {
            // Ids "10" to "24" with XP from 2,500,000 (i = 10) to 6,000,000 (i = 24). Repeated
            // calls overwrite the same keys rather than adding more entries.
            for (int i = 10; i < 25; i++) {
                Friend dummyFriend = new Friend();
                dummyFriend.Id = i.ToString();
                dummyFriend.PictureUrl = "https://avatars.example/img/avatar/avatar_77.jpg";
                dummyFriend.Name = "DummyFriend" + i;
                dummyFriend.State = Friend.EState.FRIEND;
                dummyFriend.XP = i * 250000;
                m_Friends[dummyFriend.Id] = dummyFriend;
            }
        }
        //----------------------------------------------------------------------
    } // end of class
}
