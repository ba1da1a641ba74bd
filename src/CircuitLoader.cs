/*
 * Keeps a fixed set of custom circuit save slots and rebuilds or captures a circuit scene from a
 * CircuitSave. Start registers load, save and reset callbacks with SaveGameManager under one key,
 * so m_CustomList is filled by LoadGameCustom or ResetDataCustom and written out by SaveGameCustom
 * whenever WriteSaveGame is called with that key. LoadCircuitData clears pieces, decor, power-ups
 * and the selected piece, then recreates everything from the given save. SaveCircuitData goes the
 * other way, collecting valid and invalid pieces and decor from CircuitManager into
 * m_CurrentCircuitData. StartCustomCircuit expects m_CurrentCircuitData to be set before it is
 * called.
 */
using UnityEngine;
using DRAVATRO;
using System.Collections.Generic;
using System.IO;

public class CircuitLoader : Singleton<CircuitLoader>
{
    /// <summary>
    /// Number of empty slots ResetDataCustom creates; LoadGameCustom does not use it, so a loaded
    /// list keeps whatever count was stored.
    /// </summary>
    public static int m_CustomSaveCount = 5;
    /// <summary>
    /// The same key is used to register with SaveGameManager and in every WriteSaveGame call here,
    /// so the two must stay equal.
    /// </summary>
    public static string m_CustomSaveName = "CustomSave";

    public List<CircuitSave> m_CustomList;

    /// <summary>
    /// The circuit being edited or played: LoadCircuitData assigns it and SaveCircuitData
    /// overwrites its piece lists and completion time.
    /// </summary>
    public CircuitSave m_CurrentCircuitData;
    /// <summary>
    /// Holds power-up placements: StartCustomCircuit replaces it, LoadPowerUp spawns from it and
    /// GetPowerUpList refills it from the scene.
    /// </summary>
    public LevelData m_CurrentLevelData;

    /// <summary>
    /// False while LoadCircuitData rebuilds the scene; MovePiece does nothing until this is true.
    /// </summary>
    public bool m_IsCircuitLoaded;

    /// <summary>
    /// In SaveCircuitData it chooses between writing the save file and capturing power-ups;
    /// MovePiece also checks it before clearing the completion time.
    /// </summary>
    public bool m_IsCustomCircuit = true;

    public string m_CircuitPath = string.Empty;

    void Start()
    {
        // Register CircuitLoader
        SaveGameManager.Instance.Register(m_CustomSaveName, LoadGameCustom, SaveGameCustom, ResetDataCustom);
        
        // Tag has custom circuit true
        m_IsCustomCircuit = true;
    }

    public void LoadCircuit()
    {
        if (m_CurrentCircuitData != null)
        {
            LoadCircuitData(m_CurrentCircuitData);
        }
    }

    public void StartCustomCircuit()
    {
        m_CurrentLevelData = null;

        m_IsCustomCircuit = true;
        DestroyAllPowerUp();

        // A fresh level data is created before LoadCircuitData, so the LoadPowerUp call inside it
        // reads this instance rather than an earlier level's.
        m_CurrentLevelData = ScriptableObject.CreateInstance<LevelData>();
        LoadCircuitData(m_CurrentCircuitData);

        // An empty circuit gets one "Start_Classic" piece placed at the cell holding world origin;
        // it only enters the save data on the next SaveCircuitData.
        if(m_CurrentCircuitData.m_CircuitPieceList.Count == 0)
        {
            CircuitPieceItem circuitItem = DataManager.Instance.m_CircuitPieceData.GetCircuitPiece("Start_Classic");
            GameObject startPiece = circuitItem.m_Prefab.Instantiate<GameObject>();
            startPiece.name = circuitItem.m_UniqueID;

            PieceConstruct pieceConstruct = startPiece.GetComponent<PieceConstruct>();

            // Get my piece base
            List<BasePiece> pieceBase = new List<BasePiece>();
            pieceBase.Add(pieceConstruct.m_Piece);

            // Config shadow floor
            GridController.Instance.AddShadowFloor(pieceBase);

            // Get cell near center
            Cell cell = GridController.Instance.WorldPosToCell(Vector3.zero);
            // Moving then FinishMoving places the piece at that cell and completes the placement,
            // as a finished drag would.
            pieceConstruct.Moving(cell);
            pieceConstruct.FinishMoving();

            CircuitPieceHud.Instance.HideHud(true, false);
        }
    }

