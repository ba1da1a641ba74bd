/*
 * Runs one lane shock effect on a pooled object. PoolOnStart plays the warning animation and a
 * looping sound and starts a timer. After m_WarnTime, Update switches the effect to active. One
 * second before m_ReturnIn ends, it plays the out animation and turns off the collider, then it
 * returns the object to the pool. SetTime sets both durations.
 */
using UnityEngine;

public class PerilShockerLaneFx : MonoBehaviour
{
	private const string LANE_CONTROLLER_PATH = "Assets/Art/FX/Animation/fxPeril_LaneSparks.controller";

	[DRAVATRO.Attribute.ControllerParameter(LANE_CONTROLLER_PATH)]
	public int m_LaneTrigger_OUT;
	[DRAVATRO.Attribute.ControllerParameter(LANE_CONTROLLER_PATH)]
	public int m_LaneTrigger_IN;
	[DRAVATRO.Attribute.ControllerParameter(LANE_CONTROLLER_PATH)]
	public int m_LaneTrigger_WARN;

	public float m_ReturnIn = 1.5f;

	private float m_WarnTime = 2f;
	/// <summary>
	/// -1 marks an idle effect, and each Update branch checks it.
	/// </summary>
	private float m_Timer = -1;
	private bool m_ShownOutTrigger = false;
	private bool m_IsWarningOver = false;

	Animator m_Anim;
	Collider m_Collider;

	public void SetTime(float i_Time, float i_WarnTime)
	{
		m_ReturnIn = i_Time;
		m_ShownOutTrigger = false;
		m_WarnTime = i_WarnTime;
	}

	void PoolOnStart()
	{
		m_Collider = GetComponent<Collider>();
		// Re-enables the collider turned off near the end of the previous cycle.
		m_Collider.enabled = true;

		m_Anim = GetComponent<Animator>();
		m_Anim.SetTrigger(m_LaneTrigger_WARN);

		m_Timer = Time.time;
		DRAVATRO.Singleton<DRAVATRO.Audio.AudioManager>.Instance.m_RaceAudioHandler.Play(DRAVATRO.Audio.AudioID_Global.obj_electricshock_idle_loop, transform);
	}
	void PoolOnDestroy()
	{
		m_Timer = -1f;
		DRAVATRO.Singleton<DRAVATRO.Audio.AudioManager>.Instance.m_RaceAudioHandler.Stop(DRAVATRO.Audio.AudioID_Global.obj_electricshock_idle_loop);
	}

	// Update is called once per frame
	void Update()
	{
		if (m_Timer != -1 && !m_IsWarningOver && Time.time - m_Timer >= m_WarnTime)
		{
			m_Anim.SetTrigger(m_LaneTrigger_IN);
			m_Timer = Time.time;
			m_IsWarningOver = true;
		}
		else if (m_Timer != -1 && m_IsWarningOver && Time.time - m_Timer >= m_ReturnIn)
		{
			PoolManager.Instance.PoolObject(gameObject);
			m_IsWarningOver = false;
			m_Timer = -1;
		}
		else if (m_Timer != -1 && m_IsWarningOver && Time.time - m_Timer >= m_ReturnIn - 1 && !m_ShownOutTrigger)
		{
			m_Anim.SetTrigger(m_LaneTrigger_OUT);
			m_ShownOutTrigger = true;
			m_Collider.enabled = false;
		}
	}
}
