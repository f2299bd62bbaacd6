/*
 * Builds a toolbar of two button rows separated by a spacer panel. The top row holds break, weld
 * and weld-nearby buttons plus a target-weld toggle. The bottom row holds three weld-to-position
 * buttons. Clicks and key shortcuts reach the same handlers, which call CommandRunner methods or
 * open a WeldRadiusDialog. On every refresh the toolbar enables the toggle only when the edit mode
 * is not Locked, and it centers both rows horizontally.
 */
using UnityEngine;
using Core;
using App.Widgets;


namespace MeshEditor.Dialogs
{
	public class WeldToolbar : LinearLayout
	{
		/// <summary>
		/// Kept as a field so RefreshLayout can update its Enabled state; Release clears it.
		/// </summary>
		private ToggleButton weldTargetToggle;
		/// <summary>
		/// Both rows are kept so RefreshLayout can center them by their actual widths.
		/// </summary>
		private LinearLayout linearLayoutHorizontalTop;
		private LinearLayout linearLayoutHorizontalBottom;

		public WeldToolbar () : base (false, true)
		{
			// Fill makes the toolbar span its parent, giving the centering math in RefreshLayout
			// the full width to split.
			Width.Alignment = UiElement.ElementAlignment.Fill;
			// TOP -----
			this.linearLayoutHorizontalTop = new LinearLayout (true, false, 8);
			
			// Break button
			IconButton addButton = new IconButton (ToolCommand.BreakTool);
			// The B key calls the same handler as a click, with a null sender.
			addButton.AddShortcut (new KeyShortcut (KeyCode.B, editBreakShortcutHandler));
			addButton.SetTooltip ("BREAK SELECTED  [B]");
			addButton.AddClickHandler (new ButtonClickHandler (editBreakButtonHandler));
			// Every button in both rows gets the same 4-unit vertical offset.
			addButton.SetY (4f);
			this.linearLayoutHorizontalTop.AddChild (addButton);

			// Spacing
			Panel space2 = new Panel (ToolCommand.Value35);
			// A 40-high spacer panel separates the button groups within the row.
			space2.Height.Size = 40f;
			this.linearLayoutHorizontalTop.AddChild (space2);
			
			// Weld button
			IconButton mergeButton = new IconButton (ToolCommand.WeldTool);
			mergeButton.AddShortcut (new KeyShortcut (KeyCode.D, editWeldShortcutHandler));
			mergeButton.SetTooltip ("WELD SELECTED  [D]");
			mergeButton.AddClickHandler (new ButtonClickHandler (editWeldButtonHandler));
			mergeButton.SetY (4f);
			this.linearLayoutHorizontalTop.AddChild (mergeButton);
			
			// Weld nearby button
			IconButton mergeNearButton = new IconButton (ToolCommand.WeldNearbyTool);
			// Uses the same D key as the plain weld shortcut; the extra true argument sets it
			// apart, and the tooltip shows it as CTRL+D.
			mergeNearButton.AddShortcut (new KeyShortcut (KeyCode.D, editWeldNearShortcutHandler, true));
			mergeNearButton.SetTooltip ("WELD NEARBY SELECTED  [CTRL+D]");
			mergeNearButton.AddClickHandler (new ButtonClickHandler (editWeldNearButtonHandler));
			mergeNearButton.SetY (4f);
			this.linearLayoutHorizontalTop.AddChild (mergeNearButton);
			
			// Spacing
			Panel space3 = new Panel (ToolCommand.Value35);
			space3.Height.Size = 40f;
			this.linearLayoutHorizontalTop.AddChild (space3);
			
			// The toggle is bound to TargetWeldSetting, the same setting its Shift+D shortcut
			// flips in editWeldTargetShortcutHandler.
			this.weldTargetToggle = new ToggleButton(ToolCommand.WeldTargetTool, ToolCommand.Value22, ToolCommand.Value134, SettingKey.TargetWeldSetting);
			// The arguments false, true set this third D binding apart, and the tooltip shows it
			// as SHIFT+D.
			weldTargetToggle.AddShortcut (new KeyShortcut (KeyCode.D, editWeldTargetShortcutHandler, false, true));
			weldTargetToggle.SetTooltip ("TARGET WELD  [SHIFT+D]");
			((UiElement)weldTargetToggle).SetY (4f);
			this.linearLayoutHorizontalTop.AddChild (weldTargetToggle);
			
			
			// BOTTOM -----
			this.linearLayoutHorizontalBottom = new LinearLayout (true, false, 8);
			
			// Weld to target button
			IconButton renameButton = new IconButton (ToolCommand.WeldToEndTool);
			renameButton.SetTooltip ("WELD TO TARGET");
			renameButton.AddClickHandler (new ButtonClickHandler (editWeldAllToEndButtonHandler));
			renameButton.SetY (4f);
			this.linearLayoutHorizontalBottom.AddChild (renameButton);
			
			// Weld to average button
			IconButton enumerateButton = new IconButton (ToolCommand.WeldToCenterTool);
			enumerateButton.SetTooltip ("WELD TO AVERANGE");
			enumerateButton.AddClickHandler (new ButtonClickHandler (editWeldAllToCenterButtonHandler));
			enumerateButton.SetY (4f);
			this.linearLayoutHorizontalBottom.AddChild (enumerateButton);
			
			// Weld to source button
			IconButton renameStartButton = new IconButton (ToolCommand.WeldToStartTool);
			renameStartButton.SetTooltip ("WELD TO SOURCE");
			renameStartButton.AddClickHandler (new ButtonClickHandler (editWeldAllToStartButtonHandler));
			renameStartButton.SetY (4f);
			this.linearLayoutHorizontalBottom.AddChild (renameStartButton);


			// ADD ALL -----
			this.AddChild (this.linearLayoutHorizontalTop);
			
			// Spacer between the two rows; unlike the in-row spacers, it gets no explicit height.
			Panel space4 = new Panel (ToolCommand.Value34);
			this.AddChild (space4);
			
			this.AddChild (this.linearLayoutHorizontalBottom);
		}
		
