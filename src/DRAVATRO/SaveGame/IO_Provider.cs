using System.IO;

namespace DRAVATRO.SaveGame
{
	/// <summary>
	/// Where save slots are stored. The provider created last serves the static calls that
	/// SaveGameManager makes; a slot is named by its id and an extension (main or backup).
	/// </summary>
	public abstract class IO_Provider
	{
		private static IO_Provider ms_Current;

		protected IO_Provider()
		{
			ms_Current = this;
		}

		/// <summary>Brackets a save of every slot: true before the first write, false after the last.</summary>
		public static void SignalMassWrite(bool i_Start)
		{
			ms_Current.MassWrite(i_Start);
		}

		/// <summary>Stores the whole content of i_Stream as the slot's file.</summary>
		public static void WriteStream(string i_Id, string i_Extension, MemoryStream i_Stream)
		{
			ms_Current.Write(i_Id, i_Extension, i_Stream.ToArray());
		}

		/// <summary>The slot's file in a stream whose buffer is readable by GetBuffer, or null if there is none.</summary>
		public static MemoryStream GetStream(string i_Id, string i_Extension)
		{
			byte[] data = ms_Current.Read(i_Id, i_Extension);
			return data == null ? null : new MemoryStream(data, 0, data.Length, false, true);
		}

		/// <summary>Makes the main file of i_FromId the backup file of i_ToId.</summary>
		public static void MoveFile(string i_FromId, string i_ToId)
		{
			ms_Current.Move(i_FromId, i_ToId);
		}

		protected abstract void MassWrite(bool i_Start);
		protected abstract void Write(string i_Id, string i_Extension, byte[] i_Data);
		protected abstract byte[] Read(string i_Id, string i_Extension);
		protected abstract void Move(string i_FromId, string i_ToId);
	}
}
