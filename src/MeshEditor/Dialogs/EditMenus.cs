/*
 * Builds three tool menus for the UV editor: transform actions, selection actions and snap
 * toggles. TransformMenu and SelectionMenu each stack three children: a top row of icon buttons, a
 * line panel and a bottom row. After base layout they pin their height to 82, and on every
 * RefreshLayout they centre both rows horizontally. Every shortcut in these two menus calls the
 * matching click handler with a null sender, so a click and a key press follow one path. Handlers
 * act through the CommandRunner and EditorSettings singletons, and some read AspectScale or call
 * FrameSelection on the UvEditorView passed in.
 */
namespace MeshEditor.Dialogs {
    using Core;
    using App.Widgets;
    using System;
    using UnityEngine;

    /// <summary>
    /// Flip, rotate and align buttons. Most of its handlers make one CommandRunner call followed by
    /// FinishOperation.
    /// </summary>
    public class TransformMenu : LinearLayout {
        /// <summary>
        /// Held so the rotate and edge-align handlers can read AspectScale. Release sets it to
        /// null, so those handlers must run only before then.
        /// </summary>
        private UvEditorView uvEditor;
        /// <summary>
        /// Kept as a field because OnLayout enables or disables it on every pass.
        /// </summary>
        private IconButton edgeAlignButton;
        private Panel horizontalLine;
        private LinearLayout linearLayoutHorizontalTop;
        private LinearLayout linearLayoutHorizontalBottom;

        /// <summary>
        /// The outer layout fills its parent's width. RefreshLayout then uses that width to centre
        /// the two rows.
        /// </summary>
        public TransformMenu(UvEditorView uvEditorView) : base(false, true) {
            this.uvEditor = uvEditorView;
            this.Width.Alignment = UiElement.ElementAlignment.Fill;
            this.linearLayoutHorizontalTop = new LinearLayout(true, false, 8);
            IconButton button = new IconButton(ToolCommand.Value77, ToolCommand.Value28, ToolCommand.Value27);
            button.AddShortcut(new KeyShortcut(KeyCode.Alpha7, new ShortcutHandler(this.mirrorHorizontalShortcut)));
            button.SetTooltip("Flip horizontally  [7]");
            button.AddClickHandler(new ButtonClickHandler(this.mirrorHorizontalButtonHandler));
            // Each icon button is placed at y 4 within its row, while the row separators are given
            // a height of 40 instead.
            button.SetY(4f);
            this.linearLayoutHorizontalTop.AddChild(button);
            IconButton button2 = new IconButton(ToolCommand.Value78);
            button2.AddShortcut(new KeyShortcut(KeyCode.Alpha8, new ShortcutHandler(this.mirrorVerticalShortcut)));
            button2.SetTooltip("Flip vertically  [8]");
            button2.AddClickHandler(new ButtonClickHandler(this.mirrorVerticalButtonHandler));
            button2.SetY(4f);
            this.linearLayoutHorizontalTop.AddChild(button2);
            // The Value35 separator splits the two flip buttons from the two rotate buttons.
            Panel separator = new Panel(ToolCommand.Value35);
            separator.Height.Size = 40f;
            this.linearLayoutHorizontalTop.AddChild(separator);
            IconButton button3 = new IconButton(ToolCommand.Value79);
            button3.AddShortcut(new KeyShortcut(KeyCode.Alpha9, new ShortcutHandler(this.rotateCCWShortcut)));
            button3.SetTooltip("Rotate -90 around pivot  [9]");
            button3.AddClickHandler(new ButtonClickHandler(this.rotateCCWButtonHandler));
            button3.SetY(4f);
            this.linearLayoutHorizontalTop.AddChild(button3);
            IconButton button4 = new IconButton(ToolCommand.Value80);
            button4.AddShortcut(new KeyShortcut(KeyCode.Alpha0, new ShortcutHandler(this.rotateCWShortcut)));
            button4.SetTooltip("Rotate 90 around pivot  [0]");
            button4.AddClickHandler(new ButtonClickHandler(this.rotateCWButtonHandler));
            button4.SetY(4f);
            this.linearLayoutHorizontalTop.AddChild(button4);
            this.linearLayoutHorizontalBottom = new LinearLayout(true, false, 8);
            IconButton button5 = new IconButton(ToolCommand.Value73);
            button5.SetTooltip("Align vertices vertically");
            button5.AddClickHandler(new ButtonClickHandler(this.alineHorizontalButtonHandler));
            button5.SetY(4f);
            this.linearLayoutHorizontalBottom.AddChild(button5);
            IconButton button6 = new IconButton(ToolCommand.Value75);
            button6.SetTooltip("Align vertices horizontally");
            button6.AddClickHandler(new ButtonClickHandler(this.alineVerticalButtonHandler));
            button6.SetY(4f);
            this.linearLayoutHorizontalBottom.AddChild(button6);
            Panel separator2 = new Panel(ToolCommand.Value35);
            separator2.Height.Size = 40f;
            this.linearLayoutHorizontalBottom.AddChild(separator2);
            this.edgeAlignButton = new IconButton(ToolCommand.Value76);
            this.edgeAlignButton.SetTooltip("Align element by the edge");
            this.edgeAlignButton.AddClickHandler(new ButtonClickHandler(this.edgeAlignButtonHandler));
            this.edgeAlignButton.SetY(4f);
            this.linearLayoutHorizontalBottom.AddChild(this.edgeAlignButton);
            // The order of these three AddChild calls sets their order in the outer layout: top
            // row, line, bottom row.
            AddChild(this.linearLayoutHorizontalTop);
            this.horizontalLine = new Panel(ToolCommand.Value34);
            AddChild(this.horizontalLine);
            AddChild(this.linearLayoutHorizontalBottom);
        }

