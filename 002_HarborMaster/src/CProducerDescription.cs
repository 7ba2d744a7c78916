/*
 * Reads a producer's configuration from an XML node: factory type id, amount, time, claim limit,
 * auto-claim and auto-start flags, three sound ids, and optional input and output resource tables.
 * Any attribute that is missing leaves the field at its default. CreateProducer asks the entity
 * factory for an item of m_TypeId and hands it this description.
 */
using System;
using System.Globalization;
using Dralavia.Xml;
using HarborMaster;

using UnityEngine;

public class CProducerDescription
{
	public int m_TypeId;
	/// <summary>
	/// Stays 0 when the "amount" attribute is absent, as do m_Time and m_ClaimLimit.
	/// </summary>
	public float m_Amount; //default 0
	public float m_Time;
	public float m_ClaimLimit; //0
	public bool m_bAutoClaim = false;
	public bool m_bAutoStart = false;

	public CResourceTable m_inTable = null;
	public CResourceTable m_outTable = null;

	public string m_claimSfxId = null;
	public string m_startSfxId = null;
	public string m_finishedSfxId = null;

	#region public methods
		
	public CProducerDescription()
	{
	}

	public CProducerDescription(XmlNode _Node)
	{
		FromXml(_Node);
	}

	void FromXml(XmlNode aXmlNode)
	{
		XmlAttributeCollection nodeAttributes = aXmlNode.Attributes;
		
		// Only "classid" is looked up with GetNamedItemSafe; the other attributes use
		// GetNamedItem.
		XmlNode attribute = nodeAttributes.GetNamedItemSafe("classid");
		if (attribute != null)
		{
			m_TypeId = (int) CEntityFactory.GetTypeId(attribute.InnerText);
		}
		
		attribute = nodeAttributes.GetNamedItem("sfx_start");
		if (attribute != null)
		{
			m_startSfxId = attribute.InnerText;
		}
		
		attribute = nodeAttributes.GetNamedItem("sfx_finished");
		if (attribute != null)
		{
			m_finishedSfxId = attribute.InnerText;
		}
		
		attribute = nodeAttributes.GetNamedItem("sfx_claim");
		if (attribute != null)
		{
			m_claimSfxId = attribute.InnerText;
		}
		
		attribute = nodeAttributes.GetNamedItem("amount");
		if (attribute != null)
		{
			// Parsed with the invariant culture, so "1.5" reads the same on every locale.
			m_Amount = Convert.ToSingle( attribute.InnerText, CultureInfo.InvariantCulture);
		}
		
		attribute = nodeAttributes.GetNamedItem("claimlimit");
		if (attribute != null)
		{
			m_ClaimLimit = Convert.ToSingle( attribute.InnerText, CultureInfo.InvariantCulture);
		}
		
		attribute = nodeAttributes.GetNamedItem("time");
		if (attribute != null)
		{
			m_Time = Convert.ToSingle( attribute.InnerText, CultureInfo.InvariantCulture);
		}
		
		attribute = nodeAttributes.GetNamedItem("autoclaim");
		if (attribute != null)
		{
			// Convert.ToBoolean accepts "true" and "false" in any letter case and throws
			// FormatException for other text such as "1".
			m_bAutoClaim = Convert.ToBoolean( attribute.InnerText);
		}
		
		attribute = nodeAttributes.GetNamedItem("autostart");
		if (attribute != null)
		{
			m_bAutoStart = Convert.ToBoolean( attribute.InnerText);
		}
		
		// The "in" and "out" child nodes are optional; when one is missing, its table stays null.
		XmlNode node = aXmlNode.ChildNodes.GetNamedItem("in");
		
		if (node != null)
		{
			m_inTable =  new CResourceTable(node);
		
		}
		
		node = aXmlNode.ChildNodes.GetNamedItem("out");
		if (node != null)
		{
			m_outTable = new CResourceTable(node);
		}
		
	}
	
	public CRProducerBase CreateProducer()
	{
		// m_TypeId must name a factory type whose item is a CRProducerBase, since the `as` cast
		// yields null for any other type before FromDescription is called on it.
		CRProducerBase producer = CEntityFactory.Instance.CreateFactoryItem(m_TypeId) as CRProducerBase;
		producer.FromDescription(this);
		
		return producer;
		
	}

	#endregion
}
