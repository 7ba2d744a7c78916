/*
 * A tutorial node that queues a dialog once its boolean "Trigger" input turns true. After that, it
 * raises its "Triggered" output once the dialog reports that it has been shown. The node passes
 * itself in the dialog parameters, and SetDialogShown sets the shown flag. Only that shown flag
 * goes into the save game, under key "t". The title, description and image settings are stored as
 * XML attributes.
 */
using System.Collections.Generic;
using Dralavia.Xml;

namespace HarborMaster
{
    public class CQuestTutorialDialogNode : CQuestTutorialNode
    {
        int m_descriptionLocaId;
        int m_titleLocaId;
        string m_imageName = string.Empty;
        /// <summary>
        /// Set when the dialog is queued; it is not saved, so a reload can queue the dialog again if it was not yet shown.
        /// </summary>
        bool m_bTriggered;
        /// <summary>
        /// Set by SetDialogShown. It drives the Triggered output, and it is the only state written
        /// to the save game.
        /// </summary>
        bool m_bDialogTriggered;
        
        public int DescriptionLocaId { get { return m_descriptionLocaId; } set { m_descriptionLocaId = value; } }
        public int TitleLocaId { get { return m_titleLocaId; } set { m_titleLocaId = value; } }
        public string ImageName { get { return m_imageName; } set { m_imageName = value; } }

        public override void Update()
        {
            base.Update();
            var trigger = GetInput( "Trigger" ) as CGenericNodeContactValue<bool>;
            var outTriggered = GetOutput( "Triggered" ) as CGenericNodeContactValue<bool>;
            
            // The dialog is queued at most once per loaded instance. If the save shows it was
            // already displayed, it is not queued again.
            if ( !m_bTriggered && !m_bDialogTriggered && trigger != null && trigger.Value )
            {
                m_bTriggered = true;
                CTutorialDialogLogicParams param = new CTutorialDialogLogicParams("Tutorial", m_titleLocaId, m_descriptionLocaId);
                param.SpriteName = m_imageName;
                param.TutDialogNode = this;
                CLogicQueueManager.Instance.QueueLogic<CTutorialDialogLogic>(param);

                // The node is marked dirty only when it takes part in the save game, so the parent
                // container can persist the change.
                if (SerializeToSaveGame)
                    ParentContainer.SetDirty();
            }

            // The output latches to true and is only written while it is still false.
            if (m_bDialogTriggered && outTriggered != null && outTriggered.Value == false )
                outTriggered.Value = m_bDialogTriggered;
        }
        
        public override void Serialize( XmlNode myNode, Dictionary<CNodeContact,XmlElement> serializedContacts, bool useReflection )
		{
			base.Serialize( myNode, serializedContacts ,useReflection );
			XmlHelper.AddAttribute( myNode, "descLocaId", m_descriptionLocaId.ToString() );
			XmlHelper.AddAttribute( myNode, "titleLocaId", m_titleLocaId.ToString() );
			XmlHelper.AddAttribute( myNode, "imageName", m_imageName.ToString() );
		}

        public override void DeSerialize( XmlNode myNode )
		{
			base.DeSerialize(myNode);
			XmlHelper.ParseInt( myNode, "descLocaId", out m_descriptionLocaId );
			XmlHelper.ParseInt( myNode, "titleLocaId", out m_titleLocaId );
			// These keys must match the ones written in Serialize.
			XmlHelper.ParseString( myNode, "imageName", out m_imageName );
		}

        public override CSerializedQuestNode GetISerializeable()
        {
            // Returns an empty container that SerializeToSavegame then fills with the "t" flag.
            return new CSerializedQuestNode();
        }

        public override void SerializeToSavegame( CSerializedQuestNode serialized )
        {

            if( serialized is CSerializedQuestNode)
            {
                CSerializedQuestNode serializedNode = serialized as CSerializedQuestNode;
                // "t" is the key that DeSerializeFromSaveGame reads back.
                serializedNode.Add( "t", m_bDialogTriggered );
            }
            else
            {
                CDralaviaDebug.LogError("serialized needs to be of type CSerializedQuestNode for a CQuestTutorialDialogNode!");
            }
            
        }

        public override void DeSerializeFromSaveGame( CSerializedQuestNode serialized )
        {
            if ( serialized is CSerializedQuestNode )
            {
                CSerializedQuestNode serializedNode = serialized as CSerializedQuestNode;
                // Restores only the shown flag. m_bTriggered starts false, so the dialog can be
                // queued again if it had not been shown.
                m_bDialogTriggered = serializedNode["t"].AsBool;
            }
            else
            {
				throw new GameConfigException( "serialized needs to be of type CSerializedQuestNode for a CQuestTutorialDialogNode!" );
            }
        }

        /// <summary>
        /// Because the node passes itself in the queued dialog parameters, the dialog side can
        /// reach it to make this call.
        /// </summary>
        public void SetDialogShown()
        {
            m_bDialogTriggered = true;
        }
    }
}
