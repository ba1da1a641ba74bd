using System;
using System.Collections.Generic;
using UnityEngine;
using DRAVATRO.Audio;
using DRAVATRO.SaveGame;
using DRAVATRO.Serialization;
using System.IO;

namespace DRAVATRO
{
		/// <summary>
		/// Player progress singleton. ResetData, LoadGame and SaveGame are registered with the save
		/// system in Start, so the lists are null until one of them has run.
		/// </summary>
		public class ProgressionManager : Singleton<ProgressionManager>
		{
				private string m_CurrentKart;
				private List<string> m_UnlockKart;
				private List<string> m_UnlockDecorPieces;
				private List<string> m_UnlockCircuitPieces;
				private List<string> m_CircuitsCreated;
				private List<string> m_CircuitsFavorited;
				private Dictionary<string, float> m_CircuitsPlayed;

				//Events
				public Action m_OnCoinsChange;
				public Action m_OnKartUnlock;
				public Action m_OnPieceUnlock;

				public ProgressionData m_ProgressionData;


				#region Season Level progression

				/// <summary>
				/// One world's saved level records, kept in play order; a level's index in the list
				/// is its level number.
				/// </summary>
				[Serializable]
				public class WorldProgression : IDravatroSerializable
				{
						public List<LevelProgression> m_LevelProgressions = new List<LevelProgression> ();

						#region ISerializable implementation

						/// <summary>
						/// Replaces the list rather than appending, so reading twice never
						/// duplicates levels.
						/// </summary>
						public IDravatroSerializable ReadBinary (System.IO.BinaryReader aInput)
						{
								m_LevelProgressions = new List<LevelProgression> ();
								DravatroSerializerClass<List<LevelProgression>, LevelProgression>.Read (aInput, out m_LevelProgressions);
								return this;
						}

						public void WriteBinary (BinaryWriter aOutput)
						{
								DravatroSerializerClass<List<LevelProgression>, LevelProgression>.Write (aOutput, m_LevelProgressions);
						}
						#endregion
				}

				/// <summary>
				/// Saved result of one level; the star flags only ever go from false to true
				/// through CompleteLevel.
				/// </summary>
				[Serializable]
				public class LevelProgression : IDravatroSerializable
				{
						public bool m_Completed;
						public bool m_StarBeatCreatorTime;
						public bool m_StarFirst;
						public bool m_StarFlawless;

						#region ISerializable implementation

						/// <summary>
						/// Field order must match WriteBinary exactly: Completed, BeatCreatorTime,
						/// First, Flawless. Reordering either side corrupts existing saves.
						/// </summary>
						public IDravatroSerializable ReadBinary (System.IO.BinaryReader aInput)
						{
								DravatroSerializer<bool>.Read (aInput, ref m_Completed);
								DravatroSerializer<bool>.Read (aInput, ref m_StarBeatCreatorTime);
								DravatroSerializer<bool>.Read (aInput, ref m_StarFirst);
								DravatroSerializer<bool>.Read (aInput, ref m_StarFlawless);
								return this;
						}

						public void WriteBinary (BinaryWriter aOutput)
						{
								DravatroSerializer<bool>.Write (aOutput, m_Completed);
								DravatroSerializer<bool>.Write (aOutput, m_StarBeatCreatorTime);
								DravatroSerializer<bool>.Write (aOutput, m_StarFirst);
								DravatroSerializer<bool>.Write (aOutput, m_StarFlawless);
						}
						#endregion
				}

				private List<WorldProgression> m_WorldProgressions = new List<WorldProgression> ();

				private int m_UnlockedWorld;
				private int m_UnlockedLevel;

				/// <summary>
				/// Star state before the last CompleteLevel call, read by IsStarAlreadyWon so the
				/// results screen can tell a newly won star from an old one.
				/// </summary>
				private bool m_LastStarBeatBefore;
				private bool m_LastStarFirstBefore;
				private bool m_LastStarFlawLessBefore;

				/// <summary>
				/// Stars earned in the last race itself, whether or not they were already owned.
				/// </summary>
				private bool m_LastStarBeatBeaten;
				private bool m_LastStarFirstBeaten;
				private bool m_LastStarFlawLessBeaten;

				private bool m_Cheat_AIForced = false;
				private float m_Cheat_AIStrength = 0.5f;

				#endregion

				#region static functions

