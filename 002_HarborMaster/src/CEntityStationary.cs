/*
 * A building entity that fills a rectangle of grid cells, possibly flipped, with a visual made
 * from the prefab of its current stage. FromDescription builds that visual under the shared
 * EntityRootObject, so the stage and the root object must be set first. OnInit needs that visual,
 * because it moves it to the tile and claims the cells through PlaceOnGrid. Save data passes
 * through Serialize and OnDeSerialize. Production start and harbor-value totals read the stage
 * efficiency, and producer notifications read the temporary grid position kept beside the
 * committed one.
 */
using System;
using System.Collections.Generic;
using HarborMaster;
using UnityEngine;

public class CEntityStationary : CEntity
{
	/// <summary>
	/// New entities start dirty; OnDeSerialize clears the flag for entities rebuilt from save data.
	/// </summary>
	public CEntityStationary ()
	{
		dirty = true;
	}

	/// <summary>
	/// Shared by all instances: FromDescription parents each new visual to this object's transform,
	/// so it must be set before any entity is built.
	/// </summary>
	public static GameObject EntityRootObject {
		get {
			return m_EntityRootObject;
		}
		set {
			m_EntityRootObject = value;
		}
	}

	public bool Flipped {
		get {
			return this.m_bFlipped;
		}
	}

	public int CurrentStage {
		get {
			return this.m_CurrentStage;
		}
	}

	public CVisualStationary VisualStationary {
		get {
			return this.m_Visual as CVisualStationary;
		}
		set {
			this.m_Visual = value;
		}
	}

	/// <summary>
	/// Falls back to zero without a stationary visual, so the footprint loops in PlaceOnGrid and
	/// RemoveFromGrid then run no iterations.
	/// </summary>
	public Vector2 Size {
		get {
			CVisualStationary visualStationary = this.m_Visual as CVisualStationary;

			if (visualStationary != null) {
				return visualStationary.Size;
			}

			return Vector2.zero;
		}
	}

	/// <summary>
	/// Committing a position also resets the temporary one; only SnapToGrid and the TempGridPos
	/// setter let the two differ.
	/// </summary>
	public override SGridPos GridPosition {
		set {
			base.GridPosition = value;
			this.m_TempGridPos = value;
		}
	}

	public SGridPos TempGridPos {
		get {
			return this.m_TempGridPos;
		}
		set {
			this.m_TempGridPos = value;
		}
	}

	/// <summary>
	/// Moves only the visual and the temporary position; grid cells stay with the committed
	/// position until PlaceOnGrid runs.
	/// </summary>
	public void SnapToGrid (tk2dTileMap _TileMap, SGridPos _Pos)
	{
		CVisualStationary visualStationary = this.VisualStationary;

		if (visualStationary != null) {
			visualStationary.SnapToGrid (_TileMap, _Pos);
			this.TempGridPos = _Pos;
		}
	}

	public override void FromDescription (CEntityDescriptionContainer _Description)
	{
		base.FromDescription (_Description);
		CEntityDescriptionStationary stationaryDescription = this.m_DescriptionContainer.StationaryDescription;

		CDralaviaDebug.Assert (stationaryDescription != null, "entity description is not a stationary description");

		// Only a valid stage index gets a visual: with 3 stages, stage 3 creates none and m_Visual
		// is left as it was.
		if (this.m_CurrentStage < stationaryDescription.m_Stages.Length) {
			this.m_Visual = CEntityFactory.Instance.CreateBuildingVisual (stationaryDescription.m_Stages [this.m_CurrentStage].m_PrefabName);
			this.m_Visual.entity = this;
			this.m_Visual.transform.parent = EntityRootObject.transform;
		}
	}

	/// <summary>
	/// Producers are given TempGridPos, not the committed GridPosition.
	/// </summary>
	public virtual void OnPosChanged ()
	{
		this.ForEachProducer (this._OnPosChanged);
	}

	public void _OnPosChanged (CRProducerBase _Producer)
	{
		_Producer.OnPosChanged (this.TempGridPos);
	}

