// Stand-in for Unity's HTTP transport under UnityWebRequest and WWW: real HTTP on a shared HttpClient to this machine (other hosts fail as unreachable), file:// from disk, and the GAME_SERVER_HOST redirect.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.StandIn
{
	/// <summary>Runs the exchanges on background tasks. When the environment variable GAME_SERVER_HOST (host:port) is set,
	/// an http(s) request to any host other than 127.0.0.1/localhost goes to http://GAME_SERVER_HOST with the same path and query.</summary>
	public static class Web
	{
		internal sealed class Reply
		{
			public long m_Code;
			public byte[] m_Data = Array.Empty<byte>();
			public string m_Error;
			public string m_Status;
		}

		static readonly HttpClient s_Client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
		static int s_Pending;

		/// <summary>Exchanges still running.</summary>
		public static int Pending => Volatile.Read(ref s_Pending);

		/// <summary>Blocks (real time) until no exchange runs or the timeout passes; true when idle. For the host, whose time is simulated.</summary>
		public static bool WaitIdle(int i_TimeoutMs) => SpinWait.SpinUntil(() => Pending == 0, i_TimeoutMs);

		/// <summary>The address a request really goes to (the GAME_SERVER_HOST rule).</summary>
		public static string Route(string i_Url)
		{
			string host = Environment.GetEnvironmentVariable("GAME_SERVER_HOST");
			if (string.IsNullOrEmpty(host) || !Uri.TryCreate(i_Url, UriKind.Absolute, out Uri uri) || (uri.Scheme != "http" && uri.Scheme != "https")
				|| uri.Host == "127.0.0.1" || uri.Host == "localhost")
				return i_Url;
			return "http://" + host + uri.PathAndQuery;
		}

		/// <summary>UTF-8 text of a body, without a byte order mark.</summary>
		internal static string DecodeText(byte[] i_Data) => new UTF8Encoding(false).GetString(i_Data).TrimStart('\uFEFF');

		internal static Task<Reply> Send(string i_Url, string i_Method, byte[] i_Body, string i_ContentType, IDictionary<string, string> i_Headers, Action<Reply> i_OnReply = null)
		{
			Interlocked.Increment(ref s_Pending);
			Func<Task<Reply>> exchange = async () =>
			{
				Reply reply = new Reply();
				try
				{
					if (i_Url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
					{
						string path = Uri.UnescapeDataString(i_Url.Substring(7)).TrimStart('/');
						reply.m_Data = File.ReadAllBytes(path.Length > 1 && path[1] == ':' ? path : "/" + path);
						reply.m_Code = 200;
					}
					else
					{
						// This machine reaches no network but its own: any other host fails as unreachable, unasked.
						Uri target = new Uri(Route(i_Url));
						if (!target.IsLoopback)
							throw new HttpRequestException("unreachable host " + target.Host);
						using HttpRequestMessage request = new HttpRequestMessage(new HttpMethod(i_Method), target);
						if (i_Body != null)
						{
							request.Content = new ByteArrayContent(i_Body);
							request.Content.Headers.ContentType = MediaTypeHeaderValue.Parse(i_ContentType ?? "application/octet-stream");
						}
						if (i_Headers != null)
							foreach (KeyValuePair<string, string> header in i_Headers)
								if (!header.Key.Equals("Content-Type", StringComparison.OrdinalIgnoreCase))
									request.Headers.TryAddWithoutValidation(header.Key, header.Value);
						using HttpResponseMessage response = await s_Client.SendAsync(request);
						reply.m_Data = await response.Content.ReadAsByteArrayAsync();
						reply.m_Code = (int)response.StatusCode;
						reply.m_Status = reply.m_Code + " " + response.ReasonPhrase;
					}
				}
				catch (Exception e)
				{
					reply.m_Code = 0;
					reply.m_Data = Array.Empty<byte>();
					reply.m_Error = e is TaskCanceledException ? "Request timeout" : "Cannot connect to destination host";
				}
				i_OnReply?.Invoke(reply);
				return reply;
			};
			// A local file is read at once (it awaits nothing); the network runs in the background.
			bool local = i_Url.StartsWith("file://", StringComparison.OrdinalIgnoreCase);
			Task<Reply> task = local ? exchange() : Task.Run(exchange);
			task.ContinueWith(_ => Interlocked.Decrement(ref s_Pending), TaskContinuationOptions.ExecuteSynchronously);
			return task;
		}
	}
}
