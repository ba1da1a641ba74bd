using System;
using System.Collections.Generic;
using System.Globalization;
using DRAVATRO;
using DRAVATRO.SaveGame;
using DRAVATRO.Serialization;
using UnityEngine;

/// <summary>
/// Signs the player in automatically before each request: registers a random account if none is
/// stored, logs in if the token is missing or expired, then sends the request with the token.
/// </summary>
public class GoldfishServer : ServerManager
{
		public const string NO_INTERNET = "0";
		public const string NOT_FOUND = "404";

		private static readonly System.Security.Cryptography.RandomNumberGenerator s_Random = System.Security.Cryptography.RandomNumberGenerator.Create();

		private string m_UserName = string.Empty;
		private string m_Password = string.Empty;
		private string m_Token = string.Empty;
		/// <summary>
		/// Starts at today's midnight, so a token is never treated as valid before the first login.
		/// </summary>
		private DateTime m_TokenExpired = DateTime.Today;

		#region Unity Functions
		protected override void Start()
		{
				base.Start();

				Singleton<SaveGameManager>.Instance.Register(this.GetType().ToString(), LoadGame, SaveGame, ResetData);
		}
		#endregion

		#region Request
		/// <summary>
		/// Adds a request on the server.
		/// </summary>
		/// <returns>The request.</returns>
		/// <param name="i_URLSuffixe">URL suffixe.</param>
		/// <param name="i_Method">GET or POST method.</param>
		/// <param name="i_Content">Optional: Data to send, only for POST Methods.</param>
		/// <param name="i_Callback">Optional: Action called after success or fail.</param>
		public override void AddRequest(string i_URLSuffixe, string i_Method, Dictionary<string, string> i_Content, Action<bool, string> i_Callback)
		{
				if (!InternetConnected())
				{
						// If a message popup was already open, the one just loaded (the window loads
						// at once and GetWindow finds the newest) only serves the callback and is
						// hidden and removed again.
						bool useTempPopup = Singleton<WindowManager>.Instance.GetWindow(WindowID.ID.MessagePopup);

						BasePopup<MessagePopup>.LoadPopup((popup) =>
						{
								if (i_Callback != null)
								{
										i_Callback(false, NO_INTERNET);
								}
								popup.SetInfoPopup(LocID.id_ServerError_Title, LocID.id_ServerError_NoInternet);
						});

						if (useTempPopup)
						{
								Singleton<WindowManager>.Instance.GetWindow(WindowID.ID.MessagePopup).gameObject.SetActive(false);
								Singleton<WindowManager>.Instance.RemoveWindow(WindowID.ID.MessagePopup);
						}
				}
				else if (string.IsNullOrEmpty(m_UserName))
				{
						//DRAVATRO: User not registered
						base.AddRequest("user/getrandomusername", GET, null, (i_Success, i_Result) =>
						{
								if (i_Success)
								{
										//DRAVATRO: Loaded randoom name
										Dictionary<string, object> l_Dico = (Dictionary<string, object>)DRAVATRO.MiniJSON.Json.Deserialize(i_Result);
										m_UserName = l_Dico["UserName"].ResultToString();
										m_Password = GeneratePassword(6);

										Dictionary<string, string> parms = new Dictionary<string, string>
						{
							{ "UserName", m_UserName },
							{ "Password", m_Password },
							{ "SecQuestionId", "1" },
							{ "SecQuestionAnswerId", "1" }
						};

										//DRAVATRO: Register the new User
										base.AddRequest("user/register", POST, parms, (i_Success2, i_Result2) =>
										{
												if (i_Success2)
												{
														LoggedIn(i_Result2);

														//DRAVATRO: Process the main request
														AddRequest(i_URLSuffixe, i_Method, i_Content, i_Callback);
												}
												else
												{
														ShowGenericError();
												}
										});
								}
								else
								{
										ShowGenericError();
								}
						});
				}
				else if (string.IsNullOrEmpty(m_Token) || m_TokenExpired < DateTime.Now)
				{
						//DRAVATRO: User not Logged In
						Dictionary<string, string> parms = new Dictionary<string, string>
				{
					{ "UserName", m_UserName },
					{ "Password", m_Password }
				};

						//DRAVATRO: Logg the User
						base.AddRequest("user/login", POST, parms, (i_Success, i_Result) =>
						{
								if (i_Success)
								{
										LoggedIn(i_Result);

										//DRAVATRO: Process the main request
										AddRequest(i_URLSuffixe, i_Method, i_Content, i_Callback);
								}
								else
								{
										//Error Login
										m_UserName = null;
										m_Password = null;

										//DRAVATRO: Relaunch the request, will reconnect the user
										AddRequest(i_URLSuffixe, i_Method, i_Content, i_Callback);
								}
						});
				}
				else
				{
						//Add UserToken before the requests
						if (i_Content != null && !i_Content.ContainsKey("UserToken"))
						{
								i_Content.Add("UserToken", m_Token);
						}

						base.AddRequest(i_URLSuffixe, i_Method, i_Content, i_Callback);
				}
		}

