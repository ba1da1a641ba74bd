using System.IO;

namespace DRAVATRO
{
	/// <summary>
	/// The transform of the binary attachments exchanged with the main server: each byte XOR the
	/// repeating key, from the start of the stream. Encrypt and Decrypt are the same operation and
	/// keep the length, so Decrypt(Encrypt(x)) is x.
	/// </summary>
	public static class DataTransform
	{
		private static readonly byte[]	m_Key	= System.Text.Encoding.ASCII.GetBytes("DRAVATRO-Attachment");

		/// <summary>Appends the transformed bytes of i_Input, read to its end, to ao_Output.</summary>
		public static void Encrypt(Stream i_Input, Stream ao_Output)
		{
			Transform(i_Input, ao_Output);
		}

		public static void Decrypt(Stream i_Input, Stream ao_Output)
		{
			Transform(i_Input, ao_Output);
		}

		private static void Transform(Stream i_Input, Stream ao_Output)
		{
			byte[] lBuffer = new byte[4096];
			long lIndex = 0;
			int lRead;
			while ((lRead = i_Input.Read(lBuffer, 0, lBuffer.Length)) > 0)
			{
				for (int i = 0; i < lRead; i++, lIndex++)
				{
					lBuffer[i] ^= m_Key[lIndex % m_Key.Length];
				}
				ao_Output.Write(lBuffer, 0, lRead);
			}
		}
	}
}