				/// <summary>
				/// Static so metrics can call it without the instance; reports zero-based indices,
				/// e.g. "1|3", unlike GetLevelSelected which adds one.
				/// </summary>
				public static string GetLevelForMetrics ()
				{
						return m_SelectedWorld + "|" + m_SelectedLevel;
				}

				/// <summary>
				/// Throws if m_SelectedWorld is outside the five theme names.
				/// </summary>
				public static string GetCurrentThemeForMetrics ()
				{
						return m_ThemeNames[m_SelectedWorld];
				}

				public static string GetThemeForMetrics (int i_Index)
				{
						return m_ThemeNames[i_Index];
				}

				#endregion

				#region Get/Set

				public int UnlockedWorld {
						get { return m_UnlockedWorld;}
				}

				public int UnlockedLevel {
						get { return m_UnlockedLevel;}
				}

				public string CurrentKart {
						get { return m_CurrentKart; }
						set { m_CurrentKart = value; }
				}

				private int m_Coins;
				/// <summary>
				/// Setting the same value plays no sound but still raises m_OnCoinsChange. Spending
				/// plays the purchase sound, gaining plays the coin sound.
				/// </summary>
				public int Coins {
						get { return m_Coins; }
						set {
								if (m_Coins > value) {
										Singleton<AudioManager>.Instance.m_MenuAudioHandler.Play (AudioID_Global.ui_item_bought);
								}
								if (m_Coins < value) {
										Singleton<AudioManager>.Instance.m_RaceAudioHandler.Play (AudioID_Global.ui_result_coins_obtained);
								}
								m_Coins = value;
								if (m_OnCoinsChange != null) {
										m_OnCoinsChange ();
								}
						}
				}

				/// <summary>
				/// Returns false for any star type not listed.
				/// </summary>
				public bool IsWinStar (ResultStarType i_Star)
				{
						switch (i_Star) {
						case ResultStarType.BeatCreatorTime:
								return m_LastStarBeatBeaten;
						case ResultStarType.First:
								return m_LastStarFirstBeaten;
						case ResultStarType.Flawless:
								return m_LastStarFlawLessBeaten;
						}

						return false;
				}

				public bool IsStarAlreadyWon (ResultStarType i_Star)
				{
						switch (i_Star) {
						case ResultStarType.BeatCreatorTime:
								return m_LastStarBeatBefore;
						case ResultStarType.First:
								return m_LastStarFirstBefore;
						case ResultStarType.Flawless:
								return m_LastStarFlawLessBefore;
						}

						return false;
				}

				#endregion

				#region Unity Functions

				public override void Awake ()
				{
						//This object is persistent for all the game
						m_DontDestroyOnLoad = true;
						base.Awake ();
				}

				private void Start ()
				{
						// The type name is the save key, so renaming this class detaches it from
						// existing saves.
						Singleton<SaveGameManager>.Instance.Register (this.GetType ().ToString (), LoadGame, SaveGame, ResetData);
				}

				public override void OnDestroy ()
				{
						//DRAVATRO:see Singleton
						base.OnDestroy ();
				}

				#endregion

				#region Circuits Created
				/// <summary>
				/// Adds a Circuit to the created Circuit list.
				/// </summary>
				/// <param name="i_CircuitID">I_circuit identifier.</param>
				public void AddCreatedCircuit (string i_CircuitID)
				{
						// No duplicate check, unlike favourites; adding the same id twice stores
						// it twice.
						m_CircuitsCreated.Add (i_CircuitID);
				}

				/// <summary>
				/// Gets the created circuits.
				/// </summary>
				/// <returns>The created circuits.</returns>
				public List<string> GetCreatedCircuits ()
				{
						return m_CircuitsCreated;
				}
				#endregion

				#region Circuits Favorited
				/// <summary>
				/// Adds a Circuit to the favorited Circuit list.
				/// </summary>
				/// <param name="i_CircuitID">I_circuit identifier.</param>
				public void AddFavoritedCircuit (string i_CircuitID)
				{
						if (!m_CircuitsFavorited.Contains (i_CircuitID)) {
								m_CircuitsFavorited.Add (i_CircuitID);
						}
				}

				/// <summary>
				/// Removes a Circuit to the favorited Circuit list.
				/// </summary>
				/// <param name="i_CircuitID">I_circuit identifier.</param>
				public void RemoveFavoritedCircuit (string i_CircuitID)
				{
						if (m_CircuitsFavorited.Contains (i_CircuitID)) {
								m_CircuitsFavorited.Remove (i_CircuitID);
						}
				}

