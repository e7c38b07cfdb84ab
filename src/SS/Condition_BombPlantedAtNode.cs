/*
 * Latches true when a bomb-planted message arrives while the protagonist stands on Node.
 */
using Zenmetor.ContractKiller3;

namespace SS
{
	public class Condition_BombPlantedAtNode : Condition, Message.ISubscriber, MessageBombPlanted.ISubscriber 
	{
		public PlayerNode Node;
		private bool _bombPlanted;
		
		public Condition_BombPlantedAtNode() {}

		public override void Init()
		{
			base.Init();
			
			GameMessenger.Get<MessageBombPlanted>().Subscribe(this);
			_bombPlanted = false;
		}

		public override void Release()
		{
			GameMessenger.Get<MessageBombPlanted>().Unsubscribe(this);
			
			base.Release();
		}
		
		public void OnBombPlanted()
		{
			// The message carries no node, so the player's position at the moment of the message
			// decides. Bombs planted while the player is elsewhere are ignored.
			if (Node == GameplayController.PlayerController.Protagonist.travelingBehaviour.CurrentNode)
			{
				_bombPlanted = true;
			}
		}

		public override bool Succeeded()
		{
			return _bombPlanted;
		}

		public override void Reset()
		{
			_bombPlanted = false;
		}
	}
}
