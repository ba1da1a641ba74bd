/*
 * Hands out one reward per day from five-day weeks of rewards, and persists its progress through
 * the save manager. The current week is either an index into m_DailyWeeks or -1 for
 * m_DefaultDailyWeek, and the day within it cycles from 0 to 4. CollectDaily advances the day and
 * counts rewards taken from non-default weeks. After the fifth day it picks the next week from
 * that count and from whether that week's release is enabled. The singleton is kept across scene
 * loads.
 */
using UnityEngine;
using System.Collections.Generic;

public class DailyRewardManager : DRAVATRO.Singleton<DailyRewardManager>
{
	public enum RewardType
	{
		Coins = 0,
		Item = 1,
	}
	
	[System.Serializable]
	public class DailyWeek
	{
		public List<DailyReward> m_DailyRewards;

		public UnlockableItem.Release m_Release;
	}
	
	[System.Serializable]
	public class DailyReward
	{
		public RewardType m_RewardType;

		public string[] m_ItemUniqueIDs;

		public int m_Coins;
	}

	public List<DailyWeek> 	m_DailyWeeks;

	public DailyWeek 		m_DefaultDailyWeek;

	public Sprite m_PastBackground;
	public Sprite m_FutureBackground;

	private int 		m_DailyCollected = 0;
	public int DailyCollected 
	{
		get { return m_DailyCollected; }
	}

	private System.DateTime m_LastDaily = System.DateTime.MinValue;
	private int 			m_CurrentDayModulo = 0;
	private int				m_CurrentWeek = 0;

	public override void Awake()
	{
		// Keeps this manager alive across scene loads; it is assigned before base.Awake is called.
		DRAVATRO.Singleton<DailyRewardManager>.m_DontDestroyOnLoad = true;

		base.Awake();
	}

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
		base.OnDestroy();
	}

	public bool DailyReady()
	{
		// Ready once at least one full day has passed since the last collection; for example, 23
		// hours later Days is 0 and this returns false. A reward never collected is stored as
		// MinValue, so it is always ready.
		System.TimeSpan timeSpan = System.DateTime.Now.Subtract(m_LastDaily);

		if(timeSpan.Days > 0)
			return true;

		return false;
	}
	
	public bool IsFirstDaily()
	{
		return (m_LastDaily == System.DateTime.MinValue);
	}
	
	public void CollectDaily()
	{
		// Only rewards from real weeks count toward reaching later weeks.
		if(GetWeek() != m_DefaultDailyWeek)
			m_DailyCollected++;

		// The day cycles from 0 to 4: after day 4 it wraps to 0, and the next week is chosen
		// below.
		m_CurrentDayModulo = (++m_CurrentDayModulo) % 5;
		m_LastDaily = System.DateTime.Now;

		//When we reach the last day of our week we change the week type (default to valid, valid to...)
		if (m_CurrentDayModulo == 0)
		{
			m_CurrentWeek = GetNextWeek();
		}

		// The new timestamp and day are saved at once.
		DRAVATRO.Singleton<DRAVATRO.SaveGameManager>.Instance.SaveAllData();
	}

	public DailyWeek GetWeek()
	{
		if (m_CurrentWeek == -1)
			return m_DefaultDailyWeek;
		else
			return m_DailyWeeks[m_CurrentWeek];
	}

	public int GetDay()
	{
		return m_CurrentDayModulo;
	}

	public DailyReward GetDaily()
	{
		// Each week's reward list needs at least five entries, one for each day index.
		return GetWeek().m_DailyRewards[m_CurrentDayModulo];
	}

	private bool CollectAllReward()
	{
		// All weeks are done once five rewards per week have been counted; for example, 3 weeks
		// need 15.
		return m_DailyCollected >= m_DailyWeeks.Count * 5;
	}

	private int GetNextWeek()
	{
		if (!CollectAllReward())
		{
			for (int weekIndex = 0; weekIndex < m_DailyWeeks.Count; weekIndex++)
			{
				// Picks the week the collected count falls in: with 7 collected, week 0 covers 0
				// to 4 and week 1 covers 5 to 9, so week 1 is chosen. If that week's release is
				// not enabled, the default week is used rather than a later one.
				if (m_DailyCollected < (weekIndex * 5 + 5))
				{
					DailyWeek week = m_DailyWeeks[weekIndex];

					if (DRAVATRO.Singleton<DRAVATRO.ProgressionManager>.Instance.IsReleaseEnabled(week.m_Release))
						return weekIndex;
					else
						return -1;
				}
			}
		}
		// -1 selects the default week; it is also used once every week is done.
		return -1;
	}

	public void ResetData()
	{
		m_DailyCollected = 0;
		m_LastDaily = System.DateTime.MinValue;
		m_CurrentDayModulo = 0;
		// A reset starts on week 0, not on the default week.
		m_CurrentWeek = 0;
	}

	public void SaveGame(System.IO.BinaryWriter ao_OutputStream)
	{
		DRAVATRO.Serialization.DravatroSerializer<int>.Write(ao_OutputStream, m_DailyCollected);
		
		// The timestamp is stored as ticks and rebuilt by LoadGame; the read order there must
		// match this write order.
		DRAVATRO.Serialization.DravatroSerializer<long>.Write(ao_OutputStream, m_LastDaily.Ticks);
		
		DRAVATRO.Serialization.DravatroSerializer<int>.Write(ao_OutputStream, m_CurrentDayModulo);
		DRAVATRO.Serialization.DravatroSerializer<int>.Write(ao_OutputStream, m_CurrentWeek);
	}
	
	public void LoadGame(System.IO.BinaryReader ao_InputStream)
	{
		DRAVATRO.Serialization.DravatroSerializer<int>.Read(ao_InputStream, ref m_DailyCollected);
		
		// Starts at MinValue ticks, which IsFirstDaily treats as never collected.
		long ll_DailyTicks = System.DateTime.MinValue.Ticks;
		DRAVATRO.Serialization.DravatroSerializer<long>.Read(ao_InputStream, ref ll_DailyTicks);
		m_LastDaily = new System.DateTime(ll_DailyTicks);
		
		DRAVATRO.Serialization.DravatroSerializer<int>.Read(ao_InputStream, ref m_CurrentDayModulo);
		DRAVATRO.Serialization.DravatroSerializer<int>.Read(ao_InputStream, ref m_CurrentWeek);
	}
}
