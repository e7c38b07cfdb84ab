// Stands in for the Facebook SDK for Unity (its delegates and enums): see README.md.
namespace Facebook
{
    public delegate void InitDelegate();

    public delegate void HideUnityDelegate(bool isUnityShown);

    public delegate void FacebookDelegate(FBResult result);

    public enum HttpMethod
    {
        GET,
        POST,
        DELETE
    }

    public enum OGActionType
    {
        Send,
        AskFor,
        Turn
    }
}
