/*
 * Shows a popup reporting a circuit error. LoadPopup stores a one-shot static callback and asks
 * WindowManager for the window. The new instance hands itself to that callback in Awake, so the
 * caller can fill in the error text through SetError.
 */
using UnityEngine;
using UnityEngine.UI;
using DRAVATRO;
using DRAVATRO.Attribute;
using TMPro;

public class CircuitErrorPopup : BaseWindow
{
    public delegate void LoadedCallback(CircuitErrorPopup ao_Popup);

    [Header("Circuit Error Popup")]
    public TextMeshProUGUI m_TitleLabel;
    public TextMeshProUGUI m_MessageLabel;
    public TextMeshProUGUI m_ErrorMessageLabel;

    /// <summary>
    /// Only one load can be pending at a time, and LoadPopup refuses new requests while this is
    /// non-null.
    /// </summary>
    private static LoadedCallback m_LoadedCallback = null;

    protected override void Awake()
    {
        base.Awake();
        m_IsPopup = true;

        // The title and message are set after the callback runs, so they overwrite anything it
        // wrote to those two labels.
        if (m_LoadedCallback != null)
        {
            m_LoadedCallback(this);
            m_LoadedCallback = null;
        }

        m_TitleLabel.text   = LocalizationManager.Instance.GetString(LocID.id_CircuitErrorPopup_Title);
        m_MessageLabel.text = LocalizationManager.Instance.GetString(LocID.id_CircuitErrorPopup_Message);
    }

    public void SetError(string i_Error)
    {
        m_ErrorMessageLabel.text = i_Error;
    }

    public void OnClick_Close()
    {
        Close(false);
    }

    public static bool LoadPopup(LoadedCallback ao_Callback)
    {

        // Returns false without adding a window when a load is still pending or the window manager
        // is gone.
        if (m_LoadedCallback == null && !WindowManager.IsDestroyed())
        {
            m_LoadedCallback = ao_Callback;
            WindowManager.Instance.AddWindow(WindowID.ID.CircuitErrorPopup);
            return true;
        }
        else
        {
            return false;
        }
    }
}
