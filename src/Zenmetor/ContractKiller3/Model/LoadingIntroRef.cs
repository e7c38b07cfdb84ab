namespace Zenmetor.ContractKiller3.Model
{
    /// <summary>
    /// One localized phrase of the loading intro: its speaker, and its place in the tagged
    /// sequence.
    /// </summary>
    public class LoadingIntroRef : EntityRef
    {
        public string tag;
        public int order;
        public LoadingIntroSpeaker speaker;

        [LocalizableField] public string lid_text;
    }
}
