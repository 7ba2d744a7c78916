/*
 * Validates server game data and reacts to failed service responses. The consistency check parses
 * a copy of a game JSON and cross-checks its KPI list against the building, ship, garage and
 * harbor arrays, throwing on the first mismatch; two private linear-scan lookups do the matching.
 * The error path turns any response into an error response, may escalate its level by error code,
 * disables the service manager at fatal levels, logs the error, and for critical levels queues a
 * dialog whose callbacks reload the game, open the store URL or request user info again. A
 * separate helper queues escaped error text in the HTTP log manager.
 */
using Dralavia;
using Dralavia.Logging;
using SimpleJSON;
using System;
using UnityEngine;

namespace HarborMaster
{
	public static class CGameServiceHelper
	{
		public static void EnsureUpdateGameDataConsistency(JSONNode _node)
		{
			// Works on a reparsed copy, so the caller's node is never changed. Every exception
			// still carries the original _node.
			JSONNode game = JSON.Parse(_node.ToString());
			// Each KPI entry has its type under "t" and its data under "d". The value at "d"."u"
			// is the entity id that all the lookups use.
			for (int i = 0; i < game["k"].Count; i++)
			{
				JSONNode kpi = game["k"][i];
				if (kpi["t"].AsInt == 4)
				{
					// A type 4 KPI needs a matching building in "b", unless a BUILDING_DESTROYED
					// KPI exists for the same id.
					int entityId = kpi["d"]["u"].AsInt;
					if (CGameServiceHelper.EnsureHasKPIEntry(game["k"], entityId, KPI.EKPIType.BUILDING_DESTROYED) == null)
					{
						JSONNode entityNode = CGameServiceHelper.EnsureHasEntityInGameNode(game["b"], entityId);
						if (entityNode == null)
						{
							throw new GameDataConsistencyException("There is a BUILDING_CONSTRUCTED but no building node for " + entityId, _node);
						}
					}
				}
				else if (kpi["t"].AsInt == 6)
				{
					int entityId = kpi["d"]["u"].AsInt;
					if (CGameServiceHelper.EnsureHasKPIEntry(game["k"], entityId, KPI.EKPIType.BUILDING_DESTROYED) == null)
					{
						JSONNode entityNode = CGameServiceHelper.EnsureHasEntityInGameNode(game["b"], entityId);
						if (entityNode == null)
						{
							throw new GameDataConsistencyException("There is a BUILDING_UPGRADED kpi but no building node for " + entityId, _node);
						}
						// The building's current stage in "s" must equal the stage recorded in the
						// KPI data.
						int buildingStage = entityNode["s"].AsInt;
						int kpiStage = kpi["d"]["s"].AsInt;
						if (buildingStage != kpiStage)
						{
							throw new GameDataConsistencyException(string.Concat(new object[]
							{
								"The building's stage ",
								buildingStage,
								" does not match the stage ",
								kpiStage,
								" given in the kpi for entity ",
								entityId
							}), _node);
						}
						// For entity 0, the harbor level at "h"[0]."lv" must be one below the
						// building stage; for example, stage 3 requires level 2.
						if (entityId == 0 && game["h"][0]["lv"].AsInt != buildingStage - 1)
						{
							throw new GameDataConsistencyException(string.Concat(new object[]
							{
								"The updated harbormaster office's stage ",
								buildingStage,
								" does not match the harbordata stage ",
								game["h"][0]["lv"].AsInt
							}), _node);
						}
					}
				}
				else if (kpi["t"].AsInt == 16)
				{
					int entityId = kpi["d"]["u"].AsInt;
					// A ship in "s" is required only when there is neither a SHIP_DESTROYED nor a
					// TEMPORARY_SHIP_REMOVED KPI for the id.
					if (CGameServiceHelper.EnsureHasKPIEntry(game["k"], entityId, KPI.EKPIType.SHIP_DESTROYED) == null && CGameServiceHelper.EnsureHasKPIEntry(game["k"], entityId, KPI.EKPIType.TEMPORARY_SHIP_REMOVED) == null)
					{
						JSONNode entityNode = CGameServiceHelper.EnsureHasEntityInGameNode(game["s"], entityId);
						if (entityNode == null)
						{
							throw new GameDataConsistencyException("There is a SHIP_CONSTRUCTION_COMPLETED or TEMPORARY_SHIP_ADDED kpi but no ship node for " + entityId, _node);
						}
					}
				}
				else if (kpi["t"].AsInt == 17)
				{
					int entityId = kpi["d"]["u"].AsInt;
					if (CGameServiceHelper.EnsureHasKPIEntry(game["k"], entityId, KPI.EKPIType.SHIP_DESTROYED) == null && CGameServiceHelper.EnsureHasKPIEntry(game["k"], entityId, KPI.EKPIType.TEMPORARY_SHIP_REMOVED) == null)
					{
						JSONNode entityNode = CGameServiceHelper.EnsureHasEntityInGameNode(game["s"], entityId);
						if (entityNode == null)
						{
							throw new GameDataConsistencyException("There is a SHIP_CONSTRUCTION_COMPLETED or TEMPORARY_SHIP_ADDED kpi but no ship node for " + entityId, _node);
						}
					}
				}
				else if (kpi["t"].AsInt == 18)
				{
					int entityId = kpi["d"]["u"].AsInt;
					// The garage entry in "g" is required unconditionally, with no removal-style
					// exemption.
					JSONNode entityNode = CGameServiceHelper.EnsureHasEntityInGameNode(game["g"], entityId);
					if (entityNode == null)
					{
						throw new GameDataConsistencyException("There is a GARAGE_ENTRY_ADDED kpi but no garage entry node for " + entityId, _node);
					}
				}
				else if (kpi["t"].AsInt == 20)
				{
					int entityTypeId = kpi["d"]["id"].AsInt;
					int entityId = kpi["d"]["u"].AsInt;
					JSONNode entityNode = null;
					// The KPI's type id under "id" decides whether the entity is looked up among
					// the ships or among the buildings.
					if (CRTypes.GetEntityTypeFromId(entityTypeId) == CRTypes.EEntityIdMask.SHIP)
					{
						entityNode = CGameServiceHelper.EnsureHasEntityInGameNode(game["s"], entityId);
					}
					else
					{
						entityNode = CGameServiceHelper.EnsureHasEntityInGameNode(game["b"], entityId);
					}
					if (entityNode == null)
					{
						throw new GameDataConsistencyException("There is a ENTITY_ADDED_FROM_GARAGE kpi but no entity node for " + entityId, _node);
					}
				}
			}
			// Reverse check: an "i" of -1 marks a building or ship that must have a KPI accounting
			// for its removal.
			for (int j = 0; j < game["b"].Count; j++)
			{
				JSONNode building = game["b"][j];
				if (building["i"].AsInt == -1)
				{
					int entityId = building["u"].AsInt;
					if (CGameServiceHelper.EnsureHasKPIEntry(game["k"], entityId, KPI.EKPIType.BUILDING_DESTROYED) == null && CGameServiceHelper.EnsureHasKPIEntry(game["k"], entityId, KPI.EKPIType.RESOURCE_HARVESTED) == null && CGameServiceHelper.EnsureHasKPIEntry(game["k"], entityId, KPI.EKPIType.ENTITY_PUT_INTO_GARAGE) == null)
					{
						throw new GameDataConsistencyException("There is a destroyed building but no BUILDING_DESTROYED or RESOURCE_HARVESTED or ENTITY_PUT_INTO_GARAGE kpi for " + entityId, _node);
					}
				}
			}
			for (int k = 0; k < game["s"].Count; k++)
			{
				JSONNode ship = game["s"][k];
				if (ship["i"].AsInt == -1)
				{
					int entityId = ship["u"].AsInt;
					if (CGameServiceHelper.EnsureHasKPIEntry(game["k"], entityId, KPI.EKPIType.SHIP_DESTROYED) == null && CGameServiceHelper.EnsureHasKPIEntry(game["k"], entityId, KPI.EKPIType.TEMPORARY_SHIP_REMOVED) == null)
					{
						throw new GameDataConsistencyException("There is a destroyed ship but no SHIP_DESTROYED or TEMPORARY_SHIP_REMOVED kpi for " + entityId, _node);
					}
				}
			}
		}