				/// <summary>
				/// Gets the favorited circuits.
				/// </summary>
				/// <returns>The favorited circuits.</returns>
				public List<string> GetFavoritedCircuits ()
				{
						return m_CircuitsFavorited;
				}

				/// <summary>
				/// Checks wheter the favorited circuits list contains the id.
				/// </summary>
				/// <returns><c>true</c>, if favorited circuit was contained, <c>false</c> otherwise.</returns>
				/// <param name="i_CircuitID">I_circuit ID.</param>
				public bool HasFavoritedCircuit (string i_CircuitID)
				{
						return m_CircuitsFavorited.Contains (i_CircuitID);
				}
				#endregion

				#region Played Circuit
				/// <summary>
				/// Adds a Circuit to the played Circuit list.
				/// </summary>
				/// <param name="i_CircuitID">I_circuit identifier.</param>
				/// <param name="i_Time">I_time.</param>
				public void AddPlayedCircuit (string i_CircuitID, float i_Time)
				{
						// A new entry starts at infinity so that any first time recorded is kept.
						if (!m_CircuitsPlayed.ContainsKey (i_CircuitID)) {
								m_CircuitsPlayed.Add (i_CircuitID, Mathf.Infinity);
						}

						// Only a faster time replaces the stored one; the dictionary keeps each
						// circuit's best time.
						if (m_CircuitsPlayed[i_CircuitID] > i_Time) {
								m_CircuitsPlayed[i_CircuitID] = i_Time;
						}
				}

				/// <summary>
				/// Gets the player circuit time.
				/// </summary>
				/// <returns>The player circuit time.</returns>
				/// <param name="i_CircuitID">I_circuit identifier.</param>
				public float GetPlayerCircuitTime (string i_CircuitID)
				{
						if (m_CircuitsPlayed.ContainsKey (i_CircuitID)) {
								return m_CircuitsPlayed[i_CircuitID];
						} else {
								// -1 means never played; callers must test for it before comparing
								// times.
								return -1;
						}
				}
				#endregion

				#region   Season Level Progression

				/// <summary>
				/// Always appends at the end of the world's list, whatever level index the caller
				/// meant. A new world is added only one at a time, so i_World must not be more than
				/// one past the current count.
				/// </summary>
				private LevelProgression AddLevelProgression (int i_World)
				{
						LevelProgression l_LevelProgression = new LevelProgression ();

						//DRAVATRO: if the world doesn't exist yet
						if (i_World >= m_WorldProgressions.Count) {
								m_WorldProgressions.Add (new WorldProgression ());
						}

						//DRAVATRO: add the new level
						m_WorldProgressions[i_World].m_LevelProgressions.Add (l_LevelProgression);
						return l_LevelProgression;
				}

				public string GetSelectedTitleLevel ()
				{
						return GetTitleLevel (m_SelectedWorld, m_SelectedLevel);
				}

				public string GetTitleLevel (int i_World, int i_Level)
				{
						// Display title is one-based, e.g. world 0, level 2 gives "1/3".
						return (i_World + 1) + "/" + (i_Level + 1);
				}

				/// <summary>
				/// Finds the first incomplete level and leaves it in m_UnlockedWorld and
				/// m_UnlockedLevel. Example: world 0 fully done and world 1 with 4 completed levels
				/// gives world 1, level 4.
				/// </summary>
				public void UpdateCurrentLevel ()
				{
						m_UnlockedWorld = 0;
						m_UnlockedLevel = 0;
						bool l_Finish = false;

						int l_World = m_ProgressionData.m_WorldDatas.Count;

						if (l_World > 0) {
								// Starts at -1 because the loop adds one before checking each
								// world, so the first pass lands on 0.
								m_UnlockedWorld = -1;
						}
						for (int w = 0; w < l_World; w++) {
								if (!l_Finish) {
										m_UnlockedWorld++;
										m_UnlockedLevel = 0;

										//DRAVATRO: No progression for this world yet, stop here
										if (w >= m_WorldProgressions.Count) {
												break;
										}

										int l_Level = m_WorldProgressions[w].m_LevelProgressions.Count;
										// Assumes 12 levels per world, whatever m_LevelDatas
										// holds; a world counts as finished only when all 12 are
										// completed.
										for (int l = 0; l < 12; l++) {
												if (l >= m_WorldProgressions[w].m_LevelProgressions.Count
												    || !m_WorldProgressions[w].m_LevelProgressions[l].m_Completed) {
														l_Finish = true;
														break;
												}
												m_UnlockedLevel++;
										}
								} else {
										break;
								}
						}
				}

