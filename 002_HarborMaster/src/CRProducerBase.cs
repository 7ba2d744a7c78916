/*
 * Runs a timed producer owned by a CEntity through the states INACTIVE, READY, RUNNING, FINISHED
 * and CLAIMED. Progress m_ProducedValue runs from 0 to 1 and comes from the time elapsed since
 * m_ProductionBegin over m_TimeSpan. Init runs after FromDescription or OnDeSerialize. It picks
 * the default state from the start mode and the foreign-harbor flag, then either enters that state
 * or replays the loaded state through the state setter. The setter swaps the per-state visuals
 * and, when the state changes, marks dirty and notifies hooks and owner. OnUpdate finishes a
 * running producer once progress reaches 1. The producer then auto-claims or waits in FINISHED,
 * and after a claim it re-enters its default state or, for a one-shot producer, stays CLAIMED.
 */
using System;
using Holoville.HOTween;
using HarborMaster;
using HarborMaster.Gui;
using HarborMaster.KPI;
using static CRTypes;

public class CRProducerBase : CFactoryItem
{
	public enum EStartMode
	{
		INACTIVE,
		READY,
		AUTOSTART
	}

	public enum EState
	{
		NONE = -1,
		INACTIVE,
		READY,
		RUNNING,
		FINISHED,
		CLAIMED
	}

	private CProducerDescription m_desc;

	protected CEntity m_Owner;

	protected float m_Amount;

	/// <summary>
	/// Progress fraction from 0 to 1 for the current run. Claim moves it into
	/// m_ProducedValueClaimed.
	/// </summary>
	protected float m_ProducedValue;

	protected float m_ProducedValueClaimed;

	protected bool m_bUseProgressBar;

	protected bool m_bAvailableOnForeignHarbor;

    protected bool m_bOnce;

	private string m_readyParticleId;

	private string m_readyParticlePrefab;

	private string m_readyButtonId;

	private string m_readyButtonPrefab;

	private string m_claimButtonId;

	private string m_claimButtonPrefab;

	private float m_ProgressBarPercentage;

	protected SRDateTime m_ProductionBegin;

	/// <summary>
	/// The state that EnterDefaultState produces. Init derives it from m_startMode.
	/// </summary>
	private CRProducerBase.EState m_defaultState = CRProducerBase.EState.NONE;

	private CRProducerBase.EState m_state = CRProducerBase.EState.NONE;

	protected CRProducerBase.EStartMode m_startMode = CRProducerBase.EStartMode.READY;

	protected bool m_bAutoClaim = true;

	/// <summary>
	/// Lets the first running Update set the bar directly instead of tweening it from an old value.
	/// </summary>
	private bool firstUpdate = true;

	protected SRTimeSpan m_TimeSpan = SRTimeSpan.Zero;

	public CEntity Owner
	{
		get
		{
			return this.m_Owner;
		}
	}

	public CProducerDescription Description
	{
		get
		{
			return this.m_desc;
		}
	}

	public void SetClaimButton(string _buttonId, string _prefab)
	{
		this.m_claimButtonId = _buttonId;
		this.m_claimButtonPrefab = _prefab;
	}

	public void SetReadyForProductionParticle(string _particleId, string _prefab)
	{
		this.m_readyParticleId = _particleId;
		this.m_readyParticlePrefab = _prefab;
	}

	public void SetReadyForProductionButton(string _buttonId, string _prefab)
	{
		this.m_readyButtonId = _buttonId;
		this.m_readyButtonPrefab = _prefab;
	}

	public bool IsAutoStart
	{
		get
		{
			return this.m_startMode == CRProducerBase.EStartMode.AUTOSTART;
		}
	}

	public bool IsAutoClaim
	{
		get
		{
			return this.m_bAutoClaim;
		}
	}

	public float Amount
	{
		get
		{
			return this.m_Amount;
		}
	}

	public float AmountPerMinute
	{
		get
		{
			if (this.m_TimeSpan.SecondsTotal == 0)
			{
				return this.m_Amount;
			}
			// Float division. For example, Amount 10 over 120 seconds gives 10 / 120 * 60 = 5. A
			// zero span returns Amount unchanged.
			return this.m_Amount / this.m_TimeSpan.SecondsTotal * 60f;
		}
	}

	public SRTimeSpan TimeSpan
	{
		get
		{
			return this.m_TimeSpan;
		}
	}

	public int SecondsForProduction
	{
		get
		{
			return this.m_TimeSpan.SecondsTotal;
		}
	}

	public SRDateTime ProductionBegin
	{
		get
		{
			return this.m_ProductionBegin;
		}
	}

