/*
 * Track builder popup that lists one theme panel per world in the progression data and reports
 * either the chosen theme or a cancel. Choosing a theme sends the accept callback and clears the
 * cancel callback, so OnDestroy, which reports a cancel only while that callback is still set,
 * does not also cancel after an accept.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

using DRAVATRO;
using DRAVATRO.UI;
public class SelectThemePopup : BasePopup<SelectThemePopup> 
{
	static System.Action<SelectThemePopup>	m_LoadedCallback = null;

	[Header("Select Theme Popup")]
    public TextMeshProUGUI m_TitleLabel;
    public System.Action m_Callback_Cancel;
    public System.Action<ThemeType> m_Callback_Accept;
	public RectTransform m_ScollListContent;
    public GameObject m_ThemePanel;
	public EventButton m_ConfirmButton;
	public ScrollRectHelper m_ScrollHelper;

	List<ThemePanel>	m_ListTheme = new List<ThemePanel>();
	/// <summary>
	/// Blocks a second accept, e.g. from a double tap before Close completes.
	/// </summary>
	bool				m_ThemeSelected = false;

	void Start()
	{
		m_IsPopup = true;
		m_ThemeSelected = false;

		if(m_LoadedCallback != null)
		{
			m_LoadedCallback( this );
			m_LoadedCallback = null;
		}
		GAManager.Instance.LogScreen("Track Builder - Select A Theme");
	}

	void OnDestroy()
	{
		if(m_Callback_Cancel != null) m_Callback_Cancel();
	}

	public void SetInfoPopup( string _Title )
	{
		m_TitleLabel.text = _Title;

		//Themes		
		for( int i = 0; i< ProgressionManager.Instance.m_ProgressionData.m_WorldDatas.Count; i++)
		{
			GameObject Element = (GameObject)Instantiate(m_ThemePanel);
			ThemePanel EPanel = Element.GetComponent<ThemePanel>();
			// Passing false keeps the prefab's local layout values inside the scroll content.
			EPanel.transform.SetParent(m_ScollListContent, false);
            EPanel.InitPanel(ProgressionManager.Instance.m_ProgressionData.m_WorldDatas[i], this);
			m_ListTheme.Add(EPanel);
		}

		// Scrolls the list to the first theme panel.
		m_ScrollHelper.SetPanel(0, true);
	}

	public void OnClick_Theme(ThemeType i_type)
	{
		if ( m_Callback_Accept != null && !m_ThemeSelected)
		{
			string themeName = LocalizationManager.Instance.GetString( ProgressionManager.Instance.m_ProgressionData.m_WorldDatas[(int)i_type].m_WorldName );
			GAManager.Instance.LogClickEvent("Track Builder", themeName);

			m_Callback_Accept( i_type );
			m_Callback_Cancel = null;
			m_ThemeSelected = true;
		}
		// Closes even when no accept callback is set or a theme was already chosen.
		Close(false);
	}

	public void OnClick_Cancel()
	{
		if(m_Callback_Cancel != null) m_Callback_Cancel();
		// Cleared so the OnDestroy that follows Close does not report the cancel again.
		m_Callback_Cancel = null;
		Close(false);
	}
}
