/*
 * Stores a deep link's screen and select values and logs an analytics event that carries them.
 * Process saves the values and marks the instance active, then sends a "DEEP_LINK" event whose
 * payload merges several data groups with this one. Before the first Process call, the group
 * reports "dl" as "0" with empty screen and select.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Zenmetor.ContractKiller3
{
    public class DeepLinkingAnalytics
    {
        private bool _active;
        private string _screen;
        private string _select;

        public DeepLinkingAnalytics()
        {
        }

        public void Process(string screen, string select)
        {
            // Update must run first, because LogEvent reads the stored values back through
            // GetDataGroupDL.
            Update(screen, select);
            LogEvent();
        }

        public Dictionary<string, string> GetDataGroupDL()
		{
			Dictionary<string, string> data = new Dictionary<string, string>();

            // Nothing here sets _active back to false, so after one Process call every later group
            // reports the most recent deep link.
            if (_active)
            {
                data.Add("dl", "1");
                data.Add("screen", _screen);
                data.Add("select", _select);
            }
            else
            {
                data.Add("dl", "0");
                data.Add("screen", string.Empty);
                data.Add("select", string.Empty);
            }

			return data;
		}

        private void Update(string screen, string select)
        {
            _active = true;
            _screen = screen;
            _select = select;
        }

        private void LogEvent()
	    {
		    Env.gameAnalytics.LogEvent(
			    "AD", 
			    "DEEP_LINK", 
			    string.Empty, 
			    "DEEP_LINK", 
			    null,
			    null,
			    Services.GameAnalytics.Merge(
				    Analytics.Data.GetDataGroupAB(),
				    Analytics.Data.GetDataGroupPLST(false),
				    Analytics.Data.GetDataGroupNAV(),
				    GetDataGroupDL()
			    )
		    );
	    }
    }
}
