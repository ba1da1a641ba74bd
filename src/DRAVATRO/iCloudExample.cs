/*
 * Tests iCloudManager with one file, test.dat in the persistent data folder, and shows its number
 * in a UI Text. Start subscribes to the manager's sync, state and file IO events and registers a
 * conflict resolver that always picks the cloud copy. When a sync ends, the local copy is deleted.
 * The file is then loaded from the cloud if it is there; otherwise a new random number is written
 * and saved, unless a download was announced. A successful load of the file, or a new write,
 * refreshes the text.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.IO;

using DRAVATRO.iCloud;

namespace DRAVATRO
{
	public class iCloudExample : Singleton< iCloudExample >
	{
		private bool					mb_TouchTestEnabled = false;
		private Text					m_TextCtrl = null;
		private string					mo_CloudFilename = "";
		private string					mo_IncomingFile = "";
		private System.Random			mo_TestRand = new System.Random();

		void Start ()
		{
			Singleton< iCloudManager >.Instance.mo_CloudSyncEvent += new CloudSyncState( CloudSyncEvents );
			Singleton< iCloudManager >.Instance.mo_CloudStateChangeEvent += new CloudStateChangedCB( CloudState );
			Singleton< iCloudManager >.Instance.mo_CloudFileIOEvent += new CloudFileIOCB( CloudFileIOEvent );
			Singleton< iCloudManager >.Instance.Init( new ResolveConflictCB( ResolveConflict ) );
		}
	
		private void CloudSyncEvents( SyncEvent ao_Event, string ao_Info )
		{
			if( ao_Event == SyncEvent.END )
			{
				mo_CloudFilename = Application.persistentDataPath + "/test.dat";
				// Delete the local copy to get a clean test
				if( File.Exists( mo_CloudFilename ) )
				{
					File.Delete( mo_CloudFilename );
				}
				if( Singleton< iCloudManager >.Instance.IsFileOnCloud( mo_CloudFilename ) )
				{
					Singleton< iCloudManager >.Instance.LoadFile( mo_CloudFilename );
				}
				else
				{
					// mo_IncomingFile is set by FILE_WILLDOWNLOAD, and while it holds a name no
					// new random file is written.
					if( string.IsNullOrEmpty( mo_IncomingFile ) )
					{
						int i = mo_TestRand.Next( 1000000 );
						File.WriteAllText( mo_CloudFilename, "Random number = " + i );			
						Singleton< iCloudManager >.Instance.SaveFile( mo_CloudFilename );
						mb_TouchTestEnabled = true;
						ShowOutput();
					}
				}
			}
			else if( ao_Event == SyncEvent.FILE_UPDATE )
			{
				// On a file update, reloads only if no sync is in progress.
				if( !Singleton< iCloudManager >.Instance.IsSynching() )
				{
					Singleton< iCloudManager >.Instance.LoadFile( mo_CloudFilename );
				}
			}
			else if( ao_Event == SyncEvent.FILE_WILLDOWNLOAD )
			{
				mo_IncomingFile = ao_Info;
			}
			else if( ao_Event == SyncEvent.FILE_CONFLICT_RESOLVED )
			{
				Singleton< iCloudManager >.Instance.LoadFile( mo_CloudFilename );
			}

		}

		private void CloudFileIOEvent( IOEvent ao_Event, string ao_Filename, string ao_Info )
		{
			if( ao_Filename == mo_CloudFilename )
			{
				// Any IO event for the test file clears the pending-download name if it named that
				// file.
				if( mo_IncomingFile == mo_CloudFilename )
				{
					mo_IncomingFile = "";
				}
				if( ao_Event == IOEvent.LOAD_SUCCESS )
				{
					mb_TouchTestEnabled = true;
					ShowOutput();
				}
			}
		}

		private void CloudState( CloudState ao_NewState )
		{
		}

		private ConflictResolve ResolveConflict( string ao_Filename, string ao_LocalFilename, string ao_CloudFilename, ConflictAction ao_ConflictAction ) 
		{
			string localData = File.ReadAllText( ao_LocalFilename );
			string cloudData = File.ReadAllText( ao_CloudFilename );

			return ConflictResolve.TAKE_ICLOUD;
		}

		public void SetOutputText( Text ao_TextCtrl )
		{
			m_TextCtrl = ao_TextCtrl;
			ShowOutput();
		}

		private void ShowOutput()
		{
			if( !string.IsNullOrEmpty( mo_CloudFilename ) )
			{
				if( File.Exists( mo_CloudFilename ) )
				{
					string readData = File.ReadAllText( mo_CloudFilename );
					if( m_TextCtrl != null )
					{
						// Strips the prefix written in CloudSyncEvents to leave the number. The
						// file must be at least as long as the prefix, or Substring throws.
						m_TextCtrl.text = readData.Substring( ( "Random number = ").Length );
					}
				}
			}
		}
	}
}
