/*
 * Quest node that finishes once the ship whose uid arrives on the Ship UID input is rejected or
 * times out. From the moment the quest is added, it collects the uids of declined ships from the
 * entity manager events into a stack. After the Trigger input turns true the node is registered,
 * and Update pops the stack looking for the watched uid. On a match it records the decline,
 * unsubscribes from the events and keeps the Triggered output true; only the declined flag is
 * saved.
 */
using HarborMaster;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace HarborMaster
{
	public class CQuestGenericShipDeclined : CQuestNode
	{
		private bool m_Registered = false;
		private bool m_ShipWasDeclined = false;
		
		/// <summary>
		/// Uids pushed by OnShipDeclined. Update drains this stack while registered, so uids that
		/// do not match are discarded.
		/// </summary>
		private Stack<int> m_ShipDeclinedBeforeRegistration = new Stack<int>();
		public CQuestGenericShipDeclined ()
		{
		}

		public override void OnQuestAdded(bool _isNew)
		{
			base.OnQuestAdded(_isNew);
			
			CEntityManager.Instance.OnShipRejected += OnShipDeclined;
            CEntityManager.Instance.OnShipTimedOut += OnShipDeclined;
		}
		
		public override void OnFinished()
		{
			base.OnFinished();
			CEntityManager.Instance.OnShipRejected -= OnShipDeclined;
            CEntityManager.Instance.OnShipTimedOut -= OnShipDeclined;
		}
		
        public override void Update()
        {
            base.Update();

            CGenericNodeContactValue<bool> triggerInput 		= GetInput("Trigger") as CGenericNodeContactValue<bool>;
            CGenericNodeContactValue<bool> triggeredNodeOut 	= GetOutput("Triggered") as CGenericNodeContactValue<bool>;
            CGenericNodeContactValue<int> tempShipIdInput	 	= GetInput("Ship UID") as CGenericNodeContactValue<int>;

            // Registration happens once; later false Trigger values do not undo it.
            if (!m_Registered && triggerInput != null && triggerInput.Value)
            {
                m_Registered = true;
                ParentContainer.SetDirty();
            }

            if (m_Registered && !m_ShipWasDeclined && tempShipIdInput != null)
            {
                // For example, the stack holds 7 with 9 on top and the watched uid is 7. Then 9 is
                // popped and dropped, 7 matches, and Finish runs.
                while (m_ShipDeclinedBeforeRegistration.Count > 0)
                {
                    int uid = m_ShipDeclinedBeforeRegistration.Pop();
                    if (uid == tempShipIdInput.Value)
                    {
                        m_ShipDeclinedBeforeRegistration.Clear();
                        Finish();
                        break;
                    }
                }
            }
			
            if (m_Registered && m_ShipWasDeclined && triggeredNodeOut != null && !triggeredNodeOut.Value)
            {
                triggeredNodeOut.Value = true;
                ParentContainer.SetDirty();
            }
        }

		private void Finish()
		{
			m_ShipWasDeclined = true;
			ParentContainer.SetDirty();

            CEntityManager.Instance.OnShipRejected -= OnShipDeclined;
            CEntityManager.Instance.OnShipTimedOut -= OnShipDeclined;
		}
		
		public void OnShipDeclined(CEntityShip ship)
		{
			if (ship!= null && ship.uid != -1)
			{
				this.m_ShipDeclinedBeforeRegistration.Push(ship.uid);
			}
		}
		
		public override CSerializedQuestNode GetISerializeable()
		{
			return new CSerializedQuestNode();
		}

		public override void SerializeToSavegame(CSerializedQuestNode serialized)
		{
			serialized.Add("t", m_ShipWasDeclined);
		}

	    public override void DeSerializeFromSaveGame(CSerializedQuestNode serialized)
		{
			this.m_ShipWasDeclined = serialized["t"].AsBool;
		}
	}
}
