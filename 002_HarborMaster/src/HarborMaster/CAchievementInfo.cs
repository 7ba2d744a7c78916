/*
 * Describes one registered achievement: its prefab name, whether it is enabled, and an optional
 * portal id, read from and written back to an XML achievement element.
 */
namespace HarborMaster
{
	using Dralavia.Xml;

	public class CAchievementInfo
	{
		public int sortIndex;
		
		/// <summary>
		/// -1 means no portal id; IsPortalAchievement tests for values above it.
		/// </summary>
		int m_AlvarioId = -1;
		string m_Name;
		bool m_Enabled = true;

		public CAchievementInfo(string name, bool enabled)
		{
			m_Name = name;
			m_Enabled = enabled;
		}

		/// <summary>
		/// Attributes that are missing or unparseable leave the field defaults, so an element with
		/// only a prefab name yields an enabled, non-portal entry.
		/// </summary>
		public CAchievementInfo(XmlNode node)
		{
			int alvarioId = -1;

			if (XmlHelper.ParseInt(node, "alvarioId", out alvarioId))
			{
				m_AlvarioId = alvarioId;
			}

			bool enabled = true;
			if (XmlHelper.ParseBool(node, "enabled", out enabled))
			{
				m_Enabled = enabled;
			}
			XmlHelper.ParseString(node, "prefabName", out m_Name);
		}

		public string PrefabName
		{
			get { return m_Name; }
			set { m_Name = value; }
		}

		public int AlvarioId
		{
			get { return m_AlvarioId; }
			set { m_AlvarioId = value; }
		}

		public bool IsPortalAchievement
		{
			get { return m_AlvarioId > -1; }
		}

		public bool Enabled
		{
			get { return m_Enabled; }
			set { m_Enabled = value; }
		}

		public void Serialize(XmlNode parent)
		{
			XmlElement element = new XmlElement(parent);
			element.Name = "achievement";
			parent.AppendChild(element);

			XmlHelper.AddAttribute(element, "prefabName", m_Name);
			// Only non-default values are written, matching the defaults the XML constructor falls
			// back to, so a round trip restores the same state.
			if (!Enabled)
			{
				XmlHelper.AddAttribute(element, "enabled", m_Enabled.ToString());
			}
			if (IsPortalAchievement)
			{
				XmlHelper.AddAttribute(element, "alvarioId", m_AlvarioId.ToString());
			}
		}
	}
}
