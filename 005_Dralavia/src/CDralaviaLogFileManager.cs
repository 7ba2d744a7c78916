/*
 * Opens a timestamped log file when the manager is added, subscribes Log to CDralaviaDebug's log
 * event, and writes each message as one padded line, flushing after every write. Removal
 * unsubscribes before closing the stream, so this subscription stops sending lines before the file
 * closes.
 */
using System.IO;

/// <summary>
/// Writes every CDralaviaDebug log line to a new file named after the local start time in
/// persistentDataPath.
/// </summary>
public class CDralaviaLogFileManager : CDralaviaManagerBase
{
	FileStream fileStream;
	StreamWriter writer;
	
	protected internal override void OnAddManager( )
	{
		UnityEngine.Profiler.BeginSample( "LogFileManager" );
		// FileMode.Create replaces an existing file, so two runs started within the same second
		// share one file.
		string fileName = "/log-" + System.DateTime.Now.ToString( "yyyy-MM-dd--HH-mm-ss" ) + ".txt";
		fileStream = new FileStream( UnityEngine.Application.persistentDataPath + fileName, FileMode.Create, FileAccess.Write );
		writer = new StreamWriter( fileStream );
		CDralaviaDebug.AddLogEvent( Log );
		UnityEngine.Profiler.EndSample( );
	}
	
	protected internal override void OnRemoveManager( )
	{
		CDralaviaDebug.RemoveLogEvent( Log );
		fileStream.Close( );
	}
	
	protected internal override void OnUpdateManager( float aTimeElapsed )
	{
	}
	
	public void Log( object obj, CDralaviaLogType logType, CDralaviaLogLevel logLevel )
	{
		string logText;
		if( obj != null )
		{
			logText = string.Format( "[{0,-15}] {1, 8}: {2}", logType, logLevel, obj.ToString( ) );
		}
		else
		{
			logText = "null";
		}		
		writer.WriteLine( logText );
		writer.Flush( );
	}
}
