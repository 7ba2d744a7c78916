/*
 * Keeps the buttons registered with it and allows one selection at a time. Select clears the
 * previous button before marking the new one, and AddButton refuses buttons deeper than MaxDepth
 * or already listed.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Gui button group class
/// </summary>
public class CGuiButtonGroup : CGuiElement
{
	// The buttons
	List<CGuiButton> m_lstButtons = new List<CGuiButton>(8);

	// The last button being selected
	CGuiButton m_SelectedButton = null;

	// Maximum search depth
	[SerializeField()]
	private int m_iMaxDepth = 5;

	/// <summary>
	/// Selecting the button that is already selected sets it false and then true, so its callback
	/// fires twice.
	/// </summary>
	public void Select(CGuiButton _Button)
	{
		if(this.m_SelectedButton != null)
		{
			this.m_SelectedButton.Selected = false;
		}

		this.m_SelectedButton = _Button;
		this.m_SelectedButton.Selected = true;
	}

	public CGuiButton GetSelected()
	{
		return this.m_SelectedButton;
	}

	public bool AddButton(CGuiButton _Button, int _iDepth)
	{
		if(_iDepth > this.m_iMaxDepth)
		{
			return false;
		}

		foreach(CGuiButton btn in this.Buttons)
		{
			// Duplicates are detected by reference, so each button is listed at most once.
			if(btn == _Button)
			{
				return false;
			}
		}

		this.Buttons.Add(_Button);

		return true;
	}

	public List<CGuiButton> Buttons
	{
		get { return this.m_lstButtons; }
		set { this.m_lstButtons = value; }
	}

	public int MaxDepth
	{
		get { return this.m_iMaxDepth; }
		set { this.m_iMaxDepth = value; }
	}
}
