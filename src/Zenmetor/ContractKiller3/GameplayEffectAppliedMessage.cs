/*
 * Broadcasts a GameplayEffect that has just been applied to every ISubscriber reached through the
 * inherited SendAll.
 */
namespace Zenmetor.ContractKiller3 {
  public class GameplayEffectAppliedMessage : Message
  { 
    public interface ISubscriber : Message.ISubscriber
    {
			void OnGameplayEffectApplied(GameplayEffect eff);
    }
		public void Send (GameplayEffect eff) {
			SendAll( m => ( m as ISubscriber).OnGameplayEffectApplied (eff) );
		}
  }
}
