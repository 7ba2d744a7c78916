using UnityEngine;
using EnumExtensions;
using HarborMaster;
using Dralavia;
using Dralavia.Xml;
using System;
using System.Collections.Generic;

[NodeEditor("Value Provider", "Value Provider/")]
[NodeOutputContact("Value String", typeof(CStringContact))]
[NodeOutputContact("Value Float", typeof(CFloatContact))]
[NodeOutputContact("Value", typeof(CIntContact))]
public class CQuestValueProvider : CQuestInputNode
{
	/// <summary>
	/// Serialized by name through ToString and ToEnum, so renaming a member breaks XML that stores
	/// the old name; adding members is safe.
	/// </summary>
	public enum ValueTypeEnum
	{
		ConstantValue,
		String,
		VC,
		RC,
		XP,
		ENERGY,
		COAL,
		OIL,
		ORE,
		WOOD,
		LEVEL,
		FRIENDSHIP_LEVEL,
		ShipType,
		ShipSize,
		DailyLoginBonusLevel,
		STORAGE_COAL,
		STORAGE_OIL,
		STORAGE_ORE,
		STORAGE_WOOD,
		TOURISTSFACTOR,
		INDUSTRYFACTOR,
		MAXENERGY,
		GRIDLEVEL        
	};

	/// <summary>
	/// the actual value
	/// </summary>
	private float m_Value = 0f;

	private bool m_UseStartupValue = false;

	// The startup value (if used)
	private float m_StartupValue = 0f;

	// Set to true once a startup value was captured or restored; zero is a valid amount
	private bool m_HaveValidStartupValue = false;

	/// <summary>
	/// Determines how the value is set.
	/// </summary>
	private ValueTypeEnum m_ValueType = ValueTypeEnum.ConstantValue;

	/// <summary>
	/// Gets the type of the value.
	/// </summary>
	/// <value>The type of the value.</value>
	public ValueTypeEnum ValueType { get { return m_ValueType; } set { m_ValueType = value; } }

	/// <summary>
	/// Gets the value. Possible types: ConstantValue
	/// </summary>
	/// <value>The value.</value>
	public float Value
	{
		// With UseStartupValue on, the live value is never returned, only the value captured at
		// start, so outputs show a snapshot instead of the current amount.
		get
		{
			if (UseStartupValue)
			{	
				// Return startup value
				// Always try to return the startup value until it is recieved. 
				return m_StartupValue;
			}
			else
			{
				return m_Value;
			}
		}
	}
	
	private void SetValue(float _Value)
	{
		m_Value = _Value;
	}

	/// <summary>
	/// True to use the startup value
	/// </summary>
	public bool UseStartupValue { get { return m_UseStartupValue; } set { m_UseStartupValue = value; } }

	/// <summary>
	/// The startup value. Use HaveValidStartupValue to determine whether a valid startup value was ever set
	/// </summary>
	public float StartupValue 
	{ get 
		{ return m_StartupValue; } 
		// Every assignment marks the container dirty, which can cause a save write; Update assigns
		// it only until a value is kept.
		set
		{
			m_StartupValue = value;
			m_HaveValidStartupValue = true;
			ParentContainer.SetDirty();
		}		
	}

	/// <summary>
	/// True if a valid startup value was ever set
	/// </summary>
	private bool HaveValidStartupValue
	{
		get
		{
			// Also true for a positive value restored without the flag, for example from an older
			// save that only held "s".
			return m_HaveValidStartupValue || m_StartupValue > 0f ? true : false;
		}
	}


	/// <summary>
	/// Gets or sets the string value. If ValueType is a string, this will be returned.
	/// If not, the Value will be returned as a string
	/// </summary>
	/// <value>The string value.</value>
	public string StringValue {
		get
		{
			if (ValueType == ValueTypeEnum.String)
			{
				if (m_StringValue == null)
				{
					m_StringValue = string.Empty;
				}

				return m_StringValue;
			}
			else
			{
				return Value.ToString();
			}
		} 
		set
		{
			m_StringValue = value;
		}
	}

	/// <summary>
	/// The string value if ValueType is set to String
	/// </summary>
	private string m_StringValue = null;

	public override void OnQuestAdded (bool _isNew)
	{
		base.OnQuestAdded (_isNew);
	}

