/*
 * Converts textures to and from base64 PNG strings at a fixed 256 by 256 size.
 */
using UnityEngine;
using System;

public static class ScreenshotHelper
{
    public static readonly int m_ScreenshotSize = 256;

    public static string EncodeTexture( Texture2D i_Tex )
    {
        i_Tex.ScaleBilinear(m_ScreenshotSize, m_ScreenshotSize);
        i_Tex.Apply();

        byte[] data = i_Tex.EncodeToPNG();
        return Convert.ToBase64String(data);
    }

    public static Texture2D DecodeTexture( string i_Encoded )
    {
        Texture2D tex = null;
        try
        {
            byte[] data = Convert.FromBase64String(i_Encoded);
            tex = new Texture2D(m_ScreenshotSize, m_ScreenshotSize, TextureFormat.RGB24, false);
            // LoadImage replaces the texture's size and format with those of the decoded image.
            tex.LoadImage(data);
        }
        catch
        {
            // Malformed or null base64 throws before this point, so the caller gets a blank 256 by
            // 256 texture rather than an exception.
            tex = new Texture2D(m_ScreenshotSize, m_ScreenshotSize);
        }

        tex.Apply();
        return tex;
    }
}