	public virtual void OnVisualsChanged ()
	{
		this.ForEachProducer (this._OnVisualsChanged);
	}

	public void _OnVisualsChanged (CRProducerBase _Producer)
	{
		_Producer.OnVisualsChanged ();
	}

	protected override void OnInit ()
	{
		base.OnInit ();

		// The visual is placed from the committed m_GridPosition before the cells are claimed; a
		// failed placement is only logged, and the entity stays without grid cells.
		this.VisualStationary.GridPosition = this.m_GridPosition;
		this.VisualStationary.transform.position = CTerrain.TileMap.GetTileCenterPosition (this.m_GridPosition.x, this.m_GridPosition.y);

		if (this.Grid != null) {
			if (this.Grid.EntityGrid != null) {
				if (!this.PlaceOnGrid (this.Grid, this.GridPosition, this.m_bFlipped)) {
					CDralaviaDebug.LogWarning ("Entity " + this.ToString () + " was in savegame which can not be placed! Very bad, should NEVER happen!!!");
				}
			}
		}
	}

	public bool IsUpgradable ()
	{
		CEntityDescriptionStationary stationaryDescription = this.m_DescriptionContainer.StationaryDescription;

		// Asks about the next stage, so an entity at stage 0 checks stage 1.
		return stationaryDescription.IsUpgradable (this.CurrentStage + 1);
	}

	public bool IsPremium ()
	{
		CEntityDescriptionStationary stationaryDescription = this.m_DescriptionContainer.StationaryDescription;
		return stationaryDescription.IsPremium;
	}

	public bool TryStartResourceProduction ()
	{	
		CResourceProducer producer = null;

		if (isResidingOnForeignHarbor) {
			producer = GetProducer<CForeignHarborProducer> ();
		} else {
			producer = GetProducer<CResourceProducer> ();
		}

		if (producer == null) {
			return false;
		}
		// A producer that is not ready shows localized error text 30000 and reports false without
		// starting.
		if (!producer.IsReadyForProduction) {
			CMessageHUD.currentInstance.DisplayMessage (CDralaviaLocaManager.GetInstance ().Get (30000), MessageHUDBehaviour.ERROR);
			return false;
		}
		CEntityDescriptionStationary descriptionStationary = this.DescriptionContainer.StationaryDescription;
		// Efficiency is read from the current stage on every start, so a stage change takes effect
		// at the next production.
		producer.efficiency = descriptionStationary.GetStageEfficiency (this.m_CurrentStage);
		return producer.TryStartProduction ();
	}

	public bool IsResourceProducer ()
	{
		CResourceProducer cResourceProducer = base.GetProducerOrNull<CResourceProducer> ();
		return cResourceProducer != null;
	}

	public bool IsProducingResources ()
	{
		CResourceProducer cResourceProducer = base.GetProducerOrNull<CResourceProducer> ();
		if (cResourceProducer != null) {
			if (cResourceProducer.IsRunning) {
				return true;
			}
		}
		return false;
	}

	public void PlaySelectionAnimation ()
	{
		if (this.m_SelectionAnimation != null) {
			this.m_SelectionAnimation.Play ();
		}
	}

	public void FlipSprite ()
	{
		if (null != this.VisualStationary) {
			this.VisualStationary.Flip ();
		}
	}

