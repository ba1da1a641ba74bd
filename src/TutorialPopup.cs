/*
 * Tutorial help popup that stays invisible for a delay, then pauses the circuit and shows a help
 * page with a goldfish wearing the first kart's hat. Setup fills the title, text and image from
 * the help index and schedules InvokeSetup. Awake only hides the popup, and InvokeSetup runs the
 * base Awake when it becomes visible. Closing plays the fish's exit animation, waits one second,
 * unpauses, and then runs the caller's callback or, outside the circuit editor, a countdown popup
 * to resume.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

using DRAVATRO;

public class TutorialPopup : BaseWindow
{
	[Header("Tutorial Popup")]
	public TextMeshProUGUI m_LabelTitle;
	public TextMeshProUGUI m_LabelDescription;
	public Image	   m_Image;
	public TextMeshProUGUI m_LabelButton;
	public Transform	m_FishParent;

	public HelpData		m_Data;

	System.Action	m_CloseCallback;
	Goldfish		m_Fish;
	bool			m_Closing;

	protected override void Awake()
	{
		GetComponent<CanvasGroup>().alpha = 0f;
	}

	public void Setup(int i_HelpIndex, float i_Time, System.Action i_Callback)
	{
		m_CloseCallback = i_Callback;
		m_Closing = false;

		// Keys come from templates filled with a two-digit, one-based index; e.g. index 0 formats
		// as 01.
		m_LabelTitle.text = LocalizationManager.Instance.GetString(string.Format(m_Data.m_TitleTemplate, (i_HelpIndex + 1).ToString("00")));
		m_LabelDescription.text = LocalizationManager.Instance.GetString(string.Format(m_Data.m_MessageTemplate, (i_HelpIndex + 1).ToString("00")));
		// i_HelpIndex must be a valid index into m_Data.m_Helps.
		m_Image.sprite = m_Data.m_Helps[i_HelpIndex].m_Sprite;
		m_Image.SetNativeSize();

		// Invoke finds the method by name, so renaming InvokeSetup breaks this call without a
		// compile error.
		Invoke("InvokeSetup", i_Time);
	}

	void InvokeSetup()
	{
		GetComponent<CanvasGroup>().alpha = 1f;
		base.Awake();

		m_IsPopup = true;

		m_LabelButton.text = LocalizationManager.Instance.GetString(LocID.id_TutorialPopup_Ok);
		CircuitManager.Instance.isGamePaused = true;

		SpawnFish();
	}

	void SpawnFish()
	{
		// Takes the first kart from the kart manager, so that list must not be empty.
		KartItem kartItem = KartManager.Instance.GetKarts()[0];
		GoldfishData.GoldfishInfo goldfishInfo = KartManager.Instance.GetGoldfish(kartItem);
		GameObject gGoldFish = goldfishInfo.InstantiateGoldfish(true);
		m_Fish = gGoldFish.GetComponent<Goldfish>();
		m_Fish.WearHat(kartItem);

		gGoldFish.transform.SetLayerRecursive("UI");
		gGoldFish.transform.SetParent(m_FishParent);
		// Local transform is reset so the fish sits exactly on m_FishParent.
		gGoldFish.transform.localPosition = Vector3.zero;
		gGoldFish.transform.localRotation = Quaternion.identity;
		gGoldFish.transform.localScale = Vector3.one;
	}

	void DespawnFish()
	{
		m_Fish.SetAnim(GoldfishAnim.TutoOut);
	}

	public override bool OnBackButton()
	{
		OnClick_Back();

		return true;
	}

	public void OnClick_Back()
	{
		DespawnFish();

		// Waits one second for the exit animation. Repeated presses queue extra calls, which
		// m_Closing turns into no-ops.
		Invoke("CloseWindow", 1f);
	}

	void CloseWindow()
	{
		if(!m_Closing)
		{
			m_Closing = true;

			CircuitManager.Instance.isGamePaused = false;
			Close(false);

			if(m_CloseCallback != null)
				m_CloseCallback();
			else if (Gameflow.Instance.CurrentState != Gameflow.GameState.CircuitEditor)
			{
				BasePopup<CountdownPopup>.LoadPopup((CountdownPopup popup) => 
				{
					popup.StartUnpause();
				});
			}
		}
	}
}
