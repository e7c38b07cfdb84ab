namespace zenmetor.Telbeto
{
    using System;

    /// <summary>
    /// Container class used by the JoinGroup response (True) and GroupInviteNotification (False)
    /// messages to return the relevant group info.
    /// </summary>
    public class GroupMetaData
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="GroupMetaData"/> class.
        /// </summary>
        /// <param name="groupId">The group ID.</param>
        /// <param name="name">Name.</param>
        /// <param name="type">Type.</param>
        /// <param name="ownerPlayerId">Owner player ID.</param>
        /// <param name="groupSize">Group size.</param>
        /// <param name="isOpen">If set to <c>true</c> is open.</param>
        /// <param name="lastUpdatedDate">The last updated date.</param>
        public GroupMetaData(string groupId, string name, string type, string ownerPlayerId, int groupSize, bool isOpen, DateTime lastUpdatedDate, DateTime attributeLastUpdatedDate)
            : this(groupId, name, type, ownerPlayerId, groupSize, isOpen, lastUpdatedDate, attributeLastUpdatedDate, string.Empty)
        {

        }

        /// <summary>
        /// Initializes a new instance of the <see cref="GroupMetaData"/> class.
        /// </summary>
        /// <param name="groupId">The group ID.</param>
        /// <param name="name">Name.</param>
        /// <param name="type">Type.</param>
        /// <param name="ownerPlayerId">Owner player ID.</param>
        /// <param name="groupSize">Group size.</param>
        /// <param name="isOpen">If set to <c>true</c> is open.</param>
        /// <param name="lastUpdatedDate">The last updated date.</param>
        /// <param name="ownerPlayerNickName">Owner player nickname.</param>
        public GroupMetaData(string groupId, string name, string type, string ownerPlayerId, int groupSize, bool isOpen, DateTime lastUpdatedDate, DateTime attributeLastUpdatedDate, string ownerPlayerNickName)
        {
            // All fields, including the nickname, are stored exactly as passed; nothing is checked
            // or trimmed.
            this.groupId = groupId;
            this.name = name;
            this.type = type;
            this.ownerPlayerId = ownerPlayerId;
            this.groupSize = groupSize;
            this.isOpen = isOpen;
            this.lastUpdatedDate = lastUpdatedDate;
            this.attributeLastUpdatedDate = attributeLastUpdatedDate;
            this.ownerPlayerNickName = ownerPlayerNickName;
        }

        /// <summary>
        /// The string fields start as empty strings rather than null, so a default instance can be
        /// read or concatenated without null checks.
        /// </summary>
        public GroupMetaData()
        {
            // An empty group ID here means "not yet set"; callers should not treat it as a real
            // group.
            groupId = string.Empty;
            name = string.Empty;
            type = string.Empty;
            ownerPlayerId = string.Empty;
            // A size of zero and a closed state are the defaults until the message fills them in.
            groupSize = 0;
            isOpen = false;
            // The two dates are left at DateTime.MinValue, the default for a DateTime, because no
            // value is set for them here.
            ownerPlayerNickName = string.Empty;
        }

        /// <summary>
        /// Gets or sets the group ID.  Telbeto's unique ID for a group.
        /// </summary>
        /// <value>The group ID.</value>
        public string groupId { get; set; }

        /// <summary>
        /// Gets or sets the name.  The name provided by the end user to identify their group.  Note
        /// that group names can be reused, and while this property should provide a reasonably good
        /// heuristic for uniqueness, the group ID is the correct field to use for determining a unique group.
        /// </summary>
        /// <value>The name.</value>
        public string name { get; set; }

        /// <summary>
        /// Gets or sets the owner player ID.
        /// </summary>
        /// <value>The owner player ID.</value>
        public string ownerPlayerId { get; set; }

        /// <summary>
        /// Gets or sets the type.  The group type provided to identify the type of group or channel (i.e. Route or Game).
        /// </summary>
        /// <value>The group type.</value>
        public string type { get; set; }

        /// <summary>
        /// Gets or sets the size of the group.  The current number of members in a group.
        /// </summary>
        /// <value>The size of the group.</value>
        public int groupSize { get; set; }

        /// <summary>
        /// Gets or sets whether the group is open, meaning that new players can join the group.
        /// </summary>
        /// <value><c>true</c> if is open; otherwise, <c>false</c>.</value>
        public bool isOpen { get; set; }

        /// <summary>
        /// Gets or sets the last updated date of this group.  Add/Removal of a player, modification of
        /// attributes, modification of group state (i.e. open/closed or name changes) will result in this
        /// value being updated.
        /// </summary>
        /// <value>The last updated date.</value>
        public DateTime lastUpdatedDate { get; set; }

        /// <summary>
        /// Gets or sets the owner of the group's player nickname.  This value is stored by Telbeto.  If other
        /// pieces of game data exist that is returned by an Authentication object, this data should be used
        /// in place of the Telbeto nickname.
        /// </summary>
        /// <value>The owner player nickname.</value>
        public string ownerPlayerNickName {get; set;}

        // Gets or sets the last updated date of the group's attributes.
        public DateTime attributeLastUpdatedDate {get; set;}

        /// <summary>
        /// Lists every field on its own line; both dates use the default DateTime formatting of the
        /// current culture.
        /// </summary>
        public override string ToString()
        {
            return "  name: " + name +
                "\n   groupId: " + groupId +
                "\n   type: " + type +
                "\n   ownerPlayerId: " + ownerPlayerId +
                "\n   groupSize: " + groupSize +
                "\n   isOpen: " + isOpen +
                "\n   lastUpdatedDate: " + lastUpdatedDate +
                "\n   attributeLastUpdatedDate: " + attributeLastUpdatedDate +
                "\n   ownerPlayerNickName: " + ownerPlayerNickName;
        }
    }
}
