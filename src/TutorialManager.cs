/*
 * Shows each tutorial popup at most once and saves which ones were shown through SaveGameManager.
 * EnterLevel shows the Start-triggered tutorials for the selected world and level. If any tutorial
 * there is still unshown, it tracks the player kart so Update can fire Piece-triggered tutorials
 * when the piece count reaches their number. Finishing the circuit stops that tracking, and
 * WipeOut and EnterEditor show the Durability and Builder tutorials on demand.
 */
using System;
using System.IO;
using System.Collections.Generic;

using DRAVATRO;
using DRAVATRO.Audio;
using DRAVATRO.Serialization;

using UnityEngine;
using UnityEngine.UI;

public class TutorialManager : Singleton<TutorialManager>
{
    public enum TutorialID
    {
        Control = 0,
        Drift,
        Durability,
        Shocker,
        PolicePeril,
        MagnetPeril,
        Builder,

        /// <summary>
        /// Count is a sentinel, not a tutorial. GetHelpIndex maps it to -1.
        /// </summary>
        Count,
    }

    [Serializable]
    public class TutorialInfo
    {
        public TriggerType m_TriggerType = TriggerType.Start;
        public TutorialID m_TutoID = TutorialID.Control;

        /// <summary>
        /// An entry matches only when both world and level equal the selected ones, so entries left
        /// at -1 do not fire from EnterLevel or Update.
        /// </summary>
        [Tooltip("World when tutorial is activated.\nEnter -1 if it is not triggered by a specific level")]
        public int m_World = -1;
        [Tooltip("Level when tutorial is activated.\nEnter -1 if it is not triggered by a specific level")]
        public int m_Level = -1;
        [Tooltip("Number of pieces till the tutorial trigger, counting from the start.")]
        public int m_PiecesFromStart = -1;



        public enum TriggerType
        {
            Start = 0,
            Piece,
            Other,
        }
    }

    public List<TutorialInfo> m_AllTutorials = null;

    private int m_CurrentWorld;
    private int m_CurrentLevel;
    /// <summary>
    /// Holds TutorialID values cast to int. An ID is added when its popup is shown, not when the
    /// popup is dismissed.
    /// </summary>
    private List<int> m_CompletedTutorials = new List<int>();

    /// <summary>
    /// Starts at -1 so the first Update with an actor checks the current piece count.
    /// </summary>
    private int m_PreviousPieceCount = -1;
    private Circuit.CircuitActor m_Actor = null;

    public override void Awake()
    {
        base.Awake();
    }

	void Start ()
    {
        SaveGameManager.Instance.Register(GetType().ToString(), LoadGame, SaveGame, ResetData);
    }

	void Update ()
    {
        // Work happens only on frames where the piece count changed, and only for Piece entries
        // whose count matches exactly. ShowPopup marks each entry completed, so it fires once.
        if (m_Actor != null && m_PreviousPieceCount != m_Actor.m_PieceCount)
        {
            foreach (var info in m_AllTutorials)
            {
                if (info.m_TriggerType == TutorialInfo.TriggerType.Piece && info.m_PiecesFromStart == m_Actor.m_PieceCount
                && info.m_World == m_CurrentWorld && info.m_Level == m_CurrentLevel && !m_CompletedTutorials.Contains((int)info.m_TutoID))
                {
                    ShowPopup(info.m_TutoID, null);
                }
            }

            m_PreviousPieceCount = m_Actor.m_PieceCount;
        }
    }

