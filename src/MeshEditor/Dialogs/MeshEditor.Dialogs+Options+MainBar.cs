/*
 * Builds a single row of icon buttons: show and hide, a 40-high spacer, then freeze and unfreeze,
 * bound to the keys F9 through F12. Each click handler calls one CommandRunner method. Each
 * shortcut handler calls the matching click handler with a null sender.
 */
using UnityEngine;

using Core;
using App.Widgets;


namespace MeshEditor.Dialogs
{
	public class VisibilityToolbar : LinearLayout
	{
		public VisibilityToolbar () : base (true, false, 8, true)
		{			
			// Show button
			IconButton paintButton = new IconButton(ToolCommand.ShowTool);
			paintButton.AddShortcut(new KeyShortcut(KeyCode.F9, showShortcutHandler));
			paintButton.SetTooltip("Show [F9]");
			paintButton.AddClickHandler(new ButtonClickHandler(showButtonHandler));
			// All four buttons share the same 4-unit vertical offset within the row.
			paintButton.SetY(4f);
			this.AddChild(paintButton);
			
			// Hide button
			IconButton exitButton = new IconButton(ToolCommand.HideTool);
			exitButton.AddShortcut(new KeyShortcut(KeyCode.F10, hideShortcutHandler));
			exitButton.SetTooltip("Hide [F10]");
			exitButton.AddClickHandler(new ButtonClickHandler(hideButtonHandler));
			exitButton.SetY(4f);
			this.AddChild(exitButton);
			
			// Spacing
			Panel space1 = new Panel(ToolCommand.Value35);
			// The spacer's height of 40 separates the show/hide pair from the freeze/unfreeze
			// pair.
			space1.Height.Size = 40f;
			this.AddChild(space1);
			
			// Freeze button
			IconButton freezeButton = new IconButton(ToolCommand.FreezeTool);
			freezeButton.AddShortcut(new KeyShortcut(KeyCode.F11, freezeShortcutHandler));
			freezeButton.SetTooltip("Freeze [F11]");
			freezeButton.AddClickHandler(new ButtonClickHandler(freezeButtonHandler));
			freezeButton.SetY(4f);
			this.AddChild(freezeButton);
			
			// Unfreeze button
			IconButton unfreezeButton = new IconButton(ToolCommand.UnfreezeTool);
			unfreezeButton.AddShortcut(new KeyShortcut(KeyCode.F12, unfreezeShortcutHandler));
			unfreezeButton.SetTooltip("Unfreeze [F12]");
			unfreezeButton.AddClickHandler(new ButtonClickHandler(unfreezeButtonHandler));
			unfreezeButton.SetY(4f);
			this.AddChild(unfreezeButton);
		}
		
		private void showButtonHandler (UiElement sender)
		{
			// Show calls lowercase o and hide calls uppercase O; these are separate methods, as
			// are P and p for freeze and unfreeze.
			CommandRunner.Instance().o();
		}
		
		private void hideButtonHandler (UiElement sender)
		{
			CommandRunner.Instance().O();
		}
		
		private void freezeButtonHandler (UiElement sender)
		{
			CommandRunner.Instance().P();
		}
		
		private void unfreezeButtonHandler (UiElement sender)
		{
			CommandRunner.Instance().p();
		}
		
		private void showShortcutHandler (KeyShortcut shortcut)
		{
			// The sender is null because the click handlers ignore it.
			showButtonHandler(null);
		}
		
		private void hideShortcutHandler (KeyShortcut shortcut)
		{
			hideButtonHandler(null);
		}
		
		private void freezeShortcutHandler (KeyShortcut shortcut)
		{
			freezeButtonHandler(null);
		}
		
		private void unfreezeShortcutHandler (KeyShortcut shortcut)
		{
			unfreezeButtonHandler(null);
		}
	}
}
