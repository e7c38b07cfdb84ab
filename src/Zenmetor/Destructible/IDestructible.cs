/*
 * Receives the weapon, damage description and Hitable involved when an object is ready to be
 * destructed.
 */
namespace Zenmetor.Destructible;

public interface IDestructible
{
	void ReadyToDestruct(IWeapon weapon, DamageDescription damage, Hitable hitable);
}
