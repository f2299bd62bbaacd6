/*
 * Enumeration of three event phase values, numbered 0 to 2.
 */
namespace Core
{
	public enum EventPhase
	{
		Value0 = 0,
		Value1 = 1,
		Value2 = 2
	}
}