        public override void Release() {
            base.Release();
            this.uvEditor = null;
            this.edgeAlignButton = null;
            this.linearLayoutHorizontalTop = null;
            this.linearLayoutHorizontalBottom = null;
        }

        /// <summary>
        /// Sets the height to 82 after base.OnLayout, so the base pass cannot leave a different
        /// value. The edge-align button is re-evaluated on each layout pass. It is enabled only
        /// when EditModeSetting holds EditMode.Value1 and CommandRunner reports exactly one
        /// selected item. A count of zero, or of two or more, disables it.
        /// </summary>
        protected override void OnLayout(UiElement.ElementBounds bounds, UiElement.ElementBounds otherBounds) {
            base.OnLayout(bounds, otherBounds);
            Height.Actual = 82f;
            if (EditorSettings.Instance().GetSetting<EditMode>(SettingKey.EditModeSetting) == EditMode.Value1 && CommandRunner.Instance().GetSelectedCount() == 1) {
                this.edgeAlignButton.Enabled = true;
            } else {
                this.edgeAlignButton.Enabled = false;
            }
        }

        /// <summary>
        /// Centres each row at x = floor((menu width − row width) / 2). For example, a 300-wide
        /// menu and a 215-wide row give floor(42.5) = 42. A row wider than the menu gets a negative
        /// x.
        /// </summary>
        protected override void RefreshLayout() {
            base.RefreshLayout();
            this.linearLayoutHorizontalTop.SetX(Mathf.FloorToInt((this.Width.Actual - this.linearLayoutHorizontalTop.Width.Actual) / 2f));
            this.linearLayoutHorizontalBottom.SetX(Mathf.FloorToInt((this.Width.Actual - this.linearLayoutHorizontalBottom.Width.Actual) / 2f));
        }

        /// <summary>
        /// Scales by (−1, 1), negating x and keeping y, with a null second argument; the vertical
        /// handler uses (1, −1). FinishOperation is called straight after, in the same click.
        /// </summary>
        private void mirrorHorizontalButtonHandler(UiElement sender) {
            CommandRunner.Instance().Scale(new Vector2(-1f, 1f), (Vector2?)null, "horizontal mirror");
            CommandRunner.Instance().FinishOperation();
        }

        private void mirrorVerticalButtonHandler(UiElement sender) {
            CommandRunner.Instance().Scale(new Vector2(1f, -1f), (Vector2?)null, "vertical mirror");
            CommandRunner.Instance().FinishOperation();
        }

        /// <summary>
        /// Passes the unit vector (0, 1) to CommandRunner.Instance().b, while the next handler
        /// passes (1, 0). Both then call FinishOperation.
        /// </summary>
        private void alineHorizontalButtonHandler(UiElement sender) {
            CommandRunner.Instance().b(new Vector2(0f, 1f));
            CommandRunner.Instance().FinishOperation();
        }

