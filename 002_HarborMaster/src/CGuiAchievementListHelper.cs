/*
 * Shows a long achievement list through a fixed ring of reused GUI slots. m_iFirstElement is the
 * list index at the top and m_iFirstGuiElement is the slot showing it, so scrolling rewrites only
 * the slot that wraps around. SetAchievementList must run first.
 */
using UnityEngine;
using System.Collections.Generic;
using HarborMaster;

public class CGuiAchievementListHelper
{
	private List<CAchievement> m_AchievementList;
	private List<CGuiAchievementsCollection> m_GuiElementsList;

	private int m_iFirstElement;
	private int m_iFirstGuiElement;
    private int m_NumListElements;

    public void SetAchievementList(List<CAchievement>  _AchievementList, List<CGuiAchievementsCollection> _guiCollections)
	{
		m_AchievementList = _AchievementList;
        m_GuiElementsList = _guiCollections;
        m_NumListElements = m_GuiElementsList.Count;
    }

	/// <summary>
	/// Forward (true): the top slot takes item first+N and becomes the bottom. With N = 6, first 0
	/// and slot 0, slot 0 gets item 6, then first becomes 1 and the top slot becomes 1. Callers
	/// must keep the indices inside the list.
	/// </summary>
	public void OnSwitchListElement(bool _setToLast)
	{
		if(_setToLast)
		{
			int nextGuiElement = m_iFirstGuiElement;
			m_GuiElementsList[nextGuiElement].SetAchievement(m_AchievementList[m_iFirstElement + m_NumListElements]);

			m_iFirstElement++;
            m_iFirstGuiElement++;

            if(m_iFirstGuiElement >= m_NumListElements)
			{
				m_iFirstGuiElement = 0;
			}
		}
		else
		{
			// Backward: the bottom slot, (first slot + N - 1) mod N, takes item first-1 and
			// becomes the top.
			int lastGuiElement = m_iFirstGuiElement + (m_NumListElements - 1);
			if( lastGuiElement >= m_NumListElements )
			{
				lastGuiElement %= m_NumListElements;
			}

			int lastListElement = m_iFirstElement - 1;
			m_GuiElementsList[lastGuiElement].SetAchievement(m_AchievementList[lastListElement]);

			m_iFirstElement--;
            m_iFirstGuiElement--;

            if (m_iFirstGuiElement < 0)
			{
				m_iFirstGuiElement = m_NumListElements - 1;
			}
		}

	}

	/// <summary>
	/// Moves the achievement to the end of the list, then rewrites every visible slot from the
	/// window so the later items shift up.
	/// </summary>
	public void InsertLast(CGuiAchievementsCollection _collection)
	{
		CAchievement insertAchievment = _collection.GetAchievement();
		m_AchievementList.Remove(insertAchievment);
		m_AchievementList.Add(insertAchievment);

		int iElement = m_iFirstGuiElement;
		for(int i = m_iFirstElement; i < (m_iFirstElement + m_NumListElements); i++)
		{
			m_GuiElementsList[iElement++].SetAchievement(m_AchievementList[i]);

			if(iElement >= m_NumListElements)
			{
				iElement = 0;
			}
		}
	}
}
