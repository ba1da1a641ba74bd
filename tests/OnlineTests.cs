/*
 * Drives the community gallery and the save upload end to end against a local HTTP server started
 * on a free port for each test. Each test launches the game, fills the first custom slot from
 * level 1's data, then clicks through the game's windows with Run, which waits for the server's
 * replies before each frame. Helpers chain in order: Launch, then UploadFromTrackBuilder, then the
 * gallery or RaceToResult. Any exception the game logs during a test fails it through the captured
 * error stream, and disposal restores the environment variable, the error stream and the static
 * gallery circuit.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using DRAVATRO;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>Community circuits through the game's windows, and the save upload, against the server stand-in (stubs/GameServer) on a free loopback port.</summary>
public class OnlineTests : GameTest, IDisposable
{
	readonly HttpListener m_Server;
	/// <summary>
	/// Collects all that is written to Console.Error during the test, so AssertNothingThrown can
	/// scan it.
	/// </summary>
	readonly System.IO.StringWriter m_Errors = new System.IO.StringWriter();
	/// <summary>
	/// Kept so disposal can put the real error stream back.
	/// </summary>
	readonly System.IO.TextWriter m_StdErr = Console.Error;

	public OnlineTests()
	{
		// Port 0 makes the OS choose a free loopback port; the probe is stopped so the server can
		// bind that port.
		TcpListener l_Probe = new TcpListener(IPAddress.Loopback, 0);
		l_Probe.Start();
		int l_Port = ((IPEndPoint)l_Probe.LocalEndpoint).Port;
		l_Probe.Stop();
		m_Server = Program.Start(l_Port);
		// Read by the web stand-in on each request.
		Environment.SetEnvironmentVariable("GAME_SERVER_HOST", "127.0.0.1:" + l_Port);
		// Debug.LogException writes "Exception: ..." there.
		Console.SetError(m_Errors);
	}

	void IDisposable.Dispose()
	{
		// The base cleanup runs first: it resets the engine and deletes the test's data folder.
		Dispose();
		m_Server.Close();
		Environment.SetEnvironmentVariable("GAME_SERVER_HOST", null);
		Console.SetError(m_StdErr);
		// A static the game never clears: the gallery track last raced.
		CircuitManager.m_CurrentGalleryCircuit = null;
	}

	void AssertNothingThrown()
	{
		// Fails on any exception logged during the test, including ones the game catches and only
		// logs.
		Assert.DoesNotContain("Exception:", m_Errors.ToString());
	}

	static void AssertMessage(string i_Title, string i_Message)
	{
		// Reads the topmost message popup, so an older one left underneath is not checked.
		MessagePopup l_Popup = Open<MessagePopup>();
		Assert.NotNull(l_Popup);
		Assert.Equal(i_Title, l_Popup.m_TitleLabel.text);
		Assert.Equal(i_Message, l_Popup.m_MessageLabel.text);
	}

	/// <summary>Steps i_Seconds of game time; before each frame waits (real time) for the replies in flight.</summary>
	static void Run(float i_Seconds)
	{
		// Thirty frames per second: Run(10f) steps 300 frames.
		for (int i = 0; i < i_Seconds * 30f; i++)
		{
			// Replies come back from the server on real threads; without this wait a frame could
			// run before its reply lands and the outcome would vary from run to run.
			Web.WaitIdle(10000);
			Engine.Step();
		}
	}

	/// <summary>Launches the game to the main menu with level 1's circuit, finished in i_Time, in the first custom slot.</summary>
	static CircuitSave Launch(float i_Time)
	{
		Object.Instantiate(Resources.Load<GameObject>("ApplicationManager"));
		// Covers the splash and loading windows that the base Launch waits out, with the sign-in
		// replies awaited on each frame.
		Run(10f);
		CircuitSave l_Level = Resources.Load<LevelData>("Data/Levels/W1_L1").m_CircuitData;
		Texture2D l_Shot = new Texture2D(4, 4);
		// ToList copies the piece list, so the slot can change without touching the loaded level
		// asset; i_Time becomes the slot's champion time, which the gallery preview later shows.
		CircuitSave l_Slot = new CircuitSave { m_CircuitPieceList = l_Level.m_CircuitPieceList.ToList(), m_Theme = l_Level.m_Theme, m_Playable = true, m_TimeCompletion = i_Time, m_Screenshot = ScreenshotHelper.EncodeTexture(l_Shot) };
		CircuitLoader.Instance.m_CustomList[0] = l_Slot;
		return l_Slot;
	}

	/// <summary>From the main menu, uploads the slot from the track builder: its panel, the custom popup's Upload, the confirmation.</summary>
	static void UploadFromTrackBuilder()
	{
		Open<MainMenuWindow>().OnClick_TrackBuilder();
		Run(2f);
		// Single requires exactly one filled slot, so a second filled slot would make this throw.
		Open<CircuitCustomWindow>().GetComponentsInChildren<LoadGamePanel>().Single(p => p.m_LoadCircuitGroup.activeSelf).OnClick_Circuit();
		Run(1f);
		Open<CustomCircuitPopup>().OnClick_Upload();
		Run(1f);
		Open<ConfirmationPopup>().OnClick_Accept();
		Run(3f);
	}

	static string[] ShownIDs(GalleryWindow i_Gallery)
	{
		// The track IDs in the order the gallery's panels are laid out.
		return i_Gallery.GetComponentsInChildren<GalleryPanel>().Select(p => p.m_TrackID.text).ToArray();
	}

	/// <summary>Races the circuit now loading to its result: past the intro, then the right trigger held at 80 %.</summary>
	static void RaceToResult()
	{
		for (int i = 0; i < 900 && !(CircuitManager.Exists() && CircuitManager.Instance.CircuitState == CircuitManager.GameState.Active); i++)
		{
			// Once every sixty iterations a one-frame touch on the screen moves the race intro on.
			if (i % 60 == 59) { InputHost.TouchDown(0, Vector2.zero); Engine.Step(); InputHost.TouchUp(0); }
			// Midway between touches, closes any tutorial that is blocking the countdown.
			if (i % 60 == 30) Open<TutorialPopup>()?.OnClick_Back();
			Run(1f / 30f);
		}
		Throttle(60f);
		// Up to 150 seconds of frames; this loop does not assert that the finish was reached, so
		// callers check for the result popup instead.
		for (int i = 0; i < 30 * 150 && CircuitManager.Instance.CircuitState != CircuitManager.GameState.Finish; i++)
		{
			Run(1f / 30f);
			if (i % 30 == 0) Open<TutorialPopup>()?.OnClick_Back();
		}
		// Leaves time for the result popup to open after the finish.
		Run(10f);
	}

	[Fact]
	public void AnUploadedTrackIsListedPagedAndFoundByItsCode()
	{
		CircuitSave l_Slot = Launch(42.5f);
		// Counted now because the upload empties the slot's piece list, as asserted below.
		int l_Pieces = l_Slot.m_CircuitPieceList.Count;
		l_Slot.m_Theme = ThemeType.Night;
		l_Slot.m_DecorPieceList.Add(new PieceSave { m_PieceName = "Decor_Tent", m_Cell = new Cell(2, 0, 2), m_Rotation = 90 });
		UploadFromTrackBuilder();
		string l_ID = Assert.Single(ProgressionManager.Instance.GetCreatedCircuits());
		Assert.Matches("^[0-9]{5}$", l_ID);
		Assert.Empty(CircuitLoader.Instance.m_CustomList[0].m_CircuitPieceList);

		Open<CircuitCustomWindow>().OnClick_Community();
		Run(2f);
		GalleryWindow l_Gallery = Open<GalleryWindow>();
		Assert.Equal(new[] { l_ID }, ShownIDs(l_Gallery));
		Assert.Equal(ScreenshotHelper.m_ScreenshotSize, l_Gallery.GetComponentsInChildren<GalleryPanel>()[0].m_TrackIcon.texture.width);

		// Four more, so that the newest list has a second page.
		for (int i = 0; i < 4; i++)
			RequestHandler.Instance.SaveCircuit(l_Slot, null);
		// The four saves were sent straight to the request handler with no callback; this waits
		// for their replies.
		Run(1f);
		l_Gallery.OnClick_Option((int)GalleryWindow.Filter.Newest);
		Run(1f);
		// The first upload is the oldest of five, so the four on the first page leave it for the
		// second.
		Assert.Equal(4, ShownIDs(l_Gallery).Length);
		Assert.DoesNotContain(l_ID, ShownIDs(l_Gallery));
		l_Gallery.OnClick_Next();
		Run(1f);
		Assert.Equal(new[] { l_ID }, ShownIDs(l_Gallery));
		// Next is disabled once the last page is shown.
		Assert.True(l_Gallery.m_BtnNext.disabled);
		l_Gallery.OnClick_Option((int)GalleryWindow.Filter.MyTracks);
		Run(1f);
		Assert.Equal(5, ProgressionManager.Instance.GetCreatedCircuits().Count);
		// The created list holds all five IDs, yet the page shows four of them.
		Assert.Equal(4, ShownIDs(l_Gallery).Length);

		l_Gallery.m_SearchInputField.text = l_ID;
		l_Gallery.OnClick_Search();
		Run(1f);
		GalleryPreviewPopup l_Preview = Open<GalleryPreviewPopup>();
		Assert.Contains(l_ID, l_Preview.m_TrackID.text);
		// The slot's 42.5 seconds shows as 0:42.
		Assert.Equal("0:42", l_Preview.m_ChampionTimeLabel.text);
		l_Preview.OnClick_Race();
		Run(1f);
		Assert.Equal(l_ID, CircuitManager.m_CurrentGalleryCircuit.m_CircuitID);
		// The share code brings back the pieces, the decors and the theme.
		CircuitSave l_Loaded = CircuitLoader.Instance.m_CurrentCircuitData;
		// The circuit loaded for the race matches what was uploaded: the piece count, Night, and
		// the tent at 90 degrees.
		Assert.Equal((l_Pieces, ThemeType.Night, "Decor_Tent", 90), (l_Loaded.m_CircuitPieceList.Count, l_Loaded.m_Theme, l_Loaded.m_DecorPieceList.Single().m_PieceName, l_Loaded.m_DecorPieceList.Single().m_Rotation));
		Assert.Null(Open<GalleryWindow>());
		AssertNothingThrown();
	}

	[Fact]
	public void ATrackRacedFromItsSlotIsUploadedFromTheCustomResult()
	{
		// A completion time of zero; racing the slot is what gives it a time, after which the
		// result's Upload is enabled.
		Launch(0f);
		Open<MainMenuWindow>().OnClick_TrackBuilder();
		Run(2f);
		Open<CircuitCustomWindow>().GetComponentsInChildren<LoadGamePanel>().Single(p => p.m_LoadCircuitGroup.activeSelf).OnClick_Circuit();
		Run(1f);
		Open<CustomCircuitPopup>().OnClick_Race();
		RaceToResult();
		ResultCustomPopup l_Result = Open<ResultCustomPopup>();
		float l_Time = CircuitLoader.Instance.m_CustomList[0].m_TimeCompletion;
		Assert.True(l_Time > 0f);
		Assert.True(l_Result.m_BtnUpload.enabled);
		l_Result.OnClick_Upload();
		Run(1f);
		Open<ConfirmationPopup>().OnClick_Accept();
		Run(5f);
		Assert.NotNull(Open<CircuitCustomWindow>());
		// A successful upload empties the slot and returns to the custom window.
		Assert.Empty(CircuitLoader.Instance.m_CustomList[0].m_CircuitPieceList);

		string l_ID = Assert.Single(ProgressionManager.Instance.GetCreatedCircuits());
		Open<CircuitCustomWindow>().OnClick_Community();
		Run(2f);
		GalleryWindow l_Gallery = Open<GalleryWindow>();
		l_Gallery.OnClick_Option((int)GalleryWindow.Filter.MyTracks);
		Run(1f);
		Assert.Equal(new[] { l_ID }, ShownIDs(l_Gallery));
		AssertNothingThrown();
	}

	/// <summary>Uploads the slot, opens the gallery and races the track from its panel and preview to the gallery result.</summary>
	static ResultGalleryPopup RaceFromGallery(out string o_ID)
	{
		// A champion time of 999 seconds, so any real race beats it and becomes the track's
		// highscore.
		Launch(999f);
		UploadFromTrackBuilder();
		o_ID = ProgressionManager.Instance.GetCreatedCircuits()[0];
		Open<CircuitCustomWindow>().OnClick_Community();
		Run(2f);
		Open<GalleryWindow>().GetComponentsInChildren<GalleryPanel>()[0].OnClick_Panel();
		Run(1f);
		Open<GalleryPreviewPopup>().OnClick_Race();
		RaceToResult();
		return Open<ResultGalleryPopup>();
	}

	[Fact]
	public void ALikeFromTheGalleryResultListsTheTrackInFavourites()
	{
		ResultGalleryPopup l_Result = RaceFromGallery(out string l_ID);
		// The like handler acts on the toggle, so the toggle is set first, as the player's tap
		// would.
		l_Result.m_LikeToggle.toggled = true;
		l_Result.OnClick_Like();
		l_Result.OnClick_Quit();
		Run(5f);
		GalleryWindow l_Gallery = Open<GalleryWindow>();
		l_Gallery.OnClick_Option((int)GalleryWindow.Filter.Favorites);
		Run(1f);
		GalleryPanel l_Panel = Assert.Single(l_Gallery.GetComponentsInChildren<GalleryPanel>());
		Assert.Equal(l_ID, l_Panel.m_TrackID.text);
		Assert.Equal("1", l_Panel.m_TrackLikes.text);
		AssertNothingThrown();
	}

	[Fact]
	public void ACompletionTimeFromTheGalleryResultIsTheTracksHighscore()
	{
		ResultGalleryPopup l_Result = RaceFromGallery(out string l_ID);
		float l_Time = ProgressionManager.Instance.GetPlayerCircuitTime(l_ID);
		// Above one second and below the slot's 999, so the raced time replaced the champion time.
		Assert.InRange(l_Time, 1f, 998f);
		l_Result.OnClick_Quit();
		Run(5f);
		Open<GalleryWindow>().GetComponentsInChildren<GalleryPanel>()[0].OnClick_Panel();
		Run(1f);
		Assert.Equal(TimeFormat.TimeString(l_Time), Open<GalleryPreviewPopup>().m_ChampionTimeLabel.text);
		GalleryWindow.CircuitInfo l_Info = null;
		// Asks the server directly; the callback fills l_Info once Run lets the reply arrive.
		RequestHandler.Instance.LoadCircuit(l_ID, i => l_Info = i);
		Run(1f);
		Assert.Equal(l_Time, l_Info.m_Highscore);
		AssertNothingThrown();
	}

	[Fact]
	public void AReplyForTheSortLeftIsNotShownUnderTheNewOne()
	{
		Launch(42.5f);
		UploadFromTrackBuilder();
		Open<CircuitCustomWindow>().OnClick_Community();
		GalleryWindow l_Gallery = null;
		// Steps without waiting for replies until the gallery has set its title, so the first page
		// request is still unanswered.
		while (l_Gallery == null || l_Gallery.m_TitleLabel.text == string.Empty)
		{
			Engine.Step();
			l_Gallery = Open<GalleryWindow>();
		}
		// The popular page is on its way; the player turns to the favourites, of which there are none.
		l_Gallery.OnClick_Option((int)GalleryWindow.Filter.Favorites);
		Run(1f);
		Assert.Empty(l_Gallery.GetComponentsInChildren<GalleryPanel>());
		AssertNothingThrown();
	}

	[Fact]
	public void WithTheServerStoppedTheOnlineActionsShowTheGamesMessage()
	{
		// Stopped before launch, so sign-in fails too; the uploads and searches below show the
		// generic message.
		m_Server.Stop();
		Launch(42.5f);
		UploadFromTrackBuilder();
		AssertMessage("Connection error", "Something went wrong. Please try again later.");
		Open<MessagePopup>().OnClick_Resume();
		Assert.Empty(ProgressionManager.Instance.GetCreatedCircuits());
		// A failed upload leaves the slot's pieces in place.
		Assert.NotEmpty(CircuitLoader.Instance.m_CustomList[0].m_CircuitPieceList);

		Open<CircuitCustomWindow>().OnClick_Community();
		Run(2f);
		AssertMessage("Connection error", "Something went wrong. Please try again later.");
		Open<MessagePopup>().OnClick_Resume();
		Run(1f);
		GalleryWindow l_Gallery = Open<GalleryWindow>();
		l_Gallery.m_SearchInputField.text = "12345";
		l_Gallery.OnClick_Search();
		Run(1f);
		AssertMessage("Connection error", "Something went wrong. Please try again later.");
		Assert.Null(Open<GalleryPreviewPopup>());
		AssertNothingThrown();
	}

	[Fact]
	public void AServerStoppedAfterSignInReadsAsNoInternet()
	{
		Launch(42.5f);
		UploadFromTrackBuilder();
		// Stopped after sign-in succeeded; the same actions now report no connection instead.
		m_Server.Stop();
		Open<CircuitCustomWindow>().OnClick_Community();
		Run(2f);
		AssertMessage("Connection error", "No internet connection.");
		Open<MessagePopup>().OnClick_Resume();
		Run(1f);
		GalleryWindow l_Gallery = Open<GalleryWindow>();
		l_Gallery.m_SearchInputField.text = ProgressionManager.Instance.GetCreatedCircuits()[0];
		l_Gallery.OnClick_Search();
		Run(1f);
		AssertMessage("Connection error", "No internet connection.");
		Assert.Null(Open<GalleryPreviewPopup>());
		AssertNothingThrown();
	}

	[Fact]
	public void AnUnknownCodeFindsNoTrack()
	{
		Launch(42.5f);
		Open<MainMenuWindow>().OnClick_TrackBuilder();
		Run(2f);
		Open<CircuitCustomWindow>().OnClick_Community();
		Run(2f);
		GalleryWindow l_Gallery = Open<GalleryWindow>();
		Assert.Empty(l_Gallery.GetComponentsInChildren<GalleryPanel>());
		// Five digits like a real ID, but the server holds no tracks in this test.
		l_Gallery.m_SearchInputField.text = "12345";
		l_Gallery.OnClick_Search();
		Run(1f);
		AssertMessage("Search", "No track found with this number.");
		Assert.Null(Open<GalleryPreviewPopup>());
		AssertNothingThrown();
	}

	[Fact]
	public void ASlotUnreadableAtLaunchUploadsTheSaveFiles()
	{
		Launch(0f);
		// Ends the first run, as if the game were restarted, after it wrote its save files.
		Engine.Reset();
		// The trailing slash lets file names be appended directly.
		string l_Folder = System.IO.Path.Combine(m_DataPath, "savegame") + "/";
		byte[] l_Junk = { 1, 2, 3, 4, 5 };
		// Both copies of the options save are overwritten, so neither can be read at the next
		// launch.
		System.IO.File.WriteAllBytes(l_Folder + typeof(OptionsManager) + ".svg", l_Junk);
		System.IO.File.WriteAllBytes(l_Folder + typeof(OptionsManager) + ".bkg", l_Junk);
		Launch(0f);
		// The files the server received for this device, keyed by file name; the unreadable ones
		// are sent as they are, and the progression save matches the file on disk.
		var l_Files = Program.SaveFiles(ServerRequestManager.GetSafeDeviceID());
		Assert.Equal(l_Junk, l_Files[typeof(OptionsManager) + ".svg"]);
		Assert.Equal(l_Junk, l_Files[typeof(OptionsManager) + ".bkg"]);
		Assert.Equal(System.IO.File.ReadAllBytes(l_Folder + typeof(ProgressionManager) + ".svg"), l_Files[typeof(ProgressionManager) + ".svg"]);
		AssertNothingThrown();
	}
}