		/// <summary>
		/// Logged in.
		/// </summary>
		/// <param name="i_RequestBody">I_request body.</param>
		private void LoggedIn(string i_RequestBody)
		{
				Dictionary<string, object> l_Dico = (Dictionary<string, object>)DRAVATRO.MiniJSON.Json.Deserialize(i_RequestBody);
				m_Token = l_Dico["UserToken"].ResultToString();
				string l_TokenExpirationString = l_Dico["UserTokenExpiration"].ResultToString();

				if (!DateTime.TryParseExact(l_TokenExpirationString, "yyyy-MM-dd\\THH:mm:ss.fff", CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal, out m_TokenExpired))
				{
						// An unparsable expiry falls back to one day from now.
						m_TokenExpired = DateTime.Now.AddDays(1);
				}
		}
		#endregion

		/// <summary>
		/// Shows the generic error.
		/// </summary>
		public static void ShowGenericError()
		{
				BasePopup<MessagePopup>.LoadPopup((popup) =>
				{
						popup.SetInfoPopup(LocID.id_ServerError_Title, LocID.id_ServerError_GenericError);
				});
		}

		/// <summary>
		/// Generates the password.
		/// </summary>
		/// <returns>The password.</returns>
		/// <param name="i_Digits">Number of digits.</param>
		private string GeneratePassword(int i_Digits)
		{
				string[] l_Digits = new string[i_Digits];

				for (int d = 0; d < i_Digits; d++)
				{
						// 62 values cover 0-9, A-Z and a-z in that order.
						int l_Digit = GetSecureRandom(62);
						string l_Char = string.Empty;
						if (l_Digit < 10)
						{
								//Numbers
								l_Char = ((char)('0' + l_Digit)).ToString();
						}
						else if (l_Digit < 36)
						{
								//Upper
								l_Char = ((char)('A' + (l_Digit - 10))).ToString();
						}
						else
						{
								//Lower
								l_Char = ((char)('a' + (l_Digit - 36))).ToString();
						}

						l_Digits[d] = l_Char;
				}

				return string.Join(string.Empty, l_Digits);
		}

		/// <summary>
		/// Gets a uniformly distributed random value in [0;i_Max[ from a secure generator.
		/// </summary>
		/// <returns>The random value.</returns>
		/// <param name="i_Max">Exclusive upper bound, at most 256.</param>
		private static int GetSecureRandom(int i_Max)
		{
				byte[] l_Byte = new byte[1];
				// Drops the top bytes so every value is equally likely; for 62 the limit is 248,
				// and bytes 248-255 are drawn again.
				int l_Limit = 256 - (256 % i_Max);
				do
				{
						s_Random.GetBytes(l_Byte);
				}
				while (l_Byte[0] >= l_Limit);

				return l_Byte[0] % i_Max;
		}

		#region SaveGame
		/// <summary>
		/// Resets the data.
		/// </summary>
		public void ResetData()
		{
				// The token is kept; it is not saved, so it only lives for the session.
				m_UserName = string.Empty;
				m_Password = string.Empty;
		}

		/// <summary>
		/// Saves the game.
		/// </summary>
		/// <param name="ao_OutputStream">A_output stream.</param>
		public void SaveGame(System.IO.BinaryWriter ao_OutputStream)
		{
				DravatroSerializer<string>.Write(ao_OutputStream, m_UserName);
				DravatroSerializer<string>.Write(ao_OutputStream, m_Password);
		}

		/// <summary>
		/// Loads the game.
		/// </summary>
		/// <param name="ao_InputStream">A_input stream.</param>
		public void LoadGame(System.IO.BinaryReader ao_InputStream)
		{
				DravatroSerializer<string>.Read(ao_InputStream, ref m_UserName);
				DravatroSerializer<string>.Read(ao_InputStream, ref m_Password);
		}
		#endregion

}
