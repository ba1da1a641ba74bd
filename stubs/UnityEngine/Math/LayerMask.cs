// Stand-in for Unity's LayerMask (UnityEngine): a bit mask of layers, and the project's layer names.
using System;

namespace UnityEngine
{
	[Serializable]
	public struct LayerMask
	{
		int m_Mask;

		/// <summary>Layer names by index, as in the project's tag manager (8-14 as CircuitManager's constants name them).</summary>
		static readonly string[] s_Names =
		{
			"Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "",
			"Kart", "GamePlay", "Peril", "", "CircuitSelected", "Circuit", "PowerUp"
		};


		public static implicit operator int(LayerMask i_Mask) => i_Mask.m_Mask;
		public static implicit operator LayerMask(int i_Mask) => new LayerMask { m_Mask = i_Mask };

		/// <summary>The layer's index, or -1 for an unknown name.</summary>
		public static int NameToLayer(string i_Name) => string.IsNullOrEmpty(i_Name) ? -1 : Array.IndexOf(s_Names, i_Name);
	}
}
