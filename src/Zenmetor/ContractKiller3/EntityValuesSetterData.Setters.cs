using System;
using System.Collections.Generic;
using Zenmetor.ContractKiller3.Model;
using static Zenmetor.ContractKiller3.Utils;

namespace Zenmetor.ContractKiller3
{
	public static partial class EntityValuesSetterData
	{
		static EntityValuesSetterData() {}

		public static Dictionary<Type, Dictionary<string, EntityValuesSetter.ValueSetter>> setters
		{
			get
			{
				// Built on first read and again on the next read after Release, so callers never
				// see null.
				if (_setters == null)
				{
					Init();
				}
				return _setters;
			}
		}

		/// <summary>
		/// Starts an empty table; EntityValuesSetter adds the setters of each class as its
		/// attributes are first read.
		/// </summary>
		public static void Init()
		{
			_setters = new Dictionary<Type, Dictionary<string, EntityValuesSetter.ValueSetter>>();
		}

		/// <summary>
		/// Later reads of setters rebuild the table through Init.
		/// </summary>
		public static void Release()
		{
			_setters = null;
		}
	}
}
