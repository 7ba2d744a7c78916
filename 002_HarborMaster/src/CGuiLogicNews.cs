/// <summary>
/// Shows one news item in a popup dialog. OnParams must run before OnStart, because OnStart reads
/// m_News. OnStart picks a layout: the small text area when the news has a picture URL (the picture
/// is fetched asynchronously and shown by OnImage), otherwise the big one. It then fills in the
/// title and message and pops up the dialog. Button press events set scroll flags that OnUpdate
/// turns into one scroll step per frame until a non-pressed event clears them. OnEnd stamps the
/// item's last-seen time, which drives when CNews.IsValid lets it show again.
/// </summary>
internal sealed class CGuiLogicNews : CGuiLogicBase
{
	/// <summary>
	/// Null when the params are not CNewsLogicParams, because of the as-cast; OnStart would then
	/// fail on m_News.News.
	/// </summary>
	CNewsLogicParams m_News;

	CGuiTextBox m_NewsTitle;
	CGuiTextBox m_NewsText;
	CGuiElement m_NewsImage;

	CGuiButton m_SmallScrollUp;
	CGuiButton m_SmallScrollDown;

	CGuiButton m_BigScrollUp;
	CGuiButton m_BigScrollDown;

	MelveLio.CGuiScrollArea m_ScrollArea;

	/// <summary>
	/// Set only by a press of BtnUp or BtnDown and cleared by any other button state; if both are
	/// set, OnUpdate scrolls up.
	/// </summary>
	bool m_ScrollUp;
	bool m_ScrollDown;

	public CGuiLogicNews() : base() 
	{ 
		Scene = "NewsDialog";
	}

	public override void OnParams(CLogicParams _params)
	{
		base.OnParams(_params);
		m_News = _params as CNewsLogicParams;
	}

	public override void OnStart()
	{
		base.OnStart();

		m_NewsImage = FindElement("NewsImage");
		m_NewsImage.RenderActive = false;
		m_NewsImage.Enabled = false;

		m_SmallScrollUp = FindElement("BtnUp") as CGuiButton;
		m_SmallScrollDown = FindElement("BtnDown") as CGuiButton;
		m_BigScrollUp = FindElement("BtnUp_Big") as CGuiButton;
		m_BigScrollDown = FindElement("BtnDown_Big") as CGuiButton;

		// With a picture, the small text box, small scroll area and small arrows are used and the
		// big arrows are hidden; without one, it is the other way round. The image element stays
		// hidden until OnImage receives a texture.
		if (string.IsNullOrEmpty(m_News.News.PictureUrl) == false)
		{
			m_News.News.GetPictureAsync(OnImage);
			m_NewsText = FindElement("TB_Info") as CGuiTextBox;
			m_ScrollArea = FindElement ("ScrollArea_Small") as MelveLio.CGuiScrollArea;

			m_BigScrollUp.RenderActive = false;
			m_BigScrollUp.Enabled = false;
			m_BigScrollDown.RenderActive = false;
			m_BigScrollDown.Enabled = false;
		}
		else
		{
			m_NewsText = FindElement("TB_Info_Big") as CGuiTextBox;
			m_ScrollArea = FindElement ("ScrollArea_Big") as MelveLio.CGuiScrollArea;

			m_SmallScrollUp.RenderActive = false;
			m_SmallScrollUp.Enabled = false;
			m_SmallScrollDown.RenderActive = false;
			m_SmallScrollDown.Enabled = false;
		}

		m_ScrollArea.RenderActive = true;
		m_ScrollArea.Enabled = true;

		m_NewsTitle = FindElement("TB_smallDialogTitel") as CGuiTextBox;
		CDralaviaDebug.Assert(m_NewsTitle != null);
		m_NewsTitle.Text = m_News.News.NewsTitle;

		CDralaviaDebug.Assert(m_NewsText != null);
		// Runs after the layout choice, because it measures against whichever text box m_NewsText
		// now holds.
		BuildMessageText();

		// Resets to the top after BuildMessageText may have grown the text box, so the dialog
		// opens at the first line.
		m_ScrollArea.MoveToTop();
		m_ScrollArea.SetSnapDimensions(new UnityEngine.Vector2(500f, 300f));

		CGuiElement guiButtonCloseBg = FindElement("GuiButton_CloseBg");
		if (guiButtonCloseBg != null)
		{
			guiButtonCloseBg.RenderActive = false;
			guiButtonCloseBg.Enabled = false;
		}
		PopUp("dialogBG");
		return;
	}

