/*
 * Wraps a GoogleAnalyticsV4 object assigned in the inspector, as a singleton that starts the
 * tracker and session in Start and stops the session when destroyed. Plain events go straight
 * through to the object. Click events and screens are built with hit builders and can carry level
 * and theme custom dimensions, which AddLevelAndTheme adds from the progression manager.
 */
using UnityEngine;
/// <summary>
/// GAManager 
/// </summary>
public class GAManager : DRAVATRO.Singleton<GAManager>
{
    // *** Attributes
    // MonoBehaviour variables

    [SerializeField]
    GoogleAnalyticsV4 m_GoogleAnalyticsObject;

    #region Unity Functions
    void Start()
    {
        // The tracker is initialized before the session starts, because StartSession runs on that
        // tracker.
        m_GoogleAnalyticsObject.InitializeTracker();
        m_GoogleAnalyticsObject.StartSession();
    }

    public override void OnDestroy()
    {
        base.OnDestroy();

        m_GoogleAnalyticsObject.StopSession();
    }

    #endregion

    #region Public Functions

    public void LogEvent(string i_EventCategory, string i_EventAction, string i_EventLabel, long i_Value)
    {
        m_GoogleAnalyticsObject.LogEvent(i_EventCategory, i_EventAction, i_EventLabel, i_Value);
    }

    /// <summary>
    /// Level and theme dimensions are added only when the flag asks for them.
    /// </summary>
    public void LogClickEvent(string i_EventCategory, string i_EventAction, string i_EventLabel = "", long i_Value = 0, bool i_IncludeLevelAndTheme = false)
    {
        EventHitBuilder eventBuilder = new EventHitBuilder();
        eventBuilder.SetEventCategory(i_EventCategory);
        eventBuilder.SetEventAction(i_EventAction);
        eventBuilder.SetEventLabel(i_EventLabel);
        eventBuilder.SetEventValue(i_Value);
        if (i_IncludeLevelAndTheme)
            AddLevelAndTheme(eventBuilder);
        m_GoogleAnalyticsObject.LogEvent(eventBuilder);
    }

    /// <summary>
    /// Sends only a category and one custom dimension, with no action, label or value set;
    /// LifeCycleMetricManager uses dimensions 1 to 6 through this method.
    /// </summary>
    public void LogDimensionEvent(string i_EventCategory, int i_DimensionNumber, string i_Value)
    {
        EventHitBuilder eventBuilder = new EventHitBuilder();
        eventBuilder.SetEventCategory(i_EventCategory);
        eventBuilder.SetCustomDimension(i_DimensionNumber, i_Value);
        m_GoogleAnalyticsObject.LogEvent(eventBuilder);
    }

    public void LogScreen(string i_ScreenName, bool i_IncludeLevelAndTheme = false)
    {
        AppViewHitBuilder screenBuilder = new AppViewHitBuilder();
        screenBuilder.SetScreenName(i_ScreenName);
        if (i_IncludeLevelAndTheme)
            AddLevelAndTheme(screenBuilder);
        m_GoogleAnalyticsObject.LogScreen(screenBuilder);
    }



    #endregion

    #region Private Functions

    /// <summary>
    /// Generic over HitBuilder&lt;T&gt;, so the same code serves both the EventHitBuilder in
    /// LogClickEvent and the AppViewHitBuilder in LogScreen.
    /// </summary>
    private void AddLevelAndTheme<T>(HitBuilder<T> i_Builder)
    {
        string levelID = DRAVATRO.ProgressionManager.GetLevelForMetrics();
        // Dimension 7 gets the level and dimension 8 the theme, and each is skipped when its
        // string is null or empty, so the hit is still sent without that dimension.
        if (string.IsNullOrEmpty(levelID) == false)
        {
            i_Builder.SetCustomDimension(7, levelID);
        }
        string level = DRAVATRO.ProgressionManager.GetCurrentThemeForMetrics();
        if (string.IsNullOrEmpty(level) == false)
        {
            i_Builder.SetCustomDimension(8, level);
        }
    }

    #endregion
}
