/*
 * Moves a point along a smoothed path through given 2D nodes at a set speed and turns a rotation
 * angle to follow it. The constructor sums straight-line distances between nodes into cumulative
 * lengths and subdivides a Curve into a Spline. Progress mCurTime is a distance mapped onto the
 * spline as the fraction mCurTime / mTotalTime. Callers call StartInterpolation, then Update each
 * frame. Update eases speed changes, advances the position, turns toward an explicit target or
 * along the motion, and fires the node-reached, rotation-finished and movement-finished delegates.
 */
using UnityEngine;
using System.Collections.Generic;
using HarborMaster.Spline;

namespace HarborMaster.Spline
{
	public class SplineInterpolator
	{
		public bool rotateBeforeStartMoving = true;
		public bool doAutoRotate = true;
		public Vector2 position = new Vector2();
		public CDralaviaGenericDelegate<System.Action> delegateNextNodeReached;
		public CDralaviaGenericDelegate<System.Action> delegateMovementFinished;
		public CDralaviaGenericDelegate<System.Action> delegateRotationFinished;

		public enum EState
		{
			NONE,
			RESET,
			MOVING,
			ROTATING,
			FINISHED
		};

		private EState mState = EState.NONE;
		
		public float rotationAngle = 0;

		private Vector2 mLastPosition = new Vector2();

		private float mSpeed = 125.0f;
		private float mSpeedFactor = 1.0f;
		public float rotationSpeed = 60.0f;


		/// <summary>
		/// Index of the last node passed; -1 means none yet, so the first Update sets it to 0 and
		/// fires the node-reached delegate.
		/// </summary>
		private int mCurNode = -1;

		private Spline mSpline;

		/// <summary>
		/// Cumulative straight-line distance from the first node to each node; the first entry is
		/// always 0.
		/// </summary>
		private List<float> mNodeArcLengths;

		/// <summary>
		/// Despite the names these hold distances: travelled so far and total path length.
		/// </summary>
		private float mCurTime = 0.0f;
		private float mTotalTime = 0.0f;
		
		/// <summary>
		/// Null while no explicit rotation is running; Update uses it to choose between target
		/// rotation and direction-following.
		/// </summary>
		private float? mTargetRotationAngle;
		private float mTargetRotationStartAngle = 0;
		private float mTargetRotationTime = 0;
		
		private float mSpeedFactorChangeStart;
		private float mSpeedFactorChangeTarget;
		private float mSpeedFactorChangeTime;
		private float mSpeedFactorChangeTimeTotal;
		
		// angle param equals: rotation angle 0 -> original directed down; 90 = directed to the right;  -90 = directed to the left
		public SplineInterpolator(List<Vector2> aNodes, float aStartRotationAngle)
		{
			position = aNodes[0];
			rotationAngle = aStartRotationAngle;
			mTotalTime = 0.0f;
			this.mNodeArcLengths = new List<float>(aNodes.Count);
			for (int i = 0; i < aNodes.Count; i++)
			{
				// Example: nodes (0,0), (3,4), (3,10) give lengths 0, 5, 11 and a total of 11.
				this.mNodeArcLengths.Add(this.mTotalTime);
				if (i < aNodes.Count - 1)
				{
					Vector2 curDir = aNodes[i + 1] - aNodes[i];
					float len = curDir.magnitude;
					this.mTotalTime += len;
				}
			}

			Curve curv = new Curve(aNodes);
			// One spline segment per 20 units, at least one: a total of 11 gives 1, a total of 100
			// gives 5.
			int numSegments = (int)(this.mTotalTime / 20.0f);
			if (numSegments < 1)
			{
				numSegments = 1;
			}

			this.mSpline = new Spline(numSegments);
			this.mSpline.CreateBySubdivide(curv);
			this.Reset();
		}

		// in units per second
		public float speed
		{
			get
			{
				return this.mSpeed;
			}
			set
			{
				this.mSpeed = value;
			}
		}

		public float speedFactor
		{
			get
			{
				return this.mSpeedFactor;
			}
			set
			{
				this.mSpeedFactor = value;
			}
		}

		public int numNodes
		{
			get
			{
				return this.mNodeArcLengths.Count;
			}
		}

		public int currentNode
		{
			get
			{
				return this.mCurNode;
			}
		}

