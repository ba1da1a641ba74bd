// Stand-in for Unity's Gradient (UnityEngine): colour and alpha keys blended linearly by Evaluate.
using System;

namespace UnityEngine
{
	[Serializable]
	public struct GradientColorKey
	{
		public Color color;
		public float time;

		public GradientColorKey(Color i_Color, float i_Time) { color = i_Color; time = i_Time; }
	}

	[Serializable]
	public struct GradientAlphaKey
	{
		public float alpha;
		public float time;

		public GradientAlphaKey(float i_Alpha, float i_Time) { alpha = i_Alpha; time = i_Time; }
	}

	/// <summary>In JSON: {"colorKeys":[{"color":[r,g,b,a],"time":0}, ...],"alphaKeys":[{"alpha":1,"time":0}, ...]}, keys sorted by time.</summary>
	[Serializable]
	public class Gradient
	{
		// Unity's default: opaque white.
		public GradientColorKey[] colorKeys = { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 1f) };
		/// <summary>
		/// Both key arrays are public fields handed out as they are, so writing into an element
		/// changes this gradient, unlike Unity, whose properties return copies; Evaluate here only
		/// blends, with no fixed mode.
		/// </summary>
		public GradientAlphaKey[] alphaKeys = { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) };

		/// <summary>The colour at a time in [0, 1].</summary>
		public Color Evaluate(float i_Time)
		{
			Color l_Color = Color.white;
			if (colorKeys.Length > 0)
			{
				int l_I = 0;
				while (l_I < colorKeys.Length - 1 && i_Time > colorKeys[l_I + 1].time)
					l_I++;
				GradientColorKey l_A = colorKeys[l_I], l_B = colorKeys[Math.Min(l_I + 1, colorKeys.Length - 1)];
				l_Color = Color.Lerp(l_A.color, l_B.color, l_B.time > l_A.time ? (i_Time - l_A.time) / (l_B.time - l_A.time) : 0f);
			}
			if (alphaKeys.Length > 0)
			{
				int l_I = 0;
				while (l_I < alphaKeys.Length - 1 && i_Time > alphaKeys[l_I + 1].time)
					l_I++;
				GradientAlphaKey l_A = alphaKeys[l_I], l_B = alphaKeys[Math.Min(l_I + 1, alphaKeys.Length - 1)];
				l_Color.a = Mathf.Lerp(l_A.alpha, l_B.alpha, l_B.time > l_A.time ? (i_Time - l_A.time) / (l_B.time - l_A.time) : 0f);
			}
			return l_Color;
		}
	}
}
