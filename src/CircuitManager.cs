/*
 * Runs a race circuit built from placed track and decor pieces, from scene loading through race
 * setup to the end-of-race result screens. The static LoadCircuit stores the save and level on
 * CircuitLoader and opens the loading window, with SceneLoaded registered as its callback to hand
 * control back to CircuitLoader. LoadCompleted then starts the ConfigureCircuit coroutine. That
 * coroutine orders the valid pieces into a closed loop with SortAsCircuit, spawns a player kart
 * and an AI kart, and wires their lap and damage callbacks. The player's lap callback moves the
 * state to Finish and starts the popup chain ShowPositionFx, ShowItemUnlock, ShowResultPopup. In
 * the editor, the Add and Remove methods keep each piece in at most one of the valid or invalid
 * lists, and IsCircuitPlayable and OnPopupErrorLoad read those lists and the loop check to decide
 * whether play can start.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CircuitManager : DRAVATRO.Singleton<CircuitManager>
{
    /// <summary>
    /// Race phase. InCircuit accepts both Active and Finish, while InGame accepts only Active, so
    /// code gated by InCircuit keeps running after the finish line until the game is paused.
    /// </summary>
    public enum GameState
    {
        NotStarted,
        Countdown,
        Paused,
        Finish,
        Active
    }

    /// <summary>
    /// Invoked at the end of ConfigureCircuit once both karts are wired, and only when the pieces
    /// formed a valid loop.
    /// </summary>
    public System.Action m_CallbackKartLoaded;
    public System.Action m_CallbackCircuitStart = null;
    /// <summary>
    /// Fires on both ways a race ends: the player passing the last lap, or damage reaching zero or
    /// less.
    /// </summary>
    public System.Action m_CallbackCircuitFinished = null;

    public static GalleryWindow.CircuitInfo m_CurrentGalleryCircuit = null;

    public GameState m_CircuitState = GameState.NotStarted;

    /// <summary>
    /// Unity layer indices; each must stay within the 0 to 31 range that Unity supports.
    /// </summary>
    public const int m_LayerKart = 8;
    public const int m_LayerGamePlay = 9;
    public const int m_LayerCircuit = 13;
    public const int m_LayerCircuitSelected = 12;
    public const int m_LayerPeril = 10;
    public const int m_LayerPowerUp = 14;

    [Header("References")]
    public Kart m_KartPrefab = null;
    public Transform m_CircuitRoot = null;
    public Transform m_DecorRoot = null;

    /// <summary>
    /// Player and AI karts stay null until ConfigureCircuit passes its end-of-frame wait, and
    /// remain null if the circuit is not a valid loop.
    /// </summary>
    private Kart m_PlayerKart = null;
    private Kart m_AIKart = null;
    /// <summary>
    /// Built only from a successful SortAsCircuit result; otherwise it stays null.
    /// </summary>
    private Circuit m_Circuit = null;
    private HUDWindow m_CircuitWindow = null;
    private bool m_GamePaused = false;
    public bool m_IsCircuitLoaded = false;

    /// <summary>
    /// Set only by OnCallbackDamage when the reported value reaches zero or less.
    /// </summary>
    private bool m_Lost = false;
    /// <summary>
    /// Read from progression in Start; false when the selected level has no progression entry.
    /// </summary>
    private bool m_LevelCompleted = false;

    /// <summary>
    /// Pieces placed without conflict. SortAsCircuit replaces any entry that has m_PieceChild
    /// entries with its children before ordering.
    /// </summary>
    private List<CircuitPiece> m_CircuitPieces = new List<CircuitPiece>();
    /// <summary>
    /// The race finishes when the player's reported lap exceeds this value, so with 3 the finish
    /// happens on lap 4.
    /// </summary>
    public readonly int m_NbLaps = 3;

    /// <summary>
    /// Filled by PreloadPopup, which runs only when Start sees the CircuitPlay state.
    /// </summary>
    private EndRacePopup m_EndRace_1stPopup = null;
    private EndRacePopup m_EndRace_2ndPopup = null;

    /// <summary>
    /// Pieces placed in conflict. Any entry in either invalid list makes IsCircuitPlayable return
    /// false.
    /// </summary>
    private List<CircuitPiece> m_InvalidCircuitPieces = new List<CircuitPiece>();
    private List<DecorPiece> m_InvalidDecorPieces = new List<DecorPiece>();

    private List<DecorPiece> m_DecorPieces = new List<DecorPiece>();

    public GameState CircuitState
    {
        get { return m_CircuitState; }
        set { m_CircuitState = value; }
    }

    public Kart PlayerKart
    {
        get { return m_PlayerKart; }
    }

    public Kart AIKart
    {
        get { return m_AIKart; }
    }

    public Circuit Circuit
    {
        get { return m_Circuit; }
    }

    public HUDWindow CircuitWindow
    {
        get { return m_CircuitWindow; }
    }

    public List<CircuitPiece> CircuitPieces
    {
        get { return m_CircuitPieces; }
        set { m_CircuitPieces = value; }
    }

    public List<DecorPiece> DecorsPieces
    {
        get { return m_DecorPieces; }
        set { m_DecorPieces = value; }
    }

    public bool isGamePaused
    {
        get { return m_GamePaused; }
        set { m_GamePaused = value; }
    }

    /// <summary>
    /// Both checks return false while paused, whatever the circuit state.
    /// </summary>
    public bool InCircuit()
    {
        return !isGamePaused && (m_CircuitState == GameState.Active || m_CircuitState == GameState.Finish);
    }

    public bool InGame()
    {
        return !isGamePaused && m_CircuitState == GameState.Active;
    }

    public List<CircuitPiece> InvalidCircuitPieces
    {
        get { return m_InvalidCircuitPieces; }
        set { m_InvalidCircuitPieces = value; }
    }

    public List<DecorPiece> InvalidDecorPieces
    {
        get { return m_InvalidDecorPieces; }
        set { m_InvalidDecorPieces = value; }
    }

    public bool Lost
    {
        get { return m_Lost; }
    }

	/// <summary>
	/// Outside the editor, the theme scene from the save replaces i_Scene. m_AddWindowBefore is
	/// based on the raw i_Scene argument, not the resolved scene. For example, a play call with
	/// i_Scene None loads the theme scene and sets m_AddWindowBefore to true.
	/// </summary>
	static public void LoadCircuit(CircuitSave i_Save, LevelData i_Level, Gameflow.GameState i_NextState, DRAVATRO.SceneID.ID i_Scene = DRAVATRO.SceneID.ID.None)
    {
        CircuitLoader.Instance.m_CurrentCircuitData = i_Save;
        CircuitLoader.Instance.m_CurrentLevelData = i_Level;

        DRAVATRO.SceneID.ID scene = i_Scene;
        
        if (i_NextState != Gameflow.GameState.CircuitEditor)
		{
            scene = DRAVATRO.ProgressionManager.Instance.m_ProgressionData.GetThemeScene(i_Save.m_Theme);
		}

        // Track material for CircuitPiece is chosen from the theme before loading starts. This is
        // a different static from the CircuitPieceConstruct materials cleared below.
        CircuitPiece.m_StandardMaterial = DRAVATRO.ProgressionManager.Instance.m_ProgressionData.GetTrackMaterial(i_Save.m_Theme);

        DRAVATRO.LoadingWindow.m_NextScene = scene;
		DRAVATRO.LoadingWindow.m_NextState = i_NextState;
        // SceneLoaded is the step that hands control back to CircuitLoader after the scene change.
        DRAVATRO.LoadingWindow.m_Callback = SceneLoaded;
        DRAVATRO.LoadingWindow.m_NextWindow = (i_NextState == Gameflow.GameState.CircuitEditor) ? DRAVATRO.WindowID.ID.CircuitEditorWindow : DRAVATRO.WindowID.ID.HUDWindow;

        if (i_NextState == Gameflow.GameState.CircuitPlay)
        {
            // In play mode the loading window stays open through loading. ConfigureCircuit closes
            // it once the karts are set up.
            DRAVATRO.LoadingWindow.m_WindowStayOpenWhenDone = true;
        }

        if (i_Scene == DRAVATRO.SceneID.ID.None)
		{
            DRAVATRO.LoadingWindow.m_AddWindowBefore = true;
		}
        else
        {
            DRAVATRO.LoadingWindow.m_AddWindowBefore = false;
        }

        // Clears the construct materials so they are not carried over from the previous circuit.
        ResetStaticMaterial();

		DRAVATRO.Singleton<DRAVATRO.WindowManager>.Instance.AddWindow(DRAVATRO.WindowID.ID.LoadingWindow);
    }

    /// <summary>
    /// The custom-circuit start is used only in the editor state with CircuitLoader's custom flag
    /// set. Every other combination loads the stored circuit data.
    /// </summary>
    static private void SceneLoaded()
    {
        if (Gameflow.Instance.CurrentState != Gameflow.GameState.CircuitEditor || !CircuitLoader.Instance.m_IsCustomCircuit)
        {
            CircuitLoader.Instance.LoadCircuit();
        }
        else
        {
            CircuitLoader.Instance.StartCustomCircuit();
        }
    }

    static public void ResetStaticMaterial()
    {
        CircuitPieceConstruct.m_StandardMaterial = null;
        CircuitPieceConstruct.m_HighlightMaterial = null;
    }

	/// <summary>
	/// Reads per-level progress and looks up the HUD window. In the editor it notifies the
	/// tutorial; in play mode it preloads the end-race popups that ShowPositionFx later activates.
	/// </summary>
	void Start ()
	{
        KartManager.Instance.SelectVehicle(DRAVATRO.ProgressionManager.Instance.CurrentKart);

        DRAVATRO.ProgressionManager.LevelProgression level = DRAVATRO.ProgressionManager.Instance.GetLevel(DRAVATRO.ProgressionManager.m_SelectedWorld, DRAVATRO.ProgressionManager.m_SelectedLevel);

        m_LevelCompleted = (level != null) ? level.m_Completed : false;
        m_Lost = false;

        m_CircuitWindow = DRAVATRO.WindowManager.Instance.GetWindow(DRAVATRO.WindowID.ID.HUDWindow) as HUDWindow;

        ChallengesManager.Instance.ResetUpdatedStatus();

        if (Gameflow.Instance.CurrentState == Gameflow.GameState.CircuitEditor)
        {
            TutorialManager.Instance.EnterEditor();
        }

        if (Gameflow.Instance.CurrentState == Gameflow.GameState.CircuitPlay)
        {
            PreloadPopup();
        }        
	}

    /// <summary>
    /// Both popups are created up front and hidden at once, so ShowPositionFx only has to activate
    /// the right one at the finish.
    /// </summary>
    void PreloadPopup()
    {
        DRAVATRO.WindowManager.Instance.AddWindow(DRAVATRO.WindowID.ID.EndRace_1stPopup);
        DRAVATRO.WindowManager.Instance.AddWindow(DRAVATRO.WindowID.ID.EndRace_2ndPopup);

        m_EndRace_1stPopup = DRAVATRO.WindowManager.Instance.GetWindow(DRAVATRO.WindowID.ID.EndRace_1stPopup) as EndRacePopup;
        m_EndRace_2ndPopup = DRAVATRO.WindowManager.Instance.GetWindow(DRAVATRO.WindowID.ID.EndRace_2ndPopup) as EndRacePopup;
        
        m_EndRace_1stPopup.Activate(false);
        m_EndRace_2ndPopup.Activate(false);
    }

    /// <summary>
    /// Closes the end-race popups before asking Unity to release assets that are no longer
    /// referenced.
    /// </summary>
    public override void OnDestroy()
    {
        base.OnDestroy();

        RemovePreloadPopup();

        Resources.UnloadUnusedAssets();
    }

    /// <summary>
    /// Looks the windows up again instead of using the cleared fields. The null checks cover states
    /// where PreloadPopup never ran.
    /// </summary>
    public void RemovePreloadPopup()
    {
        m_EndRace_1stPopup = null;
        m_EndRace_2ndPopup = null;

        EndRacePopup endracepopup1st = DRAVATRO.WindowManager.Instance.GetWindow(DRAVATRO.WindowID.ID.EndRace_1stPopup) as EndRacePopup;
        EndRacePopup endracepopup2nd = DRAVATRO.WindowManager.Instance.GetWindow(DRAVATRO.WindowID.ID.EndRace_2ndPopup) as EndRacePopup;

        if (endracepopup1st != null)
        {
            endracepopup1st.Close(true);
        }

        if (endracepopup2nd != null)
        {
            endracepopup2nd.Close(true);
        }
    }
    
	/// <summary>
	/// The coroutine runs only until its first wait, so the static flags, the spline shutdown after
	/// 0.1 s and m_IsCircuitLoaded all take effect before the karts exist. Code that checks
	/// m_IsCircuitLoaded must not expect PlayerKart to be set yet.
	/// </summary>
	public void LoadCompleted()
	{
        StartCoroutine(ConfigureCircuit());

        for (int i = 0; i < m_CircuitPieces.Count; ++i)
        {
            m_CircuitPieces[i].SetStatic(true);
        }

        for (int i = 0; i < m_DecorPieces.Count; ++i)
        {
            m_DecorPieces[i].SetStatic(true);
        }

        // Invoke finds the method by its string name, so renaming DeactivateSpline stops this call
        // without a compile error.
        Invoke("DeactivateSpline", 0.1f);

        m_IsCircuitLoaded = true;
    }

    public void DeactivateSpline()
    {
        for (int i = 0; i < m_CircuitPieces.Count; ++i)
        {
            m_CircuitPieces[i].DeactivateSplineComputer();
        }
    }

    /// <summary>
    /// Returns the raw count of start pieces, so 0 and more than 1 can be reported separately.
    /// IsCircuitPlayable rejects only the zero case through this count.
    /// </summary>
    public int ValidateStartPiece(List<CircuitPiece> i_AllPieces)
    {
        int nbStart = 0;

        foreach (CircuitPiece piece in i_AllPieces)
        {
            if (piece.m_IsStart)
            {
                ++nbStart;
            }
        }

        return nbStart;
    }

    /// <summary>
    /// True only when SortAsCircuit returns a closed loop; the sorted list itself is thrown away.
    /// </summary>
    public bool ValidateCircuitComplete()
    {
        List<CircuitPiece> allPiecesCircuit = SortAsCircuit(m_CircuitPieces);

        if (allPiecesCircuit == null)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Waits half a second so the pieces set up in LoadCompleted are in place. If the loop is
    /// invalid, no karts are spawned, but the loading window is still closed.
    /// </summary>
    public IEnumerator ConfigureCircuit()
    {
        yield return new WaitForSeconds(0.5f);

        List<CircuitPiece> allPiecesCircuit = SortAsCircuit(m_CircuitPieces);

        if (allPiecesCircuit != null)
        {
            // The Circuit takes the sorted order, so index 0 is always the start piece.
            m_Circuit = new Circuit(allPiecesCircuit);

            // Needs at least two kart entries: index 0 becomes the player and index 1 the AI.
            KartItem[] kartInfos = KartManager.Instance.GetKarts();
            Kart[] karts = new Kart[2];

            for (int i = 0; i < 2; ++i)
            {
                karts[i] = Instantiate(m_KartPrefab);

                karts[i].SetupVisual(kartInfos[i], KartManager.Instance.GetGoldfish(kartInfos[i]));
                // Both actors start on the start piece, kart i in lane i.
                Circuit.CircuitActor actor = m_Circuit.CreateActor(allPiecesCircuit[0], allPiecesCircuit[0].GetLane(i));

                karts[i].SetupInCircuit(m_Circuit, actor);

                // Only the player kart keeps its child camera, so KartCamera.Instance refers to
                // the player's camera.
                if (i != 0)
                {
                    KartCamera c = karts[i].GetComponentInChildren<KartCamera>();
                    Destroy(c.gameObject);
                }
            }

            // Roles and callbacks are assigned one frame later, after both instantiated karts have
            // started.
            yield return new WaitForEndOfFrame();

            m_PlayerKart = karts[0];
            m_PlayerKart.IsPlayer = true;

            m_PlayerKart.SpeedMultiplier();

            // The player's lap counter reports to OnCallbackLapComplete, and each piece change
            // updates both the camera and the kart.
            m_PlayerKart.Actor.RegisterCallbacks(OnCallbackLapComplete,
						 new System.Action<CircuitPiece>[]
						 {
							KartCamera.Instance.ChangePieceCallback,
							m_PlayerKart.ChangePieceCallback,
						 });

			// Curve boost events drive both the camera effect and the HUD speed effect.
			m_PlayerKart.RegisterCurveBoostCallbacks(new System.Action<float, float, bool>[]
							 {
							 	KartCamera.Instance.BoostFXCallback,
							 	m_CircuitWindow.ShowHudSpeedFx,
							 });

            PlayerDriver player = m_PlayerKart.GetComponent<PlayerDriver>();

			player.RegisterCallbacks(OnCallbackDamage);
			player.Enable(true);

			m_AIKart = karts[1];
            m_AIKart.SpeedMultiplier();

            // The AI has its own lap handler, which only decides whether the player can still
            // finish first.
            m_AIKart.Actor.RegisterCallbacks(OnCallbackAIIncrementLap);

			AIDriver ai = m_AIKart.GetComponent<AIDriver>();

			ai.SetOtherKart(m_PlayerKart);
			ai.Enable(true);

            if (m_CallbackKartLoaded != null)
			{
                m_CallbackKartLoaded();
			}
        }

        // The loading window is closed whether or not the karts were created.
        DRAVATRO.LoadingWindow loadingWindow = DRAVATRO.WindowManager.Instance.GetWindow(DRAVATRO.WindowID.ID.LoadingWindow) as DRAVATRO.LoadingWindow;

        if (loadingWindow != null)
        {
            loadingWindow.Close(false);
        }
    }

    /// <summary>
    /// With m_NbLaps 3: lap 2 plays the lap sound, lap 3 plays the last-lap sound, and lap 4 sets
    /// Finish, logs the result and returns true. After Finish, later laps only update the HUD and
    /// return false.
    /// </summary>
    private bool OnCallbackLapComplete(int i_CurrentLap)
    {

        m_CircuitWindow.ShowLapComplete(i_CurrentLap);

        if (CircuitState != GameState.Finish)
        {
            if (i_CurrentLap > m_NbLaps)
            {

                CircuitState = GameState.Finish;

                ShowPositionFx();

                // World and level indices are zero-based, so world 0, level 2 gives "World 1 Level
                // 3".
                string zone = "World " + (DRAVATRO.ProgressionManager.m_SelectedWorld + 1) + " Level " + (DRAVATRO.ProgressionManager.m_SelectedLevel + 1) ;
               LevelLogger.Add(zone, CircuitWindow.CurrentTime, m_PlayerKart.GetComponent<PlayerDriver>().HitPoint);

                GAManager.Instance.LogEvent("Milestone", "End Race", "Level Completed", (long)(CircuitWindow.CurrentTime));

                if (m_CallbackCircuitFinished != null)
                {
                    m_CallbackCircuitFinished();
                }

                return true;
            }
            else if (i_CurrentLap == m_NbLaps)
            {
                DRAVATRO.Audio.AudioManager.Instance.m_RaceAudioHandler.Play(DRAVATRO.Audio.AudioID_Global.fx_lap_last);
            }
            else
            {
                DRAVATRO.Audio.AudioManager.Instance.m_RaceAudioHandler.Play(DRAVATRO.Audio.AudioID_Global.fx_lap_completed);
            }
        }

        return false;
    }

    /// <summary>
    /// FirstPosition stays true unless the AI crossed its final lap first. Each popup's close
    /// callback continues the chain into ShowItemUnlock.
    /// </summary>
    void ShowPositionFx()
    {
       DRAVATRO.Audio.AudioManager.Instance.m_RaceAudioHandler.Play(DRAVATRO.Audio.AudioID_Global.fx_finishline);

       if (m_CircuitWindow.FirstPosition)
        {
            m_EndRace_1stPopup.Activate(true);
            EndRacePopup endracepopup = DRAVATRO.WindowManager.Instance.GetWindow(DRAVATRO.WindowID.ID.EndRace_1stPopup) as EndRacePopup;
            endracepopup.m_CloseCallback += ShowItemUnlock;

            DRAVATRO.Audio.AudioManager.Instance.m_RaceAudioHandler.PlayMusic(DRAVATRO.Audio.AudioID_Global.mus_result_success_loop);
        }
        else
        {
            m_EndRace_2ndPopup.Activate(true);
            EndRacePopup endracepopup = DRAVATRO.WindowManager.Instance.GetWindow(DRAVATRO.WindowID.ID.EndRace_2ndPopup) as EndRacePopup;
            endracepopup.m_CloseCallback += ShowItemUnlock;

            DRAVATRO.Audio.AudioManager.Instance.m_RaceAudioHandler.PlayMusic(DRAVATRO.Audio.AudioID_Global.mus_result_2ndposition_loop);
        }
    }

	/// <summary>
	/// Only level-based runs can grant rewards. newItemUnlocked is true if any reward item is not
	/// yet unlocked. In that case the result popup waits until the unlock popup closes; in every
	/// other case it opens straight away.
	/// </summary>
	private void ShowItemUnlock()
	{
        bool itemUnlockPopup = false;

        if (Gameflow.Instance.PreviousState == Gameflow.GameState.LevelSelector
            || Gameflow.Instance.PreviousState == Gameflow.GameState.CircuitPlay
            || Gameflow.Instance.PreviousState == Gameflow.GameState.Restart)
        {
            List<CircuitPieceItem> itemUnlocked = LevelRewardManager.Instance.GetLevelReward(DRAVATRO.ProgressionManager.m_SelectedWorld, DRAVATRO.ProgressionManager.m_SelectedLevel);

            if (itemUnlocked != null)
            {
                bool newItemUnlocked = false;

                foreach (CircuitPieceItem item in itemUnlocked)
                {
                    newItemUnlocked |= !DRAVATRO.ProgressionManager.Instance.IsCircuitPieceUnlocked(item.m_UniqueID);
                }

                if (newItemUnlocked)
                {
                    itemUnlockPopup = true;

                    ItemUnlockedPopup.m_CircuitPieceInfo = itemUnlocked;

                    DRAVATRO.WindowManager.Instance.AddWindow(DRAVATRO.WindowID.ID.ItemUnlockedPopup);
                    ItemUnlockedPopup popup = DRAVATRO.WindowManager.Instance.GetWindow(DRAVATRO.WindowID.ID.ItemUnlockedPopup) as ItemUnlockedPopup;
                    popup.m_CloseCallback += ShowResultPopup;
                }
            }
        }

        if (!itemUnlockPopup)
        {
            ShowResultPopup();
        }
	}

    /// <summary>
    /// Picks the result popup from the state the game came from. Previous states not listed here
    /// open no result popup.
    /// </summary>
    private void ShowResultPopup()
    {
        if (Gameflow.Instance.PreviousState == Gameflow.GameState.CircuitEditor
        || Gameflow.Instance.PreviousState == Gameflow.GameState.CustomCircuit
		|| Gameflow.Instance.PreviousState == Gameflow.GameState.GameStart)
		{
            DRAVATRO.WindowManager.Instance.AddWindow(DRAVATRO.WindowID.ID.ResultCustomPopup);
        }
        else if (Gameflow.Instance.PreviousState == Gameflow.GameState.LevelSelector
        || Gameflow.Instance.PreviousState == Gameflow.GameState.CircuitPlay
        || Gameflow.Instance.PreviousState == Gameflow.GameState.Restart)
        {
            DRAVATRO.WindowManager.Instance.AddWindow(DRAVATRO.WindowID.ID.ResultLevelPopup);
        }
        else if (Gameflow.Instance.PreviousState == Gameflow.GameState.CommunityCircuit)
        {
            DRAVATRO.WindowManager.Instance.AddWindow(DRAVATRO.WindowID.ID.ResultGalleryPopup);
        }
	}

    /// <summary>
    /// Every hit updates the HUD and plays a sound. A value of zero or less ends the race as lost
    /// and shows the same result popup choice as ShowResultPopup, but with the fail music.
    /// </summary>
    private void OnCallbackDamage(int i_damage)
    {
        m_CircuitWindow.ShowDamage(i_damage);
        DRAVATRO.Audio.AudioManager.Instance.m_RaceAudioHandler.Play(DRAVATRO.Audio.AudioID_Global.fx_durabilitypoint_lost);

        if (i_damage <= 0)
        {
            m_Lost = true;
            CircuitState = GameState.Finish;

            if (Gameflow.Instance.PreviousState == Gameflow.GameState.CircuitEditor
            || Gameflow.Instance.PreviousState == Gameflow.GameState.CustomCircuit
            || Gameflow.Instance.PreviousState == Gameflow.GameState.GameStart)
            {
                DRAVATRO.WindowManager.Instance.AddWindow(DRAVATRO.WindowID.ID.ResultCustomPopup);
            }
            else if (Gameflow.Instance.PreviousState == Gameflow.GameState.LevelSelector
            || Gameflow.Instance.PreviousState == Gameflow.GameState.CircuitPlay
            || Gameflow.Instance.PreviousState == Gameflow.GameState.Restart)
            {
                DRAVATRO.WindowManager.Instance.AddWindow(DRAVATRO.WindowID.ID.ResultLevelPopup);
            }
            else if (Gameflow.Instance.PreviousState == Gameflow.GameState.CommunityCircuit)
            {
                DRAVATRO.WindowManager.Instance.AddWindow(DRAVATRO.WindowID.ID.ResultGalleryPopup);
            }

            if (m_CallbackCircuitFinished != null)
            {
                m_CallbackCircuitFinished();
            }

            DRAVATRO.Audio.AudioManager.Instance.m_RaceAudioHandler.PlayMusic(DRAVATRO.Audio.AudioID_Global.mus_result_fail_loop);
        }
    }

    /// <summary>
    /// If the AI passes the final lap before the player finishes, the player is marked as not
    /// first; ShowPositionFx reads that flag. Always returns false.
    /// </summary>
    private bool OnCallbackAIIncrementLap(int i_Lap)
	{
        if (i_Lap > m_NbLaps && CircuitState != GameState.Finish)
		{
            m_CircuitWindow.FirstPosition = false;
		}
  
        return false;
    }

    /// <summary>
    /// Flattens the pieces, replacing any piece that has children with those children. It then
    /// walks a chain from the start piece, each time taking the first remaining piece connected to
    /// the current one with orientation checked. The walk stops at the first gap, and leftover
    /// pieces do not cause a failure. For example, start, A, B, C forming a square returns those
    /// four; a closed loop of three returns null.
    /// </summary>
    private List<CircuitPiece> SortAsCircuit(List<CircuitPiece> i_AllPieces)
    {
        CircuitPiece startPiece = FindStartingPiece(i_AllPieces);

        if (startPiece == null)
        {
            return null;
        }

        List<CircuitPiece> sorted = new List<CircuitPiece>();
        List<CircuitPiece> pieces = new List<CircuitPiece>();

        for (int i = 0; i < i_AllPieces.Count; ++i)
        {
            if (i_AllPieces[i].m_PieceChild.Count > 0)
            {
                for (int j = 0; j < i_AllPieces[i].m_PieceChild.Count; ++j)
                {
                    pieces.Add(i_AllPieces[i].m_PieceChild[j]);
                }
            }
            else
            {
                pieces.Add(i_AllPieces[i]);
            }
        }
        
        // Start goes first in the result; removing it stops the walk from choosing it as a next
        // piece.
        pieces.Remove(startPiece);
        sorted.Add(startPiece);

        CircuitPiece currentPiece = startPiece;
        CircuitPiece nextPiece = null;

        while (pieces.Count > 0)
        {
            nextPiece = PieceConnected(currentPiece, pieces, true);

            if (nextPiece != null)
            {
                sorted.Add(nextPiece);
                pieces.Remove(nextPiece);
            }
            else
            {
                break;
            }

            currentPiece = nextPiece;
        }

        // last piece

        if (CircuitPiece.AreConnected(currentPiece, startPiece, false) && sorted.Count >= 4)
        {
            // Reached only when the last piece links back to the start with orientation ignored
            // and the chain has at least four entries.
            return sorted;
        }

        return null;
    }

    /// <summary>
    /// With several start pieces, list order decides which one is used.
    /// </summary>
    private CircuitPiece FindStartingPiece(List<CircuitPiece> i_AllPieces)
    {
        foreach (CircuitPiece piece in i_AllPieces)
        {
            if (piece.m_IsStart)
            {
                return piece;
            }
        }

        return null;
    }

    /// <summary>
    /// Returns the first match in list order, or null if nothing connects.
    /// </summary>
    private CircuitPiece PieceConnected(CircuitPiece i_Piece, List<CircuitPiece> i_Pieces, bool i_CheckOrientation)
    {
        foreach (CircuitPiece p in i_Pieces)
        {
            if (CircuitPiece.AreConnected(i_Piece, p, i_CheckOrientation))
            {
                return p;
            }
        }

        return null;
    }

    /// <summary>
    /// Moves the piece between the valid and invalid lists without duplicating it. It then parents
    /// the piece under the circuit root with unit local scale and notifies the loader with true for
    /// track.
    /// </summary>
    public void AddCircuitPiece(CircuitPiece i_CircuitPiece, bool i_valid = true)
    {
        if (i_valid)
        {
            if (!m_CircuitPieces.Contains(i_CircuitPiece))
            {
                m_CircuitPieces.Add(i_CircuitPiece);
            }
            if (m_InvalidCircuitPieces.Contains(i_CircuitPiece))
            {
                m_InvalidCircuitPieces.Remove(i_CircuitPiece);
            }
        }
        else
        {
            if (!m_InvalidCircuitPieces.Contains(i_CircuitPiece))
            {
                m_InvalidCircuitPieces.Add(i_CircuitPiece);
            }
            if (m_CircuitPieces.Contains(i_CircuitPiece))
            {
                m_CircuitPieces.Remove(i_CircuitPiece);
            }
        }

        i_CircuitPiece.transform.SetParent(m_CircuitRoot);
        i_CircuitPiece.transform.localScale = Vector3.one;

        CircuitLoader.Instance.MovePiece(true);
    }

    /// <summary>
    /// Same list handling as AddCircuitPiece, but for decor, under the decor root, with false
    /// passed to the loader.
    /// </summary>
    public void AddDecorPiece(DecorPiece i_DecorPiece, bool i_valid = true)
    {
        if (i_valid)
        {
            if (!m_DecorPieces.Contains(i_DecorPiece))
            {
                m_DecorPieces.Add(i_DecorPiece);
            }
            if (m_InvalidDecorPieces.Contains(i_DecorPiece))
            {
                m_InvalidDecorPieces.Remove(i_DecorPiece);
            }
        }
        else
        {
            if (!m_InvalidDecorPieces.Contains(i_DecorPiece))
            {
                m_InvalidDecorPieces.Add(i_DecorPiece);
            }
            if (m_DecorPieces.Contains(i_DecorPiece))
            {
                m_DecorPieces.Remove(i_DecorPiece);
            }
        }

        i_DecorPiece.transform.SetParent(m_DecorRoot);
        i_DecorPiece.transform.localScale = Vector3.one;

        CircuitLoader.Instance.MovePiece(false);
    }

    /// <summary>
    /// Only removes the piece from the lists and notifies the loader; the object is neither
    /// destroyed nor reparented.
    /// </summary>
    public void RemoveCircuitPiece(CircuitPiece i_CircuitPiece)
    {
        if (m_CircuitPieces.Contains(i_CircuitPiece))
        {
            m_CircuitPieces.Remove(i_CircuitPiece);
        }
        if (m_InvalidCircuitPieces.Contains(i_CircuitPiece))
        {
            m_InvalidCircuitPieces.Remove(i_CircuitPiece);
        }

        CircuitLoader.Instance.MovePiece(true);
    }

    public void RemoveDecorPiece(DecorPiece i_DecorPiece)
    {
        if (m_DecorPieces.Contains(i_DecorPiece))
        {
            m_DecorPieces.Remove(i_DecorPiece);
        }
        if (m_InvalidDecorPieces.Contains(i_DecorPiece))
        {
            m_InvalidDecorPieces.Remove(i_DecorPiece);
        }

        CircuitLoader.Instance.MovePiece(false);
    }

	/// <summary>
	/// Returns the base piece's cells plus all cells of every other piece, valid or invalid, with a
	/// cell one step away in x or z at the same y. For example, base cell (2,0,3) pulls in a piece
	/// holding (3,0,3) but not (3,1,3) or the diagonal (3,0,4). The result is empty when the base
	/// has no construct.
	/// </summary>
	public List<Cell> GetCircuitPieceCellUsedNeighbors(CircuitPiece i_BasePiece)
	{
        List<CircuitPiece> circuitNeighbors = new List<CircuitPiece>();
        List<Cell> cellUsedNeighbors = new List<Cell>();

        if (i_BasePiece.m_PieceConstruct != null)
        {
            List<Cell> cellUsedBase = i_BasePiece.m_PieceConstruct.CellUsed;
            cellUsedNeighbors.AddRange(cellUsedBase);

            List<CircuitPiece> allCircuitPiece = new List<CircuitPiece>();
            allCircuitPiece.AddRange(m_CircuitPieces);
            allCircuitPiece.AddRange(m_InvalidCircuitPieces);
            allCircuitPiece.Remove(i_BasePiece);

            for (int i = 0; i < cellUsedBase.Count; ++i)
            {
                for (int j = 0; j < allCircuitPiece.Count; ++j)
                {
                    List<Cell> cellUsed = allCircuitPiece[j].m_PieceConstruct.CellUsed;

                    for (int k = 0; k < cellUsed.Count; ++k)
                    {
                        if (Mathf.Abs(cellUsedBase[i].x - cellUsed[k].x) + Mathf.Abs(cellUsedBase[i].z - cellUsed[k].z) == 1)
                        {
                            if (cellUsedBase[i].y - cellUsed[k].y == 0)
                            {
                                // Setting k to the count ends the inner scan after the first
                                // adjacent cell. The Contains check stops a neighbour's cells
                                // being added again from another base cell.
                                k = cellUsed.Count;

                                if (!circuitNeighbors.Contains(allCircuitPiece[j]))
                                {
                                    circuitNeighbors.Add(allCircuitPiece[j]);
                                    cellUsedNeighbors.AddRange(cellUsed);
                                }
                            }
                        }
                    }
                }
            }
        }

        return cellUsedNeighbors;
    }

    /// <summary>
    /// Stepping back one index after a true result stops the loop from skipping the next entry when
    /// a piece has left the invalid list, as AddCircuitPiece with i_valid true does.
    /// </summary>
    public void CheckInvalidHavePlace()
    {
        for(int i = 0; i < m_InvalidCircuitPieces.Count; i++)
        {
            PieceConstruct pieceConstruct = m_InvalidCircuitPieces[i].GetComponent<PieceConstruct>();

            if(pieceConstruct != null)
            {
                if(pieceConstruct.CheckIfValidNow())
                {
                    i--;
                }
            }
        }

        for (int i = 0; i < m_InvalidDecorPieces.Count; i++)
        {
            PieceConstruct pieceConstruct = m_InvalidDecorPieces[i].GetComponent<PieceConstruct>();

            if (pieceConstruct != null)
            {
                if (pieceConstruct.CheckIfValidNow())
                {
                    i--;
                }
            }
        }
    }

    /// <summary>
    /// Each loop reads index 0 until its list is empty, so the loop ends only if the entry leaves
    /// the list during the iteration. Unity defers Destroy to the end of the frame, so that removal
    /// has to happen through RemovePieceAtTile or something it calls.
    /// </summary>
    public void DestroyAllPieces()
    {
        GridController.Instance.HideHighlight();

        if(CircuitPieceHud.Exists())
        {
            CircuitPieceHud.Instance.HideHud(true, false);
        }

        while(m_CircuitPieces.Count > 0)
        {
            CircuitPiece circuitPiece = m_CircuitPieces[0];
            CircuitPieceConstruct construct = circuitPiece.GetComponent<CircuitPieceConstruct>();

            if (construct != null)
            {
                construct.RemovePieceAtTile(false);
            }

            Destroy(circuitPiece.gameObject);
        }

        while (m_InvalidCircuitPieces.Count > 0)
        {
            CircuitPiece circuitPiece = m_InvalidCircuitPieces[0];
            CircuitPieceConstruct construct = circuitPiece.GetComponent<CircuitPieceConstruct>();

            if (construct != null)
            {
                construct.RemovePieceAtTile(false);
            }

            Destroy(circuitPiece.gameObject);
        }

        while (m_DecorPieces.Count > 0)
        {
            DecorPiece decorPiece = m_DecorPieces[0];
            DecorPieceConstruct construct = decorPiece.GetComponent<DecorPieceConstruct>();

            if (construct != null)
            {
                construct.RemovePieceAtTile(false);
            }

            Destroy(decorPiece.gameObject);
        }

        while (m_InvalidDecorPieces.Count > 0)
        {
            DecorPiece decorPiece = m_InvalidDecorPieces[0];
            DecorPieceConstruct construct = decorPiece.GetComponent<DecorPieceConstruct>();

            if (construct != null)
            {
                construct.RemovePieceAtTile(false);
            }

            Destroy(decorPiece.gameObject);
        }
    }

    /// <summary>
    /// Checks run in a fixed order: invalid track, invalid decor, no start piece, no closed loop.
    /// Only the first failure shows the popup, and that popup lists every problem.
    /// </summary>
    public bool IsCircuitPlayable(bool i_ShowError)
    {
        bool isPlayable = true;

        int nbStart = CircuitManager.Instance.ValidateStartPiece(CircuitPieces);

        if (m_InvalidCircuitPieces.Count > 0)
        {
            isPlayable = false;
            if (i_ShowError)
            {
                ShowErrorPopup();
            }
        }
        else if (m_InvalidDecorPieces.Count > 0)
        {
            isPlayable = false;
            if (i_ShowError)
            {
                ShowErrorPopup();
            }
        }
        else if (nbStart == 0)
        {
            isPlayable = false;
            if (i_ShowError)
            {
                ShowErrorPopup();
            }
        }
        else if (!ValidateCircuitComplete())
        {
            isPlayable = false;
            if (i_ShowError)
            {
                ShowErrorPopup();
            }
        }

        return isPlayable;
    }

    /// <summary>
    /// Orientation is ignored, and only valid circuit pieces are searched.
    /// </summary>
    public bool IsPieceConnected(BasePiece i_Piece)
    {
        CircuitPiece piece = PieceConnected(i_Piece as CircuitPiece, CircuitPieces, false);

        if (piece != null)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// The message text is filled in by OnPopupErrorLoad once the popup has loaded.
    /// </summary>
    private void ShowErrorPopup()
    {
        CircuitErrorPopup.LoadPopup(OnPopupErrorLoad);
    }

    /// <summary>
    /// Collects every problem, one per line, and can add the conflict line twice if both invalid
    /// lists have entries. With no start piece, SortAsCircuit fails as well, so both the need-start
    /// line and the not-a-loop line appear.
    /// </summary>
    public void OnPopupErrorLoad(CircuitErrorPopup i_Popup)
    {
        string strErrors = string.Empty;

        int nbStart = CircuitManager.Instance.ValidateStartPiece(CircuitPieces);

        if (m_InvalidCircuitPieces.Count > 0)
        {
            strErrors += DRAVATRO.LocalizationManager.Instance.GetString(LocID.id_CircuitErrorPopup_ErrorConflicts) + "\n";
        }
        if (m_InvalidDecorPieces.Count > 0)
        {
            strErrors += DRAVATRO.LocalizationManager.Instance.GetString(LocID.id_CircuitErrorPopup_ErrorConflicts) + "\n";
        }
        if (nbStart == 0)
        {
            strErrors += DRAVATRO.LocalizationManager.Instance.GetString(LocID.id_CircuitErrorPopup_ErrorNeedStart) + "\n";
        }
        if (nbStart > 1)
        {
            strErrors += DRAVATRO.LocalizationManager.Instance.GetString(LocID.id_CircuitErrorPopup_ErrorToManyStart) + "\n";
        }
        if (!ValidateCircuitComplete())
        {
            strErrors += DRAVATRO.LocalizationManager.Instance.GetString(LocID.id_CircuitErrorPopup_ErrorNotLoop) + "\n";
        }

        i_Popup.SetError(strErrors);
    }
}
