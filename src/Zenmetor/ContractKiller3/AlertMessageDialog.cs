/*
 * Shows a modal alert with a title, a message, an optional downloaded image and an optional
 * countdown. Create loads the prefab, fills the labels, initialises the dialog and then calls
 * SetData. SetData lays out the content and sets the timer fields that Update reads each frame.
 */
using System;
using Zenmetor.Localization;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public class AlertMessageDialog : ModalDialogContent
    {
        private const string RESOURCE_PATH = "GUI/Common/Prefabs/AlertMessageDialog";

        public LabelLocalization Title;
        public LabelLocalization Message;

        public GameObject TextContent;
        public GameObject ImageContent;

        public UITexture Image;
        public GameObject LoadingIndicator;
        public UIWidget line;

        public UITimerLabelSeparated timerSeparated;

        private DateTime _end;
        private bool _showTimer;

        public void OnNextTap()
        {
            Destroy();
        }

        public static AlertMessageDialog Create(string title, string message, string iconUrl, DateTime end, bool showTimer)
        {
            var dialog = ModalDialog.CreateFrom(RESOURCE_PATH) as AlertMessageDialog;
            dialog.Title.nonLocalizedText = title;
            dialog.Message.nonLocalizedText = message;
            dialog.Init();
            
            dialog.SetData(iconUrl, end, showTimer);
            return dialog;
        }

        private void Update()
        {
            if (_showTimer)
            {
                // Counts down to _end in whole seconds. The cast happens before the division, so
                // 2500 ms left shows as 2. Once the end is reached, updates stop and the last
                // value stays on screen.
                var dif = _end - Env.serverTime.UtcNow;
                if (dif > TimeSpan.Zero)
                {
                    timerSeparated.UpdateTimer((int)dif.TotalMilliseconds/1000);
                }
            }
        }

        private void SetData(string url, DateTime end, bool showTimer)
        {
            _end = end;
            _showTimer = showTimer;
            if (String.IsNullOrEmpty(url))
            {
                TextContent.transform.localPosition = Vector3.zero;
                ImageContent.SetActive(false);
            }
            else
            {
                // With an image, the text shifts left by half the image width, so a 300 px image
                // gives x = -150. An added DownloadableUITexture then downloads the texture into
                // Image.
                line.width = 1005;
                TextContent.transform.localPosition = new Vector3(-Image.width/2,0);
                ImageContent.SetActive(true);
                var dut = gameObject.AddComponent<DownloadableUITexture>();
                dut.targetTexture = Image;
                dut.loadingIndicator = LoadingIndicator;
                dut.url = url;
            }
            timerSeparated.gameObject.SetActive(_showTimer);
        }
    }
}
