/*
 * Tracks a list of challenges that gameplay events advance and that the player collects for coins.
 * Each Challenges entry keeps its persistent state in a ChallengesSave, and the save manager
 * stores these as a dictionary keyed by unique id; only the active flag lives outside it.
 * SetActiveChallenges activates the next uncollected challenge while fewer than
 * m_ActiveChallengesCount are active, and it restarts every challenge when none is left.
 * ProgressChallenge forwards amounts to every entry and raises m_ChallengeCompleted when a goal is
 * first crossed. Collecting a reward removes the entry from the active list and refills the list.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using DRAVATRO.Serialization;

public class ChallengesManager : DRAVATRO.Singleton<ChallengesManager>
{
	[System.Serializable]
	public class Challenges
	{
		/// <summary>
		/// Key for this entry's save data, and the number inserted into its localized name id.
		/// </summary>
		public int m_UniqueID;

		public ChallengesSave m_ChallengesSave;

		public ChallengesManager.ChallengesType 	m_Type;
		public Sprite 				m_Icon;
		public float 				m_AmountToAchieve = 1;
		public int					m_CoinReward = 20;
		public int					m_CoinRewardOnceCompleted = 20;

		public float 				m_InitialProgress;
		/// <summary>
		/// Not saved. InitChallengess clears it after every load and reset, and SetActiveChallenges
		/// sets it again.
		/// </summary>
		private bool 				m_Active = false;

		public bool IsNotified
		{
			get {return m_ChallengesSave.m_IsNotified;}
			set {m_ChallengesSave.m_IsNotified = value;}
		}
		public bool IsActive
		{
			get {return m_Active;}
			set {m_Active = value;}
		}
		public bool IsCollected
		{
			get {return m_ChallengesSave.m_Collected;}
			set {m_ChallengesSave.m_Collected = value;}
		}
		public bool OnceCompleted
		{
			get {return m_ChallengesSave.m_OnceCompleted;}
			set {m_ChallengesSave.m_OnceCompleted = value;}
		}
		public float ProgressCount
		{
			get {return m_ChallengesSave.m_ProgressCount;}
			set {m_ChallengesSave.m_ProgressCount = value;}
		}
		public bool Notify
		{
			get {return m_ChallengesSave.m_Notify;}
			set {m_ChallengesSave.m_Notify = value;}
		}

		/// <summary>
		/// Fraction of the goal reached; for example, 30 of 100 gives 0.3. It reaches 1 once the
		/// goal is met, because progress is clamped to the goal.
		/// </summary>
		public float ProgressPercent
		{
			get {return m_ChallengesSave.m_ProgressCount / m_AmountToAchieve;}
		}

		public bool ProgressChallenges(ChallengesManager.ChallengesType i_Type, float i_Amount)
		{
			if(m_Active && i_Type == m_Type) 
			{
				// Every type, listed or not, adds the amount to the progress count.
				switch(i_Type)
				{
					case ChallengesManager.ChallengesType.TravelDistance:
					case ChallengesManager.ChallengesType.SecondsFullSpeed:
					case ChallengesManager.ChallengesType.CompleteRaces: 
					case ChallengesManager.ChallengesType.BumpOpponent:
					case ChallengesManager.ChallengesType.DoCurveBoost:
					case ChallengesManager.ChallengesType.CompleteRaceFirst:
					case ChallengesManager.ChallengesType.CompleteRaceFlawless:
					case ChallengesManager.ChallengesType.DoJumps:
					case ChallengesManager.ChallengesType.DoRocketBoost:
					case ChallengesManager.ChallengesType.DoLoopingStunt:
					case ChallengesManager.ChallengesType.DoPerilUnharmed:
					default:
						ProgressCount += i_Amount;
						break;
				}

				// Returns true only on the first crossing of the goal; every call clamps progress
				// to the goal, which the equality checks in ChallengesToCollect rely on.
				if(ProgressCount >= m_AmountToAchieve)
				{
					ProgressCount = m_AmountToAchieve;

					if(!Notify)
					{
						Notify = true;
						return true;
					}
				}
			}
			return false;
		}

		public void CollectReward()
		{
			// The first collection pays m_CoinReward. Every later collection, after a restart,
			// pays m_CoinRewardOnceCompleted, because OnceCompleted is set afterwards and
			// RestartAllChallenges does not clear it.
			m_Active = false;
			IsCollected = true;

			if (!OnceCompleted)
				DRAVATRO.Singleton<DRAVATRO.ProgressionManager>.Instance.Coins += m_CoinReward;
			else
				DRAVATRO.Singleton<DRAVATRO.ProgressionManager>.Instance.Coins += m_CoinRewardOnceCompleted;

			OnceCompleted = true;
		}

		public string GetName()
		{
			// An id below 10 gets a leading zero; for example, 7 becomes "07", and the default
			// template then yields id_Challenges_07_Name.
			string UniqueIDString = m_UniqueID.ToString();
			
			if(m_UniqueID < 10)
				UniqueIDString = "0" + m_UniqueID.ToString();
			
			string ChallengeNameID = DRAVATRO.Singleton<ChallengesManager>.Instance.m_ChallengeNameTemplate.Replace("{UniqueID}", UniqueIDString);
			string result = DRAVATRO.Singleton<DRAVATRO.LocalizationManager>.Instance.GetString(ChallengeNameID);

			// Replaces the XML apostrophe entity that the localized text may contain.
			result = result.Replace("&apos;", "'");

			return result;
		}
		
		public string GetDescription()
		{
			// The type number is zero-padded the same way as the name id, for example 5 becomes
			// "05".
			string TypeString = ((int)m_Type).ToString();
			
			if((int)m_Type < 10)
				TypeString = "0" + ((int)m_Type).ToString();
			
			string ChallengeDescriptionID = DRAVATRO.Singleton<ChallengesManager>.Instance.m_ChallengeDescriptionTemplate.Replace("{Type}", TypeString);
			
			string result = DRAVATRO.Singleton<DRAVATRO.LocalizationManager>.Instance.GetString(ChallengeDescriptionID);

			// {0} in the description is replaced with the goal amount.
			result = result.Replace("{0}", m_AmountToAchieve.ToString());
			result = result.Replace("&apos;", "'");

			return result;
		}


		[System.Serializable]
		public class ChallengesSave : IDravatroSerializable
		{
			public bool 				m_Collected 	= false;
			public float 				m_ProgressCount = 0;
			public bool 				m_Notify 		= false;
			public bool					m_OnceCompleted	= false;
			public bool 				m_IsNotified 	= false;

			public void ResetBinary()
			{
				m_Collected 	= false;
				m_ProgressCount = 0;
				m_Notify 		= false;
				m_OnceCompleted	= false;
				m_IsNotified 	= false;
			}

			/// <summary>
			/// Fields are read in the same order that WriteBinary writes them; changing one order
			/// without the other breaks existing saves.
			/// </summary>
			public IDravatroSerializable ReadBinary(BinaryReader aInput)
			{
				DravatroSerializer<bool>.Read(aInput, ref m_Collected);

				DravatroSerializer<float>.Read(aInput, ref m_ProgressCount);
				
				DravatroSerializer<bool>.Read(aInput, ref m_Notify);

				DravatroSerializer<bool>.Read(aInput, ref m_OnceCompleted);
				
				DravatroSerializer<bool>.Read(aInput, ref m_IsNotified);
				
				return this;
			}
			
			public void WriteBinary(BinaryWriter aOutput)
			{
				DravatroSerializer<bool>.Write(aOutput, m_Collected);
				
				DravatroSerializer<float>.Write(aOutput, m_ProgressCount);
				
				DravatroSerializer<bool>.Write(aOutput, m_Notify);
				
				DravatroSerializer<bool>.Write(aOutput, m_OnceCompleted);
				
				DravatroSerializer<bool>.Write(aOutput, m_IsNotified);
			}
		}
	}

	public enum ChallengesType
	{
		TravelDistance 			= 1,
		SecondsFullSpeed 		= 2,
		CompleteRaces 			= 3,
		BumpOpponent 			= 4,
		DoCurveBoost			= 5,
		CompleteRaceFirst		= 6,
		CompleteRaceFlawless	= 7,
		DoJumps					= 8,
		DoRocketBoost			= 9,
		DoLoopingStunt			= 10,
		DoPerilUnharmed			= 11,
	}

	public GameObject m_ChallengePanel;

	public List<ChallengesManager.Challenges> m_ChallengesList;

	public int 				m_ActiveChallengesCount = 1;
	
	public string 			m_ChallengeNameTemplate = "id_Challenges_{UniqueID}_Name";
	
	public string 			m_ChallengeDescriptionTemplate = "id_Challenges_{Type}_Description";
	
	public System.Action 	m_UpdateChallenges_List;
	public System.Action 	m_UpdateChallenges_Value;
	public System.Action<ChallengesManager.Challenges> 	m_ChallengeCompleted;

	[HideInInspector]
	public ChallengesManager.Challenges 	m_LastChallengesComplete;
    [HideInInspector]
    public bool 							m_ChallengesComplete;
	
	[HideInInspector]
	public List<ChallengesManager.Challenges>	m_ActiveChallenges;

	private HUDWindow          				m_HUDWindow;

	// Use this for initialization
	void Start()
	{
		DRAVATRO.Singleton<DRAVATRO.SaveGameManager>.Instance.Register 
		(
			this.GetType().ToString(), 
			new DRAVATRO.SaveGame.RegisteredGameData.Load(LoadGame),
			new DRAVATRO.SaveGame.RegisteredGameData.Save(SaveGame),
			new DRAVATRO.SaveGame.RegisteredGameData.Reset(ResetData)
		);
	}
	
	public override void OnDestroy()
	{
	}
	
	public void InitChallengess()
	{
		// Empties the active list and clears every active flag; saved progress is kept.
		m_ActiveChallenges = new List<Challenges>();
		
		for(int C = 0; C < m_ChallengesList.Count; C++)
			m_ChallengesList[C].IsActive = false;
	}
	
	public void SetActiveChallenges()
	{
		// Each call activates at most one challenge, the first uncollected and inactive one in
		// list order, and then returns.
		int l_ActiveChallenges = m_ActiveChallenges.Count;
		
		for(int C = 0; C < m_ChallengesList.Count; C++)
		{
			if(l_ActiveChallenges < m_ActiveChallengesCount)
			{
				if(!m_ChallengesList[C].IsCollected && !m_ChallengesList[C].IsActive)
				{
					l_ActiveChallenges++;
					
					m_ChallengesList[C].IsActive = true;
					m_ChallengesList[C].Notify = false;

					m_ActiveChallenges.Add(m_ChallengesList[C]);

					return;
				}
			}
		}
		
		// No candidate was found while slots remain, so every challenge is restarted and the
		// search runs again; after the restart all are uncollected, and the second call takes the
		// first one.
		if(l_ActiveChallenges < m_ActiveChallengesCount)
		{
			RestartAllChallenges();
			
			SetActiveChallenges();
		}
	}
	
	public void RestartAllChallenges()
	{
		// Clears progress, collection and notify state on every challenge. OnceCompleted and
		// IsNotified are kept, so later collections pay the once-completed reward.
		m_ActiveChallenges = new List<Challenges>();

		for(int C = 0; C < m_ChallengesList.Count; C++)
		{
			m_ChallengesList[C].IsActive 		= false;
			m_ChallengesList[C].IsCollected 	= false;
			m_ChallengesList[C].Notify 			= false;
			m_ChallengesList[C].ProgressCount 	= 0;
		}
	}
	
	public void ResetUpdatedStatus()
	{
		for(int C = 0; C < m_ChallengesList.Count; C++)
		{
			// Records each challenge's current percent as a starting point; progress added
			// afterwards is not reflected in m_InitialProgress.
			m_ChallengesList[C].m_InitialProgress = m_ChallengesList[C].ProgressPercent;
		}
	}
	
	//External Progress Triggers
	
	public void ProgressChallenge(ChallengesType i_Type, float i_Amount)
	{
		if(m_ChallengesList == null)
			return;
		
		// Progress is not counted on custom circuits.
		if(CircuitLoader.Instance.m_IsCustomCircuit)
			return;

		for(int C = 0; C < m_ChallengesList.Count; C++)
		{
			// Every challenge is offered the amount, but only active ones of the matching type
			// advance. The event fires once per challenge, when its goal is first reached.
			if(m_ChallengesList[C].ProgressChallenges(i_Type, i_Amount))
			{
				if(m_ChallengeCompleted != null) 
					m_ChallengeCompleted(m_ChallengesList[C]);
			}
		}
	}
	
	public bool IsChallengeActive(ChallengesManager.Challenges i_Challenge)
	{
		return m_ActiveChallenges.Contains(i_Challenge);
	}
	
	//Game Load Save

	public void ResetData()
	{
		// Returns every saved field to its default, then rebuilds the active list from scratch.
		for(int C = 0; C < m_ChallengesList.Count; C++)
		{
			m_ChallengesList[C].m_ChallengesSave.ResetBinary();
		}
		
		InitChallengess();
		
		SetActiveChallenges();
	}

	public void SaveGame(BinaryWriter ao_OutputStream)
	{
		// Keyed by unique id, so two challenges that share an id make Add throw.
		Dictionary<int, Challenges.ChallengesSave> SaveData = new Dictionary<int, Challenges.ChallengesSave>();

		for(int C = 0; C < m_ChallengesList.Count; C++)
		{
			SaveData.Add(m_ChallengesList[C].m_UniqueID, m_ChallengesList[C].m_ChallengesSave);
		}

		DravatroSerializerClass<Dictionary<int, Challenges.ChallengesSave>, int, Challenges.ChallengesSave>.Write(ao_OutputStream, SaveData);
	}
	
	public void LoadGame(BinaryReader ao_InputStream)
	{
		Dictionary<int, Challenges.ChallengesSave> SaveData = new Dictionary<int, Challenges.ChallengesSave>();
		
		DravatroSerializerClass<Dictionary<int, Challenges.ChallengesSave>, int, Challenges.ChallengesSave>.Read(ao_InputStream, out SaveData);
		
		// Challenges missing from the save keep their current state, and saved ids that match no
		// challenge are ignored.
		for(int C = 0; C < m_ChallengesList.Count; C++)
		{
			if(SaveData.ContainsKey(m_ChallengesList[C].m_UniqueID))
				m_ChallengesList[C].m_ChallengesSave = SaveData[m_ChallengesList[C].m_UniqueID];
		}
		
		// Active flags are not saved, so the active set is rebuilt from collection state after a
		// load.
		InitChallengess ();
	
		SetActiveChallenges ();
	}
	
	public bool ChallengesToCollect()
	{
		bool result = false;
		
		for(int C = 0; C < m_ChallengesList.Count; C++)
		{
			// Ready to collect means active, uncollected and exactly at the goal; the equality
			// holds because ProgressChallenges clamps progress to the goal.
			if(m_ChallengesList[C].IsActive && 
			   !m_ChallengesList[C].IsCollected && 
			   m_ChallengesList[C].m_ChallengesSave.m_ProgressCount == m_ChallengesList[C].m_AmountToAchieve)
				result = true;
		}
		
		return result;
	}
	
	public void CollectedCompleteChallenge()
	{
		for(int i_I=0; i_I<m_ChallengesList.Count; i_I++)
		{
			if(m_ChallengesList[i_I].IsActive && !m_ChallengesList[i_I].IsCollected && m_ChallengesList[i_I].m_ChallengesSave.m_ProgressCount == m_ChallengesList[i_I].m_AmountToAchieve)
			{
				// Through RewardCollected, each collected challenge is also removed from the
				// active list and a replacement is activated.
				m_ChallengesList[i_I].CollectReward();
				RewardCollected(m_ChallengesList[i_I]);
			}
		}
	}
	
	public void RewardCollected(Challenges i_Challenges)
	{
		// Frees the slot before refilling it; listeners of m_UpdateChallenges_List are told
		// afterwards.
		m_ActiveChallenges.Remove(i_Challenges);
		
		SetActiveChallenges();
		
		if(m_UpdateChallenges_List != null)
			m_UpdateChallenges_List();
	}
	
	public int GetChallengesCompleteCount()
	{
		int count = 0;
		
		for(int i_I=0; i_I<m_ChallengesList.Count; i_I++)
			if(m_ChallengesList[i_I].OnceCompleted)
				count++;

		return count;
	}
	
	public List<Challenges> GetChallengesList() 
	{
		// Shallow copy: callers can reorder the returned list without changing m_ChallengesList,
		// but the entries themselves are shared.
		List<Challenges> ChallengesClone = new List<Challenges>();
		
		for(int C = 0; C < m_ChallengesList.Count; C++)
		{
			ChallengesClone.Add(m_ChallengesList[C]);
		}
		
		return ChallengesClone;
	}
	
	public int GetChallengesTotal()
	{
		return m_ChallengesList.Count;
	}
	
	public Challenges ActiveChallenge()
	{
		// Returns the first active challenge and throws if none is active.
		return m_ActiveChallenges[0];
	}
}
