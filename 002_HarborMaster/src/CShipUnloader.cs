/*
 * Unloads a docked ship as a resource producer that is started from an overhead button. Before
 * each run it derives the duration from the pier's stage efficiency and sets an efficiency factor
 * from the player's bonuses. When resources spawn, it may boost the cargo's resource type and add
 * a random collectable tied to the cargo location. Tourist and cargo ships differ in button
 * prefab, particle effect and collectable chance.
 */
using System;
using System.Collections.Generic;
using HarborMaster;
using UnityEngine;

public class CShipUnloader : CResourceProducer
{
	public CEntityShip ship
	{
		get
		{
			return this.m_Owner as CEntityShip;
		}
	}

	protected override void OnInit()
	{
		base.OnInit();
		// Assigned after base.OnInit, so it overrides the base's start mode. The overhead button
		// prefab depends on whether the ship is a tourist ship.
		this.m_startMode = CRProducerBase.EStartMode.INACTIVE;
		CEntityShip cEntityShip = this.m_Owner as CEntityShip;
		if (cEntityShip.shipType == CRTypes.EShipType.TOURIST)
		{
			this.SetReadyForProductionButton("shipReadyForUnloading", "OverheadUI/OverheadButtonShipUnloadingTourist");
		}
		else
		{
			this.SetReadyForProductionButton("shipReadyForUnloading", "OverheadUI/OverheadButtonShipUnloading");
		}
	}

	/// <summary>
	/// The "unload" particle exists only while the producer is RUNNING; tourist ships use their own
	/// effect.
	/// </summary>
	protected override void OnStateChanged(CRProducerBase.EState _stateLeft, CRProducerBase.EState _stateEntered)
	{
		base.OnStateChanged(_stateLeft, _stateEntered);
		CRProducerBase.EState arg_32_0 = _stateLeft;
		if (arg_32_0 == CRProducerBase.EState.RUNNING)
		{
			this.ship.Visual.RemoveParticle("unload");
		}
		arg_32_0 = _stateEntered;
		if (arg_32_0 == CRProducerBase.EState.RUNNING)
		{
			if (this.ship.shipType == CRTypes.EShipType.TOURIST)
			{
				this.ship.Visual.AddParticle("unload", "Effects/PAR_Unloading_Tourist", CVisual.EAttachPosition.PARTICLE_POSITION);
			}
			else
			{
				this.ship.Visual.AddParticle("unload", "Effects/PAR_Unloading", CVisual.EAttachPosition.PARTICLE_POSITION);
			}
		}
	}

	/// <summary>
	/// Only the "shipUnloading" button id starts production; any other id only reaches the base
	/// handler.
	/// </summary>
	public override void OnEntityOverheadButtonPressed(string _buttonId)
	{
		base.OnEntityOverheadButtonPressed(_buttonId);
		if (_buttonId == "shipUnloading")
		{
			this.TryStartProduction();
		}
	}

	/// <summary>
	/// Requires the ship to be at a pier. The duration is the description time scaled by the pier's
	/// stage efficiency and rounded: 600 s at efficiency 0.8 gives 480 s. Efficiency is 1 plus the
	/// tourist or industry factor, depending on ship type; other types stay at 1. An industry
	/// factor of 0.2 gives 1.2, halved to 0.6 for OTHER_PLAYER_REJECTED cargo. The logged bonus
	/// factor is the value before halving.
	/// </summary>
	protected override void PreStartProduction()
	{
		float val = base.Description.m_Time;
		CDralaviaDebug.Assert(this.ship.pier != null);
		CEntityDescriptionStationary stationaryDescription = this.ship.pier.DescriptionContainer.StationaryDescription;
		float stageEfficiency = stationaryDescription.GetStageEfficiency(this.ship.pier.CurrentStage);
		float bonusFactor = 1f;
		CRTypes.EShipType type = this.ship.DescriptionContainer.ShipDescription.type;
		if (type != CRTypes.EShipType.CARGO)
		{
			if (type == CRTypes.EShipType.TOURIST)
			{
				bonusFactor += CPlayerManager.Instance.TouristFactor;
			}
		}
		else
		{
			bonusFactor += CPlayerManager.Instance.IndustryFactor;
		}
		base.efficiency = bonusFactor;
		if (this.ship.cargo == CRTypes.EWorldLocation.OTHER_PLAYER_REJECTED)
		{
			base.efficiency *= 0.5f;
		}
		SRTimeSpan sRTimeSpan = new SRTimeSpan(Mathf.RoundToInt(val * stageEfficiency));
		CDralaviaDebug.Log(string.Concat(new object[]
		{
			"Unloading baseTime: ",
			val,
			" time efficiency: ",
			stageEfficiency,
			" unload bonus factor: ",
			bonusFactor,
			" total time: ",
			sRTimeSpan.SecondsTotal
		}));
		this.m_TimeSpan = sRTimeSpan;
		CAudioManager.Instance.Play("sfx_ing_ship_deload");
	}

