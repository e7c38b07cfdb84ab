// Stands in for the Facebook SDK for Unity (IFacebook): see README.md.
namespace Facebook
{
    /// <summary>One platform's implementation of the SDK; src only hands it on.</summary>
    public interface IFacebook
    {
    }
}
