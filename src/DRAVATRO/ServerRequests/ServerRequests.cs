/*
 * Declares the callback signatures for server requests, each given an integer result code and a
 * dictionary of data keyed by string.
 */
using DRAVATRO.Serialization;
using System.Collections.Generic;

namespace DRAVATRO.ServerRequests
{
	public delegate void RequestCallback( int ai_RequestResultCode, Dictionary<string, object> ao_RequestData );
	/// <summary>
	/// Same as RequestCallback, plus an object holding user data.
	/// </summary>
	public delegate void RequestCallbackWithUserData( int ai_RequestResultCode, Dictionary<string, object> ao_RequestData, object ao_UserData );
}
