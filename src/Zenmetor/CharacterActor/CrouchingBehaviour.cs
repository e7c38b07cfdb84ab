namespace Zenmetor.CharacterActor
{
	/// <summary>
	/// Whether the character is crouching (behind cover, to be less exposed).
	/// </summary>
	public class CrouchingBehaviour : Actor.Actor.Behaviour
	{
		public bool isCrouching { get; protected set; }

		public override void Cleanup()
		{
			isCrouching = false;
			base.Cleanup();
		}
	}
}
