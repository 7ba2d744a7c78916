/*
 * Shows a quest dialog once, the first time its Trigger input is true, and reports through
 * Triggered whether that has happened. The title and description localization ids are set on the
 * node and stored as XML attributes, while the shown flag is saved in the savegame under "t".
 * Update never clears the flag, so later true triggers do not open the dialog again, even after a
 * reload that restores it.
 */
using System;
using System.Collections.Generic;

namespace HarborMaster
{
    // Sometimes, you want to show a simple dialog box, that 
    // doesn't have any further interaction.
	// The dialog box update the output "Triggered" when it is shown for the first time.
	// dialog box waits for an incoming "Trigger", that lets it appear.
    [NodeEditor("Show Dialog", "Actions/")]
    [NodeOutputContact( "Triggered", typeof( CBoolContact ) )]
    [NodeInputContact( "Trigger", typeof( CBoolContact ) )]
    public class CQuestShowDialogNode : CQuestNode
    {
        public int TitleLocaID { get { return m_TitleLocaID; } set { m_TitleLocaID = value; } }
        public int DescriptionLocaID { get { return m_DescriptionLocaID; }set { m_DescriptionLocaID = value;  }}
        /// <summary>
        /// Set on the first true Trigger and afterwards only kept or restored. It serves both as
        /// the once-only guard and as the value of the Triggered output.
        /// </summary>
        private bool  m_WasTriggeredAtLeastOnce = false;
        private int m_TitleLocaID = 0;
        private int m_DescriptionLocaID = 0;

        #region serialize
        public override void Serialize( Dralavia.Xml.XmlNode myNode, Dictionary<CNodeContact, Dralavia.Xml.XmlElement> serializedContacts, bool useReflection )
        {
            base.Serialize(myNode, serializedContacts, useReflection);

            var descAttr = new Dralavia.Xml.XmlAttribute( myNode );
            descAttr.Name = "descriptionLocaID";
            descAttr.InnerText = m_DescriptionLocaID.ToString();

            myNode.AddAttribute( descAttr );

            descAttr = new Dralavia.Xml.XmlAttribute( myNode );
            descAttr.Name = "titleLocaID";
            descAttr.InnerText = m_TitleLocaID.ToString();

            myNode.AddAttribute( descAttr );
        }

        public override void DeSerialize(Dralavia.Xml.XmlNode myNode)
        {
            base.DeSerialize(myNode);

            // When ParseInt returns false the current id is kept, so a node loaded without the
            // attribute keeps 0.
            Int32 desc = 0;
            if( Dralavia.Xml.XmlHelper.ParseInt( myNode, "descriptionLocaID", out desc ) )
            {
                m_DescriptionLocaID = desc;
            }

            desc = 0;
            if( Dralavia.Xml.XmlHelper.ParseInt( myNode, "titleLocaID", out desc ) )
            {
                m_TitleLocaID = desc;
            }
        }
            
        #endregion

        public override void Update()
        {
            base.Update();

            var trigger            = GetInput( "Trigger"   ) as CGenericNodeContactValue<bool>;
			var triggerOutput      = GetOutput( "Triggered" ) as CGenericNodeContactValue<bool>;

            if( trigger != null )
            {
                if( trigger.Value )
                {
                    if( !m_WasTriggeredAtLeastOnce )
                    {
                        // The container is marked dirty only on the transition that opens the
                        // dialog, not on later true triggers.
                        ParentContainer.SetDirty();

                        // Queues a CDialog built from the "QuestDialog" id plus the title and
                        // description ids. This node does not wait for the dialog; Triggered turns
                        // true in the same update.
                        CLogicManager.Instance.AddLogic< CDialog >( 
                            new CRDialogIds("QuestDialog", m_TitleLocaID, m_DescriptionLocaID) );
                    }

                    m_WasTriggeredAtLeastOnce = true;
                }
            }

			// Written every update, so Triggered stays true from the showing update onward.
			if (triggerOutput != null)
			{
				triggerOutput.Value = m_WasTriggeredAtLeastOnce;
			}
        }

        public override void SerializeToSavegame( CSerializedQuestNode serialized )
        {
            // A null argument logs an error here and saves nothing, whereas loading with null
            // throws.
            CSerializedQuestNode us = serialized as CSerializedQuestNode;
            if( us != null )
            {
                us.Add( "t", m_WasTriggeredAtLeastOnce );

            }
            else
            {
                string message = "serialized needs to be of type CSerializedQuestNode for a CQuestShowDialogNode!";
                CDralaviaDebug.LogError( message );
            }
        }

        public override void DeSerializeFromSaveGame( CSerializedQuestNode serialized )
        {
            CSerializedQuestNode other = serialized as CSerializedQuestNode;
            if( other != null )
                m_WasTriggeredAtLeastOnce = other["t"].AsBool;
            else
                throw new GameConfigException( "serialized needs to be of type CSerializedQuestNode for a CQuestShowDialogNode!" );
        }

        public override CSerializedQuestNode GetISerializeable()
        {
            return new CSerializedQuestNode();
        }
    }
}
