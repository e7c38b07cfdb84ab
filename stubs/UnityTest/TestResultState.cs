// Stands in for Unity Test Tools (UnityTest.TestResultState): see README.md.
namespace UnityTest
{
    /// <summary>The outcome of one test; src only names the type.</summary>
    public enum TestResultState
    {
    }
}
