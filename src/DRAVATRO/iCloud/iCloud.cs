/*
 * Declares callback signatures and enums for cloud files: file IO results, connection state, sync
 * progress and conflict handling.
 */
namespace DRAVATRO.iCloud
{
	public delegate void CloudFileIOCB       ( IOEvent ao_IOEvent, string ao_Filename, string ao_Info  );
	public delegate void CloudStateChangedCB ( CloudState ao_State );
	public delegate void CloudSyncState      ( SyncEvent ao_Event, string ao_Info );
	/// <summary>
	/// A conflict handler gets the file name, local file, cloud file name and the pending action,
	/// and returns which copy wins.
	/// </summary>
	public delegate ConflictResolve ResolveConflictCB
	(
		string ao_Filename,
		string ao_LocalFile,
		string ao_iCloudFilename,
		ConflictAction ao_ConflictingAction
	);

	#region Enums
	public enum CloudState
	{
		NOT_READY,
		CONNECTING,
		CONNECTED,
		UNAVAILABLE
	}

	public enum IOEvent
	{
		SAVE_SUCCESS,
		SAVE_FAIL,
		LOAD_SUCCESS,
		LOAD_FAIL,
		UNKNOWN
	}

	/// <summary>
	/// NONE is listed first, so it is this enum's default value.
	/// </summary>
	public enum ConflictAction
	{
		NONE,
		LOADING,
		SAVING,
		DELETING,
		CREATING
	}

	public enum ConflictResolve
	{
		TAKE_ICLOUD,
		TAKE_MINE
	}

	public enum SyncEvent
	{
		START,
		FILE_UPDATE,
		FILE_UPLOADED,
		FILE_WILLDOWNLOAD,
		FILE_CONFLICT_RESOLVED,
		ERROR,
		END
	}
	#endregion // Enums
}