    public void EnterLevel(Action i_Callback)
    {
        // Coming from the editor, a custom or community circuit, or game start, no tutorial runs
        // and the callback is invoked at once.
        if (Gameflow.Instance.PreviousState == Gameflow.GameState.CircuitEditor ||
            Gameflow.Instance.PreviousState == Gameflow.GameState.CustomCircuit ||
            Gameflow.Instance.PreviousState == Gameflow.GameState.GameStart ||
            Gameflow.Instance.PreviousState == Gameflow.GameState.CommunityCircuit)
        {
            if (i_Callback != null)
            {
                i_Callback();
            }
            return;
        }

        m_CurrentWorld = ProgressionManager.m_SelectedWorld;
        m_CurrentLevel = ProgressionManager.m_SelectedLevel;

        bool TutoNotCompleted = false;
        bool tutoTriggered = false;
        foreach (var info in m_AllTutorials)
        {
            if (info.m_World == m_CurrentWorld && info.m_Level == m_CurrentLevel)
            {
                // This is evaluated before ShowPopup marks the ID completed, so a tutorial shown
                // now still counts as unfinished and keeps tracking on. Example: with Control as
                // Start and Drift as Piece at 5, Control shows with the callback, and Drift shows
                // later when the piece count hits 5.
                TutoNotCompleted |= !m_CompletedTutorials.Contains((int)info.m_TutoID);

                if (!m_CompletedTutorials.Contains((int)info.m_TutoID) && info.m_TriggerType == TutorialInfo.TriggerType.Start)
                {
                    // Every Start tutorial shown receives the callback. If none is shown, the
                    // callback runs directly below.
                    ShowPopup(info.m_TutoID, i_Callback);
                    tutoTriggered = true;
                }
            }
        }

        if (!tutoTriggered && i_Callback != null)
        {
            i_Callback();
        }

        if (TutoNotCompleted)
        {
            enabled = true;
            m_Actor = CircuitManager.Instance.PlayerKart.Actor;
            // When the circuit finishes, StopTutorial clears the actor and disables this
            // component, which ends the piece checks.
            CircuitManager.Instance.m_CallbackCircuitFinished += StopTutorial;
        }
    }

    void StopTutorial()
    {
        m_Actor = null;
        enabled = false;
    }

    public void WipeOut()
    {
        // Shown at most once, only while in game, and not when arriving from the editor, a custom
        // or community circuit, or game start.
        if (!m_CompletedTutorials.Contains((int)TutorialID.Durability) && CircuitManager.Instance.InGame() &&
          Gameflow.Instance.PreviousState != Gameflow.GameState.CircuitEditor &&
          Gameflow.Instance.PreviousState != Gameflow.GameState.CustomCircuit &&
          Gameflow.Instance.PreviousState != Gameflow.GameState.GameStart &&
          Gameflow.Instance.PreviousState != Gameflow.GameState.CommunityCircuit)
        {
            ShowPopup(TutorialID.Durability, null);
        }
    }

    public void EnterEditor()
    {
        if (!m_CompletedTutorials.Contains((int)TutorialID.Builder))
        {
            ShowPopup(TutorialID.Builder, null);
        }
    }

    void ShowPopup(TutorialID i_ID, Action i_Callback)
    {
        WindowManager.Instance.AddWindow(WindowID.ID.TutorialPopup);
        TutorialPopup popup = (TutorialPopup)WindowManager.Instance.GetWindow(WindowID.ID.TutorialPopup);

        popup.Setup(GetHelpIndex(i_ID), GetTutoWait(i_ID), i_Callback);

        // Because callers check Contains first, each ID is added to this list only once.
        m_CompletedTutorials.Add((int)i_ID);
    }

    int GetHelpIndex(TutorialID i_ID)
    {
        switch (i_ID)
        {
            case TutorialID.Control: return (int)HelpTopic.Topic.ControlInfo;
            case TutorialID.Drift: return (int)HelpTopic.Topic.DriftInfo;
            case TutorialID.Durability: return (int)HelpTopic.Topic.WipeOutInfo;
            case TutorialID.Shocker: return (int)HelpTopic.Topic.ShockPadsInfo;
            case TutorialID.PolicePeril: return (int)HelpTopic.Topic.PolicePursuitInfo;
            case TutorialID.MagnetPeril: return (int)HelpTopic.Topic.MagnetsInfo;
            case TutorialID.Builder: return (int)HelpTopic.Topic.BuilderInfo;

            default: return -1;
        }
    }

    float GetTutoWait(TutorialID i_ID)
    {
        switch (i_ID)
        {
            case TutorialID.Control: return 0.75f;
            case TutorialID.Durability: return 1;
            case TutorialID.Shocker: return 0.75f;
            case TutorialID.Builder: return 0.75f;

            default: return 0;
        }
    }

    public void ResetData()
    {
        m_CompletedTutorials = new List<int>();
    }

    public void SaveGame(BinaryWriter ao_OutputStream)
    {
        // Stored under the type name registered in Start, and LoadGame reads it back with the same
        // serializer type.
        DravatroSerializer<List<int>, int>.Write(ao_OutputStream, m_CompletedTutorials);
    }

    public void LoadGame(BinaryReader ao_InputStream)
    {
        DravatroSerializer<List<int>, int>.Read(ao_InputStream, ref m_CompletedTutorials);
    }
}