		public float currentTime
		{
			get
			{
				return this.mCurTime;
			}
		}

		public float totalTime
		{
			get
			{
				return this.mTotalTime;
			}
		}

		public float targetRotationAngle
		{
			get
			{
				// Reading .Value throws when no target is set, so check hasTargetRotationAngle
				// first.
				return this.mTargetRotationAngle.Value;
			}
			set
			{
				// Setting a target captures the current angle as the start and restarts the blend
				// at 0.
				mTargetRotationAngle = value;
				mTargetRotationStartAngle = rotationAngle;
				mTargetRotationTime = 0.0f;
			}
		}

		public bool hasTargetRotationAngle
		{
			get
			{
				return this.mTargetRotationAngle.HasValue;
			}
		}
		
		public void Reset()
		{
			this.mState = EState.RESET;
			this.mCurTime = 0.0f;
			// Position and rotation are left as they are; only progress and state restart.
			this.mCurNode = -1;
		}

		public void StartInterpolation()
		{
			// With fewer than two nodes there is no path, so movement ends at once and the
			// finished delegate fires.
			if(this.mSpline.GetCurve().nodes.Count < 2)
			{
				FinishInterpolation();
				return;
			}
	
			// If the facing differs from the first segment's direction, the object turns first.
			// Update switches from ROTATING to MOVING when the turn completes.
			if (doAutoRotate == true && !this.hasTargetRotationAngle)
			{
				// calc new rotation
				Vector2 dir = this.mSpline.GetCurve().nodes[1] - this.mSpline.GetCurve().nodes[0];
				float? calcRot = this.CalculateRotationFromDirection(dir);
				if (calcRot.HasValue)
				{
					if (Mathf.Approximately(calcRot.Value, rotationAngle) == false)
					{
						RotateTo(calcRot.Value);
						return;
					}
				}
			}

			this.mState = EState.MOVING;
		}

		/// <summary>
		/// Update blends linearly over aDuration; for example 1 to 0.5 over 2 s is 0.75 after 1 s.
		/// A duration of 0 or less is never applied.
		/// </summary>
		public void ChangeSpeedOverTime(float aDestSpeedFactor, float aDuration)
		{
			this.mSpeedFactorChangeStart = this.mSpeedFactor;
			this.mSpeedFactorChangeTarget = aDestSpeedFactor;
			this.mSpeedFactorChangeTime = aDuration;
			this.mSpeedFactorChangeTimeTotal = aDuration;
		}

		public void FinishInterpolation()
		{
			this.mState = EState.FINISHED;
			if (delegateMovementFinished != null && delegateMovementFinished.Valid)
			{
				delegateMovementFinished.Invoke();
			}
		}

		public bool IsFinished()
		{
			return this.mState == EState.FINISHED;
		}

		public void SetToCurrentPathDirection()
		{
			int curNode = this.mCurNode;
			if (curNode < 0)
			{
				curNode = 0;
			}

			if (curNode >= this.numNodes - 1)
			{
				return;
			}
			
			var v1 = this.mSpline.GetCurve().nodes[curNode];
			var v2 = this.mSpline.GetCurve().nodes[curNode + 1];
			// Direction is measured from the current position to the next node, so it snaps the
			// angle toward where the object is heading now.
			Vector2 dir = v2 - position;
			float? calcRot = this.CalculateRotationFromDirection(dir);

			if (calcRot.HasValue)
			{
				if (Mathf.Approximately(calcRot.Value, rotationAngle) == false)
				{
					rotationAngle = calcRot.Value;
				}
			}
		}

		public void RotateTo(float aAngle)
		{
			this.targetRotationAngle = aAngle;
			this.mState = EState.ROTATING;
		}

