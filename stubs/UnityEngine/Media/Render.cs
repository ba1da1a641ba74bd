// Stand-in for Unity's Renderer family and Material (UnityEngine): state only, nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>Shader properties by name.</summary>
	public class Material : Object
	{
		readonly Dictionary<string, Color> m_Colors = new Dictionary<string, Color>();
		readonly Dictionary<string, float> m_Floats = new Dictionary<string, float>();
		readonly Dictionary<string, Texture> m_Textures = new Dictionary<string, Texture>();
		readonly Dictionary<string, Vector2> m_Offsets = new Dictionary<string, Vector2>();
		/// <summary>The renderer that made this copy through .material/.materials.</summary>
		internal Renderer m_Owner;

		public Material() { }

		/// <summary>A copy with the same name and properties.</summary>
		public Material(Material i_Source)
		{
			name = i_Source.name;
			m_Colors = new Dictionary<string, Color>(i_Source.m_Colors);
			m_Floats = new Dictionary<string, float>(i_Source.m_Floats);
			m_Textures = new Dictionary<string, Texture>(i_Source.m_Textures);
			m_Offsets = new Dictionary<string, Vector2>(i_Source.m_Offsets);
		}

		public void SetColor(string i_Name, Color i_Value) { m_Colors[i_Name] = i_Value; }
		public void SetFloat(string i_Name, float i_Value) { m_Floats[i_Name] = i_Value; }
		public void SetTexture(string i_Name, Texture i_Value) { m_Textures[i_Name] = i_Value; }
		public Texture GetTexture(string i_Name) { return m_Textures.TryGetValue(i_Name, out Texture l_Value) ? l_Value : null; }
		public void SetTextureOffset(string i_Name, Vector2 i_Value) { m_Offsets[i_Name] = i_Value; }
	}

	/// <summary>Holds its materials (data: m_Materials); .material/.materials give this renderer's own copies.</summary>
	public class Renderer : Behaviour
	{
		public Material[] m_Materials = new Material[0];
		public string sortingLayerName = "Default";
		public int sortingOrder;

		/// <summary>The materials as set; a renderer with none gets one blank material.</summary>
		Material[] Slots()
		{
			if (m_Materials.Length == 0)
				m_Materials = new[] { new Material() };
			return m_Materials;
		}

		Material Own(int i_Index)
		{
			Material[] l_Slots = Slots();
			if (l_Slots[i_Index] != null && l_Slots[i_Index].m_Owner != this)
				l_Slots[i_Index] = new Material(l_Slots[i_Index]) { m_Owner = this };
			return l_Slots[i_Index];
		}

		public Material sharedMaterial
		{
			get { return Slots()[0]; }
			set { Slots()[0] = value; }
		}

		public Material material
		{
			get { return Own(0); }
			set { Slots()[0] = value; }
		}

		public Material[] materials
		{
			get
			{
				for (int i = 0; i < Slots().Length; i++)
					Own(i);
				return (Material[])m_Materials.Clone();
			}
			set { m_Materials = (Material[])value.Clone(); }
		}
	}

	public class MeshRenderer : Renderer { }

	public class SkinnedMeshRenderer : Renderer { }

	public class SpriteRenderer : Renderer
	{
		public Color color = Color.white;
	}

	public class TrailRenderer : Renderer
	{
		public Color startColor = Color.white;
		public Color endColor = Color.white;
	}
}
