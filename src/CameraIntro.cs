/*
 * Plays a three-stage camera intro before a race. Start spawns a hidden copy of the intro animator
 * prefab, hands it to the AnimatorCallback on this object, and subscribes to the kart-loaded and
 * loading-window-closed events. When the karts load, the poses for stages A and C are computed.
 * When the loading window closes, the animator is shown at pose A and the callback is enabled,
 * which starts the skip timer in Update. The A and B done callbacks move the animator and set the
 * trigger for the next stage. IntroCDoneCallback, or a touch after the minimum time, destroys the
 * animator and enters the level, which ends with the countdown popup.
 */
using UnityEngine;
using System.Collections;
using System.Xml.Serialization;

public class CameraIntro : DRAVATRO.Singleton<CameraIntro> 
{
	public GameObject 		m_IntroAnimator;
	public Animator 		m_IntroAnimatorInstance;
	private AnimatorCallback 	m_AnimatorCallback;

	public LevelData 		m_LevelData;
	
	private Vector3 m_CameraAPosition = new Vector3 ();
	private Quaternion m_CameraARotation = new Quaternion ();
	
	private Vector3 m_CameraBPosition = new Vector3 ();
	private Quaternion m_CameraBRotation =  new Quaternion ();
	
	private Vector3 m_CameraCPosition = new Vector3 ();
	private Quaternion m_CameraCRotation = new Quaternion ();
	
	/// <summary>
	/// Passed to the ControllerParameter attributes on the two trigger ids below.
	/// </summary>
	private const string CAMERA_CONTROLLER_PATH = "Assets/Art/Character/chaCameraTowing/chaCameraTowing.controller";

	[DRAVATRO.Attribute.ControllerParameter(CAMERA_CONTROLLER_PATH)]
	public int m_GoIntroB;

	[DRAVATRO.Attribute.ControllerParameter(CAMERA_CONTROLLER_PATH)]
	public int m_GoIntroC;

	/// <summary>
	/// Widest capture aspect, as width over height, that SnapshotCoroutine allows.
	/// </summary>
	public float m_ScreenWidthRatio = 3.0f;
	/// <summary>
	/// Seconds the intro must have been visible before a touch may skip it.
	/// </summary>
	public float m_DisplayMinTime = 1.0f;

	private float m_Timer = 0;
	private bool m_IntroOver = false;
	
	void Start () 
	{
		// The instance stays inactive until the loading window closes, so none of the intro shows
		// during loading.
		m_IntroAnimatorInstance = Instantiate (m_IntroAnimator).GetComponent<Animator>();
		m_IntroAnimatorInstance.gameObject.SetActive(false);

		m_AnimatorCallback 		  = GetComponent<AnimatorCallback>();
		m_AnimatorCallback.m_Animator = m_IntroAnimatorInstance;
		// Enabled later in LoadingWindowClosed; Update reads this flag to know that the intro is
		// showing.
		m_AnimatorCallback.enabled 	  = false;

		m_LevelData = CircuitLoader.Instance.m_CurrentLevelData;
		
		CircuitManager.Instance.m_CallbackKartLoaded 	+= VehicleLoaded;

		DRAVATRO.LoadingWindow.m_CloseCallback			+= LoadingWindowClosed;
	}

	public override void OnDestroy ()
	{
		base.OnDestroy ();

		// Exists is checked so that Instance is not touched once the circuit manager is gone.
		if(CircuitManager.Exists())
			CircuitManager.Instance.m_CallbackKartLoaded -= VehicleLoaded;

		DRAVATRO.LoadingWindow.m_CloseCallback			-= LoadingWindowClosed;
	}

	void Update()
	{
		// The timer runs only while the intro shows, after the loading window has closed; a touch
		// can skip the intro only after m_DisplayMinTime seconds of it, and only once.
		if(m_AnimatorCallback.enabled)
			m_Timer += Time.deltaTime;
		if(m_Timer > m_DisplayMinTime && !m_IntroOver)
		{
			if(Input.touchCount > 0)
				IntroCDoneCallback();
		}
	}
	
	void VehicleLoaded()
	{
		Vector3 l_PlayerShipPosition = Vector3.zero;
		
		// Stage C sits at the midpoint between the player kart and the AI kart; for example, karts
		// at x 0 and x 4 give x 2. Its rotation is the inverse of the player kart's rotation.
		m_CameraCPosition = (CircuitManager.Instance.PlayerKart.transform.position + CircuitManager.Instance.AIKart.transform.position)/2;
		m_CameraCRotation = Quaternion.Inverse(CircuitManager.Instance.PlayerKart.transform.rotation);
		
		// Stage A's pose is computed from the circuit pieces at this same moment.
		SetCameraPosition();
	}
	
