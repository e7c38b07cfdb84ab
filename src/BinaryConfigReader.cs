/*
 * Loads config tables from a binary stream into entity objects through reflection, either spread
 * across Unity coroutine frames or in one blocking pass. The stream holds the header marker and a
 * table count. Each table then holds a class name, a count and list of attribute names, a row
 * count, and that many rows. For each table, one AttributeType is built per attribute name, and it
 * picks a value reader once from the type its setter reports. Each row then becomes a new instance
 * that is filled attribute by attribute in the listed order, and is handed to the caller's
 * IContext when one is given.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Zenmetor.AOps;
using Zenmetor.AOps.Coroutines;
using Zenmetor.ContractKiller3.Model;
using UnityEngine;

public static class BinaryConfigReader
{
    /// <summary>
    /// When true, each created entity gets refClass set to the short Name of its table's type;
    /// otherwise refClass is left as the constructor set it.
    /// </summary>
    public static bool preserveRefClassInfo;

    #region IEnumerator reader (prefered on scenes)
    /// <summary>
    /// Coroutine variant: runs the reading routine on the given starter and attaches a Do callback
    /// that closes the BinaryReader, which also closes the underlying stream.
    /// </summary>
    public static IOperation Read(
        Stream binaryStream,
        IContext context,
        CoroutineStarter coroutineStarter)
    {
        IOperation op = null;
        var reader = new BinaryReader(binaryStream);

        op = UnityOperations.FromRoutine(Read(reader, context), coroutineStarter);

        op.Do(_ =>
        {
            reader.Close();
        });

        return op;
    }
    #endregion IEnumerator reader

    #region in-row reader (prefered on client runtime)
    /// <summary>
    /// Blocking variant: skips the header bytes, then reads every table before returning; the using
    /// block closes the reader and the stream even if a row throws.
    /// </summary>
    public static void ReadInRow(Stream binaryStream, IContext context)
    {
        using (var reader = new BinaryReader(binaryStream))
        {
            // The header bytes are skipped here without being compared to the marker.
            BinaryConfigHeader.Read(binaryStream);
            ReadInRow(reader, context);
        }
    }
#endregion in-row reader

    #region common methods
    /// <summary>
    /// Yields once after the header so parsing starts on a later frame. It then yields whenever
    /// more than 0.3 s of real time has passed since the last yield. The check runs only between
    /// tables, so one large table is never split. For example, with tables taking 0.2 s each, the
    /// first yield comes after the second table (0.4 &gt; 0.3).
    /// </summary>
    private static IEnumerator Read(BinaryReader reader, IContext context)
    {
        BinaryConfigHeader.Read(reader.BaseStream);
        yield return null;
        var recordsNodesCount = reader.ReadInt32();
        // realtimeSinceStartup ignores Time.timeScale, so slow motion or a pause does not stretch
        // the per-frame budget.
        float startTime = Time.realtimeSinceStartup;
        for (int i = 0; i < recordsNodesCount; i++)
        {
            ReadRefClass(reader, context);

            var currentTime = Time.realtimeSinceStartup;
            if ((currentTime - startTime) > 0.3f)
            {
                startTime = currentTime;
                yield return null;
            }
        }
    }

    private static void ReadInRow(BinaryReader reader, IContext context)
    {
        // Same table loop as the coroutine, without yields; the caller must already have consumed
        // the header.
        var recordsNodesCount = reader.ReadInt32();
        for (int i = 0; i < recordsNodesCount; i++)
        {
            ReadRefClass(reader, context);
        }
    }

    private static void ReadRefClass(BinaryReader reader, IContext context)
    {
        var refClassName = reader.ReadString();
        var refClassType = ProjectAssembly.GetRefClassByName(refClassName);
        // The attribute list is read and resolved once per table and then shared by all its rows,
        // so every row must store its values in this same order.
        var attributeTypes = ReadAttributeTypes(reader, refClassType);
        ReadRecords(reader, attributeTypes, refClassType, context);
    }

    private static void ReadRecords(BinaryReader reader, IEnumerable<AttributeType> attributeTypes, Type refClassType, IContext context)
    {
        int numRecords = reader.ReadInt32();

        for (int j = 0; j < numRecords; j++)
        {
            ReadRecord(reader, attributeTypes, refClassType, context);
        }
    }

    private static void ReadRecord(BinaryReader reader, IEnumerable<AttributeType> attributeTypes, Type refClassType, IContext context)
    {
        // Activator.CreateInstance needs a public parameterless constructor, and the cast throws
        // if the type does not derive from EntityRef.
        EntityRef entityRef = (EntityRef) Activator.CreateInstance(refClassType);
        if (preserveRefClassInfo)
            entityRef.refClass = refClassType.Name;

        // Each read advances the stream, so a value written with a different type or order shifts
        // every later value and row.
        foreach (var attributeType in attributeTypes)
        {
            attributeType.SetAttributeValue(entityRef, reader);
        }

        // With a null context, entities are built and then dropped.
        if (context != null)
        {
            context.OnNewEntityRef(entityRef);
        }
    }

    /// <summary>
    /// Builds a concrete List rather than a lazy sequence, so the rows can enumerate the attributes
    /// repeatedly without reading the stream again.
    /// </summary>
    private static IEnumerable<AttributeType> ReadAttributeTypes(BinaryReader reader, Type refClassType)
    {
        var count = reader.ReadInt32();
        var attributeTypes = new List<AttributeType>();
        for (int i = 0; i < count; i++)
        {
            var attributeName = reader.ReadString();
            var attributeType = new AttributeType(attributeName);
            attributeType.CalcReadFunc(refClassType);
            attributeTypes.Add(attributeType);
        }
        return attributeTypes;
    }
#endregion common methods

    #region type readers
    /// <summary>
    /// Column descriptor for one table: it holds the attribute name, the setter found for it on the
    /// class, and a value reader chosen from that setter's type. CalcReadFunc must run before
    /// SetAttributeValue.
    /// </summary>
    private class AttributeType
    {
        private readonly string _attributeName;
        private Func<BinaryReader, object> _readFunc;
        private FieldInfo _fieldInfo;
        private PropertyInfo _propertyInfo;
        private Type _refClassType;
        private EntityValuesSetter.ValueSetter _valueSetter;


        public AttributeType(string attributeName)
        {
            _attributeName = attributeName;
        }

        /// <summary>
        /// The setter is looked up first because the reader choice depends on the setter's type.
        /// </summary>
        public void CalcReadFunc(Type refClassType)
        {
            _refClassType = refClassType;
            _valueSetter = EntityValuesSetter.GetValueSetter(_refClassType, _attributeName);

            SetReadFuncForFieldOrProperty(_attributeName, refClassType);
        }

        /// <summary>
        /// On any failure, logs the class, the attribute, the value read so far (null if the read
        /// itself failed) and the exception, then rethrows with the original stack, which aborts
        /// the whole load.
        /// </summary>
        public void SetAttributeValue(EntityRef entityRef, BinaryReader reader)
        {
            object value = null;
            try
            {
                value = _readFunc(reader);
                _valueSetter.setter(entityRef, value);
            }
            catch (Exception ex)
            {
                UnityEngine.Debug.LogError(string.Format("Cannot parse {0}.{1} with value = {2}:\n {3} \n {4}", entityRef.GetType(),
                    _attributeName, value ?? "null", ex.Message, ex.StackTrace));
                throw;
            }
        }

        private void SetReadFuncForFieldOrProperty(string attributeName, Type refClassType)
        {
            _readFunc = GetReadFuncForType(_valueSetter.type);
        }

        /// <summary>
        /// Dispatches on the type's simple Name, so generic types match by their arity name; for
        /// example, List&lt;int&gt; has the Name "List`1" and takes the list branch.
        /// </summary>
        private static Func<BinaryReader, object> GetReadFuncForType(Type attributeType)
        {
            switch (attributeType.Name)
            {
                case "Double":
                    return ReadDouble;
                case "Single":
                    return ReadSingle;
                case "Int32":
                    return ReadInt32;
                case "Int64":
                    return ReadInt64;
                case "List`1":
                    // For List<T>, enum elements get enum parsing, elements with a parser
                    // registered under their simple name get typed parsing, and anything else
                    // falls back to a list of raw strings.
                    var genericArguments = attributeType.GetGenericArguments();
                    if (genericArguments != null && genericArguments.Length > 0)
                    {
                        var listArgType = genericArguments[0];
                        if (listArgType.IsEnum)
                        {
                            return (br) => ReadEnumList(br, listArgType);
                        }
                        else
                        {
                            Func<string, object> parser;
                            // When no entry exists, TryGetValue leaves parser null, which selects
                            // the string-list fallback below.
                            AttributeValueReader.ParseActions.TryGetValue(listArgType.Name, out parser);
                            if (parser != null)
                            {
                                return (br) => ReadTypedList(br, genericArguments[0], parser);
                            }
                            return ReadList;
                        }
                    }
                    return ReadList;
                case "String":
                    return ReadString;
                case "InternedString":
                    return ReadInternedString;
                case "Boolean":
                    return ReadBoolean;
                case "DateTime":
                    return ReadDateTime;
                default:
                    // Enums are stored as their name string. An empty string gives the first entry
                    // that Enum.GetValues returns for the type, rather than throwing.
                    if (attributeType.IsEnum)
                    {
                        return (reader) =>
                        {
                            object value = null;
                            try
                            {
                                var valueString = reader.ReadString();
                                value = !string.IsNullOrEmpty(valueString) ? EnumParseCache.Parse(attributeType, valueString) : Enum.GetValues(attributeType).GetValue(0);
                            }
                            catch (Exception)
                            {
                                throw;
                            }
                            return value;
                        };
                    }
                    // Any other type fails while the table's attribute list is being read, before
                    // any of its rows are parsed.
                    throw new Exception(string.Format("Unknown type {0}", attributeType));
            }
        }

        private static object ReadDouble(BinaryReader reader)
        {
            return reader.ReadDouble();
        }

        private static object ReadSingle(BinaryReader reader)
        {
            return reader.ReadSingle();
        }

        private static object ReadInt32(BinaryReader reader)
        {
            return reader.ReadInt32();
        }

        private static object ReadInt64(BinaryReader reader)
        {
            return reader.ReadInt64();
        }

        private static object ReadBoolean(BinaryReader reader)
        {
            return reader.ReadBoolean();
        }

        /// <summary>
        /// A list is one comma-joined string. For example, "a,b,c" gives three items and "" gives
        /// the shared emptyList. Items are not trimmed, so "a, b" yields "a" and " b".
        /// </summary>
        private static object ReadList(BinaryReader reader)
        {
            var str = reader.ReadString();
            return !string.IsNullOrEmpty(str) ? new List<string>(str.Split(_binaryListSplitter)) : emptyList;
        }

        /// <summary>
        /// Unlike ReadList, an empty string gives null here rather than an empty list.
        /// </summary>
        private static object ReadEnumList(BinaryReader reader, Type enumType)
        {
            var items = ReadList(reader) as List<string>;
            if (items == null || items.Count == 0)
                return null;

            var list = AttributeValueReader.CreateList(enumType);
            foreach (var v in items)
            {
                list.Add(EnumParseCache.Parse(enumType, v));
            }
            return list;
        }
        
        /// <summary>
        /// Each comma-separated item is turned into an element by the registered parser; an empty
        /// string also gives null here.
        /// </summary>
        private static object ReadTypedList(BinaryReader reader, Type listSubType, Func<string, object> parser)
        {
            var items = ReadList(reader) as List<string>;
            if (items == null || items.Count == 0)
                return null;

            var list = AttributeValueReader.CreateList(listSubType);
            foreach (var v in items)
            {
                list.Add(parser(v));
            }
            return list;
        }

        private static readonly List<string> emptyList = new List<string>(0);
        private static readonly char[] _binaryListSplitter = new[] { ',' };

        /// <summary>
        /// An empty string comes back as null, so binary data can't set an attribute to "".
        /// </summary>
        private static object ReadString(BinaryReader reader)
        {
            var str = reader.ReadString();
            return !string.IsNullOrEmpty(str) ? str : null;
        }

        /// <summary>
        /// Wraps the text as an InternedString and, like ReadString, maps an empty result to null.
        /// </summary>
        private static object ReadInternedString(BinaryReader reader)
        {
            var str = new Zenmetor.StringInterning.InternedString(reader.ReadString());
            return !Zenmetor.StringInterning.InternedString.IsNullOrEmpty(str) ? str : null;
        }

        private static readonly DateTime emptyDateTime = new DateTime();
        /// <summary>
        /// An empty string gives default(DateTime). Any other string goes through DateTime.Parse,
        /// which uses the current culture's date formats.
        /// </summary>
        private static object ReadDateTime(BinaryReader reader)
        {
            var str = reader.ReadString();
            if (string.IsNullOrEmpty(str))
                return emptyDateTime;

            return DateTime.Parse(str);
        }
        #endregion type readers
    }

    /// <summary>
    /// Called once per row with the fully populated entity, in stream order.
    /// </summary>
    public interface IContext
    {
        void OnNewEntityRef(EntityRef entityRef);
    }
}
