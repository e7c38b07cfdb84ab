namespace zenmetor.Telbeto
{
    using System.Collections.Generic;

    /// <summary>
    /// Model class for the MyGroupMember message.
    /// </summary>
    public class MyGroupMember
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="MyGroupMember"/> class.
        /// </summary>
        /// <param name="playerInfo">Player info.</param>
        /// <param name="role">Role.</param>
        /// <param name="permissions">Permissions.</param>
        public MyGroupMember(
            PlayerInfo playerInfo,
            string role,
            List<string> permissions)
        {
            // The permissions list is kept by reference; it may be null.
            this.playerInfo = playerInfo;
            this.role = role;
            this.permissions = permissions;
        }

        public MyGroupMember()
        {
        }
            
        /// <summary>
        /// Gets or sets the player info, which will have the player id and nickname, though the 
        /// entire player info object will not be provided at this time.
        /// </summary>
        /// <value>The player info.</value>
        public PlayerInfo playerInfo { get; set; }
            
        /// <summary>
        /// Gets or sets the role.
        /// </summary>
        /// <value>The role.</value>
        public string role { get; set; }
            
        /// <summary>
        /// Gets or sets the permissions.
        /// </summary>
        /// <value>The permissions.</value>
        public List<string> permissions { get; set; }

        /// <summary>
        /// Permissions are joined with single spaces and a trailing space; a null list prints as
        /// nothing.
        /// </summary>
        public override string ToString()
        {
            string permissionsString = string.Empty;

            if (permissions != null)
            {
                foreach (string permission in permissions)
                {
                    permissionsString += permission + " ";
                }
            }

            // Player info goes on its own line so its indentation is kept.
            return "    playerInfo: " +
                "\n" + playerInfo +
                "\n    role: " + role +
                "\n    permissions: " + permissionsString;
        }
    }
}
