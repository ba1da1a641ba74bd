/*
 * One save slot in the custom circuit window. InitPanels shows a new-circuit button when the
 * slot's CircuitSave has no circuit or decor pieces, and otherwise a summary with the best time,
 * an incomplete icon and a screenshot. New opens a theme popup whose accept callback sets the
 * theme and loads the editor. An existing slot opens CustomCircuitPopup with race, edit, delete
 * and upload callbacks. Each loading callback marks the circuit as custom before loading and then
 * closes the window; delete resets the save and refreshes the window.
 */
using DRAVATRO;
using DRAVATRO.Audio;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class LoadGamePanel : MonoBehaviour
{
    [Header("New")]
    public GameObject           m_NewCircuitGroup;
    public TextMeshProUGUI      m_NewCircuiLabel;

    [Header("Circuit")]
    public GameObject           m_LoadCircuitGroup;
    public TextMeshProUGUI      m_TimeCompletionLabel;
    public GameObject           m_IncompleteIcon;
    public RawImage             m_ImageIcon;

    [Header("References")]
    public Sprite               m_MissingIcon;
    
    private Texture2D           m_SnapShot;
    private CircuitSave         m_CircuitData;
    private CircuitCustomWindow m_CustomWindow;

    public void InitPanels(CircuitSave i_CircuitData, CircuitCustomWindow i_CustomWindow)
    {
        m_NewCircuiLabel.text = LocalizationManager.Instance.GetString(LocID.id_CircuitCustomWindow_BtnNew);
        m_CustomWindow = i_CustomWindow;
        m_CircuitData = i_CircuitData;

        // A slot counts as empty only when both piece lists are empty.
        bool empty = (m_CircuitData.m_CircuitPieceList.Count <= 0 && m_CircuitData.m_DecorPieceList.Count <= 0);
        m_NewCircuitGroup.SetActive(empty);
        m_LoadCircuitGroup.SetActive(!empty);
        
        // A time of exactly 0 is treated as no recorded time and shows "--:--".
        if(i_CircuitData.m_TimeCompletion == 0.0f)
        {
            m_TimeCompletionLabel.text = "--:--";
        }
        else
        {
            m_TimeCompletionLabel.text = TimeFormat.TimeString(i_CircuitData.m_TimeCompletion);
        }

        m_IncompleteIcon.SetActive(!m_CircuitData.m_Playable);

        // An empty screenshot leaves the current texture in place; if the texture is still null
        // afterwards, the sprite m_MissingIcon is used instead.
        if(m_CircuitData.m_Screenshot.Length > 0)
        {
            m_ImageIcon.texture = ScreenshotHelper.DecodeTexture(m_CircuitData.m_Screenshot);
        }

        if(m_ImageIcon.texture == null)
        {
            m_ImageIcon.texture = m_MissingIcon.texture;
        }
    }

    public void OnClick_New()
    {
        BasePopup<SelectThemePopup>.LoadPopup(this.SelectThemePopupLoaded);
        AudioManager.Instance.m_GeneralAudioHandler.Play(AudioID_Global.ui_button_press);
    }

    /// <summary>
    /// Runs once the theme popup has loaded, and sets OnAcceptTheme as its accept callback.
    /// </summary>
    protected void SelectThemePopupLoaded(SelectThemePopup ao_Popup)
    {
        ao_Popup.SetInfoPopup(LocalizationManager.Instance.GetString(LocID.id_SelectThemePopup_Title));
        ao_Popup.m_Callback_Accept = OnAcceptTheme;
    }

    // Callback
    public void OnAcceptTheme(ThemeType i_Theme)
    {
        // The chosen theme is written into the slot's save before that save is loaded into the
        // editor.
        m_CircuitData.m_Theme = i_Theme;
        // This flag is set before each LoadCircuit call in this class.
        CircuitLoader.Instance.m_IsCustomCircuit = true;
        CircuitManager.LoadCircuit(m_CircuitData, null, Gameflow.GameState.CircuitEditor, SceneID.ID.CircuitEditor);

        m_CustomWindow.Close(false);
    }

    public void OnClick_Circuit()
    {
        CustomCircuitPopup.LoadPopup(OnPopupLoad);
        AudioManager.Instance.m_GeneralAudioHandler.Play(AudioID_Global.ui_button_press);
    }

    public void OnPopupLoad(CustomCircuitPopup i_Popup)
    {
        i_Popup.SetupPopup(m_CircuitData);
        i_Popup.m_Callback_Race     = Callback_Race;
        i_Popup.m_Callback_Edit     = Callback_Edit;
        i_Popup.m_Callback_Delete   = Callback_Delete;
        i_Popup.m_Callback_Upload   = Callback_Upload;
    }

    // POPUP CALLBACK
    private void Callback_Race()
    {
        CircuitLoader.Instance.m_IsCustomCircuit = true;
        // Racing loads with SceneID.ID.None, while the editor paths name the CircuitEditor scene.
        CircuitManager.LoadCircuit(m_CircuitData, null, Gameflow.GameState.CircuitPlay, SceneID.ID.None);

        m_CustomWindow.Close(false);
    }

    private void Callback_Edit()
    {
        CircuitLoader.Instance.m_IsCustomCircuit = true;
        CircuitManager.LoadCircuit(m_CircuitData, null, Gameflow.GameState.CircuitEditor, SceneID.ID.CircuitEditor);

        m_CustomWindow.Close(false);
    }

    private void Callback_Delete()
    {
        // Resets the slot's data through CircuitLoader, then refreshes the window's panels and its
        // scroll view.
        CircuitLoader.Instance.ResetCircuitData(m_CircuitData);
        m_CustomWindow.UpdatePanels();
        m_CustomWindow.m_ScrollHelper.ForceUpdate(false);
    }

    private void Callback_Upload()
    {
        // Once the save request calls back, the slot goes through the same reset and refresh as
        // Callback_Delete.
        RequestHandler.Instance.SaveCircuit(m_CircuitData,
                                            () =>
                                            {
                                                Callback_Delete();
                                            });
    }
}