	/// <summary>
	/// Sets a static value directly at runtime
	/// </summary>
	/// <param name="value">Value.</param>
	public void SetConstantValue(float value)
	{		
		// Ignored for resource types, because their value is reloaded from the player or harbour
		// data each frame.
		if (ValueType == ValueTypeEnum.ConstantValue || ValueType == ValueTypeEnum.ShipType || ValueType == ValueTypeEnum.ShipSize)
		{
			SetValue(value);
		}
	}

	public override void Update ()
	{
		base.Update ();

		// First check wether a non-zero startup value was recieved
		if (UseStartupValue)
		{
			// Captures the current live value on the first update, unless a valid value was
			// already restored. Quests update only after the player data has loaded, so a live
			// value of 0 is what the player owns and is kept.
			bool storeStartup = !m_HaveValidStartupValue;

			if (m_StartupValue > 0)
			{
				// Once a positive startup value exists it is frozen, even when the live value
				// changes later.
				storeStartup = false;
				m_HaveValidStartupValue = true;
			}

			if (storeStartup)
			{
				LoadInternalValue();

				// Store current value in startup
				StartupValue = m_Value;
			}
		}
		else
		{
			LoadInternalValue();
		}


		// Each output receives the type it asks for; int outputs truncate, so a value of 2.9
		// becomes 2.
		foreach (var output in m_Outputs)
		{
			var _IntValue = output as CGenericNodeContactValue<int>;
			var _FloatValue = output as CGenericNodeContactValue<float>;
			var _StringValue = output as CGenericNodeContactValue<string>;
			if (_IntValue != null)
			{
				_IntValue.Value = (int)Value;
			}
			else if (_StringValue != null)
			{
				_StringValue.Value = StringValue;
			}
			else if (_FloatValue != null)
			{
				_FloatValue.Value = Value;
			}
			else
			{
				CDralaviaDebug.LogWarning ("CQuestValue provider has an output that is not CGenericNodeContacValue<int|float|string>!");
			}
		}
	}

	private void LoadInternalValue()
	{
		switch (ValueType)
		{
			case ValueTypeEnum.ConstantValue:
			break;

			case ValueTypeEnum.String:
			break;
			
			case ValueTypeEnum.VC:
				SetValue(CPlayerManager.Instance.VC);
			break;
			
			case ValueTypeEnum.XP: 
				SetValue(CPlayerManager.Instance.XP);
			break;
			
			case ValueTypeEnum.RC:
				SetValue(CPlayerManager.Instance.RC);
			break;
			
			case ValueTypeEnum.ENERGY:
				SetValue(CPlayerManager.Instance.Energy);
			break;
			
			case ValueTypeEnum.COAL:
				SetValue(CPlayerManager.Instance.Coal);
			break;
			
			case ValueTypeEnum.OIL:
				SetValue(CPlayerManager.Instance.Oil);
			break;
			
			case ValueTypeEnum.ORE:
				SetValue(CPlayerManager.Instance.Ore);
			break;
			
			case ValueTypeEnum.WOOD:
				SetValue(CPlayerManager.Instance.Wood);
			break;
			
			case ValueTypeEnum.LEVEL:
				SetValue(CPlayerManager.Instance.Level);
			break;
			
			case ValueTypeEnum.FRIENDSHIP_LEVEL:
				SetValue(CPlayerManager.Instance.FriendshipLevel);
			break;

			case ValueTypeEnum.DailyLoginBonusLevel:
					// Keeps the previous value while no game logic instance exists.
					if (CGameLogic.currentInstance != null)
							SetValue(CGameLogic.currentInstance.dailyLoginData.currentBonusLevel);
					break;
			
			case ValueTypeEnum.STORAGE_COAL:
				SetValue(CPlayerManager.Instance.GetHarborValueFloat(CRTypes.EHarborValue.STORAGE_COAL));
			break;
			
			case ValueTypeEnum.STORAGE_OIL:
				SetValue(CPlayerManager.Instance.GetHarborValueFloat(CRTypes.EHarborValue.STORAGE_OIL));
			break;
			
			case ValueTypeEnum.STORAGE_ORE:
				SetValue(CPlayerManager.Instance.GetHarborValueFloat(CRTypes.EHarborValue.STORAGE_ORE));
			break;
			
			case ValueTypeEnum.STORAGE_WOOD:
				SetValue(CPlayerManager.Instance.GetHarborValueFloat(CRTypes.EHarborValue.STORAGE_WOOD));
			break;
			
			case ValueTypeEnum.TOURISTSFACTOR:
				SetValue(CPlayerManager.Instance.GetHarborValueFloat(CRTypes.EHarborValue.TOURISTSFACTOR));
			break;
			
			case ValueTypeEnum.INDUSTRYFACTOR:
				SetValue(CPlayerManager.Instance.GetHarborValueFloat(CRTypes.EHarborValue.INDUSTRYFACTOR));
			break;
			
			case ValueTypeEnum.MAXENERGY:
				SetValue(CPlayerManager.Instance.GetHarborValueFloat(CRTypes.EHarborValue.MAXENERGY));
			break;
			
			case ValueTypeEnum.GRIDLEVEL:
				SetValue((float)CHarborManager.Instance.GridLevel);
			break;

			// Ship values are not read here; they are only set through SetConstantValue or loaded
			// from XML.
			case ValueTypeEnum.ShipType:
			break;

			case ValueTypeEnum.ShipSize:
			break;
		}
	}

