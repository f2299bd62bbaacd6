/*
 * Callback delegate that receives an EventPhase value as its sender.
 */
namespace Core
{
	public delegate void PanelEventHandler (EventPhase sender);
}
