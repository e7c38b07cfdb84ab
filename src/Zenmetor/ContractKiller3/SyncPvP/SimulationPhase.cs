/*
 * Base for the bot's phases: Enter is called when a phase becomes current, and Update is called
 * each frame with the elapsed seconds.
 */
namespace Zenmetor.ContractKiller3.SyncPvP
{
    public abstract class SimulationPhase
    {
        public abstract void Enter();
        public abstract void Update(float deltaTime);
    }
}
