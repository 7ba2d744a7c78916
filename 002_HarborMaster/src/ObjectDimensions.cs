/*
 * Computes an axis-aligned box around a GameObject's child meshes, relative to that object's
 * position, and tests 2D points against it. GetObjectDimensions gathers mesh filters under each
 * direct child except those named ChildComponents and WookaArea. It offsets every vertex by its
 * mesh object's position relative to the root and keeps the minimum and maximum per axis.
 * HitTestXY checks a point against that box's x and y extent, with the edges counting as hits.
 */
using System.Collections.Generic;
using UnityEngine;

public struct ObjectDimensions
{
	public Vector3 m_vCenterPos;
	public Vector3 m_vSize;

	/// <summary>
	/// Default value with zero center and size, returned for a null object.
	/// </summary>
	public static readonly ObjectDimensions zero;

	/// <summary>
	/// Example: center (0,0) with size (4,2) accepts x from -2 to 2 and y from -1 to 1.
	/// </summary>
	public bool HitTestXY(Vector2 _XY)
	{
		if (_XY.x >= m_vCenterPos.x - m_vSize.x * 0.5f && _XY.x <= m_vCenterPos.x + m_vSize.x * 0.5f)
		{
			if (_XY.y >= m_vCenterPos.y - m_vSize.y * 0.5f && _XY.y <= m_vCenterPos.y + m_vSize.y * 0.5f)
			{
				return true;
			}
		}

		return false;
	}

	public static ObjectDimensions GetObjectDimensions(GameObject _Obj)
	{
		if (_Obj == null)
		{
			return ObjectDimensions.zero;
		}

		Vector3 vMin = new Vector3(0, 0, 0);
		Vector3 vMax = new Vector3(0, 0, 0);

		// With no vertices the limits stay at these extremes, giving center 0 and a size of
		// negative infinity on each axis.
		Vector3 vMinInit = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
		Vector3 vMaxInit = new Vector3(float.MinValue, float.MinValue, float.MinValue);

		vMin = vMinInit;
		vMax = vMaxInit;

		Vector3 vObjectPos = _Obj.transform.position;

		int nIndex;

		List<MeshFilter> vMeshFilters = new List<MeshFilter>(8);
		for (int i = 0; i < _Obj.transform.childCount; ++i)
		{
			Transform vChild = _Obj.transform.GetChild(i);
			if (vChild != null)
			{
				if (vChild.name != "ChildComponents" && vChild.name != "WookaArea")
				{
					MeshFilter[] vFilters = vChild.GetComponentsInChildren<MeshFilter>();
					for (int j = 0; j < vFilters.Length; ++j)
					{
						vMeshFilters.Add(vFilters[j]);
					}
				}
			}
		}

		for (nIndex = 0; nIndex < vMeshFilters.Count; ++nIndex)
		{
			Mesh vMesh = vMeshFilters[nIndex].sharedMesh;
			Bounds vBounds = vMesh.bounds;
			Vector3 vChildPos = vMeshFilters[nIndex].gameObject.transform.position;
			Vector3[] vVertices = vMesh.vertices;
			foreach (Vector3 vVertice in vVertices)
			{
				// Local vertex plus the position offset only; rotation and scale are not applied.
				// Example: child at x 2, root at x 1 and vertex at x 0.5 give 1.5.
				Vector3 vPos = vVertice + (vChildPos - vObjectPos);

				if (vPos.x < vMin.x)
				{
					vMin.x = vPos.x;
				}

				if (vPos.x > vMax.x)
				{
					vMax.x = vPos.x;
				}

				if (vPos.y < vMin.y)
				{
					vMin.y = vPos.y;
				}

				if (vPos.y > vMax.y)
				{
					vMax.y = vPos.y;
				}

				if (vPos.z < vMin.z)
				{
					vMin.z = vPos.z;
				}

				if (vPos.z > vMax.z)
				{
					vMax.z = vPos.z;
				}
			}
		}

		Vector3 vCenter = (vMin + vMax) * 0.5f;
		Vector3 vNewSize = vMax - vMin;

		ObjectDimensions vRet = new ObjectDimensions();
		vRet.m_vSize = vNewSize;
		vRet.m_vCenterPos = vCenter;
		return vRet;
	}
}
