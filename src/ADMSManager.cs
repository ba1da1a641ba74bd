/*
 * Reports analytics to an Android Java object. Start reads a report ID, server and app name from
 * PluginPlatformData and initializes the Java instance. The public Track methods then forward
 * views, events and timed touches to that instance. Touch timing runs through shared fields:
 * Update starts tracking on the first frame with a touch, calls UpdateTrackTouch on later touch
 * frames and ends tracking on a frame with no touch. While a press is held, its elapsed time is
 * reported once for each threshold in m_IntervalList, and the object persists across scene loads.
 */
using UnityEngine;
using System;

public class ADMSManager : DRAVATRO.Singleton<ADMSManager>
{
#region Members
	/// <summary>
	/// Static, so every instance shares it; each bridge method returns false while it is still
	/// null.
	/// </summary>
	private static AndroidJavaObject m_ADMSObject = null;
	private bool m_TrackEnabled = false;
	private int m_CurrentInterval = 0;
	private float m_CurrentTrackTime = 0.0f;
	private bool m_IsTracking = false;
	private string m_AppName = "napp:sellalor:goldfishfun:season8:goldfishgokarts";
	/// <summary>
	/// Hold-time thresholds in seconds, checked in order; a single press reports at most once per
	/// entry, so at most five times.
	/// </summary>
	private int[] m_IntervalList = new int[] { 5, 15, 30, 45, 60 };
	private string m_TrackingOption = string.Empty;
#endregion

#region FlowFunctions
override public void Awake()
{
	// Assigned before base.Awake runs, so the flag is already in place during the inherited
	// singleton setup.
	m_DontDestroyOnLoad = true;
	base.Awake();
}

private void Start()
{
	string ao_ReportSuitID = PluginPlatformData.Instance.GetData("ADMS", "ReportID");
	string ao_TrackingServer = PluginPlatformData.Instance.GetData("ADMS", "ServerURL");
	// Replaces the default app name, which TrackAppState later puts in front of every view name.
	m_AppName = PluginPlatformData.Instance.GetData("ADMS", "AppName");
	_ADMS_Init(ao_ReportSuitID, ao_TrackingServer, m_AppName, false, false);
}
#endregion

#region NeotrackADMSBindings
private static bool _ADMS_Init(string ao_ReportSuitID, string ao_TrackingServer, string ao_AppName, bool ab_SSL, bool ab_Debug)
{
	// Only the first call creates the Java instance and returns its Init result; later calls
	// return false without calling Init again.
	if (m_ADMSObject == null)
	{
		using (AndroidJavaClass jc = new AndroidJavaClass("com.galdavo.ADMS"))
			m_ADMSObject = jc.CallStatic<AndroidJavaObject>("GetInstance");
		return m_ADMSObject.Call<bool>("Init", ao_ReportSuitID, ao_TrackingServer, ao_AppName, ab_SSL, ab_Debug);
	}
	return false;
}

bool _ADMS_TrackAppState(string ao_ViewName)
{
	if (m_ADMSObject == null)
		return false;
	return m_ADMSObject.Call<bool>("TrackAppState", ao_ViewName);
}

bool _ADMS_TrackEvent(int ai_EventID, string ao_Options)
{
	if (m_ADMSObject == null)
		return false;
	return m_ADMSObject.Call<bool>("TrackEvent", ai_EventID, ao_Options);
}

bool _ADMS_TrackTimedTouch(int ai_SecondCount, string ao_Options)
{
	if (m_ADMSObject == null)
		return false;
	// The Java method takes a third string, which is always passed empty here.
	return m_ADMSObject.Call<bool>("TrackTimedTouch", ai_SecondCount, ao_Options, string.Empty);
}
#endregion

#region Functions
public void TrackMovieEvent(int i_EventID, string i_VideoName)
{
	// Goes through Application.ExternalCall, which calls a JavaScript function on the hosting web
	// page rather than the Android object.
	Application.ExternalCall("adms.TrackVideo", new object[] { i_EventID, i_VideoName });
}

public bool TrackEventMobile(int ai_EventID, string ao_Options = "")
{
	return _ADMS_TrackEvent(ai_EventID, ao_Options);
}

public bool TrackEventWeb(string ao_ViewName, string ao_Options, string ao_ViewLevelExtension = "")
{
	if (ao_ViewLevelExtension != string.Empty)
		ao_ViewName += ":" + ao_ViewLevelExtension;
	return false;
}

public bool TrackAppState(string ao_ViewName, string ao_ViewLevelExtension = "")
{
	// Prefixes the app name, lowercases the view and appends the extension, e.g. "Menu" with
	// "5 min" becomes "<app>:menu:5 min".
	ao_ViewName = m_AppName + ":" + ao_ViewName.ToLower();
	if (ao_ViewLevelExtension != string.Empty)
		ao_ViewName += ":" + ao_ViewLevelExtension;

	return _ADMS_TrackAppState(ao_ViewName);
}

public string GetAppName()
{
	return m_AppName;
}

public bool TrackTimedTouch(int ai_SecondCount, string ao_Options)
{
	return _ADMS_TrackTimedTouch(ai_SecondCount, ao_Options);
}

/// <summary>
/// Arms tracking and clears all progress; m_IsTracking stays false, so the next UpdateTrackTouch
/// decides afresh whether a press is down.
/// </summary>
public void StartTrackTouch(string ao_Option = "")
{
	m_TrackEnabled = true;
	m_IsTracking = false;
	m_CurrentInterval = 0;
	m_CurrentTrackTime = 0;
	m_TrackingOption = ao_Option;
}

public void EndTrackTouch()
{
	m_TrackEnabled = false;
}

public bool IsTrackingTouch()
{
	return m_TrackEnabled;
}

public void UpdateTrackTouch()
{
	if(!m_TrackEnabled)
		return;
	if (m_IsTracking)
	{
		// Press released: timing restarts, so the next hold reports from the first threshold
		// again.
		if(Input.touchCount == 0 && !Input.GetMouseButton(0))
		{
			m_IsTracking = false;
			m_CurrentTrackTime = 0;
			m_CurrentInterval = 0;
		}
		else
		{
			// Once every threshold has fired, time stops accumulating until the press is released.
			if(m_CurrentInterval < m_IntervalList.Length)
			{
				m_CurrentTrackTime += Time.deltaTime;
				// Truncated seconds are compared: at 5.02 s the value 5 meets the first threshold
				// and 5 is reported, and holding on to 16 s reports 5 and then 15.
				if((int)m_CurrentTrackTime >= m_IntervalList[m_CurrentInterval])
				{
					int i_Seconds = (int)m_CurrentTrackTime;
					TrackTimedTouch(i_Seconds, m_TrackingOption);
					m_CurrentInterval++;
				}
			}
		}
	}
	else
	{
		// Not yet holding: timing starts from zero this frame if a touch or the left mouse button
		// is down.
		m_IsTracking = Input.touchCount > 0 || Input.GetMouseButton(0);
		m_CurrentTrackTime = 0;
		m_CurrentInterval = 0;
	}
}

private void Update()
{
	// Only touches drive this method, so a mouse press alone neither starts nor keeps tracking,
	// even though UpdateTrackTouch also accepts the mouse button.
	if(Input.touchCount > 0)
	{
		if(!IsTrackingTouch())
		{
			StartTrackTouch();
		}
		else
		{
			UpdateTrackTouch();
		}
	}
	else
	{
		if(IsTrackingTouch())
			EndTrackTouch();
	}
}
#endregion
}
