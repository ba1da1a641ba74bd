/*
 * Pooled HUD effect that plays a shocked-in animation when taken from the pool. It fires the out
 * trigger one second before its lifetime ends and then returns itself to PoolManager. m_Timer
 * holds the start time, and -1 means inactive.
 */
using UnityEngine;
using DRAVATRO.Attribute;

public class PerilShockerHUDFx : MonoBehaviour
{
	#region Members
	private const string SHOCKED_CONTROLLER_PATH = "Assets/Art/FX/Animation/fxHUD_Shocked.controller";

	[DRAVATRO.Attribute.ControllerParameter(SHOCKED_CONTROLLER_PATH)]
	public int m_ShockedTrigger_IN;
	[DRAVATRO.Attribute.ControllerParameter(SHOCKED_CONTROLLER_PATH)]
	public int m_ShockedTrigger_OUT;

	private bool m_ShownOutTrigger = false;
	private Animator m_Anim;

	public float m_ReturnIn = 1.5f;
	private float m_Timer = -1.0f;
	public float Timer {get {return m_Timer;}}
	#endregion

	/// <summary>
	/// Resetting the flag lets the out trigger fire again for the new lifetime.
	/// </summary>
	public void SetTime(float i_Time)
	{
		m_ReturnIn = i_Time;
		m_ShownOutTrigger = false;
	}

	#region MonoBehaviour
	void PoolOnStart()
	{
		m_Anim = GetComponent<Animator>();
		m_Anim.SetTrigger(m_ShockedTrigger_IN);
		m_Timer = Time.time;
	}

	void PoolOnDestroy()
	{
		m_Timer = -1.0f;
	}

	void Update()
	{
		if(m_Timer != -1.0f)
		{
			// With m_ReturnIn at 1.5, the out trigger fires at 0.5 s and the object is pooled at
			// 1.5 s; with a value below 1, the out trigger fires on the first Update.
			if(Time.time - m_Timer >= m_ReturnIn)
			{
				PoolManager.Instance.PoolObject(gameObject);
				m_Timer = -1.0f;
			}
			else if(Time.time - m_Timer >= (m_ReturnIn - 1.0f))
			{
				if(!m_ShownOutTrigger)
				{
					m_Anim.SetTrigger(m_ShockedTrigger_OUT);
					m_ShownOutTrigger = true;
				}
			}
		}
	}
	#endregion
}