	public bool IsInDefaultState
	{
		get
		{
			return this.m_state == this.m_defaultState;
		}
	}

	public bool IsOnce
	{
		get
		{
			return this.m_bOnce;
		}
	}

	public bool IsReadyForProduction
	{
		get
		{
			return this.m_state == CRProducerBase.EState.READY;
		}
	}

	public virtual bool IsRunning
	{
		get
		{
			return this.m_state == CRProducerBase.EState.RUNNING;
		}
	}

	public bool IsActive
	{
		get
		{
			// A producer resting in its default state counts as inactive, except when that state
			// is RUNNING. A READY-default producer that is READY is inactive, and an AUTOSTART
			// producer that is RUNNING is active.
			return this.m_state != CRProducerBase.EState.INACTIVE && (this.m_state == CRProducerBase.EState.RUNNING || this.m_state != this.m_defaultState);
		}
	}

	public bool IsClaimable()
	{
		return this.m_state == CRProducerBase.EState.FINISHED && this.m_ProducedValue > 0f;
	}

	public void Init(CEntity _Owner)
	{
		this.m_Owner = _Owner;
		this.OnInit();
		// A producer whose foreign-harbor flag does not match the owner's location is forced to
		// start INACTIVE.
		if (this.Owner.isResidingOnForeignHarbor != this.m_bAvailableOnForeignHarbor)
		{
			this.m_startMode = CRProducerBase.EStartMode.INACTIVE;
		}
		switch (this.m_startMode)
		{
		case CRProducerBase.EStartMode.INACTIVE:
			this.m_defaultState = CRProducerBase.EState.INACTIVE;
			break;
		case CRProducerBase.EStartMode.READY:
			this.m_defaultState = CRProducerBase.EState.READY;
			break;
		case CRProducerBase.EStartMode.AUTOSTART:
			this.m_defaultState = CRProducerBase.EState.RUNNING;
			break;
		}
		// NONE means no state was loaded, so the producer enters its default state. dirty then
		// records whether that state needs saving.
		if (this.m_state == CRProducerBase.EState.NONE)
		{
			this.EnterDefaultState();
			this.dirty = this.IsActive;
		}
		else
		{
			if (this.m_state == CRProducerBase.EState.RUNNING)
			{
				// A loaded running producer recomputes its progress from the current clock, so
				// time that passed while unloaded counts.
				SRTimeSpan sRTimeSpan = SRDateTime.Now() - this.m_ProductionBegin;
				if (this.m_TimeSpan != SRTimeSpan.Zero)
				{
					this.m_ProducedValue = this.CalcProducedValue(sRTimeSpan);
				}
			}
			else
			{
				if (this.m_state == CRProducerBase.EState.FINISHED)
				{
					this.m_ProducedValue = 1f;
				}
			}
			bool dirty = this.dirty;
			CRProducerBase.EState state = this.m_state;
			// Resetting to NONE makes the setter see a change, so it builds the visuals and fires
			// OnStateChanged and the owner callback for the loaded state. The saved dirty flag is
			// then restored so loading alone does not mark the producer changed.
			this.m_state = CRProducerBase.EState.NONE;
			this.state = state;
			this.dirty = dirty;
		}
		this.PostInit();
	}

	protected virtual void OnInit()
	{
	}

	protected virtual void PostInit()
	{
	}

	public void EnterDefaultState()
	{
		switch (this.m_startMode)
		{
		case CRProducerBase.EStartMode.INACTIVE:
			this.SetInactive();
			break;
		case CRProducerBase.EStartMode.READY:
			this.SetReadyForProduction();
			break;
		case CRProducerBase.EStartMode.AUTOSTART:
			this.Restart();
			break;
		}
	}

	public virtual void DeInit()
	{
		CRProducerBase.EState state = this.m_state;
		// Sets the field directly, so the visuals of the old state are not removed and no
		// state-change callbacks fire.
		this.m_state = CRProducerBase.EState.INACTIVE;
		if (this.m_state != state)
		{
			this.dirty = true;
		}
	}

	public void Start(SRTimeSpan _ProductionTime)
	{
		this.m_ProducedValue = 0f;
		this.m_ProducedValueClaimed = 0f;
		this.m_ProductionBegin = CProductionManager.Instance.CurrentFrameTime;
		this.m_TimeSpan = _ProductionTime;
		this.Start();
	}

	/// <summary>
	/// Unlike Start(SRTimeSpan), this keeps the existing m_TimeSpan.
	/// </summary>
	public virtual void Restart()
	{
		this.m_ProducedValue = 0f;
		this.m_ProducedValueClaimed = 0f;
		this.m_ProductionBegin = CProductionManager.Instance.CurrentFrameTime;
		this.Start();
	}

