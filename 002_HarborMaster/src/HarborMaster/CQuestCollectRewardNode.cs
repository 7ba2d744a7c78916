/*
 * Reward node that holds a resource table and a button loca id. It reacts once on each rising edge
 * of its bool Trigger input, and it raises its Triggered output once Activate has been called. The
 * resource table and button id are written to and read from the node's XML definition, while the
 * savegame keeps only the activated flag. Subclasses override OnTrigger and SerializeResourceTable
 * to rebuild the table at runtime instead of loading it.
 */
using System.Collections.Generic;
using Dralavia.Xml;

namespace HarborMaster
{
	public class CQuestCollectRewardNode : CQuestNode
	{
		private bool m_Triggered = false;
		private bool m_Activated = false;

		private int m_ButtonLocaID = 0;
		public int ButtonLocaID
		{
			
			get { return this.m_ButtonLocaID; }
			set { this.m_ButtonLocaID = value; }
		}

		protected CResourceTable m_ResourceTable = new CResourceTable();
		public CResourceTable ResourceTable
		{
			get { return this.m_ResourceTable; }
		}

		public bool Triggered
		{
			get { return this.m_Triggered; }
		}

		public bool Activated
		{
			get { return this.m_Activated; }
		}

		/// <summary>
		/// This is the only place the activated flag is set. The parent container is marked dirty
		/// after the flag changes.
		/// </summary>
		public void Activate()
		{
			this.m_Activated = true;
			ParentContainer.SetDirty();
		}

		protected virtual void OnTrigger() {}

		public override void Update()
		{
			base.Update();
			// Reset only while Trigger is false, so OnTrigger runs once on the rising edge.

			CGenericNodeContactValue<bool> trigger		= GetInput("Trigger") as CGenericNodeContactValue<bool>;
			CGenericNodeContactValue<bool> outTriggered	= GetOutput("Triggered") as CGenericNodeContactValue<bool>;

			if (trigger != null && trigger.Value)
			{
				if (!this.m_Triggered)
				{
					OnTrigger();
				}
				this.m_Triggered = true;
			}
			else
			{
				this.m_Triggered = false;
			}

			// Once activated, the output is set true on every Update; nothing here sets it back to
			// false.
			if (this.m_Activated && outTriggered != null)
			{
				outTriggered.Value = true;
			}
		}

		public override void Serialize(XmlNode myNode, Dictionary<CNodeContact,Dralavia.Xml.XmlElement> serializedContacts, bool useReflection)
		{
			base.Serialize(myNode, serializedContacts, useReflection);
			if (SerializeResourceTable)
			{
				m_ResourceTable.ToXmlNode(myNode);
			}

			XmlAttribute bLocaID = new XmlAttribute(myNode);
			bLocaID.Name = "ButtonLocaID";
			bLocaID.InnerText = this.ButtonLocaID.ToString();
			myNode.AddAttribute(bLocaID);
			
		}
		
		public override void DeSerialize(XmlNode myNode)
		{

			base.DeSerialize(myNode);
			int locaId;
			XmlHelper.ParseInt(myNode, "ButtonLocaID", out locaId);
			ButtonLocaID = locaId;
			if (SerializeResourceTable)
			{
				m_ResourceTable = new CResourceTable(myNode);
			}
		}

		public override void SerializeToSavegame(CSerializedQuestNode serialized)
		{
			CSerializedQuestNode node = serialized as CSerializedQuestNode;

			if (node != null)
			{
				// Only the activated flag is saved, under key "t". m_Triggered starts false after
				// loading, so a Trigger input that is still true counts as a new rising edge and
				// OnTrigger runs again.
				node.Add("t", m_Activated);
			}

			else
			{
				string errMsg = "serialized needs to be of type CSerializedQuestNode for a CQuestCollectRewardNode!";

				CDralaviaDebug.LogError(errMsg);
			}
		}

		public override void DeSerializeFromSaveGame(CSerializedQuestNode serialized)
		{
			CSerializedQuestNode node = serialized as CSerializedQuestNode;

			if (node != null)
			{
				m_Activated = node["t"].AsBool;
			}

			else
			{
				string errMsg = "serialized needs to be of type CSerializedQuestNode for a CQuestCollectRewardNode!";

				// Saving only logs this case, but loading throws. The parameter already has this
				// type, so the cast yields null only when serialized is null.
				throw new GameConfigException(errMsg);
			}
		}

		public override CSerializedQuestNode GetISerializeable()
		{
			return new CSerializedQuestNode();
		}

		/// <summary>
		/// Subclasses that rebuild the table from their inputs return false, so the XML neither
		/// writes the table nor replaces it.
		/// </summary>
		protected virtual bool SerializeResourceTable
		{
			get { return true; }
		}



	}
}
