namespace MeshEditor.Dialogs {
    using Core;
    using App.Widgets;
    using System;
    using UnityEngine;

    /// <summary>
    /// Two rows of buttons with a divider between them. The top row holds flip and rotate, and the
    /// bottom row holds the align buttons.
    /// </summary>
    public class TransformMenu : LinearLayout {
        private UvEditorView uvEditor;
        private Button edgeAlignButton;
        private Panel horizontalLine;
        private LinearLayout linearLayoutHorizontalTop;
        private LinearLayout linearLayoutHorizontalBottom;

        public TransformMenu(UvEditorView uvEditorView) : base(false, true) {
            this.uvEditor = uvEditorView;
            this.dZ.eb = UiElement.ElementAlignment.ed;
            this.linearLayoutHorizontalTop = new LinearLayout(true, false, 8);
            // Only this button gets two extra commands. The other buttons in this menu take a
            // single command.
            Button button = new Button(ToolCommand.Value77, ToolCommand.Value28, ToolCommand.Value27);
            button.A(new KeyShortcut(KeyCode.Alpha7, new ShortcutHandler(this.mirrorHorizontalShortcut)));
            button.a("Flip horizontally  [7]");
            button.A(new ButtonClickHandler(this.mirrorHorizontalButtonHandler));
            button.a(4f);
            this.linearLayoutHorizontalTop.A(button);
            Button button2 = new Button(ToolCommand.Value78);
            button2.A(new KeyShortcut(KeyCode.Alpha8, new ShortcutHandler(this.mirrorVerticalShortcut)));
            button2.a("Flip vertically  [8]");
            button2.A(new ButtonClickHandler(this.mirrorVerticalButtonHandler));
            button2.a(4f);
            this.linearLayoutHorizontalTop.A(button2);
            Panel separator = new Panel(ToolCommand.Value35);
            separator.dz.ec = 40f;
            this.linearLayoutHorizontalTop.A(separator);
            Button button3 = new Button(ToolCommand.Value79);
            button3.A(new KeyShortcut(KeyCode.Alpha9, new ShortcutHandler(this.rotateCCWShortcut)));
            button3.a("Rotate -90 around pivot  [9]");
            button3.A(new ButtonClickHandler(this.rotateCCWButtonHandler));
            button3.a(4f);
            this.linearLayoutHorizontalTop.A(button3);
            Button button4 = new Button(ToolCommand.Value80);
            button4.A(new KeyShortcut(KeyCode.Alpha0, new ShortcutHandler(this.rotateCWShortcut)));
            button4.a("Rotate 90 around pivot  [0]");
            button4.A(new ButtonClickHandler(this.rotateCWButtonHandler));
            button4.a(4f);
            this.linearLayoutHorizontalTop.A(button4);
            this.linearLayoutHorizontalBottom = new LinearLayout(true, false, 8);
            Button button5 = new Button(ToolCommand.Value73);
            button5.a("Align vertices vertically");
            button5.A(new ButtonClickHandler(this.alineHorizontalButtonHandler));
            button5.a(4f);
            this.linearLayoutHorizontalBottom.A(button5);
            Button button6 = new Button(ToolCommand.Value75);
            button6.a("Align vertices horizontally");
            button6.A(new ButtonClickHandler(this.alineVerticalButtonHandler));
            button6.a(4f);
            this.linearLayoutHorizontalBottom.A(button6);
            Panel separator2 = new Panel(ToolCommand.Value35);
            separator2.dz.ec = 40f;
            this.linearLayoutHorizontalBottom.A(separator2);
            this.edgeAlignButton = new Button(ToolCommand.Value76);
            this.edgeAlignButton.a("Align element by the edge");
            this.edgeAlignButton.A(new ButtonClickHandler(this.edgeAlignButtonHandler));
            this.edgeAlignButton.a(4f);
            this.linearLayoutHorizontalBottom.A(this.edgeAlignButton);
            A(this.linearLayoutHorizontalTop);
            this.horizontalLine = new Panel(ToolCommand.Value34);
            A(this.horizontalLine);
            A(this.linearLayoutHorizontalBottom);
        }

        public override void Release() {
            base.Release();
            this.uvEditor = null;
            this.edgeAlignButton = null;
            this.linearLayoutHorizontalTop = null;
            this.linearLayoutHorizontalBottom = null;
        }

