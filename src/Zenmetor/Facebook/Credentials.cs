/*
 * Holds a Facebook user's id, access token, name and granted permissions, built either from a bare
 * id/token pair or by parsing a LitJson profile object. ContainsFullInfo tells callers whether
 * both id and token are non-empty, and ToString dumps every field, including the raw profile JSON,
 * for logging.
 */
using System.Collections.Generic;
using System.Linq;
using LitJson;

namespace Zenmetor.Facebook
{
    public class Credentials
    {
        public string id { get; private set; }
        public string token { get; private set; }
        public string name { get; private set; }
        public HashSet<string> permissions { get; private set; }

        /// <summary>
        /// Null after the parameterless constructor and after a failed profile parse; an empty
        /// JsonData after the id/token constructor; the whole profile object after a successful
        /// parse.
        /// </summary>
        public JsonData allFields = null;

        //Returns true if credentials contain valid id and token
        public bool ContainsFullInfo
        {
            get
            {
                return !(string.IsNullOrEmpty(id) || string.IsNullOrEmpty(token));
            }
        }

        public Credentials() { }

        public Credentials(string id, string token)
        {
            this.id = id;
            this.token = token;
            allFields = new JsonData();
        }

        /// <summary>
        /// If reading the profile throws, for example because a key is missing, the exception is
        /// swallowed. The object then keeps whatever fields were set before the failure, and
        /// allFields stays null.
        /// </summary>
        public Credentials(string token, JsonData userProfileFields)
        {
            try
            {
                id = userProfileFields["id"].ToString();
                this.token = token;
                name = userProfileFields["name"].ToString();
                permissions = new HashSet<string>();

                // Expects permissions.data to be a list of objects, each with a permission name
                // and a status.
                var permissionsNode = userProfileFields["permissions"]["data"];

                foreach (JsonData e in permissionsNode)
                {
                    // Only entries whose status is exactly "granted" are kept, so declined
                    // permissions never appear in the set.
                    if (e["status"].ToString() == "granted")
                    {
                        permissions.Add(e["permission"].ToString());
                    }
                }

                allFields = userProfileFields;
            }
            catch (System.Exception) { }
        }

        public override string ToString()
        {
            return string.Format("Facebook credentials: {0}, {1}, {2}, {3}, full info: {4}, all fields: {5}", id, token, name, permissions == null ? string.Empty : string.Join(", ", permissions.ToArray()), ContainsFullInfo, allFields == null ? string.Empty : allFields.ToJson());
        }
    }
}
