/*
 * Tracks lifecycle metrics: install, last-use and upgrade dates, launch counts and session length.
 * The values are saved through the save-game manager and reported as analytics dimensions. A fresh
 * save calls ResetData, which sets every date to today and sends install events. A loaded save
 * calls SendLoadInfo, which counts a launch, detects a build change and sends day gaps and launch
 * counts as dimensions 1 to 6. Regaining focus after the one-second DoneLoading delay counts
 * another launch. Losing focus or quitting clears the crash flag, writes the save, and on focus
 * loss reports the session length.
 */
using UnityEngine;
using System;
using System.IO;

public class LifeCycleMetricManager : DRAVATRO.Singleton<LifeCycleMetricManager>
{
    private string m_CurrentVersion = null;
    private DateTime m_DayOfInstall;
    private DateTime m_DayOfLastUse;
    private DateTime m_DayOfLastUpgrade;
    private int m_NumberOfLaunch = 0;
    private int m_NumberOfLaunchSinceLastUpgrade = 0;
    private TimeSpan m_SessionLength;
    /// <summary>
    /// Cleared before each save on focus loss or quit, and set again on Start and when focus
    /// returns.
    /// </summary>
    private bool m_CrashedCheck = true;
    private bool m_DoneLoading = false;

    void Start()
    {
        DRAVATRO.Singleton<DRAVATRO.SaveGameManager>.Instance.Register(this.GetType().ToString(), LoadGame, SaveGame, ResetData);
        m_CrashedCheck = true;
        // Until this named Invoke fires a second later, regaining focus does not call
        // SendLoadInfo.
        Invoke("DoneLoading", 1);
    }

    private void DoneLoading()
    {
        m_DoneLoading = true;
    }

    /// <summary>
    /// Adds each frame's real time to the session, which SendLoadInfo starts again.
    /// </summary>
    void Update()
    {
        // Uses unscaled time, so changing Time.timeScale does not slow or stop the count.
        m_SessionLength += TimeSpan.FromSeconds(Time.unscaledDeltaTime);
    }

    public void ResetData()
    {
        m_CurrentVersion = DRAVATRO.ApplicationSettings.GetBuildVersion();
        m_DayOfInstall = DateTime.Today;
        m_DayOfLastUse = DateTime.Today;
        m_DayOfLastUpgrade = DateTime.Today;
        m_NumberOfLaunch = 1;
        m_NumberOfLaunchSinceLastUpgrade = 1;
        // Sends the launch event with count 1, because the counter was set just before this call.
        SendInstallInfo();

        m_SessionLength = new TimeSpan();
    }

    public void SaveGame(BinaryWriter ao_OutputStream)
    {
        DRAVATRO.Serialization.DravatroSerializer<string>.Write(ao_OutputStream, m_CurrentVersion);
        DRAVATRO.Serialization.DravatroSerializer<bool>.Write(ao_OutputStream, m_CrashedCheck);
        DRAVATRO.Serialization.DravatroSerializer<long>.Write(ao_OutputStream, m_DayOfInstall.Ticks);
        // Writes today's date as the last-use day, and LoadGame reads it back into m_DayOfLastUse.
        // The launch count since the last upgrade is not saved, so it starts each run from 0.
        DRAVATRO.Serialization.DravatroSerializer<long>.Write(ao_OutputStream, DateTime.Today.Ticks);
        DRAVATRO.Serialization.DravatroSerializer<long>.Write(ao_OutputStream, m_DayOfLastUpgrade.Ticks);
        DRAVATRO.Serialization.DravatroSerializer<int>.Write(ao_OutputStream, m_NumberOfLaunch);
    }

    public void LoadGame(BinaryReader ao_InputStream)
    {
        // Save files of version 2 or lower hold an int where the version string now sits. It is
        // read and discarded, and the version is left empty, so SendLoadInfo sees a mismatch and
        // logs an upgrade.
        if (DRAVATRO.Singleton<DRAVATRO.SaveGameManager>.Instance.GetCurrentFileVersion() <= 2) // upgrade case
        {
            m_CurrentVersion = string.Empty;
            int tempInt = 0;
            DRAVATRO.Serialization.DravatroSerializer<int>.Read(ao_InputStream, ref tempInt);
        }
        else
        {
            DRAVATRO.Serialization.DravatroSerializer<string>.Read(ao_InputStream, ref m_CurrentVersion); 
        }
        DRAVATRO.Serialization.DravatroSerializer<bool>.Read(ao_InputStream, ref m_CrashedCheck);

        long tempDayOfInstall = 0, tempDayOfLastUse = 0, tempDayOfLastUpgrade = 0;
        DRAVATRO.Serialization.DravatroSerializer<long>.Read(ao_InputStream, ref tempDayOfInstall);
        DRAVATRO.Serialization.DravatroSerializer<long>.Read(ao_InputStream, ref tempDayOfLastUse);
        DRAVATRO.Serialization.DravatroSerializer<long>.Read(ao_InputStream, ref tempDayOfLastUpgrade);

        // Ticks are turned back into dates; a stored 0 gives DateTime.MinValue.
        m_DayOfInstall = new DateTime(tempDayOfInstall);
        m_DayOfLastUse = new DateTime(tempDayOfLastUse);
        m_DayOfLastUpgrade = new DateTime(tempDayOfLastUpgrade);
        DRAVATRO.Serialization.DravatroSerializer<int>.Read(ao_InputStream, ref m_NumberOfLaunch);

        SendLoadInfo();
    }

