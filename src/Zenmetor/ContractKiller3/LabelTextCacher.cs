/*
 * Builds a character string for a label: the serialized additional text first, then the ten digits
 * when the cache type is Numbers, then a fixed suffix of three punctuation marks and a letter.
 * Repeated characters are not removed.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    [RequireComponent(typeof(UILabel))]
    public class LabelTextCacher: MonoBehaviour
    {
        public enum CacheType
        {
            Numbers,
            None
        }

        private static string NUMBERS = "0123456789";

        public CacheType DefaultCacheType;

        [SerializeField]
        private string _additionalText = string.Empty;

        public string AdditionalCacheText { get { return _additionalText; } set { _additionalText = value;} }

        public string GetCache()
        {
            return AdditionalCacheText +
                (DefaultCacheType == CacheType.Numbers ? NUMBERS : string.Empty) +
                ")_-A";
        }
    }
}
