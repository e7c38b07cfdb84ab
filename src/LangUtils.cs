using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using UnityEngine;
using System.Linq;

public static class LangUtils {
	//New overloads for InvokeEvent
	public static void InvokeEvent(this Action del) {
		if (del != null) {
			del();
		}
	}
	
	public static void InvokeEvent<T>(this Action<T> del, T param) {
		if (del != null) {
			del(param);
		}
	}
	
	public static void InvokeEvent<T1, T2>(this Action<T1, T2> del, T1 param1, T2 param2) {
		if (del != null) {
			del(param1, param2);
		}
	}
	
	public static void InvokeEvent<T1, T2, T3>(this Action<T1, T2, T3> del, T1 param1, T2 param2, T3 param3) {
		if (del != null) {
			del(param1, param2, param3);
		} 
	}
	
	public static void InvokeEvent<T1, T2, T3, T4>(this Action<T1, T2, T3, T4> del, T1 param1, T2 param2, T3 param3, T4 param4) {
		if (del != null) {
			del(param1, param2, param3, param4);
		} 
	}
	
	//Pick a random element form a given list
	public static T GetRandomElement<T>(List<T> list) {
		// An empty list throws here; otherwise each index has an equal chance.
		return list[Mathf.FloorToInt(UnityEngine.Random.value * list.Count)];
	}
	
	//Pick a random element with a given list of weights
	public static T GetRandomByWeights<T>(this Dictionary<T, float> dictionary) {
		
		//weights
		float weightsSum = 0f;
		foreach(KeyValuePair<T, float> pair in dictionary) {
			weightsSum += pair.Value;
		}
		
		//rand
		float rand = UnityEngine.Random.Range(0f, weightsSum);
		foreach(KeyValuePair<T, float> pair in dictionary) {
			rand -= pair.Value;
			// Using <= rather than < lets a draw of exactly 0 pick the first entry.
			if (rand <= 0f) {
				return pair.Key;
			}
		}
		
		//exception
		return default(T);
	}
	
	/// <summary>
	/// A null array throws, unlike AddCollection, which ignores null.
	/// </summary>
	public static void AddArray<T>(this List<T> list, T[] data) {
		for (int i = 0; i < data.Length; i++) {
			list.Add(data[i]);
		}
	}
	
	public static void AddCollection<T>(this List<T> list, IEnumerable<T> data) {
		if (data != null) {
			foreach(T val in data) {
				list.Add(val);
			}
		}
	}
	
	//Assert, which understands the nullity of reference types
	//If the object is null - throw an exception
	//If it is not - "return" it as is
	public static T Assert<T>(T obj, string errMsg) {
		if (obj is ValueType) {
			throw new Exception("Assertion for value types are not allowed.");
		}
		else {
			// UnityEngine.Object overrides Equals, so a destroyed Unity object can be non-null yet
			// equal to null; both cases are rejected.
			if (obj != null && obj.Equals(null)) {
				throw new Exception("Assert(): " + errMsg);
			}
			else if (obj == null) {
				throw new Exception("Assert(): " + errMsg);
			}
		}
		
		return obj;
	}
	
	//Generic Enum.Parse analog
	public static T StringToEnum<T>(string input) {
		// Matching ignores case; an unknown name throws.
		return (T)Enum.Parse(typeof(T), input, true);
	}
	
	//Get subtring between two brackets
	public static string ExtractSubtringInBrackets(this string str, string openingBracket, string endingBracket) {
		int os = str.IndexOf(openingBracket);
		int es = str.LastIndexOf(endingBracket);
		
		if (os >= 0 && es >= 0 && es > os) {
			// Skips only one character after the opening match, so the opening bracket should be a
			// single character. Example: "a(bc)d" with "(" and ")" gives "bc". The first opening
			// and the last closing bracket are used.
			return str.Substring(os + 1, es - os - 1);
		}
		else {
			return string.Empty;
		}
	}
	
	//changes target value only if the passed another one is not null
	public static void Override<T>(ref T origin, T other) {
		// For value types the check always passes, so origin is always replaced.
		if (other != null) {
			origin = other;
		}
	}
	
	//Converts a collection of items into a single string with an appropriate separator
	public static string JoinToString<T>(IEnumerable<T> items, Func<T, string> converter) {
		return JoinToString(items, converter, ",");
	}
	
	//Converts a collection of items into a single string with a given separator
	public static string JoinToString<T>(IEnumerable<T> items, Func<T, string> converter, string separator) {
		var sb = new StringBuilder();
		foreach (var item in items) {
			// A separator is appended after every item and trimmed once at the end. Example: [1,
			// 2] with "," builds "1,2," and returns "1,2". An empty collection gives "".
			sb.Append(converter(item) + separator);
		}
		var result = sb.ToString();
		return (separator != string.Empty && result.EndsWith(separator)) ? result.Substring(0, result.Length - separator.Length) : result;
	}

