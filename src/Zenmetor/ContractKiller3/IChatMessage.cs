/*
 * A chat message's text and time stamp, and for a full message the sender's details, its
 * serialized form and a count of send attempts.
 */
using System;

namespace Zenmetor.ContractKiller3
{
    public interface IChatMessageInput
    {
        string GetText();
        DateTime GetTimeStamp();
    }

    public interface IChatMessage : IChatMessageInput
    {
        string GetMessageType();
        string GetNickname();
        string GetPlayerId();
        string GetClanName();

        int GetLevel();

        string Serialize();

        int TriesToSendCount { get; set; }
    }
}

