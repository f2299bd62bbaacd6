using UnityEngine;
using Core;
using App.Widgets;


namespace MeshEditor.Dialogs
{
	/// <summary>
	/// Two rows of weld commands: break and weld tools on top, the weld-all variants below. The
	/// rows are centred inside this vertical layout on every update.
	/// </summary>
	public class WeldToolbar : LinearLayout
	{
		private ToggleButton weldTargetToggle;
		private LinearLayout linearLayoutHorizontalTop;
		private LinearLayout linearLayoutHorizontalBottom;

		/// <summary>
		/// The base arguments swap the flags VisibilityToolbar passes, which gives a vertical stack
		/// of the two horizontal rows.
		/// </summary>
		public WeldToolbar () : base (false, true)
		{
			dZ.eb = UiElement.ElementAlignment.ed;
			// TOP -----
			this.linearLayoutHorizontalTop = new LinearLayout (true, false, 8);
			
			// Break button
			Button addButton = new Button (ToolCommand.BreakTool);
			addButton.A (new KeyShortcut (KeyCode.B, editBreakShortcutHandler));
			addButton.a ("BREAK SELECTED  [B]");
			addButton.A (new ButtonClickHandler (editBreakButtonHandler));
			addButton.a (4f);
			this.linearLayoutHorizontalTop.A (addButton);

			// Spacing
			Panel space2 = new Panel (ToolCommand.Value35);
			space2.dz.ec = 40f;
			this.linearLayoutHorizontalTop.A (space2);
			
			// Weld button
			Button mergeButton = new Button (ToolCommand.WeldTool);
			mergeButton.A (new KeyShortcut (KeyCode.D, editWeldShortcutHandler));
			mergeButton.a ("WELD SELECTED  [D]");
			mergeButton.A (new ButtonClickHandler (editWeldButtonHandler));
			mergeButton.a (4f);
			this.linearLayoutHorizontalTop.A (mergeButton);
			
			// Weld nearby button
			Button mergeNearButton = new Button (ToolCommand.WeldNearbyTool);
			// Three shortcuts share the D key and differ only in modifiers: plain D welds, the
			// third argument (true) makes it Ctrl+D for nearby, and the fourth (true) makes it
			// Shift+D for the target toggle.
			mergeNearButton.A (new KeyShortcut (KeyCode.D, editWeldNearShortcutHandler, true));
			mergeNearButton.a ("WELD NEARBY SELECTED  [CTRL+D]");
			mergeNearButton.A (new ButtonClickHandler (editWeldNearButtonHandler));
			mergeNearButton.a (4f);
			this.linearLayoutHorizontalTop.A (mergeNearButton);
			
			// Spacing
			Panel space3 = new Panel (ToolCommand.Value35);
			space3.dz.ec = 40f;
			this.linearLayoutHorizontalTop.A (space3);
			
			// The toggle is bound to TargetWeldSetting, so its state and the Shift+D handler read
			// and write the same setting.
			this.weldTargetToggle = new ToggleButton(ToolCommand.WeldTargetTool, ToolCommand.Value22, ToolCommand.Value134, SettingKey.TargetWeldSetting);
			weldTargetToggle.A (new KeyShortcut (KeyCode.D, editWeldTargetShortcutHandler, false, true));
			weldTargetToggle.a ("TARGET WELD  [SHIFT+D]");
			((UiElement)weldTargetToggle).a (4f);
			this.linearLayoutHorizontalTop.A (weldTargetToggle);
			
			
			// BOTTOM -----
			this.linearLayoutHorizontalBottom = new LinearLayout (true, false, 8);
			
			// Weld to target button
			Button renameButton = new Button (ToolCommand.WeldToEndTool);
			renameButton.a ("WELD TO TARGET");
			renameButton.A (new ButtonClickHandler (editWeldAllToEndButtonHandler));
			renameButton.a (4f);
			this.linearLayoutHorizontalBottom.A (renameButton);
			
			// Weld to average button
			Button enumerateButton = new Button (ToolCommand.WeldToCenterTool);
			enumerateButton.a ("WELD TO AVERANGE");
			enumerateButton.A (new ButtonClickHandler (editWeldAllToCenterButtonHandler));
			enumerateButton.a (4f);
			this.linearLayoutHorizontalBottom.A (enumerateButton);
			
			// Weld to source button
			Button renameStartButton = new Button (ToolCommand.WeldToStartTool);
			renameStartButton.a ("WELD TO SOURCE");
			renameStartButton.A (new ButtonClickHandler (editWeldAllToStartButtonHandler));
			renameStartButton.a (4f);
			this.linearLayoutHorizontalBottom.A (renameStartButton);


			// ADD ALL -----
			this.A (this.linearLayoutHorizontalTop);
			
			// Spacer between the two rows. It uses a different value from the 40-unit gaps inside
			// the rows.
			Panel space4 = new Panel (ToolCommand.Value34);
			this.A (space4);
			
			this.A (this.linearLayoutHorizontalBottom);
		}
		