				/// <summary>
				/// Completes the level.
				/// </summary>
				/// <param name="i_World">World.</param>
				/// <param name="i_Level">Level.</param>
				/// <param name="i_StarBeatCreatorTime">If set to <c>true</c> finished faster than creator time.</param>
				/// <param name="i_StarFirst">If set to <c>true</c> finished in first place first lap.</param>
				/// <param name="i_StarFlawless">If set to <c>true</c> did 3 laps without going out of the circuit and in first place.</param>
				public void CompleteLevel (int i_World, int i_Level, bool i_StarBeatCreatorTime, bool i_StarFirst, bool i_StarFlawless)
				{
						// A missing level is appended, so this relies on levels being completed in
						// order: completing level 5 with only 2 saved gives index 2, not 5.
						LevelProgression l_Level = GetLevel (i_World, i_Level);

						if (l_Level == null) {
								l_Level = AddLevelProgression (i_World);
						}

						l_Level.m_Completed = true;

						// The old flag must be read before it is overwritten so IsStarAlreadyWon
						// still sees the earlier state.
						m_LastStarBeatBefore = l_Level.m_StarBeatCreatorTime;
						m_LastStarBeatBeaten = i_StarBeatCreatorTime;
						// OR keeps a star once it is won; a worse run never removes it.
						l_Level.m_StarBeatCreatorTime = m_LastStarBeatBeaten || m_LastStarBeatBefore;

						m_LastStarFirstBefore = l_Level.m_StarFirst;
						m_LastStarFirstBeaten = i_StarFirst;
						l_Level.m_StarFirst = m_LastStarFirstBeaten || m_LastStarFirstBefore;

						m_LastStarFlawLessBefore = l_Level.m_StarFlawless;
						m_LastStarFlawLessBeaten = i_StarFlawless;
						l_Level.m_StarFlawless = m_LastStarFlawLessBefore || m_LastStarFlawLessBeaten;


						//Check if it is the final Level
						if (IsLastWorldLastLevel ()) {
								Singleton<GAManager>.Instance.LogEvent ("Milestone", "End Race", "All Levels Completed", 0);
						}

						//Save Game
						Singleton<SaveGameManager>.Instance.SaveAllData ();
				}

				/// <summary>
				/// Gets the level.
				/// </summary>
				/// <returns>The level.</returns>
				/// <param name="i_World">World.</param>
				/// <param name="i_Level">Level.</param>
				public LevelProgression GetLevel (int i_World, int i_Level)
				{
						// Negative indices are not rejected.
						if (i_World < m_WorldProgressions.Count && i_Level < m_WorldProgressions[i_World].m_LevelProgressions.Count) {
								return m_WorldProgressions[i_World].m_LevelProgressions[i_Level];
						} else {
								return null;
						}
				}

				#endregion


				#region Unlocks

				/// <summary>
				/// Unlocks a kart.
				/// </summary>
				/// <param name="i_UniqueID">Kart ID.</param>
				public void UnlockKart (string i_UniqueID)
				{
						if (!m_UnlockKart.Contains (i_UniqueID)) {
								m_UnlockKart.Add (i_UniqueID);
								if (m_OnKartUnlock != null) {
										m_OnKartUnlock ();
								}
						}
				}

				/// <summary>
				/// Determines whether is kart unlocked the specified i_UniqueID.
				/// </summary>
				/// <returns><c>true</c> if is kart unlocked the specified i_UniqueID, <c>false</c> otherwise.</returns>
				/// <param name="i_UniqueID">UniqueID.</param>
				public bool IsKartUnlocked (string i_UniqueID)
				{
						return m_UnlockKart.Contains (i_UniqueID);
				}

				/// <summary>
				/// Unlocks the decor piece.
				/// </summary>
				/// <param name="i_UniqueID">Decor piece ID.</param>
				public void UnlockDecorPiece (string i_UniqueID)
				{
						if (!m_UnlockDecorPieces.Contains (i_UniqueID)) {
								m_UnlockDecorPieces.Add (i_UniqueID);
								if (m_OnPieceUnlock != null) {
										m_OnPieceUnlock ();
								}
						}
				}

