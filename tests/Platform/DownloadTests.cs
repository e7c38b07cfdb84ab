/*
 * Serves files from a local HttpListener and checks the game's download action against it. The
 * constructor takes a free loopback port, starts listening and runs Serve on a background thread.
 * Serve answers any path beginning with /alert with a fixed XML body and every other path with
 * 404. Dispose stops the program and closes the listener, which ends Serve.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using UnityEngine;
using Tests.Social;
using Xunit;
using Zenmetor.ContractKiller3;
using Zenmetor.DownloadableFiles;

namespace Tests.Platform
{
    // The game fetches its loose config files (alerts, free-advertise list) with
    // DownloadToFileAction from the address its settings give; here that address is this machine.
    public class DownloadTests : IDisposable
    {
        readonly HttpListener _server = new HttpListener();
        readonly string _baseUrl;

        public DownloadTests()
        {
            // Port 0 lets the system pick a free port; the probe is stopped at once and its number
            // reused for the listener.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            // HttpListener prefixes must end with a slash.
            _baseUrl = "http://127.0.0.1:" + port + "/";
            _server.Prefixes.Add(_baseUrl);
            _server.Start();
            // As a background thread it doesn't keep the test process alive.
            new Thread(Serve) { IsBackground = true }.Start();
        }

        void Serve()
        {
            while (_server.IsListening)
            {
                HttpListenerContext context;
                // GetContext throws once Dispose has closed the listener, and the loop then
                // returns.
                try { context = _server.GetContext(); } catch (Exception) { return; }
                byte[] body = Encoding.UTF8.GetBytes("<alerts><alert id=\"a1\"/></alerts>");
                context.Response.StatusCode = context.Request.Url.AbsolutePath.StartsWith("/alert") ? 200 : 404;
                if (context.Response.StatusCode == 200)
                {
                    context.Response.ContentLength64 = body.Length;
                    context.Response.OutputStream.Write(body, 0, body.Length);
                }
                context.Response.Close();
            }
        }

        public void Dispose()
        {
            Started.Stop();
            _server.Close();
        }

        /// <summary>
        /// started is true when the action is already running, as after RefreshContent. Complete is
        /// subscribed before Start so that an action finishing at once still counts, the 2 ms sleep
        /// gives the server thread time, and after 10 s without Complete the assertion fails.
        /// </summary>
        static void RunUntilComplete(GameAction action, bool started = false)
        {
            bool complete = false;
            action.Complete += a => complete = true;
            if (!started) action.Start();
            var deadline = DateTime.UtcNow.AddSeconds(10);
            while (!complete && DateTime.UtcNow < deadline)
            {
                Scene.Frame(1f / 30f);
                Thread.Sleep(2);
            }
            Assert.True(complete);
        }

        // The status check refreshes the content (RewardEvents): the alerts file comes from the startup
        // address that the settings give and is stored in the cache. That address is read only online,
        // so for the refresh the settings are online and point at this machine.
        [Fact]
        public void TheAlertsComeFromTheStartupAddressTheSettingsGiveAndAreStoredInTheCache()
        {
            Started.Program();
            // The check never holds, so all 500 frames run.
            Frames.RunUntil(() => false, 500); // 15 s past the refresh that the start's own status check made
            string path = Path.Combine(Application.temporaryCachePath, "alertevents.xml");
            var props = Env.props;
            props.EnvironmentSelection = EnvironmentSelectionMode.FOR_EDITOR;
            // The startup address is given without its trailing slash.
            props.SKU.URLs.EditorStartupUrlsPerEnv = new List<string> { _baseUrl.TrimEnd('/') };
            props.Online = true;
            Env.rewardEvents.RefreshContent();
            // Online is true only across RefreshContent; afterwards the settings are offline
            // again.
            props.Online = false;
            // _alertDownload is private in RewardEvents, so reflection reads the action that
            // RefreshContent started, and renaming that field breaks this test.
            var download = (DownloadToFileAction)typeof(Services.RewardEvents)
                .GetField("_alertDownload", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(Env.rewardEvents);

            RunUntilComplete(download, started: true);

            Assert.True(download.success);
            Assert.Equal("<alerts><alert id=\"a1\"/></alerts>", File.ReadAllText(path));
            // The body is in the cache file, and no copy is left in the temp download folder.
            Assert.False(File.Exists(Path.Combine(Application.temporaryCachePath, "tempDownloadPath", "alertevents.xml")));
        }

        [Fact]
        public void AFileTheServerDoesNotHaveFailsAndLeavesNoOldCopy()
        {
            string path = Path.Combine(Application.temporaryCachePath, "free_advertise.xml");
            Directory.CreateDirectory(Application.temporaryCachePath);
            // An old copy is written first to show that the failed download removes it.
            File.WriteAllText(path, "stale");
            // This path doesn't start with /alert, so the server answers 404.
            var download = DownloadToFileAction.DownloadToTempCachePath(_baseUrl + "free_advertise.xml", "free_advertise.xml");

            RunUntilComplete(download);

            Assert.False(download.success);
            Assert.IsType<FileNotAvailableException>(download.failException);
            Assert.False(File.Exists(path));
        }
    }
}
