// Stands in for Photon's client library (ExitGames.Client.Photon.OperationResponse): see README.md.
namespace ExitGames.Client.Photon
{
    /// <summary>A server's answer to an operation; with no server, none arrives.</summary>
    public class OperationResponse
    {
    }
}
