/*
 * Generic message popup that shows a title and a message, given as raw strings or as localization
 * IDs, and runs an optional end action when it is destroyed.
 */
using DRAVATRO;
using System;
using TMPro;
using UnityEngine;
public class MessagePopup : BasePopup<MessagePopup>
{
	[Header("Message Popup")]
	public TextMeshProUGUI			m_TitleLabel			= null;
	public TextMeshProUGUI			m_MessageLabel			= null;
	
	public Action					m_CallbackEnd			= null;
	
	//=================================================================================

	private void Start()
	{
		m_IsPopup = true;
	}

	//=================================================================================

	private void OnDestroy()
	{
		// Fires on any destruction, including closing through Resume.
		if (m_CallbackEnd != null)
		{
			m_CallbackEnd();
		}
	}

	//=================================================================================

	public void SetInfoPopup(string i_Title, string i_Message)
	{
		m_TitleLabel.text				= i_Title;
		m_MessageLabel.text				= i_Message;
	}

	/// <summary>
	/// Overload for localization IDs, resolved through LocalizationManager at the time of the call.
	/// </summary>
	public void SetInfoPopup(LocID i_Title, LocID i_Message)
	{
		m_TitleLabel.text				= Singleton<LocalizationManager>.Instance.GetString(i_Title);
		m_MessageLabel.text				= Singleton<LocalizationManager>.Instance.GetString(i_Message);
	}

	//=================================================================================

	/* Close */

	public void OnClick_Resume()
	{
		Close();
	}
}
