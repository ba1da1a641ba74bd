/// <summary>
/// Help topics, numbered as the help pages in HelpData (Help_Name_01 is topic 0).
/// </summary>
public static class HelpTopic
{
	public enum Topic
	{
		ControlInfo,
		DriftInfo,
		WipeOutInfo,
		ShockPadsInfo,
		PolicePursuitInfo,
		MagnetsInfo,
		BuilderInfo,
	}
}
