using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// can be used to navigate along a path
/// call Init if the amount of points was changed after initialisation!
/// </summary>
public class CPath
{
	// The path points
	private List<Vector3>		m_path		= null;
	/// <summary>
	/// Position along the whole path, kept in 0..1 by the CurrentPosition setter.
	/// </summary>
	private float				m_curPos	= 0.0f;
	/// <summary>
	/// Normalised length of one segment. Points are spaced evenly by index, not by distance, so for
	/// 5 points this is 0.25.
	/// </summary>
	private float				m_fPointDistance = 0.0f;

	/// <summary>
	/// With the same value as the segment length, Update moves one segment per unit of delta time.
	/// A 5-point path is crossed in 4 seconds.
	/// </summary>
	private float				m_posAdvanceRatio = 1.0f;

	public CPath(List<Vector3> _Path)
	{
		m_path = _Path;
		Init();
	}

	/// <summary>
	/// vStartPos is included in path
	/// </summary>
	public CPath(Vector3 _vStartPos, List<Vector3> _Path)
	{
		// Capacity is set to fit the start point plus every given point.
		m_path = new List<Vector3>(_Path.Count + 1);
		m_path.Add(_vStartPos);
		for (int i = 0; i < _Path.Count; ++i)
		{
			m_path.Add(_Path[i]);
		}

		Init();
	}

    /// <summary>
    /// get the current position in this path.
    /// the range for the passed value is from 0 to 1, for every value in between is interpolatet.
    /// </summary>
    public float CurrentPosition
    {
        get { return m_curPos; }
        set { m_curPos = Mathf.Clamp01(value); }
    }

	/// <summary>
    /// Call this if you changed the points of the path after initialisation
	/// </summary>
	public void Init()
	{
		// With fewer than 2 points the earlier values are kept, and GetPosition does not use them.
		if (m_path.Count >= 2)
		{
			m_fPointDistance = 1.0f / (m_path.Count - 1);
			m_posAdvanceRatio = 1.0f / (m_path.Count - 1);
		}
	}

	public int CalcSegmentBegin(float _Position)
	{
		// get the segment int
		int iSegmentBegin = Mathf.FloorToInt(_Position / m_fPointDistance);

		// clamp the index
		iSegmentBegin = System.Math.Min(System.Math.Max(iSegmentBegin, 0), m_path.Count - 2);

		return iSegmentBegin;
	}

	public Vector3 GetPosition(float _Position)
	{
		if (m_path.Count >= 2)
		{
			//calc the segment of the path we are currently in
			int iSegmentBegin = CalcSegmentBegin(_Position);

			// Calculate the relative position in this segment
			// in mathematical terms, this is a Value between 0 and 1
			float fSegmentValue = (_Position - m_fPointDistance * iSegmentBegin) / m_fPointDistance;

			// return the interpolated vector of the points of this segment
			Vector3 result = Vector3.Lerp(m_path[iSegmentBegin], m_path[iSegmentBegin + 1], fSegmentValue);
			return result;
		}
		else if (m_path.Count == 1)
		{
			// if path is to short, just return the position
			return m_path[0];
		}

		// An empty path returns the origin.
		return Vector3.zero;
	}

	public void Update(float _fDeltaT)
	{
		CurrentPosition += _fDeltaT * m_posAdvanceRatio;
	}

    public Vector3 GetCurrentPosition()
    {
        return GetPosition(m_curPos);
    }

	public void DrawGizmos(Color _GizmoColor)
	{
		// The gizmo colour is restored at the end, so other gizmo drawing keeps its own colour.
		Color ocol = Gizmos.color;
		Gizmos.color = _GizmoColor;
		for ( int i = 0; i < m_path.Count - 1; ++i )
		{
			Gizmos.DrawLine (m_path[i], m_path[i + 1]);
		}

		Gizmos.DrawSphere (GetCurrentPosition (), 30.0f);

		Gizmos.color = ocol;
	}
}
