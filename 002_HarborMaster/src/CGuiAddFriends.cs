/*
 * Lets the player send a friend request by name. A text input backs the SearchInputTxt box, and
 * OnUpdate enables the search button only while the input is non-empty. The search button or the
 * Return key sends the request through CFriendsManager. The response callback either closes this
 * dialog and queues a confirmation, or keeps it open and queues an error dialog.
 */
using UnityEngine;
using HarborMaster;

public class CGuiAddFriends :CGuiLogicBase
{
    /// <summary>
    /// Text box that displays the typed text; the editing itself happens in m_input.
    /// </summary>
    private CGuiTextBox m_searchInputFakeInputField;
    private CGuiButton m_searchButton;
    private CGuiTextInput m_input;
    /// <summary>
    /// Kept for the response callback, which receives only the response, to use in its log line and
    /// dialog parameter.
    /// </summary>
    private string m_searchForName;

    public CGuiAddFriends()
    {
        m_searchForName = string.Empty;
        IsPopup = false;
        Scene = "AddFriendsDialog";
    }

    public override void OnParams(CLogicParams _Params)
    {
        base.OnParams(_Params);
    }

    public override void OnStart()
    {
        PopUp("MenuBG");
        base.OnStart();

        m_searchButton = FindElement("BtnSearch") as CGuiButton;

        m_searchInputFakeInputField = FindElement("SearchInputTxt") as CGuiTextBox;
        m_searchInputFakeInputField.Text = string.Empty;

        var form = new CGuiTextInputForm(m_searchInputFakeInputField);
        // Email keyboard layout on touch screens.
        form.m_KeyboardType = TouchScreenKeyboardType.EmailAddress;
        m_input = new CGuiTextInput(form, false);
        m_input.SetInputText(m_searchInputFakeInputField, string.Empty);
    }

    public override void OnUpdate()
    {
        base.OnUpdate();

        m_input.Update();

        // NextState is only set on a real transition, not every frame.
        if (CanSearch(GetSearchInput()))
        {
            if (m_searchButton.State == CStateObjects.EState.STATE_DISABLED)
            {
                m_searchButton.NextState = CStateObjects.EState.STATE_NORMAL;
            }
        }
        else if (m_searchButton.State != CStateObjects.EState.STATE_DISABLED)
        {
            m_searchButton.NextState = CStateObjects.EState.STATE_DISABLED;
        }


        if (Input.GetKeyDown(KeyCode.Return))
        {
            OnSearch(GetSearchInput());
        }
    }

    private bool CanSearch(string searchName)
    {
        return searchName.Length > 0;
    }

    private string GetSearchInput()
    {
        string input = m_input.GetInputText(m_searchInputFakeInputField, true);
     
        return input;
    }

    public override void OnGuiButtonReleased(CGuiButton _Button, string _EventIdentifier)
    {
        base.OnGuiButtonReleased(_Button, _EventIdentifier);

        switch (_EventIdentifier)
        {
            case "BtnSearch":
                OnSearch(GetSearchInput());
                break;

            case "BtnInput":
                m_input.ChangeInputObject(m_searchInputFakeInputField);
                break;

            case "BtnBGClose":
                CLogicManager.Instance.RemoveLogic(this);
                break;
        }
    }


    /// <summary>
    /// Each call sends a new request and replaces the remembered name.
    /// </summary>
    private void OnSearch(string name)
    {
        m_searchForName = name;

        CFriendsManager.GetInstance().AddFriend(m_searchForName, InvitationAnswered);
    }

    private void InvitationAnswered(CErrorResponse response)
    {
        CDralaviaDebug.Log("Received AddFriend response for: " + m_searchForName + ": " + response);

        // A null response counts as success, like error code 0. On failure the dialog stays open,
        // so the name can be changed and the search retried.
        if (response == null || response.errorCode == 0)
        {
            CLogicManager.Instance.RemoveLogic(this);

            CRDialogIds dialogResultInfo = new CRDialogIds("FriendRequestSend", 10000, 10008);
            dialogResultInfo.DescriptionLocaParams = new object[] { m_searchForName };
            dialogResultInfo.delegateDialogResult += OnSendInvitationDialogResult;

            CLogicQueueManager.Instance.QueueLogic<CDialog>(dialogResultInfo);
        }
        else
        {
            // The error dialog's message comes from the response's error code.
            int msgId = response.GetErrorCodeLocaId();
            CRDialogIds dialogResultInfo = new CRDialogIds("FriendNotFound", 10000, msgId);
            dialogResultInfo.DescriptionLocaParams = new object[] { m_searchForName };
            dialogResultInfo.delegateDialogResult += OnSearchResultDialogResult;

            CLogicQueueManager.Instance.QueueLogic<CDialog>(dialogResultInfo);
        }
    }


    /// <summary>
    /// Dialog results are ignored; these handlers only fill the delegate.
    /// </summary>
    private void OnSendInvitationDialogResult(CRDialogResult dialogResult)
    {

    }

    private void OnSearchResultDialogResult(CRDialogResult dialogResult)
    {

    }

}
