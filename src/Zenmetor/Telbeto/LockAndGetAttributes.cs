/*
 * Models the request and reply for locking players and reading their attributes. The request lists
 * attribute names, a lock duration in seconds, an optimistic locking flag and the target player
 * ids. The reply returns a list of PlayerAndAttributes, the same element type that
 * SetAttributesAndUnlock carries. ToString prints each list on one line, or one entry per line for
 * the reply.
 */
using System;
using System.Collections.Generic;

namespace zenmetor.Telbeto
{
    public class LockAndGetAttributesRequest : AbstractTelbetoMessage 
    {
        // constructors
        public LockAndGetAttributesRequest(List<string> attributeNames, int lockDurationSeconds, bool optimisticLocking, List<string> playerIds)

        {
            // Both lists are kept by reference, not copied.
            this.attributeNames = attributeNames;
            // lockDurationSeconds is an int passed through unchanged, and no range check is made
            // here.
            this.lockDurationSeconds = lockDurationSeconds;
            this.optimisticLocking = optimisticLocking;
            this.playerIds = playerIds;
            this.passthrough = null;
        }
        public LockAndGetAttributesRequest(List<string> attributeNames, int lockDurationSeconds, bool optimisticLocking, List<string> playerIds, string passthrough)

        {
            this.attributeNames = attributeNames;
            this.lockDurationSeconds = lockDurationSeconds;
            this.optimisticLocking = optimisticLocking;
            this.playerIds = playerIds;
            this.passthrough = passthrough;
        }


        // properties
        public List<string> attributeNames { get; set; }
        public int lockDurationSeconds { get; set; }
        public bool optimisticLocking { get; set; }
        public List<string> playerIds { get; set; }
        

        // methods
        public override string ToString()
        {
            // Attribute names and player ids are each joined with one trailing space. A null or
            // empty list prints as nothing after its label.
            string attributeNamesString = String.Empty;
            if (attributeNames != null)
            {
                foreach (string attributeName in attributeNames)
                {
                    attributeNamesString = attributeNamesString + attributeName + " ";
                }
            }

            string playerIdsString = String.Empty;
            if (playerIds != null)
            {
                foreach (string playerId in playerIds)
                {
                    playerIdsString = playerIdsString + playerId + " ";
                }
            }
            // optimisticLocking prints through bool.ToString as True or False.
            return "LockAndGetAttributesRequest: \n" +
                   "  attributeNames: " + attributeNamesString + "\n" +
                   "  lockDurationSeconds: " + lockDurationSeconds + "\n" +
                   "  optimisticLocking: " + optimisticLocking + "\n" +
                   "  playerIds: " + playerIdsString + "\n" +
                   "  passthrough: " + passthrough;
        }

    }

    public class LockAndGetAttributesResponse : AbstractTelbetoResponseMessage
    {
        // constructors
        public LockAndGetAttributesResponse()
        {
        }


        // properties
        public List<PlayerAndAttributes> playerAndAttributes { get; set; }


        // methods
        public override string ToString()
        {
            string playerAndAttributesString = String.Empty;
            if (playerAndAttributes != null)
            {
                foreach (PlayerAndAttributes playerAndAttribute in playerAndAttributes)
                {
                    // Each PlayerAndAttributes prints through its own ToString and is followed by
                    // a newline, and the label's newline is added after the loop.
                    playerAndAttributesString = playerAndAttributesString + playerAndAttribute + "\n";
                }
            }
            return "LockAndGetAttributesResponse: \n" +
                   "  playerAndAttributes: " + playerAndAttributesString + "\n" +
                   "  " + StatusToString();
        }

    }

}
