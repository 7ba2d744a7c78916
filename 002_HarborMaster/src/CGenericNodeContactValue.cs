/*
 * Node contact that holds a typed value plus a default used when nothing is connected. On Update
 * an input contact pulls its value from the start contacts of its links. Serialize and DeSerialize
 * store the default as an XML "defaultValue" attribute for a fixed set of types.
 */
using System;
using EnumExtensions;
using HarborMaster;
using Dralavia.Xml;

public class CGenericNodeContactValue<T> : CGenericNodeContact<T>
{
	private T m_DefaultValue;
	private T m_Value;
	
	public T Value { get { return m_Value; } set { m_Value = value; } }
	public T DefaultValue { get { return m_DefaultValue; } set { m_DefaultValue = value; } }
	
	public override void Update()
	{
		base.Update();
		
		if (ContactType == ContactTypeEnum.Input)
		{
			Boolean boolValue = false;
			foreach (CNodeLink link in Connections)
			{
				CGenericNodeContactValue<T> startContact = link.StartContact as CGenericNodeContactValue<T>;
				if (startContact != null)
				{
					if (typeof(T) == typeof(Boolean))
					{
						// Boolean inputs OR all connected sources together, so sources false,
						// true, false give true.
						boolValue = boolValue || (Boolean)(object)startContact.Value;
					}
					else
					{
						// Other types take each matching source in turn, so the last link in
						// Connections wins.
						Value = startContact.Value;
					}
				}
			}
			if (typeof(T) == typeof(Boolean))
			{
				Value = (T)(object)boolValue;
			}
			// With no links the default overrides, including the false computed above for Boolean.
			if (Connections.Count == 0 && ContactType == ContactTypeEnum.Input)
			{
				Value = DefaultValue;
			}
		}
	}

	public override void Serialize(XmlNode myNode)
	{
		base.Serialize(myNode);
		
		if (ContactType == ContactTypeEnum.Input)
		{
			// Only value types, strings and image identifiers are written, and a null default is
			// written as an empty string.
			if (!typeof(T).IsClass || typeof(T).Equals(typeof(String)) || typeof(T).Equals(typeof(Tk2dImageIdentifier)))
			{
				XmlHelper.AddAttribute(myNode, "defaultValue", DefaultValue != null ? DefaultValue.ToString() : String.Empty);
			}
		}
	}

	public override void DeSerialize(XmlNode myNode)
	{
		base.DeSerialize(myNode);
		
		if (ContactType == ContactTypeEnum.Input)
		{
			CGenericNodeContactValue<Boolean> boolValue = this as CGenericNodeContactValue<Boolean>;
			CGenericNodeContactValue<Int32> intValue = this as CGenericNodeContactValue<Int32>;
			CGenericNodeContactValue<Single> floatValue = this as CGenericNodeContactValue<Single>;
			CGenericNodeContactValue<String> stringValue = this as CGenericNodeContactValue<String>;
			CGenericNodeContactValue<SGridPos> gridValue = this as CGenericNodeContactValue<SGridPos>;
			CGenericNodeContactValue<Tk2dImageIdentifier> imageValue = this as CGenericNodeContactValue<Tk2dImageIdentifier>;

			// At most one cast succeeds for a given T, and types outside this list keep their
			// current default.
			if (boolValue != null)
			{
				XmlHelper.ParseBool(myNode, "defaultValue", out boolValue.m_DefaultValue);
			}
			else if (intValue != null)
			{
				XmlHelper.ParseInt(myNode, "defaultValue", out intValue.m_DefaultValue);
			}
			else if (floatValue != null)
			{
				XmlHelper.ParseFloat(myNode, "defaultValue", out floatValue.m_DefaultValue);
			}
			else if (stringValue != null)
			{
				XmlHelper.ParseString(myNode, "defaultValue", out stringValue.m_DefaultValue);
			}
			else if (gridValue != null)
			{
				String defaultValueStr;
				XmlHelper.ParseString(myNode, "defaultValue", out defaultValueStr);
				gridValue.m_DefaultValue = SGridPos.FromString(defaultValueStr);
			}
			else if (imageValue != null)
			{
				String defaultValueStr;
				XmlHelper.ParseString(myNode, "defaultValue", out defaultValueStr);

				// Image defaults are stored as a display type and an image name separated by '|'.
				// Fewer than two parts yields a null default.
				String[] temp = defaultValueStr.Split('|');
				Tk2dImageIdentifier defaultValue = null;
				if (temp.Length >= 2)
				{
					EDisplayType eDisplayType = temp[0].ToEnum<EDisplayType>();
					defaultValue = new Tk2dImageIdentifier(eDisplayType, temp[1]);
				}
				imageValue.m_DefaultValue = defaultValue;
			}
		}
	}
	
	/// <summary>
	/// Returns the current Value as an object, not the default.
	/// </summary>
	public override Object GetValueAsObject()
	{
		return Value;
	}
}
