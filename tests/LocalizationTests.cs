using DRAVATRO;
using Xunit;

public class LocalizationTests : GameTest
{
	[Fact]
	public void TextComesFromTheTableAndAMissingKeyShowsItself()
	{
		Assert.Equal("Loading...", LocalizationManager.Instance.GetString(LocID.id_LoadingWindow_Loading));
		Assert.Equal("no_such_key", LocalizationManager.Instance.GetString("no_such_key"));
	}
}
