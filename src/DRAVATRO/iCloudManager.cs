/*
 * A singleton for iCloud with a conflict callback field, the current cloud state, a sync flag and
 * three public events for sync, state and file IO. Every availability, file and sync method
 * returns false or an empty array. Init returns false whether or not a callback is given and
 * stores nothing. The JSON handler methods have empty bodies, so no method raises the events and
 * IsSynching stays false.
 */
using DRAVATRO.iCloud;

namespace DRAVATRO
{
	public class iCloudManager : Singleton< iCloudManager > 
	{
		private	ResolveConflictCB		mo_ConflictCallback = null;
		private CloudState				mo_CurrentCloudState;
		private bool					mb_Syching = false;
		
		public event CloudSyncState mo_CloudSyncEvent;
		public event CloudStateChangedCB mo_CloudStateChangeEvent;
		public event CloudFileIOCB mo_CloudFileIOEvent;

		public iCloudManager()
		{
		}
		
		public bool Init( ResolveConflictCB ao_ConflictCB ) 
		{
			if( ao_ConflictCB == null )
			{
				return false;
			}

			return false;
		}
		
		public bool IsiCloudAvailable() 
		{
			return false;
		}
		public bool IsReady() 
		{
			return false;
		}
		public string[] GetFileList()
		{
			return new string[ 0 ];
		}
		
		public override void OnDestroy ()
		{
			base.OnDestroy ();
		}
		
		public bool SaveFile( string ao_Filename )
		{
			return false;
		}
		
		public bool LoadFile( string ao_Filename )
		{
			return false;
		}
		
		public bool DeleteFile( string ao_Filename )
		{
			return false;
		}
		
		public bool SyncFiles()
		{
			return false;
		}
		
		public CloudState GetCurrentState()
		{
			// Nothing assigns this field, so this returns the enum's default value.
			return mo_CurrentCloudState;
		}
		
		public bool IsFileOnCloud( string ao_Filename )
		{
			return false;
		}
		
		public bool IsSynching()
		{
			return mb_Syching;
		}
		
		private void CloudSynced( string ao_JSONString )
		{
		}
		
		private void FileStateChangedFromCloud( string ao_JSONString )
		{
		}
		
		private void CloudStateChanged( string ao_JSONString )
		{
		}
		
		private void Conflict( string ao_JSONString )
		{
		}
		
		private void FileIO( string ao_JSONString )
		{
		}
	}
}
