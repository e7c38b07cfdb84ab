// Stands in for the PlayHaven SDK (Error, Purchase, Reward): see README.md. No content service answers, so none is ever made.
namespace PlayHaven
{
    public class Error
    {
    }

    public class Purchase
    {
    }

    public class Reward
    {
    }
}
