/*
 * Gives managers a way to write their state to a per-type default data file and read it back as a
 * stream, as JSON or through OnDeSerialize. Subclasses supply the format by overriding OnSerialize
 * and OnDeSerialize, and can react to updatingEnabled changes.
 */
using System;
using System.IO;
using System.Text;

using UnityEngine;

using SimpleJSON;

/** Base class for managers that can serialize/deserialize their data and load default data. */
public class CSerializableManagerBase: CDralaviaManagerBase
{
	private bool m_bUpdatingEnabled = true;
	public bool updatingEnabled
	{
		get
		{
			return m_bUpdatingEnabled;
		}
		set
		{
			// The hook runs before the field changes, so during OnUpdatingEnabled the property
			// still returns the old value.
			OnUpdatingEnabled( value );
			m_bUpdatingEnabled = value;
		}
	}

	protected virtual void OnUpdatingEnabled( bool _bEnabled )
	{ }

	public string GetDefaultValuePath()
	{
		return GetDefaultValuePath(0);
	}

	public string GetDefaultValuePath(int _Id)
	{
		// GetType returns the runtime type, so subclass CFoo with id 2 maps to
		// "Assets/Data/Resources/Data/CFoo_default_2.bytes".
		return "Assets/Data/Resources/Data/" + base.GetType().Name + "_default_" + _Id + ".bytes";
	}

	public void StoreDefaultData(int _Id)
	{
		string folder = GetDefaultValuePath(_Id);
		// Cutting at the last slash leaves the folder that holds the file.
		folder = folder.Remove(folder.LastIndexOf("/"));
		if (!Directory.Exists(folder))
		{
			Directory.CreateDirectory(folder);
		}
		
		using (Stream i_Stream = new FileStream(GetDefaultValuePath(_Id), FileMode.Create, FileAccess.ReadWrite))
		{
			try
			{
				OnSerialize(i_Stream);
			}
			catch (Exception ex)
			{
				// Serialization errors are only logged, so a partly written file can remain.
				CDralaviaDebug.LogError("Serialize default data failed: " + ex);
			}
			finally
			{
				i_Stream.Flush();
				i_Stream.Close();
			}
		}
	}

	public Stream GetDefaultData(int _Idx)
	{
		TextAsset uData = null;
		uData = CDralaviaFileLoader.GetInstance().LoadFile<TextAsset>(CDralaviaFileLoader.LoadMode.SYNCHRONOUS, GetDefaultValuePath(_Idx), typeof(TextAsset));
		
		if (uData != null)
		{
			Stream i_Stream = new MemoryStream(uData.bytes);
			return i_Stream;
		}
		else
		{
			CDralaviaDebug.LogWarning(GetType().Name + ": no default data found!");
		}

		// Returns null when the loader finds no asset for this id.
		return null;
	}
	
	public JSONNode GetDefaultDataAsJSON(int _Idx)
	{
		Stream i_Memorystream = GetDefaultData(_Idx);
		if (i_Memorystream != null)
		{
			StreamReader i_Reader = new StreamReader(i_Memorystream, Encoding.UTF8);
			JSONNode i_JsonMap = JSON.Parse(i_Reader.ReadToEnd());
			if (i_JsonMap == null)
			{
				// Missing data gives null, but data that is present and unparsable throws.
				throw new HarborMaster.GameConfigException(GetType().Name + ": default data is no valid json!");
			}
			return i_JsonMap;
		}
		return null;
	}

	public void LoadDefaultData(int _Idx)
	{
		Stream i_DataStream = GetDefaultData(_Idx);
		if (i_DataStream != null)
		{
			// With no default data, nothing is deserialized and no error is raised.
			OnDeSerialize(i_DataStream);
		}
	}

	public virtual void OnSerialize(Stream _Stream)
	{ }

	public virtual void OnDeSerialize(Stream _Stream)
	{ }
}
