/*
 * A service whose device compatibility check always returns true.
 */
using UnityEngine;

namespace Services
{
	public class Compatibility : Service
	{
		public Compatibility()
		{
		}
		
		public bool CheckDeviceCompatibility()
		{
			return true;
		}
	}
}