        private void alineVerticalButtonHandler(UiElement sender) {
            CommandRunner.Instance().b(new Vector2(1f, 0f));
            CommandRunner.Instance().FinishOperation();
        }

        /// <summary>
        /// 1.57079637f is π/2 as a float, a quarter turn in radians, and the clockwise handler
        /// passes its negative. The UV editor's AspectScale is passed alongside.
        /// </summary>
        private void rotateCCWButtonHandler(UiElement sender) {
            CommandRunner.Instance().Rotate(1.57079637f, this.uvEditor.AspectScale);
            CommandRunner.Instance().FinishOperation();
        }

        private void rotateCWButtonHandler(UiElement sender) {
            CommandRunner.Instance().Rotate(-1.57079637f, this.uvEditor.AspectScale);
            CommandRunner.Instance().FinishOperation();
        }

        /// <summary>
        /// Sends AspectScale to CommandRunner.Instance().B. OnLayout enables this button only in
        /// EditMode.Value1 with exactly one item selected.
        /// </summary>
        private void edgeAlignButtonHandler(UiElement sender) {
            CommandRunner.Instance().B(this.uvEditor.AspectScale);
        }

        /// <summary>
        /// The shortcut wrappers pass a null sender, and none of the handlers read it.
        /// </summary>
        private void rotateCCWShortcut(KeyShortcut shortcut) {
            this.rotateCCWButtonHandler(null);
        }

        private void rotateCWShortcut(KeyShortcut shortcut) {
            this.rotateCWButtonHandler(null);
        }

        private void mirrorVerticalShortcut(KeyShortcut shortcut) {
            this.mirrorVerticalButtonHandler(null);
        }

        private void mirrorHorizontalShortcut(KeyShortcut shortcut) {
            this.mirrorHorizontalButtonHandler(null);
        }
    }

    /// <summary>
    /// Two rows of selection buttons. Their handlers either call CommandRunner or, for the zoom
    /// button, the UV editor's FrameSelection.
    /// </summary>
    public class SelectionMenu : LinearLayout {
        private UvEditorView uvEditor;
        private LinearLayout linearLayoutHorizontalTop;
        private LinearLayout linearLayoutHorizontalBottom;

