/*
 * Typed quest-graph variable that holds a current and an initial value of type T. Changing the
 * current value marks the parent container dirty. When enabled, the savegame form stores the
 * current value as text under "v". The XML form adds the initial value as an "initialValue"
 * attribute.
 */
using Dralavia;
using Dralavia.Xml;
using System;
using System.Collections.Generic;

namespace HarborMaster
{
	public class CGenericVariableNode<T> : CVariableNode where T : IComparable<T>
	{
		protected T m_Value;
		protected T m_InitialValue;
		
		public T Value
		{
			get { return m_Value; }
			set
			{
				// Assigning an equal value does not mark the container dirty; the value is still
				// stored.
				if (!m_Value.Equals( value ))
				{
					ParentContainer.SetDirty();
				}

				m_Value = value;
			}
		}

		public T InitialValue
		{
			get { return m_InitialValue; }
			set { m_InitialValue = value; }
		}

		public override Type VariableType {	get { return typeof (T); }}


		public override CSerializedQuestNode GetISerializeable()
		{
			if (SerializeToSaveGame)
			{
				// Returns an empty node to be filled by SerializeToSavegame; variables not saved
				// return null.
				return new CSerializedQuestNode();
			}

			return null;
		}

		/// <summary>
		/// Serialize the variable to the savegame.
		/// </summary>
		public override void SerializeToSavegame(CSerializedQuestNode serialized)
		{
			base.SerializeToSavegame(serialized);
			if (SerializeToSaveGame)
			{
				serialized.Add("v", m_Value.ToString());
			}
		}
		
		/// <summary>
		/// A variable must also store its initial value.
		/// </summary>
		public override void Serialize(XmlNode myNode, Dictionary<CNodeContact, XmlElement> serializedContacts, bool useReflection)
		{
			base.Serialize(myNode, serializedContacts, useReflection);
			
			XmlHelper.AddAttribute(myNode, "initialValue", m_InitialValue.ToString());
		}
	}
}
