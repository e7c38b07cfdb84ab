using Zenmetor.StringInterning;

namespace Zenmetor.ContractKiller3.Model
{
    /// <summary>
    /// The name shown over an enemy of a class (template enemyClass) when its mission names none.
    /// </summary>
    public class EnemyClassNameRef : EntityRef, ILocRef
    {
        public InternedString enemy_class;

        [LocalizableField]
        public string lid { get; set; }
    }
}