		/// <summary>
		/// Returns the first KPI whose type and entity id both match, or null. It is a linear scan
		/// called inside the KPI loop, so the cost of the whole check grows with the square of the
		/// KPI count.
		/// </summary>
		private static JSONNode EnsureHasKPIEntry(JSONNode _kpis, int _entityId, KPI.EKPIType _kpiType)
		{
			for (int i = 0; i < _kpis.Count; i++)
			{
				if (_kpis[i]["t"].AsInt == (int)_kpiType && _kpis[i]["d"]["u"].AsInt == _entityId)
				{
					return _kpis[i];
				}
			}
			return null;
		}

		/// <summary>
		/// Works like the overload below, but the entry's "t" must also equal the factory type id
		/// of the given type.
		/// </summary>
		private static JSONNode EnsureHasEntityInGameNode(JSONNode _root_item, int _entityId, Type _entityType)
		{
			int typeId = CEntityFactory.GetTypeId(_entityType);
			for (int i = 0; i < _root_item.Count; i++)
			{
				if (_root_item[i]["u"].AsInt == _entityId && _root_item[i]["t"].AsInt == typeId)
				{
					return _root_item[i];
				}
			}
			return null;
		}

		/// <summary>
		/// Matches on "u" alone and returns the first hit, or null when the array is empty or
		/// nothing matches.
		/// </summary>
		private static JSONNode EnsureHasEntityInGameNode(JSONNode _root_item, int _entityId)
		{
			for (int i = 0; i < _root_item.Count; i++)
			{
				if (_root_item[i]["u"].AsInt == _entityId)
				{
					return _root_item[i];
				}
			}
			return null;
		}