	public void RemoveFromGrid (CGrid _Grid)
	{
		if (base.Terrain == null) {
			CDralaviaDebug.LogWarning ("RemoveFromGrid: Terrain == null.");
		} else {
			// Sizes are rounded, so 2.6 becomes 3 cells. When flipped the offsets swap, and a 3x1
			// footprint covers (0,0),(0,1),(0,2) instead of (0,0),(1,0),(2,0).
			Vector2 size = this.Size;
			int width = Mathf.RoundToInt (size.x);
			int height = Mathf.RoundToInt (this.Size.y);

			for (int i = 0; i < width; i++) {
				for (int j = 0; j < height; j++) {
					int x = (!this.m_bFlipped) ? i : j;
					int y = (!this.m_bFlipped) ? j : i;
					SGridPos gridPos = this.GridPosition.GetRelativePosition (x, y);

					// Only cells that still hold this entity are cleared, together with their
					// Building and AlwaysWalkable flags; on a mismatch the cell is logged and left
					// as it is.
					if (_Grid.EntityGrid [gridPos.x, gridPos.y] == this) {
						_Grid.EntityGrid [gridPos.x, gridPos.y] = null;
						_Grid.RemoveTileFlag (gridPos.x, gridPos.y, CGrid.EMapFlags.AlwaysWalkable | CGrid.EMapFlags.Building);
					} else {
						CDralaviaDebug.LogError ("Inconsistency: Trying to remove " + this.ToStringDetailed () + " from [" + gridPos.x + "," + gridPos.y + "] but it was not placed there!");
					}
				}
			}

			for (int k = 0; k < this.VisualStationary.GetNumVisitPoints (); k++) {
				SGridPos visitPoint = this.VisualStationary.GetVisitPoint (k, this.GridPosition, this.m_bFlipped);
				_Grid.UnregisterVisitPoint (visitPoint.x, visitPoint.y, this);
			}
		}
	}

	public bool PlaceOnGrid (CGrid _Grid, SGridPos _GridPos, bool _flipped)
	{
		CVisualStationary visualStationary = this.VisualStationary;
		CDralaviaDebug.Assert (visualStationary != null);
		Vector2 size = this.Size;
		int width = Mathf.RoundToInt (size.x);
		int height = Mathf.RoundToInt (this.Size.y);

		// This first pass only checks: any occupied cell returns false before anything is written,
		// so placement is all or nothing.
		for (int i = 0; i < width; i++) {
			for (int j = 0; j < height; j++) {
				int x = (!_flipped) ? i : j;
				int y = (!_flipped) ? j : i;
				SGridPos gridPos = _GridPos.GetRelativePosition (x, y);

				if (_Grid.EntityGrid [gridPos.x, gridPos.y] != null) {
					CDralaviaDebug.LogWarning (string.Concat (new object[] {
						"Cannot place ",
						this.ToStringDetailed (),
						" on tile [",
						gridPos.x,
						",",
						gridPos.y,
						"]: GridPos locked by: ",
						_Grid.EntityGrid [gridPos.x, gridPos.y].ToStringDetailed ()
					}));

					return false;
				}
			}
		}

		for (int k = 0; k < width; k++) {
			for (int l = 0; l < height; l++) {
				int x2 = (!_flipped) ? k : l;
				int y2 = (!_flipped) ? l : k;
				SGridPos gridPos2 = _GridPos.GetRelativePosition (x2, y2);
				_Grid.EntityGrid [gridPos2.x, gridPos2.y] = this;
				// Keeps only the bit with value 4 of the visual's flags for this cell. The flags
				// are looked up by the unswapped loop indices (k, l), even when the target cell
				// uses swapped offsets.
				int gridFlags = visualStationary.GetGridFlags (k, l) & 4;
				_Grid.AddTileFlag (gridPos2.x, gridPos2.y, CGrid.EMapFlags.Building | (CGrid.EMapFlags)gridFlags);
			}
		}

		// Visit points are registered from the requested _GridPos and flip, before those become
		// the committed values below.
		for (int m = 0; m < this.VisualStationary.GetNumVisitPoints (); m++) {
			SGridPos visitPoint = this.VisualStationary.GetVisitPoint (m, _GridPos, _flipped);
			_Grid.RegisterVisitPoint (visitPoint.x, visitPoint.y, this);
		}

		// The setter also sets TempGridPos, so a successful placement ends any difference between
		// the two positions.
		this.GridPosition = _GridPos;
		this.m_bFlipped = _flipped;
		this.VisualStationary.Flipped = this.m_bFlipped;
		return true;

	}

