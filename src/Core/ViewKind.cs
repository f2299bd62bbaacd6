/*
 * Enumeration of five view kind values, numbered 0 through 4.
 */
namespace Core
{
	public enum ViewKind
	{
		Value0 = 0,
		Value1 = 1,
		Value2 = 2,
		Value3 = 3,
		Value4 = 4
	}
}