	private void Start()
	{
		this.state = CRProducerBase.EState.RUNNING;
		this.OnStarted();
		this.m_Owner.OnProducerStarted(this);
		// The tween started here is overridden for the bar by the direct reset to 0 just below.
		this.UpdateProgressBar(SRDateTime.Now());
		if (this.m_bUseProgressBar)
		{
			this.m_Owner.Visual.SetProgressBarPercentage(0f);
			this.m_ProgressBarPercentage = 0f;
		}
	}

	public void SetInactive()
	{
		this.state = CRProducerBase.EState.INACTIVE;
	}

	public void SetClaimed()
	{
		this.state = CRProducerBase.EState.CLAIMED;
	}

	public void SetReadyForProduction()
	{
		this.state = CRProducerBase.EState.READY;
		this.OnReadyForProduction();
		this.m_Owner.OnProducerReadyForProduction(this);
	}

	private void Finish()
	{
		this.OnFinished();
		this.m_Owner.OnProducerFinished(this);
		// With auto-claim the producer never enters FINISHED, so no claim button appears.
		if (this.m_bAutoClaim)
		{
			this.Claim();
		}
		else
		{
			this.state = CRProducerBase.EState.FINISHED;
		}
	}

	protected void Claim()
	{
		this.m_ProducedValueClaimed = this.m_ProducedValue;
		this.m_ProducedValue = 0f;
		this.OnClaim();
		this.m_Owner.OnProducerClaimed(this);
		if (this.IsOnce)
		{
			// Once-only producers stay CLAIMED. Others loop back to their default state, which for
			// AUTOSTART starts the next run at once.
			this.SetClaimed();
		}
		else
		{
			this.EnterDefaultState();
		}
	}

	public CRProducerBase.EState state
	{
		get
		{
			return this.m_state;
		}
		protected set
		{
			// The old state's visuals are removed and the new state's visuals are added even when
			// the state is unchanged. Only a real change sets dirty and fires the callbacks.
			this.DeInitVisualsForState(this.m_state);
			CRProducerBase.EState state = this.m_state;
			this.m_state = value;
			this.InitVisualsForState(this.m_state);
			if (this.m_state != state)
			{
				this.dirty = true;
				this.OnStateChanged(state, this.m_state);
				this.m_Owner.OnProducerStateChanged(this, state, this.m_state);
			}
		}
	}

	private void InitVisualsForState(CRProducerBase.EState _state)
	{
		this.OnInitVisualsForState(_state);
		switch (_state)
		{
		case CRProducerBase.EState.RUNNING:
			if (this.m_bUseProgressBar)
			{
				this.m_Owner.Visual.ShowProgressBar();
				this.m_Owner.Visual.SetProgressBarPercentage(0f);
				// The RC skip button shows only for runs longer than 20 seconds.
				this.m_Owner.Visual.SetProgressBarRCButtonVisible(this.m_TimeSpan.SecondsTotal > 20f);
			}
			break;
		case CRProducerBase.EState.READY:
			if (this.m_readyButtonId != null)
			{
				this.m_Owner.Visual.AddOverheadElement(this.m_readyButtonId, this.m_readyButtonPrefab);
			}
			if (this.m_readyParticleId != null)
			{
				this.m_Owner.Visual.AddParticle(this.m_readyParticleId, this.m_readyParticlePrefab, CVisual.EAttachPosition.CLAIM_POSITION);
			}
			break;
		case CRProducerBase.EState.FINISHED:
			if (this.m_claimButtonId != null)
			{
				this.m_Owner.Visual.AddOverheadElement(this.m_claimButtonId, this.m_claimButtonPrefab);
			}
			break;
		}
	}

	protected virtual void OnInitVisualsForState(CRProducerBase.EState _state)
	{
	}

	private void DeInitVisualsForState(CRProducerBase.EState _state)
	{
		switch (_state)
		{
		case CRProducerBase.EState.RUNNING:
			if (this.m_bUseProgressBar)
			{
				this.m_Owner.Visual.HideProgressBar();
			}
			break;
		case CRProducerBase.EState.READY:
			if (this.m_readyButtonId != null)
			{
				this.m_Owner.Visual.RemoveOverheadElement(this.m_readyButtonId);
			}
			if (this.m_readyParticleId != null)
			{
				this.m_Owner.Visual.RemoveParticle(this.m_readyParticleId);
			}
			break;
		case CRProducerBase.EState.FINISHED:
			if (this.m_claimButtonId != null)
			{
				this.m_Owner.Visual.RemoveOverheadElement(this.m_claimButtonId);
			}
			break;
		}
	}