				/// <summary>
				/// Determines whether is decor piece unlocked the specified i_UniqueID.
				/// </summary>
				/// <returns><c>true</c> if is decor piece unlocked the specified i_UniqueID; otherwise, <c>false</c>.</returns>
				/// <param name="i_UniqueID">UniqueID.</param>
				public bool IsDecorPieceUnlocked (string i_UniqueID)
				{
						return m_UnlockDecorPieces.Contains (i_UniqueID);
				}

				/// <summary>
				/// Unlocks the circuit piece.
				/// </summary>
				/// <param name="i_UniqueID">circuit piece ID.</param>
				public void UnlockCircuitPiece (string i_UniqueID)
				{
						if (!m_UnlockCircuitPieces.Contains (i_UniqueID)) {
								m_UnlockCircuitPieces.Add (i_UniqueID);
								if (m_OnPieceUnlock != null) {
										m_OnPieceUnlock ();
								}
						}
				}

				/// <summary>
				/// Determines whether is circuit piece unlocked the specified i_UniqueID.
				/// </summary>
				/// <returns><c>true</c> if is circuit piece unlocked the specified i_UniqueID; otherwise, <c>false</c>.</returns>
				/// <param name="i_UniqueID">UniqueID.</param>
				public bool IsCircuitPieceUnlocked (string i_UniqueID)
				{
						return m_UnlockCircuitPieces.Contains (i_UniqueID);
				}
				#endregion


				#region LevelSelector

				/// <summary>
				/// Gets the current AI setting.
				/// </summary>
				/// <returns>The current AI Setting [0;1].</returns>
				public float GetCurrentAISetting ()
				{
						if (m_Cheat_AIForced == true) {
								return m_Cheat_AIStrength;
						}

						// The per-level AI value applies to races started from the level
						// selector or restarted from a campaign race; other entry points use the default.
						if (Singleton<Gameflow>.Instance.PreviousState == Gameflow.GameState.LevelSelector
						    || Singleton<Gameflow>.Instance.PreviousState == Gameflow.GameState.Restart) {
								return m_ProgressionData.GetAISetting (m_SelectedWorld, m_SelectedLevel);
						} else {
								return m_ProgressionData.m_DefaultAISetting;
						}
				}

				#endregion

				#region Unlockable Kart

				/// <summary>
				/// Determines whether this instance is world last level.
				/// </summary>
				/// <returns><c>true</c> if this instance is world last level; otherwise, <c>false</c>.</returns>
				public bool IsWorldLastLevel ()
				{
						return m_SelectedLevel == m_ProgressionData.m_WorldDatas[m_SelectedWorld].m_LevelDatas.Count - 1;
				}

				/// <summary>
				/// Determines whether this instance is last world last level.
				/// </summary>
				/// <returns><c>true</c> if this instance is last world last level; otherwise, <c>false</c>.</returns>
				public bool IsLastWorldLastLevel ()
				{
						return m_SelectedWorld == m_ProgressionData.m_WorldDatas.Count - 1
						       && m_SelectedLevel == m_ProgressionData.m_WorldDatas[m_SelectedWorld].m_LevelDatas.Count - 1;
				}
				#endregion

				#region Modular Release

				/// <summary>
				/// Determines whether is release enabled the specified i_Release.
				/// </summary>
				/// <returns><c>true</c> if is release enabled the specified i_Release; otherwise, <c>false</c>.</returns>
				/// <param name="i_Release">Release.</param>
				public bool IsReleaseEnabled (UnlockableItem.Release i_Release)
				{

						switch (i_Release) {
						case UnlockableItem.Release.Update1:
								// Each update release is tied to the enabled flag of a fixed world
								// index, so m_WorldDatas needs at least five entries.
								return m_ProgressionData.m_WorldDatas[2].m_Enabled;
						case UnlockableItem.Release.Update2:
								return m_ProgressionData.m_WorldDatas[3].m_Enabled;
						case UnlockableItem.Release.Update3:
								return m_ProgressionData.m_WorldDatas[4].m_Enabled;
						default:
								return true;
						}
				}
				#endregion

				public string GetLevelSelected ()
				{
						// One-based form, e.g. "2|4", unlike the zero-based GetLevelForMetrics.
						return (m_SelectedWorld + 1) + "|" + (m_SelectedLevel + 1);
				}

				/// <summary>
				/// Static, so the selected level is shared and not saved.
				/// </summary>
				public static int m_SelectedWorld = 0;
				public static int m_SelectedLevel = 0;

				private static readonly string[] m_ThemeNames = {
						"Under The Bed",
						"Carnival",
						"Midnight",
						"Metropolis",
						"Outer Space",
				};