        protected override void Layout(UiElement.ElementBounds bounds, UiElement.ElementBounds otherBounds) {
            base.Layout(bounds, otherBounds);
            // 82 leaves room for two 40-high rows plus the divider between them. It is reapplied
            // after the base layout, so the base cannot grow or shrink the menu.
            dz.eC = 82f;
            // The edge-align button is enabled only when the edit mode is Value1 and the runner
            // reports exactly 1. Any other edit mode or count turns it off. Because this check
            // runs on every layout pass, the button follows the selection without needing its own
            // event.
            if (EditorSettings.Instance().GetSetting<EditMode>(SettingKey.EditModeSetting) == EditMode.Value1 && CommandRunner.A().I() == 1) {
                this.edgeAlignButton.dX = true;
            } else {
                this.edgeAlignButton.dX = false;
            }
        }

        protected override void ArrangeChildren() {
            base.ArrangeChildren();
            // Both rows are centred inside the menu, and the floor keeps the offset on whole
            // pixels. Worked example: a menu 300 wide with a row 215 wide gives (300 - 215) / 2 =
            // 42.5, which floors to 42.
            this.linearLayoutHorizontalTop.A(Mathf.FloorToInt((this.dZ.eC - this.linearLayoutHorizontalTop.dZ.eC) / 2f));
            this.linearLayoutHorizontalBottom.A(Mathf.FloorToInt((this.dZ.eC - this.linearLayoutHorizontalBottom.dZ.eC) / 2f));
        }

        private void mirrorHorizontalButtonHandler(UiElement sender) {
            // A scale of (-1, 1) flips only the U axis. A null pivot is passed along, and the
            // string names the operation.
            CommandRunner.A().A(new Vector2(-1f, 1f), (Vector2?)null, "horizontal mirror");
            // Every transform handler ends with this call. Edge align is the exception and does
            // not call it.
            CommandRunner.A().d();
        }

        private void mirrorVerticalButtonHandler(UiElement sender) {
            CommandRunner.A().A(new Vector2(1f, -1f), (Vector2?)null, "vertical mirror");
            CommandRunner.A().d();
        }

        private void alineHorizontalButtonHandler(UiElement sender) {
            // The vector (0, 1) goes with the button labelled "vertically", and (1, 0) goes with
            // the button labelled "horizontally". The handler names are the other way round, so go
            // by the vector, not the name.
            CommandRunner.A().b(new Vector2(0f, 1f));
            CommandRunner.A().d();
        }

        private void alineVerticalButtonHandler(UiElement sender) {
            CommandRunner.A().b(new Vector2(1f, 0f));
            CommandRunner.A().d();
        }

        private void rotateCCWButtonHandler(UiElement sender) {
            // 1.57079637 is pi/2 as a float, so each click turns the selection by 90 degrees. The
            // positive angle is the one labelled -90 on the button. The view's AspectScale is
            // passed in, so the rotation can account for a non-square view.
            CommandRunner.A().A(1.57079637f, this.uvEditor.AspectScale);
            CommandRunner.A().d();
        }

        private void rotateCWButtonHandler(UiElement sender) {
            CommandRunner.A().A(-1.57079637f, this.uvEditor.AspectScale);
            CommandRunner.A().d();
        }

        private void edgeAlignButtonHandler(UiElement sender) {
            // Edge align does not call d() afterwards, unlike the other transform actions.
            CommandRunner.A().B(this.uvEditor.AspectScale);
        }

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
    /// Selection commands in two rows. The top row grows, shrinks and inverts the selection. The
    /// bottom row converts the selection's element type and frames it.
    /// </summary>
    public class SelectionMenu : LinearLayout {
        private UvEditorView uvEditor;
        private LinearLayout linearLayoutHorizontalTop;
        private LinearLayout linearLayoutHorizontalBottom;

