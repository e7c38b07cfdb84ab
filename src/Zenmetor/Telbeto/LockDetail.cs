/*
 * Describes one lock record as returned in GetPlayersWhoLockedMeResponse. It holds the PlayerInfo
 * involved, when the lock was taken, two lists of PlayerAttribute and a reverse lock time.
 * ToString indents every line by four spaces so the record nests under the reply's label.
 */
using System;
using System.Collections.Generic;

namespace zenmetor.Telbeto
{
    public class LockDetail
    {
        // constructors
        public LockDetail(PlayerInfo playerInfo, DateTime whenLocked, List<PlayerAttribute> attributesModifiedWhenLocked, List<PlayerAttribute> lockerAttributes, DateTime reverseLockTime)

        {
            this.playerInfo = playerInfo;
            this.whenLocked = whenLocked;
            this.attributesModifiedWhenLocked = attributesModifiedWhenLocked;
			// The assignment order differs from the parameter order, but each value reaches its
			// matching property.
			this.reverseLockTime = reverseLockTime;
			this.lockerAttributes = lockerAttributes;
        }
		/// <summary>
		/// The parameterless constructor leaves both DateTime values at DateTime.MinValue and both
		/// lists null, so an instance can start empty and be filled through the setters.
		/// </summary>
		public LockDetail()
		{
		}


        // properties
        public PlayerInfo playerInfo { get; set; }
        public DateTime whenLocked { get; set; }
        public List<PlayerAttribute> attributesModifiedWhenLocked { get; set; }
		public List<PlayerAttribute> lockerAttributes { get; set; }
		public DateTime reverseLockTime { get; set; }
		
        // methods
        public override string ToString()
        {
            string attributesModifiedWhenLockedString = String.Empty;
            if (attributesModifiedWhenLocked != null)
            {
                foreach (PlayerAttribute attributeModifiedWhenLocked in attributesModifiedWhenLocked)
                {
                    attributesModifiedWhenLockedString = attributesModifiedWhenLockedString + attributeModifiedWhenLocked + "\n";
                }
            }

			string lockerAttributesString = String.Empty;
			if (lockerAttributes != null)
			{
				foreach (PlayerAttribute attribute in lockerAttributes)
				{
					lockerAttributesString = lockerAttributesString + attribute + "\n";
				}
			}

            // Each list's items start right after their label and end with one newline each. The
            // whole block ends in a newline, which callers joining several records rely on for
            // separation.
            return "    playerInfo: " + playerInfo + "\n" +
				   "    whenLocked: " + whenLocked + "\n" +
				   "    attributesModifiedWhenLocked: " + attributesModifiedWhenLockedString + "\n" +
				   "    lockerAttributes: " + lockerAttributesString + "\n" +
				   "    reverseLockTime: " + reverseLockTime + "\n";
        }
    }

}
