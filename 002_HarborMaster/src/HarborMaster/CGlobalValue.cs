/*
 * Holds one config value as a runtime type tag plus a boxed object, which the config parser fills
 * in. Typed accessors return the object only when the tag is exactly the requested type and throw
 * GameConfigException otherwise. A value whose tag is the string-keyed dictionary acts as a group.
 * The Get methods look a child up by name in that group and read it through the matching typed
 * accessor, so one call checks both that this value is a group and that the child has the
 * requested type.
 */
using System;
using System.Collections.Generic;

namespace HarborMaster
{
	/// <summary>
	/// Describes one global value
	/// </summary>
	public class CGlobalValue
	{
		/// <summary>
		/// Must match the runtime type of m_Value, because each accessor casts after checking only
		/// this tag. The check is an exact type compare, so an int value cannot be read through
		/// ValueFloat.
		/// </summary>
		public Type type;
		public object m_Value;

		public CResourceTable ValueResources {
			get {
				if (this.type != typeof(CResourceTable)) {
					throw new GameConfigException("m_Value is not of type CResourceTable");
				}
				return (CResourceTable)this.m_Value;
			}
		}

		public CHarborValuesDescription ValueHarborValues {
			get {
				if (this.type != typeof(CHarborValuesDescription)) {
					throw new GameConfigException("m_Value is not of type CHarborValuesDescription");
				}
				return (CHarborValuesDescription)this.m_Value;
			}
		}

		public string ValueString {
			get {
				if (this.type != typeof(string)) {
					throw new GameConfigException("m_Value is not of type string");
				}
				return (string)this.m_Value;
			}
		}

		public int ValueInt {
			get {
				if (this.type != typeof(int)) {
					throw new GameConfigException("m_Value is not of type int");
				}
				return (int)this.m_Value;
			}
		}

		public float ValueFloat {
			get {
				if (this.type != typeof(float)) {
					throw new GameConfigException("m_Value is not of type float");
				}
				return (float)this.m_Value;
			}
		}

		public Dictionary<string, CGlobalValue> ValueGroup {
			get {
				if (this.type != typeof(Dictionary<string, CGlobalValue>)) {
					throw new GameConfigException("m_Value is not of type Dictionary<string, CGlobalValue>");
				}
				return (Dictionary<string, CGlobalValue>)this.m_Value;
			}
		}

		/// <summary>
		/// A missing name makes the dictionary indexer throw KeyNotFoundException, while a wrong
		/// kind of this value or of the child throws GameConfigException.
		/// </summary>
		public CResourceTable GetResources(string _globalName)
		{
			return this.ValueGroup[_globalName].ValueResources;
		}

		public CHarborValuesDescription GetHarborValues(string _globalName)
		{
			return this.ValueGroup[_globalName].ValueHarborValues;
		}

		public float GetFloat(string _globalName)
		{
			return this.ValueGroup[_globalName].ValueFloat;
		}

		public int GetInt(string _globalName)
		{
			return this.ValueGroup[_globalName].ValueInt;
		}

		public string GetValueString(string _globalName)
		{
			return this.ValueGroup[_globalName].ValueString;
		}

		public CGlobalValue GetValue(string _GroupName)
		{
			return this.ValueGroup[_GroupName];
		}
	}
}
