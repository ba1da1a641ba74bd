// Stand-in for Unity's AndroidJavaObject and AndroidJavaClass (UnityEngine): there is no Java VM here, so calls do nothing and return defaults;
// and for the device's part of the expansion-file downloader plugin that GooglePlayDownloaderManager calls, which answers by messages to a named object.
using System;

namespace UnityEngine
{
	/// <summary>A Java object reference. Call returns default(T), or a new AndroidJavaObject when T is one, so chained calls work.</summary>
	public class AndroidJavaObject : IDisposable
	{
		public AndroidJavaObject(string i_ClassName, params object[] i_Args) { }

		public virtual void Call(string i_Method, params object[] i_Args) { }

		public virtual T Call<T>(string i_Method, params object[] i_Args) => Default<T>();

		public void Dispose() { }

		protected static T Default<T>() => typeof(T) == typeof(AndroidJavaObject) ? (T)(object)new AndroidJavaObject("java.lang.Object") : default;
	}

	/// <summary>A Java class, for static calls; the downloader plugin's GetInstance gives the device's downloader.</summary>
	public class AndroidJavaClass : AndroidJavaObject
	{
		readonly string m_ClassName;

		public AndroidJavaClass(string i_ClassName) : base(i_ClassName) { m_ClassName = i_ClassName; }

		public T CallStatic<T>(string i_Method, params object[] i_Args) => m_ClassName == ExpansionDownloader.c_ClassName && i_Method == "GetInstance" ? (T)(object)ExpansionDownloader.s_Instance : Default<T>();
	}

	/// <summary>
	/// The device's expansion-file downloader. No expansion file is on this machine. A download first fetches its URL with the licence check,
	/// and the licence server's stand-in refuses every check: the download ends in ERROR, never completes and mounts nothing.
	/// </summary>
	internal class ExpansionDownloader : AndroidJavaObject
	{
		internal const string c_ClassName = "com.galdavo.GooglePlayDownloader";
		internal static readonly ExpansionDownloader s_Instance = new ExpansionDownloader();
		string m_ObjectName;

		ExpansionDownloader() : base(c_ClassName) { }

		/// <summary>Init(objectName, publicKey) keeps the name the states go to and succeeds; IsAlreadyDowloaded is false (no expansion file).</summary>
		public override T Call<T>(string i_Method, params object[] i_Args)
		{
			if (i_Method == "Init") m_ObjectName = (string)i_Args[0];
			return (T)(object)(i_Method == "Init");
		}

		/// <summary>StartDownload: the states it goes through, sent as UnitySendMessage does ("STATE" or "STATE:info").</summary>
		public override void Call(string i_Method, params object[] i_Args)
		{
			if (i_Method != "StartDownload") return;
			GameObject.Find(m_ObjectName)?.SendMessage("NewState", "FETCHING_URL");
			GameObject.Find(m_ObjectName)?.SendMessage("NewState", "ERROR:the licence check was refused");
		}
	}
}