	public CSerializedStationary Serialize ()
	{
		CSerializedStationary cSerializedStationary = new CSerializedStationary ();
		cSerializedStationary.uid = this.uid;

		// A destroyed entity writes only its uid and the destroyed flag.
		if (this.IsDestroyed) {
			cSerializedStationary.destroyed = true;
		} else {
			cSerializedStationary.id = this.m_DescriptionContainer.Id;
			cSerializedStationary.stage = this.CurrentStage;
			cSerializedStationary.flipped = this.Flipped;
			cSerializedStationary.gridPos = this.GridPosition;
		}

		return cSerializedStationary;
	}

	public void OnDeSerialize (CSerializedStationary _data)
	{
		// Fields are set directly, skipping the GridPosition setter and the grid; OnInit later
		// claims the cells through PlaceOnGrid, which also sets TempGridPos.
		this.uid = _data.uid;	
		this.m_GridPosition = new SGridPos (_data.gridPos);
		this.m_CurrentStage = _data.stage;
		this.m_bFlipped = _data.flipped;
		this.dirty = false;
	}

	public override string ToString ()
	{
		CEntityDescriptionStationary stationaryDescription = this.DescriptionContainer.StationaryDescription;
		return stationaryDescription.m_Name + " uid:" + this.uid;
	}

	public override string ToStringDetailed ()
	{
		CEntityDescriptionStationary stationaryDescription = this.DescriptionContainer.StationaryDescription;
		return string.Concat (new object[] {
			stationaryDescription.m_Name,
			" uid:",
			this.uid,
			" id:",
			stationaryDescription.m_Id,
			" stage:",
			this.m_CurrentStage,
			" at [",
			this.m_GridPosition.x,
			",",
			this.m_GridPosition.y,
			"]"
		});
	}

	public virtual float GetEffectiveEfficiency (CRTypes.EHarborValue _harborValue, float _baseEfficiency)
	{
		// MAXENERGY counts at full value whatever the stage; every other harbor value uses the
		// given efficiency.
		if (_harborValue == CRTypes.EHarborValue.MAXENERGY) {
			return 1f;
		}
		return _baseEfficiency;
	}

	public void CollectHarborValues (Dictionary<CRTypes.EHarborValue, float> _Values)
	{
		CEntityDescriptionStationary stationaryDescription = this.DescriptionContainer.StationaryDescription;
		CHarborValuesDescription harborValuesDescription = stationaryDescription.GetHarborValuesDescription ();

		if (harborValuesDescription == null) {
			return;
		}

		// A multi-stage building at stage 0 adds nothing; a single-stage building adds its values
		// from stage 0.
		if (this.m_CurrentStage == 0 && stationaryDescription.m_Stages.Length > 1) {
			return;
		}

		float stageEfficiency = stationaryDescription.GetStageEfficiency (this.m_CurrentStage);
		CRTypes.EHarborValue[] harborValues = (CRTypes.EHarborValue[])Enum.GetValues (typeof(CRTypes.EHarborValue));

		// Each value except NONE that the description defines is added after scaling, so a value
		// of 10 at efficiency 1.5 adds 15. The += reads the key first, so the caller's dictionary
		// must already hold every harbor value key.
		for (int i = 0; i < harborValues.Length; i++) {
			CRTypes.EHarborValue eHarborValue = harborValues [i];

			if (eHarborValue != CRTypes.EHarborValue.NONE) {
				float effectiveEfficiency = this.GetEffectiveEfficiency (eHarborValue, stageEfficiency);
				float value = 0f;

				if (harborValuesDescription.GetHarborValue (eHarborValue, ref value)) {
					_Values [eHarborValue] += value * effectiveEfficiency;
				}
			}
		}
	}

	protected static GameObject m_EntityRootObject;
	protected int m_CurrentStage;
	protected Vector2 m_Size;
	protected SGridPos m_TempGridPos;
	protected Animation m_SelectionAnimation;
	protected bool m_bFlipped;
}
