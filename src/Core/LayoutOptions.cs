/*
 * Layout options; several values are unions of others, e.g. 3=1|2, 27=1|2|8|16.
 */
namespace Core
{
	public enum LayoutOptions
	{
		Value1 = 1,
		Value2 = 2,
		Value4 = 4,
		Value8 = 8,
		Value3 = 3,
		Value7 = 7,
		Value11 = 11,
		Value16 = 16,
		Value24 = 24,
		Value17 = 17,
		Value19 = 19,
		Value27 = 27
	}
}
