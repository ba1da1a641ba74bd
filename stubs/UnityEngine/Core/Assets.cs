// Stand-in for Unity's ScriptableObject, TextAsset and Resources (UnityEngine): data assets and loading from the Resources folder.
using System;
using System.Text;
using UnityEngine.StandIn;

namespace UnityEngine
{
	/// <summary>A data asset; CreateInstance sends Awake and OnEnable.</summary>
	public class ScriptableObject : Object
	{
		public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
		public static ScriptableObject CreateInstance(Type i_Type)
		{
			ScriptableObject l_So = (ScriptableObject)Activator.CreateInstance(i_Type, true);
			Serializer.InitFields(l_So, null);
			Awaken(l_So);
			return l_So;
		}
		internal static void Awaken(Object i_So) { Engine.Call(i_So, "Awake"); Engine.Call(i_So, "OnEnable"); }
	}

	/// <summary>A text or binary file from Resources.</summary>
	public class TextAsset : Object
	{
		readonly byte[] m_Bytes;
		public TextAsset() : this("") { }
		public TextAsset(string i_Text) { m_Bytes = Encoding.UTF8.GetBytes(i_Text); }
		internal TextAsset(byte[] i_Bytes) { m_Bytes = i_Bytes; }
		public string text => Encoding.UTF8.GetString(m_Bytes);
		public byte[] bytes => m_Bytes;
	}

	/// <summary>Loads assets from Engine.ResourcesPath (see Loader for the file forms).</summary>
	public static class Resources
	{
		public static Object Load(string i_Path) => Loader.Load(i_Path, typeof(Object));
		public static T Load<T>(string i_Path) where T : Object => Loader.Load(i_Path, typeof(T)) as T;
		public static Object Load(string i_Path, Type i_Type) => Loader.Load(i_Path, i_Type);
		public static AsyncOperation UnloadUnusedAssets() { AsyncOperation l_Op = new AsyncOperation(); l_Op.Finish(); return l_Op; }
		public static void UnloadAsset(Object i_Asset) => Loader.Forget(i_Asset);
	}
}
