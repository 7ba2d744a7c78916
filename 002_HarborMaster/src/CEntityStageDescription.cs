/*
 * Reads one building stage from an XML node: the prefab attribute, an optional efficiency
 * multiplier, an optional auto-upgrade flag and an optional construction child node. Any absent
 * attribute or child leaves its field default in place.
 */
using System;
using System.Globalization;
using Dralavia.Xml;
using UnityEngine;

public class CEntityStageDescription
{
	public CEntityStageDescription (XmlNode _Node)
	{
		this.ParseXml (_Node);
	}

	private void ParseXml (XmlNode _Root)
	{
		m_PrefabName = string.Empty;
		XmlAttributeCollection attributes = _Root.Attributes;
		XmlNode namedItem = attributes.GetNamedItem ("prefab");

		if (namedItem != null) {
			m_PrefabName = namedItem.InnerText;
		}

		namedItem = attributes.GetNamedItem ("efficiency");

		if (namedItem != null) {
			// The invariant culture makes "1.5" parse the same on every machine; TryParse writes 0
			// on failure, so an unparsable value gives efficiency 0 rather than the default 1.
			float.TryParse (namedItem.InnerText, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out efficiency);
		}

		namedItem = attributes.GetNamedItem ("autoupgrade");

		if (namedItem != null) {
			autoUpgrade = Convert.ToBoolean (namedItem.InnerText);
		}

		XmlNode constructionNode = _Root.ChildNodes.GetNamedItem ("construction");

		if (constructionNode != null) {
			constructionDesc = new CConstructionDescription (constructionNode);
		}
	}

	public string m_PrefabName;
	public bool autoUpgrade;
	public float efficiency = 1f;
	public CConstructionDescription constructionDesc = new CConstructionDescription ();
}
