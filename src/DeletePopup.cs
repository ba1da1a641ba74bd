/*
 * A deletion dialog built the same way as ConfirmationPopup. The button handlers record the accept
 * or cancel action and close the window, and OnDestroy runs whichever action was recorded.
 * SetInfoPopup sets the title, message and captions, using localized Yes and No for any caption
 * left null.
 */
using System;
using UnityEngine;
using DRAVATRO;
using DRAVATRO.UI;
using TMPro;

public class DeletePopup : BasePopup<DeletePopup>
{
    [Header("Delete Popup")]
    public TextMeshProUGUI m_TitleLabel;
    public TextMeshProUGUI m_MessageLabel;
    public TextMeshProUGUI m_ConfirmButtonText;
    public TextMeshProUGUI m_CancelButtonText;

    public Action m_Callback_Accept;
    public Action m_Callback_Cancel;

    private Action m_CallbackEnd = null;

    private string m_Yes;
    private string m_No;

    void Start ()
    {
        m_IsPopup = true;
    }

    /// <summary>
    /// Runs once Close has destroyed the object. Nothing fires if no button was pressed.
    /// </summary>
    void OnDestroy()
    {
        if (m_CallbackEnd != null)
        {
            m_CallbackEnd();
        }
    }

    public void SetInfoPopup(string _Title, string _message, string _buttonConfirm = null, string _buttonCancel = null)
    {
        m_TitleLabel.text = _Title;
        m_MessageLabel.text = _message;
        // Read here, as the popup's loaded callback calls this before Start.
        m_Yes = LocalizationManager.Instance.GetString(LocID.id_ConfirmationBtn_Yes);
        m_No = LocalizationManager.Instance.GetString(LocID.id_ConfirmationBtn_No);
        m_CancelButtonText.text = _buttonCancel ?? m_No;
        m_ConfirmButtonText.text = _buttonConfirm ?? m_Yes;
    }

    public void OnClick_Accept()
    {
        m_CallbackEnd = m_Callback_Accept;
        Close();
    }

    public void OnClick_Cancel()
    {
        m_CallbackEnd = m_Callback_Cancel;
        Close();
    }
}
