/*
 * Saves each registered system's data to its own file and loads it back. A system registers an id
 * with load, save and reset callbacks. WriteData wraps the save callback's bytes in a header with
 * a checksum, writes them through SaveGame.IO_Provider, and reads them back to confirm the write.
 * ReadData tries the main extension, then the backup extension; if both fail, it reports the
 * corruption, resets that data and rewrites it. Pausing or losing focus writes all registered
 * data, and SendSaveGameData can upload the save folder's files to the main server, with static
 * fields allowing one upload in flight.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

namespace DRAVATRO
{
	public class SaveGameManager : Singleton< SaveGameManager >
	{
		public string m_BackupFileExtension = ".bkg";
		public string m_SaveFileExtension = ".svg";
	
		public string m_SaveGameFolder = "savegame";

		public int m_FileVersion = 1; // filter compatibility (used to wipe the files after the file format has changed on app updated)
		/// <summary>
		/// Every read overwrites this with the file version stored in the file just read, for
		/// checksummed and older files alike; it starts at 1.
		/// </summary>
		private int m_CurrentFileVersion = 1;
		
		/// <summary>
		/// True only while ReadData resets data whose main and backup files both failed. A reset
		/// callback can call IsCurrentFileCorrupted to tell a recovery reset from a requested one.
		/// </summary>
		private bool m_CurrentFileWasCorrupted = false;

		private Dictionary<string, SaveGame.RegisteredGameData> m_GameDataCallbackList;

		private SaveGame.DefaultIOProvider m_DefaultIOProvider;

		private int m_HeaderVersion = 1;

		/// <summary>
		/// Starts true and becomes false only when CreateDirectory has to create the save folder,
		/// which first happens in Awake.
		/// </summary>
		private bool m_PreviouslyHadSavegame = true;
		/// <summary>
		/// Non-null while an upload is pending, and SendSaveGameData starts no other until
		/// SendRequestData closes and clears it.
		/// </summary>
		private static MemoryStream ms_SaveRequestDataStream = null;
		private static long ms_SaveRequestDataLength = 0;
		/// <summary>
		/// Allows one corruption report until Awake or SaveAllData clears it.
		/// </summary>
		private static bool ms_CorruptedDataAlreadySent = false;

		/// <summary>
		/// Same length as the 32-character hex MD5 that WriteData later writes over it at the same
		/// offset.
		/// </summary>
		private string m_NullChecksum = "12345678901234567890123456789012";

		public override void Awake()
		{
			m_DontDestroyOnLoad = true;
			base.Awake();

			// Register, the read paths and the write paths all use this table, so none of them can
			// run before Awake.
			m_GameDataCallbackList = new Dictionary<string, SaveGame.RegisteredGameData>();

			m_DefaultIOProvider = new SaveGame.DefaultIOProvider();

			ms_CorruptedDataAlreadySent = false;

			CreateDirectory();
		}

		// Use this for initialization
		public void Start()
		{
		}

		public override void OnDestroy()
		{
			base.OnDestroy();

			m_GameDataCallbackList = null;
		}

		public void OnApplicationPause( bool i_Pause )
		{
			if( i_Pause )
			{
				// OnApplicationFocus does the same on losing focus, so one trip to the background
				// can write everything twice.
				WriteAllData();
			}
		}

		public void OnApplicationFocus( bool i_Focus )
		{
			if( !i_Focus )
			{
				WriteAllData();
			}
		}

		public void SaveAllData()
		{
			WriteAllData();

			// Unlike SaveAllSaveGame, this also re-arms the one-time corruption report.
			ms_CorruptedDataAlreadySent = false;
		}

		public int GetCurrentFileVersion()
		{
			return m_CurrentFileVersion;
		}

		public bool IsCurrentFileCorrupted()
		{
			return m_CurrentFileWasCorrupted;
		}

		public bool HadSavegames()
		{
			return m_PreviouslyHadSavegame;
		}

		public void Register( string i_id, SaveGame.RegisteredGameData.Load i_load, SaveGame.RegisteredGameData.Save i_save, SaveGame.RegisteredGameData.Reset i_reset  )
		{
			if( !m_GameDataCallbackList.ContainsKey( i_id ) )
			{
				m_GameDataCallbackList.Add( i_id, new SaveGame.RegisteredGameData( i_id, i_load, i_save, i_reset ) );
			}

			// Runs even when the id was already registered: the first callbacks are kept, the new
			// ones are ignored, and the data is reloaded at once, which may reset and rewrite it.
			ReadData( m_GameDataCallbackList[ i_id ] );

		}

		public List< string > GetAllSaveGameNames()
		{
			List< string > toReturn = new List< string >();

			foreach( KeyValuePair< string, SaveGame.RegisteredGameData > gameData in m_GameDataCallbackList )
			{
				toReturn.Add( gameData.Key );
			}

			return toReturn;
		}

		public void WriteSaveGame( string i_id )
		{
			if( m_GameDataCallbackList.ContainsKey( i_id ) )
			{
				WriteData( m_GameDataCallbackList[ i_id ] );
			}
		}

		public void ReadSaveGame( string i_id )
		{
			if( m_GameDataCallbackList.ContainsKey( i_id ) )
			{
				ReadData( m_GameDataCallbackList[ i_id ] );
			}
		}

		public void ResetAllSaveGames()
		{
			foreach( var gameData in m_GameDataCallbackList )
			{
				InternalResetSaveGame( gameData.Value );
			}
		}

		public void ResetSaveGame( string i_id )
		{
			if( m_GameDataCallbackList.ContainsKey( i_id ) )
			{
				InternalResetSaveGame( m_GameDataCallbackList[ i_id ] );
			}
		}

		public void SaveAllSaveGame()
		{
			WriteAllData();
		}

		public void ReadAllSaveGame()
		{
			ReadAllData();
		}

		public void Unregister( string i_id )
		{
			if( m_GameDataCallbackList.ContainsKey( i_id ) )
			{
				m_GameDataCallbackList.Remove( i_id );
			}
		}
		
		/// <summary>
		/// Returns the MD5 of i_size bytes from i_StartOffset as lowercase hex, so 16 digest bytes
		/// give 32 characters. Both longs are cast to int.
		/// </summary>
		public string GetMD5HashFromFile( byte[] i_Buffer, long i_StartOffset, long i_size )
		{
			MD5 md5 = new MD5CryptoServiceProvider();
			StringBuilder hash = new StringBuilder();

			byte [] md5Data = md5.ComputeHash( i_Buffer, (int) i_StartOffset, (int) i_size );
			for (int i = 0; i < md5Data.Length; i++)
			{
				hash.Append( md5Data[i].ToString("x2") );
			}

			return hash.ToString();
		}

		private void InternalResetSaveGame( SaveGame.RegisteredGameData i_GameData )
		{
			i_GameData.m_Reset.Invoke();

			// Writes the defaults at once, so the reset data replaces the old or corrupt file on
			// disk.
			WriteData( i_GameData );
		}

		private void ReadAllData()
		{
			string backupDirectory = ApplicationManager.GetApplicationPersistentDirectory() + m_SaveGameFolder;

			// Without a save folder nothing is read, so no load or reset callback runs.
			if( !Directory.Exists( backupDirectory ) )
			{
				return;
			}

			foreach( KeyValuePair< string, SaveGame.RegisteredGameData > gameData in m_GameDataCallbackList )
			{
				ReadData( gameData.Value );
			}
		}

		private void CreateDirectory()
		{
			string backupDirectory = ApplicationManager.GetApplicationPersistentDirectory() + m_SaveGameFolder;

			if( !Directory.Exists( backupDirectory ) )
			{
				Directory.CreateDirectory( backupDirectory );
				m_PreviouslyHadSavegame = false;
			}
		}

		private void WriteAllData()
		{
			CreateDirectory();

			// Every write in the batch falls between the true and false signals to the IO
			// provider.
			SaveGame.IO_Provider.SignalMassWrite( true );

			foreach( KeyValuePair< string, SaveGame.RegisteredGameData > gameData in m_GameDataCallbackList )
			{
				WriteData( gameData.Value );
			}

			SaveGame.IO_Provider.SignalMassWrite( false );
		}

		private void WriteData( SaveGame.RegisteredGameData i_GameData )
		{
			using( MemoryStream ms = new MemoryStream() )
			{
				using( BinaryWriter binWriter = new BinaryWriter( ms ) )
				{
					try
					{
						// Layout: marker, checksum string, header version, manager id, file
						// version, device id, then whatever the save callback writes. ReadSaveGame
						// reads the fields in this order.
						uint validKey = 0xDEADBEEF;
						Serialization.DravatroSerializer< uint >.Write( binWriter, validKey );

						long md5Offset = binWriter.BaseStream.Position;

						Serialization.DravatroSerializer< string >.Write( binWriter, m_NullChecksum );
	
						// The checksum covers everything from here to the end of the stream, that
						// is, all fields after the checksum itself.
						long startPos = binWriter.BaseStream.Position;
	
						Serialization.DravatroSerializer< int >.Write( binWriter , m_HeaderVersion );
						Serialization.DravatroSerializer< string >.Write( binWriter, i_GameData.managerId );
						Serialization.DravatroSerializer< int >.Write( binWriter, m_FileVersion );

						Serialization.DravatroSerializer< string >.Write( binWriter, ServerRequestManager.GetSafeDeviceID() );
						
						i_GameData.m_Save.Invoke( binWriter );

						// GetBuffer can be longer than the data, so the length is taken from
						// ms.Length minus startPos.
						string md5 = GetMD5HashFromFile( ms.GetBuffer(), startPos, ms.Length - startPos );
						// Overwrites the checksum slot in place, then rewinds so WriteStream gets
						// the whole stream.
						ms.Seek( md5Offset, SeekOrigin.Begin );
						Serialization.DravatroSerializer< string >.Write( binWriter, md5 );
						ms.Seek( 0, SeekOrigin.Begin );

						SaveGame.IO_Provider.WriteStream( i_GameData.managerId, m_SaveFileExtension, ms );

						// ---- Double check
						int index = 0;
						int iterations = 3;
						// Reads the file back up to three times and rewrites it on each mismatch.
						// A match breaks with index at most 3. Three mismatches end with index at
						// 4, because the failing check still increments it, and that leads to the
						// throw below.
						while (index++ < iterations) 
						{
							using (MemoryStream readStream = SaveGame.IO_Provider.GetStream( i_GameData.managerId, m_SaveFileExtension ))
							{
								// Reuses the written stream's startPos, since the file read back
								// has the same header layout.
								string md5new = GetMD5HashFromFile( readStream.GetBuffer(), startPos, readStream.Length - startPos );
								if( md5new != md5 )
								{
									ms.Seek( 0, SeekOrigin.Begin );
									SaveGame.IO_Provider.WriteStream( i_GameData.managerId, m_SaveFileExtension, ms );
								}
								else
								{
									break;
								}
							}
						}

						if( index > iterations )
						{
							// The handler below catches this along with every other exception, so
							// the caller gets no sign that a write failed.
							throw new Exception( "Corrupted savegame, wrong MD5 match" );
						}
						
					}
					catch (Exception)
					{
					}
				}
			}		
		}

		private void ReadData( SaveGame.RegisteredGameData i_GameData )
		{
			if( !ReadSaveGame( i_GameData, m_SaveFileExtension ) )
			{
				if( !ReadSaveGame( i_GameData, m_BackupFileExtension ) )
				{
					// A compare value of 100 always passes the random gate in SendSaveGameData,
					// because Random.Range(0, 100) returns at most 99. The network and folder
					// conditions there still apply.
					SendSaveGameData( 100, true );

					m_CurrentFileWasCorrupted = true;
					InternalResetSaveGame( i_GameData );
					m_CurrentFileWasCorrupted = false;
				}
			}
		}


		/// <summary>
		/// Returns true once a pass reads the header and the load callback runs without throwing.
		/// Checksum mismatches and exceptions trigger another pass, up to three, and a missing file
		/// fails at once.
		/// </summary>
		private bool ReadSaveGame( SaveGame.RegisteredGameData i_GameData, string i_Extention )
		{
			int index = 0;
			int iterations = 3;
			while (index++ < iterations) 
			{
				using (MemoryStream ms = SaveGame.IO_Provider.GetStream( i_GameData.managerId, i_Extention ))
				{
					if( ms == null )
					{
						// Pushes index past iterations so a missing file returns false without
						// retrying.
						index = iterations + 1;
						break;
					}

					using( BinaryReader binReader = new BinaryReader( ms ) )
					{
						// An exception while reading the header or in the load callback falls
						// through to the next pass.
						try
						{
							string id = string.Empty;
							string deviceId = string.Empty;
							string md5 = string.Empty;

							int headerVersion = 0;

							uint validKey = 0;
							Serialization.DravatroSerializer< uint >.Read( binReader, ref validKey );

							// Files that begin with the marker have a checksum and a header
							// version; other files take the older layout below.
							if( validKey == 0xDEADBEEF )
							{
								Serialization.DravatroSerializer< string >.Read( binReader, ref md5 );

								long startPos = binReader.BaseStream.Position;

								string md5new = GetMD5HashFromFile( ms.GetBuffer(), startPos, ms.Length - startPos );

								if( md5 != md5new )
								{
									// Rereads the file on the next pass; three mismatches in a row
									// make the method return false.
									continue;
								}

								Serialization.DravatroSerializer< int >.Read( binReader, ref headerVersion );
								Serialization.DravatroSerializer< string >.Read( binReader, ref id );
								// Reads straight into the field, so it holds the last file's
								// version even if the load callback then throws.
								Serialization.DravatroSerializer< int >.Read( binReader, ref m_CurrentFileVersion );						
								Serialization.DravatroSerializer< string >.Read( binReader, ref deviceId );						
							}
							else
							{
								// The older layout has no marker, checksum or header version, so
								// reading restarts at offset 0.
								binReader.BaseStream.Position = 0;

								Serialization.DravatroSerializer< string >.Read( binReader, ref id );
								Serialization.DravatroSerializer< int >.Read( binReader, ref m_CurrentFileVersion );
								Serialization.DravatroSerializer< string >.Read( binReader, ref deviceId );
							}

							i_GameData.m_Load.Invoke( binReader );
					
							// MoveFile runs only after loading the main file, never after loading
							// the backup.
							if( i_Extention == m_SaveFileExtension )
							{		
								SaveGame.IO_Provider.MoveFile( i_GameData.managerId, i_GameData.managerId ) ;
							}

							break;
						}
						catch (Exception)
						{
						}
					}
				}
			}

			if( index > iterations )
			{
				return false;
			}

			return true;
		}

		private IEnumerator SendRequestData()
		{
			if( ms_SaveRequestDataStream != null )
			{
				// The body is the files' bytes followed by UTF-8 JSON, and the query string gives
				// the length of the byte part.
				WWW oRequest = new WWW( ApplicationSettings.GetMainServerURL() + "save.php?binary=" + ms_SaveRequestDataLength, ms_SaveRequestDataStream.ToArray() );
            
				yield return oRequest;
				// Clearing the stream once the response arrives lets SendSaveGameData start
				// another upload.
				ms_SaveRequestDataLength = 0;
				ms_SaveRequestDataStream.Close();
				ms_SaveRequestDataStream = null;
			}
		}

		/// <summary>
		/// ai_RandomCompare is a threshold on a roll from 0 to 99, and the upload goes ahead when
		/// the roll is at most that value. For example, 10 passes on 11 of 100 rolls, 0 never sends
		/// and 100 always passes.
		/// </summary>
		public void SendSaveGameData( int ai_RandomCompare, bool ab_Corrupted = false )
		{
			if( ai_RandomCompare == 0 )
			{
				return;
			}

			if( ab_Corrupted && ms_CorruptedDataAlreadySent )
			{
				return;
			}

			// Uploads only over a local-area connection, with no upload pending and a server URL
			// set.
			if( Application.internetReachability == NetworkReachability.ReachableViaLocalAreaNetwork &&
				ms_SaveRequestDataStream == null &&
				!string.IsNullOrEmpty( ApplicationSettings.GetMainServerURL() ) )
			{
				int randomNumber = UnityEngine.Random.Range( 0, 100 );
				if( randomNumber > ai_RandomCompare )
				{
					return;
				}

				string saveGamePath = ApplicationManager.GetApplicationPersistentDirectory() + Singleton< SaveGameManager >.Instance.m_SaveGameFolder + "/";
				if( !Directory.Exists( saveGamePath ) )
				{
					return;
				}

				string[] files = Directory.GetFiles( saveGamePath );
				if( files.Length == 0 )
				{
					return;
				}

				ms_SaveRequestDataStream = new MemoryStream();
				// The JSON lists each file's name and length in the order its bytes are added. Two
				// files of 10 and 20 bytes give 30 bytes of data, then the JSON.
				string action = "{\"action\":\"save\",\"data\":{\"id\":\"" + ServerRequestManager.GetSafeDeviceID() + "\",";
				if( ab_Corrupted )
				{
					ms_CorruptedDataAlreadySent = true;
					action += "\"flag\":" + 1 + ",";
				}
				else
				{
					action += "\"flag\":" + 0 + ",";
				}
				
				if( string.IsNullOrEmpty( ApplicationSettings.GetVersion() ) )
				{
					action += "\"version\":\"0.1\",";
				}
				else
				{
					action += "\"version\":\"" + ApplicationSettings.GetVersion() + "\",";
				}
				
				action += "\"objs\":[";

				string seperator = String.Empty;
				foreach( string filePath in files )
				{
					FileStream fs = new FileStream( filePath, FileMode.Open, FileAccess.Read );

					action += seperator + "{\"name\":\"" + Path.GetFileName( filePath ) + "\",\"slen\":";
					if( fs == null )
					{
						action += "0";
					}
					else
					{
						action += fs.Length;
					}

					action += "}";

					seperator = ",";

					byte[] data = new byte[fs.Length];
					int length = (int) fs.Length;
					fs.Read( data, 0, length );
					fs.Close();
 					ms_SaveRequestDataStream.Write( data, 0 , length );
				
				}

				action += "]}}";
				// Taken before the JSON is appended, so it counts only the file bytes.
				ms_SaveRequestDataLength = ms_SaveRequestDataStream.Length;
				var value = System.Text.Encoding.UTF8.GetBytes( action );
				ms_SaveRequestDataStream.Write( value, 0, value.Length );

				StartCoroutine( SendRequestData() );
			}
		}
	}
}
