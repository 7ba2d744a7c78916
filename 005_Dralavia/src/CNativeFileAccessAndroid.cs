/*
 * Wraps the "javabridge" native library's file functions behind C# methods. Each instance keeps
 * one native file id from Open, which Write, Read, Seek and Size need, and Close clears it. The
 * static methods act on paths and sizes and need no open file. The expected order is Open, then
 * any number of Read, Write, Seek or Size calls, then Close.
 */
using System;
using System.Runtime.InteropServices;
using UnityEngine;

public class CNativeFileAccessAndroid
    {
        // invokes the 'Open' function in the android library
		[DllImport("javabridge")]
		private static extern int _OpenFile(string _Filename);
		[DllImport("javabridge")]
		private static extern int _OpenFileForWrite(string _Filename);
		[DllImport("javabridge")]
		private static extern int _CloseFile(int _FileId);
		[DllImport("javabridge")]
		private static extern bool _CheckFileExists(string _Filename);
		[DllImport("javabridge")]
		private static extern bool _CheckDirExists(string _Filename);
		[DllImport("javabridge")]
		private static extern bool _CreateDirectory(string _Filename);
		[DllImport("javabridge")]
		private static extern int _WriteFile(int _FileId, int _NumBytes, byte[] _Data);
		[DllImport("javabridge")]
		private static extern int _ReadFile(int _FileId, int _NumBytes, byte[] _Data);
		[DllImport("javabridge")]
		private static extern bool _SeekFile(int _FileId, int _Offset);
		[DllImport("javabridge")]
		private static extern bool _RenameFile(string _Filename, string _NewFilename);
		[DllImport("javabridge")]
		private static extern bool _DeleteFile(string _Filename);
		[DllImport("javabridge")]
		private static extern string _GetDirFiles(string _Dirname);
        [DllImport("javabridge")]
        private static extern long _GetBytesFree();
        [DllImport("javabridge")]
        private static extern long _GetFileSize(string _Filename);
        [DllImport("javabridge")]
        private static extern long _GetFilesSize(string _Dirname, string _Filter);
        [DllImport("javabridge")]
        private static extern long _FileSize(int _FileId);

    
        /// <summary>
        /// Native id from the last Open; 0 means no file is open. Write, Read and Seek throw while
        /// it is 0, and Size returns 0.
        /// </summary>
        int       m_FileStream = 0;


       static AndroidJavaObject m_Plugin;

        // retrieves the plugin object for doing unity calls to the plugin
        public static AndroidJavaObject Plugin { get { return m_Plugin; } }
    

        /// <summary>
        /// The instance methods here and below forward to static versions with a trailing
        /// underscore, so callers can use either form.
        /// </summary>
        public bool CheckDirExists(string _Filename)
        {
            return CheckDirExists_(_Filename);
        }

        public static bool CheckDirExists_(string _Filename)
        {
            return _CheckDirExists(_Filename);
        }

        public bool CheckFileExists(string _Filename)
        {
            return CheckFileExists_(_Filename);
        }

        public static bool CheckFileExists_(string _Filename)
        {
            return _CheckFileExists(_Filename);
        }

        public bool CreateDirectory(string _DirectoryName)
        {
            return CreateDirectory_(_DirectoryName);
        }

        public static bool CreateDirectory_(string _DirectoryName)
        {
            return _CreateDirectory(_DirectoryName);
        }


        /// <summary>
        /// Rename, delete and listing act on paths directly, independent of any file opened by this
        /// instance.
        /// </summary>
        public static bool RenameFile(string _Filename, string _NewFilename)
        {
            return _RenameFile(_Filename, _NewFilename);
        }

        public static bool DeleteFile(string _Filename)
        {
            return _DeleteFile(_Filename);
        }

        public static string GetDirFiles(string _Dirname)
        {
            return _GetDirFiles(_Dirname);
        }

        /// <summary>
        /// Picks the write-capable or read-only native open from _bReadWrite and stores the
        /// returned id. A nonzero id means success, so a failed open leaves m_FileStream at 0 and
        /// later Write, Read or Seek calls throw.
        /// </summary>
        public bool Open(string _Filename, bool _bReadWrite)
        {
            if (_bReadWrite)
                m_FileStream = _OpenFileForWrite(_Filename);
            else
                m_FileStream = _OpenFile(_Filename);

            CDralaviaDebug.Log("File opened... id: " + m_FileStream);

            if (m_FileStream != 0)
                return true;
            return false;
        }

        /// <summary>
        /// Returns whatever count the native write reports; it is not compared with _NumBytes here,
        /// so a short write must be detected by the caller.
        /// </summary>
        public int Write(int _NumBytes, byte[] _Data)
        {
            if (m_FileStream == 0)
                throw new System.Exception("File not opened!");

            int bytes_written = _WriteFile(m_FileStream, _NumBytes, _Data);

            return bytes_written;
        }

        /// <summary>
        /// The native call fills the caller's _Data buffer and returns the count it read, which may
        /// be less than _NumBytes.
        /// </summary>
        public int Read(int _NumBytes, byte[] _Data)
        {
            if (m_FileStream == 0)
                throw new System.Exception("File not opened!");

            int bytes_read = _ReadFile(m_FileStream, _NumBytes, _Data);

            return bytes_read;
        }

        /// <summary>
        /// Only the file id and _Offset go to the native seek; the result is its success flag.
        /// </summary>
        public bool Seek(int _Offset, int _Origin)
        {
            if (m_FileStream == 0)
                throw new System.Exception("File not opened!");

            bool ret = _SeekFile(m_FileStream, _Offset);

            return ret;
        }

        /// <summary>
        /// When a file is open, returns the native close result. Otherwise it returns 0, the
        /// current value of m_FileStream.
        /// </summary>
        public int Close()
        {
            if (m_FileStream != 0)
            {
                int error = _CloseFile(m_FileStream);
                // The id is cleared even if the native close reports an error, so this instance no
                // longer treats the file as open.
                m_FileStream = 0;
                return error;
            }

            return m_FileStream;
        }

        /// <summary>
        /// Returns 0 when no file is open, the same value as an open empty file.
        /// </summary>
        public long Size()
        {
            if (m_FileStream == 0)
                return 0;

            long size = _FileSize(m_FileStream);

            return size;
        }
        
        /// <summary>
        /// Reports free space as the native library measures it, as a long.
        /// </summary>
        public static long GetBytesFree()
        {
            return (_GetBytesFree());
        }

        public static long GetFileSize(string _Filename)
        {
            return _GetFileSize(_Filename);
        }

        /// <summary>
        /// Passes the directory and filter to the native side, which returns a total size as a
        /// long.
        /// </summary>
        public static long GetFilesSize(string _Dirname, string _Filter)
        {
            return _GetFilesSize(_Dirname, _Filter);
        }
    }
