namespace zenmetor.Telbeto
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Model class for the SendGroupPushNotificationRequest message.
    /// </summary>
    public class SendGroupPushNotificationRequest : AbstractTelbetoMessage
    {
        /// <summary>
        /// The localized fields, the launch image and the sound are left null and the badge number
        /// is set to 0; only the message text and targeting are set.
        /// </summary>
        public SendGroupPushNotificationRequest(
        List<GroupDescriptor> groups,
        string message,
        List<string> tags,
        Dictionary<string, string> customData,
        List<DateTime> scheduledTime)
        {
            this.groups = groups;
            this.message = message;
            localizedViewButtonKey = null;
            localizedMessageKey = null;
            localizedMessageKeyArgs = null;
            launchImage = null;
            // A zero badge number is the default here.
            displayNumber = 0;
            soundFileName = null;
            this.tags = tags;
            this.customData = customData;
            this.scheduledTime = scheduledTime;
            passthrough = null;
        }

	    /// <summary>
	    /// Sets every field; passthrough is still forced to null, since no constructor takes it.
	    /// </summary>
	    public SendGroupPushNotificationRequest(
		    List<GroupDescriptor> groups,
		    string message,
		    string localizedViewButtonKey,
		    string localizedMessageKey,
		    string[] localizedMessageKeyArgs,
		    string launchImage,
		    int displayNumber,
		    string soundFileName,
		    List<string> tags,
		    Dictionary<string, string> customData,
		    List<DateTime> scheduledTime)
        {
            // All lists, the array and the dictionary are kept by reference, not copied.
            this.groups = groups;
            this.message = message;
            this.localizedViewButtonKey = localizedViewButtonKey;
            this.localizedMessageKey = localizedMessageKey;
            this.localizedMessageKeyArgs = localizedMessageKeyArgs;
            this.launchImage = launchImage;
            this.displayNumber = displayNumber;
            this.soundFileName = soundFileName;
            this.tags = tags;
            this.customData = customData;
            this.scheduledTime = scheduledTime;
            // Passthrough is set to null in both constructors.
            passthrough = null;
        }

        /// <summary>
        /// Gets or sets the groups to send the message out to.
        /// </summary>
        /// <returns>The groups.</returns>
        public List<GroupDescriptor> groups {get; set;}

        /// <summary>
        /// Gets or sets the message to send out.
        /// </summary>
        /// <returns>The message.</returns>
        public string message { get; set; }

        /// <summary>
        /// Gets or sets the localized view's button key to display on the iOS notification.
        /// </summary>
        /// <returns>The localized view button key.</returns>
        public string localizedViewButtonKey { get; set; }

        /// <summary>
        /// Gets or sets the localized message key.
        /// </summary>
        /// <returns>The localized message key.</returns>
        public string localizedMessageKey {get; set; }

        /// <summary>
        /// Gets or sets the the localized message key arguments.
        /// </summary>
        /// <returns>The localized message key arguments.</returns>
        public string[] localizedMessageKeyArgs { get; set; }

        /// <summary>
        /// Gets or sets the designated name of the resource file to use as the launch image.
        /// </summary>
        /// <returns>The launch image.</returns>
        public string launchImage { get; set; }

        /// <summary>
        /// Gets or sets the value to set the application badge number to.
        /// </summary>
        /// <returns>The display number.</returns>
        public int displayNumber { get; set; }

        /// <summary>
        /// Gets or sets the calling-side resource file name to be used as the sound.
        /// </summary>
        /// <returns>The sound file name.</returns>
        public string soundFileName { get; set; }

        /// <summary>
        /// Gets or sets a list of strings on which the backend should filter its endpoint
        /// list.  Only users with all of the supplied strings set as tags will receive the push notficiation.
        /// If an empty list of tags is provided while searching with match all set as false, no endpoints will be targeted.
        /// </summary>
        /// <returns>The tags.</returns>
        public List<string> tags { get; set; }

        /// <summary>
        /// Gets or sets a dictionary of key value pairs to set as custom data in the push notification.
        /// </summary>
        /// <returns>The custom data.</returns>
        public Dictionary<string, string> customData { get; set; }

        /// <summary>
        /// Gets or sets a list of <code>DateTime</code> objects that represent a time to schedule the push notification
        /// for.
        /// </summary>
        /// <returns>The scheduled time.</returns>
        public List<DateTime> scheduledTime { get; set; }

        /// <summary>
        /// Each collection is joined into one line; a null collection leaves its section empty.
        /// </summary>
        public override string ToString()
        {
            string groupsString = string.Empty;
            string tagsString = string.Empty;
            string customDataString = string.Empty;
            string scheduledTimeString = string.Empty;

            if (groups != null)
            {
                foreach (var group in groups)
                {
                    // Each descriptor prints its own multi-line text, separated by one space.
                    groupsString += group + " ";
                }
            }

            if (tags != null)
            {
                foreach (var tag in tags)
                {
                    // Tags are separated by two spaces.
                    tagsString += tag + "  ";
                }
            }

            if (customData != null)
            {
                foreach (var customDataElement in customData)
                {
                    // Dictionary entries print as KeyValuePair text, for example "[key, value]".
                    customDataString += customDataElement + " ";
                }
            }

            if (scheduledTime != null)
            {
                foreach (var scheduleTimeElement in scheduledTime)
                {
                    // Times use the default DateTime formatting of the current culture.
                    scheduledTimeString += scheduleTimeElement + " ";
                }
            }

            // The localized keys, launch image, badge number and sound are not part of this text.
            return "SendGroupPushNotificationRequest: " +
                "\n  groups: " + groupsString +
                "\n  message: " +
                "\n" + message +
                "\n  localizedMessageKeyArgs: " +
                "\n" + localizedMessageKeyArgs +
                "\n  tags: " + tagsString +
                "\n  customData: " + customDataString +
                "\n  scheduledTime: " + scheduledTimeString +
                "\n  passthrough: " + passthrough;
        }
    }
}
