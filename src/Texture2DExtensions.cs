using UnityEngine;

/// <summary>
/// Texture2D helpers.
/// </summary>
public static class Texture2DExtensions
{
	/// <summary>
	/// Resizes the texture in place to i_Width x i_Height, each new pixel blending the four nearest
	/// old ones. Call Apply afterwards.
	/// </summary>
	public static void ScaleBilinear(this Texture2D i_Texture, int i_Width, int i_Height)
	{
		Color[] lSource = i_Texture.GetPixels();
		int lSourceWidth = i_Texture.width;
		int lSourceHeight = i_Texture.height;
		Color[] lResult = new Color[i_Width * i_Height];

		for (int y = 0; y < i_Height; y++)
		{
			float lV = Mathf.Clamp((y + 0.5f) * lSourceHeight / i_Height - 0.5f, 0f, lSourceHeight - 1);
			int lY0 = (int)lV;
			int lY1 = Mathf.Min(lY0 + 1, lSourceHeight - 1);
			for (int x = 0; x < i_Width; x++)
			{
				float lU = Mathf.Clamp((x + 0.5f) * lSourceWidth / i_Width - 0.5f, 0f, lSourceWidth - 1);
				int lX0 = (int)lU;
				int lX1 = Mathf.Min(lX0 + 1, lSourceWidth - 1);
				Color lBottom = Color.Lerp(lSource[lY0 * lSourceWidth + lX0], lSource[lY0 * lSourceWidth + lX1], lU - lX0);
				Color lTop = Color.Lerp(lSource[lY1 * lSourceWidth + lX0], lSource[lY1 * lSourceWidth + lX1], lU - lX0);
				lResult[y * i_Width + x] = Color.Lerp(lBottom, lTop, lV - lY0);
			}
		}

		i_Texture.Resize(i_Width, i_Height);
		i_Texture.SetPixels(lResult);
	}
}
