using System;
using System.Collections.Generic;
using System.Reflection;

namespace Zenmetor.ContractKiller3.Model
{
    /// <summary>
    /// Sets the values read from the reference data on the entities, by attribute name: a setter
    /// for each field or property of a reference class, made once and kept in
    /// EntityValuesSetterData.setters.
    /// </summary>
    public static class EntityValuesSetter
    {
        public class ValueSetter
        {
            /// <summary>
            /// The type of the field or property, which says how its value is read.
            /// </summary>
            public Type type;
            public Action<EntityRef, object> setter;
        }

        /// <summary>
        /// Null when the class has no public field or property of that name.
        /// </summary>
        public static ValueSetter GetValueSetter(Type refClassType, string attributeName)
        {
            Dictionary<string, ValueSetter> classSetters;
            if (!EntityValuesSetterData.setters.TryGetValue(refClassType, out classSetters))
            {
                classSetters = new Dictionary<string, ValueSetter>();
                EntityValuesSetterData.setters.Add(refClassType, classSetters);
            }

            ValueSetter valueSetter;
            if (!classSetters.TryGetValue(attributeName, out valueSetter))
            {
                valueSetter = CreateValueSetter(refClassType, attributeName);
                classSetters.Add(attributeName, valueSetter);
            }
            return valueSetter;
        }

        private static ValueSetter CreateValueSetter(Type refClassType, string attributeName)
        {
            FieldInfo field = refClassType.GetField(attributeName, BindingFlags.Public | BindingFlags.Instance);
            if (field != null)
            {
                return new ValueSetter { type = field.FieldType, setter = (entity, value) => field.SetValue(entity, value) };
            }

            PropertyInfo property = refClassType.GetProperty(attributeName, BindingFlags.Public | BindingFlags.Instance);
            if (property != null && property.CanWrite)
            {
                return new ValueSetter { type = property.PropertyType, setter = (entity, value) => property.SetValue(entity, value, null) };
            }
            return null;
        }
    }
}
