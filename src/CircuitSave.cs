/*
 * Serializable record of a whole circuit: track and decor piece saves, completion time, playable
 * flag, screenshot string and theme. ReadBinary and WriteBinary move the full record in the same
 * field order. EncodeSave and DecodeSave use a shorter Base64 layout that holds only the two piece
 * lists and the theme.
 */
using DRAVATRO.Serialization;
using System.Collections.Generic;
using System.IO;
using System;

[Serializable]
public class CircuitSave : IDravatroSerializable
{
    public List<PieceSave> m_CircuitPieceList = new List<PieceSave>();
	public List<PieceSave> m_DecorPieceList = new List<PieceSave>();
	public float m_TimeCompletion;
	public bool m_Playable;
	public string m_Screenshot = string.Empty;
	public ThemeType m_Theme;

	/// <summary>
	/// The read order must match WriteBinary exactly. The theme is stored as an int and cast back,
	/// so changing ThemeType's numbering changes the themes that load.
	/// </summary>
	public IDravatroSerializable ReadBinary(BinaryReader aInput)
	{
		DravatroSerializerClass<List<PieceSave>, PieceSave>.Read(aInput, out m_CircuitPieceList);
		DravatroSerializerClass<List<PieceSave>, PieceSave>.Read(aInput, out m_DecorPieceList);
		DravatroSerializer<float>.Read(aInput, ref m_TimeCompletion);
		DravatroSerializer<bool>.Read(aInput, ref m_Playable);
		DravatroSerializer<string>.Read(aInput, ref m_Screenshot);
		int iTmp = 0;
		DravatroSerializer<int>.Read(aInput, ref iTmp);
		m_Theme = (ThemeType) iTmp;

		return this;
	}

	public void WriteBinary(BinaryWriter aOutput)
	{
		DravatroSerializerClass<List<PieceSave>, PieceSave>.Write(aOutput, m_CircuitPieceList);
		DravatroSerializerClass<List<PieceSave>, PieceSave>.Write(aOutput, m_DecorPieceList);
		DravatroSerializer<float>.Write(aOutput, m_TimeCompletion);
		DravatroSerializer<bool>.Write(aOutput, m_Playable);
		DravatroSerializer<string>.Write(aOutput, m_Screenshot);
		DravatroSerializer<int>.Write(aOutput, (int) m_Theme);
	}

	/// <summary>
	/// Leaves out completion time, playable flag and screenshot, so only DecodeSave reads this
	/// layout, not ReadBinary.
	/// </summary>
	public string EncodeSave()
    {
        byte[] circuitBytes;
        using (MemoryStream memStream = new MemoryStream())
        using (BinaryWriter output = new BinaryWriter(memStream))
        {
            DRAVATRO.Serialization.DravatroSerializerClass<List<PieceSave>, PieceSave>.Write(output, m_CircuitPieceList);
            DRAVATRO.Serialization.DravatroSerializerClass<List<PieceSave>, PieceSave>.Write(output, m_DecorPieceList);
			DravatroSerializer<int>.Write(output, (int) m_Theme);

            circuitBytes = memStream.ToArray();
         }

        string circuitSave = Convert.ToBase64String(circuitBytes);

        return circuitSave;
    }

    public void DecodeSave(GalleryWindow.CircuitInfo i_Info)
    {
        byte[] circuitByte = Convert.FromBase64String(i_Info.m_CircuitSave);

        using (MemoryStream memStream = new MemoryStream(circuitByte))
        using (BinaryReader reader = new BinaryReader(memStream))
        {
            DRAVATRO.Serialization.DravatroSerializerClass<List<PieceSave>, PieceSave>.Read(reader, out m_CircuitPieceList);
            DRAVATRO.Serialization.DravatroSerializerClass<List<PieceSave>, PieceSave>.Read(reader, out m_DecorPieceList);
			int iTmp = 0;
			DravatroSerializer<int>.Read(reader, ref iTmp);
			m_Theme = (ThemeType) iTmp;
		}


		// The completion time comes from the gallery entry's highscore rather than the encoded
		// bytes; m_Playable and m_Screenshot are left as they were.
		m_TimeCompletion = i_Info.m_Highscore;
    }
}
