/*
 * Shows a paged gallery of circuits under four sort filters, fetching each page on demand and
 * caching it per filter. Awake builds a fixed row of panels, and Start localizes the labels and
 * calls UpdateSortBy, which resets to page 0 and calls LoadPage. LoadPage either serves a cached
 * page or requests one through RequestHandler, by index range for Newest and Popularity or by
 * slices of locally stored ID lists for Favorites and MyTracks. LoadPage_Callback files the
 * result, fills the panels and flags last pages, and those flags drive the Next button. A separate
 * search path checks a five-digit code and opens a preview popup.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using TMPro;
using DRAVATRO.UI;
using DRAVATRO.Audio;
using DRAVATRO;
using DRAVATRO.Attribute;

public class GalleryWindow : BaseWindow
{
    [System.Serializable]
    public class DropDownOption
    {
        public Image			m_Icon;
        public TextMeshProUGUI	m_Label;
    }

	public EventButton m_BtnPrevious;
	public EventButton m_BtnNext;
	public TextMeshProUGUI m_TitleLabel;
	public TextMeshProUGUI m_SortByLabel;
	public TextMeshProUGUI m_LabelDefaultCode;
	public TextMeshProUGUI m_TrackNumLabel;
	public TextMeshProUGUI m_YourTracksLabel;
	[Header("Gallery Window")]
	public int m_CircuitsPerPage = 4;
	public GalleryPanel				        m_PanelPrefab;
	public Transform				        m_PanelParent;

	[Header("Sort By")]
	[FollowEnum(typeof(Filter))]
	public Sprite[]					        m_IconSortBy;
	public Image					        m_IcoCurrentSortBy;
	public TextMeshProUGUI			        m_LabelCurrentSortBy;
	public DropDownOption[]			        m_DropDownOptions;
	public GameObject				        m_DropDownMenu;

	[Header("Search")]
	public TMP_InputField					m_SearchInputField;


	// Cache
	private Filter						    m_CurrentFilter = Filter.Popularity;
	private int						        m_CurrentPage = 0;

	/// <summary>
	/// Carries m_Filter and m_PageNb along with the request, so the callback knows which cache and
	/// slot the result belongs to and can drop results for a filter that is no longer selected.
	/// </summary>
	public class PageInfo
	{
		public List<CircuitInfo>			m_Circuits = new List<CircuitInfo>();
		/// <summary>
		/// Set when a page comes back short, or when a later fetch comes back empty;
		/// EnableDirectionButtons reads it to disable Next.
		/// </summary>
		public bool							m_LastPage = false;

		public int m_PageNb;
		public Filter m_Filter;
	}

	public class CircuitInfo
	{
		public string						m_CircuitID;
		public int						    m_NbFavorites = 0;
		public Texture2D					m_Screenshot = null;
		public string						m_CircuitSave;
		public float					    m_Highscore;
	}

	/// <summary>
	/// One cache per filter, indexed by page number; LoadPage_Callback pads with null entries to
	/// reach a page's slot. Caches survive filter switches.
	/// </summary>
	private List<PageInfo>				m_NewestPages = new List<PageInfo>();
	private List<PageInfo>				m_FavoritesPages = new List<PageInfo>();
	private List<PageInfo>				m_PopularityPages = new List<PageInfo>();
	private List<PageInfo>				m_MyTracksPages = new List<PageInfo>();

	private GalleryPanel[]				m_Panels;

	/// <summary>
	/// OnClick_Option casts the dropdown's int to this enum and m_IconSortBy follows it, so
	/// reordering the values changes both.
	/// </summary>
	public enum Filter
    {
		Newest,
		Favorites,
		Popularity,
		MyTracks,
    }

	protected override void Awake()
	{
		base.Awake();

		// Panels are created once here and reused for every page; pages only change their
		// contents.
		m_Panels = new GalleryPanel[m_CircuitsPerPage];

		for (int i = 0; i < m_CircuitsPerPage; ++i)
		{
			GalleryPanel panel = Instantiate(m_PanelPrefab);
			panel.SetupLoading();
			panel.transform.SetParent(m_PanelParent);
			m_Panels[i] = panel;
		}

	}

    protected void Start()
    {
		m_TitleLabel.text = Singleton<LocalizationManager>.Instance.GetString(LocID.id_OnlineSelectorWindow_Title);
		m_SortByLabel.text = Singleton<LocalizationManager>.Instance.GetString(LocID.id_OnlineSelectorWindow_SortBy);
		m_LabelDefaultCode.text = Singleton<LocalizationManager>.Instance.GetString(LocID.id_KartSelectionWindow_BtnEnterCode);
		m_TrackNumLabel.text = Singleton<LocalizationManager>.Instance.GetString(LocID.id_OnlineSelectorWindow_TrackNumber);
		m_YourTracksLabel.text = Singleton<LocalizationManager>.Instance.GetString(LocID.id_OnlineSelectorWindow_YourTracks);

		m_DropDownMenu.SetActive(false);

		UpdateSortBy();

		AudioManager.Instance.m_MenuAudioHandler.PlayMusic(AudioID_Global.mus_title_menu_loop);
		AudioManager.Instance.m_GeneralAudioHandler.PlayAmbiance(AudioID_Global.amb_garage);
	}

	/// <summary>
	/// Cached pages are shown at once; otherwise a PageInfo is built and handed to a fetch, and
	/// LoadPage_Callback completes it.
	/// </summary>
	private void LoadPage(int i_PageNb)
	{
		List<PageInfo> pages = GetFilterPages(m_CurrentFilter);

		if (i_PageNb < pages.Count)
		{
			UpdatePage(pages[i_PageNb]);
			return;
		}

		// Index of the page's first circuit: page 2 with 4 per page starts at 8.
		int range = i_PageNb * m_CircuitsPerPage;

		PageInfo pageInfo = new PageInfo();
		pageInfo.m_Filter = m_CurrentFilter;
		pageInfo.m_PageNb = i_PageNb;

		switch (m_CurrentFilter)
		{
			case Filter.Newest:
				{
					SetLoading();
					Singleton<RequestHandler>.Instance.FetchCircuits_ByRange(range, m_CircuitsPerPage, "circuit/fetchCircuits/byDate", pageInfo, LoadPage_Callback);
				}
				break;
			case Filter.Favorites:
				{
					List<string> allFavs = Singleton<ProgressionManager>.Instance.GetFavoritedCircuits();
					List<string> targetFavs = null;

                    // A full slice when enough IDs remain, else the remainder. With 10 favorites
                    // and 4 per page: page 1 gives GetRange(4,4), page 2 has range 8, not under 6
                    // but under 10, so GetRange(8,2), and page 3 (range 12) yields null.
                    if (range < allFavs.Count - m_CircuitsPerPage)
					{
						targetFavs = allFavs.GetRange(range, m_CircuitsPerPage);
					}
					else if (range < allFavs.Count)
					{
						targetFavs = allFavs.GetRange(range, allFavs.Count - range);
					}

					if (targetFavs != null)
					{
						SetLoading();
						Singleton<RequestHandler>.Instance.FetchCircuits_ByIDs(targetFavs, pageInfo, LoadPage_Callback);
					}
					else
					{
						// No IDs are left, so the empty page goes straight to the callback, which
						// marks the previous page as last.
						LoadPage_Callback(pageInfo);
					}
				}
				break;
			case Filter.Popularity:
				{
					SetLoading();
					Singleton<RequestHandler>.Instance.FetchCircuits_ByRange(range, m_CircuitsPerPage, "circuit/fetchCircuits/byPopularity", pageInfo, LoadPage_Callback);
				}
				break;
			case Filter.MyTracks:
				{
					List<string> allCreated = Singleton<ProgressionManager>.Instance.GetCreatedCircuits();
					List<string> targetCreated = null;

					// Same slicing as the favorites case, applied to the created-circuit list.
					if (range < allCreated.Count - m_CircuitsPerPage)
					{
                        targetCreated = allCreated.GetRange(range, m_CircuitsPerPage);
					}
					else if (range < allCreated.Count)
					{
						targetCreated = allCreated.GetRange(range, allCreated.Count - range);
					}

					if (targetCreated != null)
					{
						SetLoading();
						Singleton<RequestHandler>.Instance.FetchCircuits_ByIDs(targetCreated, pageInfo, LoadPage_Callback);
					}
					else
					{
						LoadPage_Callback(pageInfo);
					}
				}
				break;
		}
	}

	private void LoadPage_Callback(PageInfo i_Page)
    {
		// A destroyed window compares equal to null in Unity; results for a filter the user has
		// switched away from are discarded.
		if (this == null || i_Page.m_Filter != m_CurrentFilter)
        {
			return;
        }

		List<PageInfo> pages = GetFilterPages(m_CurrentFilter);

		if (i_Page.m_Circuits.Count != 0)
		{
			// Grows the cache with nulls so index m_PageNb exists, for example from 1 entry to 3
			// for page 2.
			while (pages.Count <= i_Page.m_PageNb)
			{
				pages.Add(null);
			}

			pages[i_Page.m_PageNb] = i_Page;
			UpdatePage(i_Page);

			// A short page is the end of the list. This is set before EnableDirectionButtons, so
			// Next is disabled right away.
			if (i_Page.m_Circuits.Count < m_CircuitsPerPage)
			{
				i_Page.m_LastPage = true;
			}

			EnableDirectionButtons();
		}
		else if (pages.Count > 0)
		{
			// An empty page past the end, such as page 2 with 8 favorites, marks the last cached
			// page as final and steps back to it; LoadPage then serves it from the cache.
			pages[pages.Count - 1].m_LastPage = true;

			if (pages[pages.Count - 1].m_Filter == m_CurrentFilter)
			{
				m_CurrentPage = pages.Count - 1;
				LoadPage(m_CurrentPage);
				EnableDirectionButtons();
			}
		}
		else
		{
			// Nothing exists for this filter, so all panels are removed.
			UpdatePage(i_Page);
		}
	}

	/// <summary>
	/// Fills one panel per circuit in order and removes the unused panels after them.
	/// </summary>
	private void UpdatePage(PageInfo i_Page)
    {
		for (int i = 0; i < i_Page.m_Circuits.Count; ++i)
        {
			m_Panels[i].SetupInfo(i_Page.m_Circuits[i]);
		}

		for (int i = i_Page.m_Circuits.Count; i < m_Panels.Length; ++i)
        {
			m_Panels[i].Remove();
		}
	}

	private void SetLoading()
    {
		for (int i = 0; i < m_Panels.Length; ++i)
		{
			m_Panels[i].SetupLoading();
		}
	}

	private List<PageInfo> GetFilterPages(Filter i_Filter)
    {
		switch (i_Filter)
		{
			case Filter.Newest:
				return m_NewestPages;

			case Filter.Favorites:
				return m_FavoritesPages;

			case Filter.Popularity:
				return m_PopularityPages;

			default:
				return m_MyTracksPages;
        }
    }

    /// <summary>
    /// Switching filters always restarts at page 0, but any pages already cached for that filter
    /// are reused.
    /// </summary>
    private void UpdateSortBy()
    {
        m_IcoCurrentSortBy.sprite = m_IconSortBy[(int)m_CurrentFilter];
        m_LabelCurrentSortBy.text = Singleton<LocalizationManager>.Instance.GetString(GetSortByLabel(m_CurrentFilter));

        m_CurrentPage = 0;
        LoadPage(m_CurrentPage);
        EnableDirectionButtons();
    }

	private LocID GetSortByLabel(Filter i_Category)
	{
		switch (i_Category)
		{
			case Filter.MyTracks:
				return LocID.id_OnlineSelectorWindow_MyTracks;

			case Filter.Favorites:
				return LocID.id_OnlineSelectorWindow_Favorites;

			case Filter.Newest:
				return LocID.id_OnlineSelectorWindow_Newest;

			default:
				return LocID.id_OnlineSelectorWindow_Popularity;
		}
	}

	/// <summary>
	/// Back acts like the home button and reports the press as handled.
	/// </summary>
	public override bool OnBackButton()
	{
		OnClick_Home();
		return true;
	}

	public void OnClick_Home()
    {
		Singleton<Gameflow>.Instance.SetState(Gameflow.GameState.MainMenu);
		Singleton<WindowManager>.Instance.AddWindow(WindowID.ID.MainMenuWindow);
		Singleton<WindowManager>.Instance.SetLayer(this, 40);
		Close(false);
	}

	public void OnClick_SortBy()
    {
		m_DropDownMenu.SetActive(!m_DropDownMenu.activeSelf);
	}

	public void OnClick_Previous()
    {
		// Clamped so page 0 is the lowest page requested.
		--m_CurrentPage;

		if (m_CurrentPage < 0)
        {
			m_CurrentPage = 0;
        }

		EnableDirectionButtons();
		LoadPage(m_CurrentPage);
	}

	public void OnClick_Next()
    {
		// Not clamped here; if a fetch past the end returns nothing, LoadPage_Callback returns to
		// the last cached page.
		++m_CurrentPage;

		EnableDirectionButtons();
		LoadPage(m_CurrentPage);
	}

	/// <summary>
	/// Next is disabled when nothing is cached, or when the current page is the last cached one and
	/// is flagged as final.
	/// </summary>
	private void EnableDirectionButtons()
    {
        m_BtnPrevious.disabled = (m_CurrentPage <= 0);

		List<PageInfo> pages = GetFilterPages(m_CurrentFilter);
		if (pages.Count == 0 || (m_CurrentPage == pages.Count - 1 && pages[m_CurrentPage].m_LastPage))
        {
			m_BtnNext.disabled = true;
		}
		else
        {
			m_BtnNext.disabled = false;
        }
	}

    #region Search

	/// <summary>
	/// Accepts only a five-character string that parses as an int: "01234" passes, "12a45" and
	/// "1234" fail.
	/// </summary>
	private bool CheckID(string i_ID)
    {
		if (i_ID.Length != 5)
        {
			return false;
        }

		int id;
		if (int.TryParse(i_ID, out id))
        {
			return true;
        }

		return false;
    }

	public void OnClick_Search()
    {
        if (CheckID(m_SearchInputField.text))
        {
			// The callback receives null when no circuit matches, which leads to the no-result
			// popup.
			Singleton<RequestHandler>.Instance.LoadCircuit(m_SearchInputField.text, LoadSearch_Callback);
        }
		else
        {
			MessagePopup.LoadPopup(delegate (MessagePopup popup) 
			{
				popup.SetInfoPopup(LocID.id_SearchError_Title, LocID.id_SearchError_WongEntry);
			});
        }
    }

	private void LoadSearch_Callback(CircuitInfo i_Circuit)
    {
		if (i_Circuit != null)
		{
			GalleryPreviewPopup.LoadPopup(i_Circuit);
			AudioManager.Instance.m_CustomAudioHandler.Play(AudioID_Global.ui_customcircuit_search_found);
		}
        else
        {
			// This is checked before the new popup loads. If a message popup was already open, the
			// "no result" popup just loaded (GetWindow finds the newest) is hidden and removed again.
			bool hasOpenedPopup = (WindowManager.Instance.GetWindow(WindowID.ID.MessagePopup) != null);

			MessagePopup.LoadPopup(delegate (MessagePopup popup)
			{
				popup.SetInfoPopup(LocID.id_SearchError_Title, LocID.id_SearchError_NoResult);
			});

			if (hasOpenedPopup)
            {
                WindowManager.Instance.GetWindow(WindowID.ID.MessagePopup).gameObject.SetActive(false);
                WindowManager.Instance.RemoveWindow(WindowID.ID.MessagePopup);
            }
        }
    }

    #endregion

    public void OnClick_CustomCircuits()
    {
		Singleton<Gameflow>.Instance.SetState(Gameflow.GameState.CustomCircuit);
		Singleton<WindowManager>.Instance.AddWindow(WindowID.ID.CircuitCustomWindow);
		Singleton<WindowManager>.Instance.SetLayer(this, 40);
		Close(false);
		// Logs the navigation as an analytics click event before leaving the gallery.
		Singleton<GAManager>.Instance.LogClickEvent("Community Tracks", "Track Builder", string.Empty);
	}

	/// <summary>
	/// The option index is cast straight to Filter, so dropdown entries must be wired in enum
	/// order.
	/// </summary>
	public void OnClick_Option(int i_Option)
    {
		m_CurrentFilter = (Filter)i_Option;
		m_DropDownMenu.SetActive(false);
		UpdateSortBy();
	}
}
