/*
 * Builds a tree of CGlobalValue entries from an XML element and serves lookups on its top level by
 * name. Parse walks the children named global, picks the stored type from the type attribute and
 * recurses into groups. Nested entries are then reached through CGlobalValue.GetValue or its Get
 * methods.
 */
using Dralavia.Xml;
using System.Collections.Generic;
using System.Globalization;

namespace HarborMaster
{
	/// <summary>
	/// Holds the collection of global config values
	/// </summary>
	public class CGlobalValueSet
	{
		/// <summary>
		/// Top-level entries keyed by each element's name attribute. Parse adds to it and never
		/// clears it, so parsing the same name twice fails.
		/// </summary>
		private Dictionary<string, CGlobalValue> mValues = new Dictionary<string, CGlobalValue>();

		public CGlobalValueSet()
		{
		}

		public float GetFloat(string _globalName)
		{
			return this.mValues[_globalName].ValueFloat;
		}

		public int GetInt(string _globalName)
		{
			return this.mValues[_globalName].ValueInt;
		}

		public CGlobalValue GetValue(string _GroupName)
		{
			return this.mValues[_GroupName];
		}

		public void Parse(XmlElement _XmlElement)
		{
			this.Parse(this.mValues, _XmlElement);
		}

		/// <summary>
		/// Parses all "global" child nodes of the given element and adds the parsed
		/// values to the given dictionary.
		/// </summary>
		/// <param name="_Dictionary"></param>
		/// <param name="_XmlElement"></param>
		private void Parse(Dictionary<string, CGlobalValue> _Dictionary, XmlElement _XmlElement)
		{
			foreach (XmlElement element in _XmlElement.ChildNodes)
			{
				if (element.Name != "global")
				{
					continue;
				}
				CGlobalValue cGlobalValue = new CGlobalValue();
				string name = element.GetAttribute("name");
				string type = element.GetAttribute("type");
				// An unknown or missing type attribute falls through to the final branch, which
				// stores the raw value attribute as a string.
				if (type == "int")
				{
					cGlobalValue.type = typeof(int);
					cGlobalValue.m_Value = int.Parse(element.GetAttribute("value"));
				}
				else if (type == "float")
				{
					cGlobalValue.type = typeof(float);
					// The invariant culture makes a value such as 1.5 parse the same way whatever
					// the device locale.
					cGlobalValue.m_Value = float.Parse(element.GetAttribute("value"), CultureInfo.InvariantCulture);
				}
				else if (type == "group")
				{
					cGlobalValue.type = typeof(Dictionary<string, CGlobalValue>);
					Dictionary<string, CGlobalValue> dictionary = new Dictionary<string, CGlobalValue>();
					cGlobalValue.m_Value = dictionary;
					// The group's dictionary is attached before recursing, and the recursion reads
					// this element's own global children into it.
					this.Parse(dictionary, element);
				}
				else if (type == "resources")
				{
					cGlobalValue.type = typeof(CResourceTable);
					cGlobalValue.m_Value = new CResourceTable(element);
				}
				else if (type == "harborvalues")
				{
					cGlobalValue.type = typeof(CHarborValuesDescription);
					cGlobalValue.m_Value = new CHarborValuesDescription(element);
				}
				else
				{
					cGlobalValue.type = typeof(string);
					cGlobalValue.m_Value = element.GetAttribute("value");
				}
				// Dictionary.Add throws ArgumentException on a duplicate name within one level, so
				// sibling globals need distinct names while separate groups may reuse names.
				_Dictionary.Add(name, cGlobalValue);
			}
		}
	}
}
