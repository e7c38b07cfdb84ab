using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using Tests.Social;
using UnityEngine;
using Xunit;
using Zenmetor.ContractKiller3;
using static Tests.Menus.MenuScreensTests;

namespace Tests.Menus
{
    // The announcements that the game's server publishes in its alerts file, shown by the menu.
    public class AlertDialogTests : System.IDisposable
    {
        // The server's alerts file: one announcement running from long ago until far ahead.
        const string Alerts = "<?xml version=\"1.0\" encoding=\"utf-8\"?><reference><table id=\"alerts\"><records refClass=\"MessagingAlertRef\">" +
            "<record id=\"alert_maintenance\" begin_date_utc=\"2000-01-01\" end_date_utc=\"2100-01-01\" message=\"Servers rest on Sunday\" />" +
            "</records></table></reference>";

        readonly HttpListener server = new HttpListener();

        public void Dispose()
        {
            LeaveTheMenu();
            server.Close();
            File.Delete(Path.Combine(Application.temporaryCachePath, "alertevents.xml"));
        }

        // The server answers each request with the alerts file; the settings point the game at it
        // (an address read only online) while the content is refreshed, and the file is downloaded.
        void AlertsDownloaded()
        {
            var probe = new System.Net.Sockets.TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            string url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
            probe.Stop();
            server.Prefixes.Add(url);
            server.Start();
            server.BeginGetContext(Answer, null);

            Frames.RunUntil(() => false, 500); // 15 s past the refresh that the start's own status check made
            GameProperties props = Env.props;
            EnvironmentSelectionMode selection = props.EnvironmentSelection;
            var urls = props.SKU.URLs.EditorStartupUrlsPerEnv;
            props.EnvironmentSelection = EnvironmentSelectionMode.FOR_EDITOR;
            props.SKU.URLs.EditorStartupUrlsPerEnv = new System.Collections.Generic.List<string> { url.TrimEnd('/') };
            props.Online = true;
            Env.rewardEvents.RefreshContent();
            props.Online = false;
            props.EnvironmentSelection = selection;
            props.SKU.URLs.EditorStartupUrlsPerEnv = urls;
            var download = (GameAction)typeof(Services.RewardEvents)
                .GetField("_alertDownload", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(Env.rewardEvents);
            for (int i = 0; i < 500 && !download.finished; i++)
            {
                Frames.RunUntil(() => false, 1);
                System.Threading.Thread.Sleep(10);
            }
            Assert.True(File.Exists(Path.Combine(Application.temporaryCachePath, "alertevents.xml")));
        }

        void Answer(System.IAsyncResult asked)
        {
            HttpListenerContext context;
            try { context = server.EndGetContext(asked); } catch (System.Exception) { return; }
            server.BeginGetContext(Answer, null);
            byte[] body = Encoding.UTF8.GetBytes(Alerts);
            context.Response.ContentLength64 = body.Length;
            context.Response.OutputStream.Write(body, 0, body.Length);
            context.Response.Close();
        }

        // A player past the tutorial whose game has downloaded an announcement opens the menu: the
        // landing screen shows it in the alert dialog, whose next button closes it; the landing
        // screen opened again does not show it a second time.
        [Fact]
        public void AnAnnouncementShowsOnceWhenTheLandingScreenOpens()
        {
            StartedPastTheTutorial();
            AlertsDownloaded();
            ScreensManager menu = MenuScene();
            AlertMessageDialog alert = null;
            Frames.RunUntil(() => (alert = Resources.FindObjectsOfTypeAll<AlertMessageDialog>().FirstOrDefault(d => d.Parent != null)) != null);
            Assert.NotNull(alert);
            Assert.Equal("Servers rest on Sunday", alert.Message.label.text);
            Frames.RunUntil(() => alert.IsVisible(), 60);
            Click(alert.transform.Find("NextButton").gameObject);
            Frames.RunUntil(() => alert == null);
            Assert.True(alert == null);

            OpensAndGoesBack<SettingsScreen>(menu, null);
            Frames.RunUntil(() => false, 30);
            Assert.DoesNotContain(Resources.FindObjectsOfTypeAll<AlertMessageDialog>(), d => d.Parent != null);
        }
    }
}
