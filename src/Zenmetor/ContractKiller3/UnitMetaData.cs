namespace Zenmetor.ContractKiller3
{
  /// <summary>
  /// Bunch of properties to apply to instantated unit prefab, to be different from other units
  /// </summary>
  public class UnitMetaData
  {
    /// <summary>
    /// Multipliers applied to the instantiated unit so otherwise identical prefabs differ.
    /// </summary>
    public float DamageFactor;
    public float HealthFactor;
    public int Level;
  }
}
