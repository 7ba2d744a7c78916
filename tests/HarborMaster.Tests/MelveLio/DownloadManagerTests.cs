/*
 * Tests DownloadManager's unpack step on a temporary data root that each test gets for itself. The
 * constructor points Resources at that folder, forces a build without HD data, creates the manager
 * with no start delay, and hooks the log to collect error messages. UnpackAndUpdate gives
 * CheckFiles a one-entry list in the form "name~size", gives Unpack a BZip2-packed copy of the
 * content, sets the waiting state and runs one frame. A matching size writes the file under Data
 * and returns the manager to DownloadInit; a size one byte too large logs SIZE_MISMATCH and keeps
 * the entry. Dispose clears the statics and deletes the folder.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;
using SharpCompress.Compressors;
using SharpCompress.Compressors.BZip2;
using UnityEngine;
using Xunit;

namespace HarborMaster.Tests.MelveLio
{
    /// <summary>
    /// The HD download's unpack step. There is no download server here: the file list and the
    /// downloaded payload are handed to the manager's own thread entry points (CheckFiles,
    /// Unpack), and the manager's next update reads the unpack answer.
    /// </summary>
    public class DownloadManagerTests : MelveLioTest
    {
        /// <summary>
        /// A new GUID per test instance keeps the tests from sharing a folder.
        /// </summary>
        readonly string m_DataRoot = Path.Combine(Path.GetTempPath(), "MelveLioDownload" + System.Guid.NewGuid().ToString("N"));
        /// <summary>
        /// The length of these bytes is the size written into the file-list entry.
        /// </summary>
        readonly byte[] m_Content = Encoding.ASCII.GetBytes("HD texture bytes, HD texture bytes, HD texture bytes");
        readonly List<string> m_Errors = new List<string>();
        DownloadManager m_Manager;

        public DownloadManagerTests()
        {
            Resources.RootPath = m_DataRoot;                // Application.dataPath, where the files go
            DownloadManager.ForcedDownload = "1_0";         // a build without HD data: Init only sets up the data folder
            m_Manager = new GameObject("DownloadManager").AddComponent<DownloadManager>();
            m_Manager.startTimer = 0;
            EngineLoop.RunFrame();
            CDralaviaDebug.AddLogEvent(OnLog);
        }

        void OnLog(object _Obj, CDralaviaLogType _Type, CDralaviaLogLevel _Level)
        {
            if (_Level == CDralaviaLogLevel.Error) m_Errors.Add(_Obj.ToString());
        }

        static byte[] BZip2(byte[] _Data)
        {
            MemoryStream packed = new MemoryStream();
            // The using block closes the compressor, which writes the last compressed block;
            // ToArray on the MemoryStream still works after the stream is closed.
            using (BZip2Stream zip = new BZip2Stream(packed, CompressionMode.Compress, false))
            {
                zip.Write(_Data, 0, _Data.Length);
            }
            return packed.ToArray();
        }

        void UnpackAndUpdate(string _FileListEntry)
        {
            m_Manager.CheckFiles(new[] { _FileListEntry });
            m_Manager.Unpack(BZip2(m_Content));
            // No download ran, so the test sets the state the manager's update expects; the frame
            // after it lets the update read the unpack answer.
            m_Manager.ActState = DownloadManager.DownloadState.WaitForUnpacking;
            EngineLoop.RunFrame();
        }

        [Fact]
        public void UnpackWritesTheFileAndAnswersDone()
        {
            // The listed size equals the content's real length.
            UnpackAndUpdate("hd_tex.bin~" + m_Content.Length);
            Assert.Equal(m_Content, File.ReadAllBytes(Path.Combine(m_DataRoot, "Data", "hd_tex.bin")));
            Assert.Equal(1, m_Manager.DownloadedCount);
            Assert.Equal(0, m_Manager.ListLength);
            Assert.Equal(DownloadManager.DownloadState.DownloadInit, m_Manager.ActState);
        }

        [Fact]
        public void UnpackAnswersSizeMismatchWhenTheListedSizeDiffers()
        {
            // One byte more than the real length.
            UnpackAndUpdate("hd_tex.bin~" + (m_Content.Length + 1));
            Assert.Contains("[DownloadManager] Unpacking error: SIZE_MISMATCH", m_Errors);
            Assert.Equal(0, m_Manager.DownloadedCount);
            Assert.Equal(1, m_Manager.ListLength);            // kept for another try
        }

        public override void Dispose()
        {
            // The log hook is removed first, and the static fields are reset because they outlive
            // the test instance; the folder is deleted recursively only after base disposal.
            CDralaviaDebug.RemoveLogEvent(OnLog);
            DownloadManager.instance = null;
            DownloadManager.ForcedDownload = string.Empty;
            DownloadManager.ErrorMessage = string.Empty;
            base.Dispose();
            Directory.Delete(m_DataRoot, true);
        }
    }
}
