using UnityEngine;
using zenmetor.Telbeto;
using System.Collections;

namespace Zenmetor.ContractKiller3
{
    /// <summary>
    /// Reports long low-FPS stretches by posting a form to reportUrl.
    /// </summary>
    public class StutteringTracker : MonoBehaviour
    {
        public int lowFPSValue = 10; // If FPS will decrease less then this value, we can recognize it as stuttering
        public float stutteringTimeout = 5f; // How many time we should wait before report
        public float stutteringMinLenToReport = 2f; // How many time stuttering should work before we can report it, in seconds.

        public float pauseAfterEnabling = 5f; // How many we should wait before processing stuttering (When level is loading fps could decrease).

        private FPSMemChecker _fps;
        private float _lastStutteringTime;
        private float _startStutteringTime;
        private float _enableTime;
        private bool _stuttering;

        public string reportUrl;
        public string subject;
        public string recepients;

        private void Awake()
        {
            // I made it destroy yourself, in case you would like to disable it.
            Object.Destroy(this);
        }

        private void OnEnable()
        {
            _stuttering = false;
            _enableTime = Time.realtimeSinceStartup;
        }

        void Update()
        {
            if(Time.realtimeSinceStartup - _enableTime < pauseAfterEnabling)
            {
                return;
            }

            // _fps is never assigned here, so this line needs it set elsewhere.
            if (_fps.FPS <= lowFPSValue)
            {
                if (!_stuttering)
                {
                    _startStutteringTime = Time.realtimeSinceStartup;
                }
                _stuttering = true;

                _lastStutteringTime = Time.realtimeSinceStartup;
            }
            else
            {
                // Stuttering ends only after FPS has stayed above the threshold for
                // stutteringTimeout seconds.
                if (_stuttering  && (Time.realtimeSinceStartup - _lastStutteringTime) >= stutteringTimeout)
                {
                    _stuttering = false;

                    Report();
                }
            }


        }


        IEnumerator SendReport(string msg)
        {
            WWWForm form = new WWWForm();
            form.AddField("msg", msg);
            form.AddField("subject", subject);
            form.AddField("recipients", recepients);
            WWW www = new WWW(reportUrl, form);
            yield return www;
        }

        void Report()
        {
            // The measured length excludes the waiting period; for example a start at 100 s and a
            // report at 112 s with a 5 s timeout gives 7 s.
            float t = Time.realtimeSinceStartup - stutteringTimeout - _startStutteringTime;

            if (t < stutteringMinLenToReport)
            {
                return;
            }

            string txt = string.Format("ADColony: {0}\nStuttering time: {1}\ntime since startup: {2}\nlogin id: {3}", "NO", t, _startStutteringTime, Telbeto.Instance.playerInfo.playerId);

            StartCoroutine(SendReport(txt));
        }

    }
}
