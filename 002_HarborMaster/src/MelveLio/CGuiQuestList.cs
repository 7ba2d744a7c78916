/*
 * Keeps a scrolling list of quest buttons in step with the quest manager. Start finds the button
 * template, the list root, the two arrows and the CRShopList on the root that clips and pages the
 * buttons, then subscribes to quest added, removed and ended events. OnDestroy unsubscribes from
 * them. Added quests that have state get a cloned button in both m_questButtons and the clipped
 * list, and removals destroy the button. Each change sets a dirty flag that ScreenPostUpdate
 * consumes to lay the buttons out, before it shows only the bubbles of the rows on the current
 * page. Pressing a quest button marks it in progress and queues quest logic.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using HarborMaster;

namespace MelveLio
{
    [dralaviaCreateWrapperAttribute]
    public class CGuiQuestList : CGuiElement
    {
        GameObject m_questButtonTemplate;
        CGuiElement m_questListRoot;
        CGuiButton m_btnArrowUp;
        CGuiButton m_btnArrowDown;
        /// <summary>
        /// Set by every add, remove and clear. ScreenPostUpdate runs LayoutQuestList on the next
        /// update while it is set, and LayoutQuestList resets it.
        /// </summary>
        private bool m_bQuestListDirty;
        public Vector2 buttonDistance = new Vector2(0, 75.0f);

        private CRShopList m_clippedList;
        /// <summary>
        /// Captured once in Start, so OnResolutionChanged always measures the lower arrow from the
        /// same point and repeated resolution changes don't add up offsets.
        /// </summary>
        private Vector3 m_OrigPosUpArrow;

        /// <summary>
        /// Holds buttons in the order their quests were added, so the newest is last.
        /// ScreenPostUpdate walks it backwards because the newest show at the top.
        /// </summary>
        private List<CQuestButton> m_questButtons = new List<CQuestButton>();
        /// <summary>
        /// Held while a button is added, while one is removed and during layout, so each of these
        /// runs as a whole against m_questButtons.
        /// </summary>
        private readonly object m_questButtons_ModificationLock = new object();

        public override void Start()
        {
            base.Start();
            m_questButtonTemplate = CUnityUtils.FindGameObject(gameObject, "BtnQuestTemplate");
            CDralaviaDebug.Assert(m_questButtonTemplate != null, "BtnQuestTemplate is missing.");

            // The template is only a source for clones, so it is kept inactive, disabled and
            // unrendered. CreateQuestButton activates each clone.
            m_questButtonTemplate.SetActive(false);
            m_questButtonTemplate.GetComponent<CGuiElement>().Enabled = false;
            m_questButtonTemplate.GetComponent<CGuiElement>().RenderActive = false;
            m_questListRoot = CUnityUtils.FindScript<CGuiElement>(gameObject, "QuestListRoot");
            CDralaviaDebug.Assert(m_questListRoot != null, "QuestListRoot missing");

            m_btnArrowUp = CUnityUtils.FindScript<CGuiButton>(gameObject, "BtnArrowUp");
            CDralaviaDebug.Assert(m_btnArrowUp != null);
            m_btnArrowDown = CUnityUtils.FindScript<CGuiButton>(gameObject, "BtnArrowDown");
            CDralaviaDebug.Assert(m_btnArrowDown != null);

            m_btnArrowUp.RenderActive = false;
            m_btnArrowDown.RenderActive = false;

            // Subscribed here and removed in OnDestroy. Start must run before any quest event can
            // reach this list, because the handlers use the fields found above.
            CQuestManager.Instance.OnQuestAdded += OnQuestAdded;
            CQuestManager.Instance.OnQuestRemoved += OnQuestRemoved;
            CQuestManager.Instance.OnQuestEnded += OnQuestEnded;

            m_clippedList = m_questListRoot.GetComponent<CRShopList>();
            CDralaviaDebug.Assert(m_clippedList != null);

            m_OrigPosUpArrow = m_btnArrowUp.transform.localPosition;
        }

        public void Clear()
        {
            RemoveAllQuestButtons();
        }

        public void OnDestroy()
        {
            // Unsubscribing is skipped when the manager instance is already null.
            if (CQuestManager.Instance != null)
            {
                CQuestManager.Instance.OnQuestAdded -= OnQuestAdded;
                CQuestManager.Instance.OnQuestRemoved -= OnQuestRemoved;
                CQuestManager.Instance.OnQuestEnded -= OnQuestEnded;
            }
        }

        void OnQuestAdded(CQuest _quest, bool _isNew)
        {
            // Only quests with state get a button. The same check in OnQuestRemoved keeps removals
            // matching additions.
            if (_quest.HasState)
            {
                AddQuestButton(_quest, _isNew);
            }
        }

        void OnQuestRemoved(CQuest _quest)
        {
            if (_quest.HasState)
            {
                RemoveQuestButton(_quest);
            }
        }

        void OnQuestEnded(CQuest _quest, bool _successful)
        {
            // Only plays a sound on success. The quest's button is not touched here.
            if (_successful) {
                CAudioManager.Instance.Play("sfx_gui_quest_complete");
            }
        }

        /// <summary>
        /// Clones the template and stores the quest in UserData, which removal and button presses
        /// use to find the button. It then registers the button with the clipped list.
        /// </summary>
        void AddQuestButton(CQuest _quest, bool _isNew)
        {
            lock (m_questButtons_ModificationLock) {
            CQuestButton button = CreateQuestButton(_quest);

            button.Init(_quest);
            button.guiButton.UserData = _quest;
            button.SetParent(m_questListRoot);

            // New quests start as NEW and fly in. All others appear directly as IN_PROGRESS.
            if (_isNew)
            {         
                button.state = CQuestButton.EState.NEW;
                button.FlyIn();
            }
            else
            {
                button.state = CQuestButton.EState.IN_PROGRESS;
            }

            m_questButtons.Add(button);
            m_bQuestListDirty = true;

            // The bubble is detached while the layer is changed and the button is appended to the
            // clipped list, so neither step reaches it. It is then put back at its old local
            // position and hidden, and ScreenPostUpdate later decides whether it shows.
            CGuiElement bubble = button.GetBubbleObj ();
            Transform oldParent = bubble.transform.parent;
            Vector3 originalPos = bubble.transform.localPosition;
            bubble.ClearParent ();
            CUnityUtils.SetLayerRecursive (button.gameObject, m_clippedList.gameObject.layer);
            m_clippedList.AppendElement (button, false);
            bubble.SetParent (oldParent);
            bubble.transform.localPosition = originalPos;
            button.SetBubbleActive (false);
            }
        }

        void RemoveQuestButton(CQuest _quest)
        {
            lock (m_questButtons_ModificationLock) {
            for (int i = 0; i < m_questButtons.Count; i++)
            {
                CQuestButton questBtn = m_questButtons[i];
                // Buttons are matched by the quest in UserData, and only the first match is
                // removed. The break also stops the loop from running on over the list it just
                // shortened.
                if (questBtn.guiButton.UserData as CQuest == _quest)
                {
                    m_questButtons.Remove(questBtn);
                    m_bQuestListDirty = true;

                    // Detached and deactivated before Destroy, so it leaves the hierarchy and
                    // stops rendering at once, because Unity destroys objects only at the end of
                    // the frame.
                    questBtn.SetParent((Transform)null);
                    questBtn.gameObject.SetActive(false);
                    UnityEngine.Object.Destroy(questBtn.gameObject);
                    m_clippedList.RemoveElement(questBtn);
                    break;
                }
            }
            }
        }

        /// <summary>
        /// Destroys every button, then empties both m_questButtons and the clipped list. Clear goes
        /// through here.
        /// </summary>
        void RemoveAllQuestButtons()
        {
            for (int i = 0; i < m_questButtons.Count; i++)
            {
                CQuestButton questBtn = m_questButtons[i];
                questBtn.transform.parent = null;
                questBtn.gameObject.SetActive(false);
                UnityEngine.Object.Destroy(questBtn.gameObject);
            }

            m_questButtons.Clear();
            m_bQuestListDirty = true;

            m_clippedList.RemoveAllElements ();
        }
			
        private CQuestButton CreateQuestButton(CQuest _quest)
        {
            // Clones start at x -3000, off to the side, until SetParent and the clipped list place
            // them.
            GameObject buttonGo = UnityEngine.Object.Instantiate(m_questButtonTemplate, 
                                                                 new Vector3(-3000, 0, 0), 
                                                                 default(Quaternion)) as GameObject;
            buttonGo.SetActive(true);

            CQuestButton button = buttonGo.GetComponent<CQuestButton>();
            CDralaviaDebug.Assert(button != null, "QuestButton Template missing a CQuestButton component.");
            buttonGo.name = "QuestButton_" + CQuestManager.Instance.GetQuestName(_quest.uid);
            return button;

        }

        public override void ScreenPostUpdate(CGuiElement _Parent)
        {
            base.ScreenPostUpdate(_Parent);

            if (m_bQuestListDirty)
            {
                LayoutQuestList();
            }

            if (m_clippedList != null)
            {
                bool paged = false;
                m_clippedList.PagePosition(out paged);
                if (paged)
                {
                    //page num of first visible child in stackpanel -> we deactivate everything below it or above it plus offset
                    //we need to make sure it is only deactivated after all SetActive calls have been made in Update of CRShopList though.
                    int page = Mathf.RoundToInt(m_clippedList.PagePosition());
                    for(int i=0; i < m_questButtons.Count; i++)
                    {
                        //reverse order, since newest ones show at top
                        int reverseIdx = m_questButtons.Count-1-i;
                        CQuestButton button = m_questButtons[reverseIdx];
                        // i counts from the newest button, so it is the row index from the top.
                        // Rows page to page + NumVerticalElementsShown - 1 keep their bubbles.
                        // Example: with 5 buttons, page 1 and 3 rows shown, i 1 to 3 (list indices
                        // 3 to 1) show their bubbles, while i 0 and 4 (indices 4 and 0) hide
                        // theirs.
                        if (i < page || i >= page + m_clippedList.NumVerticalElementsShown)
                        {
                            button.SetBubbleActiveForce(false);
                        }
                        else
                        {
                            button.SetBubbleActiveForce(true);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Resets each button to unit scale and turns on its input and rendering, then clears the
        /// dirty flag.
        /// </summary>
        void LayoutQuestList()
        {
            lock (m_questButtons_ModificationLock) {
            for (int i = 0; i < m_questButtons.Count; i++)
            {
                CQuestButton button = m_questButtons[i];
                button.transform.localScale = new Vector3(1, 1, 1);
                button.Enabled = true;
                button.RenderActive = true;
            }

            m_bQuestListDirty = false;
            }
        }

        public override void OnGuiButtonEvent(CGuiButton _Button, CStateObjects.EState _eState, string _EventIdentifier)
        {
            base.OnGuiButtonEvent(_Button, _eState, _EventIdentifier);

            // The event itself must not report PRESSED, yet the button must still be in the
            // pressed state and under the mouse. Otherwise nothing is handled.
            if (_eState == CStateObjects.EState.STATE_PRESSED) return;
            if (_Button.State != CStateObjects.EState.STATE_PRESSED) return;
            if (!_Button.GetMouseOver())
                return;

            if (_EventIdentifier == "BtnQuest")
            {
                HandleQuestButtonPressed(_Button);
            }
            else if (_EventIdentifier == "BtnArrowDown" || _EventIdentifier == "BtnArrowUp")
            {
                // Arrow clicks go to the clipped list's own release handler.
                m_clippedList.OnGuiButtonReleased(_Button, _EventIdentifier);
            }
        }

        private void HandleQuestButtonPressed(CGuiButton _button)
        {            
            CQuest quest = _button.UserData as CQuest;
            CDralaviaDebug.Assert(quest != null, "Quest instance on button userdata is null: " + _button.UserData);

            // Set quest button to IN_PROGRESS + IsNew = false
            for (int i = 0; i < m_questButtons.Count; i++)
            {
                if (m_questButtons[i].guiButton.UserData as CQuest == quest)
                {
                    CQuestButton button = m_questButtons[i];
                    button.state = CQuestButton.EState.IN_PROGRESS;
                    quest.IsNew = false;
                    break;
                }
            }

            CQuestLogicParams questLogicParams = new CQuestLogicParams();
            questLogicParams.Quest = quest;
            CLogicQueueManager.Instance.QueueLogic<CQuestLogic>(questLogicParams);
        }

        public override void OnResolutionChanged ()
        {
            // Fits the clipped list to the new virtual height in whole rows, using the first
            // element's height plus padding as the row height. While the list is empty, only the
            // base call runs.
            if (m_clippedList != null)
            {
                var linkedList = m_clippedList.Elements;
                
                if(linkedList != null && linkedList.First != null && linkedList.First.Value != null)
                {
                    float viewAreaHeight = Mathf.Abs(CGuiManager.Instance.GetVirtualResolution().y - 380);

                    float oneElementHeight = linkedList.First.Value.Size.y + m_clippedList.PagePadding;
                    // Truncates to whole rows. Example: a virtual height of 768 leaves 388, and
                    // with rows of 120 + 20 = 140 that gives 2 rows, so the list becomes 2000 by
                    // 280.
                    int maxElements = (int)(viewAreaHeight / oneElementHeight);

                    m_clippedList.Size = new Vector2(2000, oneElementHeight * maxElements);
                    m_clippedList.SwipeSize = new Vector2(m_clippedList.SwipeSize.x, m_clippedList.Size.y);
                    Size = m_clippedList.Size;
                    m_clippedList.NumVerticalElementsShown = maxElements;

                    m_clippedList.SetDirty();

                    // The list's ArrowRight is placed 45 below the bottom of the visible area,
                    // measured from the up arrow's original position.
                    m_clippedList.ArrowRight.transform.localPosition = m_OrigPosUpArrow - new Vector3(0, m_clippedList.Size.y + 45, 0);
                    m_clippedList.ResetListPosition();
                }

            }

            // The base call comes after the list has been resized.
            base.OnResolutionChanged ();
        }
    }

}
