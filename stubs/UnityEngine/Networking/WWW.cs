// Stand-in for Unity's old WWW class (UnityEngine): a CustomYieldInstruction over one real HTTP exchange (StandIn.Web).
using System;
using System.Net;
using System.Threading.Tasks;
using UnityEngine.StandIn;

namespace UnityEngine
{
	/// <summary>GET, or POST when given a body; a coroutine yielding it waits until the exchange is done.</summary>
	public class WWW : CustomYieldInstruction, IDisposable
	{
		readonly Task<Web.Reply> m_Task;
		AssetBundle m_AssetBundle;

		public WWW(string i_Url) : this(i_Url, null) { }

		public WWW(string i_Url, byte[] i_PostData)
		{
			m_Task = Web.Send(i_Url, i_PostData == null ? "GET" : "POST", i_PostData, "application/x-www-form-urlencoded", null);
		}

		/// <summary>No cache here: downloads like new WWW(url).</summary>
		public static WWW LoadFromCacheOrDownload(string i_Url, Hash128 i_Hash) => new WWW(i_Url);

		/// <summary>Decodes %xx escapes and '+' as a space.</summary>
		public static string UnEscapeURL(string i_Text) => WebUtility.UrlDecode(i_Text);

		public bool isDone => m_Task.IsCompleted;
		public override bool keepWaiting => !isDone;
		Web.Reply Reply => isDone ? m_Task.Result : null;

		/// <summary>The network error, or "code reason" for an HTTP error status; null otherwise.</summary>
		public string error => Reply == null ? null : Reply.m_Error ?? (Reply.m_Code >= 400 ? Reply.m_Status : null);
		public byte[] bytes => Reply?.m_Data ?? Array.Empty<byte>();
		public string text => Web.DecodeText(bytes);

		/// <summary>The downloaded bundle (see AssetBundle for the stand-in's bundle file).</summary>
		public AssetBundle assetBundle => m_AssetBundle ??= AssetBundle.FromBytes(bytes);

		public void Dispose() { }
	}
}
