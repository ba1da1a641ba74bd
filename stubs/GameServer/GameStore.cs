// Stand-in for the game's server: the game API (ServerManager.SERVER_URL + route) with its accounts, tokens and community circuits, in memory.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

/// <summary>Answers an API route with an HTTP status and a reply object (serialized as JSON by the caller).</summary>
public class GameStore
{
	class Circuit
	{
		public string m_Id;
		public int m_Order;
		public string m_Save;
		public string m_Screenshot;
		public float m_CreatorTime;
		public readonly HashSet<string> m_Likes = new HashSet<string>();
		public readonly Dictionary<string, float> m_BestTimes = new Dictionary<string, float>();

		/// <summary>The best of the creator's time and every player's best (0 when there is none).</summary>
		public float Highscore
		{
			get
			{
				float best = m_CreatorTime > 0f ? m_CreatorTime : float.MaxValue;
				foreach (float time in m_BestTimes.Values)
					best = Math.Min(best, time);
				return best < float.MaxValue ? best : 0f;
			}
		}
	}

	readonly Dictionary<string, string> m_Passwords = new Dictionary<string, string>();
	readonly Dictionary<string, (string m_User, DateTime m_Expiry)> m_Tokens = new Dictionary<string, (string, DateTime)>();
	readonly Dictionary<string, Circuit> m_Circuits = new Dictionary<string, Circuit>();
	readonly Random m_Random = new Random();

	/// <summary>The route is the path after "/api/"; i_Params holds the query and the JSON body's fields.</summary>
	public (int, object) Answer(string i_Route, Dictionary<string, string> i_Params)
	{
		switch (i_Route)
		{
			case "user/getrandomusername":
				string name;
				do name = "Racer" + m_Random.Next(1000, 100000).ToString(CultureInfo.InvariantCulture);
				while (m_Passwords.ContainsKey(name));
				return (200, new Dictionary<string, object> { { "UserName", name } });
			case "user/register":
				if (string.IsNullOrEmpty(Param(i_Params, "UserName")) || string.IsNullOrEmpty(Param(i_Params, "Password")) || m_Passwords.ContainsKey(i_Params["UserName"]))
					return (409, Error("Cannot register this name"));
				m_Passwords[i_Params["UserName"]] = i_Params["Password"];
				return (200, NewToken(i_Params["UserName"]));
			case "user/login":
				if (!m_Passwords.TryGetValue(Param(i_Params, "UserName") ?? string.Empty, out string password) || password != Param(i_Params, "Password"))
					return (401, Error("Wrong name or password"));
				return (200, NewToken(i_Params["UserName"]));
		}

		if (!m_Tokens.TryGetValue(Param(i_Params, "UserToken") ?? string.Empty, out var token) || token.m_Expiry < DateTime.UtcNow)
			return (401, Error("Not logged in"));
		string user = token.m_User;
		Circuit circuit = m_Circuits.GetValueOrDefault(Param(i_Params, "CircuitId") ?? string.Empty);

		switch (i_Route)
		{
			case "circuit/fetchCircuits/byDate":
				return Page(m_Circuits.Values.OrderByDescending(c => c.m_Order), i_Params);
			case "circuit/fetchCircuits/byPopularity":
				return Page(m_Circuits.Values.OrderByDescending(c => c.m_Likes.Count).ThenByDescending(c => c.m_Order), i_Params);
			case "circuit/fetchCircuits/byIds":
				IEnumerable<Circuit> found = (Param(i_Params, "Ids") ?? string.Empty).Split(',').Where(m_Circuits.ContainsKey).Select(id => m_Circuits[id]);
				return (200, new Dictionary<string, object> { { "Circuits", found.Select(c => Info(c, false)).ToList() } });
			case "circuit/load":
				return circuit == null ? (404, Error("No such circuit")) : (200, Info(circuit, true));
			case "circuit/save":
				if (string.IsNullOrEmpty(Param(i_Params, "CircuitSave")))
					return (400, Error("No circuit"));
				circuit = new Circuit { m_Order = m_Circuits.Count, m_Save = i_Params["CircuitSave"], m_Screenshot = Param(i_Params, "Screenshot") ?? string.Empty, m_CreatorTime = Number(i_Params, "Time") };
				do circuit.m_Id = m_Random.Next(10000, 100000).ToString(CultureInfo.InvariantCulture);
				while (m_Circuits.ContainsKey(circuit.m_Id));
				m_Circuits[circuit.m_Id] = circuit;
				return (200, new Dictionary<string, object> { { "CircuitId", circuit.m_Id } });
			case "circuit/complete":
				if (circuit == null)
					return (404, Error("No such circuit"));
				float time = Number(i_Params, "Time");
				if (time > 0f && (!circuit.m_BestTimes.TryGetValue(user, out float best) || time < best))
					circuit.m_BestTimes[user] = time;
				return (200, new Dictionary<string, object> { { "Highscore", circuit.Highscore } });
			case "circuit/like":
				if (circuit == null)
					return (404, Error("No such circuit"));
				if (Param(i_Params, "Like") == "1")
					circuit.m_Likes.Add(user);
				else
					circuit.m_Likes.Remove(user);
				return (200, new Dictionary<string, object> { { "Favorites", circuit.m_Likes.Count } });
		}
		return (404, Error("Unknown route"));
	}

	Dictionary<string, object> NewToken(string i_User)
	{
		string token = Guid.NewGuid().ToString("N");
		DateTime expiry = DateTime.UtcNow.AddDays(1);
		m_Tokens[token] = (i_User, expiry);
		return new Dictionary<string, object> { { "UserToken", token }, { "UserTokenExpiration", expiry.ToString("yyyy-MM-dd\\THH:mm:ss.fff", CultureInfo.InvariantCulture) } };
	}

	/// <summary>Circuits Start to Start + Count of the sorted list.</summary>
	(int, object) Page(IEnumerable<Circuit> i_Sorted, Dictionary<string, string> i_Params)
	{
		List<object> page = i_Sorted.Skip((int)Number(i_Params, "Start")).Take((int)Number(i_Params, "Count")).Select(c => Info(c, false)).ToList();
		return (200, new Dictionary<string, object> { { "Circuits", page } });
	}

	/// <summary>The fields the game reads; the share code only for a single load.</summary>
	static object Info(Circuit i_Circuit, bool i_WithSave)
	{
		Dictionary<string, object> info = new Dictionary<string, object>
		{
			{ "CircuitId", i_Circuit.m_Id },
			{ "Favorites", i_Circuit.m_Likes.Count },
			{ "Highscore", i_Circuit.Highscore },
			{ "Screenshot", i_Circuit.m_Screenshot }
		};
		if (i_WithSave)
			info["CircuitSave"] = i_Circuit.m_Save;
		return info;
	}

	static string Param(Dictionary<string, string> i_Params, string i_Key) => i_Params.GetValueOrDefault(i_Key);

	static float Number(Dictionary<string, string> i_Params, string i_Key) => float.TryParse(Param(i_Params, i_Key), NumberStyles.Float, CultureInfo.InvariantCulture, out float value) ? value : 0f;

	static Dictionary<string, object> Error(string i_Message) => new Dictionary<string, object> { { "Error", i_Message } };
}