        public SelectionMenu(UvEditorView uvEditorView) : base(false, true, 0) {
            this.uvEditor = uvEditorView;
            this.Width.Alignment = UiElement.ElementAlignment.Fill;
            this.linearLayoutHorizontalTop = new LinearLayout(true, false, 8);
            IconButton button = new IconButton(ToolCommand.Value95);
            // Two keys reach expand, KeypadPlus and Equals. Shrink below is likewise reached by
            // KeypadMinus and Minus.
            button.AddShortcut(new KeyShortcut(KeyCode.KeypadPlus, new ShortcutHandler(this.expandSelectionKeyShortcut)));
            button.AddShortcut(new KeyShortcut(KeyCode.Equals, new ShortcutHandler(this.expandSelectionKeyShortcut)));
            button.SetTooltip("EXPAND SElECTION  [+]");
            button.AddClickHandler(new ButtonClickHandler(this.expandSelectionButtonHandler));
            button.SetY(4f);
            this.linearLayoutHorizontalTop.AddChild(button);
            IconButton button2 = new IconButton(ToolCommand.Value101);
            // The (false, true) arguments go with the SHIFT in the tooltip. ElementModePanel binds
            // plain Alpha4 to its own toggle.
            button2.AddShortcut(new KeyShortcut(KeyCode.Alpha4, new ShortcutHandler(this.selectToObjectKeyShortcut), false, true));
            button2.SetTooltip("EXPAND SELECTION TO ELEMENT  [SHIFT+4]");
            button2.AddClickHandler(new ButtonClickHandler(this.selectionToObjectHandler));
            button2.SetY(4f);
            this.linearLayoutHorizontalTop.AddChild(button2);
            IconButton button3 = new IconButton(ToolCommand.Value98);
            button3.AddShortcut(new KeyShortcut(KeyCode.KeypadMinus, new ShortcutHandler(this.shrinkSelectionKeyShortcut)));
            button3.AddShortcut(new KeyShortcut(KeyCode.Minus, new ShortcutHandler(this.shrinkSelectionKeyShortcut)));
            button3.SetTooltip("SHRINK SElECTION  [-]");
            button3.AddClickHandler(new ButtonClickHandler(this.shrinkSelectionButtonHandler));
            button3.SetY(4f);
            this.linearLayoutHorizontalTop.AddChild(button3);
            Panel separator = new Panel(ToolCommand.Value35);
            separator.Height.Size = 40f;
            this.linearLayoutHorizontalTop.AddChild(separator);
            IconButton button4 = new IconButton(ToolCommand.Value96);
            button4.AddShortcut(new KeyShortcut(KeyCode.I, new ShortcutHandler(this.invertSelectionKeyShortcut)));
            button4.SetTooltip("INVERT SELECTION  [I]");
            button4.AddClickHandler(new ButtonClickHandler(this.invertSelectionButtonHandler));
            button4.SetY(4f);
            this.linearLayoutHorizontalTop.AddChild(button4);
            this.linearLayoutHorizontalBottom = new LinearLayout(true, false, 8);
            IconButton button5 = new IconButton(ToolCommand.Value102);
            // Shift+1 to Shift+3 pair with ElementModePanel's plain 1 to 3, which select the same
            // three edit modes without converting the selection.
            button5.AddShortcut(new KeyShortcut(KeyCode.Alpha1, new ShortcutHandler(this.convertToPointKeyShortcut), false, true));
            button5.SetTooltip("CONVERT SELECTION TO VERTICES  [SHIFT+1]");
            button5.AddClickHandler(new ButtonClickHandler(this.selectionToPointHandler));
            button5.SetY(4f);
            this.linearLayoutHorizontalBottom.AddChild(button5);
            IconButton button6 = new IconButton(ToolCommand.Value100);
            button6.AddShortcut(new KeyShortcut(KeyCode.Alpha2, new ShortcutHandler(this.convertToLineKeyShortcut), false, true));
            button6.SetTooltip("CONVERT SELECTION TO EDGES  [SHIFT+2]");
            button6.AddClickHandler(new ButtonClickHandler(this.selectionToLineHandler));
            button6.SetY(4f);
            this.linearLayoutHorizontalBottom.AddChild(button6);
            IconButton button7 = new IconButton(ToolCommand.Value103);
            button7.AddShortcut(new KeyShortcut(KeyCode.Alpha3, new ShortcutHandler(this.convertToTriangleKeyShortcut), false, true));
            button7.SetTooltip("CONVERT SELECTION TO POLYGONS  [SHIFT+3]");
            button7.AddClickHandler(new ButtonClickHandler(this.selectionToTriangleHandler));
            button7.SetY(4f);
            this.linearLayoutHorizontalBottom.AddChild(button7);
            Panel separator2 = new Panel(ToolCommand.Value35);
            separator2.Height.Size = 40f;
            this.linearLayoutHorizontalBottom.AddChild(separator2);
            IconButton button8 = new IconButton(ToolCommand.Value104);
            button8.AddShortcut(new KeyShortcut(KeyCode.V, new ShortcutHandler(this.viewSelectionKeyShortcut)));
            button8.SetTooltip("ZOOM TO SELECTION  [V]");
            button8.AddClickHandler(new ButtonClickHandler(this.viewSelectionButtonHandler));
            button8.SetY(4f);
            this.linearLayoutHorizontalBottom.AddChild(button8);
            AddChild(this.linearLayoutHorizontalTop);
            Panel separator3 = new Panel(ToolCommand.Value34);
            AddChild(separator3);
            AddChild(this.linearLayoutHorizontalBottom);
        }

        /// <summary>
        /// Runs base.Release, then clears the editor reference and both rows. The zoom handler must
        /// not run after this.
        /// </summary>
        public override void Release() {
            base.Release();
            this.uvEditor = null;
            this.linearLayoutHorizontalTop = null;
            this.linearLayoutHorizontalBottom = null;
        }

        /// <summary>
        /// Pins the height to 82 after the base pass, as TransformMenu does, but has no button to
        /// enable or disable.
        /// </summary>
        protected override void OnLayout(UiElement.ElementBounds bounds, UiElement.ElementBounds otherBounds) {
            base.OnLayout(bounds, otherBounds);
            Height.Actual = 82f;
        }

