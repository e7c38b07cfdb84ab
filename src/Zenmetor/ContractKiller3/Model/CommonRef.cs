/*
 * CommonRef stores one raw text value. CommonValue<T> reads the CommonRef with its id once,
 * converts the text to T through AttributeValueReader and keeps the result. On every Get it still
 * asks the reference for an override of the 'value' field. ConvertedListAttribute marks a string
 * field holding a list and records the element type.
 */
using System;
using Zenmetor.StringInterning;

namespace Zenmetor.ContractKiller3.Model
{
	[System.Serializable]
	public class CommonRef : EntityRef
	{
		public string value;
	}
	
	public class CommonValue<T> : ICommonValue
	{
		private InternedString _id;
	    private IReference _reference;
		bool _gotValue = false;
	    private T _value = default(T);
	    private T _defaultValue = default(T);

		public CommonValue(InternedString commonRefId, IReference defaultReference, T defaultValue )
		{
			_id = commonRefId;
			_reference = defaultReference;
			_defaultValue = defaultValue;
		}

	    public InternedString id
	    {
	        get { return _id; }
	    }

	    private T Get(IReference reference)
		{
			if (reference == null)
				return _defaultValue;
			
			// Lookup and conversion happen only on the first Get; if the CommonRef is missing, the
			// default is cached instead.
			if (!_gotValue)
			{
				_gotValue = true;
				var cr = reference.Find<CommonRef>(_id);
				if (cr != null)
				{				
                    object o = AttributeValueReader.Read(typeof (T), cr.value);
                    _value = (T) o;
                    
				}
                else
                {
                    _value = _defaultValue;
                }
			}
			// The override check is not cached, so its result can change between calls.
			return reference.GetOverrideOrDefault<T>(_id, "value", _value);
		}
		
		public T Get()
		{
			return Get(_reference);
		}
		
		public void Invalidate()
		{
			// With the reference and the default cleared, every later Get returns default(T)
			// without any lookup.
			_reference = null;
			_value = default(T);
			_defaultValue = default(T);
			_gotValue = false;
		}
		
		/// <summary>
		/// Lets a CommonValue&lt;int&gt; be used directly where an int is expected.
		/// </summary>
		public static implicit operator T(CommonValue<T> cValue)
		{
			return cValue.Get();
		}
	    
	}

    [AttributeUsage(AttributeTargets.Field)]
    public class ConvertedListAttribute : Attribute
    {
        private readonly Type _listType;

        public ConvertedListAttribute(Type type) {
            _listType = type;
        }

        public Type GetListType() {
            return _listType;
        }
    }
}