	/// <summary>
	/// Runs only for a cargo location with a non-negative value. Cargo ships with a recorded travel
	/// start use the boost of the world at that start time. Each spawned resource of the boosted
	/// type is multiplied by CountryResourceBoostFactor and truncated, so 7 at a factor of 1.5
	/// becomes 10.
	/// </summary>
	protected override void OnResourcesSpawned(List<CResourceItemData> _resources)
	{
		CRTypes.EWorldLocation cargo = this.ship.cargo;
		if ((int)cargo > -1)
		{
			if (this.ship.shipType == CRTypes.EShipType.CARGO && this.ship.lastTravelStartTime != SRDateTime.Invalid)
			{
				float @float = CRStaticDataManager.Instance.GetFloat("CountryResourceBoostFactor");
				CWorld world = CWorldManager.Instance.GetWorld(this.ship.lastTravelStartTime);
				CRTypes.EResourceType resourceBoost = world.GetResourceBoost(cargo);
				for (int i = 0; i < _resources.Count; i++)
				{
					CResourceItemData cResourceItemData = _resources[i];
					if (cResourceItemData.type == resourceBoost)
					{
						cResourceItemData.amount = (int)(@float * (float)cResourceItemData.amount);
						CDralaviaDebug.Log(string.Concat(new object[]
						{
							"Unloading: Resource ",
							cResourceItemData.type,
							" got a boost to ",
							cResourceItemData.amount
						}));
					}
				}
			}
			float collectionItemChance = 0f;
			if (this.ship.shipType == CRTypes.EShipType.CARGO)
			{
				collectionItemChance = CRStaticDataManager.Instance.GetFloat("CollectionItemChanceCargoShip");
			}
			else
			{
				collectionItemChance = CRStaticDataManager.Instance.GetFloat("CollectionItemChanceTouristShip");
			}
			// Random.value lies between 0 and 1, so a chance of 0.25 adds a collectable on about a
			// quarter of unloads.
			if (UnityEngine.Random.value <= collectionItemChance)
			{
				CResourceItemData cResourceItemData2 = this.CreateLocationSpecificCollectionItem(cargo);
				CDralaviaDebug.Log("Adding collection item to unloading resources: " + cResourceItemData2.subResourceType);
				_resources.Add(cResourceItemData2);
			}
		}
	}

	/// <summary>
	/// Picks one item id uniformly from the location's item list and marks it as discovered there.
	/// Returns it as a single COLLECTABLE whose subtype is that id.
	/// </summary>
	private CResourceItemData CreateLocationSpecificCollectionItem(CRTypes.EWorldLocation location)
	{
		CWorldLocationDescription worldLocationDesc = CRStaticDataManager.Instance.GetWorldLocationDesc(location);
		int index = UnityEngine.Random.Range(0, worldLocationDesc.items.Count);
		int itemId = worldLocationDesc.items[index];
		CResourceItemData cResourceItemData = new CResourceItemData(CRTypes.EResourceType.COLLECTABLE, 1);
		cResourceItemData.subResourceType = itemId;
		CWorldManager.Instance.SetItemDiscoveredAtLocation(location, itemId);
		return cResourceItemData;
	}
}
