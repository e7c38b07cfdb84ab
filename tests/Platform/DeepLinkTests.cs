using Tests.Menus;
using Tests.Social;
using Xunit;
using Zenmetor.ContractKiller3;

namespace Tests.Platform
{
    public class DeepLinkTests : System.IDisposable
    {
        public void Dispose()
        {
            MenuScreensTests.LeaveTheMenu();
        }

        // A link handed in as the game starts (Env.deepLinkURL, as the device's deep-link plugin sets
        // it) is read and opens its screen once the menu is up: the campaign on the link's chapter.
        // A link to a chapter that does not exist is read and opens nothing.
        [Fact]
        public void AHandedInLinkOpensItsScreenOnceTheMenuIsUp()
        {
            MenuScreensTests.StartedPastTheTutorial();
            Env.deepLinkURL = "game://open?screen=campaign&select=chapter_02";
            var menu = MenuScreensTests.MenuScene();

            var campaign = MenuScreensTests.Opened<PVECampaignScreen>(menu);
            Frames.RunUntil(() => campaign.IsChapterSelectionAvailable); // the link's chapter is chosen once the map is laid out
            Assert.Equal("chapter_02", (string)campaign.SelectedChapter.id);
            Assert.Empty(Env.deepLinkURL);

            string log = MenuScreensTests.Logged(() => Env.deepLinkURL = "game://open?screen=campaign&select=chapter_99");
            Assert.Empty(Env.deepLinkURL);
            Assert.Same(campaign, menu.GetCurrentScreen());
            Assert.Equal("chapter_02", (string)campaign.SelectedChapter.id);
            Assert.DoesNotContain("Exception", log);
        }
    }
}
