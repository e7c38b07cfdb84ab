// Stands in for Unity Test Tools (IntegrationTest): see README.md.
using UnityEngine;

/// <summary>An integration test scene's verdict on the test that the object runs; here it is logged.</summary>
public static class IntegrationTest
{
    public static void Pass(GameObject testObject)
    {
        Debug.Log("Integration test passed: " + testObject.name);
    }

    public static void Fail(GameObject testObject, string reason)
    {
        Debug.LogError("Integration test failed: " + testObject.name + ": " + reason);
    }
}
