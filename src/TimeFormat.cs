/// <summary>
/// Formats seconds as minutes:seconds with two-digit seconds, so 125.7 becomes "2:05".
/// </summary>
public class TimeFormat
{
    public static string TimeString(float i_currentTime)
    {
        int minutes = (int)(i_currentTime / 60f);
        int seconds = (int)(i_currentTime % 60f);

        return string.Format("{0}:{1:00}", minutes, seconds);
    }
}
