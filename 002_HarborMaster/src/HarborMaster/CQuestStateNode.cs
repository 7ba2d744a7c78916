/*
 * Represents one quest state whose output is true when all its state inputs are satisfied, or when
 * OverrideQuestCompleted forces it. Update ANDs the values of the CStateInputContact inputs and
 * writes the result to every bool output. GetInputStates, GetImages and GetInputTexts build arrays
 * over the visible state inputs in the same order, so one index refers to the same input in each.
 * Title and description come from optional string inputs or from localization ids, and these ids
 * are stored with the quest giver as XML attributes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dralavia.Xml;
using Random = UnityEngine.Random;

namespace HarborMaster
{
    // QuestStates are seperated by toggels.
    [NodeOutputContact("OUT", typeof(CBoolContact))]
    [NodeEditor("State", "Quest/")]
    public class CQuestStateNode : CQuestNode
    {
        private bool m_OverrideQuestCompletedTrigger;
        private Int32 m_TitleLocaId;
        private Int32 m_QuestDescriptionLocaId;

    	// per default no quest giver is set, then the quest appears nowhere in the library
    	// still, it will appear when a fullfilled condition has told the quest to show up.
        public CQuestStateNode() : base()
        {
			// NONE is also what DeSerialize assigns when the questGiver attribute is absent.
			QuestGiver = CRTypes.EQuestGiver.NONE;
        }

        public override void Initialize( Int32 id, string name )
        {
            base.Initialize( id, name );
        }

        // What a hack!  :)
        public bool OverrideQuestCompleted { get { return m_OverrideQuestCompletedTrigger; } set{ m_OverrideQuestCompletedTrigger = value; } }

        #region GetSet
        public Int32 QuestTitleLocaId { get{ return m_TitleLocaId; } set{ m_TitleLocaId = value;  } }
        #endregion // GetSet
	
		/// <summary>
		/// Uses the "Title" input when it exists as a string contact; otherwise looks up
		/// m_TitleLocaId through the localization manager.
		/// </summary>
		public String Title
		{
			get
			{
				var titleInput = GetInput( "Title" ) as CGenericNodeContactValue<string>;

				if( titleInput == null )
					return CSingleton<CDralaviaLocaManager>.GetInstance().Get( m_TitleLocaId );
				return titleInput.Value;
			}
		}

		/// <summary>
		/// Same fallback as Title, using the "Description" input and m_QuestDescriptionLocaId.
		/// </summary>
		public String Description
		{
			get
			{
				var descInput = GetInput( "Description" ) as CGenericNodeContactValue<string>;

				if( descInput == null )
					return CSingleton<CDralaviaLocaManager>.GetInstance().Get( m_QuestDescriptionLocaId );
				return descInput.Value;
			}
		}

		public Int32 QuestDescriptionLocaId { get { return m_QuestDescriptionLocaId; } set { m_QuestDescriptionLocaId = value; } }
		public CRTypes.EQuestGiver QuestGiver { get; set; }

        public override void Update()
        {
            base.Update();

            // Starts true, so a node with no state inputs outputs true.
            var scriptResult = true;

            CStateInputContact current;
            // Inputs that are not CStateInputContact are ignored, and the first false one decides
            // the result. Hidden inputs are not filtered here, so a false hidden state input in
            // m_Inputs still keeps the state false. Example: inputs true, false, true give false.
            foreach( var it in m_Inputs )
            {
                current = it as CStateInputContact;
                if( current != null && !current.Value )
                {
                    scriptResult = false;
                    break;
                }
            }

            // The override wins over any input; the false result in the example above becomes
            // true.
            if( m_OverrideQuestCompletedTrigger )
                scriptResult = true;

            foreach( var it in m_Outputs )
            {
                // Outputs of any other type receive no value and only produce a warning on each
                // update.
                var current2 = it as CGenericNodeContactValue<bool>;
                if( current2 != null )
                    current2.Value = scriptResult;
                else
                    CDralaviaDebug.LogWarning( "CQuestStateNode has an output that differs from CGenericNodeContactValue<bool>, Outcome might not as expected!" );
            }
        }


        /// <summary>
        /// Counts the visible state inputs in InputNodes. GetInputStates, GetImages and
        /// GetInputTexts size their arrays with this count and fill them in the same loop order, so
        /// their entries line up by index.
        /// </summary>
        public Int32 GetInputCount()
        {
            CStateInputContact current;
            var ret = 0;
            foreach( var it in this.InputNodes )
            {
                current = it as CStateInputContact;
                if( current != null && !current.IsHidden )
                    ret++;
            }

            return ret;
        }

        public Boolean[] GetInputStates()
        {
            var states = new Boolean[GetInputCount()];

            var index = 0;
            foreach( var it in this.InputNodes )
            {
                CStateInputContact tmpIn = it as CStateInputContact;
                if( tmpIn != null && !tmpIn.IsHidden )
                {
                    // The override is ORed in, so every entry reads true while the override is
                    // set.
                    states[ index ] = tmpIn.Value || m_OverrideQuestCompletedTrigger;
                    index++;
                }
            }

            return states;
        }

        /// <summary>
        /// KeyValue is DisplayType and ImageId. Unused images (text only) == Invalid
        /// </summary>
        public KeyValuePair< EDisplayType, String >[] GetImages()
        {
            CStateInputContact tmpIn;
            KeyValuePair< EDisplayType, String >[] imageIds = new KeyValuePair<EDisplayType, string>[GetInputCount()];
            
            var index = 0;
            foreach( var it in this.InputNodes )
            {
                tmpIn = it as CStateInputContact;

                if( tmpIn != null && !tmpIn.IsHidden )
                {
                    imageIds[ index ] = new KeyValuePair<EDisplayType, string>( tmpIn.DisplayType, tmpIn.DisplayImageName );
                    index++;
                }
            }

            return imageIds;
        }

        public String[] GetInputTexts()
        {
            CStateInputContact tmpIn;
            var inputTexts = new String[ GetInputCount() ];

            var index = 0;
            foreach( var it in this.InputNodes )
            {
                tmpIn = it as CStateInputContact;
                if( tmpIn != null && !tmpIn.IsHidden )
                {
                    inputTexts[ index ] = tmpIn.GetFormattedText();
                    index++;
                }
            }

            return inputTexts;
        }

        #region serialize
        public override void Serialize( Dralavia.Xml.XmlNode myNode, Dictionary<CNodeContact, Dralavia.Xml.XmlElement> serializedContacts, Boolean useReflection )
        {
            base.Serialize(myNode, serializedContacts, useReflection);

            Dralavia.Xml.XmlNode descAttr = new Dralavia.Xml.XmlAttribute( myNode );
            descAttr.Name = "descLocaId";
            descAttr.InnerText = m_QuestDescriptionLocaId.ToString(  );

            myNode.AddAttribute( descAttr );

            descAttr = new Dralavia.Xml.XmlAttribute( myNode );
            descAttr.Name = "titleLocaId";
            descAttr.InnerText = m_TitleLocaId.ToString();

            myNode.AddAttribute( descAttr );

            descAttr = new Dralavia.Xml.XmlAttribute( myNode );
            descAttr.Name = "questGiver";
            // Stored as the enum's integer value, so reordering EQuestGiver members changes what
            // saved graphs mean.
            descAttr.InnerText = ((int)QuestGiver).ToString();

            myNode.AddAttribute( descAttr );
        }

        public override void DeSerialize(XmlNode myNode)
        {
            base.DeSerialize(myNode);

            Int32 desc;
            
            // Missing loca ids keep their current values, but a missing questGiver resets to NONE.
            if( XmlHelper.ParseInt( myNode, "descLocaId", out desc ) )
            {
                m_QuestDescriptionLocaId = desc;
            }

            Int32 tit;
            if( XmlHelper.ParseInt( myNode, "titleLocaId", out tit ) )
            {
                m_TitleLocaId = tit;
            }

            int quest = 0;
            if( XmlHelper.ParseInt( myNode, "questGiver", out quest ))
            {
                // Any parsed integer is cast directly to EQuestGiver.
                QuestGiver = (CRTypes.EQuestGiver)quest;
            }
            else
            {
                QuestGiver = CRTypes.EQuestGiver.NONE;
            }
        }
        #endregion
    }
}