				public int m_StartCoins = 2000;

				/// <summary>
				/// New-game state: only FromStart items are unlocked, coins set to m_StartCoins.
				/// Writes m_Coins directly, so no sound or event fires. World progress is not
				/// cleared here.
				/// </summary>
				public void ResetData ()
				{
						m_UnlockKart = new List<string> ();
						List<KartItem> l_StatingKart = Singleton<KartManager>.Instance.m_KartData.GetKartUnlockState (UnlockState.FromStart);
						if (l_StatingKart.Count > 0) {
								//DRAVATRO: Unlock all kart for DemoRelease
								foreach (KartItem l_KartItem in l_StatingKart) {
										m_UnlockKart.Add (l_KartItem.m_UniqueID);
								}
								// Without any FromStart kart, m_CurrentKart keeps its earlier
								// value.
								m_CurrentKart = l_StatingKart[0].m_UniqueID;
						}

						m_UnlockDecorPieces = new List<string> ();
						List<DecorPieceItem> l_StatingDecorPiece = Singleton<DataManager>.Instance.m_DecorPieceData.GetDecorPieceByUnlock (UnlockState.FromStart);
						if (l_StatingDecorPiece.Count > 0) {
								foreach (DecorPieceItem l_Item in l_StatingDecorPiece) {
										m_UnlockDecorPieces.Add (l_Item.m_UniqueID);
								}
						}

						m_UnlockCircuitPieces = new List<string> ();
						List<CircuitPieceItem> l_StatingCircuitPiece = Singleton<DataManager>.Instance.m_CircuitPieceData.GetCircuitPieceByUnlock (UnlockState.FromStart);
						if (l_StatingCircuitPiece.Count > 0) {
								foreach (CircuitPieceItem l_Item in l_StatingCircuitPiece) {
										m_UnlockCircuitPieces.Add (l_Item.m_UniqueID);
								}
						}

						m_Coins = m_StartCoins;

						m_CircuitsCreated = new List<string> ();
						m_CircuitsFavorited = new List<string> ();
						m_CircuitsPlayed = new Dictionary<string, float> ();
				}

				/// <summary>
				/// Field order must match LoadGame exactly; adding a field means appending it to
				/// both in the same place.
				/// </summary>
				public void SaveGame (BinaryWriter ao_OutputStream)
				{
						DravatroSerializer<string>.Write (ao_OutputStream, m_CurrentKart);
						DravatroSerializer<List<string>, string>.Write (ao_OutputStream, m_UnlockKart);
						DravatroSerializer<List<string>, string>.Write (ao_OutputStream, m_UnlockDecorPieces);
						DravatroSerializer<List<string>, string>.Write (ao_OutputStream, m_UnlockCircuitPieces);
						DravatroSerializer<List<string>, string>.Write (ao_OutputStream, m_CircuitsCreated);
						DravatroSerializer<List<string>, string>.Write (ao_OutputStream, m_CircuitsFavorited);
						DravatroSerializer<Dictionary<string, float>, string, float>.Write (ao_OutputStream, m_CircuitsPlayed);
						DravatroSerializer<int>.Write (ao_OutputStream, m_Coins);
						DravatroSerializerClass<List<WorldProgression>, WorldProgression>.Write (ao_OutputStream, m_WorldProgressions);
				}

				public void LoadGame (BinaryReader ao_InputStream)
				{
						DravatroSerializer<string>.Read (ao_InputStream, ref m_CurrentKart);
						DravatroSerializer<List<string>, string>.Read (ao_InputStream, ref m_UnlockKart);
						DravatroSerializer<List<string>, string>.Read (ao_InputStream, ref m_UnlockDecorPieces);
						DravatroSerializer<List<string>, string>.Read (ao_InputStream, ref m_UnlockCircuitPieces);
						DravatroSerializer<List<string>, string>.Read (ao_InputStream, ref m_CircuitsCreated);
						DravatroSerializer<List<string>, string>.Read (ao_InputStream, ref m_CircuitsFavorited);
						DravatroSerializer<Dictionary<string, float>, string, float>.Read (ao_InputStream, ref m_CircuitsPlayed);
						DravatroSerializer<int>.Read (ao_InputStream, ref m_Coins);
						// Replaces rather than merges progress from any earlier session.
						m_WorldProgressions = new List<WorldProgression> ();
						DravatroSerializerClass<List<WorldProgression>, WorldProgression>.Read (ao_InputStream, out m_WorldProgressions);
				}
		}
}
