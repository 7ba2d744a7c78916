/*
 * Keeps a running float total driven by the boolean Reset, Set and Add inputs and a Value input,
 * and outputs it on every update. The total is saved in the savegame under "s". The parent
 * container is marked dirty only when the number actually changes.
 */
using System;
using Dralavia.Xml;

namespace HarborMaster
{
    [NodeEditor( "Store Sum", "Logic/" )]
    [NodeOutputContact("Value", typeof(CFloatContact))]
    [NodeInputContact("Add", typeof(CBoolContact))]
    [NodeInputContact("Set", typeof(CBoolContact))]
	[NodeInputContact("Reset", typeof(CBoolContact))]
    [NodeInputContact("Value", typeof(CFloatContact))]
    public class CQuestStoredSumNode : CQuestNode
    {
        public Single Sum { get { return m_Sum; } set { m_Sum = value; } }
        private Single m_Sum;
        
        #region updategraph
        public override void Update()
        {
            base.Update();

            var add = GetInput( "Add" ) as CGenericNodeContactValue<bool>;
            var set = GetInput( "Set" ) as CGenericNodeContactValue<bool>;
			var reset = GetInput( "Reset" ) as CGenericNodeContactValue<bool>;
            var value = GetInput( "Value" ) as CGenericNodeContactValue<float>;

            var sum = GetOutput( "Value" ) as CGenericNodeContactValue<float>;
            
            // Without a Value contact no input is applied, not even Reset.
            if( value != null )
            {
                // Reset takes precedence over Set, and Add is checked separately afterwards.
                // Example with Value 5 and a sum of 10: Reset plus Add gives 0 then 5, and Set
                // plus Add gives 5 then 10.
                if( reset != null && reset.Value )
                {
                    if( m_Sum != 0f )
                    {
                        ParentContainer.SetDirty();
                        m_Sum = 0f;
                    }
                }
                else
                if( set != null && set.Value )
                {
                    if( value.Value != m_Sum )
                    {
                        ParentContainer.SetDirty();
                        m_Sum = value.Value;
                    }
                }

                // Add is applied on every update while it stays true, not once per rising edge. A
                // held Add with Value 2 over three updates adds 6.
                if( add != null && add.Value )
                {
                    if( value.Value != 0f )
                    {
                        ParentContainer.SetDirty();
                        m_Sum += value.Value;
                    }
                }
            }
            

            // Written even when no input changed the sum.
            if( sum != null )
                sum.Value = m_Sum;
        }
        #endregion updategraph


        #region saving
        public override CSerializedQuestNode GetISerializeable()
        {
            return new CSerializedQuestNode();
        }
        
        public override void SerializeToSavegame( CSerializedQuestNode serialized )
        {
            base.SerializeToSavegame(serialized);

            serialized.Add( "s", m_Sum );

        }

        public override void DeSerializeFromSaveGame( CSerializedQuestNode serialized )
        {
            base.DeSerializeFromSaveGame(serialized);

            // Saved as a float and read back with AsFloat.
            m_Sum = serialized["s"].AsFloat;
        }

        #endregion saving
    }
}
