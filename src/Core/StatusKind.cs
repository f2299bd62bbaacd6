/*
 * Status kind enumeration with a single member of value 0.
 */
namespace Core
{
	public enum StatusKind
	{
		Value0 = 0
	}
}
