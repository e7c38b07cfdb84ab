using System;
using System.Reflection;

/// <summary>
/// Project assembly
/// </summary>
public static class ProjectAssembly
{
    /// <summary>
    /// Project Assembly's reference classes namespace
    /// </summary>
    private const string RefClassesNamespace = "Zenmetor.ContractKiller3.Model.";

    /// <summary>
    /// Get reference class type by name
    /// </summary>
    /// <param name="refClassName">Ref class name</param>
    /// <returns>Ref class type</returns>
    public static Type GetRefClassByName(string refClassName)
    {
        // Looks only in the executing assembly, so reference classes must be compiled into it and
        // live in this namespace.
        return Assembly.GetExecutingAssembly().GetType(RefClassesNamespace + refClassName);

    }
}
