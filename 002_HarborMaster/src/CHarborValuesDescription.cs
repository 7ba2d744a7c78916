/*
 * Reads a table of harbor values from an XML node, mapping each harbor value id to a float amount.
 * Each "value" child supplies an "id", parsed as an enum, and an "amount". Any exception while
 * parsing, including a duplicate id, surfaces as a GameConfigException. GetHarborValue reports
 * whether a value is present, and GetHarborValueData wraps a value in a container that defaults to
 * 0.
 */
using System;
using System.Collections.Generic;
using Dralavia.Xml;
using HarborMaster;

public class CHarborValuesDescription 
{
	private Dictionary<CRTypes.EHarborValue, float> mHarborValues = new Dictionary<CRTypes.EHarborValue, float>();
	
	public CHarborValuesDescription(XmlNode _Node) 
	{
		this.ConstructFromXmlNode(_Node);
	}
	
	private void ConstructFromXmlNode(XmlNode _Node)
	{
		try
		{
			mHarborValues.Clear();
			
			XmlAttributeCollection attrs = _Node.Attributes;
			
			XmlNodeList	children = ((XmlElement)_Node).GetChildElementsSafe("value");
			for (int i = 0; i < children.Count; i++)
			{
				this.BuildHarborValueDescription(children[i]);
			}
		}
		catch (System.Exception ex) {
			throw new GameConfigException("Error parsing harbor values!", ex);	
		}
	}
	
	private void BuildHarborValueDescription(XmlNode _Node)
	{
		XmlElement node = _Node as XmlElement;
		
		CRTypes.EHarborValue harborValueParsed = CRTypes.ParseConfigValue<CRTypes.EHarborValue>(node.GetAttributeSafe("id"));
		
		if (mHarborValues.ContainsKey(harborValueParsed))
		{
			// This is thrown inside the try in ConstructFromXmlNode, so the caller receives it
			// wrapped as the inner exception of "Error parsing harbor values!".
			throw new GameConfigException("Harbor value table contains a duplicate entry for harbor value " + harborValueParsed.ToString());
		}

		// The amount is parsed with the invariant culture, so a decimal is written as "1.5"
		// whatever the device culture.
		float amount = float.Parse(node.GetAttributeSafe("amount"), System.Globalization.CultureInfo.InvariantCulture);
		mHarborValues[harborValueParsed] = amount;
	}
	
	/// <summary>
	/// Returns false and leaves _Value unchanged when the id has no entry.
	/// </summary>
	public bool GetHarborValue(CRTypes.EHarborValue _HarborValue, ref float _Value)
	{
		if(mHarborValues.ContainsKey(_HarborValue))
		{
			_Value = mHarborValues[_HarborValue];
			return true;
		}
		return false;
	}
	
	public CHarborValueData GetHarborValueData(CRTypes.EHarborValue _HarborValue)
	{
	 	CHarborValueData	container = new CHarborValueData();
		
		container.type = _HarborValue;
		// A missing entry leaves this 0, because GetHarborValue does not write on a miss.
		container.amount = 0.0f;
		this.GetHarborValue(_HarborValue, ref container.amount);
		
		return container;
	}
}
