/*
 * Forwards asset-database and editor calls through reflection to a class in a separately loaded
 * assembly. GetAssembly finds the first loaded assembly whose full name contains
 * "PRG_CommonUnityEditor" and caches it. Every public method then creates a new
 * CDralaviaAssetDBAccess from that assembly, casts it to CDralaviaAssetDBAccessBase and passes its
 * arguments on. If the assembly is not loaded, or the type cannot be created or cast, each method
 * returns null, an empty string or false, or does nothing. The class is reached through the
 * CSingleton base.
 */
using System;
using System.Reflection;
using UnityEngine;

public class CDralaviaDllHelper : CSingleton<CDralaviaDllHelper>
{
	/// <summary>
	/// Stays null until a match is found, so while the assembly is absent every call scans the
	/// domain again.
	/// </summary>
	private Assembly m_Assembly;

	public Assembly GetAssembly()
	{
		if (m_Assembly == null)
		{
			// Search for Assembly taking into account that its file name could have changed. e.g. adding suffixes, language, dates etc.
			Assembly[] assemblies = AppDomain.CurrentDomain.GetAssemblies();
			foreach (Assembly assembly in assemblies)
			{
				// ToString gives the assembly's full display name. Contains matches the text
				// anywhere in it, so names with extra prefixes or suffixes still match. The first
				// match in GetAssemblies order wins.
				string s = assembly.ToString();
				if (s.Contains("PRG_CommonUnityEditor"))
				{
					m_Assembly = assembly;
					break;
				}
			}
		}
		return m_Assembly;
	}

	public string GUIDToAssetPath(string aGUID)
	{
		CDralaviaAssetDBAccessBase instance = null;
		Assembly assembly = GetAssembly();
		if (assembly != null)
		{
			// A new instance is created on every call; it must have a public parameterless
			// constructor and derive from CDralaviaAssetDBAccessBase, or the cast gives null.
			instance = assembly.CreateInstance("CDralaviaAssetDBAccess") as CDralaviaAssetDBAccessBase;
			if (instance != null)
				return instance.GUIDToAssetPath(aGUID);
		}
		// Null here covers both a missing assembly and a type that could not be created or cast,
		// and the caller cannot tell which.
		return null;
	}

	public string GetAssetPath(UnityEngine.Object aObject)
	{
		CDralaviaAssetDBAccessBase instance = null;
		Assembly assembly = GetAssembly();
		if (assembly != null)
		{
			instance = assembly.CreateInstance("CDralaviaAssetDBAccess") as CDralaviaAssetDBAccessBase;
			if (instance != null)
				return instance.GetAssetPath(aObject);
		}
		return null;
	}

	public string AssetPathToGUID(string aAssetPath)
	{
		CDralaviaAssetDBAccessBase instance = null;
		Assembly assembly = GetAssembly();
		if (assembly != null)
		{
			instance = assembly.CreateInstance("CDralaviaAssetDBAccess") as CDralaviaAssetDBAccessBase;
			if (instance != null)
				return instance.AssetPathToGUID(aAssetPath);
		}
		return null;
	}

	public void AssetDatabaseRefresh()
	{
		CDralaviaAssetDBAccessBase instance = null;
		Assembly assembly = GetAssembly();
		if (assembly != null)
		{
			instance = assembly.CreateInstance("CDralaviaAssetDBAccess") as CDralaviaAssetDBAccessBase;
			if (instance != null)
				instance.AssetDataBaseRefresh();
		}
	}

	public string GenerateUniqueAssetPath(string _s)
	{
		CDralaviaAssetDBAccessBase instance = null;
		Assembly assembly = GetAssembly();
		if (assembly != null)
		{
			instance = assembly.CreateInstance("CDralaviaAssetDBAccess") as CDralaviaAssetDBAccessBase;
			if (instance != null)
				return instance.GenerateUniqueAssetPath(_s);
		}
		// Unlike the other lookups, this one returns string.Empty rather than null when the
		// accessor is unavailable.
		return string.Empty;
	}

	public virtual bool DeleteAsset(string _Asset)
	{
		CDralaviaAssetDBAccessBase instance = null;
		Assembly assembly = GetAssembly();
		if (assembly != null)
		{
			instance = assembly.CreateInstance("CDralaviaAssetDBAccess") as CDralaviaAssetDBAccessBase;
			if (instance != null)
				return instance.DeleteAsset(_Asset);
		}
		// False means either that the accessor reported failure or that no accessor could be
		// created.
		return false;
	}

	/// <summary>
	/// ReplacePrefab casts these values to int, so the accessor receives 0, 1 or 2.
	/// </summary>
	public enum ReplacePrefabOptions
	{
		Default = 0,
		ConnectToPrefab = 1,
		ReplaceNameBased = 2,
	};

	public virtual GameObject FindValidUploadPrefabInstanceRoot(GameObject _go)
	{
		CDralaviaAssetDBAccessBase instance = null;
		Assembly assembly = GetAssembly();
		if (assembly != null)
		{
			instance = assembly.CreateInstance("CDralaviaAssetDBAccess") as CDralaviaAssetDBAccessBase;
			if (instance != null)
				return instance.FindValidUploadPrefabInstanceRoot(_go);
		}
		return null;
	}

	public virtual UnityEngine.Object GetPrefabParent(GameObject _go)
	{
		CDralaviaAssetDBAccessBase instance = null;
		Assembly assembly = GetAssembly();
		if (assembly != null)
		{
			instance = assembly.CreateInstance("CDralaviaAssetDBAccess") as CDralaviaAssetDBAccessBase;
			if (instance != null)
				return instance.GetPrefabParent(_go);
		}
		return null;
	}

	public virtual GameObject ReplacePrefab(GameObject _go0, UnityEngine.Object _TargetPrefab, ReplacePrefabOptions _Options)
	{
		CDralaviaAssetDBAccessBase instance = null;
		Assembly assembly = GetAssembly();
		if (assembly != null)
		{
			instance = assembly.CreateInstance("CDralaviaAssetDBAccess") as CDralaviaAssetDBAccessBase;
			if (instance != null)
				return instance.ReplacePrefab(_go0, _TargetPrefab, (int)_Options);
		}
		return null;
	}

	public void CreateAsset(UnityEngine.Object _Asset, string _Path)
	{
		CDralaviaAssetDBAccessBase instance = null;
		Assembly assembly = GetAssembly();
		if (assembly != null)
		{
			instance = assembly.CreateInstance("CDralaviaAssetDBAccess") as CDralaviaAssetDBAccessBase;
			if (instance != null)
				instance.CreateAsset(_Asset, _Path);
		}
	}

	public void EditorUtilitySetDirty(UnityEngine.Object _Object)
	{
		CDralaviaAssetDBAccessBase instance = null;
		Assembly assembly = GetAssembly();
		if (assembly != null)
		{
			instance = assembly.CreateInstance("CDralaviaAssetDBAccess") as CDralaviaAssetDBAccessBase;
			if (instance != null)
				instance.SetDirty(_Object);
		}
	}

	/// <summary>
	/// As with the other void forwards, nothing signals whether the call reached an accessor.
	/// </summary>
	public void EditorApplicationSetPause(bool _bPause)
	{
		CDralaviaAssetDBAccessBase instance = null;
		Assembly assembly = GetAssembly();
		if (assembly != null)
		{
			instance = assembly.CreateInstance("CDralaviaAssetDBAccess") as CDralaviaAssetDBAccessBase;
			if (instance != null)
				instance.SetPause(_bPause);
		}
	}
}
