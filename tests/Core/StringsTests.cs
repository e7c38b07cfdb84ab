/*
 * Looks up English texts by id, by context and id, and with a format argument, and checks that an
 * id with no text comes back as the id itself.
 */
using Xunit;
using Zenmetor.Localization;

namespace Tests.Core
{
    public class StringsTests
    {
        // The texts come from Resources/Localization/en, in gettext's catalogue form.
        [Fact]
        public void TextsAreFoundByIdAndContextAndAnUnknownIdShowsAsItIs()
        {
            Assert.Equal("en", Strings.Locale);
            Assert.Equal("OK", Strings.GetString("LID_OK"));
            Assert.Equal("Connecting...", Strings.GetParticularString("Message when game tries to connect to server", "LID_AUTHENTICATING"));
            Assert.Equal("You got 5 gold.", Strings.GetStringFormat("video_ads_reward_text", 5));
            Assert.Equal("LID_NOT_TRANSLATED", Strings.GetString("LID_NOT_TRANSLATED"));
            // LID_AUTHENTICATING has its text only under its context, so the plain lookup returns
            // the id.
            Assert.Equal("LID_AUTHENTICATING", Strings.GetString("LID_AUTHENTICATING"));
        }
    }
}
