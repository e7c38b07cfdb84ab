/*
 * Alert data with a UTC date window, title, message, icon URL, shown time points and a timer flag.
 */
namespace Zenmetor.ContractKiller3.Model
{
    public class MessagingAlertRef : EntityRef
    {
        public System.DateTime begin_date_utc;
        public System.DateTime end_date_utc;
        /// <summary>
        /// Used as the title when the data sets none.
        /// </summary>
        public string title = "LID_GLOBAL_ANNOUNCEMENTS";
        public string message;
        public string icon_url;
        public string shown_time_points;
        public bool show_timer;
    }
}
