/*
 * Carries an invitation ID, the inviting player's info and the group's metadata, and prints them
 * as labeled lines.
 */
namespace zenmetor.Telbeto
{
    /// <summary>
    /// Model class for the GroupInviteNotification message.
    /// </summary>
    public class GroupInviteNotification : AbstractTelbetoMessage
    {
        // default not parametized constructor
        public GroupInviteNotification()
        {
        }

        public string invitationId { get; set; }

        public PlayerInfo senderPlayerInfo { get; set; }

        public GroupMetaData group { get; set; }

        public override string ToString()
        {
            // Each value goes on its own line below its label. A null member prints as an empty
            // line, since concatenation treats null as an empty string.
            return "GroupInviteNotification: " +
                "\n  invitationId: " +
                "\n" + invitationId +
                "\n  senderPlayerInfo: " +
                "\n" + senderPlayerInfo +
                "\n  group: " +
                "\n" + group;
        }
    }
}
