// Stand-in for Unity's Texture, Texture2D, TextureFormat and Sprite (UnityEngine): textures hold RGBA pixels and encode/decode real PNG.
using System;
using UnityEngine.StandIn;

namespace UnityEngine
{
	public enum TextureFormat { RGB24 = 3, RGBA32 = 4 }

	/// <summary>Base of textures: size in pixels.</summary>
	public class Texture : Object
	{
		protected int m_Width, m_Height;
		public int width => m_Width;
		public int height => m_Height;
	}

	/// <summary>A CPU-side texture: pixels stored RGBA, rows bottom-up as Unity's GetPixels gives them.</summary>
	public class Texture2D : Texture
	{
		byte[] m_Pixels;
		TextureFormat m_Format;

		/// <summary>A blank 1x1 texture (the loader's placeholder for missing art).</summary>
		public Texture2D() : this(1, 1) { }

		public Texture2D(int i_Width, int i_Height) : this(i_Width, i_Height, TextureFormat.RGBA32, true) { }

		public Texture2D(int i_Width, int i_Height, TextureFormat i_Format, bool i_MipChain)
		{
			m_Format = i_Format;
			Resize(i_Width, i_Height);
		}

		bool HasAlpha => m_Format != TextureFormat.RGB24;

		/// <summary>Sets a new size; the content is cleared (black, opaque when the format has no alpha).</summary>
		public bool Resize(int i_Width, int i_Height)
		{
			m_Width = i_Width;
			m_Height = i_Height;
			m_Pixels = new byte[i_Width * i_Height * 4];
			if (!HasAlpha)
				for (int i = 3; i < m_Pixels.Length; i += 4)
					m_Pixels[i] = 255;
			return true;
		}

		Color GetPixel(int i_X, int i_Y)
		{
			int i = (Math.Clamp(i_Y, 0, m_Height - 1) * m_Width + Math.Clamp(i_X, 0, m_Width - 1)) * 4;
			return new Color(m_Pixels[i] / 255f, m_Pixels[i + 1] / 255f, m_Pixels[i + 2] / 255f, m_Pixels[i + 3] / 255f);
		}

		void SetPixel(int i_X, int i_Y, Color i_Color)
		{
			if (i_X < 0 || i_Y < 0 || i_X >= m_Width || i_Y >= m_Height)
				return;
			int i = (i_Y * m_Width + i_X) * 4;
			m_Pixels[i] = ToByte(i_Color.r);
			m_Pixels[i + 1] = ToByte(i_Color.g);
			m_Pixels[i + 2] = ToByte(i_Color.b);
			m_Pixels[i + 3] = HasAlpha ? ToByte(i_Color.a) : (byte)255;
		}

		public Color[] GetPixels()
		{
			Color[] colors = new Color[m_Width * m_Height];
			for (int i = 0; i < colors.Length; i++)
				colors[i] = GetPixel(i % m_Width, i / m_Width);
			return colors;
		}

		public void SetPixels(Color[] i_Colors)
		{
			for (int i = 0; i < i_Colors.Length && i < m_Width * m_Height; i++)
				SetPixel(i % m_Width, i / m_Width, i_Colors[i]);
		}

		/// <summary>Reads the screen into the texture at (i_X, i_Y). Nothing is rendered, so the area read is black.</summary>
		public void ReadPixels(Rect i_Source, int i_X, int i_Y, bool i_RecalculateMipMaps = true)
		{
			for (int y = 0; y < (int)i_Source.height; y++)
				for (int x = 0; x < (int)i_Source.width; x++)
					SetPixel(i_X + x, i_Y + y, new Color(0f, 0f, 0f, 1f));
		}

		/// <summary>Uploads to the GPU in Unity; pixels already live here.</summary>
		public void Apply() { }

		public byte[] EncodeToPNG() => PngCodec.Encode(Flip(m_Pixels, m_Width, m_Height), m_Width, m_Height, HasAlpha);

		/// <summary>Replaces size and content by a PNG's; the texture becomes RGBA32. False (content kept) when the data is not a PNG.</summary>
		public bool LoadImage(byte[] i_Data)
		{
			if (!PngCodec.Decode(i_Data, out byte[] rgba, out int w, out int h))
				return false;
			m_Format = TextureFormat.RGBA32;
			m_Width = w;
			m_Height = h;
			m_Pixels = Flip(rgba, w, h);
			return true;
		}

		static byte ToByte(float i_Value) => (byte)Math.Round(Math.Clamp(i_Value, 0f, 1f) * 255f);

		/// <summary>Swaps row order (bottom-up to top-down and back).</summary>
		static byte[] Flip(byte[] i_Rgba, int i_Width, int i_Height)
		{
			byte[] result = new byte[i_Rgba.Length];
			int stride = i_Width * 4;
			for (int y = 0; y < i_Height; y++)
				Buffer.BlockCopy(i_Rgba, y * stride, result, (i_Height - 1 - y) * stride, stride);
			return result;
		}
	}

	/// <summary>A rectangle of a texture, shown by Image and SpriteRenderer.</summary>
	public class Sprite : Object
	{
		public Texture2D texture { get; private set; }
		public Rect rect { get; private set; }

		public static Sprite Create(Texture2D i_Texture, Rect i_Rect, Vector2 i_Pivot, float i_PixelsPerUnit = 100f)
		{
			return new Sprite { texture = i_Texture, rect = i_Rect, name = i_Texture != null ? i_Texture.name : "" };
		}
	}
}
