/*
 * Holds the GUI parts of one quest task row, which CQuestLogic.OnStart fills in.
 * CQuestLogic.UpdateTasks calls its setters on each refresh to show or hide the row, set its text,
 * mark it completed and pick its icon.
 */
using System.Collections.Generic;

namespace HarborMaster
{
	public class CQuestLogicTask 
	{
		public CGuiElement m_RootElement;
		public CGuiTextBox m_TaskText;
		public CGuiElement m_TaskCompletedArrow;
        public CGuiImage m_IconResources;
        public CGuiImage m_IconBuildings;   
        
        public void SetCompleted(bool completed)
		{
			// The setters that check their element do nothing when it is missing; SetImage has no
			// such check and needs both icons.
			if (m_TaskCompletedArrow)
			{
				m_TaskCompletedArrow.Enabled = completed;
				m_TaskCompletedArrow.RenderActive = completed;
			}
		}
		
		public void SetText(string text)
		{
			if (m_TaskText)
			{
				m_TaskText.Text = text;
			}
		}
		
		public void EnableTask(bool enable)
		{
			if (m_RootElement)
			{
				m_RootElement.Enabled = enable;
				m_RootElement.RenderActive = enable;
			}
		}

        /// <summary>
        /// At most one icon is shown: None hides both, while Resource and Entity show their own
        /// icon with the named sprite; any other key changes nothing.
        /// </summary>
        public void SetImage(KeyValuePair<EDisplayType, string> data)
        {
            switch (data.Key)
            {
                case EDisplayType.None:
                    m_IconResources.gameObject.SetActive(false);
                    m_IconBuildings.gameObject.SetActive(false);
                    break;

                case EDisplayType.Resource:
                    m_IconResources.gameObject.SetActive(true);
                    m_IconBuildings.gameObject.SetActive(false);
                    m_IconResources.Sprite.spriteId = m_IconResources.Sprite.GetSpriteIdByName(data.Value);
                    break;

                case EDisplayType.Entity:
                    m_IconResources.gameObject.SetActive(false);
                    m_IconBuildings.gameObject.SetActive(true);
                    m_IconBuildings.Sprite.spriteId = m_IconBuildings.Sprite.GetSpriteIdByName(data.Value);
                    break;
            }
        }
	}
	
	
}
