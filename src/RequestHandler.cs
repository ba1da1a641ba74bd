using System;
using System.Collections.Generic;
using System.Globalization;
using DRAVATRO;
using DRAVATRO.MiniJSON;
using UnityEngine;

/// <summary>
/// The community circuit requests, sent through the game's server (GoldfishServer, which signs
/// the player in first). A circuit travels as {"CircuitId", "Favorites", "Highscore",
/// "Screenshot" (Base64 PNG), "CircuitSave" (share code, only when loaded one by one)}.
/// </summary>
public class RequestHandler : Singleton<RequestHandler>
{
	public override void Awake()
	{
		m_DontDestroyOnLoad = true;
		base.Awake();

		// The server component lives with this one, so queued requests survive scene loads.
		if (FindObjectOfType<ServerManager>() == null)
		{
			gameObject.AddComponent<GoldfishServer>();
		}
	}

	/// <summary>Fills the page with circuits i_Start to i_Start + i_Count of a server sort ("circuit/fetchCircuits/byDate" or "byPopularity").</summary>
	public void FetchCircuits_ByRange(int i_Start, int i_Count, string i_URLSuffix, GalleryWindow.PageInfo i_Page, Action<GalleryWindow.PageInfo> i_Callback)
	{
		Dictionary<string, string> l_Content = new Dictionary<string, string>
		{
			{ "Start", i_Start.ToString(CultureInfo.InvariantCulture) },
			{ "Count", i_Count.ToString(CultureInfo.InvariantCulture) }
		};
		FetchPage(i_URLSuffix, l_Content, i_Page, i_Callback);
	}

	/// <summary>Fills the page with the given circuits, in their order; unknown ids are left out.</summary>
	public void FetchCircuits_ByIDs(List<string> i_IDs, GalleryWindow.PageInfo i_Page, Action<GalleryWindow.PageInfo> i_Callback)
	{
		Dictionary<string, string> l_Content = new Dictionary<string, string> { { "Ids", string.Join(",", i_IDs) } };
		FetchPage("circuit/fetchCircuits/byIds", l_Content, i_Page, i_Callback);
	}

	/// <summary>Loads one circuit with its share code; null when it is not found or the request failed.</summary>
	public void LoadCircuit(string i_CircuitID, Action<GalleryWindow.CircuitInfo> i_Callback)
	{
		Dictionary<string, string> l_Content = new Dictionary<string, string> { { "CircuitId", i_CircuitID } };
		Server.AddRequest("circuit/load", ServerManager.GET, l_Content, (i_Success, i_Result) =>
		{
			if (!i_Success && i_Result != GoldfishServer.NOT_FOUND)
			{
				ShowError(i_Result);
			}
			i_Callback(i_Success ? ReadCircuit((Dictionary<string, object>)Json.Deserialize(i_Result)) : null);
		});
	}

	/// <summary>Uploads the circuit's share code, screenshot and completion time; the new id joins the player's created circuits.</summary>
	public void SaveCircuit(CircuitSave i_Circuit, Action i_Callback)
	{
		Dictionary<string, string> l_Content = new Dictionary<string, string>
		{
			{ "CircuitSave", i_Circuit.EncodeSave() },
			{ "Screenshot", i_Circuit.m_Screenshot },
			{ "Time", i_Circuit.m_TimeCompletion.ToString("R", CultureInfo.InvariantCulture) }
		};
		Server.AddRequest("circuit/save", ServerManager.POST, l_Content, (i_Success, i_Result) =>
		{
			if (!i_Success)
			{
				ShowError(i_Result);
				return;
			}
			Dictionary<string, object> l_Reply = (Dictionary<string, object>)Json.Deserialize(i_Result);
			Singleton<ProgressionManager>.Instance.AddCreatedCircuit(l_Reply["CircuitId"].ResultToString());
			Singleton<SaveGameManager>.Instance.WriteSaveGame(typeof(ProgressionManager).ToString());
			if (i_Callback != null)
			{
				i_Callback();
			}
		});
	}

	/// <summary>Reports a finished race (the server keeps the best time) and, when it changed, the player's like.</summary>
	public void CompleteCircuit(string i_CircuitID, float i_Time, bool? i_Like)
	{
		Dictionary<string, string> l_Content = new Dictionary<string, string>
		{
			{ "CircuitId", i_CircuitID },
			{ "Time", i_Time.ToString("R", CultureInfo.InvariantCulture) }
		};
		Server.AddRequest("circuit/complete", ServerManager.POST, l_Content, null);

		if (i_Like.HasValue)
		{
			l_Content = new Dictionary<string, string>
			{
				{ "CircuitId", i_CircuitID },
				{ "Like", i_Like.Value ? "1" : "0" }
			};
			Server.AddRequest("circuit/like", ServerManager.POST, l_Content, null);
		}
	}

	private ServerManager Server
	{
		get { return Singleton<ServerManager>.Instance; }
	}

	/// <summary>Reads {"Circuits": [...]} into the page; on failure the page is handed back empty.</summary>
	private void FetchPage(string i_URLSuffix, Dictionary<string, string> i_Content, GalleryWindow.PageInfo i_Page, Action<GalleryWindow.PageInfo> i_Callback)
	{
		Server.AddRequest(i_URLSuffix, ServerManager.GET, i_Content, (i_Success, i_Result) =>
		{
			if (i_Success)
			{
				Dictionary<string, object> l_Reply = (Dictionary<string, object>)Json.Deserialize(i_Result);
				foreach (object l_Circuit in (List<object>)l_Reply["Circuits"])
				{
					i_Page.m_Circuits.Add(ReadCircuit((Dictionary<string, object>)l_Circuit));
				}
			}
			else
			{
				ShowError(i_Result);
			}
			i_Callback(i_Page);
		});
	}

	private static GalleryWindow.CircuitInfo ReadCircuit(Dictionary<string, object> i_Circuit)
	{
		GalleryWindow.CircuitInfo l_Info = new GalleryWindow.CircuitInfo();
		l_Info.m_CircuitID = i_Circuit["CircuitId"].ResultToString();
		l_Info.m_NbFavorites = i_Circuit["Favorites"].ResultToInt();
		l_Info.m_Highscore = Convert.ToSingle(i_Circuit["Highscore"], CultureInfo.InvariantCulture);

		object l_Value;
		if (i_Circuit.TryGetValue("Screenshot", out l_Value) && !string.IsNullOrEmpty(l_Value.ResultToString()))
		{
			l_Info.m_Screenshot = ScreenshotHelper.DecodeTexture(l_Value.ResultToString());
		}
		if (i_Circuit.TryGetValue("CircuitSave", out l_Value))
		{
			l_Info.m_CircuitSave = l_Value.ResultToString();
		}
		return l_Info;
	}

	/// <summary>
	/// An unreachable server reads as no internet; while the device is offline GoldfishServer has
	/// already said so. Any other failure gets the generic error.
	/// </summary>
	private void ShowError(string i_Result)
	{
		if (i_Result != GoldfishServer.NO_INTERNET)
		{
			GoldfishServer.ShowGenericError();
		}
		else if (Server.InternetConnected())
		{
			BasePopup<MessagePopup>.LoadPopup((i_Popup) =>
			{
				i_Popup.SetInfoPopup(LocID.id_ServerError_Title, LocID.id_ServerError_NoInternet);
			});
		}
	}
}
