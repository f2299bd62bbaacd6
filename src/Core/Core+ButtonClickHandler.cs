/*
 * Callback delegate for button clicks; receives the clicked element, or null.
 */
namespace Core
{
	public delegate void ButtonClickHandler (UiElement sender);
}
