using System.Collections;
using System.Globalization;
using DRAVATRO.Audio;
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
