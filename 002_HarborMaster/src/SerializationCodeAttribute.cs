using System;
using System.Reflection;

/// <summary>
/// The short code an enum member is saved under (for example EHarborValue.STORAGE_COAL as "mco").
/// </summary>
[AttributeUsage(AttributeTargets.Field)]
public class SerializationCodeAttribute : Attribute
{
	public string Code { get; private set; }

	public SerializationCodeAttribute(string _code)
	{
		Code = _code;
	}

	/// <summary>
	/// The code of an enum member, or its name when it carries no code.
	/// </summary>
	public static string GetSerializationCode(Enum _value)
	{
		FieldInfo field = _value.GetType().GetField(_value.ToString());
		SerializationCodeAttribute attribute = field == null ? null : (SerializationCodeAttribute)Attribute.GetCustomAttribute(field, typeof(SerializationCodeAttribute));
		return attribute != null ? attribute.Code : _value.ToString();
	}
}
