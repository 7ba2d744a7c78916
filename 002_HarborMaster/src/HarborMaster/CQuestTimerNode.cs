using System;

namespace HarborMaster
{
	// This node counts seconds while it is enabled.
	// On resetting, the count is set to zero.
    [NodeEditor( "Timer", "Logic/" )]
    [NodeInputContact("Enabled", typeof( CBoolContact ))]
    [NodeInputContact("Reset", typeof( CBoolContact ))]
    [NodeOutputContact( "Elapsed Time", typeof(CIntContact))]
    public class CQuestTimerNode : CQuestNode
    {
        private SRDateTime m_StartTime = SRDateTime.Invalid;
        private Int32      m_ElapsedTime;

        /// <summary>
        /// Time is counted only while enabled. Pausing keeps m_ElapsedTime and clears m_StartTime,
        /// so the gap while paused is not counted on the next enabled
        /// update.
        /// </summary>
        public override void Update()
        {
            base.Update();

            var enabled = GetInput( "Enabled" ) as CGenericNodeContactValue<bool>;
            var reset   = GetInput( "Reset"   ) as CGenericNodeContactValue<bool>;
            var time    = GetOutput( "Elapsed Time" ) as CGenericNodeContactValue<int>;

            if( enabled != null && enabled.Value )
            {
                var now = SRDateTime.Now();
                // On the first enabled update the clock starts and nothing is added yet.
                if( m_StartTime == SRDateTime.Invalid )
                {
                    m_StartTime = now;
                }

                if( reset != null && reset.Value )
                {
                    m_StartTime = now;
                    m_ElapsedTime = 0;
                }
                else
                {
                    var ts = now-m_StartTime;
                    
                    // Only whole seconds move the start time forward, so fractions carry over
                    // instead of being lost. Example: 0.6 s and then another 0.6 s adds 1.
                    if( ts.SecondsTotal > 0 )
                    {
                        m_ElapsedTime += (now-m_StartTime).SecondsTotal;
                        m_StartTime = now;
                    }
                }
            }
            else
            {
                m_StartTime = SRDateTime.Invalid;
            }

            if( time != null )
                time.Value = m_ElapsedTime;
        }
    }
}
