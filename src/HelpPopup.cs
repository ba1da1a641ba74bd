/*
 * Builds a scrollable tutorial popup from HelpData, with one panel for each help entry whose
 * release is enabled, and logs each viewed page to analytics. Awake creates the panels under
 * m_ParentPanels, and Start moves the scroll helper to the first panel. The Previous and Next
 * buttons move the helper and log the title of the panel now shown.
 */
using DRAVATRO;
using DRAVATRO.Audio;
using DRAVATRO.UI;
using System.Collections.Generic;
using UnityEngine;

public class HelpPopup : BaseWindow
{
	[Header("Help Popup")]
	public GameObject				m_HelpPanel;
	public Transform				m_ParentPanels;
	public ScrollRectHelper			m_ScrollRectHelper;
	public HelpData					m_Data;

	/// <summary>
	/// Counts the created panels, so it always equals m_Panels.Count.
	/// </summary>
	private int						m_HelpPanelCount;
	private List<HelpPanel>			m_Panels = new List<HelpPanel>();

	//=================================================================================

	protected override void Awake()
	{
		base.Awake();
		m_IsPopup = true;

		for (int i = 0; i < m_Data.m_Helps.Length; ++i)
		{
			// Skipped entries still use up an index, so localization keys keep each entry's
			// position in m_Helps.
			if (!Singleton<ProgressionManager>.Instance.IsReleaseEnabled(m_Data.m_Helps[i].m_Release))
				continue;

			HelpPanel Panel = CreateHelpPanel();
			// The key index is one-based with two digits: entry 0 fills "01" and entry 11 fills
			// "12" into the title and message templates.
			Panel.m_LabelTitle.text = Singleton<LocalizationManager>.Instance.GetString(string.Format(m_Data.m_TitleTemplate, (i + 1).ToString("00")));
			Panel.m_LabelDescription.text = Singleton<LocalizationManager>.Instance.GetString(string.Format(m_Data.m_MessageTemplate, (i + 1).ToString("00")));
			Panel.m_Image.sprite = m_Data.m_Helps[i].m_Sprite;
			Panel.m_Image.SetNativeSize();
			m_Panels.Add(Panel);
			m_HelpPanelCount++;
		}
	}

	//=================================================================================

	private void Start()
	{
		m_ScrollRectHelper.SetPanel(0, true);
		// The title is looked up in m_Panels by the helper's CurrentPanel, so list order, which is
		// creation order, is taken as the on-screen order.
		Singleton<GAManager>.Instance.LogScreen("Tutorial - " + m_Panels[m_ScrollRectHelper.CurrentPanel].m_LabelTitle.text, false);
	}

	//=================================================================================

	private HelpPanel CreateHelpPanel()
	{
		GameObject	PanelGO			= (GameObject)GameObject.Instantiate(m_HelpPanel);
		Transform	TransformPanel	= PanelGO.transform;
		// False keeps the prefab's local values relative to the new parent; scale is then forced
		// to one.
		TransformPanel.SetParent(m_ParentPanels, false);
		TransformPanel.localScale	= Vector3.one;

		return PanelGO.GetComponent<HelpPanel>();
	}

	//=================================================================================
	/* Buttons */

	public void OnClick_Back()
	{
		Close();
	}

	public void OnClick_Previous()
	{
		m_ScrollRectHelper.GoToPrevious();
		Singleton<GAManager>.Instance.LogScreen("Tutorial - " + m_Panels[m_ScrollRectHelper.CurrentPanel].m_LabelTitle.text, false);
	}

	public void OnClick_Next()
	{
		m_ScrollRectHelper.GoToNext();
		Singleton<GAManager>.Instance.LogScreen("Tutorial - " + m_Panels[m_ScrollRectHelper.CurrentPanel].m_LabelTitle.text, false);
	}
}
