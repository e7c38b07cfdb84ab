/*
 * Models a paged query and its reply. The request carries maxResultsToReturn, firstResult and a
 * list of attribute names. The reply returns a list of LockDetail, each of which formats its
 * player, lock time, two attribute lists and reverse lock time. Both ToString methods treat a null
 * list as empty and end with passthrough or the base class status text.
 */
using System;
using System.Collections.Generic;

namespace zenmetor.Telbeto
{
    public class GetPlayersWhoLockedMeRequest : AbstractTelbetoMessage 
    {
        // constructors
        public GetPlayersWhoLockedMeRequest(int maxResultsToReturn, int firstResult, List<string> attributeNames)

        {
            // Both ints are copied as given. Nothing here checks for negative or zero values.
            this.maxResultsToReturn = maxResultsToReturn;
            this.firstResult = firstResult;
            this.attributeNames = attributeNames;
            this.passthrough = null;
        }
        public GetPlayersWhoLockedMeRequest(int maxResultsToReturn, int firstResult, List<string> attributeNames, string passthrough)

        {
            this.maxResultsToReturn = maxResultsToReturn;
            this.firstResult = firstResult;
            this.attributeNames = attributeNames;
            this.passthrough = passthrough;
        }


        // properties
        public int maxResultsToReturn { get; set; }
        public int firstResult { get; set; }
        public List<string> attributeNames { get; set; }
        

        // methods
        public override string ToString()
        {
            string attributeNamesString = String.Empty;
            if (attributeNames != null)
            {
                foreach (string attributeName in attributeNames)
                {
                    // Each name is followed by one space, so ["gold","xp"] prints as "gold xp " on
                    // a single line.
                    attributeNamesString = attributeNamesString + attributeName + " ";
                }
            }
            return "GetPlayersWhoLockedMeRequest: \n" +
                   "  maxResultsToReturn: " + maxResultsToReturn + "\n" +
                   "  firstResult: " + firstResult + "\n" +
                   "  attributeNames: " + attributeNamesString + "\n" +
                   "  passthrough: " + passthrough;
        }

    }

    public class GetPlayersWhoLockedMeResponse : AbstractTelbetoResponseMessage
    {
        // constructors
        public GetPlayersWhoLockedMeResponse()
        {
        }


        // properties
        public List<LockDetail> lockDetails { get; set; }


        // methods
        public override string ToString()
        {
            string lockDetailsString = String.Empty;
            if (lockDetails != null)
            {
                foreach (LockDetail lockDetail in lockDetails)
                {
                    // LockDetail's own output already ends with a newline, so the newline added
                    // here leaves a blank line between entries. The first entry starts on the
                    // label's line.
                    lockDetailsString = lockDetailsString + lockDetail + "\n";
                }
            }
            return "GetPlayersWhoLockedMeResponse: \n" +
                   "  lockDetails: " + lockDetailsString + "\n" +
                   "  " + StatusToString();
        }

    }


}