	public float GetPercentage()
	{
		return this.m_ProducedValue;
	}

	public SRTimeSpan GetTimeRemain()
	{
		return this.m_ProductionBegin + this.m_TimeSpan - CProductionManager.Instance.CurrentFrameTime;
	}

	public void SetTimeRemain(SRTimeSpan _timeRemain)
	{
		// For example, a span of 100 and 30 remaining puts the begin time 70 seconds back, so the
		// next update computes 70 seconds elapsed.
		this.m_ProductionBegin = CProductionManager.Instance.CurrentFrameTime - this.m_TimeSpan + _timeRemain;
		this.dirty = true;
	}

	public virtual void SetDone()
	{
		// Only sets progress. The next running Update sees a value of at least 1 and calls Finish.
		this.m_ProducedValue = 1f;
	}

	public void OnUpdate(SRDateTime _Now)
	{
		this.Update(_Now);
	}

	protected virtual void Update(SRDateTime _Now)
	{
		if (this.m_state == CRProducerBase.EState.RUNNING)
		{
			if (this.m_ProducedValue >= 1f)
			{
				// Finishing happens one update after progress reaches 1. The progress-bar update
				// below still runs even though Finish may have changed the state.
				this.Finish();
			}
			else
			{
				SRTimeSpan timeProduced = _Now - this.m_ProductionBegin;
				if (this.m_TimeSpan != SRTimeSpan.Zero)
				{
					this.m_ProducedValue = this.CalcProducedValue(timeProduced);
				}
				else
				{
					// A zero span completes at once, and the producer finishes on the following
					// update.
					this.m_ProducedValue = 1f;
				}
			}
			if (this.firstUpdate)
			{
				this.firstUpdate = false;
				this.ProgressBarPercentage = this.GetPercentage();
			}
			this.UpdateProgressBar(_Now);
		}
	}

	private void UpdateProgressBar(SRDateTime _Now)
	{
		if (this.m_bUseProgressBar)
		{
			float percentage = this.GetPercentage();
			// The tween targets the property by its name string, so renaming ProgressBarPercentage
			// breaks the bar animation.
			HOTween.To(this, 1f, "ProgressBarPercentage", percentage, false, EaseType.Linear, 0f);
			SRTimeSpan time = this.m_ProductionBegin + this.m_TimeSpan - _Now;
			this.m_Owner.Visual.SetProgressBarRemainingTime(time);
		}
	}

	public float ProgressBarPercentage
	{
		get
		{
			return this.m_ProgressBarPercentage;
		}
		set
		{
			// Without an owner visual, the value is neither shown nor stored.
			if (this.m_Owner != null && this.m_Owner.Visual != null)
			{
				this.m_Owner.Visual.SetProgressBarPercentage(value);
				this.m_ProgressBarPercentage = value;
			}
		}
	}

	protected virtual float CalcProducedValue(SRTimeSpan timeProduced)
	{
		// The divisor is one second less than the span and never below 1. For example, a 10-second
		// span gives divisor 9, so 4 seconds gives 0.44 and 9 seconds already gives 1.
		int divisor = UnityEngine.Mathf.Clamp(this.m_TimeSpan.SecondsTotal - 1, 1, int.MaxValue);
		return UnityEngine.Mathf.Clamp((float)timeProduced.SecondsTotal / (float)divisor, 0f, 1f);
	}

	protected virtual void OnReadyForProduction()
	{
	}

	protected virtual void OnStarted()
	{
	}

	protected virtual void OnFinished()
	{
	}

	protected virtual void OnClaim()
	{
	}

	protected virtual void OnStateChanged(CRProducerBase.EState _stateLeft, CRProducerBase.EState _stateEntered)
	{
	}

