/*
 * Enumeration of six display mode values, numbered 0 through 5.
 */
namespace Core
{
	public enum DisplayMode
	{
		Value0 = 0,
		Value1 = 1,
		Value2 = 2,
		Value3 = 3,
		Value4 = 4,
		Value5 = 5
	}
}
