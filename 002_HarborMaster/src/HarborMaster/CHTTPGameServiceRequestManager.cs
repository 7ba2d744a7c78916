/*
 * Tracks pending WWW downloads and calls back each one when it finishes. CreateRequest stores a
 * request under a new serial id in both a list and a dictionary. Each update first purges requests
 * queued for deletion, then runs the callback of every finished request and queues it.
 * RemoveRequest disposes the download and queues it too, so entries leave the collections only at
 * the start of the next update, never inside the loop. Instance is set while the manager is added
 * and reset to null on removal.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using Dralavia;
using Dralavia.Plugins.Alvario;

using SimpleJSON;

using HarborMaster.GameService.Implementations.HTTP;


namespace HarborMaster
{
    internal sealed class CHTTPGameServiceRequestManager : CDralaviaManagerBase
    {
        private static CHTTPGameServiceRequestManager mInstance = null;

        public sealed class SRequest
        {
            /// <summary>
            /// Shared counter; post-increment hands out ids 0, 1, 2 in creation order.
            /// </summary>
            static public Int64 nSerial = 0;

            public Int64 nUID;
            public WWW www = null;
            public OnRequestResponeDelegate callback;

            public SRequest(WWW _www, OnRequestResponeDelegate _callback)
            {
                nUID = nSerial++;
                www = _www;
                callback = _callback;
            }
        }

        private List<SRequest> mRequests = new List<SRequest>();
        /// <summary>
        /// Id lookup used by RemoveRequest, kept in step with mRequests by the purge.
        /// </summary>
        private Dictionary<Int64, SRequest> mDictionary = new Dictionary<long, SRequest>();

        private List<SRequest> mDeleteList = new List<SRequest>();

        public static CHTTPGameServiceRequestManager Instance
        {
            get
            {
                return mInstance;
            }
        }

        protected override void OnAddManager()
        {
            base.OnAddManager();

            mInstance = this;

            CDralaviaDebug.Log("Initializing CHTTPGameServiceRequestManager: ");
        }

        protected override void OnRemoveManager()
        {
            mInstance = null;

            base.OnRemoveManager();
        }

        public Int64 CreateRequest(WWW _www, OnRequestResponeDelegate _callback)
        {
            SRequest req = new SRequest(_www, _callback);
            this.mRequests.Add(req);
            this.mDictionary[req.nUID] = req;
            return req.nUID;
        }

        public void RemoveRequest(Int64 _uid)
        {
            SRequest req = null;
            // Unknown or already purged ids leave req null and are ignored.
            this.mDictionary.TryGetValue(_uid, out req);
            if(req != null)
            {
                req.www.Dispose();
                this.mDeleteList.Add(req);
            }
        }

        protected override void OnUpdateManager(Single _timeElapsed)
        {
            base.OnUpdateManager(_timeElapsed);

            // remove any marked for removal
            RemoveOutdatedUIDs();

            for (int i = 0; i < mRequests.Count; ++i)
            {
                SRequest request = mRequests[i];
                if (request.www.isDone)
                {
                    mDeleteList.Add(request);
                    // Queued before the callback runs; the next update purges it before its loop,
                    // so a finished request is called back once.
                    request.callback(request.www);
                }
            }
        }

        void RemoveOutdatedUIDs()
        {
            for (Int32 i = 0; i < mDeleteList.Count; ++i)
            {
                SRequest request = mDeleteList[i];
                // Drops the reference to the handler before the request leaves both collections.
                request.callback = null;
                mRequests.Remove(request);
                mDictionary.Remove(request.nUID);
            }
            mDeleteList.Clear();
        }
    }
}
