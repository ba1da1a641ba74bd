// Stand-in for Unity's AndroidJavaObject and AndroidJavaClass (UnityEngine): there is no Java VM here, so calls do nothing and return defaults.
using System;

namespace UnityEngine
{
	/// <summary>A Java object reference. Call returns default(T), or a new AndroidJavaObject when T is one, so chained calls work.</summary>
	public class AndroidJavaObject : IDisposable
	{
		public AndroidJavaObject(string i_ClassName, params object[] i_Args) { }

		public void Call(string i_Method, params object[] i_Args) { }

		public T Call<T>(string i_Method, params object[] i_Args) => Default<T>();

		public void Dispose() { }

		protected static T Default<T>() => typeof(T) == typeof(AndroidJavaObject) ? (T)(object)new AndroidJavaObject("java.lang.Object") : default;
	}

	/// <summary>A Java class, for static calls.</summary>
	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string i_ClassName) : base(i_ClassName) { }

		public T CallStatic<T>(string i_Method, params object[] i_Args) => Default<T>();
	}
}
