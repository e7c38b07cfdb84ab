/*
 * Holds shader, prefab and color names for a weapon visual effect, plus three lists of shader
 * float parameters. Caching parses each list entry, written as name|value, into the matching
 * name-to-value dictionary. Values are read with the invariant culture, so a dot is the decimal
 * mark.
 */
using System.Collections.Generic;
using System.Globalization;

namespace Zenmetor.ContractKiller3.Model
{
    public class PlayerWeaponEffectRef : EntityRef
    {
        public string effectColor;
        public string modelShader;
        public string scopeModelShader;
        public string storeIconShader;
        public string hiBGPrefab;
        public string hiBGColoredPrefab;
        public string siBGPrefab;
        public string siBGColoredPrefab;
        public string smStaticBGPrefab;
        public string smRotationBGObjects;

        /// <summary>
        /// Raw entries such as "_Glow|1.5"; CacheReference fills the matching *AndValues dictionary
        /// from them.
        /// </summary>
        public List<string> mShaderFloatParameters = new List<string>();
        public List<string> smShaderFloatParameters = new List<string>();
        public List<string> siShaderFloatParameters = new List<string>();

        public Dictionary<string, float> mShaderFloatParametersAndValues = new Dictionary<string, float>();
        public Dictionary<string, float> smShaderFloatParametersAndValues = new Dictionary<string, float>();
        public Dictionary<string, float> siShaderFloatParametersAndValues = new Dictionary<string, float>();

        public override void CacheReference(IReference iReference)
        {
            base.CacheReference(iReference);

            for (int i = 0; i < mShaderFloatParameters.Count; i++)
            {
                var param = mShaderFloatParameters[i];

                // For "_Glow|1.5", parts[0] is "_Glow" and parts[1] is "1.5", giving key "_Glow"
                // with value 1.5. An entry with no '|' throws IndexOutOfRangeException. Text after
                // a second '|' is ignored.
                string[] parts = param.Split("|".ToCharArray());

                // Dictionary.Add throws on a repeated name. That includes running CacheReference
                // twice on one instance, because the dictionaries are never cleared here.
                mShaderFloatParametersAndValues.Add(parts[0], float.Parse(parts[1], CultureInfo.InvariantCulture));
            }

            // Same name|value parsing as above, for the second list.
            for (int i = 0; i < smShaderFloatParameters.Count; i++)
            {
                var param = smShaderFloatParameters[i];

                string[] parts = param.Split("|".ToCharArray());

                smShaderFloatParametersAndValues.Add(parts[0], float.Parse(parts[1], CultureInfo.InvariantCulture));
            }

            // Same name|value parsing, for the third list.
            for (int i = 0; i < siShaderFloatParameters.Count; i++)
            {
                var param = siShaderFloatParameters[i];

                string[] parts = param.Split("|".ToCharArray());

                siShaderFloatParametersAndValues.Add(parts[0], float.Parse(parts[1], CultureInfo.InvariantCulture));
            }
        }
    }
}