		/// <summary>
		/// Call base first, then drop the references, so the base release can still reach the child
		/// layouts.
		/// </summary>
		public override void ReleaseControls ()
		{
			base.ReleaseControls ();
			this.weldTargetToggle = null;
			this.linearLayoutHorizontalTop = null;
			this.linearLayoutHorizontalBottom = null;
		}
		
		protected override void ApplyLayout (UiElement.ElementBounds p, UiElement.ElementBounds q)
		{
			base.ApplyLayout (p, q);
			// Overrides whatever the base layout set, after base runs, so the toolbar always ends
			// up 82 units in that dimension.
			this.dz.eC = 82f;
		}
		
		protected override void UpdateLayout ()
		{
			base.UpdateLayout ();		
			
			// Update toggle state
			EditMode mode = EditorSettings.Instance().GetSetting<EditMode> (SettingKey.EditModeSetting);
			((ToggleBase)this.weldTargetToggle).A (!(mode == EditMode.Locked));
			
			// Center horizontal bars
			this.linearLayoutHorizontalTop.A ((float)UnityEngine.Mathf.FloorToInt ((this.dZ.eC - this.linearLayoutHorizontalTop.dZ.eC) / 2f));
			this.linearLayoutHorizontalBottom.A ((float)UnityEngine.Mathf.FloorToInt ((this.dZ.eC - this.linearLayoutHorizontalBottom.dZ.eC) / 2f));
		}
		
		private void editBreakButtonHandler (UiElement sender)
		{
			CommandRunner.A().q ();
		}

		private void editWeldButtonHandler (UiElement sender)
		{
			CommandRunner.A().R ();
		}
		
		private void editWeldNearButtonHandler (UiElement sender)
		{
			// Opens a dialog instead of welding at once, because a nearby weld needs a radius
			// first.
			new WeldRadiusDialog ();
		}

		private void editWeldAllToCenterButtonHandler (UiElement sender)
		{
			// The argument sets where the merged point lies between source (0) and target (1). 0.5
			// is the midpoint, labelled as the average.
			CommandRunner.A().C (0.5f);
		}
		
		private void editWeldAllToStartButtonHandler (UiElement sender)
		{
			CommandRunner.A().C (0f);
		}
		
		private void editWeldAllToEndButtonHandler (UiElement sender)
		{
			CommandRunner.A().C (1f);
		}
		
		private void editBreakShortcutHandler (KeyShortcut shortcut)
		{
			editBreakButtonHandler (null);
		}
		
		private void editWeldShortcutHandler (KeyShortcut shortcut)
		{
			editWeldButtonHandler (null);
		}
		
		private void editWeldNearShortcutHandler (KeyShortcut shortcut)
		{
			editWeldNearButtonHandler (null);
		}
		
		/// <summary>
		/// Flips the stored flag directly instead of going through the toggle, and does nothing
		/// while the mode is Locked.
		/// </summary>
		private void editWeldTargetShortcutHandler (KeyShortcut shortcut)
		{
			EditMode mode = EditorSettings.Instance().GetSetting<EditMode> (SettingKey.EditModeSetting);
			if (!(mode == EditMode.Locked)) {
				bool value = EditorSettings.Instance().GetSetting<bool> (SettingKey.TargetWeldSetting);
				EditorSettings.Instance().SetSetting<bool> (SettingKey.TargetWeldSetting, !value);
			}
		}
	}
}
