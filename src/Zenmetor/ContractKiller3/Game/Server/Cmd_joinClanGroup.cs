using Services;

using Zenmetor.ContractKiller3.Model;


namespace Zenmetor.ContractKiller3.Game.Server
{
    /// <summary>
    /// Directive command that actually joins clan without status and anwer because player got invite via push or join request was accepted and state was updated on server anyway. 
    /// </summary>
    public class Cmd_joinClanGroup : EmptyReqDefaultDirective, IUniqueCommand
    {
        /// <summary>
        /// Silent command might be called and no status should be shown on the screen
        /// </summary>
        public bool IsTimeCritical { get; set; }

        /// <summary>
        /// Command uniqube id to send to webservice. This ensures message uniqueness.
        /// </summary>
        public object UniquenessDomain { get; set; }

        /// <summary>
        /// Name is "joinClanGroup"
        /// </summary>
        public override string command { get { return "joinClanGroup"; } }
    }
}