		public static void HandleErrorResponse(EGameServiceErrorLevel _level, CAsyncResponse _response)
		{
			// -1 means there is no extra localized text, and ReportErrorResponse skips the lookup
			// for it.
			CGameServiceHelper.HandleErrorResponse(_level, _response, -1);
		}

		public static CErrorResponse ConvertToErrorResponse(CAsyncResponse _response)
		{
			// Anything that is not a CErrorResponse, null included, becomes a new error response
			// with code -70 and the response in its text. Callers therefore always have an error
			// code to branch on.
			CErrorResponse errorResponse = _response as CErrorResponse;
			if (errorResponse == null)
			{
				errorResponse = new CErrorResponse(-70);
				errorResponse.errorText = "Unexpected response: " + _response;
			}
			return errorResponse;
		}

		public static void HandleErrorResponse(EGameServiceErrorLevel _level, CAsyncResponse _response, int _additionalInfoLocaId)
		{
			CErrorResponse errorResponse = CGameServiceHelper.ConvertToErrorResponse(_response);
			// Code -6 disables the service and shows a purchase dialog instead of the normal
			// report, then returns.
			if (errorResponse.errorCode == -6)
			{
				if (CGameServiceManager.Instance != null)
				{
					CGameServiceManager.Instance.state = EGameServiceState.DISABLED;
				}
				CLogicManager.Instance.AddLogicExclusive<CPurchaseDoneDialog>(new CPurchaseDoneDialogParams("PurchaseDoneReLogin", 10000, 11306, CRDialogIds.OK_BUTTON_LOCA_ID));
				return;
			}
			// These codes force FATAL, and -31 forces RELOGIN, whatever level was passed in.
			if (errorResponse.errorCode == -5 || errorResponse.errorCode == -2 || errorResponse.errorCode == -8 || errorResponse.errorCode == -9 || errorResponse.errorCode == -7 || errorResponse.errorCode == -30 || errorResponse.errorCode == -32 || errorResponse.errorCode == -33)
			{
				_level = EGameServiceErrorLevel.FATAL;
			}
			else if (errorResponse.errorCode == -31)
			{
				_level = EGameServiceErrorLevel.RELOGIN;
			}
			// At FATAL, or any level ordered above it, the service manager (if present) is
			// disabled before the report runs.
			if (_level >= EGameServiceErrorLevel.FATAL && CGameServiceManager.Instance != null)
			{
				CGameServiceManager.Instance.state = EGameServiceState.DISABLED;
			}
			CGameServiceHelper.ReportErrorResponse(_level, errorResponse, _additionalInfoLocaId);
		}

