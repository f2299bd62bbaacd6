/*
 * Bit flags: three single bits, and Value0 meaning none set.
 */
using System;

namespace Core
{
	[Flags]
	public enum SelectionFlags
	{
		Value0 = 0,
		Value1 = 1,
		Value2 = 2,
		Value4 = 4
	}
}
