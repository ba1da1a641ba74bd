/*
 * An action menu for one saved custom circuit. LoadPopup queues the window with a one-shot static
 * callback, which the instance invokes in Start after localizing its labels; the caller then calls
 * SetupPopup and assigns the race, edit, delete and upload actions. The chosen action is stored as
 * the end callback and runs from OnDestroy once the popup closes. Edit on a completed circuit,
 * delete and upload first open a confirmation popup, and that popup's accept handler does the
 * storing and closing.
 */
using UnityEngine;
using UnityEngine.UI;
using DRAVATRO;
using DRAVATRO.UI;
using DRAVATRO.Audio;
using TMPro;

public class CustomCircuitPopup : BaseWindow
{
    public delegate void CallbackEnd();
    public delegate void LoadedCallback(CustomCircuitPopup ao_Popup);

    [Header("Custom Circuit Popup")]
    public EventButton m_BtnRace = null;
    public EventButton m_BtnEdit = null;
    public EventButton m_BtnDelete = null;
    public EventButton m_BtnUpload = null;
    public TextMeshProUGUI m_LabelRace = null;
    public TextMeshProUGUI m_LabelEdit = null;
    public TextMeshProUGUI m_LabelDelete = null;
    public TextMeshProUGUI m_LabelUpload = null;

    private static LoadedCallback m_LoadedCallback = null;

    /// <summary>
    /// Holds the chosen action, which OnDestroy invokes. Null means closing does nothing further.
    /// </summary>
    private CallbackEnd m_Callback_End = null;

    public CallbackEnd m_Callback_Race   = null;
    public CallbackEnd m_Callback_Edit   = null;
    public CallbackEnd m_Callback_Delete = null;
    public CallbackEnd m_Callback_Upload = null;
    private CircuitSave m_CircuitData = null;

    void Start()
    {
        m_LabelRace.text   = LocalizationManager.Instance.GetString(LocID.id_CircuitCustomPopup_BtnRace);
        m_LabelEdit.text   = LocalizationManager.Instance.GetString(LocID.id_CircuitCustomPopup_BtnEdit);
        m_LabelDelete.text = LocalizationManager.Instance.GetString(LocID.id_CircuitCustomPopup_BtnDelete);
        m_LabelUpload.text = LocalizationManager.Instance.GetString(LocID.id_CircuitCustomPopup_BtnUpload);

        if (m_LoadedCallback != null)
        {
            m_LoadedCallback(this);
            m_LoadedCallback = null;
        }
    }

    void OnDestroy()
    {
        if (m_Callback_End != null)
        {
            m_Callback_End();
        }
    }

    public void SetupPopup(CircuitSave i_CircuitData)
    {
        m_CircuitData = i_CircuitData;

        // Buttons are only disabled here, never re-enabled. Example: a playable circuit with
        // m_TimeCompletion 0 keeps Race enabled but has Upload disabled, while an unplayable
        // circuit loses both.
        if(!m_CircuitData.m_Playable)
        {
            m_BtnRace.disabled = true;
            m_BtnUpload.disabled = true;
        }

        if(m_CircuitData.m_TimeCompletion == 0)
        {
            m_BtnUpload.disabled = true;
        }
    }

    public void OnClick_Close()
    {
        // Clearing the end callback makes a plain close fire none of the assigned actions.
        m_Callback_End = null;
        Close();
    }

    public void OnClick_Race()
    {
        m_Callback_End = m_Callback_Race;
        // Boosters are reset before the popup closes, and the race action then runs from
        // OnDestroy.
        BoosterManager.Instance.ResetBooster();
        AudioManager.Instance.m_MenuAudioHandler.Play(AudioID_Global.ui_button_race);
        Close();
    }

    public void OnClick_Edit()
    {
        // A nonzero completion time sends the edit through a confirmation popup. With zero, the
        // edit action is chosen at once.
        if (m_CircuitData.m_TimeCompletion != 0)
        {
            BasePopup<ConfirmationPopup>.LoadPopup(ConfirmEditPopupLoaded);
        }
        else
        {
            m_Callback_End = m_Callback_Edit;
            Close();
        }
    }

    protected void ConfirmEditPopupLoaded(ConfirmationPopup ao_Popup)
    {
        ao_Popup.SetInfoPopup(LocalizationManager.Instance.GetString(LocID.id_Confirmations_EditTrack_Title),
                              LocalizationManager.Instance.GetString(LocID.id_Confirmations_EditTrack_Message),
                              LocalizationManager.Instance.GetString(LocID.id_ConfirmationBtn_Edit),
                              LocalizationManager.Instance.GetString(LocID.id_ConfirmationBtn_Cancel));

        // Only the accept path is wired. When the confirmation popup is destroyed after Accept,
        // OnAcceptEdit closes this popup too, which then runs m_Callback_Edit. Cancel leaves this
        // popup open.
        ao_Popup.m_Callback_Accept = OnAcceptEdit;
    }

    public void OnAcceptEdit()
    {
        m_Callback_End = m_Callback_Edit;
        Close();
    }

    public void OnClick_Delete()
    {
        // Deletion always asks first, through DeletePopup, whose accept handler calls
        // OnAcceptDelete.
        BasePopup<DeletePopup>.LoadPopup(ConfirmDeletePopupLoaded);
    }

    protected void ConfirmDeletePopupLoaded(DeletePopup ao_Popup)
    {
        ao_Popup.SetInfoPopup(LocalizationManager.Instance.GetString(LocID.id_Confirmations_DeleteTrack_Title),
                              LocalizationManager.Instance.GetString(LocID.id_Confirmations_DeleteTrack_Message),
                              LocalizationManager.Instance.GetString(LocID.id_ConfirmationBtn_Delete),
                              LocalizationManager.Instance.GetString(LocID.id_ConfirmationBtn_Cancel));

        ao_Popup.m_Callback_Accept = OnAcceptDelete;
    }

    public void OnAcceptDelete()
    {
        m_Callback_End = m_Callback_Delete;
        Close();
    }

    public void OnClick_Upload()
    {
        BasePopup<ConfirmationPopup>.LoadPopup(ConfirmUploadPopupLoaded);
    }

    protected void ConfirmUploadPopupLoaded(ConfirmationPopup ao_Popup)
    {
        ao_Popup.SetInfoPopup(LocalizationManager.Instance.GetString(LocID.id_Confirmations_UploadTrack_Title),
                              LocalizationManager.Instance.GetString(LocID.id_Confirmations_UploadTrack_Message),
                              LocalizationManager.Instance.GetString(LocID.id_ConfirmationBtn_Share),
                              LocalizationManager.Instance.GetString(LocID.id_ConfirmationBtn_Cancel));

        // As with edit and delete, accepting closes this popup with the upload action chosen, and
        // cancelling leaves it open.
        ao_Popup.m_Callback_Accept = OnAcceptUpload;
    }

    public void OnAcceptUpload()
    {
        m_Callback_End = m_Callback_Upload;
        Close();
    }

    public static bool LoadPopup(LoadedCallback ao_Callback)
    {
        // Returns false without opening a window while another load is pending or the window
        // manager is destroyed.
        if (m_LoadedCallback == null && !WindowManager.IsDestroyed())
        {
            m_LoadedCallback = ao_Callback;
            WindowManager.Instance.AddWindow(WindowID.ID.CustomCircuitPopup);
            return true;
        }
        else
        {
            return false;
        }
    }
}
