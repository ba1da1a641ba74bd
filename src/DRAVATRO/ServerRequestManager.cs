using System;
using System.IO;
using System.Text;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using DRAVATRO.MiniJSON;
using DRAVATRO.ServerRequests;

namespace DRAVATRO
{
	public class ServerRequestManager : Singleton<ServerRequestManager> 
	{
		/// <summary>
		/// Client-side error ids; Retry puts the one that fits the failure under error_id in the
		/// error data passed to the callback.
		/// </summary>
		public const uint CLT_ERROR_NO_NET_ACCESS 					= 65536U; // 0x10000
		public const uint CLT_ERROR_SERVER_TIMEOUT					= 131072U; // 0x20000
		public static readonly uint CLT_ERROR_WEB_EXCEPTION         = 196608U; // 0x30000
		public static readonly uint CLT_ERROR_JSONDECODE_ERROR		= 262144U; // 0x40000
		public static readonly uint CLT_ERROR_NO_ERROR_ID_FROM_SVR  = 1879113728U; // 0x70010000
		public static readonly uint CLT_ERROR_NO_ERROR_BLOCK_FROM_SVR = 1879179264U; // 0x70020000

		public static readonly uint SVR_ERROR_NO_USER           = 32U; // 0x00000020
		public static readonly uint SVR_ERROR_SESSION_WRONG     = 41U; // 0x00000029
		public static readonly uint SVR_ERROR_INVALID_REQUEST   = 64U; //0x00000040
		public static readonly uint SVR_ERROR_INVALID_DATA      = 65U; // 0x00000041
		public static readonly uint SVR_ERROR_DEFAULT_ERROR     = uint.MaxValue; // 0xFFFFFFFF

		/// <summary>
		/// A server error_id above this value makes the routine discard the reply and count a
		/// failed attempt, so the request is sent again.
		/// </summary>
		private static readonly uint SVR_ERROR_RETRY_ID			= 1000000U; // 0x000F4240

		public static readonly int SUCCESS                      = 1; // 0x00000001
		public static readonly int ERROR                        = -1; // 0xFFFFFFFF

		public static readonly string KEY_ERROR_ID              = "error_id";
		public static readonly string KEY_ERROR_INFO			= "error_info";

		/// <summary>
		/// Dictionary key that marks a byte[] to send as a binary part; KEY_BIN_REF is the prefix
		/// of the placeholder string that replaces it in the JSON.
		/// </summary>
		public static readonly string KEY_BIN_PART				= "binary_part";
		private static readonly string KEY_BIN_REF				= "binaryref_";

		/// <summary>
		/// Seconds before TimeOutRoutine abandons a send, and the number of attempts each request
		/// gets before it is reported as failed.
		/// </summary>
		public int m_TimeOutInSeconds							= 15;
		public int m_MaximumTryCount							= 5;

		private string m_DeviceID 								= string.Empty;

		/// <summary>
		/// Failed attempts so far for the request at index 0; reset to 0 when that request succeeds
		/// or is dropped.
		/// </summary>
		private int m_CurrentTryIndex;

		private WWW m_CurrentWebRequest;

		/// <summary>
		/// Set as soon as SendRequestRoutine starts a send, because a coroutine runs up to its
		/// first yield at once. It is cleared by success or by Retry, so only one request is in
		/// flight at a time.
		/// </summary>
		private bool m_SendingRequest;
		
		/// <summary>
		/// FIFO queue; index 0 is always the request being sent or retried.
		/// </summary>
		private List<RequestInfo> m_PendingRequestList 			= new List<RequestInfo>();

        public bool IsNetAccessible
        {
	        get
	        {
                // Uses the legacy Network API; a loopback or unspecified address is read as having
                // no network.
                string sIPAdress = Network.player.ipAddress;
                return sIPAdress != "127.0.0.1" && sIPAdress != "0.0.0.0";
	        }
        }
		public override void Awake()
		{
			// Set before base.Awake() so the flag is already in place when the base Awake runs.
			m_DontDestroyOnLoad = true;

			base.Awake();

			m_DeviceID = GetSafeDeviceID();

			if (m_TimeOutInSeconds <= 0)
			{
				// A timeout of zero or less falls back to 15 seconds.
				m_TimeOutInSeconds = 15;
			}
		}

