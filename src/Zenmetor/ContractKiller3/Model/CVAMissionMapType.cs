/*
 * Mission map flags; each member is its own bit, None included, so values combine with bitwise OR.
 */
using System;

namespace Zenmetor.ContractKiller3.Model
{
	[Flags]
	public enum CVAMissionMapType
	{
		None = 0x1,
		PVE = 0x2,
		PVELong = 0x4,
		PVEShort = 0x8,
		PVP = 0x10,
		PVPLong = 0x20,
		PVPShort = 0x40
	}
}
