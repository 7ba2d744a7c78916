using Dralavia.Xml;
using System;
using System.IO;
using System.Text;
using UnityEngine;

public class CDralaviaFileLoader : CSingleton<CDralaviaFileLoader>
{
	public enum LoadMode
	{
		Resources,
		WWW,
		// Spellings some callers use; each is a synchronous load from Resources.
		LM_ASSETS = Resources,
		PREFER_ASSETBUNDLE = Resources,
		SYNCHRONOUS = Resources
	}

	/// <summary>
	/// Only LoadMode.Resources loads anything; WWW always returns null. Load errors, including a
	/// failed cast to T, are logged and give null.
	/// </summary>
	public T LoadFile<T>(LoadMode _loadMode, string _filename, Type _type) where T : UnityEngine.Object
	{
		T textAsset = null;

		if (_loadMode == LoadMode.Resources)
		{
			//Path in CDralaviaFileLoader.LoadFile() needs to be without ".ext" and without directory up to Resources
			//Example: string levelPath = "Levels/level01";
			TrimPath(ref _filename);

			try
			{
				textAsset = (T)Resources.Load(_filename, _type);
			}
			catch (Exception _Exception)
			{
				CDralaviaDebug.LogError("LoadFile Error: " + _Exception.ToString(), CDralaviaLogType.IO);
			}
		}

		return textAsset;
	}

	public XmlDocument LoadXmlFile(string _filePath)
	{
		XmlDocument xmlDocument = new XmlDocument();
		xmlDocument.Load(_filePath);

		return xmlDocument;
	}

	public string GetAbsoluteResourcesPath()
	{
		return GetAbsoluteResourcesPath(string.Empty);
	}

	public string GetAbsoluteResourcesPath(string _filename)
	{
		if (Application.platform == RuntimePlatform.Android)
		{
			// On Android, Resources sit inside the APK, so the path is a jar URL into the archive.
			return "jar:file://" + Application.dataPath + "!/Assets/Resources/" + _filename;
		}

		return Application.dataPath + "/Resources/" + _filename;
	}

	#region privateMethods

	// Remove last instance of string "Resources/" at the begining of path and extension from the filename at the end of path
	private void TrimPath(ref string path)
	{
		// Returns the part after the last "resources" segment (case-insensitive), without the
		// final extension. Example: "Assets/Resources/Levels/level01.xml" becomes
		// "Levels/level01".
		if (path == null) return;

		string[] pathArray = path.Split('/');
		int resourcesSubstringIndex = -1;
		for (int i = 0; i < pathArray.Length; i++)
		{
			pathArray[i].Trim(new char[] { '/' });
			if (pathArray[i].ToLower() == "resources")
			{
				resourcesSubstringIndex = i;
			}
		}

		string temp = string.Empty;

		for (int i = 0; i < pathArray.Length; i++)
		{
			// With no "resources" segment the index stays -1, so every segment is kept.
			if (i > resourcesSubstringIndex)
			{
				if (i < pathArray.Length - 1)
				{
					temp += pathArray[i] + "/";
				}
				else
				{
					string[] extArray = pathArray[i].Split('.');
					if (extArray != null)
					{
						temp += extArray[0];

						// Keep inner dots, e.g. values like 0.5 that use "." as decimal point
						for (int pe = 1; pe < extArray.Length - 1; ++pe)
						{
							temp += '.' + extArray[pe];
						}
					}
				}
			}
		}

		path = temp;
	}

	/// <summary>
	/// Drops everything before the first '&lt;', such as a byte-order mark or leading junk. Input
	/// with no '&lt;', or that already starts with '&lt;', is returned unchanged; null gives
	/// string.Empty.
	/// </summary>
	public static string TrimXMLText(string _xmlString)
	{
		string xmlTrimmedString = string.Empty;

		if (_xmlString != null)
		{
			int newLen = 0;

			byte[] xmlStrBytes;
			UTF8Encoding encoding = new UTF8Encoding();

			xmlStrBytes = encoding.GetBytes(_xmlString);

			// Find sequence of bytes from the front that doesn't correspond with the xml info tag
			for (int i = 0; i < xmlStrBytes.Length; ++i)
			{
				if (xmlStrBytes[i] == 0x3C) // 0x3C is "<" in UTF-8, which is first char of the xml info tag
				{
					newLen = i;
					break;
				}
			}

			if (newLen > 0)
			{
				// Truncate bytes from the beginning
				byte[] truncatedBytes = new byte[xmlStrBytes.Length - newLen];

				for (int j = 0; j < truncatedBytes.Length; ++j)
				{
					truncatedBytes[j] = xmlStrBytes[j + newLen];
				}

				xmlTrimmedString = encoding.GetString(truncatedBytes);
			}
			else
			{
				// No trimming needed
				xmlTrimmedString = _xmlString;
			}
		}

		return xmlTrimmedString;
	}

	#endregion
}
