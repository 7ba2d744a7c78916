using UnityEngine;
using System;

[Serializable()]
public class CGuiList : MelveLio.CClippedList<CGuiElement>
{
	/// <summary>
	/// Number of entries kept above and below the visible window in the recycled pool, set in
	/// SetElementPositions.
	/// </summary>
	protected int m_iPlaceholderBorderCount = 0;
	protected bool m_bOptimized = false;

	protected bool Optimized
	{
		get
		{
			return m_bOptimized;
		}
		set
		{
			m_bOptimized = value;
		}
	}

	/// <summary>
	/// Placeholders are entries with no real element; any positive count switches on element
	/// recycling in RefreshList.
	/// </summary>
	public void AppendPlaceholderElements( int _count )
	{
		m_iPlaceholderElements += _count;
		if( m_iPlaceholderElements > 0 )
			Optimized = true;
	}

	private int m_iLastPos;
	private int m_iAbsElementIdx = 1; //starting with 1, because the first doesn't count as placeholder
	private Action<bool> m_handler = null;
	
	protected override void RefreshList()
	{
		base.RefreshList();

		if ( m_bOptimized == false )
			return;

		float tElementHeight = GetElementSizeWithPadding().y;
		// Scroll offset expressed in whole rows; recycling happens once per row crossed.
		int newPos = ( int )( ListPosition / tElementHeight );

		if ( m_iLastPos != newPos )
		{
			// A jump of several rows in one refresh is handled one row at a time.
			int countDiff = Mathf.Abs( newPos - m_iLastPos );
			for ( int i = 0; i < countDiff; i++ )
			{
				// Find the top-most element
				float topMostHeight = 0.0f;
				CGuiElement topMostElement = null;
				foreach ( CGuiElement iterator in m_Elements )
				{
					float curElementHeight = iterator.transform.localPosition.y;
					// On scroll down this finds the highest element, on scroll up the lowest,
					// which is the one to move to the other end.
					if ( topMostElement == null
						|| ( ( m_iLastPos < newPos ) && ( curElementHeight > topMostHeight ) )
						|| ( ( m_iLastPos > newPos ) && ( curElementHeight < topMostHeight ) ) )
					{
						topMostHeight = curElementHeight;
						topMostElement = iterator;
					}
				}

				if ( m_iLastPos < newPos )
				{
					// Scrolling down. Move the top-most element to the bottom position
					if ( m_iAbsElementIdx < m_iPlaceholderBorderCount )
					{
						//we haven't reached the area where the elements are, so we stay
						m_iAbsElementIdx++;
					}
					else if ( m_iAbsElementIdx < GetTotalListCount() - NumVerticalElementsShown - m_iPlaceholderBorderCount )
					{
						//we haven't reached the bottom yet, so move an element to the bottom
						topMostElement.transform.localPosition -= new Vector3( 0.0f, tElementHeight * m_Elements.Count, 0.0f );
						m_iAbsElementIdx++;
						if ( m_handler != null )
							m_handler( true );
					}
					else if( m_iAbsElementIdx < GetTotalListCount() - NumVerticalElementsShown)
					{
						//we have reached the area of the placeholders and there is more than a full screen of elements, so we stay
						m_iAbsElementIdx++;
					}
					else
					{
						//we have reached the bottom, so we stay
						CDralaviaDebug.LogError( "Blocked up" );
					}

				}
				else
				{
					// Scrolling up. Move the bottom-most element to the top position
					if ( m_iAbsElementIdx > GetTotalListCount() - NumVerticalElementsShown - m_iPlaceholderBorderCount )
					{
						//we haven't reached the area where the elements are, so we stay
						m_iAbsElementIdx--;
					}
					else if ( m_iAbsElementIdx > m_iPlaceholderBorderCount )
					{
						//we haven't reached the top yet, so move an element to the top
						topMostElement.transform.localPosition += new Vector3( 0.0f, tElementHeight * m_Elements.Count, 0.0f );
						m_iAbsElementIdx--;
						if ( m_handler != null )
							m_handler( false );
					}
					else if ( m_iAbsElementIdx > 0 )
					{
						//we have reached the area of the placeholders and there is more than a full screen of elements, so we stay
						m_iAbsElementIdx--;
					}
					else
					{
						//we have reached the top, so we stay
						CDralaviaDebug.LogError( "Blocked down" );
					}
				}
			}
		}

		// Saved even when nothing moved so the next refresh measures only the new change.
		m_iLastPos = newPos;
	}

	protected override int GetTotalListCount()
	{
		// Adding your own elements, too
		return m_Elements.Count + m_iPlaceholderElements;
	}

	protected override void SetElementPositions()
	{
		base.SetElementPositions();
		
		if ( m_Elements != null )
		{
			// Calculate how many elements the placeholder area has (two times these elements always reside in memory)
			m_iPlaceholderBorderCount = ( m_Elements.Count - NumVerticalElementsShown ) / 2;
			if ( m_iPlaceholderBorderCount < 0 )
				m_iPlaceholderBorderCount = 0;
		}
	}

	public void SetHandler( Action<bool> _handler )
	{
		m_handler = _handler;
	}
}
