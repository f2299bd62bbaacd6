/*
 * Edit modes; the weld toolbar disables target welding when Locked.
 */
namespace Core
{
	public enum EditMode
	{
		Value0 = 0,
		Value1 = 1,
		Locked = 2
	}
}
