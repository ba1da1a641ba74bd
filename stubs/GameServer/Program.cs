// Stand-in for the game's server: HTTP on 127.0.0.1 for the game API (/api/...), the maker's main.php and save.php, all kept in memory.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Threading;

/// <summary>Answers one request at a time on http://127.0.0.1:PORT/ (PORT: first argument, default 5080).</summary>
public static class Program
{
	static GameStore s_Store;
	static readonly JsonSerializerOptions s_Json = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
	/// <summary>main.php: the last request of each action by device ("device/action"): its data and binary parts as sent.</summary>
	/// <summary>save.php: the uploaded save files by device id, then file name.</summary>
	static readonly Dictionary<string, Dictionary<string, byte[]>> s_SaveFiles = new Dictionary<string, Dictionary<string, byte[]>>();

	/// <summary>The save files last uploaded from that device (file name to bytes), or null; for a host that runs the stand-in in-process.</summary>
	public static Dictionary<string, byte[]> SaveFiles(string i_DeviceId) => s_SaveFiles.GetValueOrDefault(i_DeviceId);

	public static void Main(string[] i_Args)
	{
		Start(i_Args.Length > 0 ? int.Parse(i_Args[0]) : 5080);
		Thread.Sleep(Timeout.Infinite);
	}

	/// <summary>Starts answering on a background thread, with nothing kept yet; the listener's Stop ends it.</summary>
	public static HttpListener Start(int i_Port)
	{
		s_Store = new GameStore();
		s_SaveFiles.Clear();
		string prefix = "http://127.0.0.1:" + i_Port + "/";
		HttpListener listener = new HttpListener();
		listener.Prefixes.Add(prefix);
		listener.Start();
		Console.WriteLine("Game server stand-in on " + prefix);
		new Thread(() => Serve(listener)) { IsBackground = true }.Start();
		return listener;
	}

	static void Serve(HttpListener i_Listener)
	{
		while (i_Listener.IsListening)
		{
			HttpListenerContext context;
			try
			{
				context = i_Listener.GetContext();
			}
			catch (Exception)
			{
				// Stopped.
				return;
			}
			try
			{
				Answer(context);
			}
			catch (Exception e)
			{
				// A client that left before its reply is not answered.
				try { Send(context, 500, Encoding.UTF8.GetBytes(e.Message)); } catch (Exception) { }
			}
		}
	}

	static void Answer(HttpListenerContext i_Context)
	{
		HttpListenerRequest request = i_Context.Request;
		MemoryStream body = new MemoryStream();
		request.InputStream.CopyTo(body);
		string path = request.Url.AbsolutePath;
		int binary = int.TryParse(request.QueryString["binary"], out int length) ? length : 0;
		Console.WriteLine(request.HttpMethod + " " + path);

		if (path.EndsWith("/main.php"))
			Send(i_Context, 200, MainRequest());
		else if (path.EndsWith("/save.php"))
			Send(i_Context, 200, SaveRequest(body.ToArray(), binary));
		else if (path.Contains("/api/"))
		{
			// The query's fields, then the JSON body's (the game sends every value as a string).
			Dictionary<string, string> fields = request.QueryString.AllKeys.Where(k => k != null).ToDictionary(k => k, k => request.QueryString[k]);
			if (body.Length > 0)
				foreach (KeyValuePair<string, string> field in JsonSerializer.Deserialize<Dictionary<string, string>>(body.ToArray()))
					fields[field.Key] = field.Value;
			(int code, object reply) = s_Store.Answer(path.Substring(path.IndexOf("/api/") + 5), fields);
			// The game URL-unescapes every reply, so '%' and '+' (Base64) are escaped here.
			string json = JsonSerializer.Serialize(reply, s_Json).Replace("%", "%25").Replace("+", "%2B");
			Send(i_Context, code, Encoding.UTF8.GetBytes(json));
		}
		else
			Send(i_Context, 404, Array.Empty<byte>());
	}

	/// <summary>
	/// main.php: the body (binary parts transformed by the game's DataTransform, then its JSON) is accepted as it comes.
	/// The reply is binary framed: the JSON's length (4 bytes, big-endian), then {"result": 1, "data": {}}.
	/// </summary>
	static byte[] MainRequest()
	{
		byte[] reply = Encoding.UTF8.GetBytes("{\"result\":1,\"data\":{}}");
		byte[] size = BitConverter.GetBytes(reply.Length);
		if (BitConverter.IsLittleEndian)
			Array.Reverse(size);
		return size.Concat(reply).ToArray();
	}

	/// <summary>save.php: the body is the save files (i_Binary bytes) then {"action": "save", "data": {"id", "flag", "version", "objs": [{"name", "slen"}]}}; the files are kept by device id.</summary>
	static byte[] SaveRequest(byte[] i_Body, int i_Binary)
	{
		using JsonDocument json = JsonDocument.Parse(Encoding.UTF8.GetString(i_Body, i_Binary, i_Body.Length - i_Binary));
		JsonElement data = json.RootElement.GetProperty("data");
		s_SaveFiles[data.GetProperty("id").GetString()] = Parts(data, i_Body);
		return Encoding.UTF8.GetBytes("{\"result\":1}");
	}

	/// <summary>Splits the body's leading bytes by the "objs" list (each "slen" a number or numeric text), in order.</summary>
	static Dictionary<string, byte[]> Parts(JsonElement i_Owner, byte[] i_Body)
	{
		Dictionary<string, byte[]> parts = new Dictionary<string, byte[]>();
		if (!i_Owner.TryGetProperty("objs", out JsonElement objs))
			return parts;
		int start = 0;
		foreach (JsonElement part in objs.EnumerateArray())
		{
			JsonElement slen = part.GetProperty("slen");
			int size = slen.ValueKind == JsonValueKind.String ? int.Parse(slen.GetString()) : slen.GetInt32();
			parts[part.GetProperty("name").GetString()] = i_Body.Skip(start).Take(size).ToArray();
			start += size;
		}
		return parts;
	}

	static void Send(HttpListenerContext i_Context, int i_Code, byte[] i_Body)
	{
		i_Context.Response.StatusCode = i_Code;
		i_Context.Response.ContentType = "application/json";
		i_Context.Response.OutputStream.Write(i_Body, 0, i_Body.Length);
		i_Context.Response.Close();
	}
}
