/*
 * Popup telling the player the game is not over, with buttons to resume or to open community
 * tracks. LoadPopup stores a callback and adds the window, and Start passes the new instance to
 * that callback once. There the caller can set texts through SetInfoPopup and assign
 * m_CallbackEnd, which OnDestroy invokes whichever button closed the popup.
 */
using DRAVATRO;
using UnityEngine;
using TMPro;

public class GameNotOverPopup : BaseWindow
{
    public delegate void CallbackEnd();

    public delegate void LoadedCallback(GameNotOverPopup ao_Popup);

    [Header("Message Popup")]
    public TextMeshProUGUI m_TitleLabel;
    public TextMeshProUGUI m_MessageLabel;
    public TextMeshProUGUI m_CommunityButtonLabel;

    public GameNotOverPopup.CallbackEnd m_CallbackEnd;

    /// <summary>
    /// Non-null while a load is pending; a second LoadPopup call returns false until Start consumes
    /// it.
    /// </summary>
    private static GameNotOverPopup.LoadedCallback m_LoadedCallback = null;

    //=================================================================================

    // Use this for initialization
    private void Start()
    {
        m_IsPopup = true;

        if (GameNotOverPopup.m_LoadedCallback != null)
        {
            GameNotOverPopup.m_LoadedCallback(this);
            GameNotOverPopup.m_LoadedCallback = null;
        }
    }

    //=================================================================================

    private void OnDestroy()
    {
        // Runs on every destruction, so the end callback fires after Resume and after Community
        // alike.
        if (m_CallbackEnd != null)
        {
            m_CallbackEnd();
        }
    }

    //=================================================================================

    public void SetInfoPopup(string _Title, string _message)
    {
        m_TitleLabel.text = _Title;
        m_MessageLabel.text = _message;
        
        // The community button label always comes from localization, unlike the title and message
        // passed in.
        m_CommunityButtonLabel.text = Singleton<LocalizationManager>.Instance.GetString(LocID.id_GameNotOverPopup_BtnCommunity);
    }

    //=================================================================================

    /* Close */

    public void OnClick_Resume()
    {
        Close();
    }

    public void OnClickCommunity()
    {
        Singleton<Gameflow>.Instance.SetState(Gameflow.GameState.CommunityCircuit);
        Singleton<WindowManager>.Instance.AddWindow(WindowID.ID.GalleryWindow);
        // Layer 40 is set on this popup after the gallery window is added and before the popup
        // closes.
        Singleton<WindowManager>.Instance.SetLayer(this, 40);
        Close();
    }

    //=================================================================================

    public static bool LoadPopup(GameNotOverPopup.LoadedCallback ao_Callback)
    {
        // Fails when another load is pending or the WindowManager is already destroyed.
        if (GameNotOverPopup.m_LoadedCallback == null && !Singleton<WindowManager>.IsDestroyed())
        {
            GameNotOverPopup.m_LoadedCallback = ao_Callback;
            Singleton<WindowManager>.Instance.AddWindow(WindowID.ID.GameNotOverPopup);
            return true;
        }
        return false;
    }
}