		public static void ReportErrorResponse(EGameServiceErrorLevel _level, CAsyncResponse _response, int _additionalInfoLocaId)
		{
			CErrorResponse errorResponse = CGameServiceHelper.ConvertToErrorResponse(_response);
			string additionalInfo = null;
			// Localized text is fetched only when a loca id was given. In the default dialog
			// branch it replaces the code's own description.
			if (_additionalInfoLocaId != -1)
			{
				additionalInfo = CSingleton<CDralaviaLocaManager>.GetInstance().Get(_additionalInfoLocaId);
			}
			// Every level is logged, but only CRITICAL and above also show a dialog.
			CDralaviaDebug.LogError(string.Concat(new object[]
			{
				"Service error: Error Level: ",
				_level,
				" ErrorResponse: ",
				errorResponse.ToString(),
				" AdditionalInfo: ",
				additionalInfo
			}));
			if (_level >= EGameServiceErrorLevel.CRITICAL)
			{
				CRDialogIds dialogIds = new CRDialogIds("ServiceErrorReportDialog");
				// FATAL and RELOGIN dialogs cannot be exited or closed with OK; their result
				// callback decides what happens next.
				if (_level == EGameServiceErrorLevel.FATAL)
				{
					dialogIds.bAllowExit = false;
					dialogIds.bCloseOnOk = false;
					dialogIds.delegateDialogResult += new Action<CRDialogResult>(CGameServiceHelper.OnFatalError);
				}
				else if (_level == EGameServiceErrorLevel.RELOGIN)
				{
					dialogIds.bAllowExit = false;
					dialogIds.bCloseOnOk = false;
					dialogIds.delegateDialogResult += new Action<CRDialogResult>(CGameServiceHelper.OnReloginError);
				}
				// The code is stored on the dialog so that OnFatalError can read it back from the
				// result.
				dialogIds.userdata = errorResponse.errorCode;
				int errorCode = errorResponse.errorCode;
				// Codes -33, -32 and -30 use title 10000, each with its own fixed description.
				// Codes -52 and -53 format their description with the response's errorText. All
				// other codes use title 11200 with the extra text or the code's localized text,
				// followed by a line formatted with the code.
				if (errorCode != -33)
				{
					if (errorCode != -32)
					{
						if (errorCode != -30)
						{
							if (errorCode != -53 && errorCode != -52)
							{
								dialogIds.TitleLocaId = 11200;
								if (additionalInfo == null)
								{
									dialogIds.DescriptionText = CSingleton<CDralaviaLocaManager>.GetInstance().Get(errorResponse.GetErrorCodeLocaId());
								}
								else
								{
									dialogIds.DescriptionText = additionalInfo;
								}
								dialogIds.DescriptionText = dialogIds.DescriptionText + "\n" + CSingleton<CDralaviaLocaManager>.GetInstance().Get(11202, errorResponse.errorCode);
							}
							else
							{
								dialogIds.TitleLocaId = 11200;
								dialogIds.DescriptionText = CSingleton<CDralaviaLocaManager>.GetInstance().Get(errorResponse.GetErrorCodeLocaId(), errorResponse.errorText);
							}
						}
						else
						{
							dialogIds.TitleLocaId = 10000;
							dialogIds.DescriptionLocaId = 11330;
						}
					}
					else
					{
						dialogIds.TitleLocaId = 10000;
						dialogIds.DescriptionLocaId = 11332;
					}
				}
				else
				{
					dialogIds.TitleLocaId = 10000;
					dialogIds.DescriptionLocaId = 11333;
				}
				CLogicManager.Instance.AddLogicExclusive<CDialog>(dialogIds);
			}
		}

		private static void OnFatalError(CRDialogResult _dr)
		{
			// Unboxes the code stored in userdata, so that value must be an int.
			int userdata = (int)_dr.m_DialogIds.userdata;
			int errorCode = userdata;
			// -33 opens the store URL instead of reloading the game.
			if (errorCode == -33)
			{
				CExternalInterfaceManager.Instance.OpenUrl(CRGlobals.STORE_URL);
				return;
			}
			CExternalInterfaceManager.Instance.ReloadGame();
		}

		private static void OnReloginError(CRDialogResult _dr)
		{
			// Ignores the dialog result and starts the user info request again.
			CLoadupManager.Instance.PerformRequestUserInfo();
		}

		public static void HTTPLogError(string _errorText, bool _doPushInstantly)
		{
			// Without a log manager the call does nothing, and the error text is dropped.
			if (CHTTPLogManager.Instance != null)
			{
				CHTTPLogEntry logEntry = new CHTTPLogEntry();
				logEntry.timestamp = SRDateTime.Now().Seconds;
				logEntry.AddLogData("ver", CRGlobals.BUILD_ID);
				// User id and name are added only when the user info manager exists.
				if (CUserInfoManager.Instance != null)
				{
					logEntry.AddLogData("unr", CUserInfoManager.Instance.userId);
					logEntry.AddLogData("name", CUserInfoManager.Instance.userName);
				}
				// The message is URL-escaped before it is stored in the entry.
				logEntry.AddLogData("m", WWW.EscapeURL(_errorText));
				CHTTPLogManager.Instance.AddLogEntry(logEntry);
				// Pushes right away only when asked to; otherwise the entry is only added to the
				// manager.
				if (_doPushInstantly)
				{
					CHTTPLogManager.Instance.PushLogEntries();
				}
			}
		}
	}
}