	public override void Serialize( XmlNode myNode, Dictionary<CNodeContact, XmlElement> serializedContacts, bool useReflection)
	{
		base.Serialize (myNode, serializedContacts, useReflection);

		XmlAttribute valueTypeAttrib = new XmlAttribute(myNode);
		valueTypeAttrib.Name = "valueType";
		valueTypeAttrib.InnerText = ValueType.ToString();
		myNode.AddAttribute(valueTypeAttrib);		

		// Only types whose value is not reloaded at runtime keep a constant in the XML.
		if (ValueType == ValueTypeEnum.ConstantValue || ValueType == ValueTypeEnum.ShipType || ValueType == ValueTypeEnum.ShipSize)
		{
			XmlAttribute attrib = new XmlAttribute(myNode);
			attrib.Name = "constantValue";
			attrib.InnerText = Value.ToString();
			myNode.AddAttribute(attrib);
		}
		else if (ValueType == ValueTypeEnum.String)
		{
			XmlAttribute attrib = new XmlAttribute(myNode);
			attrib.Name = "StringValue";
			attrib.InnerText = StringValue.ToString();
			myNode.AddAttribute(attrib);
		}

		XmlHelper.AddAttribute(myNode, "useStartupValue", m_UseStartupValue.ToString());
	}
	
	public override void DeSerialize( XmlNode myNode)
	{
		base.DeSerialize(myNode);
		
		string valueTypeLoaded;
		// Without a valueType attribute the node keeps its defaults, and useStartupValue is not
		// read either.
		if (!XmlHelper.ParseString(myNode, "valueType", out valueTypeLoaded))
		{
			return;
		}

		ValueType = valueTypeLoaded.ToEnum<ValueTypeEnum>();

		if (ValueType == ValueTypeEnum.ConstantValue || ValueType == ValueTypeEnum.ShipType || ValueType == ValueTypeEnum.ShipSize)
		{
			float value;
			// An early return also skips reading useStartupValue, so a missing value attribute
			// resets that setting to its default.
			if (!XmlHelper.ParseFloat(myNode, "constantValue", out value))
			{
				return;
			}

			SetValue(value);
		}
		else if (ValueType == ValueTypeEnum.String)
		{
			string value;
			if (!XmlHelper.ParseString(myNode, "StringValue", out value))
			{
				return;
			}
			
			StringValue = value;
		}

		XmlHelper.ParseBool(myNode, "useStartupValue", out m_UseStartupValue);
	}

	public override void SerializeToSavegame(CSerializedQuestNode serialized)
	{
		base.SerializeToSavegame(serialized);
		
		if (m_UseStartupValue)
		{
			// storing knowledge for existing startup value; a save taken before the first capture
			// leaves "u" out, so the value is captured after loading.
			if (m_HaveValidStartupValue)
			{
				serialized.Add("u", true);
			}
			serialized.Add("s", m_StartupValue);
		}
	}
	
	public override void DeSerializeFromSaveGame(CSerializedQuestNode serialized)
	{
		base.DeSerializeFromSaveGame(serialized);

		// Presence alone is checked; the stored boolean itself is not read.
		if (serialized["u"] != null)
		{
			// The value provider remembered that he has a valid startup value
			m_HaveValidStartupValue = true;
		}

		if (serialized["s"] != null)
		{
			// Restore startup value from savegame
			m_StartupValue = serialized["s"].AsFloat;
		}
	}

	/// <summary>
	/// Returning null means this node keeps nothing in the save game, so the startup snapshot is
	/// only saved when UseStartupValue is on.
	/// </summary>
	public override CSerializedQuestNode GetISerializeable()
	{
		if (UseStartupValue)
		{
			return new CSerializedQuestNode();
		}

		// No serialization otherwise
		return null;
	}
}
