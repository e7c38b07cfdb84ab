/*
 * Broadcasts an input action and whether it is pressed to every subscriber. Send defaults pressed
 * to true, so callers that omit it report a press.
 */
namespace Zenmetor.ContractKiller3
{
	public class MessageInput : Message
	{
		public enum Type
		{
			/// <summary>
			/// NotSet is first, so it is the value of any Type field that is never assigned.
			/// </summary>
			NotSet,
			Fire,
			Reload,
			Crouch,
			Left,
			Forward,
			Right,
			SwitchWeapon,
			ZoomingSwitch,
			HoldBreath,
			UseFragGrenade,
			UseEMPGrenade,
			UseStickyGrenade,
			UseThrowingKnife,
			UseLawRocket,
			UseMedkit,
			InterruptBombPlanting,
			Pause,
			Exit,
		}

		public interface ISubscriber : Message.ISubscriber
		{
			void OnInput(Type inputType, bool pressed);
		}

		public void Send(Type inputType, bool pressed = true)
		{
			SendAll(m =>
			{
				(m as ISubscriber).OnInput(inputType, pressed);
			});
		}
	}
}
