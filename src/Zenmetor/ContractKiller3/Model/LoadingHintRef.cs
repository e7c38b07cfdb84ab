namespace Zenmetor.ContractKiller3.Model
{
    /// <summary>
    /// A hint shown while a mission loads, for missions of the given kind.
    /// </summary>
    public class LoadingHintRef : EntityRef
    {
        public LoadingHintMissionType mission_type;
        public LoadingHintMissionDistanceType mission_distance_type;
        public string mission_objective;
        public float weight = 1;
        [LocalizableField] public string lid_hint;

        public ObjectiveType? mission_objective_parsed;

        public override void CacheReference(IReference iReference)
        {
            base.CacheReference(iReference);
            if (!string.IsNullOrEmpty(mission_objective))
                mission_objective_parsed = (ObjectiveType) EnumParseCache.Parse(typeof(ObjectiveType), mission_objective);
        }
    }
}