		public override void Release ()
		{
			// Base cleanup runs first, then the references to the toggle and rows are dropped.
			base.Release ();
			this.weldTargetToggle = null;
			this.linearLayoutHorizontalTop = null;
			this.linearLayoutHorizontalBottom = null;
		}
		
		protected override void OnLayout (UiElement.ElementBounds p, UiElement.ElementBounds q)
		{
			base.OnLayout (p, q);
			// After the base layout runs, the height is forced to 82, whatever the base computed.
			this.Height.Actual = 82f;
		}
		
		protected override void RefreshLayout ()
		{
			base.RefreshLayout ();		
			
			// Update toggle state
			EditMode mode = EditorSettings.Instance().GetSetting<EditMode> (SettingKey.EditModeSetting);
			((ToggleBase)this.weldTargetToggle).Enabled = !(mode == EditMode.Locked);
			
			// Center horizontal bars
			this.linearLayoutHorizontalTop.SetX ((float)UnityEngine.Mathf.FloorToInt ((this.Width.Actual - this.linearLayoutHorizontalTop.Width.Actual) / 2f));
			// Same centering as the top row: x = floor((toolbar width − row width) / 2). For
			// example, widths 300 and 125 give floor(87.5) = 87.
			this.linearLayoutHorizontalBottom.SetX ((float)UnityEngine.Mathf.FloorToInt ((this.Width.Actual - this.linearLayoutHorizontalBottom.Width.Actual) / 2f));
		}
		
		private void editBreakButtonHandler (UiElement sender)
		{
			// Break maps to CommandRunner.q; plain weld maps to R below.
			CommandRunner.Instance().q ();
		}

		private void editWeldButtonHandler (UiElement sender)
		{
			CommandRunner.Instance().R ();
		}
		
		private void editWeldNearButtonHandler (UiElement sender)
		{
			// Only constructs a WeldRadiusDialog; no reference to it is kept.
			new WeldRadiusDialog ();
		}

		private void editWeldAllToCenterButtonHandler (UiElement sender)
		{
			// Passes 0.5 to C, midway between the 0 used by the source button and the 1 used by
			// the target button.
			CommandRunner.Instance().C (0.5f);
		}
		
		private void editWeldAllToStartButtonHandler (UiElement sender)
		{
			CommandRunner.Instance().C (0f);
		}
		
		private void editWeldAllToEndButtonHandler (UiElement sender)
		{
			CommandRunner.Instance().C (1f);
		}
		
		private void editBreakShortcutHandler (KeyShortcut shortcut)
		{
			// Shortcut handlers pass a null sender; none of the click handlers read it.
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
		
		private void editWeldTargetShortcutHandler (KeyShortcut shortcut)
		{
			// The shortcut checks the Locked mode itself, so Shift+D does nothing while the toggle
			// is shown disabled.
			EditMode mode = EditorSettings.Instance().GetSetting<EditMode> (SettingKey.EditModeSetting);
			if (!(mode == EditMode.Locked)) {
				bool value = EditorSettings.Instance().GetSetting<bool> (SettingKey.TargetWeldSetting);
				// Inverts the stored boolean, and the bound toggle reflects the same setting key.
				EditorSettings.Instance().SetSetting<bool> (SettingKey.TargetWeldSetting, !value);
			}
		}
	}
}