	private void BuildMessageText() {
		// The measured height is compared as an absolute value. Example: a box 200 high and a
		// measured y of -350 gives 350 > 200, so the box grows to 350 and is anchored at the top,
		// so the scroll area covers the whole text. A text that fits hides every arrow instead.
		var size = m_NewsText.m_TextMesh.GetMeshDimensionsForString(m_News.News.Message, true);
		CDralaviaDebug.LogWarning("Dim: "+size);
		var absSizeY = UnityEngine.Mathf.Abs(size.y);
		if (absSizeY > m_NewsText.Size.y) {
			m_NewsText.m_TextMesh.anchor = UnityEngine.TextAnchor.UpperCenter;
			CDralaviaDebug.Log("Switched textanchor to upper center for scrolling!");
			var s = m_NewsText.Size;
			s.y = absSizeY; // set size to remaining height which is needed for the scroll area to fit the whole text
			m_NewsText.Size = s;
		}
		else {
			// Hides all four arrows, including the pair OnStart already hid, so a short message
			// shows no scroll controls in either layout.
			DisableScrollButtons();
		}
		m_NewsText.Text = m_News.News.Message;
		m_NewsText.RenderActive = true;
		m_NewsText.Enabled = true;
	}

	private void DisableScrollButtons() {
		m_SmallScrollUp.RenderActive = false;
		m_SmallScrollUp.Enabled = false;
		m_SmallScrollDown.RenderActive = false;
		m_SmallScrollDown.Enabled = false;
		m_BigScrollUp.RenderActive = false;
		m_BigScrollUp.Enabled = false;
		m_BigScrollDown.RenderActive = false;
		m_BigScrollDown.Enabled = false;
	}

	public override void OnUpdate()
	{
		base.OnUpdate ();
		if (m_ScrollUp) {
			m_ScrollArea.PressUp ();
		}
		else if (m_ScrollDown) {
			m_ScrollArea.PressDown ();
		}
		return;
	}

	public override void OnEnd()
	{
		// Guarded so that a dialog started with unsuitable params can still end. Stamping the time
		// also saves the manager's local data.
		if (m_News != null && m_News.News != null)
		{
			m_News.News.UpdateLastSeenTimeStamp();
		}
		base.OnEnd();
	}

	/// <summary>
	/// Callback for GetPictureAsync, so it can arrive after the dialog has started. A null texture
	/// is ignored, and the image is shown only while m_NewsImage exists.
	/// </summary>
	public void OnImage(UnityEngine.Texture _texture)
	{
		if (_texture != null)
		{
			CDralaviaDebug.LogWarning("OnImage");
			if (m_NewsImage != null)
			{
				CDralaviaDebug.LogWarning("m_NewsImage");
				var renderer = m_NewsImage.GetComponent<UnityEngine.Renderer>();
				renderer.material.mainTexture = _texture;
				m_NewsImage.RenderActive = true;
				m_NewsImage.Enabled = true;
			}
			else
			{
				CDralaviaDebug.LogWarning("m_ImgPlayer is null! Was this CGuiFriendsElement deleted while the texture-http-request callback was still pending? This could be harmless in most cases, but is not nice.");
			}
		}
	}

	public override void OnGuiButtonEvent(CGuiButton _source, CStateObjects.EState _nEvent, string _nUID)
	{
		base.OnGuiButtonEvent(_source, _nEvent, _nUID);

		if (_nEvent == CStateObjects.EState.STATE_PRESSED) // button down
		{
			if (_nUID == "BtnUp")
			{
				m_ScrollUp = true;
			}
			else if (_nUID == "BtnDown")
			{
				m_ScrollDown = true;
			}
		}
		else if (_nEvent != CStateObjects.EState.STATE_PRESSED) // button up, released
		{
			m_ScrollUp = false;
			m_ScrollDown = false;
		}
	}

	public override void OnGuiButtonReleased(CGuiButton _source, string _uid)
	{
		// Any of these three buttons closes the dialog, which leads to OnEnd and the timestamp
		// update.
		if (_uid == "BtnExit" || _uid == "BtnBGClose" || _uid == "BtnOk")
		{
			CLogicManager.Instance.RemoveLogic(this);
		}
	}
}
