// Stand-in for Unity's PNG encoder and decoder (ImageConversion): 8-bit gray, gray+alpha, RGB, RGBA, palette; no interlace.
using System;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace UnityEngine.StandIn
{
	internal static class PngCodec
	{
		static readonly byte[] s_Signature = { 137, 80, 78, 71, 13, 10, 26, 10 };
		static uint[] s_CrcTable;

		/// <summary>Encodes top-down RGBA rows (i_Rgba, 4 bytes a pixel) as RGB or RGBA, filter 0.</summary>
		public static byte[] Encode(byte[] i_Rgba, int i_Width, int i_Height, bool i_Alpha)
		{
			int channels = i_Alpha ? 4 : 3;
			MemoryStream raw = new MemoryStream();
			using (ZLibStream z = new ZLibStream(raw, CompressionLevel.Optimal, true))
			{
				byte[] row = new byte[1 + i_Width * channels];
				for (int y = 0; y < i_Height; y++)
				{
					for (int x = 0; x < i_Width; x++)
						Buffer.BlockCopy(i_Rgba, (y * i_Width + x) * 4, row, 1 + x * channels, channels);
					z.Write(row, 0, row.Length);
				}
			}
			MemoryStream png = new MemoryStream();
			png.Write(s_Signature);
			byte[] header = new byte[13];
			WriteInt(header, 0, i_Width);
			WriteInt(header, 4, i_Height);
			header[8] = 8;
			header[9] = (byte)(i_Alpha ? 6 : 2);
			WriteChunk(png, "IHDR", header);
			WriteChunk(png, "IDAT", raw.ToArray());
			WriteChunk(png, "IEND", Array.Empty<byte>());
			return png.ToArray();
		}

		/// <summary>Decodes a PNG to top-down RGBA rows; false when the data is not a PNG this reads.</summary>
		public static bool Decode(byte[] i_Data, out byte[] o_Rgba, out int o_Width, out int o_Height)
		{
			o_Rgba = null; o_Width = o_Height = 0;
			if (i_Data == null || i_Data.Length < 8 || !i_Data.AsSpan(0, 8).SequenceEqual(s_Signature))
				return false;
			int depth = 0, colorType = 0, interlace = 0;
			byte[] palette = null, trns = null;
			MemoryStream idat = new MemoryStream();
			for (int pos = 8; pos + 8 <= i_Data.Length;)
			{
				int length = ReadInt(i_Data, pos);
				string type = Encoding.ASCII.GetString(i_Data, pos + 4, 4);
				int start = pos + 8;
				if (type == "IHDR")
				{
					o_Width = ReadInt(i_Data, start);
					o_Height = ReadInt(i_Data, start + 4);
					depth = i_Data[start + 8];
					colorType = i_Data[start + 9];
					interlace = i_Data[start + 12];
				}
				else if (type == "PLTE") palette = i_Data.AsSpan(start, length).ToArray();
				else if (type == "tRNS") trns = i_Data.AsSpan(start, length).ToArray();
				else if (type == "IDAT") idat.Write(i_Data, start, length);
				else if (type == "IEND") break;
				pos = start + length + 4;
			}
			int channels = colorType switch { 0 => 1, 2 => 3, 3 => 1, 4 => 2, 6 => 4, _ => 0 };
			if (depth != 8 || interlace != 0 || channels == 0 || o_Width <= 0 || o_Height <= 0 || (colorType == 3 && palette == null))
				return false;

			int stride = o_Width * channels;
			byte[] pixels = new byte[stride * o_Height];
			idat.Position = 0;
			using (ZLibStream z = new ZLibStream(idat, CompressionMode.Decompress))
			{
				byte[] prior = new byte[stride], row = new byte[stride];
				for (int y = 0; y < o_Height; y++)
				{
					int filter = z.ReadByte();
					// Truncated or corrupt image data throws here, from ReadExactly or the zlib
					// stream, instead of returning false as Unity's LoadImage does.
					z.ReadExactly(row);
					Unfilter(filter, row, prior, channels);
					Buffer.BlockCopy(row, 0, pixels, y * stride, stride);
					(prior, row) = (row, prior);
				}
			}

			o_Rgba = new byte[o_Width * o_Height * 4];
			for (int i = 0, n = o_Width * o_Height; i < n; i++)
			{
				int s = i * channels, d = i * 4;
				byte a = 255;
				switch (colorType)
				{
					case 0: o_Rgba[d] = o_Rgba[d + 1] = o_Rgba[d + 2] = pixels[s]; break;
					case 4: o_Rgba[d] = o_Rgba[d + 1] = o_Rgba[d + 2] = pixels[s]; a = pixels[s + 1]; break;
					case 2: Buffer.BlockCopy(pixels, s, o_Rgba, d, 3); break;
					case 6: Buffer.BlockCopy(pixels, s, o_Rgba, d, 4); a = pixels[s + 3]; break;
					case 3:
						int index = pixels[s];
						Buffer.BlockCopy(palette, index * 3, o_Rgba, d, 3);
						if (trns != null && index < trns.Length) a = trns[index];
						break;
				}
				o_Rgba[d + 3] = a;
			}
			return true;
		}

		/// <summary>Undoes one row's filter (0 none, 1 sub, 2 up, 3 average, 4 Paeth) in place.</summary>
		static void Unfilter(int i_Filter, byte[] i_Row, byte[] i_Prior, int i_Bpp)
		{
			for (int i = 0; i < i_Row.Length; i++)
			{
				int left = i >= i_Bpp ? i_Row[i - i_Bpp] : 0, up = i_Prior[i], upLeft = i >= i_Bpp ? i_Prior[i - i_Bpp] : 0;
				int add = i_Filter switch
				{
					1 => left,
					2 => up,
					3 => (left + up) >> 1,
					4 => Paeth(left, up, upLeft),
					_ => 0,
				};
				i_Row[i] = (byte)(i_Row[i] + add);
			}
		}

		static int Paeth(int i_A, int i_B, int i_C)
		{
			int p = i_A + i_B - i_C, pa = Math.Abs(p - i_A), pb = Math.Abs(p - i_B), pc = Math.Abs(p - i_C);
			return pa <= pb && pa <= pc ? i_A : pb <= pc ? i_B : i_C;
		}

		static void WriteChunk(Stream i_Stream, string i_Type, byte[] i_Data)
		{
			byte[] head = new byte[8];
			WriteInt(head, 0, i_Data.Length);
			Encoding.ASCII.GetBytes(i_Type, 0, 4, head, 4);
			i_Stream.Write(head);
			i_Stream.Write(i_Data);
			uint crc = Crc(Crc(0xFFFFFFFF, head, 4, 4), i_Data, 0, i_Data.Length) ^ 0xFFFFFFFF;
			byte[] tail = new byte[4];
			WriteInt(tail, 0, (int)crc);
			i_Stream.Write(tail);
		}

		static uint Crc(uint i_Crc, byte[] i_Data, int i_Offset, int i_Count)
		{
			if (s_CrcTable == null)
			{
				uint[] table = new uint[256];
				for (uint n = 0; n < 256; n++)
				{
					uint c = n;
					for (int k = 0; k < 8; k++)
						c = (c & 1) != 0 ? 0xEDB88320 ^ (c >> 1) : c >> 1;
					table[n] = c;
				}
				s_CrcTable = table;
			}
			for (int i = i_Offset; i < i_Offset + i_Count; i++)
				i_Crc = s_CrcTable[(i_Crc ^ i_Data[i]) & 0xFF] ^ (i_Crc >> 8);
			return i_Crc;
		}

		static int ReadInt(byte[] i_Data, int i_Pos) => (i_Data[i_Pos] << 24) | (i_Data[i_Pos + 1] << 16) | (i_Data[i_Pos + 2] << 8) | i_Data[i_Pos + 3];

		static void WriteInt(byte[] i_Data, int i_Pos, int i_Value)
		{
			i_Data[i_Pos] = (byte)(i_Value >> 24);
			i_Data[i_Pos + 1] = (byte)(i_Value >> 16);
			i_Data[i_Pos + 2] = (byte)(i_Value >> 8);
			i_Data[i_Pos + 3] = (byte)i_Value;
		}
	}
}
