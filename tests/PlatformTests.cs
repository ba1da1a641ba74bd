using System.Collections;
using System.Globalization;
using DRAVATRO.Audio;
using DRAVATRO.UI;
using DRAVATRO;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>Asset bundles of a scene and the Android expansion download, as far as a run without a device goes.</summary>
public class PlatformTests : GameTest
{
	/// <summary>Steps frames for i_Seconds, letting file and HTTP reads (real time) finish between frames.</summary>
	static void Run(float i_Seconds)
	{
		for (float t = 0f; t < i_Seconds; t += 1f / 30f)
		{
			Web.WaitIdle(2000);
			Engine.Step();
		}
	}

	static void LoadScene(SceneID.ID i_Scene)
	{
		LoadingWindow.m_NextScene = i_Scene;
		WindowManager.Instance.AddWindow(WindowID.ID.LoadingWindow);
		Run(4f);
		Assert.Equal(i_Scene.ToString(), Engine.SceneName);
	}

	[Fact]
	public void ASceneLoadsTheBundlesItListsAndLeavingItUnloadsThem()
	{
		Object.Instantiate(Resources.Load<GameObject>("ApplicationManager"));
		Run(8f);	// splash, loading, main menu

		LoadScene(SceneID.ID.CircuitPlay_00);
		Assert.NotNull(AssetbundleManager.Instance.GetAssetBundle("theme_underthebed"));

		LoadScene(SceneID.ID.CircuitEditor);
		Assert.Null(AssetbundleManager.Instance.GetAssetBundle("theme_underthebed"));
	}

	[Fact]
	public void ABundleThatFailsToLoadDoesNotHoldUpTheNextScene()
	{
		// A copy of the shipped bundles without that one.
		string l_Shipped = Application.streamingAssetsPath;
		Application.streamingAssetsPath = System.IO.Directory.CreateDirectory(m_DataPath + "/StreamingAssets").FullName;
		System.IO.File.Copy(l_Shipped + "/android_manifest", Application.streamingAssetsPath + "/android_manifest");
		try
		{
			Object.Instantiate(Resources.Load<GameObject>("ApplicationManager"));
			Run(8f);
			LoadScene(SceneID.ID.CircuitPlay_00);
			LoadScene(SceneID.ID.CircuitEditor);
		}
		finally
		{
			Application.streamingAssetsPath = l_Shipped;
		}
	}

	/// <summary>A sound event of i_Length seconds on its own object, as a bank holds it.</summary>
	static AudioEvent Sound(string i_Name, float i_Length)
	{
		GameObject l_Object = new GameObject(i_Name);
		l_Object.AddComponent<AudioSource>().clip = new AudioClip { m_Length = i_Length };
		return l_Object.AddComponent<AudioEvent>();
	}

	/// <summary>Sound containers set up from code: a blend container given its events after Awake, a sequence muted and unmuted, a handler with no bank.</summary>
	[Fact]
	public void SoundContainersSetUpFromCodePlayAndMute()
	{
		AudioEvent l_Engine = Sound("engine", 5f);
		AudioBlendContainer l_Blend = new GameObject("Blend").AddComponent<AudioBlendContainer>();
		l_Blend.m_AudioEventGroupList.Add(new AudioBlendContainer.AudioEventGroup());
		l_Blend.m_AudioEventGroupList[0].m_BlendAudioEvents.Add(new AudioBlendContainer.BlendAudioEvent { m_AudioEvent = l_Engine, m_EndPower = 100f });
		l_Blend.Play();
		Assert.True(l_Blend.IsPlaying() && l_Engine.IsPlaying());

		AudioEvent l_Horn = Sound("horn", 5f);
		AudioIncrementalPlay l_Sequence = new GameObject("Sequence").AddComponent<AudioIncrementalPlay>();
		l_Sequence.m_Sequence.Add(new AudioIncrementalPlay.SequenceItem { m_AudioEvent = l_Horn });
		l_Sequence.Play();
		l_Sequence.Mute(true);
		l_Sequence.Mute(false);
		Assert.Equal(1f, l_Horn.m_MySource.volume);

		AudioHandler l_Handler = new GameObject("Handler").AddComponent<AudioHandler>();
		Engine.Step();
		l_Handler.StopAll();
	}

	/// <summary>A UI object under i_Parent at local i_X, given a size.</summary>
	static RectTransform Rect(string i_Name, Transform i_Parent, float i_X, float i_Width)
	{
		RectTransform l_Rect = new GameObject(i_Name).AddComponent<RectTransform>();
		l_Rect.SetParent(i_Parent, false);
		l_Rect.localPosition = new Vector3(i_X, 0f, 0f);
		l_Rect.sizeDelta = new Vector2(i_Width, 100f);
		return l_Rect;
	}

