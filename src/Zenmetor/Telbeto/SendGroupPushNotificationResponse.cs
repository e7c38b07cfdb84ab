namespace zenmetor.Telbeto
{
    /// <summary>
    /// Model class for the SendGroupPushNotificationResponse message.
    /// </summary>
    public class SendGroupPushNotificationResponse : AbstractTelbetoResponseMessage
    {
        // default constructor
        public SendGroupPushNotificationResponse()
            : base()
        {
        }

        /// <summary>
        /// This response carries only the status from the base class.
        /// </summary>
        public override string ToString()
        {
            return "SendGroupPushNotificationResponse: " +
                "\n  " + this.StatusToString();
        }
    }
}
