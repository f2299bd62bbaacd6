/*
 * Callback delegate invoked with the KeyShortcut that triggered it.
 */
namespace Core
{
	public delegate void ShortcutHandler (KeyShortcut sender);
}
