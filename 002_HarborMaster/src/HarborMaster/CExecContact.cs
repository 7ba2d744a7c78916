/*
 * Carries execution between nodes of a graph. When a contact executes, it stamps the time and
 * fires OnExec. An output contact then runs the input at the end of its first link, so chains run
 * as nested calls. An input contact runs its parent quest node's OnUpdate. The static DoExecutions
 * switch turns this off for every contact at once.
 */
using System;
using UnityEngine;

namespace HarborMaster {

    [ContactFactory("Exec Contact")]
    public class CExecContact : CGenericNodeContact<CExec> {
        /// <summary>
        /// Stays -1 until the first execution. After that it holds Time.unscaledTime, which ignores
        /// the game's time scale.
        /// </summary>
        private float lastExecutionTime = -1f;

        public CDralaviaGenericDelegate<Action> OnExec;

        /// <summary>
        /// Static, so one value governs every CExecContact.
        /// </summary>
        private static bool doExecutions = true;
        public static bool DoExecutions {
            get { return CExecContact.doExecutions; }
            set { CExecContact.doExecutions = value; }
        }

        public CExecContact() {
        }

        public float LastExecutionTime {
            get { return this.lastExecutionTime; }
            set { this.lastExecutionTime = value; }
        }

        /// <summary>
        /// Outputs accept several links, but Execute only ever follows Connections[0].
        /// </summary>
        public override bool AllowsMultipleLinks {
            get { return ContactType == ContactTypeEnum.Output; }
        }

        /// <summary>
        /// Output contacts pass the execution on along their first link to the input at its end,
        /// and an input contact asks its parent quest node to update.
        /// </summary>
        public void Execute() {
            // While the switch is off, nothing happens at all: the timestamp is not updated,
            // OnExec is not fired and nothing is passed on.
            if (DoExecutions) {
                lastExecutionTime = Time.unscaledTime;
                if (CDralaviaGenericDelegate<Action>.IsValid(OnExec)) {
                    OnExec.Invoke();
                }

                if (ContactType == ContactTypeEnum.Output) {
                    if (Connections.Count > 0) {
                        // A link whose end is not a CExecContact ends the chain quietly.
                        CExecContact execContact = Connections[0].EndContact as CExecContact;
                        if (execContact != null) {
                            execContact.Execute();
                        }
                    }
                } else {
                    CQuestNode node = Parent as CQuestNode;
                    if (node != null) {
                        node.OnUpdate();
                    }
                }
            }
        }
    }
} // namespace HarborMaster
