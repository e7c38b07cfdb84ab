// Stands in for the Facebook SDK for Unity (FBComponentFactory): see README.md.
using UnityEngine;

namespace Facebook
{
    public class FBComponentFactory
    {
        public const string gameObjectName = "UnityFacebookSDKPlugin";

        private static GameObject facebookGameObject;

        public enum IfNotExist
        {
            AddNew,
            ReturnNull
        }

        /// <summary>Finds T on the SDK's own object, kept across scenes, adding it when asked.</summary>
        public static T GetComponent<T>(IfNotExist ifNotExist = IfNotExist.AddNew) where T : MonoBehaviour
        {
            if (facebookGameObject == null)
            {
                facebookGameObject = new GameObject(gameObjectName);
                Object.DontDestroyOnLoad(facebookGameObject);
            }

            T component = facebookGameObject.GetComponent<T>();
            if (component == null && ifNotExist == IfNotExist.AddNew)
            {
                component = facebookGameObject.AddComponent<T>();
            }
            return component;
        }
    }
}
