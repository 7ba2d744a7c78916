/*
 * Reports produced resources of one type, one per update, to a quest graph. Initialize subscribes
 * to the production manager's resource-produced event if that manager exists. Each incoming event
 * is filtered by resource type and, optionally, by the producing entity's id, then queued. Each
 * Update call removes the oldest queued item and writes its amount as both int and float, an
 * active flag, and the producer's id. When nothing is queued, these outputs reset to 0, 0, false
 * and -1. OnFinished unsubscribes before running the base cleanup. The filter settings round-trip
 * through XML attributes.
 */
using UnityEngine;
using System.Collections.Generic;
using Dralavia.Xml;
using Dralavia.Utils;
using HarborMaster;




/// <summary>
    /// A Node which outputs the resources of the chosen type as they are produced.   
    /// </summary>
    [NodeEditor("Resource Produced", "Events/", IsTriggerNode = true)]
    [NodeOutputContact("Active Event", typeof(CBoolContact))]
    [NodeOutputContact("Entity Id", typeof(CIntContact))]
    [NodeOutputContact("Amount", typeof(CIntContact))]
    [NodeOutputContact("Amount Float", typeof(CFloatContact))]
    public class CQuestResourceProducedNode : CQuestNode
    {
        private CRTypes.EResourceType mResourceType;

        /// <summary>
        /// When false, mEntityId is ignored and producers of any id are accepted.
        /// </summary>
        private bool mFilterEntityId = false;
        private int mEntityId;

        /// <summary>
        /// Holds the event objects themselves, so Update reads their amount and producer only when
        /// it dequeues them.
        /// </summary>
        private List<CProducedResource> mListProducedResources = new List<CProducedResource>();

      

        public CQuestResourceProducedNode() : base ()
        { }

        public CRTypes.EResourceType ResourceType
        {
            get { return mResourceType; }
            set { mResourceType = value; }
        }

        public bool FilterEntityId
        {
            get { return mFilterEntityId; }
            set { mFilterEntityId = value; }
        }

        public int EntityId
        {
            get { return mEntityId; }
            set { mEntityId = value; }
        }

        void OnResourceProduced(CProducedResource producedResource)
        { 
            // Null events are dropped. With the id filter on, the producer's description container
            // id must equal mEntityId before the type is even checked.
            if (producedResource == null || (mFilterEntityId && mEntityId != producedResource.Producer.DescriptionContainer.Id))
                return;

            if (mResourceType == producedResource.ResourceData.type)
            {
                // One item is queued per event, so several productions between updates come out
                // over several successive updates instead of as one total.
                mListProducedResources.Add(producedResource);
				
				// Only achievement containers get an explicit request to update this node when an
				// item is queued.
				if (ParentContainer.IsAchievementContainer)
					ParentContainer.NotifyNodeNeedsUpdate(this);
            }
        }

        public override void Update()
        {
            base.Update();

            // Each output is looked up on every update and written only if present, so a graph may
            // wire any subset of the four outputs.
            CGenericNodeContactValue<int> amountContact = GetOutput("Amount") as CGenericNodeContactValue<int>;
            CGenericNodeContactValue<float> amountFloatContact = GetOutput("Amount Float") as CGenericNodeContactValue<float>;
            CGenericNodeContactValue<bool> eventDataContact = GetOutput("Active Event") as CGenericNodeContactValue<bool>;
            CIntContact entityIdContact = GetOutput("Entity Id") as CIntContact;
            
            if (mListProducedResources.Count > 0)
            {
                // Dequeues exactly one item per update, oldest first.
                CProducedResource lResValue = mListProducedResources[0];
                mListProducedResources.RemoveAt(0);
                // If the dequeued entry is null, no output is written, and the values from the
                // previous update remain.
                if (lResValue != null)
                {
                    if(amountContact != null)
                        amountContact.Value = lResValue.ResourceData.amount;
                    if (amountFloatContact != null)
                        amountFloatContact.Value = (float)lResValue.ResourceData.amount;
                    if(eventDataContact != null)
                        eventDataContact.Value = true;
                    if (entityIdContact != null)
                        entityIdContact.Value = lResValue.Producer.DescriptionContainer.Id;
                }
                    
            }
            else
            {
                if(amountContact != null)
                    amountContact.Value = 0;
                if(amountFloatContact != null)
                    amountFloatContact.Value = 0;
                if(eventDataContact != null)
                    eventDataContact.Value = false;
                // -1 on Entity Id means no production is being reported this update.
                if(entityIdContact != null)
                    entityIdContact.Value = -1;
            }
        }

        public override void Initialize(int id, string name)
        {
            base.Initialize(id, name);
            
            if (CProductionManager.Instance != null)
            {
                CProductionManager.Instance.OnResourceProduced += OnResourceProduced;
            }
        }

        public override void OnFinished ()
		{
            if (CProductionManager.Instance != null)
			{
                CProductionManager.Instance.OnResourceProduced -= OnResourceProduced;
			}
			base.OnFinished ();
        }


        public override void Serialize(XmlNode myNode, Dictionary<CNodeContact, XmlElement> serializedContacts, bool useReflection)
        {
            base.Serialize(myNode, serializedContacts, useReflection);
            Dralavia.Xml.XmlHelper.AddAttribute(myNode, "resourceType", mResourceType.ToString());

            // The flag and id are saved even when filtering is off, so toggling the flag later
            // keeps the chosen id.
            Dralavia.Xml.XmlHelper.AddAttribute(myNode, "filterEntityId", mFilterEntityId.ToString());
            Dralavia.Xml.XmlHelper.AddAttribute(myNode, "entityId", mEntityId.ToString());
        }

        public override void DeSerialize(XmlNode myNode)
        {
            base.DeSerialize(myNode);
            Dralavia.Xml.XmlHelper.ParseEnum<CRTypes.EResourceType>(myNode, "resourceType", out mResourceType);

            Dralavia.Xml.XmlHelper.ParseBool(myNode, "filterEntityId", out mFilterEntityId);
            Dralavia.Xml.XmlHelper.ParseInt(myNode, "entityId", out mEntityId);
        }
    }
