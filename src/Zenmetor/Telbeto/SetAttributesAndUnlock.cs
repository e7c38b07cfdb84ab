/*
 * Models a request carrying a list of PlayerAndAttributes and a reply that also carries such a
 * list, the same element type returned by LockAndGetAttributesResponse. Both ToString methods join
 * the items with newlines and treat a null list as empty. They then end with passthrough or the
 * base class status text.
 */
using System;
using System.Collections.Generic;

namespace zenmetor.Telbeto
{
    public class SetAttributesAndUnlockRequest : AbstractTelbetoMessage 
    {
        // constructors
        public SetAttributesAndUnlockRequest(List<PlayerAndAttributes> playerAndAttributes)

        {
            // The list is kept by reference, so editing it after construction changes what this
            // request holds.
            this.playerAndAttributes = playerAndAttributes;
            this.passthrough = null;
        }
        public SetAttributesAndUnlockRequest(List<PlayerAndAttributes> playerAndAttributes, string passthrough)

        {
            this.playerAndAttributes = playerAndAttributes;
            this.passthrough = passthrough;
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
                    // Each item is followed by a newline, and the label's own newline comes after
                    // the loop, so the last item is followed by a blank line before passthrough.
                    playerAndAttributesString = playerAndAttributesString + playerAndAttribute + "\n";
                }
            }
            return "SetAttributesAndUnlockRequest: \n" +
                   "  playerAndAttributes: " + playerAndAttributesString + "\n" +
                   "  passthrough: " + passthrough;
        }

    }

    public class SetAttributesAndUnlockResponse : AbstractTelbetoResponseMessage
    {
        // constructors
        public SetAttributesAndUnlockResponse()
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
                    // Same layout as the request, except that the base class status text takes the
                    // place of passthrough.
                    playerAndAttributesString = playerAndAttributesString + playerAndAttribute + "\n";
                }
            }
            return "SetAttributesAndUnlockResponse: \n" +
                   "  playerAndAttributes: " + playerAndAttributesString + "\n" +
                   "  " + StatusToString();
        }

    }

}
