namespace Zenmetor.CharacterActor
{
	/// <summary>
	/// How fast the character moves when it goes somewhere (metres per second).
	/// </summary>
	public class CharacterMotionBehaviour : Actor.Actor.Behaviour, Actor.IMotionBehaviour
	{
		public float moveSpeed { get; set; }
	}
}