		public void Update()
		{
			// Checked every frame, so a new attempt starts one frame after success or Retry clears
			// m_SendingRequest.
			if (!m_SendingRequest && m_PendingRequestList.Count > 0)
			{
				StartCoroutine("SendRequestRoutine");
			}
		}

		public static string GetSafeDeviceID()
		{
			if (!PlayerPrefs.HasKey("GaldavoUserID"))
			{
				// On first use this stores a new GUID with its dashes removed (32 hex characters),
				// so later calls and later runs return the same id.
				PlayerPrefs.SetString("GaldavoUserID", Guid.NewGuid().ToString().Replace("-", string.Empty));
			}

			return PlayerPrefs.GetString("GaldavoUserID");
		}

		public void SetDeviceID(string deviceID)
		{
			// Affects only requests queued after this call, because SendRequest copies m_DeviceID
			// into the body when the request is queued.
			m_DeviceID = deviceID;
		}

		public bool SendRequest(string ao_Action, object ao_Request, string ao_Address, ServerRequests.RequestCallbackWithUserData ao_Callback, object ao_CallbackUserData = null, bool ab_BinaryMode = true, bool ab_EncryptRequest = true, bool ab_DecryptResponse = true)
		{
			// Uses the other overload with no plain callback, then sets the user-data callback on
			// the entry that overload has just appended to the end of the queue.
			if (SendRequest(ao_Action, ao_Request, ao_Address, (RequestCallback) null, ab_BinaryMode, ab_EncryptRequest, ab_DecryptResponse))
			{
				RequestInfo oLastRequest = m_PendingRequestList[m_PendingRequestList.Count - 1];
				oLastRequest.m_CallbackWithUserData = ao_Callback;
				oLastRequest.m_CallbackUserData = ao_CallbackUserData;

				return true;
			}

			return false;
		}

		public bool SendRequest(string ao_Action, object ao_Request, string ao_Address, RequestCallback ao_Callback, bool ab_BinaryMode = true, bool ab_EncryptRequest = true, bool ab_DecryptResponse = true)
		{
			RequestInfo oRequestInfo = new RequestInfo();
			oRequestInfo.m_Action = ao_Action;
			oRequestInfo.m_Callback = ao_Callback;
			oRequestInfo.m_Address = ao_Address;
			oRequestInfo.m_DecryptResponse = ab_DecryptResponse;
			oRequestInfo.m_BinaryMode = ab_BinaryMode;

			// Add trailing things
			if (!oRequestInfo.m_Address.EndsWith(".php"))
			{
				// An address not ending in .php gets main.php added, with a slash inserted only
				// when missing, so "a/b" and "a/b/" both become "a/b/main.php".
				if (!oRequestInfo.m_Address.EndsWith("/"))
				{
					oRequestInfo.m_Address += "/";
				}

				oRequestInfo.m_Address += "main.php";
			}

			// The scheme is added only when the address does not already begin with http; https
			// addresses also begin with http and are left as they are.
			if (!oRequestInfo.m_Address.StartsWith("http"))
			{
				oRequestInfo.m_Address = "http://" + oRequestInfo.m_Address;
			}

			List<byte[]> oAdditionBinaryDataList 					= new List<byte[]>();
			List<string> oAdditionBinaryDataNameList 				= new List<string>();

			if (ab_BinaryMode)
			{
				// Changes ao_Request in place: each byte[] under a binary_part key is moved into
				// the lists and replaced by a placeholder string, so the JSON serialization below
				// sees only strings.
				ExtractBinaryParts(ao_Request, ref oAdditionBinaryDataList, ref oAdditionBinaryDataNameList);
			}

			string jsonData = Json.Serialize(ao_Request);

			// A null request, or one that serializes to nothing, is sent as the empty JSON string.
			if (string.IsNullOrEmpty(jsonData) || jsonData.Equals("null"))
			{
				jsonData = "\"\"";
			}

			// Without binary parts the body is form-style "request=" plus the JSON. With parts,
			// the body is the raw bytes followed by the bare JSON, and the query string carries
			// the byte count.
			string postData 							= oAdditionBinaryDataList.Count == 0 ? "request=" : string.Empty;

			postData 									+= "{\"action\":\"" + ao_Action + "\", \"device_id\":\"" + m_DeviceID + "\", \"data\":" + jsonData;

			using (MemoryStream byteBuffer = new MemoryStream())
			{
				if (oAdditionBinaryDataList.Count > 0)
				{
					postData 							+= ",\"objs\":[";
				}

				string oSplitter 						= string.Empty;

				for (int iIdx = 0; iIdx < oAdditionBinaryDataList.Count; iIdx++)
				{
					// slen is how much byteBuffer grew for this part, so with encryption it is the
					// encrypted size. For example, parts that encrypt to 10 and 6 bytes give slen
					// "10" and "6".
					long iPreviousLength 				= byteBuffer.Length;

					if (ab_EncryptRequest)
					{
						using (MemoryStream buffer = new MemoryStream(oAdditionBinaryDataList[iIdx]))
						{
							DataTransform.Encrypt(buffer, byteBuffer);
						}
					}
					else
					{
						byteBuffer.Write(oAdditionBinaryDataList[iIdx], 0, oAdditionBinaryDataList[iIdx].Length);
					}

					postData 							+= oSplitter + "{\"name\":\"" + oAdditionBinaryDataNameList[iIdx] + "\"" + ",\"slen\":\"" + (byteBuffer.Length - iPreviousLength).ToString() + "\"}";

					oSplitter 							= ",";
				}

				// Taken before the JSON is written, so it counts only the binary prefix, which is
				// 16 in the example above; SendRequestRoutine sends it as ?binary=16.
				oRequestInfo.m_RequestBinaryDataLength 	= byteBuffer.Length;

				if (oAdditionBinaryDataList.Count > 0)
				{
					postData += "]";
				}

				postData += "}";

				byte[] requestData					 	= Encoding.UTF8.GetBytes(postData);
				byteBuffer.Write(requestData, 0, requestData.Length);
						
				oRequestInfo.m_RequestConvertedData 	= byteBuffer.ToArray();
			}
			
			// The request is only queued here; sending starts from Update, and this overload
			// always reports true.
			m_PendingRequestList.Add(oRequestInfo);

			return true;
		}

