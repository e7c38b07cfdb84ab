/*
 * Wraps an id string that string.Intern has placed in the runtime's pool, so == can compare the
 * stored values by reference instead of character by character. Implicit conversions let the type
 * stand in for string in both directions, with null mapping to null. The hash and the ordering use
 * the string's own hash and an ordinal comparison, which stays consistent with equality.
 */
using System;

namespace Zenmetor.StringInterning
{
	/// <summary>
	/// An id string kept in the runtime's intern pool, so equal ids share one string and compare by
	/// reference. Null stands for no id; Empty is the one shared instance of "".
	/// </summary>
	public sealed class InternedString : IComparable, IComparable<InternedString>, IEquatable<InternedString>
	{
		public static readonly InternedString Null = null;
		public static readonly InternedString Empty = new InternedString(string.Empty);

		public readonly string _value;

		public InternedString(string value)
		{
			// Interning makes equal texts from different sources the same object, which the ==
			// operator depends on.
			_value = value == null ? null : string.Intern(value);
		}

		public static bool IsNullOrEmpty(InternedString s)
		{
			// Returns true for a null wrapper, a wrapper holding null, or a wrapper holding "".
			return ReferenceEquals(s, null) || string.IsNullOrEmpty(s._value);
		}

		public static implicit operator InternedString(string s)
		{
			// A null string gives a null wrapper, not a wrapper holding null.
			return s == null ? null : new InternedString(s);
		}

		public static implicit operator string(InternedString s)
		{
			return ReferenceEquals(s, null) ? null : s._value;
		}

		public static bool operator ==(InternedString a, InternedString b)
		{
			if (ReferenceEquals(a, b))
			{
				return true;
			}
			if (ReferenceEquals(a, null) || ReferenceEquals(b, null))
			{
				return false;
			}
			// Reference comparison is correct only because the constructor always interns. Two
			// wrappers that both hold null compare equal.
			return ReferenceEquals(a._value, b._value);
		}

		public static bool operator !=(InternedString a, InternedString b)
		{
			return !(a == b);
		}

		public bool Equals(InternedString other)
		{
			return this == other;
		}

		public override bool Equals(object obj)
		{
			// A plain string is compared by value, so a wrapper holding "abc" equals "abc".
			var str = obj as string;
			if (str != null)
			{
				return string.Equals(_value, str);
			}
			return Equals(obj as InternedString);
		}

		public override int GetHashCode()
		{
			// Equal wrappers hold the same string, so they get the same hash.
			return _value == null ? 0 : _value.GetHashCode();
		}

		public int CompareTo(InternedString other)
		{
			// The comparison is ordinal, and a null on either side sorts before any string.
			return string.CompareOrdinal(_value, ReferenceEquals(other, null) ? null : other._value);
		}

		public int CompareTo(object obj)
		{
			// Accepts either a wrapper or a string. Any other object is treated as null.
			return CompareTo(obj as InternedString ?? (InternedString)(obj as string));
		}

		public override string ToString()
		{
			return _value;
		}
	}
}
