using UnityEngine;



/// <summary>
/// Holds a stationary together with two integer values.
/// </summary>
internal sealed class CStationaryEntry
{
	private CEntityStationary m_Stationary;
	private int m_Index;
	private int m_Count;



	public CEntityStationary Stationary
	{
		get { return m_Stationary; }
		set { m_Stationary = value; }
	}
	
	
	public int Index
	{
		get { return m_Index; }
		set { m_Index = value; }
	}
	
	
	public int Count
	{
		get { return m_Count; }
		set { m_Count = value; }
	}
}