		/// <summary>
		/// Walks lists and dictionaries depth first. The n-th part found, counting from zero, gets
		/// the name KEY_BIN_REF plus n as four digits, for example binaryref_0000 and then
		/// binaryref_0001.
		/// </summary>
		private void ExtractBinaryParts(object ao_Data, ref List<byte[]> ao_BinaryDataList, ref List<string> ao_BinaryDataNameList)
		{
			if (ao_Data is IList)
			{
				IList data											= (IList) ao_Data;

				for (int iIdx = 0; iIdx < data.Count; iIdx++)
				{
					ExtractBinaryParts(data[iIdx], ref ao_BinaryDataList, ref ao_BinaryDataNameList);
				}
			}
			else if (ao_Data is IDictionary)
			{
				IDictionary data									= (IDictionary) ao_Data;
				bool bContinue 										= false;

				// Must be in a do-while in order to remove and replace the elements!
				do 
				{
					bContinue 										= false;

					foreach (object oObjKey in data.Keys)
					{
						if (oObjKey is string && ((string) oObjKey).Equals(KEY_BIN_PART))
						{
							object oObjValue 						= data[oObjKey];

							if (oObjValue is byte[])
							{
								ao_BinaryDataList.Add((byte[]) oObjValue);

								string sNewKey 						= KEY_BIN_REF + ao_BinaryDataNameList.Count.ToString("D4");
								ao_BinaryDataNameList.Add(sNewKey);

								// After the replacement the enumeration restarts. The new value is
								// a string, so the next pass finds no byte[] and the loop ends.
								data.Remove(oObjKey);
								data.Add(oObjKey, sNewKey);
								bContinue 							= true;

								break;
							}
						}
					}
				}
				while (bContinue);

				// Recurses into every value after the replacement; placeholder strings are neither
				// lists nor dictionaries, so they are skipped.
				foreach (object oObjKey in data.Keys)
				{
					ExtractBinaryParts(data[oObjKey], ref ao_BinaryDataList, ref ao_BinaryDataNameList);
				}
			}
		}

