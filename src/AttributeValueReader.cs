/*
 * Converts a string attribute value into a typed object chosen by the target Type. Read looks up a
 * parser in ParseActions by the type's simple name, falls back to enum parsing through
 * EnumParseCache, and otherwise throws NotSupportedException. Comma-separated List<T> values are
 * split first; each piece is then parsed with the element type's parser or as an enum and appended
 * through a reflected Add call. Three static caches keyed by element type keep the list prototype,
 * the constructed ListWrapper<T> type and its Add method, so the reflection work runs once per
 * element type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.StringInterning;

public static class AttributeValueReader
{
    /// <summary>
    /// Gives List&lt;T&gt; an ICloneable form, so CreateList can keep one instance per type and
    /// copy it. Clone returns a plain List&lt;T&gt; built by ToList, not another
    /// ListWrapper&lt;T&gt;.
    /// </summary>
    public class ListWrapper<T> : List<T>, ICloneable
    {
        public object Clone()
        {
            return this.ToList();
        }
    }

    private static Dictionary<Type, ICloneable> _listCache = new Dictionary<Type, ICloneable>();
    private static Dictionary<Type, Type> _genericListType = new Dictionary<Type, Type>();
    private static Dictionary<Type, MethodInfo> _typedListAddMethod = new Dictionary<Type, MethodInfo>();

    private static char[] ListDelimeters = new char[] { ',' };
    /// <summary>
    /// The same argument array is reused for every reflected Add, so adding an element allocates no
    /// new array. Its slot is overwritten before each Invoke.
    /// </summary>
    private static object[] _oneArgArr = new object[1];

    /// <summary>
    /// Keys are Type.Name, the simple name without namespace or generic arguments. Every
    /// List&lt;T&gt; therefore shares the "List`1" entry, and Read inspects the element type
    /// itself.
    /// </summary>
    public static Dictionary<string, Func<string, object>> ParseActions = new Dictionary<string, Func<string, object>> {
        {"Double",s=>ParseDouble(s) },
        {"Single",s=>ParseFloat(s) },
        {"Int32",s=>ParseInt32(s) },
        {"Int64",s=>ParseInt64(s) },
        {"Boolean",s=>ParseBoolean(s) },
        {"String",s=>ParseString(s) },
        {"DateTime",s=>ParseDateTime(s) },
        {"List`1",s=>ParseList(s) },
        {"InternedString",s=>ParseInternedString(s) }
    };
    /// <summary>
    /// Returns a new empty list whose runtime type is List&lt;T&gt; for myType. The cached
    /// ListWrapper&lt;T&gt; prototype is cloned through ToList on every call, so callers never
    /// share a list.
    /// </summary>
    public static System.Collections.IList CreateList(Type myType)
    {
        ICloneable listCache;
        if(!_listCache.TryGetValue(myType, out listCache))
        {
            var listType = GetGenericListType(myType);
            listCache = (ICloneable)Activator.CreateInstance(listType);    //can't use Clone(), because the listCache is empty first.
            _listCache.Add(myType, listCache);
        }
        return listCache.Clone() as System.Collections.IList;
    }

    public static Type GetGenericListType(Type listSubType)
    {
        Type listType;
        if(_genericListType.TryGetValue(listSubType, out listType))
        {
            return listType;
        }
        else
        {
            listType = typeof(ListWrapper<>).MakeGenericType(listSubType);
            _genericListType.Add(listSubType, listType);
            return listType;
        }
    }

    /// <summary>
    /// The Add found here is the public one that ListWrapper&lt;T&gt; inherits from List&lt;T&gt;.
    /// That is why it can be invoked on the List&lt;T&gt; that CreateList returns.
    /// </summary>
    public static MethodInfo GetAddMethodForList(Type listSubType)
    {
        MethodInfo method;
        if(_typedListAddMethod.TryGetValue(listSubType, out method))
        {
            return method;
        }
        else
        {
            method = GetGenericListType(listSubType).GetMethod("Add");
            _typedListAddMethod.Add(listSubType, method);
            return method;
        } 
    }

    public static object Read(Type attrType, string attrValue)
    {
        object val = null;
        try
        {
            Func<string, object> parseAction;
            if(ParseActions.TryGetValue(attrType.Name, out parseAction))
            {
                // For example, List<int> with "1,2,3" splits into "1", "2" and "3", parses each
                // through the Int32 entry and returns a List<int> of 1, 2, 3. Because splitting on
                // commas comes first, a List<double> value of "1,5" yields two elements, 1 and 5,
                // not 1.5.
                if(attrType.Name == "List`1")
                {
                    var strList = parseAction(attrValue) as List<string>; 
                    
                    var typeArr = attrType.GetGenericArguments();
                    var valType = typeArr[0];
                    // Enums are checked before ParseActions because they have no entry there. Each
                    // piece goes to EnumParseCache.Parse with the element type.
                    if(valType.IsEnum)
                    {
                        var list = CreateList(valType);
                        var addMethod = GetAddMethodForList(valType);
                        foreach(var a in strList)
                        {
                            _oneArgArr[0] = EnumParseCache.Parse(valType, a);
                            
                            addMethod.Invoke(list, _oneArgArr);
                        }
                        val = list;
                        
                    }
                    else
                    {
                        Func<string, object> paAct;
                        if(ParseActions.TryGetValue(valType.Name, out paAct))
                        {
                            var list = CreateList(valType);
                            var addMethod = GetAddMethodForList(valType);

                            foreach(var a in strList)
                            {
                                _oneArgArr[0] = paAct(a);
                                
                                addMethod.Invoke(list, _oneArgArr);
                            }
                            val = list;
                        }
                        else
                        {
                            // An element type with neither a parser nor an enum definition keeps
                            // the split strings, so the result is a List<string> whatever T is.
                            val = strList;
                        }   
                    }
                }
                else
                {
                    val = parseAction(attrValue);
                }
            }
            else if(attrType.IsEnum)
            {
                // Only types with no ParseActions entry reach this branch, so an enum is parsed
                // here as a single value.
                val = EnumParseCache.Parse(attrType, attrValue);
            }
            else
            {
                throw new System.NotSupportedException("Data type is not supported: " + attrType.Name);
            }
        }
        catch(System.Exception)
        {
            // Any parse failure, such as a FormatException from int.Parse, reaches the caller
            // unchanged with its original stack trace.
            throw;
        }
        
        return val;
    }



    /// <summary>
    /// Commas become dots before parsing, so "1,5" is read as 1.5, and parsing uses the
    /// invariant culture. Null or empty gives 0.
    /// </summary>
    private static double ParseDouble(string s) => (!string.IsNullOrEmpty(s) ? double.Parse(s.Replace(",", "."), System.Globalization.CultureInfo.InvariantCulture) : 0);
    private static float ParseFloat(string s) => (!string.IsNullOrEmpty(s) ? float.Parse(s.Replace(",", "."), System.Globalization.CultureInfo.InvariantCulture) : 0);
    /// <summary>
    /// Integers are parsed with the current culture and no comma replacement. Null or empty input
    /// gives 0.
    /// </summary>
    private static int ParseInt32(string s) => (!string.IsNullOrEmpty(s) ? int.Parse(s) : 0);
    private static long ParseInt64(string s) => (!string.IsNullOrEmpty(s) ? long.Parse(s) : 0);

    /// <summary>
    /// Null or empty input gives false. Other text must be "true" or "false" in any letter case, or
    /// bool.Parse throws a FormatException.
    /// </summary>
    private static bool ParseBoolean(string s) => !string.IsNullOrEmpty(s) && bool.Parse(s);
    private static string ParseString(string s) => s;
    private static InternedString ParseInternedString(string s) => new InternedString(s);
    /// <summary>
    /// Unlike the number parsers, this one has no default for empty input, so null or empty text
    /// throws.
    /// </summary>
    private static DateTime ParseDateTime(string s) => DateTime.Parse(s);
    /// <summary>
    /// Pieces are not trimmed and empty pieces are kept, so "a,,b" gives three entries with an
    /// empty middle one. Null or empty input gives an empty list rather than one empty entry.
    /// </summary>
    private static List<string> ParseList(string s) => !string.IsNullOrEmpty(s) ? new List<string>(s.Split(ListDelimeters)) : new List<string>();
}
