/*
 * Holds one server request: action, address, converted request bytes and their length, flags for
 * binary mode and response decryption, and two kinds of completion callback. Callback calls the
 * plain callback if it is set, and otherwise the one that also gets m_CallbackUserData. At most
 * one of them runs per call, and if neither is set nothing happens.
 */
using System.Collections.Generic;
using UnityEngine;

namespace DRAVATRO
{
namespace ServerRequests
{
	internal class RequestInfo
	{
		public string					m_Action = string.Empty;
		public string					m_Address;
		public RequestCallback			m_Callback;
		public RequestCallbackWithUserData m_CallbackWithUserData;
		public object 					m_CallbackUserData;
		public byte[] 					m_RequestConvertedData;
		public long 					m_RequestBinaryDataLength;
		public bool						m_DecryptResponse;
		public bool						m_BinaryMode;

		public RequestInfo()
		{
			m_Action = string.Empty;
			m_Address = string.Empty;
			m_Callback = null;
			m_CallbackWithUserData = null;
			m_CallbackUserData = null;
			m_RequestConvertedData = null;
			m_RequestBinaryDataLength = 0;
			m_DecryptResponse = false;
			m_BinaryMode = false;
		}

		public bool HasCallback()
		{
			return m_Callback != null || 
					m_CallbackWithUserData != null;
		}

		public void Callback( int ai_ResultCode, Dictionary<string,object> ao_RequestData )
		{
			if( m_Callback != null )
			{
				m_Callback( ai_ResultCode, ao_RequestData );
			}
			else if( m_CallbackWithUserData != null )
			{
				m_CallbackWithUserData( ai_ResultCode, ao_RequestData, m_CallbackUserData );
			}
		}

	}
}
}
