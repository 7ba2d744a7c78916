/*
 * Builds a location description from an XML node's "id" and "items" attributes.
 */
using System.Collections.Generic;
using Dralavia.Xml;

namespace HarborMaster 
{
	public class CWorldLocationDescription
	{
		
		
		//================================================================================
		// Constructor / Destructor
		
		public CWorldLocationDescription(XmlNode _Node)
		{
			id = CRTypes.EWorldLocation.NONE;
			
			ParseXmlNode(_Node);
		}

		//--------------------------------------------------------------------------------
		// Value Parsing
		
		
		private void ParseXmlNode(XmlNode _Node)
		{
			XmlAttributeCollection attrList = _Node.Attributes;
			
			XmlNode idNode = attrList.GetNamedItemSafe("id");
			// The id attribute is parsed as an integer and cast straight to the enum, so it must
			// use the enum's numeric values.
			id = (CRTypes.EWorldLocation)int.Parse( idNode.Text);				

			idNode = attrList.GetNamedItemSafe("items");
			// Items are a comma-separated list of integers, e.g. "3,7,12" gives 3, 7 and 12;
			// int.Parse throws on any non-numeric entry, including an empty one.
			string[] itemIDs = idNode.Text.Split(',');
			foreach (var sID in itemIDs)
			{
				int iID = int.Parse(sID);
				items.Add(iID);
			}			
		}

		//================================================================================
		// Public Members
		
		public CRTypes.EWorldLocation	id;
		public List<int> 				items = new List<int>();
	}
}
