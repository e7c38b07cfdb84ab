namespace Zenmetor.ContractKiller3.Model
{
    /// <summary>
    /// A story shared on the social network: its object, texts and how it is posted.
    /// </summary>
    public class FacebookShareRef : EntityRef
    {
        public bool enabled;
        public bool feed_post;
        public bool post_as_photo;
        public string action_type;
        public string object_type;
        public string object_image_url;
        [LocalizableField] public string lid_object_title;
        [LocalizableField] public string lid_object_description;
    }
}