        /// <summary>
        /// Same centring as TransformMenu: each row's x is floor((menu width − row width) / 2).
        /// </summary>
        protected override void RefreshLayout() {
            base.RefreshLayout();
            this.linearLayoutHorizontalTop.SetX(Mathf.FloorToInt((this.Width.Actual - this.linearLayoutHorizontalTop.Width.Actual) / 2f));
            this.linearLayoutHorizontalBottom.SetX(Mathf.FloorToInt((this.Width.Actual - this.linearLayoutHorizontalBottom.Width.Actual) / 2f));
        }

        /// <summary>
        /// Reads the current mode before writing the new one, so that previousMode and
        /// EditMode.Value0 can both be passed to CommandRunner.Instance().A. Reading after
        /// SetSetting would return Value0 for both. EditModeSetting is also the key that
        /// ElementModePanel's radio buttons are bound to.
        /// </summary>
        private void selectionToPointHandler(UiElement sender) {
            EditMode previousMode = EditorSettings.Instance().GetSetting<EditMode>(SettingKey.EditModeSetting);
            EditorSettings.Instance().SetSetting(SettingKey.EditModeSetting, EditMode.Value0);
            CommandRunner.Instance().A(previousMode, EditMode.Value0);
        }

        /// <summary>
        /// Same order as selectionToPointHandler, with EditMode.Value1 as the new mode.
        /// </summary>
        private void selectionToLineHandler(UiElement sender) {
            EditMode previousMode = EditorSettings.Instance().GetSetting<EditMode>(SettingKey.EditModeSetting);
            EditorSettings.Instance().SetSetting(SettingKey.EditModeSetting, EditMode.Value1);
            CommandRunner.Instance().A(previousMode, EditMode.Value1);
        }

        /// <summary>
        /// Same order again, with EditMode.Locked, the value ElementModePanel uses for its index-2
        /// button.
        /// </summary>
        private void selectionToTriangleHandler(UiElement sender) {
            EditMode previousMode = EditorSettings.Instance().GetSetting<EditMode>(SettingKey.EditModeSetting);
            EditorSettings.Instance().SetSetting(SettingKey.EditModeSetting, EditMode.Locked);
            CommandRunner.Instance().A(previousMode, EditMode.Locked);
        }

        /// <summary>
        /// Each of the next four handlers makes one parameterless CommandRunner call and nothing
        /// else.
        /// </summary>
        private void selectionToObjectHandler(UiElement sender) {
            CommandRunner.Instance().ik();
        }

        private void invertSelectionButtonHandler(UiElement sender) {
            CommandRunner.Instance().l();
        }

        private void expandSelectionButtonHandler(UiElement sender) {
            CommandRunner.Instance().m();
        }

        private void shrinkSelectionButtonHandler(UiElement sender) {
            CommandRunner.Instance().N();
        }

        /// <summary>
        /// The only handler in this menu that uses uvEditor, so it must run before Release clears
        /// that field.
        /// </summary>
        private void viewSelectionButtonHandler(UiElement sender) {
            this.uvEditor.FrameSelection();
        }

        /// <summary>
        /// Key shortcuts reuse the click handlers with a null sender.
        /// </summary>
        private void convertToPointKeyShortcut(KeyShortcut shortcut) {
            this.selectionToPointHandler(null);
        }

        private void convertToLineKeyShortcut(KeyShortcut shortcut) {
            this.selectionToLineHandler(null);
        }

        private void convertToTriangleKeyShortcut(KeyShortcut shortcut) {
            this.selectionToTriangleHandler(null);
        }

        private void selectToObjectKeyShortcut(KeyShortcut shortcut) {
            this.selectionToObjectHandler(null);
        }

        private void invertSelectionKeyShortcut(KeyShortcut shortcut) {
            this.invertSelectionButtonHandler(null);
        }

        private void expandSelectionKeyShortcut(KeyShortcut shortcut) {
            this.expandSelectionButtonHandler(null);
        }

        private void shrinkSelectionKeyShortcut(KeyShortcut shortcut) {
            this.shrinkSelectionButtonHandler(null);
        }