		/// <summary>
		/// Runs on the response data. For each string value under a key starting with binary_part
		/// that begins with KEY_BIN_REF, it strips that prefix, looks the rest up in the name list
		/// and puts the matching byte[] back under binary_part.
		/// </summary>
		private void RestoreBinaryParts(object ao_Data, List<byte[]> ao_BinaryDataList, List<string> ao_BinaryDataNameList)
		{
			if (ao_Data is IList)
			{
				IList data											= (IList) ao_Data;

				for (int iIdx = 0; iIdx < data.Count; iIdx++)
				{
					RestoreBinaryParts(data[iIdx], ao_BinaryDataList, ao_BinaryDataNameList);
				}
			}	
			else if (ao_Data is IDictionary)
			{
				IDictionary data									= (IDictionary) ao_Data;
				bool bContinue 										= false;

				// Must be in a do-while in order to remove and replace the elements!
				do 
				{
					bContinue 										= false;

					foreach (object oObjKey in data.Keys)
					{
						if (oObjKey is string && ((string) oObjKey).StartsWith(KEY_BIN_PART))
						{
							object oObjValue 						= data[oObjKey];

							if (oObjValue is string)
							{
								string sBinNameRef 					= (string) oObjValue;

								if (sBinNameRef.StartsWith(KEY_BIN_REF))
								{
									sBinNameRef 					= sBinNameRef.Substring(KEY_BIN_REF.Length);
									
									for (int iIdx = 0; iIdx < ao_BinaryDataNameList.Count; iIdx++)
									{
										if (ao_BinaryDataNameList[iIdx].Equals(sBinNameRef))
										{
											data.Remove(oObjKey);
											data.Add(KEY_BIN_PART, ao_BinaryDataList[iIdx]);
											bContinue 				= true;

											// Matched entries leave both lists, so each part is
											// put back at most once and the indexes of the two
											// lists stay paired.
											ao_BinaryDataList.RemoveAt(iIdx);
											ao_BinaryDataNameList.RemoveAt(iIdx);

											break;
										}
									}

									if (bContinue)
									{
										break;
									}
								}
							}
						}
					}
				}
				while (bContinue);

				foreach (object oObjKey in data.Keys)
				{
					RestoreBinaryParts(data[oObjKey], ao_BinaryDataList, ao_BinaryDataNameList);
				}
			}
		}

		/// <summary>
		/// Big-endian encoding on any host: 258 becomes {0, 0, 1, 2}.
		/// </summary>
		public static byte[] Int32ToByteArray(int ao_Int32)
		{
			byte[] bytes 										= System.BitConverter.GetBytes(ao_Int32);

			if (BitConverter.IsLittleEndian)
			{
				Array.Reverse(bytes);
			}

			return bytes;
		}

		/// <summary>
		/// Reads the 4 bytes as big-endian; on little-endian hosts the array is reversed back
		/// afterwards, so the caller's buffer ends up unchanged.
		/// </summary>
		private int ByteArrayToInt32(byte[] ao_Bytes)
		{
			if (BitConverter.IsLittleEndian)
			{
				Array.Reverse(ao_Bytes);
			}
			
			int result 											= System.BitConverter.ToInt32(ao_Bytes, 0);
			
			if (BitConverter.IsLittleEndian)
			{
				Array.Reverse(ao_Bytes);
			}

			return result;
		}