    private void LoadPowerUp()
    {
        if(m_CurrentLevelData != null)
        {
            // Each entry's prefab is looked up by power-up name; the spawned object is named after
            // it and keeps its save record.
            for(int i = 0; i < m_CurrentLevelData.m_PowerUpList.Count; i++)
            {
                PowerUpSave powerUpSave = m_CurrentLevelData.m_PowerUpList[i];
                ResourcesAsset prefab = DataManager.Instance.m_PowerUpData.GetPowerUpPrefab(powerUpSave.m_PowerUpName);

                GameObject newPowerUp = prefab.Instantiate<GameObject>();
                newPowerUp.name = powerUpSave.m_PowerUpName;

                PowerUp powerUp = newPowerUp.GetComponent<PowerUp>();
                powerUp.m_Data = powerUpSave;

                powerUp.transform.SetParent(CircuitManager.Instance.m_DecorRoot);
                powerUp.transform.position = powerUpSave.m_Position;
                // Position is set in world space, but rotation is local Euler angles relative to
                // m_DecorRoot.
                powerUp.transform.localEulerAngles = powerUpSave.m_Rotation;
            }
        }
    }

    private void GetPowerUpList()
    {
        if (m_CurrentLevelData != null)
        {
            PowerUp[] powerUpActives = FindObjectsOfType<PowerUp>();

            // The list is replaced rather than appended to, so it ends up matching exactly the
            // power-ups found in the scene.
            m_CurrentLevelData.m_PowerUpList = new List<PowerUpSave>();

            for (int i = 0; i < powerUpActives.Length; i++)
            {
                m_CurrentLevelData.m_PowerUpList.Add(powerUpActives[i].GetPowerUpSave());
            }
        }
    }

    private void DestroyAllPowerUp()
    {
        PowerUp[] powerUpActives = FindObjectsOfType<PowerUp>();

        for (int i = 0; i < powerUpActives.Length; i++)
        {
            // DestroyImmediate removes power-ups at once, so a following FindObjectsOfType or a
            // reload in the same frame does not still find them.
            DestroyImmediate(powerUpActives[i].gameObject);
        }
    }

    #region Create New Circuit

    /// <summary>
    /// With an argument, the first slot equal to it is replaced by an empty save; setting i to
    /// Count ends the loop. Without one, the current circuit and the scene are cleared. In both
    /// cases the save is written.
    /// </summary>
    public void ResetCircuitData(CircuitSave i_CircuitData = null)
    {
        if(i_CircuitData != null)
        {
            for(int i = 0; i < m_CustomList.Count; i++)
            {
                if (m_CustomList[i] == i_CircuitData)
                {
                    m_CustomList[i] = new CircuitSave();
                    i = m_CustomList.Count;
                }
            }
        }
        else
        {   
            m_CurrentCircuitData = new CircuitSave();

            // The scene is only cleared where both managers exist; the data reset above happens
            // regardless.
            if (CircuitManager.Exists() && GridController.Exists())
            {
                // Remove all previus pieces
                CircuitManager.Instance.DestroyAllPieces();
                GridController.Instance.RecreateTrack();
                CircuitManager.Instance.CircuitPieces = new List<CircuitPiece>();
            }
        }
        
        SaveGameManager.Instance.WriteSaveGame(m_CustomSaveName);
    }

    #endregion

    #region Editor custom circuits scene
    public void LoadCircuitData(CircuitSave i_CircuitData)
    {
        if (CircuitManager.Exists() && GridController.Exists())
        {
            // Remove all previus pieces
            m_IsCircuitLoaded = false;
            DestroyAllPowerUp();

            // The selected piece is deactivated and both static references are cleared, so nothing
            // still points at pieces destroyed just below.
            if (PieceConstruct.m_PieceConstructActive != null)
            {
                PieceConstruct.m_PieceConstructActive.SetPieceActive(false);
            }
            PieceConstruct.m_PieceConstructActive = null;
            PieceConstruct.m_MouseDownPiece = null;

            CircuitManager.Instance.DestroyAllPieces();
            GridController.Instance.RecreateTrack();
            CircuitManager.Instance.CircuitPieces = new List<CircuitPiece>();
            // The invalid lists are reset too, because SaveCircuitData saves them along with the
            // valid ones.
            CircuitManager.Instance.InvalidCircuitPieces = new List<CircuitPiece>();

            CircuitManager.Instance.DecorsPieces = new List<DecorPiece>();
            CircuitManager.Instance.InvalidDecorPieces = new List<DecorPiece>();

            // Create pieces
            foreach (PieceSave pieceSave in i_CircuitData.m_CircuitPieceList)
            {
                CircuitPiece.CreatePiece(pieceSave);
            }

            // Create decor
            foreach (PieceSave pieceSave in i_CircuitData.m_DecorPieceList)
            {
                DecorPiece.CreateDecor(pieceSave);
            }

            // Power-ups come from m_CurrentLevelData, not from i_CircuitData.
            LoadPowerUp();

            m_CurrentCircuitData = i_CircuitData;

            // LoadCompleted is skipped in the editor, game-start and custom-circuit states.
            if (Gameflow.Instance.CurrentState != Gameflow.GameState.CircuitEditor 
                && Gameflow.Instance.CurrentState != Gameflow.GameState.GameStart 
                && Gameflow.Instance.CurrentState != Gameflow.GameState.CustomCircuit)
            {
                CircuitManager.Instance.LoadCompleted();
            }

            // Update ui slider
            CircuitEditorWindow editorWindow = WindowManager.Instance.GetWindow(WindowID.ID.CircuitEditorWindow) as CircuitEditorWindow;

            if(editorWindow != null)
            {
               editorWindow.InitCircuitData(i_CircuitData); 
            }

            m_IsCircuitLoaded = true;
        }
    }
    #endregion