	/// <summary>A paged scroll view away from the world origin, as on a screen-space canvas, rebuilt every frame: a tap keeps its page; emptied, then refilled, it shows its dots again.</summary>
	[Fact]
	public void APagedScrollViewOffTheOriginKeepsItsPageAndItsDots()
	{
		RectTransform l_View = Rect("Scroll", null, 640f, 100f);
		l_View.gameObject.SetActive(false);
		ScrollRect l_Scroll = l_View.gameObject.AddComponent<ScrollRect>();
		l_Scroll.vertical = false;
		l_Scroll.content = Rect("Content", l_View, 0f, 1500f);
		for (int i = 0; i < 3; i++) Rect("Panel", l_Scroll.content, i * 500f - 500f, 100f).gameObject.AddComponent<LayoutElement>();
		ScrollRectHelper l_Helper = l_View.gameObject.AddComponent<ScrollRectHelper>();
		(l_Helper.m_ScrollType, l_Helper.m_RuntimeUpdate) = (ScrollRectHelper.Focus.FastFocus, true);
		l_Helper.m_Dot = Rect("Dot", l_View, 0f, 10f).gameObject;
		l_Helper.m_Dot.AddComponent<Image>();
		l_View.gameObject.SetActive(true);
		Engine.Step();
		l_Helper.SetPanel(1, true);
		l_Helper.OnBeginDrag(null);
		l_Helper.OnEndDrag(null);
		Engine.Advance(1f);
		Assert.Equal(1, l_Helper.CurrentPanel);

		foreach (LayoutElement l_Panel in l_Scroll.content.GetComponentsInChildren<LayoutElement>()) Object.Destroy(l_Panel.gameObject);
		Engine.Advance(0.1f);
		for (int i = 0; i < 2; i++) Rect("Panel", l_Scroll.content, i * 500f, 100f).gameObject.AddComponent<LayoutElement>();
		Engine.Advance(0.1f);
		Assert.Equal(2, l_View.GetComponentsInChildren<Image>().Length);
	}

	/// <summary>The Android build's first scene, started as the player starts it: the device's downloader is refused the licence.</summary>
	[Fact]
	public void TheDownloadSceneAsksForATouchAndStopsAtTheRefusedLicence()
	{
		SceneManager.LoadSceneAsync(SceneID.ID.GooglePlayDownloader.ToString());
		Engine.Advance(1f);
		DownloadScreen l_Screen = Object.FindObjectOfType<DownloadScreen>();
		Assert.Equal("Touch screen to download...", l_Screen.m_DownloadStatusLabel.text);

		InputHost.TouchDown(0, Vector2.zero);
		Engine.Step();
		InputHost.TouchUp(0);
		Engine.Advance(3f);
		Assert.Equal("ERROR: the licence check was refused", l_Screen.m_DownloadStatusLabel.text);
		Assert.Null(LoadingWindow.m_LoadingOperations);
	}

	/// <summary>The device's downloader reports through messages to the manager's object; here the test sends them.</summary>
	[Fact]
	public void TheExpansionDownloadShowsItsProgressAnErrorAndLoadsTheLauncherWhenDone()
	{
		DownloadScreen l_Screen = new GameObject("DownloadScreen").AddComponent<DownloadScreen>();
		l_Screen.m_DownloadSlider = new GameObject("Slider").AddComponent<Image>();
		l_Screen.m_DownloadLabel = new GameObject("Label").AddComponent<Text>();
		l_Screen.m_DownloadStatusLabel = new GameObject("Status").AddComponent<Text>();
		Engine.Step();
		Assert.Equal("Touch screen to download...", l_Screen.m_DownloadStatusLabel.text);

		InputHost.TouchDown(0, Vector2.zero);
		Engine.Step();
		InputHost.TouchUp(0);
		GameObject l_Device = GooglePlayDownloaderManager.Instance.gameObject;
		Assert.True(GooglePlayDownloaderManager.Instance.IsDownloading());

		l_Device.SendMessage("NewState", "DOWNLOADING");
		l_Device.SendMessage("DownloadProgress", "200;50;4000;1.5");
		Assert.Equal(("25.00% (4.00 s)", 0.25f, "DOWNLOADING"), (l_Screen.m_DownloadLabel.text, l_Screen.m_DownloadSlider.fillAmount, l_Screen.m_DownloadStatusLabel.text));
		// On a device whose decimal separator is a comma, the speed is still read as the plugin writes it.
		CultureInfo l_Culture = CultureInfo.CurrentCulture;
		CultureInfo.CurrentCulture = new CultureInfo("fr-FR");
		l_Device.SendMessage("DownloadProgress", "200;100;2000;1.5");
		CultureInfo.CurrentCulture = l_Culture;
		Assert.Equal(0.5f, l_Screen.m_DownloadSlider.fillAmount);

		l_Device.SendMessage("DownloadFinished", "");
		Assert.Equal("ERROR: OBB data is not ready", l_Screen.m_DownloadStatusLabel.text);
		Assert.False(GooglePlayDownloaderManager.Instance.LoadNextLevel());

		l_Device.SendMessage("DownloadProgress", "200;200;0;3");
		l_Device.SendMessage("CanLoadLevel", "");
		Assert.NotNull(LoadingWindow.m_LoadingOperations);
		l_Screen.StartCoroutine(LoadingWindow.m_LoadingOperations());
		LoadingWindow.m_LoadingOperations = null;
		Engine.Step();
		Assert.Equal("ApplicationLauncher", Engine.SceneName);
	}
}
