/*
 * Shows the result of a race on a circuit held in CircuitLoader's current circuit data, and offers
 * to replay it, reopen it in the circuit editor or upload it. Start fills the localized labels. On
 * a win it passes the HUD's race time to CircuitLoader.SaveCircuitData. It then shows the
 * circuit's stored completion time and enables upload only when that time is nonzero. Upload goes
 * through a confirmation popup and RequestHandler.SaveCircuit, and success resets the circuit data
 * and loads the navigation scene. The audio snapshot set in Start is removed in OnDestroy.
 */
using UnityEngine;
using TMPro;
using DRAVATRO;

public class ResultCustomPopup : BaseWindow
{
    [Header("Result")]
    public TextMeshProUGUI m_TitleLabel;
    public TextMeshProUGUI m_YourTimeLabel;
    public TextMeshProUGUI m_BestTimeLabel;
    public TextMeshProUGUI m_YourTimeDone;
    public TextMeshProUGUI m_BestTimeDone;
    public TextMeshProUGUI m_LabelReplay;
    public TextMeshProUGUI m_LabelEdit;
    public TextMeshProUGUI m_LabelUpload;
    public DRAVATRO.UI.EventButton m_BtnUpload;
    /// <summary>
    /// Overwritten in Start with CircuitLoader's current circuit data, so any value assigned in the
    /// Inspector is replaced before any handler reads it.
    /// </summary>
    public CircuitSave m_CircuitData;

    /// <summary>
    /// Set by the first Edit or Restart and never cleared here, so only one of those two actions
    /// runs per popup; upload does not check it.
    /// </summary>
    private bool m_Click;

    // Use this for initialization
    void Start()
    {
        m_IsPopup = true;

        // Must come before SaveTime and the best-time check below, which both read m_CircuitData.
        m_CircuitData = CircuitLoader.Instance.m_CurrentCircuitData;

        m_LabelReplay.text = LocalizationManager.Instance.GetString(LocID.id_ResultCustomPopup_Replay);
        m_LabelEdit.text = LocalizationManager.Instance.GetString(LocID.id_CircuitCustomPopup_BtnEdit);
        m_LabelUpload.text = LocalizationManager.Instance.GetString(LocID.id_CircuitCustomPopup_BtnUpload);

        // A lost race blanks the your-time fields and saves nothing; a won race leaves the title
        // empty and lets SaveTime fill m_YourTimeDone.
        if (CircuitManager.Instance.Lost)
        {
            m_TitleLabel.text = LocalizationManager.Instance.GetString(LocID.id_ResultCustomPopup_Fail);

            m_YourTimeLabel.text = string.Empty;
            m_YourTimeDone.text = string.Empty;
        }
        else
        {
            m_TitleLabel.text = string.Empty;

            m_YourTimeLabel.text = LocalizationManager.Instance.GetString(LocID.id_ResultCustomPopup_Time);

            // Record time.
            SaveTime();
        }
        m_BestTimeLabel.text = LocalizationManager.Instance.GetString(LocID.id_ResultCustomPopup_Success);

        // Runs after SaveTime, so on a win it sees whatever SaveCircuitData left in
        // m_TimeCompletion; exactly 0 counts as no recorded time, showing "--:--" and disabling
        // upload.
        if (m_CircuitData.m_TimeCompletion == 0f)
        {
            m_BestTimeDone.text = "--:--";

            m_BtnUpload.enabled = false;
        }
        else
        {
            m_BestTimeDone.text = TimeFormat.TimeString(m_CircuitData.m_TimeCompletion);

            m_BtnUpload.enabled = true;
        }
        
        // Paired with RemoveSnapshot in OnDestroy, so this audio snapshot lasts as long as the
        // popup object exists.
        DRAVATRO.Audio.AudioManager.Instance.SetSnapshot(DRAVATRO.Audio.AudioManager.Instance.m_ResultPauseScreen, 2f);

		CircuitManager.Instance.RemovePreloadPopup();
	}

	void OnDestroy()
    {
        DRAVATRO.Audio.AudioManager.Instance.RemoveSnapshot(1f);
    }

