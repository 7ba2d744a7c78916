/*
 * Reparameterizes a 2D curve by arc length. Recalc samples the curve at evenly spaced parameters
 * and stores cumulative chord lengths. Sample turns a fraction of the total length into a curve
 * parameter by binary search over that table, followed by linear interpolation. Recalc must run
 * before Sample, and IsInitialized reports whether it has.
 */
using UnityEngine;



namespace HarborMaster
{
	namespace Spline
	{
		internal sealed class Path
		{
			public Path(int _resolution)
			{
				m_Parameterization = new float[_resolution];
				// This is the parameter step between samples, so a resolution of 4 gives a step of
				// 0.25.
				m_Resolution = 1.0f / _resolution;
				
				Length = float.NaN;
			}



			public float Length
			{
				get { return m_Length; }
				private set { m_Length = value; }
			}
			
			
			public Curve Curve
			{
				get { return m_Curve; }
				private set { m_Curve = value; }
			}



			public bool IsInitialized()
			{
				return !float.IsNaN(Length);
			}
			
			
			public int Resolution
			{
				get { return m_Parameterization.Length; }
			}
			
			
			public void Recalc(Curve _Curve)
			{
				Curve = _Curve;
				Vector2 lastPos = _Curve.Sample(0.0f);
				float lastPosX = lastPos.x;
				float lastPosY = lastPos.y;
				
				int numSteps = m_Parameterization.Length;
				float totalLength = 0.0f;
				for (int i = 0; i < numSteps; ++i)
				{
					// Entry i holds the length up to t = (i + 1) * step, so the last entry covers
					// t = 1 and equals the total length.
					float t = (i + 1) * m_Resolution;
					Vector2 curPos = _Curve.Sample(t);
					
					float dcx = lastPosX - curPos.x;
					float dcy = lastPosY - curPos.y;
					
					totalLength += Mathf.Sqrt(dcx*dcx + dcy*dcy);
					
					m_Parameterization[i] = totalLength;
					
					lastPosX = curPos.x;
					lastPosY = curPos.y;
				}
				
				Length = totalLength;
			}
			

			public Vector2 Sample(float _t)
			{
				if (_t <= 0.0f)
				{
					return Curve.Sample(0.0f);
				}
				else if (_t >= 1.0f)
				{
					return Curve.Sample(1.0f);
				}
				
				
				int pickedT = -1;
				{
					int i = 0;
					int begin = 0;
					int end = Resolution - 1;
					
					float absT = _t * this.Length;
					
					while (begin <= end)
					{
						// Example with table [1, 3, 4, 6] and Length 6: Sample(0.5) gives absT 3.
						// At i = 1 the bounds are [1, 3), which fails, so begin becomes 2. At i =
						// 2 the bounds are [3, 4), and that index is picked.
						i = begin + (end - begin) / 2;
						
						float curBound = m_Parameterization[i];
						float prevBound = i <= 0 ? 0.0f : m_Parameterization[i - 1];
						
						if ((absT < curBound) && (absT >= prevBound))
						{
							pickedT = i;
							break;
						}
						else if (absT < curBound)
						{
							end = i - 1;
						}
						else
						{
							begin = i + 1;
						}
					}
				}
				
				CDralaviaDebug.Assert(pickedT != -1);
				
				
				// Find out the exact position between the two sample points:
				
				float prevParam;
				float curParam;
				
				if (pickedT == 0)
				{
					prevParam = 0.0f;
				}
				else
				{
					prevParam = m_Parameterization[pickedT - 1];
				}
				curParam = m_Parameterization[pickedT];
				
				CDralaviaDebug.Assert(prevParam <= _t*this.Length && curParam >= _t*this.Length);
				
				// Interpolated parameter in range [0.0f, 1.0f] - which defines which exact position on the spline we are talking about:
				
				float interpolated = (_t*this.Length - prevParam) / (curParam - prevParam);
				
				CDralaviaDebug.Assert(interpolated >= 0.0f && interpolated <= 1.0f);
				
				
				// Return:
				
				return Curve.Sample((pickedT + interpolated) * m_Resolution);
			}
			
			
			private float m_Resolution;
			private float[] m_Parameterization;
			private float m_Length = float.NaN;
			private Curve m_Curve = null;
		}
	}
}
