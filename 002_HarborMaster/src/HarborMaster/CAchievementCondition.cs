/*
 * Holds the display and progress state of one achievement condition: counts, completion flags,
 * text and an image identifier. Progress-based conditions work out Percentage and IsDone from the
 * counts, while other conditions use the stored done flag.
 */
namespace HarborMaster
{
	using UnityEngine;
	
	public class CAchievementCondition
	{
		private bool m_HasProgress;
		private int m_CurProgress;
		private int m_MaxProgress;
		private bool m_IsPercentage;
		private string m_FormattedText;
		private bool m_ConditionCompleted;
		private bool m_IsDone;
		private Tk2dImageIdentifier m_ImageIdentifier = new Tk2dImageIdentifier(EDisplayType.None, string.Empty);


		public bool HasProgress
		{
			get { return m_HasProgress; }
			set { m_HasProgress = value; }
		}

		public int CurProgress
		{
			get { return m_CurProgress; }
			set { m_CurProgress = value; }
		}

		public int MaxProgress
		{
			get { return m_MaxProgress; }
			set { m_MaxProgress = value; }
		}

		public bool IsPercentage
		{
			get { return m_IsPercentage; }
			set { m_IsPercentage = value; }
		}

		/// <summary>
		/// Fraction of MaxProgress reached, clamped to 0..1; for example 3 of 4 gives 0.75 and 150
		/// of 100 gives 1. A MaxProgress of zero returns 0 rather than dividing by zero.
		/// </summary>
		public float Percentage
		{
			get
			{
				if (m_MaxProgress != 0)
				{
					return Mathf.Clamp01(m_CurProgress / (float)m_MaxProgress);
				}
				else
				{
					return 0.0f;
				}
			}
		}

		public bool ConditionCompleted
		{
			get { return m_ConditionCompleted; }
			set { m_ConditionCompleted = value; }
		}

		/// <summary>
		/// With progress, the setter's value is ignored and the result comes from the counts, so 0
		/// of 0 already counts as done.
		/// </summary>
		public bool IsDone
		{
			get
			{
				if (m_HasProgress)
				{
					return m_CurProgress >= m_MaxProgress;
				}
				else
				{
					return m_IsDone;
				}
			}
			set { m_IsDone = value; }
		}

		public string FormattedText
		{
			get { return m_FormattedText; }
			set { m_FormattedText = value; }
		}

		public Tk2dImageIdentifier ImageIdentifier
		{
			get { return m_ImageIdentifier; }
			// Null is swapped for an empty identifier, so readers never get null.
			set
			{
				m_ImageIdentifier = value;
				if (m_ImageIdentifier == null)
				{
					m_ImageIdentifier = new Tk2dImageIdentifier(EDisplayType.None, string.Empty);
				}
			}

		}
	}
}
