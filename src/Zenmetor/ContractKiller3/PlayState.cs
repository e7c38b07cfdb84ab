/*
 * Minimal play state data holding only the player's nickname.
 */
using zenmetor.Telbeto;
using Zenmetor.ContractKiller3.Game.Server;

namespace Zenmetor.ContractKiller3
{
    public class PlayState
    {
        public string nickname;
    }
}
