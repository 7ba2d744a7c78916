/*
 * Collects game statistics in one data object and pushes them to the game service. OnAddManager
 * publishes the instance and subscribes to quest and harbor value events, which write values into
 * the data. Every data change only sets a dirty flag. The next update then serializes the whole
 * data and sends it once, so several changes within one update cause a single sync. The quest and
 * player managers must already exist when this manager is added.
 */
using System;
using HarborMaster;
using UnityEngine;

public class CStatisticsManager : CSerializableManagerBase {
	private static CStatisticsManager smInstance;

	private HarborMaster.CStatisticsData m_StatisticsData = new HarborMaster.CStatisticsData();

	private bool m_dataDirty;


	public static CStatisticsManager Instance {
		get {
			return smInstance;
		}
	}

	protected override void OnAddManager()
	{
		base.OnAddManager();
		smInstance = this;
		m_StatisticsData.OnDataChanged += OnValuesChanged;
		CQuestManager.Instance.OnQuestAdded += OnQuestAdded;
		CPlayerManager.Instance.delegateHarborValuesChanged += OnHarborValuesChanged;
	}

	protected override void OnRemoveManager()
	{
		base.OnRemoveManager();
		smInstance = null;
		CQuestManager.Instance.OnQuestAdded -= OnQuestAdded;
		CPlayerManager.Instance.delegateHarborValuesChanged -= OnHarborValuesChanged;
	}

	protected override void OnUpdateManager(float aTimeElapsed)
	{
		base.OnUpdateManager(aTimeElapsed);
		if (m_dataDirty) {
			HarborMaster.CSerializedStatisticsData serialData = Serialize();
			CGameServiceManager.Instance.SyncStatisticsData(serialData);
			m_dataDirty = false;
		}
	}

	private void OnValuesChanged()
	{
		m_dataDirty = true;
	}

	private void OnQuestAdded(CQuest _quest, bool _flag)
	{
		// Only quests found in the main chain are recorded; -1 means not found, and then nothing
		// is written.
		int questIdx = CQuestManager.Instance.FindIndexOfQuestInMainChain(_quest.uid);
		if (questIdx != -1) {
			string questName = CQuestManager.Instance.GetQuestName(_quest.uid);
			m_StatisticsData.SetValue(CStatisticsData.KEY_CUR_MAIN_QUEST_IDX, questIdx);
			m_StatisticsData.SetValue(CStatisticsData.KEY_CUR_MAIN_QUEST_NAME, questName);
		}
	}

	private void OnHarborValuesChanged() {
		// Whenever any harbor value changes, every value except NONE is rewritten under its
		// serialization code.
		CRTypes.EHarborValue[] harborValues = (CRTypes.EHarborValue[])Enum.GetValues(typeof(CRTypes.EHarborValue));
		foreach (CRTypes.EHarborValue value in harborValues) {
			if (value == CRTypes.EHarborValue.NONE) {
				continue;
			}
			string harborValueStrCode = SerializationCodeAttribute.GetSerializationCode(value);
			float amount = CPlayerManager.Instance.GetHarborValueFloat(value);
			// Rounds to six decimal places, so 0.12345678 is stored as 0.123457.
			amount = (float)Math.Round((double)amount, 6);
			m_StatisticsData.SetValue(harborValueStrCode, amount);
		}
	}

	public void OnDeSerialize(HarborMaster.CSerializedStatisticsData _serialData) {
		m_StatisticsData.DeSerialize(_serialData);
	}

	public HarborMaster.CSerializedStatisticsData Serialize() {
		return m_StatisticsData.Serialize();
	}
}