		private IEnumerator SendRequestRoutine()
		{
			// When this returns early, m_SendingRequest stays false, so Update will start the
			// routine again on the next frame.
			if (m_PendingRequestList.Count <= 0 || m_CurrentTryIndex >= m_MaximumTryCount)
			{
				yield break;
			}

			m_SendingRequest 								= true;

			RequestInfo oRequest 							= m_PendingRequestList[0];

			// Both coroutines are started by name so each can stop the other with
			// StopCoroutine(string).
			StartCoroutine("TimeOutRoutine");		
	        
	        string sFullAddress 							= oRequest.m_Address;

	        if (oRequest.m_RequestBinaryDataLength > 0)
	        {
		        sFullAddress 								+= "?binary=" + oRequest.m_RequestBinaryDataLength.ToString();
	        }

			m_CurrentWebRequest 							= new WWW(sFullAddress, (byte[]) oRequest.m_RequestConvertedData);

			// Suspends until the WWW finishes; if TimeOutRoutine fires first, it stops this
			// routine at this point.
			yield return m_CurrentWebRequest;

			StopCoroutine("TimeOutRoutine");

			try 
			{
				if (string.IsNullOrEmpty(m_CurrentWebRequest.error))
				{
					int iBinaryStartIdx 					= -1;
					List<byte[]> oBufferList 				= null;
					List<string> oBufferNameList 			= null;
					Dictionary<string, object> jsonData 	= null;

					if (oRequest.m_BinaryMode)
					{
						using (MemoryStream memStream = new MemoryStream(m_CurrentWebRequest.bytes))
						{
							byte[] ba_int32 				= new byte[4];
							// Binary replies begin with a 4-byte big-endian JSON length, followed
							// by the JSON and then the binary parts back to back; a length of 30
							// puts the parts at offset 34.
							memStream.Read(ba_int32, 0, ba_int32.Length);
							int iJsonSize 					= ByteArrayToInt32(ba_int32);

							// A negative length, or one longer than the bytes left, leaves
							// jsonData null and leads to the decode-error retry below.
							if (iJsonSize >= 0 && iJsonSize <= memStream.Length - memStream.Position)
							{
								byte[] asContent 			= new byte[iJsonSize];
								memStream.Read(asContent, 0, asContent.Length);
								
								jsonData 					= (Dictionary<string, object>) Json.Deserialize(Encoding.UTF8.GetString(asContent));
							}

							iBinaryStartIdx 				= (int) memStream.Position;
						}
					}
					else
					{
						jsonData 							= (Dictionary<string, object>) Json.Deserialize(m_CurrentWebRequest.text);
					}

					if (jsonData == null)
					{
						Retry(CLT_ERROR_JSONDECODE_ERROR, "Failed to decode server JSON response");

						m_CurrentWebRequest.Dispose();
						m_CurrentWebRequest 				= null;

						yield break;
					}

					// Extract the optional buffer
					if (jsonData.ContainsKey("objs") && iBinaryStartIdx != -1)
					{
						// Parts are cut in objs order, each slen bytes after the last. A bad
						// length throws; the outer catch swallows it, and the request is then
						// dequeued without a callback.
						int iStart 								= iBinaryStartIdx;
						List<object> binaryPartsInfo 			= (List<object>) jsonData["objs"];

						oBufferList 							= new List<byte[]>();
						oBufferNameList 						= new List<string>();

						binaryPartsInfo.ForEach(	delegate(object ao_Object) 
							{					
								Dictionary<string, object> oBinPartData = (Dictionary<string, object>) ao_Object;

								oBufferNameList.Add((string) oBinPartData["name"]);

								int iSubSize 				= int.Parse((string) oBinPartData["slen"]);

								byte[] oResponseBytes 		= m_CurrentWebRequest.bytes;

								if (iSubSize < 0 || iStart < 0 || iStart > oResponseBytes.Length || iSubSize > oResponseBytes.Length - iStart)
								{
									throw new InvalidDataException("Binary part length out of range");
								}

								byte[] asContent 			= new byte[iSubSize];

								System.Array.Copy(oResponseBytes, iStart, asContent, 0, iSubSize);

								oBufferList.Add(asContent);

								iStart 						+= iSubSize;
							});
							
						// We do not need the buffers anymore
						jsonData.Remove("objs");
					}
		
					// A missing result gives ERROR; the parser may return the number as long or as
					// double, so both cases are cast to int.
					int iResult 							= ERROR;
					// A missing or non-dictionary data entry becomes an empty dictionary, so
					// callbacks always receive a dictionary.
					Dictionary<string, object> jsonDataData = (jsonData.ContainsKey("data") && jsonData["data"] != null && jsonData["data"] is Dictionary<string, object>) ? (Dictionary<string, object>) jsonData["data"] : new Dictionary<string, object>();

					if (jsonData.ContainsKey("result"))
					{
						object iObjResult 					= jsonData["result"];
						
						if (iObjResult is long)
						{
							iResult 						= (int) ((long) iObjResult);
						}
						else
						{
							iResult 						= (int) ((double) iObjResult);	
						}
					}

					// An error_id above SVR_ERROR_RETRY_ID counts as a failed attempt, even when
					// the reply itself decoded correctly.
					if (jsonDataData.ContainsKey(KEY_ERROR_ID) && jsonDataData[KEY_ERROR_ID].ResultToInt() > SVR_ERROR_RETRY_ID)
					{
						Retry(SVR_ERROR_RETRY_ID, "Reached maximum retry count");

						m_CurrentWebRequest.Dispose();
						m_CurrentWebRequest 				= null;

						yield break;
					}

					if (oBufferList != null && oBufferNameList != null)
					{
						// Decrypt our data if needed
						if (oRequest.m_DecryptResponse)
						{
							// Each part is decrypted on its own before RestoreBinaryParts puts it
							// back into the data.
							for (int iIdx = 0; iIdx < oBufferList.Count; iIdx++)
							{
								using (MemoryStream buffer 		= new MemoryStream(oBufferList[iIdx]))
								{
									using (MemoryStream inbuf 	= new MemoryStream())
									{		
										DataTransform.Decrypt(buffer, inbuf);
										oBufferList[iIdx] 		= inbuf.ToArray();
									}
								}
							}
						}

						RestoreBinaryParts(jsonDataData, oBufferList, oBufferNameList);
					}

					if (oRequest.HasCallback())
					{
						try
						{
							// Exceptions from the callback are swallowed, so the queue still moves
							// on to the next request.
							oRequest.Callback(iResult, jsonDataData);
						}
						catch (Exception) {}
					}
				}
				else
				{
					// Any WWW error is reported as CLT_ERROR_NO_NET_ACCESS, whatever its cause.
					Retry(CLT_ERROR_NO_NET_ACCESS, "Host server not found: " + m_CurrentWebRequest.error); 

					m_CurrentWebRequest.Dispose();
					m_CurrentWebRequest 					= null;

					yield break;
				}
			}
			catch (Exception) {}

			// Reached after success or after a swallowed exception: the request at the head is
			// dropped, and the attempt counter resets for the next one.
			m_PendingRequestList.RemoveAt(0);

			m_SendingRequest 								= false;

			m_CurrentTryIndex 								= 0;

			m_CurrentWebRequest.Dispose();
			m_CurrentWebRequest 							= null;
		}

