using System.Collections.Generic;
using Dralavia.Xml;
using HarborMaster.KPI;

namespace HarborMaster
{
	/// <summary>
	/// Adds its resource table to the player once, the first time its "Trigger" input is true
	/// (negative amounts take resources away), and then shows "Triggered". The table is read from
	/// the node's "item" elements; the done state is kept in the save game under "t".
	/// </summary>
	public class CQuestAdjustResourcesNode : CQuestNode
	{
		private bool m_Triggered = false;

		protected CResourceTable m_ResourceTable = new CResourceTable();
		public virtual CResourceTable ResourceTable
		{
			get { return m_ResourceTable; }
		}

		protected virtual void AdjustResources()
		{
			CResourceTable table = ResourceTable;
			CPlayerManager.Instance.NotifyResourceGenerated(CRTypes.EResourceGenerationCause.QuestResourceAdjusted, Quest.uid, table);
			CPlayerManager.Instance.AdjustResourceAmount(table, true, new CResourceKPI(EKPIReason.REASON_QUEST, Quest.uid, -1));
		}

		public override void Update()
		{
			base.Update();

			CGenericNodeContactValue<bool> trigger = GetInput("Trigger") as CGenericNodeContactValue<bool>;
			CGenericNodeContactValue<bool> outTriggered = GetOutput("Triggered") as CGenericNodeContactValue<bool>;

			if (!m_Triggered && trigger != null && trigger.Value)
			{
				m_Triggered = true;
				AdjustResources();
				ParentContainer.SetDirty();
			}

			if (outTriggered != null)
			{
				outTriggered.Value = m_Triggered;
			}
		}

		public override void Serialize(XmlNode myNode, Dictionary<CNodeContact, XmlElement> serializedContacts, bool useReflection)
		{
			base.Serialize(myNode, serializedContacts, useReflection);
			m_ResourceTable.ToXmlNode(myNode);
		}

		public override void DeSerialize(XmlNode myNode)
		{
			base.DeSerialize(myNode);
			m_ResourceTable = new CResourceTable(myNode);
		}

		public override CSerializedQuestNode GetISerializeable()
		{
			return new CSerializedQuestNode();
		}

		public override void SerializeToSavegame(CSerializedQuestNode serialized)
		{
			base.SerializeToSavegame(serialized);
			serialized.Add("t", m_Triggered);
		}

		public override void DeSerializeFromSaveGame(CSerializedQuestNode serialized)
		{
			base.DeSerializeFromSaveGame(serialized);
			m_Triggered = serialized["t"].AsBool;
		}
	}
}
