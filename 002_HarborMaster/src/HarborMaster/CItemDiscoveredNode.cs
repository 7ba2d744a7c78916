/*
 * A quest node that turns item-discovery events from CWorldManager into output values. The handler
 * is subscribed in Initialize and removed in OnFinished, and each event is queued. Each Update
 * publishes at most one queued event on the Item Id, Location and Newly Discovered outputs, and
 * writes -1, -1 and false when the queue is empty. Inside an achievement container the handler
 * also asks the parent container to update the node.
 */
using System;
using System.Collections.Generic;

namespace HarborMaster
{
    [ 
        NodeOutputContact("Item Id", typeof(CIntContact)),
        NodeOutputContact("Location", typeof(CIntContact)),
        NodeOutputContact("Newly Discovered", typeof(CBoolContact)),
        NodeEditor("Item Discovered", "Events/", IsTriggerNode = true)
    ]
    public class CItemDiscoveredNode : CQuestNode
    {
        /// <summary>
        /// Buffers events so that several discoveries between updates are published on consecutive
        /// Update calls instead of overwriting each other.
        /// </summary>
        private Queue<_ItemDiscover_> m_discoverQueue = new Queue<_ItemDiscover_>();

        public CItemDiscoveredNode() 
            : base()
        {
        }

        public override void Initialize(int id, string name)
        {
            base.Initialize(id, name);

            CWorldManager.Instance.delegateItemDiscoveredAtLocation += this.OnItemDiscovered;
        }

        public override void OnFinished()
        {
            base.OnFinished();

            CWorldManager.Instance.delegateItemDiscoveredAtLocation -= this.OnItemDiscovered;
        }

        public override void Update()
        {
            base.Update();

            CIntContact contactLocationId = GetOutput("Location") as CIntContact;
            CIntContact contactItemId = GetOutput("Item Id") as CIntContact;
            CBoolContact contactIsNew = GetOutput("Newly Discovered") as CBoolContact;

            // Example: two events queued before an update yield the first on this call and the
            // second on the next; the call after that writes -1, -1, false.
            if (m_discoverQueue.Count > 0)
            {
                _ItemDiscover_ newItem = m_discoverQueue.Dequeue();
                contactLocationId.Value = (int)newItem.location;
                contactItemId.Value = newItem.itemId;
                contactIsNew.Value = newItem.isNew;
            }
            else
            {
                contactLocationId.Value = -1;
                contactItemId.Value = -1;
                contactIsNew.Value = false;
            }
        }

        /// <summary>
        /// notify a discovered item being added to inventory
        /// </summary>
        private void OnItemDiscovered(CRTypes.EWorldLocation l, Int32 i, bool n)
        {
            // _ItemDiscover_ is a value type filled field by field, so the queue holds copies of
            // each event.
            _ItemDiscover_ newItem;
            newItem.location = l;
            newItem.itemId = i;
            newItem.isNew = n;

            m_discoverQueue.Enqueue(newItem);

            // Only achievement containers are told that the node needs an update.
            if (this.ParentContainer.IsAchievementContainer)
            {
                this.ParentContainer.NotifyNodeNeedsUpdate(this);
            }
        }
    }
}
