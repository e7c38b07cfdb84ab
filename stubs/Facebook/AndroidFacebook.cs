// Stands in for the Facebook SDK for Unity (AndroidFacebook): see README.md. Nobody is ever logged in.
using UnityEngine;

namespace Facebook
{
    public class AndroidFacebook : MonoBehaviour, IFacebook
    {
    }
}
