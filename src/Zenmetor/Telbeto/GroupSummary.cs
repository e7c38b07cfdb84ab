namespace zenmetor.Telbeto
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Model class for the GroupSummary message.
    /// </summary>
    public class GroupSummary
    {
        /// <summary>
        /// Stores all values as given; the two lists are kept by reference and may be null.
        /// </summary>
        public GroupSummary
        (string name,
         PlayerInfo ownerPlayerInfo,
         string type,
         int groupSize,
         bool isOpen,
         List<GroupAttribute> attributes,
         List<PlayerInfo> members)
        {
            this.name = name;
            this.ownerPlayerInfo = ownerPlayerInfo;
            this.type = type;
            this.groupSize = groupSize;
            this.isOpen = isOpen;
            this.attributes = attributes;
            this.members = members;
        }

        // default constructor
        public GroupSummary()
        {
        }

        /// <summary>
        /// Gets or sets the group name.
        /// </summary>
        /// <returns>The name.</returns>
        public string name {get; set;}

        /// <summary>
        /// Gets or sets the owner player info.
        /// </summary>
        /// <returns>The owner player info.</returns>
        public PlayerInfo ownerPlayerInfo { get; set; }

        /// <summary>
        /// Gets or sets the type.
        /// </summary>
        /// <returns>The type.</returns>
        public string type { get; set; }

        /// <summary>
        /// Gets or sets the size of the group.
        /// </summary>
        /// <returns>The size of the group.</returns>
        public int groupSize { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="zenmetor.Telbeto.GroupSummary"/> is open.
        /// </summary>
        /// <returns><c>true</c> if is open; otherwise, <c>false</c>.</returns>
        public bool isOpen { get; set; }

        /// <summary>
        /// Gets or sets the attributes.
        /// </summary>
        /// <returns>The attributes.</returns>
        public List<GroupAttribute> attributes { get; set; }

        /// <summary>
        /// Gets or sets the members.
        /// </summary>
        /// <returns>The members.</returns>
        public List<PlayerInfo> members { get; set; }
        
        /// <summary>
        /// Two summaries count as equal when both name and type match; size, owner, attributes and
        /// members are ignored.
        /// </summary>
        public override bool Equals(Object obj)
        {
            // Anything that is not a GroupSummary, including null, compares unequal.
            if (obj is GroupSummary)
            {
                GroupSummary gs = (GroupSummary)obj;
                // The comparison is ordinal string equality, so names that differ only in case are
                // not equal.
                return gs.name == name && gs.type == type;
            }
            return false;
        }

        // Overload GetHashCode because Equals was overloaded - just returning zero; otherwise compiler warning.
        public override int GetHashCode()
        {
            return 0;
        }
        
        /// <summary>
        /// Lists attributes and members one per line after their labels; a null list gives an empty
        /// section.
        /// </summary>
        public override string ToString()
        {
            string attributesString = string.Empty;

            if (attributes != null)
            {
                foreach (GroupAttribute attribute in attributes)
                {
                    attributesString += attribute + "\n";
                }
            }

            string memberPlayerInfoString = string.Empty;
            // Each member prints through PlayerInfo.ToString.
            if (members != null)
            {
                foreach(PlayerInfo playerInfo in members)
                {
                    memberPlayerInfoString += playerInfo + "\n";
                }
            }
            return "    name: " + name +
                "\n    ownerPlayerInfo: " +
                "\n" + ownerPlayerInfo + 
                "\n    type: " + type +
                "\n    groupSize: " + groupSize +
                "\n    isOpen: " + isOpen +
                "\n    attributes: " +
                "\n" + attributesString +
                "\n    members: " +
                "\n" + memberPlayerInfoString;
        }
    }
}
