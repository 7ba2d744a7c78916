/*
 * Turns the player manager's resource-generated events into one-at-a-time output pulses for a
 * quest graph. Initialize subscribes to the event, but only if the manager instance exists at that
 * moment; otherwise this node never receives anything. Each matching event is queued. Each Update
 * call takes one queued event and writes it to the Enabled, Amount and Source outputs. OnFinished
 * removes the subscription, and Serialize/DeSerialize store the cause mask and resource type as
 * XML attributes.
 */
using UnityEngine;
using System.Collections.Generic;
using Dralavia.Xml;
using Dralavia.Utils;
using HarborMaster;



	[NodeEditor("Resource Generated Node", "Events/", IsTriggerNode=true)]	
	[NodeOutputContact("Enabled", typeof(CBoolContact))]
	[NodeOutputContact("Source", typeof(CIntContact))]
	[NodeOutputContact("Amount", typeof(CIntContact))]
	public class CQuestResourceGeneratedNode : CQuestNode
	{		
        private CRTypes.EResourceType mResourceType;
        /// <summary>
        /// Defaults to All, so a freshly created node does not narrow events by cause until Causes
        /// is set or loaded.
        /// </summary>
        private CRTypes.EResourceGenerationCause mCauses = CRTypes.EResourceGenerationCause.All;
		
        /// <summary>
        /// FIFO queue of accepted events. A burst is spread over later updates rather than summed:
        /// amounts 5 then 3 arriving before one Update give Amount 5, then 3, then Enabled false
        /// with Amount 0.
        /// </summary>
        private	List<GenerationData> mListGeneratedResources = new List<GenerationData>();
		
        public CQuestResourceGeneratedNode () : base ()
        {
        }
		
		public override void Initialize(int id, string name)
        {
            base.Initialize(id, name);
            if (CPlayerManager.Instance != null)
            {
                CPlayerManager.Instance.OnResourceGenerated += OnResourceGenerated;
            }
        }
		
        public CRTypes.EResourceType ResourceType
        {
            get { return mResourceType; }
            set { mResourceType = value; }
        }

        public CRTypes.EResourceGenerationCause Causes
        {
            get { return mCauses; }
            set { mCauses = value; }
        }

		void OnResourceGenerated(CRTypes.EResourceGenerationCause cause, int source, CRTypes.EResourceType type, int amount) 
		{
			// An event is kept only when ApplyMask of its cause with mCauses is nonzero and its
			// resource type equals the configured one.
			if(FlagExtensions.ApplyMask(cause, mCauses) != 0 && type == mResourceType)
			{
				var tempGenerationData = new GenerationData();
				tempGenerationData.resourceType = type;
				tempGenerationData.amount = amount;
				tempGenerationData.source = source;

				mListGeneratedResources.Add(tempGenerationData);

				// Only achievement containers are told to refresh this node when an event is
				// queued.
				if (ParentContainer.IsAchievementContainer)
					ParentContainer.NotifyNodeNeedsUpdate(this);
			}
		}

		public override void Update()
		{
			base.Update();

			CGenericNodeContactValue<bool> enabledContact = GetOutput("Enabled") as CGenericNodeContactValue<bool>;
			CGenericNodeContactValue<int> amountContact = GetOutput("Amount") as CGenericNodeContactValue<int>;
			CGenericNodeContactValue<int> sourceContact = GetOutput("Source") as CGenericNodeContactValue<int>;
			
			// If either Enabled or Amount is missing, the queue is not drained and no output is
			// written. Source is optional.
			if(enabledContact != null && amountContact != null)
			{
				if(mListGeneratedResources.Count > 0)
				{
					GenerationData data = mListGeneratedResources[0];
					mListGeneratedResources.RemoveAt(0);
					
					enabledContact.Value = true;
					amountContact.Value = data.amount;
					if(sourceContact != null)
						sourceContact.Value = data.source;
				}
				else
				{
					enabledContact.Value = false;
					amountContact.Value = 0;
					// -1 on Source marks that no event is being reported this update.
					if(sourceContact != null)
						sourceContact.Value = -1;
				}
			}
		}

		public override void OnFinished ()
		{
			base.OnFinished ();

			if (CPlayerManager.Instance != null)
			{
				CPlayerManager.Instance.OnResourceGenerated -= OnResourceGenerated;
			}
		}

        public override void Serialize(XmlNode myNode, Dictionary<CNodeContact, XmlElement> serializedContacts, bool useReflection)
        {
            base.Serialize(myNode, serializedContacts, useReflection);
			// The cause mask is written as its integer value, while the resource type is written
			// as its enum name.
			Dralavia.Xml.XmlHelper.AddAttribute(myNode, "causes", ((int)mCauses).ToString());
			Dralavia.Xml.XmlHelper.AddAttribute(myNode, "resourceType", mResourceType.ToString());
        }

        public override void DeSerialize(XmlNode myNode)
        {
            base.DeSerialize(myNode);

			int tempCauses;
			Dralavia.Xml.XmlHelper.ParseInt(myNode, "causes", out tempCauses);
			mCauses = (CRTypes.EResourceGenerationCause) tempCauses;
			Dralavia.Xml.XmlHelper.ParseEnum<CRTypes.EResourceType>(myNode, "resourceType", out mResourceType);
        }

		/// <summary>
		/// Per-event record held in the queue. Update reads only amount and source.
		/// </summary>
		private sealed class GenerationData
		{
			public int amount;
			public CRTypes.EResourceType resourceType = CRTypes.EResourceType.NONE;
			public int source = -1;
		}
	}