        private IEnumerator TimeOutRoutine()
        {
            yield return new WaitForSeconds(m_TimeOutInSeconds);

			// Stopping the send routine skips its own cleanup, so the WWW is disposed here
			// instead.
			StopCoroutine("SendRequestRoutine");

			if (m_CurrentWebRequest != null)
			{
				m_CurrentWebRequest.Dispose();
				m_CurrentWebRequest 						= null;
			}

            Retry(CLT_ERROR_SERVER_TIMEOUT, "Server timeout");
        }
        
        /// <summary>
        /// With m_MaximumTryCount at 5, the first four failures only raise m_CurrentTryIndex from 0
        /// to 4. On the fifth, the head request's callback gets ERROR with error_id and error_info,
        /// but only if ao_ErrorInfo is non-empty. The request is then dropped.
        /// </summary>
        private void Retry(uint au32_ErrorID = uint.MaxValue, string ao_ErrorInfo = "")
		{	
			// Clearing this lets Update start the next attempt on the following frame.
			m_SendingRequest = false;

			if (m_CurrentTryIndex == m_MaximumTryCount - 1 && m_PendingRequestList.Count > 0)
			{
				if (!string.IsNullOrEmpty(ao_ErrorInfo))
				{
					Dictionary<string, object> errorData 	= new Dictionary<string, object>();
					errorData.Add(KEY_ERROR_ID, au32_ErrorID);
					errorData.Add(KEY_ERROR_INFO, ao_ErrorInfo);

					try
					{
						// Exceptions from the callback are swallowed so that dropping the request
						// below still happens.
						m_PendingRequestList[0].Callback(ERROR, errorData);
					}
					catch (Exception) {}
				}

				m_PendingRequestList.RemoveAt(0);
				m_CurrentTryIndex 							= 0;
			}
			else 
			{
				m_CurrentTryIndex++;
			}
		}
	}
}
