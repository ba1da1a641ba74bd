using UnityEngine;
using DRAVATRO;
using DRAVATRO.Attribute;

[System.Serializable]
public class KartFx
{
	public KartFxType	m_Type;
	
	// Property
	public float	TimeToDo
	{
		get {return m_TimeToDo;}
		set {m_TimeToDo = value;}
	}
	
	// Property
	public float	TimeDone
	{
		get {return m_TimeDone;}
		set {m_TimeDone = value;}
	}
	
	[ResourceName]
	public string		m_FxName;
	public string		m_FxParentName;
	
	[HideInInspector]
	public Transform	m_FxParent;
	float			m_TimeToDo; 	// number of seconds to keep the Fx in the scene. Can be  0 if the fx is always on
	float			m_TimeDone;   // used to get what time the fx as been applied in the scene.
	
	GameObject		m_FxObject;		// null if the Fx is not yet in the scene
	Animator		m_FxAnimator; 
	
	public string	m_StartTrigger = string.Empty;
	
	public string	m_StopTrigger = string.Empty;
	
	/// <summary>
	/// Seconds before the effect's end at which the stop trigger is sent.
	/// </summary>
	public float	m_TimeBeforeEndToCallStopTrigger;
	
	bool			m_DidStopTrigger;			// whether the stop trigger for its animation was pushed manually
	
	// Property
	public GameObject	FxObject
	{
		get {return m_FxObject;}
		set {m_FxObject = value;}
	}
	
	// Property
	public Animator	FxAnimator
	{
		get {return m_FxAnimator;}
		set {m_FxAnimator = value;}
	}
	
	// Property
	public bool	DidStopTrigger
	{
		get {return m_DidStopTrigger;}
		set {m_DidStopTrigger = value;}
	}
}
