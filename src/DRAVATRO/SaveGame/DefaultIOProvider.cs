using System.Collections.Generic;
using System.IO;

namespace DRAVATRO.SaveGame
{
	/// <summary>
	/// Keeps each slot as a file in the persistent directory's save folder. During a mass write the
	/// files are held in memory and written together when it ends.
	/// </summary>
	public class DefaultIOProvider : IO_Provider
	{
		private Dictionary<string, byte[]>	m_Pending	= new Dictionary<string, byte[]>();
		private bool						m_MassWrite;

		private static string GetPath(string i_Id, string i_Extension)
		{
			return ApplicationManager.GetApplicationPersistentDirectory() + Singleton<SaveGameManager>.Instance.m_SaveGameFolder + "/" + i_Id + i_Extension;
		}

		protected override void MassWrite(bool i_Start)
		{
			m_MassWrite = i_Start;
			if (!i_Start)
			{
				foreach (KeyValuePair<string, byte[]> file in m_Pending)
				{
					File.WriteAllBytes(file.Key, file.Value);
				}
				m_Pending.Clear();
			}
		}

		protected override void Write(string i_Id, string i_Extension, byte[] i_Data)
		{
			string path = GetPath(i_Id, i_Extension);
			if (m_MassWrite)
			{
				m_Pending[path] = i_Data;
			}
			else
			{
				File.WriteAllBytes(path, i_Data);
			}
		}

		protected override byte[] Read(string i_Id, string i_Extension)
		{
			string path = GetPath(i_Id, i_Extension);
			byte[] data;
			if (m_Pending.TryGetValue(path, out data))
			{
				return data;
			}
			return File.Exists(path) ? File.ReadAllBytes(path) : null;
		}

		/// <summary>Copies the main file, just read and verified, over the backup file; the main file stays.</summary>
		protected override void Move(string i_FromId, string i_ToId)
		{
			SaveGameManager manager = Singleton<SaveGameManager>.Instance;
			byte[] data = Read(i_FromId, manager.m_SaveFileExtension);
			if (data != null)
			{
				Write(i_ToId, manager.m_BackupFileExtension, data);
			}
		}
	}
}
