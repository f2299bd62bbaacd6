/*
 * Values 0, 1 and -1 match the integer select modes that SelectionTool stores.
 */
namespace UvEditing
{
	public enum SelectOperation
	{
		Value0 = 0,
		Value1 = 1,
		ValueNegative1 = -1
	}
}
