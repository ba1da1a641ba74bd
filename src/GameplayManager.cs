/*
 * Keeps a gameplay singleton across scene loads, holding a public win flag and calling IntroScreen
 * once from Start.
 */
using UnityEngine;

public class GameplayManager : DRAVATRO.Singleton<GameplayManager>
{
	public bool m_win;
	public override void Awake() 
	{
		DRAVATRO.Singleton<GameplayManager>.m_DontDestroyOnLoad = true;
		base.Awake();
	}

	// Use this for initialization
	void Start () 
    {
		IntroScreen();
	}

	void IntroScreen ()
	{
	
	}

	public void OutroScreen (DRAVATRO.WindowID.ID _NextScreen)
	{
	
	}
}
