/*
 * The four playback controls, valued 0 to 3 in order.
 */
using Zenmetor.AOps.RefCounter;

namespace Zenmetor.ContractKiller3
{
    public enum CktvControls
    {
        Play,
        Pause,
        Forward,
        Back
    }
}