	//Converts a collection of strings into a single one
	public static string JoinToString(IEnumerable<string> items) {
		return JoinToString(items, s => s);
	}
	
	//Converts a dictionary into single string based on "," and ":" as separators (keys and values)
	//NOTE: works only for keys of "string" type
	public static string PackDictionaryToString<V>(Dictionary<string, V> data) {
        // Keys or values containing "," or ":" cannot be read back by UnPackDictionaryFromString.
        return JoinToString(data.Keys, k => k + ":" + data[k].ToString(), ",");
	}
	
	//Converts a single string based on "," and ":" as separators (keys and values) back into a dictionary
	//NOTE: values are converted with a given caster
	public static Dictionary<string, V> UnPackDictionaryFromString<V>(string data, Func<string, V> valueCaster) {
		Dictionary<string, V> tempDict = new Dictionary<string, V>();
		
		// Every row must hold a ':'; an empty input or a row without one throws on rowItems[1]. A
		// duplicate key throws from Add. Text after a second ':' in a row is dropped.
		string[] rows = data.Split(new char[]{','});
		foreach(string row in rows) {
			string[] rowItems = row.Split(new char[]{':'});
			tempDict.Add(rowItems[0], valueCaster(rowItems[1]));
		}
		
		return tempDict;
	}
	
	//Checks if a given string array contains a given string
	public static bool IsStringContains(string[] list, string str) {
		foreach(string s in list) {
			if (s == str) {
				return true;
			}
		}
		
		return false;
	}
	
	//Returns a string abbreviature: upper-cased first letters of the words separated by spaces or underscores
	public static string AsAbbreviature(this string s) {
		if (string.IsNullOrEmpty(s)) {
			return string.Empty;
		}
		
		var sb = new StringBuilder();
		// Consecutive separators yield empty words, which are skipped. Example: "big_red dog"
		// gives "BRD".
		var words = s.Split(new char[] {' ', '_'});
		foreach(string word in words) {
			if (word.Length > 0) {
				sb.Append(word[0]);
			}
		}
		
		return sb.ToString().ToUpper();
	}
	
	public static DateTime GetEarliestDateTime(DateTime d1, DateTime d2) {
		return (d1 < d2) ? d1 : d2;
	}
	
	//Returns the path as a single file name
	public static string ShortResourcePath(this string resource) {
		// A null path is treated as empty, so Path.GetFileName gets no null.
		resource = resource ?? string.Empty;
		return Path.GetFileName(resource);
	}
	
	//Outputs json dictionary to a single string
	//Useful for a debugging purposes
	public static string DebugDump(Dictionary<string, string> json) {
		var sb = new StringBuilder(256);
		foreach(KeyValuePair<string, string> kvp in json) {
			sb.Append(kvp.Key).Append(":").Append(kvp.Value).AppendLine();
		}
		
		return sb.ToString();
	}
	
	public static string Fmt(this string format, params object[] args) {
		return string.Format(format, args);
	}

	public static bool IsNullOrEmpty(this string s) {
		return string.IsNullOrEmpty(s);
	}

	public static bool IsNull(this string s) {
		return s == null;
	}

	// An empty id is no id, as BinaryConfigReader reads it.
	public static bool IsNull(this Zenmetor.StringInterning.InternedString s) {
		return Zenmetor.StringInterning.InternedString.IsNullOrEmpty(s);
	}

	public static bool IsNullOrEmpty(this Zenmetor.StringInterning.InternedString s) {
		return Zenmetor.StringInterning.InternedString.IsNullOrEmpty(s);
	}
	
	//Merges two instances of a given class, filling the empty fields in one of them with the values of another
	//Values already set in the target instance take precedence
	public static T MergeInstances<T>(this T to, T from) where T : class {
		var type = typeof(T);
		
		//process fields
		var fields = type.GetFields(BindingFlags.Public | BindingFlags.Instance);
		foreach(FieldInfo fi in fields) {
			if (fi.GetType().IsClass) {
				if (fi.GetValue(to) == null) {
					fi.SetValue(to, fi.GetValue(from));
				}
			}
		}
		
		//process properties
		var propertyInfos = type.GetProperties(BindingFlags.Public | BindingFlags.Instance);
		foreach(PropertyInfo pi in propertyInfos) {
			if (!pi.CanRead || !pi.CanWrite) {
				continue;
			}
			
			if (pi.GetType().IsClass) {
				if (pi.GetValue(to, null) == null) {
					pi.SetValue(to, pi.GetValue(from, null), null);
				}
			}			
		}
		
		return to;
	}
}
