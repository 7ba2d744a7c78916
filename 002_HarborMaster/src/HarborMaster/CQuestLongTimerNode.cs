
/*
 * Measures the time elapsed since a start moment and writes it as total seconds, days, hours,
 * minutes and seconds to whichever outputs exist. The start moment begins unset. It is set by a
 * rising Start edge, by Reset while Reset is true, or on the first Update when there is no Start
 * input. The start moment is stored in the save game under "st".
 */
namespace HarborMaster
{
    public class CQuestLongTimerNode : CQuestNode
    {
        private bool m_LastResetState = false;
        private bool m_LastStartState = false;

        private SRDateTime m_StartTime = SRDateTime.Invalid;

        public CQuestLongTimerNode()
            : base()
        {
        }

        public override void Update()
        {
            base.Update();
            // Contacts are looked up by name on each update, and any missing one is skipped.
            CGenericNodeContactValue<bool> inputStart = GetInput("Start") as CGenericNodeContactValue<bool>;
            CGenericNodeContactValue<bool> inputReset = GetInput("Reset") as CGenericNodeContactValue<bool>;

            CGenericNodeContactValue<int> outputTimeTotal = GetOutput("Total Seconds") as CGenericNodeContactValue<int>;
            CGenericNodeContactValue<int> outputDays = GetOutput("Days") as CGenericNodeContactValue<int>;
            CGenericNodeContactValue<int> outputHours = GetOutput("Hours") as CGenericNodeContactValue<int>;
            CGenericNodeContactValue<int> outputMinutes = GetOutput("Minutes") as CGenericNodeContactValue<int>;
            CGenericNodeContactValue<int> outputSeconds = GetOutput("Seconds") as CGenericNodeContactValue<int>;

            // An unset start time is set to now on first update when no Start input exists, so the
            // timer still runs without a Start signal.
            if (inputStart == null && m_StartTime == SRDateTime.Invalid)
            {
                m_StartTime = SRDateTime.Now();
            }

            if (inputReset != null)
            {
                // While Reset stays true the start time is renewed on every update, so the outputs
                // stay near zero until Reset drops.
                if (inputReset.Value)
                {
                    m_StartTime = SRDateTime.Now();
                }

                // The parent container is marked dirty on every change of Reset, in either
                // direction.
                if ((m_LastResetState && !inputReset.Value) || (!m_LastResetState && inputReset.Value))
                {
                    ParentContainer.SetDirty();
                }
                m_LastResetState = inputReset.Value;
            }

            if (inputStart != null)
            {
                // Start only takes effect on a rising edge while no start time is set.
                if (inputStart.Value && !m_LastStartState && m_StartTime == SRDateTime.Invalid)
                {
                    // Once any start time exists, including one set by Reset, further Start edges
                    // have no effect.
                    m_StartTime = SRDateTime.Now();
                    ParentContainer.SetDirty();
                }
                m_LastStartState = inputStart.Value;
            }

            // When no start time is set, the outputs get the values of a default SRTimeSpan.
            SRTimeSpan diffTime = new SRTimeSpan();
            if (m_StartTime != SRDateTime.Invalid)
            {
                diffTime = SRDateTime.Now() - m_StartTime;
            }

            if (outputTimeTotal != null)
            {
                outputTimeTotal.Value = diffTime.SecondsTotal;
            }

            if (outputDays != null)
            {
                outputDays.Value = diffTime.Days();
            }

            if (outputHours != null)
            {
                outputHours.Value = diffTime.Hours();
            }

            if (outputMinutes != null)
            {
                outputMinutes.Value = diffTime.Minutes();
            }

            if (outputSeconds != null)
            {
                outputSeconds.Value = diffTime.Seconds();
            }

        }

        /// <summary>
        /// Each call returns a new, empty serialized node for the save data to be written into.
        /// </summary>
        public override CSerializedQuestNode GetISerializeable()
        {
            return new CSerializedQuestNode();
        }

        public override void SerializeToSavegame(CSerializedQuestNode serialized)
        {
            base.SerializeToSavegame(serialized);

            // Saved as the start time's Seconds value and restored through the SRDateTime int
            // constructor.
            serialized.Add("st", m_StartTime.Seconds);
        }

        public override void DeSerializeFromSaveGame(CSerializedQuestNode serialized)
        {
            base.DeSerializeFromSaveGame(serialized);

            m_StartTime = new SRDateTime(serialized["st"].AsInt);
        }
    }
}
