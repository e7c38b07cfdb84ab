using Xunit;
using zenmetor.Telbeto;

namespace Tests.Social
{
    public class TelbetoMessageTests
    {
        // With no link to the server a request ends at once: a bad one as invalid, to be fixed, a good one as not
        // sent; either way its callback runs and it can be sent again.
        [Fact]
        public void RequestsEndAtOnceWhenInvalidOrNotSent()
        {
            JoinRoomMessage invalid = null;
            new JoinRoomMessage((string)null).Send(m => invalid = m);
            Assert.True(invalid.failed);
            Assert.Equal(ErrorType.INVALID_PARAMETERS, invalid.response.errorType);
            Assert.Equal(ErrorAction.FIX_AND_RESEND, invalid.response.action);

            JoinRoomMessage unsent = null;
            var message = new JoinRoomMessage("clan_GUILD");
            message.Send(m => unsent = m);
            Assert.True(unsent.failed);
            Assert.Equal(ErrorType.SEND_ERROR, unsent.response.errorType);
            Assert.True(message.ready);
        }

        // A device login with no edge server to reach fails on the client's next update, and says why.
        [Fact]
        public void DeviceLoginWithoutAServerFailsAsNotConnected()
        {
            Telbeto.Instance.InitTelbeto("game", null, null, null, null, null);
            bool? loggedIn = null;
            Assert.Equal(LoginState.LOGIN_IN_PROGRESS, Telbeto.Instance.LogInToTelbeto(ok => loggedIn = ok));
            for (int i = 0; i < 10 && loggedIn == null; i++)
                Telbeto.Instance.Think();

            Assert.False(loggedIn);
            Assert.Equal(ErrorType.NOT_CONNECTED, Telbeto.Instance.loginError);
            Assert.Equal(LoginType.NONE, Telbeto.Instance.loginType);
        }
    }
}
