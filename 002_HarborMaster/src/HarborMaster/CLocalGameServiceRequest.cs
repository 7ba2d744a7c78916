/*
 * Answers game-service calls from the CLocalGameService's database instead of a remote backend.
 * SignIn returns the stored game with fixed timing values, UpdateGameData merges the sent changes
 * into the database, KeepAlive reports the current time and RequestForeignHarbor returns the visit
 * game. Every reply goes through Pachin, which hands DispatchResponse to CTweenUtils.CallDelayed.
 */
using System;

namespace HarborMaster
{
    using Holoville.HOTween;

    using UnityEngine;

    public class CLocalGameServiceRequest : CAsyncRequest, IGameServiceRequest
    {
        private CLocalGameService m_Service;

        public CLocalGameServiceRequest(CLocalGameService _service)
        {
            m_Service = _service;
        }
	
		//=========================================================================================================================================================
		public void SignIn()
		{
			CDralaviaDebug.Log("CLocalGameServiceRequest: SignIn");

			var response = new CSignInResponse();
			
			response.data.keepAliveInterval = 47;
			response.data.syncInterval = 5;
			// The -1 values mark no earlier request, login, update or bonus claim; a caller
			// testing timeLastLogin > -1 therefore sees a player who has not logged in before.
			response.data.timeLastRequest = -1;
			response.data.timeLastLogin = -1;
			response.data.timeLastUpdate = -1;
			response.data.dailyLoginBonusLevel = 0;
			response.data.timeLastDailyLoginBonusClaimed = -1;
			response.data.timeRegistered = 1223354;
			// Whole seconds from SRDateTime.ReferenceDate to the current UTC time, truncated to
			// int.
			response.data.serverTime = (int) (System.DateTime.UtcNow.Subtract(SRDateTime.ReferenceDate).TotalSeconds);
			// The game loaded or built in CLocalGameDataBase.Init, with all syncs applied to it
			// since.
			response.data.game = m_Service.dataBase.game;

			Pachin(response);
		}

        //=========================================================================================================================================================
        public void UpdateGameData(SimpleJSON.JSONNode _data)
        {
            CDralaviaDebug.Log("CLocalGameServiceRequest: UpdateGameData: " + _data);
            // The entries under "d", "h" and "x" each carry one object, so only element 0 goes to
            // the single-object syncs; the remaining keys pass their whole array, one record per
            // entity. Missing keys are skipped, and the reply is COkResponse whatever was applied.
            if (_data["d"][0] != null) m_Service.dataBase.SyncPlayerData(_data["d"][0]);
            if (_data["h"][0] != null) m_Service.dataBase.SyncHarborData(_data["h"][0]);
            if (_data["x"][0] != null) m_Service.dataBase.SyncPreferencesData(_data["x"][0]);
            if (_data["b"] != null) m_Service.dataBase.SyncStationaryData(_data["b"]);
            if (_data["s"] != null) m_Service.dataBase.SyncShipData(_data["s"]);
            if (_data["p"] != null) m_Service.dataBase.SyncProducerData(_data["p"]);
            if (_data["q"] != null) m_Service.dataBase.SyncQuestData(_data["q"]);
            if (_data["i"] != null) m_Service.dataBase.SyncInventoryData(_data["i"]);
            if (_data["w"] != null) m_Service.dataBase.SyncWorldLocationProgress(_data["w"]);
            if (_data["g"] != null) m_Service.dataBase.SyncGarageData(_data["g"]);
			if (_data["a"] != null) m_Service.dataBase.SyncAchievementData(_data["a"]);

            var response = new COkResponse();
            Pachin(response);
        }

        //=========================================================================================================================================================
        public void KeepAlive()
        {
            var response = new CKeepAliveResponse();
            var data = response.data;
            // Takes its time from SRDateTime.Now().Seconds, while SignIn computes serverTime from
            // the reference date.
            data.serverTime = SRDateTime.Now().Seconds;
            Pachin(response);
        }

        //=========================================================================================================================================================
        public void RequestForeignHarbor(SimpleJSON.JSONNode _data)
        {
            var response = new CForeignHarborResponse();
            // Every visit receives this same game, built from static data set 1 during Init.
            response.data.game = m_Service.dataBase.dummyGameForVisit;
            Pachin(response);
        }

        //=========================================================================================================================================================
        protected override void ReleaseResources()
        {
        }

        private void Pachin(CAsyncResponse _response)
        {
            // The response reaches its handlers through CTweenUtils.CallDelayed rather than
            // through a direct DispatchResponse call inside the request method.
            CTweenUtils.CallDelayed(() => DispatchResponse(_response));
        }
    }
}
