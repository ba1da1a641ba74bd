/*
 * Tracks the current game state and runs enter and exit callbacks when the state changes through
 * loading. StartLoading runs the exit callbacks of the state being left and takes the target from
 * the loading window. FinishLoading then runs the enter callbacks of the new state and clears the
 * loading flag, so the two are called as a pair in that order. Per-state callbacks live in a
 * dictionary, and one extra delegate hears every state with its enter or exit type. SetState
 * changes the state without running any callback.
 */
using UnityEngine;
using System.Collections.Generic;

public class Gameflow : DRAVATRO.Singleton<Gameflow>
{
    // *** Constants

    public enum GameState
    {
        /// <summary>
        /// GameStart is -1 so that None is 0, the default value; m_PrevState and m_NextState
        /// therefore start as None.
        /// </summary>
        GameStart = -1,
        None,
        MainMenu,
        CircuitPlay,
        CircuitEditor,
        CustomCircuit,
        LevelSelector,
        CommunityCircuit,
        KartShop,
        Restart
    };

    public enum CallbackType
    {
        Enter,
        Exit
    };

    public delegate void Callback();
    public delegate void CallbackAnyState(GameState i_State, CallbackType i_Type);

    public class CallbackInfo
    {
        public Callback m_EnterCallback;
        public Callback m_ExitCallback;

        /// <summary>
        /// The null checks are needed because each delegate field stays null until a callback is
        /// added.
        /// </summary>
        public void Invoke(CallbackType i_Type)
        {
            switch (i_Type)
            {
                case CallbackType.Enter:
                    if (m_EnterCallback != null) m_EnterCallback();
                    break;
                case CallbackType.Exit:
                    if (m_ExitCallback != null) m_ExitCallback();
                    break;
            }
        }

        public void AddCallback(CallbackType i_Type, Callback i_Callback)
        {
            switch (i_Type)
            {
                case CallbackType.Enter:
                    // The += operator builds a multicast delegate, so adding the same callback
                    // twice makes it run twice.
                    m_EnterCallback += i_Callback;
                    break;
                case CallbackType.Exit:
                    m_ExitCallback += i_Callback;
                    break;
            }
        }

        public void RemoveCallback(CallbackType i_Type, Callback i_Callback)
        {
            switch (i_Type)
            {
                case CallbackType.Enter:
                    // The -= operator removes the last matching entry and leaves the delegate
                    // unchanged when there is no match.
                    m_EnterCallback -= i_Callback;
                    break;
                case CallbackType.Exit:
                    m_ExitCallback -= i_Callback;
                    break;
            }
        }
    }

    // *** Attributes

    GameState m_CurrentState = GameState.GameStart;
    GameState m_PrevState;
    GameState m_NextState;

    CallbackAnyState m_CallbackAnyState;
    /// <summary>
    /// Entries are created only on the first RegisterCallback for a state; unregistering for a
    /// state with no entry does nothing.
    /// </summary>
    Dictionary<GameState, CallbackInfo> m_Callbacks = new Dictionary<GameState, CallbackInfo>();

    bool m_IsLoading;

    // *** Get/Set methods

    public GameState CurrentState
    {
        get { return m_CurrentState; }
    }

    public GameState PreviousState
    {
        get { return m_PrevState; }
    }

    public GameState NextState
    {
        get { return m_NextState; }
    }

    public bool IsLoading
    {
        set { m_IsLoading = value; }
        get { return m_IsLoading; }
    }
    

    #region Unity methods

    // Use this for initialization
    void Start () 
    {
    }
    
    #endregion

    #region Public methods

    public void RegisterCallback(GameState i_State, CallbackType i_Type, Callback i_Callback)
    {
        if (m_Callbacks.ContainsKey(i_State) == false)
            m_Callbacks.Add(i_State, new CallbackInfo());

        m_Callbacks[i_State].AddCallback(i_Type, i_Callback);
    }

    public void UnregisterCallback(GameState i_State, CallbackType i_Type, Callback i_Callback)
    {
        if (m_Callbacks.ContainsKey(i_State))
            m_Callbacks[i_State].RemoveCallback(i_Type, i_Callback);
    }

    public void RegisterCallbackAnyState(CallbackAnyState i_Callback)
    {
        m_CallbackAnyState += i_Callback;
    }

    public void UnregisterCallbackAnyState(CallbackAnyState i_Callback)
    {
        m_CallbackAnyState -= i_Callback;
    }

    public void SetState(GameState i_State)
    {
        m_PrevState = m_CurrentState;
        m_CurrentState = i_State;
    }
    
    public void StartLoading()
    {
        m_PrevState = m_CurrentState;

        if (m_Callbacks.ContainsKey(m_PrevState))
            m_Callbacks[m_PrevState].Invoke(CallbackType.Exit);
        if (m_CallbackAnyState != null)
            m_CallbackAnyState(m_PrevState, CallbackType.Exit);

        // CurrentState already reports the target state while loading is in progress, before the
        // enter callbacks run.
        m_CurrentState = DRAVATRO.LoadingWindow.m_NextState;
        m_NextState = DRAVATRO.LoadingWindow.m_NextState;
        m_IsLoading = true;
    }
    
    public void FinishLoading(GameState i_State)
    {
        if (Object.Equals(this, null)) return;
        if (this.m_Callbacks == null) return;
        // Returns early when the singleton no longer exists or is marked destroyed, so no
        // callbacks run on a torn-down object.
        if (DRAVATRO.Singleton<Gameflow>.Exists() == false || DRAVATRO.Singleton<Gameflow>.IsDestroyed())
        {
            return;
        }
        m_CurrentState = i_State;

        if (m_Callbacks.ContainsKey(m_CurrentState) && m_Callbacks[m_CurrentState] != null)
            m_Callbacks[m_CurrentState].Invoke(CallbackType.Enter);
        if (m_CallbackAnyState != null)
            m_CallbackAnyState(m_CurrentState, CallbackType.Enter);

        // NextState goes back to None once the new state has been entered.
        m_NextState = GameState.None;
        m_IsLoading = false;
    }
    #endregion

}