    public void OnApplicationFocus(bool i_Focus)
    {
        ManageFocus(i_Focus);
    }

    private void ManageFocus(bool i_Focus)
    {
        if (i_Focus)
        {
            // Focus gained before DoneLoading has fired is ignored, so it is not counted as a
            // launch.
            if (m_DoneLoading)
            {
                SendLoadInfo();
                m_CrashedCheck = true;
            }
        }
        else
        {
            m_CrashedCheck = false;
            DRAVATRO.Singleton<DRAVATRO.SaveGameManager>.Instance.WriteSaveGame(this.GetType().ToString());
            // The whole minutes since the launch or the last return to the game.
            DRAVATRO.Singleton<ADMSManager>.Instance.TrackAppState("Session Length", (int)m_SessionLength.TotalMinutes + " min");
            DRAVATRO.Singleton<ADMSManager>.Instance.TrackAppState("AppClose: Minimize");
        }
    }

    public void OnApplicationQuit()
    {
        m_CrashedCheck = false;
        DRAVATRO.Singleton<DRAVATRO.SaveGameManager>.Instance.WriteSaveGame(this.GetType().ToString());
    }

    private void SendInstallInfo()
    {
        // The label takes the form month/day/year followed by the hour, with no zero padding.
        DRAVATRO.Singleton<GAManager>.Instance.LogEvent("Lifecycle", "Install/Open App", DateTime.Now.Month + "/" + DateTime.Now.Day + "/" + DateTime.Now.Year + " " + DateTime.Now.Hour, 0);
        DRAVATRO.Singleton<GAManager>.Instance.LogEvent("Lifecycle", "Launch App", m_NumberOfLaunch.ToString(), 0);
    }

    private void SendLoadInfo()
    {
        // A loaded count of 4 becomes 5 here.
        m_NumberOfLaunch++;
        m_NumberOfLaunchSinceLastUpgrade++;
        m_SessionLength = new TimeSpan();
        // A build change resets the upgrade day to today and the since-upgrade count to 1, so
        // dimension 6 reports 1.
        if(m_CurrentVersion != DRAVATRO.ApplicationSettings.GetBuildVersion())
        {
            m_CurrentVersion = DRAVATRO.ApplicationSettings.GetBuildVersion();
            DRAVATRO.Singleton<GAManager>.Instance.LogEvent("Lifecycle", "Upgrade/Open App", "First Run", 0);
            m_DayOfLastUpgrade = DateTime.Today;
            m_NumberOfLaunchSinceLastUpgrade = 1;
        }

        // All three are differences between midnight dates, so Days is a whole count; an install
        // ten days ago reports "10".
        TimeSpan fromInstall = DateTime.Today - m_DayOfInstall;
        TimeSpan fromLastUse = DateTime.Today - m_DayOfLastUse;
        TimeSpan fromLastUpgrade = DateTime.Today - m_DayOfLastUpgrade;

        DRAVATRO.Singleton<GAManager>.Instance.LogDimensionEvent("Lifecycle", 1, fromInstall.Days.ToString());
        DRAVATRO.Singleton<GAManager>.Instance.LogDimensionEvent("Lifecycle", 2, fromLastUse.Days.ToString());
        DRAVATRO.Singleton<GAManager>.Instance.LogDimensionEvent("Lifecycle", 5, fromLastUpgrade.Days.ToString());
        DRAVATRO.Singleton<GAManager>.Instance.LogDimensionEvent("Lifecycle", 6, m_NumberOfLaunchSinceLastUpgrade.ToString());

        // Last use is moved to today only after dimension 2 is sent, so that dimension measures
        // the gap since the previous launch.
        m_DayOfLastUse = DateTime.Today;

        DRAVATRO.Singleton<GAManager>.Instance.LogDimensionEvent("Lifecycle", 3, DateTime.Now.Hour.ToString());
        DRAVATRO.Singleton<GAManager>.Instance.LogDimensionEvent("Lifecycle", 4, DateTime.Now.DayOfWeek.ToString());
    }
}
