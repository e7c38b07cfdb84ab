/*
 * Registers the current device-logged Telbeto player with Facebook as a chained asynchronous
 * function. Create first asserts that Facebook is fully logged in and that Telbeto's login type is
 * DEVICE. It then builds a RegisterFacebookPlayer, whose constructor starts the registration, and
 * asserts on its result before returning it. Each instance finishes from either the registration
 * callback or cancellation, and the isFinished guard keeps the callback from finishing it a second
 * time.
 */
namespace Zenmetor.ContractKiller3.AOps
{
	public class RegisterFacebookPlayer : Zenmetor.AOps.OperationBase.FuncBase<ITelbetoAuthOperationResult> {

		private RegisterFacebookPlayer() {
			zenmetor.Telbeto.Telbeto.Instance.RegisterFacebook(OnRegistrationFinished);
		}

		public static Zenmetor.AOps.IFunc<ITelbetoAuthOperationResult> Create(Zenmetor.Facebook.IFacebookService fb) {
			// Every step is supplied as a lambda, so the RegisterFacebookPlayer is built, and its
			// registration request sent, only when the chain reaches that step after both checks.
			return Zenmetor.AOps.Chaining.ChainWithResult<ITelbetoAuthOperationResult, Zenmetor.AOps.IChainedFunc<ITelbetoAuthOperationResult, Zenmetor.AOps.IChainedOperation<Zenmetor.AOps.IOperation, Zenmetor.AOps.IOperation>, Zenmetor.AOps.IFunc<ITelbetoAuthOperationResult>>>(Zenmetor.AOps.Chaining.ChainWithResult<ITelbetoAuthOperationResult, Zenmetor.AOps.IChainedOperation<Zenmetor.AOps.IOperation, Zenmetor.AOps.IOperation>>(Zenmetor.AOps.Chaining.Chain<Zenmetor.AOps.IOperation, Zenmetor.AOps.IOperation>(Zenmetor.AOps.StubOperation.AssertOperation.Check(fb.isFullyLoggedIn, "fb not fully logged in"), (Zenmetor.AOps.IOperation _) => {
				return Zenmetor.AOps.StubOperation.AssertOperation.CheckEqual<zenmetor.Telbeto.LoginType>(zenmetor.Telbeto.LoginType.DEVICE, zenmetor.Telbeto.Telbeto.Instance.loginType);
			}), (Zenmetor.AOps.IChainedOperation<Zenmetor.AOps.IOperation, Zenmetor.AOps.IOperation> _) => {
				return new RegisterFacebookPlayer();
			}), delegate(Zenmetor.AOps.IChainedFunc<ITelbetoAuthOperationResult, Zenmetor.AOps.IChainedOperation<Zenmetor.AOps.IOperation, Zenmetor.AOps.IOperation>, Zenmetor.AOps.IFunc<ITelbetoAuthOperationResult>> reg)
				{
					// The result goes through four checks in order: not null, loginError equal to
					// NO_ERROR, success true, and loginType equal to FACEBOOK. Only after these
					// does the last step hand back reg.result.
					return Zenmetor.AOps.Transformation.ToFunc<ITelbetoAuthOperationResult, Zenmetor.AOps.IChainedOperation<Zenmetor.AOps.IChainedOperation<Zenmetor.AOps.IChainedOperation<Zenmetor.AOps.IOperation, Zenmetor.AOps.IOperation>, Zenmetor.AOps.IOperation>, Zenmetor.AOps.IOperation>>(Zenmetor.AOps.Chaining.Chain<Zenmetor.AOps.IChainedOperation<Zenmetor.AOps.IChainedOperation<Zenmetor.AOps.IOperation, Zenmetor.AOps.IOperation>, Zenmetor.AOps.IOperation>, Zenmetor.AOps.IOperation>(Zenmetor.AOps.Chaining.Chain<Zenmetor.AOps.IChainedOperation<Zenmetor.AOps.IOperation, Zenmetor.AOps.IOperation>, Zenmetor.AOps.IOperation>(Zenmetor.AOps.Chaining.Chain<Zenmetor.AOps.IOperation, Zenmetor.AOps.IOperation>(Zenmetor.AOps.StubOperation.AssertOperation.Check(reg.result != null, "registration result empty"), delegate(Zenmetor.AOps.IOperation _)
				{
					return Zenmetor.AOps.StubOperation.AssertOperation.CheckEqual<zenmetor.Telbeto.ErrorType>(zenmetor.Telbeto.ErrorType.NO_ERROR, reg.result.loginError);
				}), (Zenmetor.AOps.IChainedOperation<Zenmetor.AOps.IOperation, Zenmetor.AOps.IOperation> _) => {
					return Zenmetor.AOps.StubOperation.AssertOperation.Check(reg.result.success, "reg result wasn't successful");
				}), (Zenmetor.AOps.IChainedOperation<Zenmetor.AOps.IChainedOperation<Zenmetor.AOps.IOperation, Zenmetor.AOps.IOperation>, Zenmetor.AOps.IOperation> _) => {
					return Zenmetor.AOps.StubOperation.AssertOperation.CheckEqual<zenmetor.Telbeto.LoginType>(zenmetor.Telbeto.LoginType.FACEBOOK, reg.result.loginType);
				}), (Zenmetor.AOps.IChainedOperation<Zenmetor.AOps.IChainedOperation<Zenmetor.AOps.IChainedOperation<Zenmetor.AOps.IOperation, Zenmetor.AOps.IOperation>, Zenmetor.AOps.IOperation>, Zenmetor.AOps.IOperation> op) => {
							return reg.result;
				});
			});
		}

		protected override void CancelImplementation() {
			// Cancellation finishes with a null result, which the first result check in Create
			// treats as empty.
			FinishWithResult(default(ITelbetoAuthOperationResult));
		}

		void OnRegistrationFinished(bool success) {
			// Stops a callback that arrives after cancellation from finishing the operation a
			// second time.
			if(!base.isFinished) {
				FinishWithResult(new TelbetoAuthOperationResult(success));
			}
		}
	}
}