		public void Update()
		{
			// Nothing happens before StartInterpolation or after finishing.
			if (this.mState == EState.RESET || this.mState == EState.FINISHED)
			{
				return;
			}

			if (this.mSpeedFactorChangeTime > 0.0f)
			{
				this.mSpeedFactorChangeTime -= CUtils.DeltaTime;
				if (this.mSpeedFactorChangeTime < 0.0f)
				{
					this.mSpeedFactorChangeTime = 0.0f;
				}

				float lerp = 1.0f - this.mSpeedFactorChangeTime / this.mSpeedFactorChangeTimeTotal;
				this.mSpeedFactor = this.mSpeedFactorChangeStart + (this.mSpeedFactorChangeTarget - this.mSpeedFactorChangeStart) * lerp;
			}
			
			mLastPosition = new Vector2(position.x, position.y);

			if (this.mState == EState.MOVING)
			{
				// Distance per frame is speed times factor times frame time, for example 125 * 1 *
				// 0.02 = 2.5 units; the clamp stops progress at the path end.
				this.mCurTime += this.mSpeed * this.mSpeedFactor * CUtils.DeltaTime;

				if (mCurTime > this.mTotalTime)
				{
					this.mCurTime = this.mTotalTime;
				}

				position = this.mSpline.GetPosition(this.mCurTime / this.mTotalTime);
			}

			// now do the rotation
			if (this.hasTargetRotationAngle)
			{
				// based on targetRotationAngle
				Quaternion angle0 = Quaternion.Euler(new Vector3(0, 0, mTargetRotationStartAngle));
				Quaternion angle1 = Quaternion.Euler(new Vector3(0, 0, targetRotationAngle));

				// The blend advances rotationSpeed / 200 per second, so at 60 every turn takes
				// about 3.3 s regardless of its size.
				this.mTargetRotationTime += (1.0f / 200.0f) * rotationSpeed * CUtils.DeltaTime; 
				this.mTargetRotationTime = Mathf.Clamp(this.mTargetRotationTime, 0.0f, 1.0f);

				Quaternion quat = Quaternion.Lerp(angle0, angle1, this.mTargetRotationTime);
				rotationAngle = quat.eulerAngles.z;

				// Clamp returns exactly 1 once the blend overshoots, so this equality check does
				// fire.
				if (mTargetRotationTime == 1.0f)
				{
					Debug.Log("rotation finished");
					this.mTargetRotationAngle = null;
					// Only a turn started in ROTATING state releases movement; a target set while
					// moving leaves the state alone.
					if (this.mState == EState.ROTATING)
					{
						this.mState = EState.MOVING;
					}

					if (delegateRotationFinished != null && delegateRotationFinished.Valid)
					{
						delegateRotationFinished.Invoke();
					}
				}
			}
			else
			{
				// Without a target, the angle follows this frame's displacement by at most
				// rotationSpeed degrees per second. No movement gives no direction and leaves the
				// angle unchanged.
				if (doAutoRotate == true)
				{
					// based on movement direction
					Vector2 rotDir = position - mLastPosition;
					HandleRotate(rotDir, CUtils.DeltaTime * rotationSpeed);
				}
			}

			// calc cur node
			while (mCurNode < this.numNodes - 1 && mNodeArcLengths[mCurNode + 1] <= mCurTime)
			{
				mCurNode++;
				if (this.delegateNextNodeReached != null && this.delegateNextNodeReached.Valid)
				{
					delegateNextNodeReached.Invoke();
				}
			}

			if (mCurTime >= this.mTotalTime)
			{
				FinishInterpolation();
			}
		}

		public void SetTargetRotationByDirection(Vector2 aDir)
		{
			float? calcRot = this.CalculateRotationFromDirection(aDir);
			if (calcRot.HasValue)
			{
				this.targetRotationAngle = calcRot.Value;
			}
		}

		private void HandleRotate(Vector2 upVector, float stepPerSec)
		{
			float? calcRot = CalculateRotationFromDirection(upVector);
			if (calcRot.HasValue)
			{
				this.rotationAngle = Mathf.MoveTowardsAngle(this.rotationAngle, calcRot.Value, stepPerSec);
			}
		}

		public float? CalculateRotationFromDirection(Vector2 aDir)
		{
			// A zero-length direction has no angle, so callers receive null and keep the current
			// rotation.
			if (Mathf.Approximately(aDir.magnitude, 0.0f) == true)
			{
				return null;
			}

			aDir.Normalize();
			// Acos of y gives the angle from the positive y axis, and a negative x makes it
			// negative. For example (1,0) gives 90 degrees and (0,-1) gives 180 before the final
			// normalization.
			float angle = Mathf.Acos(aDir.y);
			if (aDir.x < 0.0f)
			{
				angle = -angle;
			}

			// Converts radians to degrees (180 / pi).
			angle *= 57.29578f;
			angle = MathUtils.NormalizeAngleInDegree(angle);
			return angle;
		}
	}
}
