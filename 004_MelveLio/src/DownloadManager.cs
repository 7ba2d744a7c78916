/*
 * Fetches a manifest of data files from a download server, works out which local files are missing
 * or wrong, then downloads and BZip2-unpacks each one and finally copies the rest of the
 * application data beside them. Update drives a state machine one step per frame. Init builds the
 * data path and requests the manifest, and CheckFiles hands it to a background thread that fills
 * m_Filelist and m_Sizelist. The download states then work through those lists front first, one
 * file at a time. The check and unpack threads share results with the main thread through m_Mutex
 * and ThreadAnswer, and report progress through two CProgress objects. Failures go through
 * makeError, which retries a chosen state until five errors end the run; a clean run writes an
 * "hdon" marker holding the manifest text.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using SharpCompress.Compressor.BZip2;

public class DownloadManager : MonoBehaviour
{
    /// <summary>
    /// Number of errors, counted by makeError, after which the run ends in Finish and IsError turns
    /// true.
    /// </summary>
    private const int ERROR_RETRYS = 5;
    /// <summary>
    /// Seconds that Update pauses the state machine while a non-empty ErrorMessage is shown.
    /// </summary>
    private float STATUS_ERROR_TIME = 10.0f;
    /// <summary>
    /// Counts down the error pause; while it is above zero, Update does nothing but tick it.
    /// </summary>
    private float m_ErrorStatusTimer = 0.0f;

    /// <summary>
    /// Set in Start and cleared in the Finish state; Awake destroys any second object created while
    /// it is set.
    /// </summary>
    public static DownloadManager instance;
    /// <summary>
    /// Set in CopiedAll after a run in which no size or checksum mismatch was ignored.
    /// </summary>
    public static bool HDDownloadFinished = false;
    /// <summary>
    /// Set in Init when the "hdon" marker from an earlier clean run is found.
    /// </summary>
    public static bool HDModeIsOn = false;

    public string serveraddress = "downloads.example/hd_download";
    public float startTimer = 1.0f;
    /// <summary>
    /// When non-empty, getDownloadVersion takes the build id and HD flag from this string instead
    /// of the app build number.
    /// </summary>
    public static string ForcedDownload = String.Empty;
    /// <summary>
    /// Any non-empty value stalls Update for STATUS_ERROR_TIME seconds, after which it is cleared.
    /// </summary>
    public static string ErrorMessage = String.Empty;

    /// <summary>
    /// Steps of the Update state machine; the download states loop back through DownloadInit until
    /// the file list is empty, then DownloadedAll, CopiedAll and Finish run once each.
    /// </summary>
    public enum DownloadState
    {
        Init,
        CheckFiles,
        WaitForCheckFiles,
        DownloadInit,
        DownloadFile,
        WaitForUnpacking,
        DownloadedAll,
        CopiedAll,
        Finish
    };

    /// <summary>
    /// Result posted by the unpack thread through ThreadAnswer; INVALID means no result is there
    /// yet.
    /// </summary>
    private enum AnswerTypes
    {
        INVALID,
        DONE,
        SIZE_MISMATCH,
        ERROR
    };
    
    /// <summary>
    /// Progress counter set by a worker thread and read by the main thread; every access takes its
    /// own mutex so each field is read and written whole.
    /// </summary>
    public class CProgress
    {
        private int m_Current;
        private int m_Num;
        private System.Threading.Mutex m_Mutex;

        public CProgress()
        {
            m_Mutex = new System.Threading.Mutex();
            Current = 0;
            Num = 0;
        }

        public void Reset()
        {
            m_Mutex.WaitOne();
            m_Current = 0;
            m_Num = 0;
            m_Mutex.ReleaseMutex();
        }

        /// <summary>
        /// Ratio of Current to Num, for example 3 of 4 gives 0.75; returns 0 while Num is 0, so
        /// there is no division by zero.
        /// </summary>
        public float Percentage
        {
            get
            {
                float val = 0;
                m_Mutex.WaitOne();
                if (m_Num > 0)
                {
                    val = (float)m_Current / (float)m_Num;
                }
                m_Mutex.ReleaseMutex();
                return val;
            }
        }

        public int Current
        {
            get
            {
                m_Mutex.WaitOne();
                int val = m_Current;
                m_Mutex.ReleaseMutex();
                return val;
            }
            set
            {
                m_Mutex.WaitOne();
                m_Current = value;
                m_Mutex.ReleaseMutex();
            }
        }

        public int Num
        {
            get
            {
                m_Mutex.WaitOne();
                int val = m_Num;
                m_Mutex.ReleaseMutex();
                return val;
            }
            set
            {
                m_Mutex.WaitOne();
                m_Num = value;
                m_Mutex.ReleaseMutex();
            }
        }
    };

    /// <summary>
    /// Current is the manifest entry being checked, Num the number of entries.
    /// </summary>
    private CProgress m_CheckProgress = new CProgress();
    /// <summary>
    /// Current is bytes written so far, Num the expected unpacked size of the current file.
    /// </summary>
    private CProgress m_UnpackProgress = new CProgress();

    private System.Threading.Thread m_UnpackThread = null;
    private System.Threading.Thread m_CheckThread = null;
    private WWW m_WWWObject = null;
    /// <summary>
    /// Held by the check thread for its whole scan, so the main thread can tell the scan has ended
    /// by trying to take it.
    /// </summary>
    private System.Threading.Mutex m_Mutex;
    /// <summary>
    /// Files still to download, paired by index with m_Sizelist; index 0 is the entry being
    /// downloaded or unpacked.
    /// </summary>
    private List<String> m_Filelist;
    private List<long> m_Sizelist;
    private UnityEngine.AsyncOperation m_UnloadAssets = null;

    /// <summary>
    /// Raw manifest text, written into the "hdon" marker when a run succeeds.
    /// </summary>
    private String m_HdCacheText;
    private String m_ActBuildNumber;
    private String m_Datapath;
    private AnswerTypes m_ThreadAnswer;
    /// <summary>
    /// Download progress of the current file from 0 to 1, or -1 when no download is running.
    /// </summary>
    public float m_Lastpercent = -1.0f;
    private int m_CountDownloaded = 0;
    private int m_ErrorCount = 0;
    private bool m_HdIsOn = false;
    /// <summary>
    /// Set by the check thread when a size or checksum mismatch is ignored in HD mode; it stops the
    /// marker from being written.
    /// </summary>
    private bool m_SomethingWentWrong = false;

    /// <summary>
    /// Does not measure free space: it logs the need in whole megabytes plus one, for example
    /// 5,000,000 bytes gives 5MB, and always returns true.
    /// </summary>
    public static bool CheckSpace(ulong neededSpace)
    {
        CDralaviaDebug.Log("CheckSpace not supported for this device, guessing there is enough space (<" + (1 + (neededSpace / 1024 / 1024))  + "MB).");
        return true;
    }
    
    // props
    public int ListLength { get { return m_Filelist == null ? 0 : m_Filelist.Count; } }
    public int DownloadedCount { get { return m_CountDownloaded; } }
    public float LastPercent { get { return m_Lastpercent; } }
    /// <summary>
    /// True once makeError has counted ERROR_RETRYS failures; a finished file or a newly received
    /// manifest resets the count.
    /// </summary>
    public bool IsError { get { return m_ErrorCount >= DownloadManager.ERROR_RETRYS; } }
    public CProgress UnpackProgress { get { return m_UnpackProgress; } }
    public CProgress CheckProgress { get { return m_CheckProgress; } }

    /// <summary>
    /// Access goes through m_Mutex; a Mutex can be taken again by the thread that already holds it,
    /// so callers holding the lock can still use this property.
    /// </summary>
    private AnswerTypes ThreadAnswer
    {
        get
        {
            m_Mutex.WaitOne();
            AnswerTypes answer = m_ThreadAnswer;
            m_Mutex.ReleaseMutex();
            return answer;
        }
        set
        {
            m_Mutex.WaitOne();
            WriteLog("Change ThreadAnswer from [" + m_ThreadAnswer + "] to [" + value + "]");
            m_ThreadAnswer = value;
            m_Mutex.ReleaseMutex();
        }
    }

    public DownloadState ActState
    {
        get { return m_ActState; }
        set
        {
            WriteLog("Change State from [" + m_ActState + "] to [" + value + "]");
            m_ActState = value;
        }
    }
    private DownloadState m_ActState = DownloadState.Init;

    /// <summary>
    /// Only the first object creates the lists and the mutex; a duplicate is destroyed. The
    /// instance field itself is set in Start.
    /// </summary>
    public void Awake()
    {
        if (instance != null)
        {
            GameObject.Destroy(this.gameObject);
        }
        else
        {
            m_Filelist = new List<String>();
            m_Sizelist = new List<long>();
            m_Mutex = new System.Threading.Mutex();
            m_Lastpercent = -1.0f;
            m_CountDownloaded = 0;
            m_ErrorCount = 0;
            m_ErrorStatusTimer = 0.0f;
            
            m_Mutex.WaitOne();
            ThreadAnswer = AnswerTypes.INVALID;
            m_Mutex.ReleaseMutex();
            m_Datapath = String.Empty;
            m_HdCacheText = "";
            m_HdIsOn = false;
            m_SomethingWentWrong = false;
        }
    }
    
    public void Start()
    {
        instance = this;
        // Keeps the object across scene loads until the Finish state destroys it.
        DontDestroyOnLoad(this);

        ActState = DownloadState.Init;
    }

    /// <summary>
    /// Returns the build id and HD flag as two strings, and Init only downloads when the flag is
    /// not "0". With ForcedDownload "ABC_1" the result is {"ABC", "1"}: the last two characters are
    /// cut off for the id, and the last one alone is the flag. In the editor both parts are "0".
    /// </summary>
    public static String[] getDownloadVersion()
    {
        
        if (!String.IsNullOrEmpty(ForcedDownload))
        {
            return new String[] {ForcedDownload.Substring(0, ForcedDownload.Length - 2), ForcedDownload.Substring(ForcedDownload.Length - 1)};
        }
        if (Application.isEditor)
        {
            return new String[] { "0", "0" };
        }
        
        // The build number is split at '_', and its second part is then overwritten with "0", so
        // without ForcedDownload the flag returned here is "0".
        String[] split = CDralaviaAppInfo.BuildNumber.Split('_');
        // spilt[0] = Updateversion (YYYYWWDD)
        // split[1] = Blackenvironment-Check (0 = No HD, 1 = HD)
        
        split[1] = "0";
        // split[1] = "1" if we have DownloadHD environment
        return split;
    }

    /// <summary>
    /// Runs one state step per frame once startTimer has run out; while an error message is
    /// showing, it waits instead of stepping.
    /// </summary>
    public void Update()
    {
        // Holds back all work for startTimer seconds after start.
        if(startTimer > 0)
        {
            startTimer -= Time.deltaTime;
            return;
        }
        
        
        // A new non-empty message starts a 10 second timer; when the timer drops below zero the
        // message is cleared, and the next frame resumes the current state. Finish is exempt, so
        // the object can still be destroyed.
        if (ActState != DownloadState.Finish)
        {
            if (m_ErrorStatusTimer > 0)
            {
                m_ErrorStatusTimer -= Time.deltaTime;
                if (m_ErrorStatusTimer < 0)
                {
                    // reset ErrorMessage
                    DownloadManager.ErrorMessage = string.Empty;
                }
                return;
            }
            if (!String.IsNullOrEmpty(DownloadManager.ErrorMessage))
            {
                m_ErrorStatusTimer = STATUS_ERROR_TIME;
                return;
            }
        }

    
        switch (ActState)
        {

            // The next state is set before any branch, so the Finish chosen below overrides it.
            // The manifest request goes out without a file parameter.
            case DownloadState.Init:
            {
                ActState = DownloadState.CheckFiles;
                
                // In the editor the data folder lives under the persistent data path; on a device
                // it sits inside the application data folder.
                if (Application.isEditor)
                {
                    m_Datapath = Application.persistentDataPath + "/Data/";
                }
                else
                {
                    m_Datapath = Application.dataPath + "/Data/";
                }
                

                // createDir strips the trailing '/' and so creates the Data folder itself.
                if (!Directory.Exists(m_Datapath))
                {
                    createDir(m_Datapath);
                }
                
                // The marker is deleted as soon as it is seen and only rewritten when this run
                // ends cleanly, so a failed run leaves HD mode off next time.
                if (File.Exists(m_Datapath + "hdon"))
                {
                    m_HdIsOn = true;
                    HDModeIsOn = true;
                    File.Delete(m_Datapath + "hdon");
                }
                
                String[] updateCheck = getDownloadVersion();
                m_ActBuildNumber = updateCheck[0] + "_" + updateCheck[1];
                
                WriteLog("Check HD-files for BuildNumber '" + m_ActBuildNumber + "' at " + serveraddress);
                
                // Flag "0" skips all downloading and goes straight to Finish.
                if (updateCheck[1] == "0")
                {
                    ActState = DownloadState.Finish;
                }
                else
                {
                    startDownload();
                }
            }
            break;
            // Waits for the manifest; a failed request goes back to Init, which rebuilds the path
            // and asks again.
            case DownloadState.CheckFiles:
            {
                if (m_WWWObject == null)
                {
                    makeError(DownloadState.DownloadInit);
                    break;
                }
                if (!String.IsNullOrEmpty(m_WWWObject.error))
                {
                    makeError(DownloadState.Init);
                    break;
                }
                // Starts unloading unused assets, but only when no earlier unload is still
                // running, to free memory before files are unpacked.
                if (m_WWWObject.isDone)
                {
                    // fire delicate resources to clear memory for unpack
                    if (m_UnloadAssets == null || m_UnloadAssets.isDone)
                    {
                        m_UnloadAssets = Resources.UnloadUnusedAssets();
                    }
                    if (m_WWWObject.bytes.Length > 0)
                    {
                        m_HdCacheText = ByteArrayToString(m_WWWObject.bytes);
                        // Manifest entries are separated by '|' and empty entries are dropped, so
                        // "a~10||b~20|" yields two entries.
                        String[] parts = ByteArrayToString(m_WWWObject.bytes).Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries);

                        WriteLog("Starting CRC-Check thread");

                        DownloadManager.ErrorMessage = String.Empty;
                        m_ErrorCount = 0;
                        m_CheckProgress.Num = parts.Length;
                        m_CheckProgress.Current = 0;
                        System.Threading.ParameterizedThreadStart par = new System.Threading.ParameterizedThreadStart(this.CheckFiles);
                        // A check thread still running from an earlier attempt is aborted before
                        // the new one starts, so only one thread fills the lists.
                        if (m_CheckThread != null)
                        {
                            if (m_CheckThread.IsAlive)
                            {
                                m_CheckThread.Abort();
                            }
                        }
                        m_CheckThread = new System.Threading.Thread(par);
                        m_CheckThread.Start(parts);
                        ActState = DownloadState.WaitForCheckFiles;

                        WriteLog("CRC-Check thread started");
                    }
                    else
                    {
                        // An empty reply means there is nothing to download for this build.
                        WriteLog("No textures for buildnumber " + m_ActBuildNumber + " found");
                        ActState = DownloadState.Finish;
                    }
                }
            }
            break;
            case DownloadState.WaitForCheckFiles:
            {
                // The check thread holds m_Mutex while it scans, so this one-millisecond try fails
                // until the scan has released it.
                bool mutexWait = m_Mutex.WaitOne(1);

                if (mutexWait)
                {
                    WriteLog("CRC-Check done");
                    WriteLog("Need to download " + m_Filelist.Count + " files");
                    ActState = DownloadState.DownloadInit;
                    if (m_CheckThread != null)
                    {
                        if (m_CheckThread.IsAlive)
                        {
                            m_CheckThread.Abort();
                        }
                    }
                    m_CheckThread = null;
                    m_Mutex.ReleaseMutex();

                    // Sum of the manifest sizes of all queued files, passed to CheckSpace in
                    // bytes.
                    long neededSpace = 0;
                    for(int i = 0; i < m_Sizelist.Count; i++)
                    {
                        neededSpace += m_Sizelist[i];
                    }

                    if (!CheckSpace((ulong)neededSpace))
                    {
                        DownloadManager.ErrorMessage = CSingleton<CDralaviaLocaManager>.GetInstance().Get(StringTableIndices.LOCID_WARNING_OUTOFDISKSPACE_GUI);
                        ActState = DownloadState.Finish;
                    }

                }
            }
            break;
            // Starts the download of the file at the front of the list; this state is entered
            // again after each file finishes or fails.
            case DownloadState.DownloadInit:
            {
                DownloadManager.ErrorMessage = String.Empty;
                // fire delicate resources to clear memory
                if (m_UnloadAssets == null || m_UnloadAssets.isDone)
                {
                    m_UnloadAssets = Resources.UnloadUnusedAssets();
                }
                if (m_Filelist.Count == 0)
                {
                    ActState = DownloadState.DownloadedAll;
                }
                else
                {
                    ActState = DownloadState.DownloadFile;
                    // The file name is appended to the manifest URL as an extra query parameter.
                    startDownload("&file=" + m_Filelist[0]);
                }
            }
            break;
            case DownloadState.DownloadFile:
            {
                // A failed request retries this same state, while a missing request or an empty
                // body goes back to DownloadInit.
                if (m_WWWObject == null)
                {
                    makeError(DownloadState.DownloadInit);
                    break;
                }
                if (!String.IsNullOrEmpty(m_WWWObject.error))
                {
                    makeError(DownloadState.DownloadFile);
                    break;
                }
                if (m_WWWObject.isDone)
                {
                    WriteLog("Download at 100% (" + m_WWWObject.size + " | " + m_Filelist[0] + ")");
                    
                    if (m_WWWObject.size == 0)
                    {
                        DownloadManager.ErrorMessage = "File '" + m_Filelist[0] + "' from server was empty";
                        WriteLogError(ErrorMessage);
                        makeError(DownloadState.DownloadInit);
                        break;
                    }

                    WriteLog("Starting unpack thread");
                    
                    m_UnpackProgress.Current = 0;
            
                    if (m_UnpackThread != null)
                    {
                        if (m_UnpackThread.IsAlive)
                        {
                            m_UnpackThread.Abort();
                        }
                    }
                    // Clears any earlier answer before the thread starts, so a stale DONE cannot
                    // be read as this file's result.
                    m_Mutex.WaitOne();
                    ThreadAnswer = AnswerTypes.INVALID;
                    m_Mutex.ReleaseMutex();
                    
                    System.Threading.ParameterizedThreadStart par = new System.Threading.ParameterizedThreadStart(this.Unpack);
                    m_UnpackThread = new System.Threading.Thread(par);
                    // The raw downloaded bytes are handed to the thread as its parameter.
                    m_UnpackThread.Start(m_WWWObject.bytes);
                    ActState = DownloadState.WaitForUnpacking;
                    
                    WriteLog("Unpack thread started");
                }
                else
                {
                    // Progress only updates while the request is still running.
                    m_Lastpercent = m_WWWObject.progress;
                }
            }
            break;
            case DownloadState.WaitForUnpacking:
            {

                // Nothing is read until the unpack thread has ended, since ThreadAnswer is only
                // final then.
                if (m_UnpackThread != null && m_UnpackThread.IsAlive)
                {
                    // just do nothing
                }
                else
                {
                    bool mutexWait = m_Mutex.WaitOne(1);
                    if (mutexWait)
                    {

                        // Any answer but DONE, including INVALID, counts as a failure; makeError
                        // then sends the run back to DownloadInit, which downloads the same first
                        // file again.
                        if (ThreadAnswer != AnswerTypes.DONE)
                        {
                            DownloadManager.ErrorMessage = "Unpacking error: " + ThreadAnswer;
                            ThreadAnswer = AnswerTypes.INVALID;
                            WriteLogError(ErrorMessage);
                            makeError(DownloadState.DownloadInit);
                            m_Mutex.ReleaseMutex();
                        }
                        else
                        {
                            // On success the first list entry is dropped and the error count is
                            // reset, so the next DownloadInit starts the following file.
                            ThreadAnswer = AnswerTypes.INVALID;
                            m_Mutex.ReleaseMutex();

                            ActState = DownloadState.DownloadInit;
                            killWWW();
                            DownloadManager.ErrorMessage = String.Empty;
                            m_ErrorCount = 0;
                            m_Lastpercent = -1.0f;
                            m_CountDownloaded++;
                            setDontBackupFileIntern(m_Datapath + m_Filelist[0]);
                            removeLastFromList();
                        }
                    }
                }
            }
            break;
            case DownloadState.DownloadedAll:
            {
                // Outside the editor, copies every file under Application.dataPath that is not yet
                // present into the same relative path under m_Datapath.
                if (false == Application.isEditor)
                {
                    // copy all assets which are not in the hd-download
                    // symlinking seems to be forbidden on ios. so just copy them
                    String[] files = Directory.GetFiles(Application.dataPath, "*.*", SearchOption.AllDirectories);
                    for (int i = 0; i < files.Length; i++)
                    {
                        files[i].Replace('\\', '/');
                        // Example: with dataPath "/app", "/app/level1" maps to "/app/Data/level1",
                        // while "/app/Data/x" would map to "/app/Data/Data/x" and is skipped by
                        // the next check, so the data folder is not copied into itself.
                        String dest = m_Datapath + files[i].Substring(Application.dataPath.Length + 1).Replace('\\', '/');
                        if (dest.StartsWith(m_Datapath + "Data/")) continue;

                        // check if file already exists
                        if (!File.Exists(dest))
                        {
                            // try to copy them
                            try
                            {
                                createSymlinkIntern(files[i], dest);
                                setDontBackupFileIntern(dest);
                            }
                            catch (Exception e)
                            {
                                // A copy failure ends the loop and leads to Finish, so no marker
                                // is written.
                                WriteLogError("FileCopy Error: " + e.Message);
                                ActState = DownloadState.Finish;
                                break;
                            }
                        }
                    }
                }
                if (ActState != DownloadState.Finish)
                {
                    ActState = DownloadState.CopiedAll;
                }
            }
            break;
            case DownloadState.CopiedAll:
            {
                // The marker carries the manifest text and is only written when no mismatch was
                // ignored; its presence is what turns HD mode on in the next Init.
                if (m_SomethingWentWrong == false)
                {
                    StreamWriter sw = File.CreateText(m_Datapath + "hdon");
                    using (sw)
                    {
                        sw.Write(m_HdCacheText);
                        sw.Close();
                    }
                    HDDownloadFinished = true;
                    WriteLog("Finished with downloading");
                }
                else
                {
                    WriteLog("Finished with downloading; but there was a checksum or filesize error");
                }

                ActState = DownloadState.Finish;
            }
            break;
            case DownloadState.Finish:
            {
                // Clearing instance lets a new DownloadManager start later.
                instance = null;
                GameObject.Destroy(this.gameObject);
            }
            break;
        }
    }

    /// <summary>
    /// Creates the parent folder of the target, then copies the file; in the editor nothing is
    /// copied.
    /// </summary>
    private void createSymlinkIntern(String pathFrom, String pathTo)
    {
        createDir(pathTo);
        if (false == Application.isEditor)
        {
            File.Copy(pathFrom, pathTo);
        }
    }
    
    private void setDontBackupFileIntern(String filePath)
    {
    }

    private void addToList(String file, long size)
    {
        m_Filelist.Add(file);
        m_Sizelist.Add(size);
    }
    
    /// <summary>
    /// Removes the first entry, the one just unpacked, from both lists together under m_Mutex so
    /// they stay paired.
    /// </summary>
    private void removeLastFromList()
    {
        bool mutexWait = m_Mutex.WaitOne();
        m_Filelist.RemoveAt(0);
        m_Sizelist.RemoveAt(0);
        m_Mutex.ReleaseMutex();
    }

    /// <summary>
    /// Reads the whole file into memory and compares its checksum bytes with the four bytes of
    /// neededChecksum in the platform's byte order; a length difference or any differing byte
    /// returns false. It goes through copyStream, so it also moves m_UnpackProgress.Current.
    /// </summary>
    private bool testChecksum(String filepath, UInt32 neededChecksum)
    {
        FileStream fs = File.OpenRead(filepath);

        MemoryStream ms = new MemoryStream();
        byte[] buffer = new byte[4 * 1024];
        copyStream(fs, ms, buffer);
        fs.Close();
        fs.Dispose();
        byte[] bytes = ms.ToArray();
        ms.Close();
        ms.Dispose();

        byte[] checksum = CChecksumCalculator.Instance.ComputeChecksumBytes(bytes, true);

        WriteLog("File Checksum = [" + BitConverter.ToUInt32(checksum, 0) + "]; Need: [" + neededChecksum + "]");

        byte[] reference = BitConverter.GetBytes(neededChecksum);

        if (checksum.Length != reference.Length)
        {
            return false;
        }

        for (int i = 0; i < checksum.Length; i++)
        {
            if (checksum[i] != reference[i])
            {
                return false;
            }
        }
        
        return true;
    }

    private void startDownload()
    {
        startDownload(string.Empty);
    }

    /// <summary>
    /// Disposes any running request first, so only one WWW object is alive. The URL carries a
    /// random number from 1000 to 9999, the build id and the optional path, such as
    /// "&amp;file=name".
    /// </summary>
    private void startDownload(String path)
    {
        if (m_WWWObject != null)
        {
            killWWW();
        }
        
        String url = "https://" + serveraddress + "/download.php?rnd=" + UnityEngine.Random.Range(1000, 10000) + "&buildid=" + m_ActBuildNumber + path;
        WriteLog("GetWWW: " + url);

        m_WWWObject = new WWW(url);
        
    }

    /// <summary>
    /// Counts the failure, copies the request error into ErrorMessage (which starts the pause in
    /// Update) and disposes the request. Below ERROR_RETRYS errors it moves to repeatState; at five
    /// it moves to Finish.
    /// </summary>
    private void makeError(DownloadState repeatState)
    {
        m_Lastpercent = -1.0f;
        m_ErrorCount++;

        if (m_WWWObject != null)
        {
            if (!String.IsNullOrEmpty(m_WWWObject.error))
            {
                DownloadManager.ErrorMessage = m_WWWObject.error;
                WriteLogError("Downloader: " + DownloadManager.ErrorMessage);
            }
            killWWW();
        }
        else
        {
            DownloadManager.ErrorMessage = "WWW NullPointerException";
            WriteLogError(DownloadManager.ErrorMessage);
        }
        if (m_ErrorCount >= DownloadManager.ERROR_RETRYS)
        {
            WriteLogError("Download stopped because of too much errors");
            ActState = DownloadState.Finish;
        }
        else
        {
            ActState = repeatState;
        }
    }

    /// <summary>
    /// Creates the folder part of path, everything before the last '/'. For "/a/Data/" that is
    /// "/a/Data"; for "/a/Data/sub/f.bin" it is "/a/Data/sub".
    /// </summary>
    private static void createDir(String path)
    {
        // Determine whether the directory exists.
        String dicPath = path.Substring(0, path.LastIndexOf("/"));
        
        if (Directory.Exists(dicPath))
        {
            return;
        }

        // Try to create the directory.
        DirectoryInfo dir = Directory.CreateDirectory(dicPath);
    }
    
    /// <summary>
    /// Resolves the entry against m_Datapath and accepts it only if the full path still starts with
    /// the data folder; "../x.bin" resolves outside and is rejected. Paths that cannot be resolved
    /// return false.
    /// </summary>
    private bool isInsideDatapath(String file)
    {
        try
        {
            String basePath = Path.GetFullPath(m_Datapath);
            // The trailing separator stops a sibling folder such as "Data2" from matching the
            // "Data" prefix.
            if (!basePath.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                basePath += Path.DirectorySeparatorChar;
            }
            String fullPath = Path.GetFullPath(m_Datapath + file);
            return fullPath.StartsWith(basePath, StringComparison.Ordinal);
        }
        catch (Exception)
        {
            return false;
        }
    }

    /// <summary>
    /// ASCII decoding, so bytes above 127 become '?'.
    /// </summary>
    private String ByteArrayToString(byte[] arr)
    {
        System.Text.ASCIIEncoding enc = new System.Text.ASCIIEncoding();
        return enc.GetString(arr);
    }

    private void killWWW()
    {
        if (m_WWWObject != null)
        {
            m_WWWObject.Dispose();
            m_WWWObject = null;
        }
    }

    /// <summary>
    /// Copies in buffer-sized chunks until Read returns 0 and records the running byte count in
    /// m_UnpackProgress.Current. A null stream, a null buffer or one shorter than 128 bytes makes
    /// it return without copying.
    /// </summary>
    private void copyStream(Stream source, Stream destination, byte[] buffer)
    {
        if (source == null || destination == null || buffer == null || buffer.Length < 128)
        {
            return;
        }
        
        m_UnpackProgress.Current = 0;
        bool active = true;
        int curSize = 0;
        while (active)
        {
            int len = source.Read(buffer, 0, buffer.Length);
            curSize += len;
            if (len > 0)
            {
                destination.Write(buffer, 0, len);
            }
            else
            {
                active = false;
            }
            m_UnpackProgress.Current = curSize;
        }
    }

    private static void WriteLog(String text)
    {
        CDralaviaDebug.Log("[DownloadManager] " + text, CDralaviaLogType.LOG_DOWNLOAD);
    }

    private static void WriteLogError(String text)
    {
        CDralaviaDebug.LogError("[DownloadManager] " + text, CDralaviaLogType.LOG_DOWNLOAD);
    }

    /// <summary>
    /// Runs on the check thread with the manifest entries as param, holding m_Mutex from start to
    /// end. Each entry is "name~size~checksum"; size and checksum are optional, and a value of 0
    /// turns their test off.
    /// </summary>
    public void CheckFiles(object param)
    {

        m_Mutex.WaitOne();

        String[] parts = param as String[];
        {
            int i = 1;
            foreach (String temp in parts)
            {
                m_CheckProgress.Current = i++;

                String[] checkparts = temp.Split('~');
                if (!isInsideDatapath(checkparts[0]))
                {
                    WriteLogError(checkparts[0] + " is not located inside the data path ... skipping");
                    continue;
                }
                // A missing file is queued with its manifest size, or 0 if none is given.
                if (!File.Exists(m_Datapath + checkparts[0]))
                {
                    WriteLog(checkparts[0] + " does not exist ... add to download list");

                    long size = 0;
                    if (checkparts.Length > 1)
                    {
                        size = long.Parse(checkparts[1]);
                    }
                    addToList(checkparts[0], size);
                }
                else
                {
                    // Size is tested first; the checksum is only tested when the size matched or
                    // was not given.
                    if (checkparts.Length > 1 && long.Parse(checkparts[1]) > 0 && new System.IO.FileInfo(m_Datapath + checkparts[0]).Length != long.Parse(checkparts[1]))
                    {
                        // Outside HD mode a bad file is deleted and queued again; in HD mode it is
                        // kept and only flagged, which stops the marker from being rewritten.
                        if (!m_HdIsOn)
                        {
                            WriteLog(checkparts[0] + " has not the correct size. Redownload it");
                            File.Delete(m_Datapath + checkparts[0]);
                            addToList(checkparts[0], long.Parse(checkparts[1]));
                        }
                        else
                        {
                            m_SomethingWentWrong = true;
                            WriteLog(checkparts[0] + " has not the correct size. Ignoring in HDMode");
                        }
                    }
                    else if (checkparts.Length > 2 && uint.Parse(checkparts[2]) > 0 && !testChecksum(m_Datapath + checkparts[0], uint.Parse(checkparts[2])))
                    {
                        if (!m_HdIsOn)
                        {
                            WriteLog(checkparts[0] + " checksum failed. Redownload it");
                            File.Delete(m_Datapath + checkparts[0]);
                            addToList(checkparts[0], long.Parse(checkparts[1]));
                        }
                        else
                        {
                            m_SomethingWentWrong = true;
                            WriteLog(checkparts[0] + " checksum failed. Ignoring in HDMode");
                        }
                    }
                }

            }

        }
        m_Mutex.ReleaseMutex();
    }

    /// <summary>
    /// Runs on the unpack thread. It decompresses the BZip2 bytes in param into the first listed
    /// file and posts DONE when the written length equals the first listed size. It posts
    /// SIZE_MISMATCH when the length differs and ERROR on any exception.
    /// </summary>
    public void Unpack(object param)
    {
        bool error = false;
        DateTime startTime = System.DateTime.Now;
        m_UnpackProgress.Current = 0;
        m_UnpackProgress.Num = (int)m_Sizelist[0];
        
        byte[] data = param as byte[];
        CBZip2InputStream iStream = null;
        FileStream oStream = null;
        try
        {
            iStream = new CBZip2InputStream(new MemoryStream(data), false, false);
            oStream = File.Create(m_Datapath + m_Filelist[0]);
            byte[] buffer = new byte[4 * 1024];
            copyStream(iStream, oStream, buffer);
            oStream.Flush();
            if (oStream.Length == m_Sizelist[0])
            {
                ThreadAnswer = AnswerTypes.DONE;
            }
            else
            {
                ThreadAnswer = AnswerTypes.SIZE_MISMATCH;
            }
        }
        catch(Exception e)
        {
            ThreadAnswer = AnswerTypes.ERROR;
            WriteLogError("Unpackthread ERROR: " + e.ToString());
            error = true;
        }

        // The streams are closed after the try, so they are released on both success and failure.
        if (iStream != null)
        {
            iStream.Close();
            iStream.Dispose();
            iStream = null;
        }

        if (oStream != null)
        {
            oStream.Close();
            oStream.Dispose();
            oStream = null;
        }

        // make sure thread works at least 2 seconds so all the other threads can work without trouble
        int timeGone = (int)(System.DateTime.Now - startTime).TotalMilliseconds;
        // Example: an unpack that takes 500 ms then sleeps 1500 ms more; a failed unpack skips the
        // wait.
        if (!error && timeGone < 2000)
        {
            System.Threading.Thread.Sleep(2000 - timeGone);
        }

        WriteLog("Unpacking Thread lasts " + timeGone + "ms ("+ (int) (System.DateTime.Now - startTime).TotalMilliseconds + "ms)");
    }
}
