using System.Collections.Generic;

namespace HarborMaster.Spline
{
	public static class MathUtils
	{
		/// <summary>
		/// Brings an angle into [0, 360), the range Quaternion.eulerAngles reports.
		/// </summary>
		public static float NormalizeAngleInDegree(float aAngle)
		{
			aAngle %= 360.0f;
			if (aAngle < 0.0f)
			{
				aAngle += 360.0f;
			}
			return aAngle;
		}

		/// <summary>
		/// One coordinate of the Bezier curve from aStart to aEnd with the given control points, at
		/// t in [0, 1] (de Casteljau).
		/// </summary>
		public static float GetBezier(float aStart, float aEnd, float t, List<float> aControlPoints)
		{
			float[] points = new float[aControlPoints.Count + 2];
			points[0] = aStart;
			for (int i = 0; i < aControlPoints.Count; i++)
			{
				points[i + 1] = aControlPoints[i];
			}
			points[points.Length - 1] = aEnd;

			for (int n = points.Length - 1; n > 0; n--)
			{
				for (int i = 0; i < n; i++)
				{
					points[i] = points[i] + (points[i + 1] - points[i]) * t;
				}
			}
			return points[0];
		}
	}
}
