/*
 * Runs a building's upgrade to the stage held in TargetStage as a producer on that building, and
 * grants that stage's rewards when it is claimed. The base producer drives the state machine and
 * calls OnStarted, OnFinished, OnStateChanged and OnClaim. While this producer is RUNNING it shows
 * a construction particle on the owner and sets every other producer on the owner inactive.
 * Leaving RUNNING removes the particle and returns those producers to their default state. On
 * claim it checks that the building can reach the stage, notifies it, records a KPI, pays out the
 * rewards and turns itself INACTIVE. TargetStage is persisted through the producer's userdata2
 * slot.
 */
using HarborMaster;
using HarborMaster.KPI;

/// <summary>
/// This producer can operate on CEntityBuilding instances and use it to upgrade a building from its prestage to the intended stage.
/// </summary>
public class CRBuildingUpdgrader : CRProducerBase {

  private int m_TargetStage;

  protected override void OnInit() {
    // Makes the base producer claim automatically, start in READY and show a progress bar; these
    // flags are assigned before base.OnInit runs.
    m_bAutoClaim = true;
    m_startMode = EStartMode.READY;
    m_bUseProgressBar = true;

    base.OnInit();
  }
	
	
	public override void DeInit() {
		base.DeInit();
	}

  /// <summary>
  /// Stage the building is raised to on claim; it also selects which stage reward and reward quest
  /// are granted.
  /// </summary>
  public int TargetStage {
    get { return m_TargetStage; }
    set { m_TargetStage = value; }
  }
  private UnityEngine.GameObject m_BuildingParticles;

  protected override void OnStarted() {
    base.OnStarted();
    CAudioManager.Instance.Play("sfx_ing_build_init");
  }

  protected override void OnFinished() {
    base.OnFinished();
    CAudioManager.Instance.Play("sfx_ing_build_finish");
  }

  protected override void OnStateChanged(EState _stateLeft, EState _stateEntered) {
    base.OnStateChanged(_stateLeft, _stateEntered);
    // The left state is handled before the entered state, so the particle is removed and the other
    // producers reactivated before any setup for the new state.
    switch (_stateLeft) {
      case EState.RUNNING:
        Owner.Visual.RemoveParticle("aufbau");
        Owner.ForEachProducer(_ReActivateProducer);
      break;
    }

    switch (_stateEntered) {
      case EState.RUNNING:
        Owner.Visual.AddParticle("aufbau", "Effects/Aufbau", CVisual.EAttachPosition.PARTICLE_POSITION);
        // The other producers stay inactive until this producer leaves RUNNING, when
        // _ReActivateProducer undoes this.
        Owner.ForEachProducer(_DeActivateProducer);
      break;
    }
  }

  private void _DeActivateProducer(CRProducerBase _producer) {
    // The owner's producer list includes this producer, so it is skipped to avoid deactivating or
    // resetting itself.
    if (_producer == this)
      return;

    _producer.SetInactive();
  }

  private void _ReActivateProducer(CRProducerBase _producer) {
    if (_producer == this)
      return;

    _producer.EnterDefaultState();
  }

  protected override void OnClaim() {
    base.OnClaim();

    CEntityBuilding building = m_Owner as CEntityBuilding;
    if (building != null) {
      // The stage is checked again at claim time; if the check fails, only an error is logged and
      // no KPI or reward is produced.
      if (building.CanUpgradeTo(TargetStage)) {
        building.OnUpgradeReady(this);
        var reason = new CEntityKPI(EKPIType.BUILDING_UPGRADED, building.uid, building.EntityId);
        reason.stage = TargetStage;
        CKPIManager.Instance.AddKPI(reason);
        
        SpawnReward();
      } else {
        CDralaviaDebug.LogError("CBuildingUpgrader: OnClaim called but building cannot upgrade to stage " + TargetStage + ": " + building.ToStringDetailed());
      }
    } else {
      CDralaviaDebug.LogError("CBuildingUpgrader: OnClaim called on non-building " + m_Owner);
    }
    // Set on every path, including both error branches, so a claimed upgrader always ends
    // INACTIVE.
    state = EState.INACTIVE;
  }

  public override CSerializedProducer Serialize() {
    CSerializedProducer producerData = base.Serialize();
    // userdata2 carries the target stage; OnDeSerialize reads the same slot back, so the two must
    // stay in step.
    producerData.userdata2 = m_TargetStage;
    return producerData;
  }

  public override void OnDeSerialize(CSerializedProducer _serialData) {
    base.OnDeSerialize(_serialData);
    m_TargetStage = (int) _serialData.userdata2;
  }

  private void SpawnReward() {
    // Rewards are looked up per stage in the owner's stationary description; a null result means
    // the stage grants no resources.
    var rewards = Owner.DescriptionContainer.StationaryDescription.GetStageReward(TargetStage);
    if (rewards != null) {
      var items = rewards.GenerateResourceItems();
      for (int i = 0; i < items.Count; i++) {
        var item = items[i];
        // Each item is credited straight to the player, tagged with REASON_UPGRADE and this
        // producer's uid, and then gets its own claim icon.
        CPlayerManager.Instance.AdjustResourceAmount(item.type, item.amount, false, new CResourceKPI(EKPIReason.REASON_UPGRADE, uid, Owner.EntityId));
        CClaimIcon2 newIcon = HarborMaster.Gui.CGuiFactory.CreateClaimIcon(item);
        // Every icon is placed at the same claim position on the owner's visual.
        UnityEngine.Vector3 claimIconResourceWorldPosition = m_Owner.Visual.GetClaimPosition();
        CMainGUI.currentInstance.AddClaimIcon(newIcon, claimIconResourceWorldPosition);
      }
    }

    var questId = Owner.DescriptionContainer.StationaryDescription.GetStageRewardQuestId(TargetStage);
    if (questId != null) {
      // It may be that the building has been upgraded without the player having the quests running.
      // (This is the case when initially building the boat).
      // Hence if the quest is not already in the quest list or completed, create it.
      CDralaviaDebug.Log("Trying to start stage upgrade reward quest.");
      var questManager = CQuestManager.Instance;
      var questUid = questManager.GetQuestId(questId);
      // The quest is created only when it is neither completed nor active, so claiming again does
      // not duplicate it.
      if (!questManager.IsQuestCompleted(questUid) && questManager.GetActiveQuest(questUid) == null) {
        CQuestManager.Instance.CreateAndAddQuest(questId, true);
      }
    }
  }

  public override void OnPosChanged(SGridPos _NewPos) {

  }
}