    #region Save circuit data

    /// <summary>
    /// A time of 0 means none was given. A time replaces the stored one if it is lower or nothing
    /// is stored yet: stored 42.5 with 40 gives 40, with 45 keeps 42.5, and stored 0 with 45 gives
    /// 45.
    /// </summary>
    public void SaveCircuitData(float i_TimeCompletion = 0f)
    {
        if (m_CurrentCircuitData != null)
        {
            // Save time completion
            if(i_TimeCompletion != 0f)
            {
                if(i_TimeCompletion < m_CurrentCircuitData.m_TimeCompletion || m_CurrentCircuitData.m_TimeCompletion == 0f)
                {
                    m_CurrentCircuitData.m_TimeCompletion = i_TimeCompletion;
                }
            }

            m_CurrentCircuitData.m_Playable = CircuitManager.Instance.IsCircuitPlayable(false);

            // Clear building floors list
            m_CurrentCircuitData.m_CircuitPieceList = new List<PieceSave>();
            m_CurrentCircuitData.m_DecorPieceList = new List<PieceSave>();

            // Add all piece on the board              
            foreach (CircuitPiece circuitPiece in CircuitManager.Instance.CircuitPieces)
            {
                m_CurrentCircuitData.m_CircuitPieceList.Add(circuitPiece.GetCircuitSave());
            }

            // Add all piece out of limit
            foreach (CircuitPiece circuitPiece in CircuitManager.Instance.InvalidCircuitPieces)
            {
                m_CurrentCircuitData.m_CircuitPieceList.Add(circuitPiece.GetCircuitSave());
            }

            // Add all decor on the board              
            foreach (DecorPiece decorPiece in CircuitManager.Instance.DecorsPieces)
            {
                m_CurrentCircuitData.m_DecorPieceList.Add(decorPiece.GetDecorSave());
            }

            // Add all piece out of limit
            foreach (DecorPiece decorPiece in CircuitManager.Instance.InvalidDecorPieces)
            {
                m_CurrentCircuitData.m_DecorPieceList.Add(decorPiece.GetDecorSave());
            }

            if (m_IsCustomCircuit)
            {
                //  Save data
                SaveGameManager.Instance.WriteSaveGame(m_CustomSaveName);
            }
            else
            {
                // For non-custom circuits nothing is written here; only the power-ups are captured
                // into m_CurrentLevelData.
                GetPowerUpList();
            }
        }
    }

    /// <summary>
    /// With i_ResetTime, a custom circuit's best time is cleared because the layout changed, and
    /// the editor's play icon is turned off.
    /// </summary>
    public void MovePiece(bool i_ResetTime)
    {
        if (m_IsCircuitLoaded)
        {
            // Reset time
            if (i_ResetTime)
            {
                if (m_IsCustomCircuit)
                {
                    m_CurrentCircuitData.m_TimeCompletion = 0f;
                }
            }

            // Update ui circuit play
            CircuitEditorWindow editorWindow = WindowManager.Instance.GetWindow(WindowID.ID.CircuitEditorWindow) as CircuitEditorWindow;

            if(editorWindow != null)
            {
                editorWindow.SetCircuitPlayIcon(false);
            }
        }
    }

    #endregion

    #region Data itens functions

    public void ResetDataCustom()
    {
        // The list is replaced by m_CustomSaveCount new empty saves, then written straight away.
        m_CustomList = new List<CircuitSave>();

        for (int i = 0; i < m_CustomSaveCount; i++)
        {
            CircuitSave circuitSave = new CircuitSave();
            m_CustomList.Add(circuitSave);
        }

        SaveGameManager.Instance.WriteSaveGame(m_CustomSaveName);
    }

    public void LoadGameCustom(BinaryReader ao_InputStream)
    {
        // m_CustomList is replaced by the list read from the stream.
        DRAVATRO.Serialization.DravatroSerializerClass<List<CircuitSave>, CircuitSave>.Read(ao_InputStream, out m_CustomList);
    }

    private void SaveGameCustom(BinaryWriter ao_OutputStream)
    {
        DRAVATRO.Serialization.DravatroSerializerClass<List<CircuitSave>, CircuitSave>.Write(ao_OutputStream, m_CustomList);
    }

    #endregion

    public void CreateScriptableCircuit()
    {
    }

    public void LoadScriptableCircuit()
    {
    }
}
