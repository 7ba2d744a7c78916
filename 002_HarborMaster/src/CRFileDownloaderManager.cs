/*
 * Downloads songs one at a time into a local song cache and regularly prunes that cache. Callers
 * enqueue Download entries. When no request is running, each manager update starts the head of the
 * queue and streams the HTTP response into a file named after the entry. OnDone then frees the
 * slot and adds an .ogg suffix to the finished file. Every five seconds or so, the cache listing
 * is compared by base file name against the current and queued downloads, and any song that
 * matches neither is deleted.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using UnityEngine;
using HarborMaster;

//---------------------------------------------------------------------------------------------------------

public class CRFileDownloaderManager : CDralaviaManagerBase
{
	/// <summary>
	/// Set when the manager is added and cleared when it is removed, so Instance is null outside
	/// that window.
	/// </summary>
	private static CRFileDownloaderManager Singleton_ = null;

	/// <summary>
	/// Not reset in OnDone, so the last started download's file stays protected from cache pruning
	/// until another download begins.
	/// </summary>
	private Download 				m_CurrentDownloadInfo;
	/// <summary>
	/// First in, first out: StartCurrentDownload takes and removes index 0.
	/// </summary>
	private                         List<Download> m_lQueue = new List<Download>();
	private CDralaviaFile                m_CurrentRequestTargetFile;
	private Dralavia.Http.Request        m_Request;
	
	/// <summary>
	/// Seconds accumulated since the last cache prune.
	/// </summary>
	private float					m_fInterval;
	
	public static string SongCacheDir
	{
		get { return "/songcache/"; }
	}
	
	public static string SongRequestURL
	{
		get { return "http://songs.example/extern.php?get=songdata&id="; }
	}
	
	public static CRFileDownloaderManager Instance {	get {  return Singleton_; } }
	
	public ReadOnlyCollection<Download> DownloadQueue
	{
		get
		{
			return m_lQueue.AsReadOnly();
		}
	}
	
	public string CurrentDownloadRequest
	{
		get 
		{
			if (m_Request != null)
			{
				return m_Request.m_Uri.AbsoluteUri;
			}
			else
			{
				return string.Empty; 
			}
		} 
	}
	
	public string CurrentTargetFile
	{
		get 
		{
			if (m_CurrentRequestTargetFile != null)
			{
				return m_CurrentRequestTargetFile.Filename;
			}
			else
			{
				return string.Empty; 
			}
		} 
	}
	
	/// <summary>
	/// Only one request exists at a time, so true means the queue waits until OnDone clears
	/// m_Request.
	/// </summary>
	public bool CurrentlyDownloading
	{
		get 
		{
			if (m_Request != null)
			{
				return true;
			}
			else
			{
				return false; 
			}
		} 
	}
	
	public void AddToDownloadQueue(Download download)
	{
		m_lQueue.Add(download);
	}

	protected override void OnAddManager ()
	{
		Singleton_ = this;		
		base.OnAddManager();
	}

	protected override void OnRemoveManager ()
	{
		Singleton_ = null;
		base.OnRemoveManager();
	}

	protected override void OnUpdateManager (float aTimeElapsed)
	{
		base.OnUpdateManager (aTimeElapsed);
		
		if (m_Request == null)
		{
			if (m_lQueue.Count > 0)
				StartCurrentDownload();
		}
		
		m_fInterval += aTimeElapsed;
		// Overshoot is dropped: 4.9 s followed by a 0.3 s frame gives 5.2, which prunes and resets
		// to 0 rather than keeping 0.2.
		if( m_fInterval > 5.0f )
		{
			m_fInterval = 0.0f;
			DeleteUnusedSongs();
		}
	}
	
	
	/// <summary>
	/// Walks the newline-separated listing of SongCacheDir; empty entries, such as the one left by
	/// a trailing newline, are skipped.
	/// </summary>
	private void DeleteUnusedSongs()
	{
		String strFilesInSongDirc = CDralaviaFile.GetDirFiles( SongCacheDir);
		String[] FileSeperator = { "" + "\n" };
		String[] FilePathSeperator = { @"/",@"\" };
		
		String[] Files = strFilesInSongDirc.Split( FileSeperator , StringSplitOptions.None);
		
		foreach( String strFilePath in Files )
		{
			if( strFilePath == string.Empty )
				continue;
			
			String[] SeparatedPaths = strFilePath.Split( FilePathSeperator , StringSplitOptions.None);
			
			String strFileName = SeparatedPaths[ SeparatedPaths.Length -1];

			String[] FileNameExtension = { @"." };			
			String[] SeparatedExtension = strFileName.Split( FileNameExtension , StringSplitOptions.None );
			
			// The base name is the text before the first dot of the last path segment, so
			// "a\songcache\42.ogg" and an extension-less "42" both give "42" and match a download
			// whose FileName ends in 42.
			String FileNameWithout_Extension = SeparatedExtension[ 0 ];
			bool bFileInQueue = false;
			
			// A file, a finished .ogg song or a download in progress without extension, is kept
			// while it is the current or a queued download; other songs are deleted.
			if( m_CurrentDownloadInfo.FileName != null )
			{
				String[] Files2 = m_CurrentDownloadInfo.FileName.Split(FilePathSeperator , StringSplitOptions.None);			
				String ss = Files2[ Files2.Length -1];			
				String[] CMDsplits = ss.Split( FileNameExtension , StringSplitOptions.None );							
				String fileCheck = CMDsplits[ 0 ];
				
				if( fileCheck == FileNameWithout_Extension )
				{
					bFileInQueue = true;
				}					
			}
			
			foreach( var itm in m_lQueue )
			{							
				String[] Files2 = itm.FileName.Split(FilePathSeperator , StringSplitOptions.None);			

				String ss = Files2[ Files2.Length -1];			
				String[] CMDsplits = ss.Split( FileNameExtension , StringSplitOptions.None );							
				String fileCheck = CMDsplits[ 0 ];
				
				if( fileCheck == FileNameWithout_Extension )
				{
					bFileInQueue = true;
				}
			}
			
			if( bFileInQueue == false )
			{
				// Removing the persistent data path, written with backslashes, from the listed
				// path leaves the remainder that is passed to DeleteFile.
				String DeleteFn = strFilePath.Replace(Application.persistentDataPath.Replace('/','\\'), string.Empty);		
				CDralaviaDebug.Log( "Deleting File: " + DeleteFn );
				CDralaviaFile.DeleteFile(DeleteFn);				
			}
		}
	}
	
	/// <summary>
	/// The head is dequeued even when it is skipped, so an entry whose .ogg already exists is
	/// dropped and the next update moves on to the following entry.
	/// </summary>
	private void StartCurrentDownload()
	{
		Download downloadInfo = m_lQueue[0];
		m_lQueue.RemoveAt(0);
		
		if( CDralaviaFile.CheckFileExists( downloadInfo.FileName + ".ogg" ) == false )
		{
			m_CurrentDownloadInfo = downloadInfo;
		
			CDralaviaDebug.Log("Starting Download: " + downloadInfo.Request + "\n->\n" + downloadInfo.FileName);
			
			m_CurrentRequestTargetFile = new CDralaviaFile();		
			m_CurrentRequestTargetFile.Open(downloadInfo.FileName, true);
			
			// Uses 60 s read and write timeouts; the response goes straight into the opened target
			// file, and OnDone is registered as the completion callback.
			m_Request = new Dralavia.Http.Request("GET", downloadInfo.Request);
			m_Request.WriteTimeout = 60000;
			m_Request.ReadTimeout = 60000;
			m_Request.ResponseToFile = m_CurrentRequestTargetFile;
			m_Request.OnDone = OnDone;
			m_Request.Send(false);
		}
	}
	
	/// <summary>
	/// m_Request is cleared first whatever the outcome, so the next update can start the next
	/// entry; when the file is null, nothing is closed or renamed.
	/// </summary>
	private void OnDone(CDralaviaFile aFile)
	{
		m_Request = null;
		CDralaviaDebug.Log("Download done");
		if (aFile != null)
		{
			string tmpFilename = aFile.Filename;
			aFile.Close();
			// Renaming after Close gives the .ogg name only to finished files, and that name is
			// what StartCurrentDownload checks to skip repeat downloads.
			CDralaviaFile.RenameFile(tmpFilename, tmpFilename + ".ogg");
		}
	}
}
