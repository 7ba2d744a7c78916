using System;

/// <summary>
/// Base64 conversion of byte data, as the game stores it in strings and PlayerPrefs.
/// </summary>
public static class DralaviaConvert
{
	public static string ToBase64(byte[] _data)
	{
		return Convert.ToBase64String(_data);
	}

	public static byte[] FromBase64(string _base64)
	{
		return Convert.FromBase64String(_base64);
	}

	public static string ToBase64String(byte[] _data)
	{
		return ToBase64(_data);
	}

	public static byte[] FromBase64String(string _base64)
	{
		return FromBase64(_base64);
	}
}
