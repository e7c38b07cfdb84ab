namespace zenmetor.Telbeto
{
    /// <summary>
    /// Model class for the GroupDescriptorWithStatus message.
    /// </summary>
    public class GroupDescriptorWithStatus : GroupDescriptor
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="zenmetor.Telbeto.GroupDescriptorWithStatus"/> class.
        /// </summary>
        /// <param name="subscriptionStatus">The subscription status.</param>
        public GroupDescriptorWithStatus(GroupDescriptorWithStatus.GroupSubscriptionStatus subscriptionStatus)
            : base()
        {
            // Only the status is set; the name and type from the base class stay null until
            // assigned.
            this.subscriptionStatus = subscriptionStatus;
        }

        // default constructor
        public GroupDescriptorWithStatus()
            : base()
        {
        }

        /// <summary>
        /// Gets or sets the subscription status.
        /// Possible values for this indicate whether the player is subscribed or unsubscribed
        /// from a channel, and whether they can unsubscribe from a channel without rejoining.
        /// </summary>
        /// <value>The subscription status.</value>
        public GroupSubscriptionStatus subscriptionStatus { get; set; }

        public override string ToString()
        {
            // Appends the status to the base name and type lines, so the output reads as one
            // block.
            return base.ToString() +
                "\n    subscriptionStatus: " + subscriptionStatus;
        }

        /// <summary>
        /// Printed by its member name, so renaming a member changes the log text.
        /// </summary>
        public enum GroupSubscriptionStatus
        {
            SUBSCRIBED,
            NOT_SUBSCRIBED,
            UNSUBSCRIBED,
            CANNOT_UNSUBSCRIBE
        }
    }
}