    /// <summary>
    /// With no HUD window open nothing is saved and m_YourTimeDone keeps its previous text; the
    /// label shows the circuit data's time after saving, not the raw HUD time.
    /// </summary>
    public void SaveTime()
    {
        HUDWindow l_HUDWindow = WindowManager.Instance.GetWindow(WindowID.ID.HUDWindow) as HUDWindow;
        if (l_HUDWindow != null)
        {
            CircuitLoader.Instance.SaveCircuitData(l_HUDWindow.CurrentTime);

            m_YourTimeDone.text = TimeFormat.TimeString(m_CircuitData.m_TimeCompletion);
        }
    }

    /// <summary>
    /// The back button behaves like the Edit button and reports the press as handled.
    /// </summary>
    public override bool OnBackButton()
    {
        OnClick_Edit();

        return true;
    }

    public void OnClick_Edit()
    {
        if (!m_Click)
        {
            m_Click = true;

            // The HUD is closed before the editor load starts, and this popup closes only after
            // LoadCircuit has been called.
            HUDWindow l_HUDWindow = WindowManager.Instance.GetWindow(WindowID.ID.HUDWindow) as HUDWindow;
            if (l_HUDWindow != null)
            {
                l_HUDWindow.Close(true);
            }

            CircuitManager.LoadCircuit(m_CircuitData, null, Gameflow.GameState.CircuitEditor, SceneID.ID.CircuitEditor);

            Close();
        }
    }

    public void OnClick_Restart()
    {
        if (!m_Click)
        {
            m_Click = true;
            // Unlike Edit, Restart closes itself first, then the HUD, and restores the previous
            // game state before loading the circuit in play mode.
            Close();

            HUDWindow l_HUDWindow = WindowManager.Instance.GetWindow(WindowID.ID.HUDWindow) as HUDWindow;
            if (l_HUDWindow != null)
            {
                l_HUDWindow.Close(true);
            }

            Gameflow.Instance.SetState(Gameflow.Instance.PreviousState);
            CircuitManager.LoadCircuit(m_CircuitData, null, Gameflow.GameState.CircuitPlay);
        }
    }
    
    public void OnClick_Upload()
    {
        BasePopup<ConfirmationPopup>.LoadPopup(ConfirmUploadPopupLoaded);
    }

    /// <summary>
    /// Called once the confirmation popup is loaded; only the accept action is wired, so cancelling
    /// does nothing here.
    /// </summary>
    protected void ConfirmUploadPopupLoaded(ConfirmationPopup ao_Popup)
    {
        ao_Popup.SetInfoPopup(LocalizationManager.Instance.GetString(LocID.id_Confirmations_UploadTrack_Title), LocalizationManager.Instance.GetString(LocID.id_Confirmations_UploadTrack_Message),
                              LocalizationManager.Instance.GetString(LocID.id_ConfirmationBtn_Share), LocalizationManager.Instance.GetString(LocID.id_ConfirmationBtn_Cancel));

        ao_Popup.m_Callback_Accept = OnAcceptUpload;
    }

    public void OnAcceptUpload()
    {
        // Only the success path continues, through OnUploadSuccess.
        RequestHandler.Instance.SaveCircuit(m_CircuitData, () => OnUploadSuccess());
    }

    public void OnUploadSuccess()
    {
        HUDWindow l_HUDWindow = WindowManager.Instance.GetWindow(WindowID.ID.HUDWindow) as HUDWindow;
        if (l_HUDWindow != null)
        {
            l_HUDWindow.Close(true);
        }

        // The circuit data is reset once the upload has succeeded.
        CircuitLoader.Instance.ResetCircuitData(m_CircuitData);

        // The next scene, state and window are set as static fields on LoadingWindow before that
        // window is added.
        LoadingWindow.m_NextScene = SceneID.ID.Navigation;
        LoadingWindow.m_NextState = Gameflow.GameState.CustomCircuit;
        LoadingWindow.m_NextWindow = WindowID.ID.CircuitCustomWindow;
        WindowManager.Instance.AddWindow(WindowID.ID.LoadingWindow);

        Close();
    }
}
