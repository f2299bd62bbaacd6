using UnityEngine;

using Core;
using App.Widgets;


namespace MeshEditor.Dialogs
{
	/// <summary>
	/// Horizontal bar of the visibility commands. Each button is reachable by click and by an F-key
	/// shortcut, and both routes end in the same CommandRunner call.
	/// </summary>
	public class VisibilityToolbar : LinearLayout
	{
		public VisibilityToolbar () : base (true, false, 8, true)
		{			
			// Show button
			Button paintButton = new Button(ToolCommand.ShowTool);
			// The shortcut handler calls the click handler with a null sender, so the click
			// handlers must never read their sender.
			paintButton.A(new KeyShortcut(KeyCode.F9, showShortcutHandler));
			paintButton.a("Show [F9]");
			paintButton.A(new ButtonClickHandler(showButtonHandler));
			paintButton.a(4f);
			this.A(paintButton);
			
			// Hide button
			Button exitButton = new Button(ToolCommand.HideTool);
			exitButton.A(new KeyShortcut(KeyCode.F10, hideShortcutHandler));
			exitButton.a("Hide [F10]");
			exitButton.A(new ButtonClickHandler(hideButtonHandler));
			exitButton.a(4f);
			this.A(exitButton);
			
			// Spacing
			Panel space1 = new Panel(ToolCommand.Value35);
			// Fixed 40-unit gap that sets Show/Hide apart from Freeze/Unfreeze.
			space1.dz.ec = 40f;
			this.A(space1);
			
			// Freeze button
			Button freezeButton = new Button(ToolCommand.FreezeTool);
			freezeButton.A(new KeyShortcut(KeyCode.F11, freezeShortcutHandler));
			freezeButton.a("Freeze [F11]");
			freezeButton.A(new ButtonClickHandler(freezeButtonHandler));
			freezeButton.a(4f);
			this.A(freezeButton);
			
			// Unfreeze button
			Button unfreezeButton = new Button(ToolCommand.UnfreezeTool);
			unfreezeButton.A(new KeyShortcut(KeyCode.F12, unfreezeShortcutHandler));
			unfreezeButton.a("Unfreeze [F12]");
			unfreezeButton.A(new ButtonClickHandler(unfreezeButtonHandler));
			unfreezeButton.a(4f);
			this.A(unfreezeButton);
		}
		
		private void showButtonHandler (UiElement sender)
		{
			// Every handler takes the CommandRunner instance at call time and keeps no reference,
			// so this toolbar holds no command state of its own.
			CommandRunner.A().o();
		}
		
		private void hideButtonHandler (UiElement sender)
		{
			CommandRunner.A().O();
		}
		
		private void freezeButtonHandler (UiElement sender)
		{
			CommandRunner.A().P();
		}
		
		private void unfreezeButtonHandler (UiElement sender)
		{
			CommandRunner.A().p();
		}
		
		/// <summary>
		/// Shortcuts share the click path. Change the behaviour in the button handler only, or the
		/// key and the click will differ.
		/// </summary>
		private void showShortcutHandler (KeyShortcut shortcut)
		{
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
