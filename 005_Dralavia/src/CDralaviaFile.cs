/*
 * Wraps CNativeFileAccessAndroid. The static helpers forward path, size and free-space queries to
 * its static methods. Each instance owns one native accessor and records the last filename and
 * whether the last Open succeeded. Read, Write, Seek and Size act on whatever file that accessor
 * has open, so Open comes first and Close last.
 */
using System;
using System.IO;
using UnityEngine;

public class CDralaviaFile
{
	string m_sFilename;
	/// <summary>
	/// Each CDralaviaFile creates its own native accessor when it is constructed. The accessor
	/// holds the open file handle for this instance.
	/// </summary>
	CNativeFileAccessAndroid m_NativeFile = new CNativeFileAccessAndroid();
	bool m_bOpen = false;

	public CDralaviaFile() { }

	public string Filename { get { return m_sFilename; } set { m_sFilename = value; } }
	/// <summary>
	/// Reflects the result of the last Open. Close resets it to false.
	/// </summary>
	public bool IsOpen { get { return m_bOpen; } }

	public static bool CheckFileExists(string _Filename)
	{
		return CNativeFileAccessAndroid.CheckFileExists_(_Filename);
	}

	public static bool CheckDirExists(string _Filename)
	{
		return CNativeFileAccessAndroid.CheckDirExists_(_Filename);
	}

	public static bool CreateDirectory(string _Filename)
	{
		return CNativeFileAccessAndroid.CreateDirectory_(_Filename);
	}

	public static bool DeleteFile(string _Filename)
	{
		return CNativeFileAccessAndroid.DeleteFile(_Filename);
	}

	public static string GetDirFiles(string _Dirname)
	{
		return CNativeFileAccessAndroid.GetDirFiles(_Dirname);
	}

	public static Int64 GetFileSize(string _Filename)
	{
		return CNativeFileAccessAndroid.GetFileSize(_Filename);
	}

	public static Int64 GetFilesSize(string _Dirname, string _Filter)
	{
		return CNativeFileAccessAndroid.GetFilesSize(_Dirname, _Filter);
	}

	public static Int64 GetBytesFree()
	{
		return CNativeFileAccessAndroid.GetBytesFree();
	}

	static public bool RenameFile(string _Filename, string _NewFilename)
	{
		return CNativeFileAccessAndroid.RenameFile(_Filename, _NewFilename);
	}

	//Instance class functions
	public bool CreateDirectory_(string _Filename) { return m_NativeFile.CreateDirectory(_Filename); }
	public bool CheckDirExists_(string _Filename) { return m_NativeFile.CheckDirExists(_Filename); }
	public bool CheckFileExists_(string _Filename) { return m_NativeFile.CheckFileExists(_Filename); }

	public bool Open(bool _bReadWrite) { return Open(m_sFilename, _bReadWrite); }
	/// <summary>
	/// The filename is stored even if opening fails, so a later Open(bool) retries the same path.
	/// </summary>
	public bool Open(string _Filename, bool _bReadWrite) { m_sFilename = _Filename; m_bOpen = m_NativeFile.Open(_Filename, _bReadWrite); return m_bOpen; }
	/// <summary>
	/// Byte counts and return values pass through unchanged, so their meaning is the native
	/// layer's.
	/// </summary>
	public int Write(int _NumBytes, byte[] _Data) { return m_NativeFile.Write(_NumBytes, _Data); }
	public int Read(int _NumBytes, byte[] _Data) { return m_NativeFile.Read(_NumBytes, _Data); }

	/// <summary>
	/// _Offset and _Origin are passed to the native layer as plain ints, without any range checks
	/// here.
	/// </summary>
	public bool Seek(int _Offset, int _Origin)
	{
		return m_NativeFile.Seek(_Offset, _Origin);
	}

	public Int64 Size()
	{
		return m_NativeFile.Size();
	}

	public int Close()
	{
		// The flag is cleared before the native close, so IsOpen reads false even when Close
		// returns an error code.
		m_bOpen = false;
		return m_NativeFile.Close();
	}
}