	void LoadingWindowClosed()
	{
		// Unsubscribes at once, so a second close of the loading window cannot restart the intro.
		DRAVATRO.LoadingWindow.m_CloseCallback -= LoadingWindowClosed;

		m_IntroAnimatorInstance.gameObject.SetActive (true);
		
		m_IntroAnimatorInstance.transform.position 	= m_CameraAPosition;
		m_IntroAnimatorInstance.transform.rotation 	= m_CameraARotation;
		
		m_AnimatorCallback.enabled = true;
		
		// A custom circuit with no completion time recorded gets a screenshot taken while the
		// intro plays.
		if(CircuitLoader.Instance.m_IsCustomCircuit && CircuitLoader.Instance.m_CurrentCircuitData.m_TimeCompletion == 0.0f)
			StartCoroutine(SnapshotCoroutine());
	}
	
	IEnumerator SnapshotCoroutine()
	{
		Rect captureRect = new Rect ();
		
		// Capture area is m_ScreenWidthRatio times the screen height wide but no wider than the
		// screen, inset by 20 pixels; on a 1920 by 1080 screen that is 1900 by 1060, centred.
		captureRect.width 	= Mathf.Min(Screen.height * m_ScreenWidthRatio, Screen.width) - 20.0f;
		captureRect.height 	= Screen.height - 20.0f;
		
		captureRect.x = (Screen.width - captureRect.width) / 2.0f;
		captureRect.y = (Screen.height - captureRect.height) / 2.0f;
		
		// ReadPixels reads the rendered frame, so it is placed after waits for the end of frame.
		yield return new WaitForEndOfFrame();
		
		Texture2D tex = new Texture2D((int)captureRect.width, (int)captureRect.height, TextureFormat.RGB24, false);
		
		yield return new WaitForEndOfFrame();
		
		tex.ReadPixels(captureRect, 0, 0, false);
		tex.Apply();

		// The encoded image is stored on the current circuit data, and then the temporary texture
		// is destroyed.
		CircuitLoader.Instance.m_CurrentCircuitData.m_Screenshot = ScreenshotHelper.EncodeTexture(tex);
		Destroy(tex);
	}
	
	//--------------------------------------------------------------------------------
	
	void SetCameraPosition()
	{
		float cameraPoints = 0;
		Vector3 cameraPosition = Vector3.zero;
		
		for(int c = 0; c < CircuitManager.Instance.CircuitPieces.Count; c++)
		{
			cameraPosition += CircuitManager.Instance.CircuitPieces[c].transform.position;
			cameraPoints++;
		}
		
		// Stage A sits at the average position of all circuit pieces, with its height capped at
		// 15; for example, pieces at y 10 and y 30 average 20, which is lowered to 15.
		m_CameraAPosition = cameraPosition / cameraPoints;
		
		
		if(m_CameraAPosition.y > 15)
			m_CameraAPosition.y = 15;
		
		// LookRotation uses the position itself as the direction, as if looking from the world
		// origin toward that point.
		m_CameraARotation = Quaternion.LookRotation(m_CameraAPosition);
		
		m_CameraARotation.x = m_CameraARotation.z = 0;
	}
	
	public void IntroADoneCallback()
	{
		// Level data may supply a fixed stage B pose; a zero position means none is set, and the
		// animator keeps its current pose.
		if(m_LevelData != null && m_LevelData.m_CameraIntroBPosition != Vector3.zero)
		{
			m_IntroAnimatorInstance.transform.position	= m_LevelData.m_CameraIntroBPosition;
			m_IntroAnimatorInstance.transform.rotation 	= m_LevelData.m_CameraIntroBRotation;
		}
		
		m_IntroAnimatorInstance.SetTrigger (m_GoIntroB); 	
	}
	
	public void IntroBDoneCallback()
	{
		m_IntroAnimatorInstance.transform.position 	= m_CameraCPosition;
		m_IntroAnimatorInstance.transform.rotation	= m_CameraCRotation;
		
		m_IntroAnimatorInstance.SetTrigger (m_GoIntroC); 
	}
	
	public void IntroCDoneCallback()
	{
		m_AnimatorCallback.enabled = false;
		m_IntroAnimatorInstance.gameObject.SetActive (false);
		// Once the animator object is destroyed the intro cannot replay, and m_IntroOver then
		// stops Update from skipping a second time.
		DestroyImmediate (m_IntroAnimatorInstance.gameObject);

		// EnteredLevelCallback is handed to the tutorial manager to run once the level is entered.
		TutorialManager.Instance.EnterLevel (EnteredLevelCallback);

		m_IntroOver = true;
	}

	void EnteredLevelCallback()
	{
		BasePopup<CountdownPopup>.LoadPopup ((CountdownPopup popup) => {
			popup.StartCountdown ();
		});
				
		// Disabling this component stops Update for the rest of the scene.
		this.enabled = false;
	}
}