        private void viewSelectionKeyShortcut(KeyShortcut shortcut) {
            this.viewSelectionButtonHandler(null);
        }
    }

    /// <summary>
    /// A single row of four toggles, each bound to its own boolean setting, SettingKey.Value55 to
    /// Value58. The keys F5 to F8 flip them.
    /// </summary>
    public class SnapMenu : LinearLayout {
        private ToggleButton gridToggle;
        private ToggleButton pointToggle;
        private ToggleButton lineToggle;
        private ToggleButton angleToggle;

        public SnapMenu() : base(true, false, 8, true) {
            this.gridToggle = new ToggleButton(ToolCommand.Value117, ToolCommand.Value22, ToolCommand.Value134, SettingKey.Value55);
            this.gridToggle.AddShortcut(new KeyShortcut(KeyCode.F5, new ShortcutHandler(this.gridSnapShortcut)));
            this.gridToggle.SetTooltip("GRID SNAP  [F5]");
            this.gridToggle.SetY(4f);
            AddChild(this.gridToggle);
            this.pointToggle = new ToggleButton(ToolCommand.Value119, ToolCommand.Value22, ToolCommand.Value134, SettingKey.Value56);
            this.pointToggle.AddShortcut(new KeyShortcut(KeyCode.F6, new ShortcutHandler(this.pointSnapShortcut)));
            this.pointToggle.SetTooltip("VERTEX SNAP  [F6]");
            this.pointToggle.SetY(4f);
            AddChild(this.pointToggle);
            this.lineToggle = new ToggleButton(ToolCommand.Value118, ToolCommand.Value22, ToolCommand.Value134, SettingKey.Value57);
            this.lineToggle.AddShortcut(new KeyShortcut(KeyCode.F7, new ShortcutHandler(this.lineSnapShortcut)));
            this.lineToggle.SetTooltip("EDGE SNAP  [F7]");
            this.lineToggle.SetY(4f);
            AddChild(this.lineToggle);
            this.angleToggle = new ToggleButton(ToolCommand.Value116, ToolCommand.Value22, ToolCommand.Value134, SettingKey.Value58);
            this.angleToggle.AddShortcut(new KeyShortcut(KeyCode.F8, new ShortcutHandler(this.angleSnapShortcut)));
            this.angleToggle.SetTooltip("ROTATION SNAP  [F8]");
            this.angleToggle.SetY(4f);
            AddChild(this.angleToggle);
        }

        /// <summary>
        /// Runs base.Release, then clears the four toggle fields.
        /// </summary>
        public override void Release() {
            base.Release();
            this.gridToggle = null;
            this.pointToggle = null;
            this.lineToggle = null;
            this.angleToggle = null;
        }

        /// <summary>
        /// Sets the height to 40 after base.OnLayout, half of the two-row menus' 82.
        /// </summary>
        protected override void OnLayout(UiElement.ElementBounds bounds, UiElement.ElementBounds otherBounds) {
            base.OnLayout(bounds, otherBounds);
            Height.Actual = 40f;
        }

        /// <summary>
        /// Flips the boolean stored under SettingKey.Value55 by reading and negating it, without
        /// going through the button. If the value is false, one F5 press stores true and a second
        /// stores false again. The other three snap shortcuts do the same for their own keys.
        /// </summary>
        private void gridSnapShortcut(KeyShortcut shortcut) {
            EditorSettings.Instance().SetSetting(SettingKey.Value55, !EditorSettings.Instance().GetSetting<bool>(SettingKey.Value55));
        }

        private void pointSnapShortcut(KeyShortcut shortcut) {
            EditorSettings.Instance().SetSetting(SettingKey.Value56, !EditorSettings.Instance().GetSetting<bool>(SettingKey.Value56));
        }

        private void lineSnapShortcut(KeyShortcut shortcut) {
            EditorSettings.Instance().SetSetting(SettingKey.Value57, !EditorSettings.Instance().GetSetting<bool>(SettingKey.Value57));
        }

        private void angleSnapShortcut(KeyShortcut shortcut) {
            EditorSettings.Instance().SetSetting(SettingKey.Value58, !EditorSettings.Instance().GetSetting<bool>(SettingKey.Value58));
        }
    }
}
