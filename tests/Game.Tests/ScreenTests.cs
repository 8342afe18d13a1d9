using Xunit;
using static StartMenuTests;

/// <summary>
/// The screens over the game and the menu, as the start program runs them: the pause menu, the
/// map, the cards and Tippsie's tips.
/// </summary>
[Collection("Engine")]
public class ScreenTests
{
	[Fact]
	public void TheMainMenusCardsBrowseTheOwnedCardsAndCloseOnMenuBack()
	{
		var lines = Run(ToExtras + Up + Accept + "status\n" + Right + "status\npress MenuBack\nframes 10\nstatus\n",
			global: g => { g.UnlockCard(1); g.UnlockCard(0); });
		Assert.Contains("screen CardsScreen", lines[0]);
		Assert.Contains("\"CardJennyname\"", lines[0]);
		Assert.EndsWith("\"2/2\"", lines[1]);
		Assert.Contains("layer Extras entry Cards", lines[2]);
	}
}
