using UnityEngine;

namespace HarborMaster.Spline
{
	/// <summary>
	/// A curve sampled into numSegments pieces so that GetPosition moves along it by arc length:
	/// equal steps of t cover equal distances.
	/// </summary>
	public class Spline
	{
		private Path mPath;

		public Spline(int numSegments)
		{
			mPath = new Path(numSegments);
		}

		public void CreateBySubdivide(Curve aCurve)
		{
			mPath.Recalc(aCurve);
		}

		public Curve GetCurve()
		{
			return mPath.Curve;
		}

		/// <summary>
		/// The point at fraction t (0..1) of the curve's length.
		/// </summary>
		public Vector2 GetPosition(float t)
		{
			return mPath.Sample(t);
		}
	}
}