        public SelectionMenu(UvEditorView uvEditorView) : base(false, true, 0) {
            this.uvEditor = uvEditorView;
            this.dZ.eb = UiElement.ElementAlignment.ed;
            this.linearLayoutHorizontalTop = new LinearLayout(true, false, 8);
            Button button = new Button(ToolCommand.Value95);
            // Two keys are bound to each action so it works from both the numpad and the main
            // keyboard: KeypadPlus or '=' to expand, and KeypadMinus or '-' to shrink.
            button.A(new KeyShortcut(KeyCode.KeypadPlus, new ShortcutHandler(this.expandSelectionKeyShortcut)));
            button.A(new KeyShortcut(KeyCode.Equals, new ShortcutHandler(this.expandSelectionKeyShortcut)));
            button.a("EXPAND SElECTION  [+]");
            button.A(new ButtonClickHandler(this.expandSelectionButtonHandler));
            button.a(4f);
            this.linearLayoutHorizontalTop.A(button);
            Button button2 = new Button(ToolCommand.Value101);
            // The extra flags make this a Shift combination. Plain 1 to 4 stay free for the
            // edit-mode toggles in ElementModePanel.
            button2.A(new KeyShortcut(KeyCode.Alpha4, new ShortcutHandler(this.selectToObjectKeyShortcut), false, true));
            button2.a("EXPAND SELECTION TO ELEMENT  [SHIFT+4]");
            button2.A(new ButtonClickHandler(this.selectionToObjectHandler));
            button2.a(4f);
            this.linearLayoutHorizontalTop.A(button2);
            Button button3 = new Button(ToolCommand.Value98);
            button3.A(new KeyShortcut(KeyCode.KeypadMinus, new ShortcutHandler(this.shrinkSelectionKeyShortcut)));
            button3.A(new KeyShortcut(KeyCode.Minus, new ShortcutHandler(this.shrinkSelectionKeyShortcut)));
            button3.a("SHRINK SElECTION  [-]");
            button3.A(new ButtonClickHandler(this.shrinkSelectionButtonHandler));
            button3.a(4f);
            this.linearLayoutHorizontalTop.A(button3);
            Panel separator = new Panel(ToolCommand.Value35);
            separator.dz.ec = 40f;
            this.linearLayoutHorizontalTop.A(separator);
            Button button4 = new Button(ToolCommand.Value96);
            button4.A(new KeyShortcut(KeyCode.I, new ShortcutHandler(this.invertSelectionKeyShortcut)));
            button4.a("INVERT SELECTION  [I]");
            button4.A(new ButtonClickHandler(this.invertSelectionButtonHandler));
            button4.a(4f);
            this.linearLayoutHorizontalTop.A(button4);
            this.linearLayoutHorizontalBottom = new LinearLayout(true, false, 8);
            Button button5 = new Button(ToolCommand.Value102);
            button5.A(new KeyShortcut(KeyCode.Alpha1, new ShortcutHandler(this.convertToPointKeyShortcut), false, true));
            button5.a("CONVERT SELECTION TO VERTICES  [SHIFT+1]");
            button5.A(new ButtonClickHandler(this.selectionToPointHandler));
            button5.a(4f);
            this.linearLayoutHorizontalBottom.A(button5);
            Button button6 = new Button(ToolCommand.Value100);
            button6.A(new KeyShortcut(KeyCode.Alpha2, new ShortcutHandler(this.convertToLineKeyShortcut), false, true));
            button6.a("CONVERT SELECTION TO EDGES  [SHIFT+2]");
            button6.A(new ButtonClickHandler(this.selectionToLineHandler));
            button6.a(4f);
            this.linearLayoutHorizontalBottom.A(button6);
            Button button7 = new Button(ToolCommand.Value103);
            button7.A(new KeyShortcut(KeyCode.Alpha3, new ShortcutHandler(this.convertToTriangleKeyShortcut), false, true));
            button7.a("CONVERT SELECTION TO POLYGONS  [SHIFT+3]");
            button7.A(new ButtonClickHandler(this.selectionToTriangleHandler));
            button7.a(4f);
            this.linearLayoutHorizontalBottom.A(button7);
            Panel separator2 = new Panel(ToolCommand.Value35);
            separator2.dz.ec = 40f;
            this.linearLayoutHorizontalBottom.A(separator2);
            Button button8 = new Button(ToolCommand.Value104);
            button8.A(new KeyShortcut(KeyCode.V, new ShortcutHandler(this.viewSelectionKeyShortcut)));
            button8.a("ZOOM TO SELECTION  [V]");
            button8.A(new ButtonClickHandler(this.viewSelectionButtonHandler));
            button8.a(4f);
            this.linearLayoutHorizontalBottom.A(button8);
            A(this.linearLayoutHorizontalTop);
            Panel separator3 = new Panel(ToolCommand.Value34);
            A(separator3);
            A(this.linearLayoutHorizontalBottom);
        }

        public override void Release() {
            base.Release();
            this.uvEditor = null;
            this.linearLayoutHorizontalTop = null;
            this.linearLayoutHorizontalBottom = null;
        }

        protected override void Layout(UiElement.ElementBounds bounds, UiElement.ElementBounds otherBounds) {
            base.Layout(bounds, otherBounds);
            // The height is fixed at 82, as in TransformMenu, to fit the two rows and the divider.
            dz.eC = 82f;
        }

        protected override void ArrangeChildren() {
            base.ArrangeChildren();
            this.linearLayoutHorizontalTop.A(Mathf.FloorToInt((this.dZ.eC - this.linearLayoutHorizontalTop.dZ.eC) / 2f));
            this.linearLayoutHorizontalBottom.A(Mathf.FloorToInt((this.dZ.eC - this.linearLayoutHorizontalBottom.dZ.eC) / 2f));
        }

