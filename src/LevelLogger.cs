/*
 * Collects per-level records of ID, time spent and remaining life in one static list, which every
 * instance shares and the static Add and Clear work on. The list is created only in Awake, so an
 * instance must have woken before Add or Clear is used, and each Awake replaces the list, dropping
 * earlier records.
 */
using UnityEngine;
using System.Collections.Generic;

public class LevelLogger : MonoBehaviour
{
	public class LevelLog
	{
		public string m_ID = string.Empty;
		public float m_TimeSpent = 0.0f;
		public int m_RemainingLife = 0;
		
		public LevelLog (string i_ID, float i_TimeSpent, int i_RemainingLife)
		{
			m_ID = i_ID;
			m_TimeSpent = i_TimeSpent;
			m_RemainingLife = i_RemainingLife;
		}

		public override string ToString() 
		{
			// Gives, for example, "L1: Time Spent = 12.5 / Life = 3".
			return m_ID + ": Time Spent = " + m_TimeSpent + " / Life = " + m_RemainingLife;
		}
	}
	
	static private List<LevelLog> m_Logs; 
	
	// Use this for initialization
	void Awake ()
    {
        m_Logs = new List<LevelLog>();
    }
    
    void Start ()
    {
	}

	void OnDestroy()
	{
	}
	
	static public void Add(string i_ID, float i_TimeSpent, int i_RemainingLife)
	{
		m_Logs.Add(new LevelLog(i_ID, i_TimeSpent, i_RemainingLife));
	}

	// Clear all the logs
	static public void Clear()
	{
		m_Logs.Clear();
	}
}
