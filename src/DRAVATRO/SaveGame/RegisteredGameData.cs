using System.IO;

namespace DRAVATRO.SaveGame
{
	/// <summary>
	/// One save slot registered with SaveGameManager: its id (the file name) and the callbacks that
	/// read, write and reset its data.
	/// </summary>
	public class RegisteredGameData
	{
		public delegate void Load(BinaryReader i_Reader);
		public delegate void Save(BinaryWriter i_Writer);
		public delegate void Reset();

		public string	managerId;
		public Load		m_Load;
		public Save		m_Save;
		public Reset	m_Reset;

		public RegisteredGameData(string i_Id, Load i_Load, Save i_Save, Reset i_Reset)
		{
			managerId	= i_Id;
			m_Load		= i_Load;
			m_Save		= i_Save;
			m_Reset		= i_Reset;
		}
	}
}
