using System;

namespace Zenmetor.ContractKiller3.Model
{
    /// <summary>
    /// Marks a field or property that holds a localization id.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class LocalizableFieldAttribute : Attribute
    {
    }
}