	public virtual void OnEntityOverheadButtonPressed(string _buttonId)
	{
		// Only the "rcSkip" button is handled, and only while a progress-bar producer is running.
		// The RC cost comes from the remaining seconds.
		if (_buttonId == "rcSkip")
		{
			if (this.m_bUseProgressBar)
			{
				if (this.IsRunning)
				{
					int upgradeInstantRCValue = CFormulas.GetUpgradeInstantRCValue(this.GetTimeRemain().SecondsTotal);
					CRCBuyRequestDialogParams cRCBuyRequestDialogParams = new CRCBuyRequestDialogParams();
					cRCBuyRequestDialogParams.identifier = "ShortenProductionWithRCDialog";
					cRCBuyRequestDialogParams.descLocaId = 10150;
					cRCBuyRequestDialogParams.DescriptionLocaParams = new object[]
					{
						upgradeInstantRCValue
					};
					cRCBuyRequestDialogParams.rc = upgradeInstantRCValue;
					CRCBuyRequestDialog cRCBuyRequestDialog = CLogicManager.Instance.AddLogicExclusive<CRCBuyRequestDialog>(cRCBuyRequestDialogParams);
					cRCBuyRequestDialog.delegateDialogResult += new Action<CRCBuyRequestDialogResult>(this.OnShortenProductionWithRCDialogResult);
				}
			}
		}
	}

	private void OnShortenProductionWithRCDialogResult(CRCBuyRequestDialogResult _result)
	{
		if (_result.identifier == "ShortenProductionWithRCDialog")
		{
			// The producer may have finished while the dialog was open, so in that case the
			// purchase is skipped.
			if (!this.IsRunning)
			{
				return;
			}
			if (_result.yesPressed)
			{
				CResourceTable cResourceTable = new CResourceTable();
				cResourceTable.AddRow(new CResourceTable.CTableRow(EResourceType.RC, _result.rcPrice));
				CResourceTable cResourceTable2 = CPlayerManager.Instance.CheckResources(cResourceTable);
				// Rows left after CheckResources are the missing amounts. Those are shown to the
				// player and nothing is consumed.
				if (cResourceTable2.HasRows())
				{
					CDialogHelper.ShowLackingResourcesDialog(cResourceTable2);
					return;
				}
				CResourceKPI extraKPI = new CResourceKPI(EKPIReason.REASON_SHORTEN_PRODUCTION, this.uid, this.m_Owner.EntityId)
				{
					shortenedProducer = this.typeId,
					shortenedSeconds = this.GetTimeRemain().SecondsTotal
				};
				// The consumption is recorded with the producer type and the seconds skipped, then
				// progress is set to done.
				CPlayerManager.Instance.ConsumeResources(cResourceTable, extraKPI);
				this.SetDone();
			}
		}
	}

	public virtual CSerializedProducer Serialize()
	{
		CSerializedProducer cSerializedProducer = new CSerializedProducer();
		cSerializedProducer.uid = this.uid;
		if (!this.IsActive)
		{
			// Any inactive producer is flagged destroyed, including one that is simply resting in
			// its default READY state.
			cSerializedProducer.destroyed = true;
		}
		cSerializedProducer.typeId = this.typeId;
		cSerializedProducer.ownerUid = this.Owner.uid;
		cSerializedProducer.state = this.m_state;
		cSerializedProducer.beginTime = this.m_ProductionBegin.Seconds;
		cSerializedProducer.duration = this.m_TimeSpan.SecondsTotal;
		return cSerializedProducer;
	}

	public virtual void OnDeSerialize(CSerializedProducer _serialData)
	{
		this.uid = _serialData.uid;
		// Sets the field directly with no visuals or callbacks. Init later replays the state
		// through the setter.
		this.m_state = _serialData.state;
		this.m_ProductionBegin = new SRDateTime(_serialData.beginTime);
		this.m_TimeSpan = new SRTimeSpan(_serialData.duration);
		this.dirty = false;
	}

	public void DeSerializeStateOnly(CRProducerBase.EState _state)
	{
		this.m_state = _state;
	}

	public virtual void FromDescription(CProducerDescription _Desc)
	{
		this.m_desc = _Desc;
		// The description time is truncated to whole seconds.
		this.m_TimeSpan = new SRTimeSpan((int)_Desc.m_Time);
		this.m_Amount = _Desc.m_Amount;
	}

	public virtual void OnPosChanged(SGridPos _NewPos)
	{
	}

	public virtual void OnVisualsChanged()
	{
		// Adds the current state's visuals without removing any first.
		this.InitVisualsForState(this.m_state);
	}

	public override string ToString()
	{
		return "[" + this.uid + "] Producer: " + base.GetType();
	}

	public virtual string ToStringDetailed()
	{
		// Falls back to -1 when no owner is set.
		int ownerUid = (this.m_Owner != null) ? this.m_Owner.uid : -1;
		return string.Concat(new object[]
		{
			"[",
			this.uid,
			"] [",
			ownerUid,
			"] ",
			base.GetType(),
			" State:",
			this.m_state,
			" Begin:",
			this.m_ProductionBegin,
			" Duration: ",
			this.m_TimeSpan,
			" ProducedValue:",
			this.m_ProducedValue
		});
	}
}