        private void selectionToPointHandler(UiElement sender) {
            // The previous mode has to be read before the setting is overwritten, because the
            // runner is given both the old mode and the new one to convert the selection.
            EditMode previousMode = EditorSettings.Instance().GetSetting<EditMode>(SettingKey.EditModeSetting);
            EditorSettings.Instance().SetSetting(SettingKey.EditModeSetting, EditMode.Value0);
            // The setting is written before the runner is called, so the runner already sees the
            // new mode while it converts.
            CommandRunner.A().A(previousMode, EditMode.Value0);
        }

        private void selectionToLineHandler(UiElement sender) {
            EditMode previousMode = EditorSettings.Instance().GetSetting<EditMode>(SettingKey.EditModeSetting);
            EditorSettings.Instance().SetSetting(SettingKey.EditModeSetting, EditMode.Value1);
            CommandRunner.A().A(previousMode, EditMode.Value1);
        }

        private void selectionToTriangleHandler(UiElement sender) {
            EditMode previousMode = EditorSettings.Instance().GetSetting<EditMode>(SettingKey.EditModeSetting);
            // Polygon conversion uses EditMode.Locked, the same value ElementModePanel uses for
            // polygon mode.
            EditorSettings.Instance().SetSetting(SettingKey.EditModeSetting, EditMode.Locked);
            CommandRunner.A().A(previousMode, EditMode.Locked);
        }

        private void selectionToObjectHandler(UiElement sender) {
            CommandRunner.A().ik();
        }

        private void invertSelectionButtonHandler(UiElement sender) {
            CommandRunner.A().l();
        }

        private void expandSelectionButtonHandler(UiElement sender) {
            CommandRunner.A().m();
        }

        private void shrinkSelectionButtonHandler(UiElement sender) {
            CommandRunner.A().N();
        }

        private void viewSelectionButtonHandler(UiElement sender) {
            this.uvEditor.FrameSelection();
        }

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
    /// One row of four snap toggles, each bound to its own setting key. The F5 to F8 shortcuts flip
    /// the setting directly, and the toggles are not touched.
    /// </summary>
    public class SnapMenu : LinearLayout {
        private ToggleButton gridToggle;
        private ToggleButton pointToggle;
        private ToggleButton lineToggle;
        private ToggleButton angleToggle;

        public SnapMenu() : base(true, false, 8, true) {
            this.gridToggle = new ToggleButton(ToolCommand.Value117, ToolCommand.Value22, ToolCommand.Value134, SettingKey.Value55);
            this.gridToggle.A(new KeyShortcut(KeyCode.F5, new ShortcutHandler(this.gridSnapShortcut)));
            this.gridToggle.a("GRID SNAP  [F5]");
            this.gridToggle.a(4f);
            A(this.gridToggle);
            this.pointToggle = new ToggleButton(ToolCommand.Value119, ToolCommand.Value22, ToolCommand.Value134, SettingKey.Value56);
            this.pointToggle.A(new KeyShortcut(KeyCode.F6, new ShortcutHandler(this.pointSnapShortcut)));
            this.pointToggle.a("VERTEX SNAP  [F6]");
            this.pointToggle.a(4f);
            A(this.pointToggle);
            this.lineToggle = new ToggleButton(ToolCommand.Value118, ToolCommand.Value22, ToolCommand.Value134, SettingKey.Value57);
            this.lineToggle.A(new KeyShortcut(KeyCode.F7, new ShortcutHandler(this.lineSnapShortcut)));
            this.lineToggle.a("EDGE SNAP  [F7]");
            this.lineToggle.a(4f);
            A(this.lineToggle);
            this.angleToggle = new ToggleButton(ToolCommand.Value116, ToolCommand.Value22, ToolCommand.Value134, SettingKey.Value58);
            this.angleToggle.A(new KeyShortcut(KeyCode.F8, new ShortcutHandler(this.angleSnapShortcut)));
            this.angleToggle.a("ROTATION SNAP  [F8]");
            this.angleToggle.a(4f);
            A(this.angleToggle);
        }

        public override void Release() {
            base.Release();
            this.gridToggle = null;
            this.pointToggle = null;
            this.lineToggle = null;
            this.angleToggle = null;
        }

        protected override void Layout(UiElement.ElementBounds bounds, UiElement.ElementBounds otherBounds) {
            base.Layout(bounds, otherBounds);
            dz.eC = 40f;
        }

        private void gridSnapShortcut(KeyShortcut shortcut) {
            // This is a read-negate-write on the bool setting, so each key press flips the value
            // once. Settings 56 to 58 work the same way.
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
