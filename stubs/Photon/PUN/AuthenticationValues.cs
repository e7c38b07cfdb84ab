// Stands in for Photon PUN (AuthenticationValues): see README.md.
using ExitGames.PUN;

public class AuthenticationValues
{
    public CustomAuthenticationType AuthType { get; set; }

    public string UserId { get; set; }
}
