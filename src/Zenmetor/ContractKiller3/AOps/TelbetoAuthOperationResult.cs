using zenmetor.Telbeto;

namespace Zenmetor.ContractKiller3.AOps
{
    /// <summary>
    /// Snapshots the Telbeto login type and error at construction, so later state changes are not
    /// reflected.
    /// </summary>
    public class TelbetoAuthOperationResult : ITelbetoAuthOperationResult
    {
        public TelbetoAuthOperationResult(bool result)
        {
            this.loginType = Telbeto.Instance.loginType;
            this.loginError = Telbeto.Instance.loginError;
            this.success = result;
        }

        public LoginType loginType { get; private set; }

        public ErrorType loginError { get; private set; }

        public bool success { get; private set; }
    }
}
