/*
 * Defines a boolean node contact that also carries display settings: a text localisation id, a
 * display type, an image name and a hidden flag. These are written to and read back from XML
 * attributes. GetFormattedText builds the contact's display text from the localised string and the
 * start node of its first connection.
 */
using UnityEngine;
using Dralavia.Xml;
using HarborMaster;


[ContactFactoryAttribute("State Input Contact")]
public class CStateInputContact : CGenericNodeContactValue<bool>
{
	private string m_displayImageName = string.Empty;

	private EDisplayType m_displayType;

	private int m_textLocaID;

	private bool m_isHidden;


	public int TextLocaID
	{
		get
		{
			return m_textLocaID;
		}
		set
		{
			m_textLocaID = value;
		}
	}

	public EDisplayType DisplayType
	{
		get
		{
			return m_displayType;
		}
		set
		{
			m_displayType = value;
		}
	}

	public string DisplayImageName
	{
		get
		{
			return m_displayImageName;
		}
		set
		{
			m_displayImageName = value;
		}
	}

	public bool IsHidden
	{
		get
		{
			return m_isHidden;
		}
		set
		{
			m_isHidden = value;
		}
	}


	/// <summary>
	/// Needs at least one connection, since it reads Connections[0].
	/// </summary>
	public string GetFormattedText()
	{
		string unformatted = CSingleton<CDralaviaLocaManager>.GetInstance().Get(TextLocaID);
		return CNodeStringFormatter.GetFormattedText(unformatted, Connections[0].StartNode);
	}

	/// <summary>
	/// The attribute names written here must match the ones DeSerialize reads. The display type is
	/// stored by its enum name.
	/// </summary>
	public override void Serialize(Dralavia.Xml.XmlNode myNode)
	{
		base.Serialize(myNode);
		myNode.AddAttribute(new Dralavia.Xml.XmlAttribute(myNode)
		{
			Name = "TextLocaID",
			InnerText = TextLocaID.ToString()
		});
		XmlHelper.AddAttribute(myNode, "isHidden", IsHidden.ToString());
		XmlHelper.AddAttribute(myNode, "displayType", m_displayType.ToString());
		XmlHelper.AddAttribute(myNode, "displayImageName", m_displayImageName.ToString());
	}

	public override void DeSerialize(Dralavia.Xml.XmlNode myNode)
	{
		base.DeSerialize(myNode);
		// TextLocaID only changes when the attribute parses, so a missing attribute keeps the
		// current value. The other three fields are passed straight in as out arguments.
		int locaId = 0;
		if (XmlHelper.ParseInt(myNode, "TextLocaID", out locaId))
		{
			TextLocaID = locaId;
		}
		XmlHelper.ParseBool(myNode, "isHidden", out m_isHidden);
		XmlHelper.ParseString(myNode, "displayImageName", out m_displayImageName);
		XmlHelper.ParseEnum<EDisplayType>(myNode, "displayType", out m_displayType);
	}
}
