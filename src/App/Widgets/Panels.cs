/*
 * Builds three toolbar strips for the editor: view options, transform tools with a pivot selector,
 * and element edit modes. Each constructor creates its widgets in order and places each one at the
 * previous widget's x plus its width, so construction order is also left-to-right order. Widgets
 * are bound to SettingKey values held by the EditorSettings singleton. Keyboard shortcuts do one
 * of three things: write that setting directly, flip a toggle's selected state, or pass a mode to
 * the CommandRunner singleton. Each Release calls base.Release before dropping the panel's own
 * field references.
 */
namespace App.Widgets {
    using Core;

    /// <summary>
    /// A horizontal strip of options. Each widget is placed just right of the one before it, at
    /// that widget's x plus its width.
    /// </summary>
    public class ViewOptionsPanel : UiElement {
        /// <summary>
        /// These widgets are kept as fields because the shortcut and click handlers below read or
        /// change them after construction. Separators stay local because nothing touches them
        /// later.
        /// </summary>
        private UVChannelPanel uvToggleDropDown;
        private TexturePicker textureToggle;
        private ToggleButton lockObjectToggle;
        private ToggleButton lockSelectionToggle;
        private CheckBoxToggle menuToggleCheckBox;

        /// <summary>
        /// Every x in this strip is computed here, once, from the previous widget's position and
        /// width. Inserting or reordering a widget therefore means rewiring the SetX of the widget
        /// that follows it. Separators built from ToolCommand.Value33 get Alpha 0.3 between
        /// neighbouring controls, except the first one. The Value122 separator keeps its default
        /// alpha.
        /// </summary>
        public ViewOptionsPanel() {
            // The first separator gets no SetX, so it keeps whatever x a new Panel starts with.
            // The whole chain of positions is built from there.
            Panel separator = new Panel(ToolCommand.Value33);
            this.AddChild(separator);
            this.lockSelectionToggle = new ToggleButton(ToolCommand.Value97, SettingKey.SelectionLockSetting);
            // Plain L toggles selection lock. The handler flips the button's selected state rather
            // than writing the setting itself.
            this.lockSelectionToggle.AddShortcut(new KeyShortcut(UnityEngine.KeyCode.L, new ShortcutHandler(this.lockSelectionShortcutHandler)));
            this.lockSelectionToggle.SetTooltip("LOCK SELECTION  [L]");
            // For example, if the separator sits at x 0 and is 8 wide, the toggle lands at 8. If
            // the toggle is 32 wide, separator2 then lands at 40.
            this.lockSelectionToggle.SetX(separator.GetX() + separator.Width.Size);
            AddChild(this.lockSelectionToggle);
            Panel separator2 = new Panel(ToolCommand.Value33);
            separator2.Alpha = 0.3f;
            separator2.SetX(this.lockSelectionToggle.GetX() + this.lockSelectionToggle.Width.Size);
            AddChild(separator2);
            this.lockObjectToggle = new ToggleButton(ToolCommand.Value62, SettingKey.Value17);
            // Both lock toggles bind KeyCode.L. Only this one passes an extra true argument,
            // matching the CTRL+L named in its tooltip.
            this.lockObjectToggle.AddShortcut(new KeyShortcut(UnityEngine.KeyCode.L, new ShortcutHandler(this.lineObjectShortcutHandler), true));
            this.lockObjectToggle.SetX(separator2.GetX() + separator2.Width.Size);
            this.lockObjectToggle.SetTooltip("LOCK SELECTED OBJECT  [CTRL+L]");
            AddChild(this.lockObjectToggle);
            Panel separator3 = new Panel(ToolCommand.Value122);
            separator3.SetX(this.lockObjectToggle.GetX() + this.lockObjectToggle.Width.Size);
            AddChild(separator3);
            // The UV channel selector receives four ToolCommand values, Value140 to Value143, and
            // stores its choice under SettingKey.Value14.
            this.uvToggleDropDown = new UVChannelPanel(new ToolCommand[]{ToolCommand.Value140, ToolCommand.Value141, ToolCommand.Value142, ToolCommand.Value143}, SettingKey.Value14);
            this.uvToggleDropDown.SetX(separator3.GetX() + separator3.Width.Size);
            this.uvToggleDropDown.SetTooltip("UV CHANNEL SELECTION");
            AddChild(this.uvToggleDropDown);
            Panel separator4 = new Panel(ToolCommand.Value33);
            separator4.Alpha = 0.3f;
            separator4.SetX(this.uvToggleDropDown.GetX() + this.uvToggleDropDown.Width.Size);
            AddChild(separator4);
            this.textureToggle = new TexturePicker(ToolCommand.Value132);
            this.textureToggle.SetX(separator4.GetX() + separator4.Width.Size);
            this.textureToggle.SetTooltip("TEXTURE SELECTION");
            AddChild(this.textureToggle);
            Panel separator5 = new Panel(ToolCommand.Value33);
            separator5.SetX(this.textureToggle.GetX() + this.textureToggle.Width.Size);
            separator5.Alpha = 0.3f;
            AddChild(separator5);
            // The sidebar checkbox is bound to SettingKey.Value7, which menuToggleButtonHandler
            // reads back on every click.
            this.menuToggleCheckBox = new CheckBoxToggle(ToolCommand.Value51, ToolCommand.Value52, ToolCommand.Value136, SettingKey.Value7);
            this.menuToggleCheckBox.AddClickHandler(new ButtonClickHandler(this.menuToggleButtonHandler));
            this.menuToggleCheckBox.SetX(separator5.GetX() + separator5.Width.Size);
            this.menuToggleCheckBox.SetTooltip("SIDEBAR VISIBILITY SWITCH");
            AddChild(this.menuToggleCheckBox);
            // The panel's own width ends at the right of its last child, so it fits the whole
            // strip.
            this.Width.Size = this.menuToggleCheckBox.GetX() + this.menuToggleCheckBox.Width.Size;
        }

        /// <summary>
        /// Runs base.Release first, then clears all five widget fields. Any handler that
        /// dereferences these fields must not run after this.
        /// </summary>
        public override void Release() {
            base.Release();
            this.lockObjectToggle = null;
            this.lockSelectionToggle = null;
            this.uvToggleDropDown = null;
            this.textureToggle = null;
            this.menuToggleCheckBox = null;
        }

        /// <summary>
        /// Reads SettingKey.Value7, the checkbox's own setting, twice. When it is false and a
        /// DialogWindow is open, that window is closed and the tooltip becomes OPEN SIDE PANEL.
        /// When it is true, any open window is left alone and the tooltip becomes HIDE SIDE PANEL.
        /// The sender argument is not used.
        /// </summary>
        private void menuToggleButtonHandler(UiElement sender) {
            // DialogWindow.Current is checked for null first, so Close is only called when a
            // dialog exists.
            if (DialogWindow.Current != null && !EditorSettings.Instance().GetSetting<bool>(SettingKey.Value7)) {
                DialogWindow.Current.Close();
            }
            this.menuToggleCheckBox.SetTooltip(((!EditorSettings.Instance().GetSetting<bool>(SettingKey.Value7)) ? "OPEN" : "HIDE") + " SIDE PANEL");
        }

        /// <summary>
        /// Flips the object-lock toggle's selected state, so repeated presses of its shortcut
        /// alternate it between on and off.
        /// </summary>
        private void lineObjectShortcutHandler(KeyShortcut shortcut) {
            this.lockObjectToggle.SetSelected(!this.lockObjectToggle.IsSelected());
        }

        /// <summary>
        /// Same pattern for selection lock: the shortcut inverts IsSelected on the button instead
        /// of touching EditorSettings.
        /// </summary>
        private void lockSelectionShortcutHandler(KeyShortcut shortcut) {
            this.lockSelectionToggle.SetSelected(!this.lockSelectionToggle.IsSelected());
        }
    }

    /// <summary>
    /// A row of radio buttons for the transform tools, all sharing SettingKey.Value10
    /// with indexes 0 to 3, followed by the pivot selector.
    /// </summary>
    public class TransformModePanel : UiElement {
        /// <summary>
        /// The four radio buttons share SettingKey.Value10 and carry indexes 0, 1, 2 and 3 in move,
        /// rotate, scale, freeform order. The shortcut handlers below write ViewKind.Value0 to
        /// Value3 under the same key, in the same order.
        /// </summary>
        private RadioButton moveTypeToggle;
        private RadioButton rotateTypeToggle;
        private RadioButton scaleTypeToggle;
        private RadioButton transformTypeToggle;
        /// <summary>
        /// The Value122 gap between the radio group and the pivot selector. The selector's x is
        /// read from it.
        /// </summary>
        private Panel space;
        private PivotPointSelector pivotPointToggle;

        public TransformModePanel() {
            this.moveTypeToggle = new RadioButton(ToolCommand.Value55, 0, SettingKey.Value10);
            this.moveTypeToggle.AddShortcut(new KeyShortcut(UnityEngine.KeyCode.Q, new ShortcutHandler(this.moveTypeShortcutHandler)));
            // Only the move button gets an explicit position, (0, 0). Every later widget is
            // chained off it, so this strip starts at x 0.
            this.moveTypeToggle.SetPosition(0f, 0f);
            this.moveTypeToggle.SetTooltip("MOVE MODE  [Q]");
            AddChild(this.moveTypeToggle);
            Panel separator = new Panel(ToolCommand.Value33);
            separator.Alpha = 0.3f;
            separator.SetX(this.moveTypeToggle.GetX() + this.moveTypeToggle.Width.Size);
            AddChild(separator);
            this.rotateTypeToggle = new RadioButton(ToolCommand.Value90, 1, SettingKey.Value10);
            this.rotateTypeToggle.AddShortcut(new KeyShortcut(UnityEngine.KeyCode.W, new ShortcutHandler(this.rotateTypeShortcutHandler)));
            this.rotateTypeToggle.SetX(separator.GetX() + separator.Width.Size);
            this.rotateTypeToggle.SetTooltip("ROTATE MODE  [W]");
            AddChild(this.rotateTypeToggle);
            Panel separator2 = new Panel(ToolCommand.Value33);
            separator2.Alpha = 0.3f;
            separator2.SetX(this.rotateTypeToggle.GetX() + this.rotateTypeToggle.Width.Size);
            AddChild(separator2);
            this.scaleTypeToggle = new RadioButton(ToolCommand.Value91, 2, SettingKey.Value10);
            this.scaleTypeToggle.AddShortcut(new KeyShortcut(UnityEngine.KeyCode.E, new ShortcutHandler(this.scaleTypeShortcutHandler)));
            this.scaleTypeToggle.SetX(separator2.GetX() + separator2.Width.Size);
            this.scaleTypeToggle.SetTooltip("SCALE MODE  [E]");
            AddChild(this.scaleTypeToggle);
            Panel separator3 = new Panel(ToolCommand.Value33);
            separator3.Alpha = 0.3f;
            separator3.SetX(this.scaleTypeToggle.GetX() + this.scaleTypeToggle.Width.Size);
            AddChild(separator3);
            this.transformTypeToggle = new RadioButton(ToolCommand.Value135, 3, SettingKey.Value10);
            this.transformTypeToggle.AddShortcut(new KeyShortcut(UnityEngine.KeyCode.R, new ShortcutHandler(this.transformTypeShortcutHandler)));
            this.transformTypeToggle.SetX(separator3.GetX() + separator3.Width.Size);
            this.transformTypeToggle.SetTooltip("FREEFORM MODE  [R]");
            AddChild(this.transformTypeToggle);
            this.space = new Panel(ToolCommand.Value122);
            this.space.SetX(this.transformTypeToggle.GetX() + this.transformTypeToggle.Width.Size);
            AddChild(this.space);
            // The pivot selector takes three ToolCommand values and stores its choice under
            // SettingKey.Value11. Its change handler forwards the current pivot to CommandRunner.
            this.pivotPointToggle = new PivotPointSelector(ToolCommand.Value68, ToolCommand.Value67, ToolCommand.Value66, SettingKey.Value11);
            this.pivotPointToggle.AddPivotChangeHandler(new ButtonClickHandler(this.pivotPointToggleHandler));
            // All nine numpad keys register the same handler, which tells them apart by
            // shortcut.Key.
            this.pivotPointToggle.AddShortcut(new KeyShortcut(UnityEngine.KeyCode.Keypad1, new ShortcutHandler(this.pivotPointShortcutHandler)));
            this.pivotPointToggle.AddShortcut(new KeyShortcut(UnityEngine.KeyCode.Keypad2, new ShortcutHandler(this.pivotPointShortcutHandler)));
            this.pivotPointToggle.AddShortcut(new KeyShortcut(UnityEngine.KeyCode.Keypad3, new ShortcutHandler(this.pivotPointShortcutHandler)));
            this.pivotPointToggle.AddShortcut(new KeyShortcut(UnityEngine.KeyCode.Keypad4, new ShortcutHandler(this.pivotPointShortcutHandler)));
            this.pivotPointToggle.AddShortcut(new KeyShortcut(UnityEngine.KeyCode.Keypad5, new ShortcutHandler(this.pivotPointShortcutHandler)));
            this.pivotPointToggle.AddShortcut(new KeyShortcut(UnityEngine.KeyCode.Keypad6, new ShortcutHandler(this.pivotPointShortcutHandler)));
            this.pivotPointToggle.AddShortcut(new KeyShortcut(UnityEngine.KeyCode.Keypad7, new ShortcutHandler(this.pivotPointShortcutHandler)));
            this.pivotPointToggle.AddShortcut(new KeyShortcut(UnityEngine.KeyCode.Keypad8, new ShortcutHandler(this.pivotPointShortcutHandler)));
            this.pivotPointToggle.AddShortcut(new KeyShortcut(UnityEngine.KeyCode.Keypad9, new ShortcutHandler(this.pivotPointShortcutHandler)));
            // Placed after the Value122 gap rather than after a 0.3 alpha separator, so the pivot
            // selector stands apart from the radio group.
            this.pivotPointToggle.SetX(this.space.GetX() + this.space.Width.Size);
            this.pivotPointToggle.SetTooltip("PIVOT POINT POSITION  [NUMPAD]");
            AddChild(this.pivotPointToggle);
            Panel separator4 = new Panel(ToolCommand.Value33);
            separator4.SetX(this.pivotPointToggle.GetX() + this.pivotPointToggle.Width.Size);
            AddChild(separator4);
        }

        /// <summary>
        /// Runs base.Release before dropping field references, as the other panels do.
        /// </summary>
        public override void Release() {
            base.Release();
            this.moveTypeToggle = null;
            this.rotateTypeToggle = null;
            this.scaleTypeToggle = null;
            this.space = null;
            this.pivotPointToggle = null;
        }

        /// <summary>
        /// Registered through AddPivotChangeHandler. It sends the selector's GetPivotPoint value to
        /// CommandRunner.Instance().A and ignores the sender.
        /// </summary>
        private void pivotPointToggleHandler(UiElement sender) {
            CommandRunner.Instance().A(this.pivotPointToggle.GetPivotPoint());
        }

        /// <summary>
        /// These four shortcut handlers write SettingKey.Value10 directly instead of going through
        /// CommandRunner, unlike the element-mode shortcuts further down.
        /// </summary>
        private void moveTypeShortcutHandler(KeyShortcut shortcut) {
            EditorSettings.Instance().SetSetting(SettingKey.Value10, ViewKind.Value0);
        }

        private void rotateTypeShortcutHandler(KeyShortcut shortcut) {
            EditorSettings.Instance().SetSetting(SettingKey.Value10, ViewKind.Value1);
        }

        private void scaleTypeShortcutHandler(KeyShortcut shortcut) {
            EditorSettings.Instance().SetSetting(SettingKey.Value10, ViewKind.Value2);
        }

        private void transformTypeShortcutHandler(KeyShortcut shortcut) {
            EditorSettings.Instance().SetSetting(SettingKey.Value10, ViewKind.Value3);
        }

        /// <summary>
        /// Maps the numpad as a 3×3 grid, reading the top row first. Keypad7, 8 and 9 give Flag1,
        /// Flag2 and Flag4. Keypad4, 5 and 6 give Flag8, Flag16 and Flag32. Keypad1, 2 and 3 give
        /// Flag64, Flag128 and Flag256. Each key therefore sets exactly one bit, doubling left to
        /// right and then downward. Any other key matches no case and changes nothing.
        /// </summary>
        private void pivotPointShortcutHandler(KeyShortcut shortcut) {
            switch (shortcut.Key) {
            case UnityEngine.KeyCode.Keypad1:
                this.pivotPointToggle.SetPivotPoint(ModifierFlags.Flag64);
                break;
            case UnityEngine.KeyCode.Keypad2:
                this.pivotPointToggle.SetPivotPoint(ModifierFlags.Flag128);
                break;
            case UnityEngine.KeyCode.Keypad3:
                this.pivotPointToggle.SetPivotPoint(ModifierFlags.Flag256);
                break;
            case UnityEngine.KeyCode.Keypad4:
                this.pivotPointToggle.SetPivotPoint(ModifierFlags.Flag8);
                break;
            case UnityEngine.KeyCode.Keypad5:
                this.pivotPointToggle.SetPivotPoint(ModifierFlags.Flag16);
                break;
            case UnityEngine.KeyCode.Keypad6:
                this.pivotPointToggle.SetPivotPoint(ModifierFlags.Flag32);
                break;
            case UnityEngine.KeyCode.Keypad7:
                this.pivotPointToggle.SetPivotPoint(ModifierFlags.Flag1);
                break;
            case UnityEngine.KeyCode.Keypad8:
                this.pivotPointToggle.SetPivotPoint(ModifierFlags.Flag2);
                break;
            case UnityEngine.KeyCode.Keypad9:
                this.pivotPointToggle.SetPivotPoint(ModifierFlags.Flag4);
                break;
            }
        }
    }

    /// <summary>
    /// A strip of three edit-mode radio buttons sharing SettingKey.EditModeSetting at indexes 0, 1
    /// and 2, followed by a gap and a toggle bound to SettingKey.ThroughSelectSetting. A mode
    /// change by click or by digit key goes to CommandRunner.Instance().A.
    /// </summary>
    public class ElementModePanel : UiElement {
        private Panel space;
        private RadioButton pointTypeToggle;
        private RadioButton lineTypeToggle;
        private RadioButton triangleTypeToggle;
        /// <summary>
        /// This toggle is the only widget here that a shortcut flips by selected state. The three
        /// radio buttons route their shortcuts to CommandRunner.
        /// </summary>
        private ToggleButton selectObjectToggle;

        public ElementModePanel() {
            Panel separator = new Panel(ToolCommand.Value33);
            AddChild(separator);
            // These radio buttons pass a fourth argument, false, which the transform-mode radios
            // omit. Each also gets a click handler that sends its mode to CommandRunner.
            this.pointTypeToggle = new RadioButton(ToolCommand.Value69, 0, SettingKey.EditModeSetting, false);
            this.pointTypeToggle.AddClickHandler(new ButtonClickHandler(this.pointTypeHandler));
            this.pointTypeToggle.AddShortcut(new KeyShortcut(UnityEngine.KeyCode.Alpha1, new ShortcutHandler(this.pointTypeShortcutHandler)));
            this.pointTypeToggle.SetX(separator.GetX() + separator.Width.Size);
            this.pointTypeToggle.SetTooltip("VERTEX EDIT MODE  [1]");
            AddChild(this.pointTypeToggle);
            Panel separator2 = new Panel(ToolCommand.Value33);
            separator2.SetX(this.pointTypeToggle.GetX() + this.pointTypeToggle.Width.Size);
            separator2.Alpha = 0.3f;
            AddChild(separator2);
            this.lineTypeToggle = new RadioButton(ToolCommand.Value45, 1, SettingKey.EditModeSetting, false);
            this.lineTypeToggle.AddClickHandler(new ButtonClickHandler(this.lineTypeHandler));
            this.lineTypeToggle.AddShortcut(new KeyShortcut(UnityEngine.KeyCode.Alpha2, new ShortcutHandler(this.lineTypeShortcutHandler)));
            this.lineTypeToggle.SetX(separator2.GetX() + separator2.Width.Size);
            this.lineTypeToggle.SetTooltip("EDGE EDIT MODE  [2]");
            AddChild(this.lineTypeToggle);
            Panel separator3 = new Panel(ToolCommand.Value33);
            separator3.SetX(this.lineTypeToggle.GetX() + this.lineTypeToggle.Width.Size);
            separator3.Alpha = 0.3f;
            AddChild(separator3);
            // Index 2 pairs with EditMode.Locked in triangleTypeHandler, not with a Value2 member.
            this.triangleTypeToggle = new RadioButton(ToolCommand.Value137, 2, SettingKey.EditModeSetting, false);
            this.triangleTypeToggle.AddClickHandler(new ButtonClickHandler(this.triangleTypeHandler));
            this.triangleTypeToggle.AddShortcut(new KeyShortcut(UnityEngine.KeyCode.Alpha3, new ShortcutHandler(this.triangleTypeShortcutHandler)));
            this.triangleTypeToggle.SetX(separator3.GetX() + separator3.Width.Size);
            this.triangleTypeToggle.SetTooltip("POLYGON EDIT MODE  [3]");
            AddChild(this.triangleTypeToggle);
            this.space = new Panel(ToolCommand.Value122);
            this.space.SetX(this.triangleTypeToggle.GetX() + this.triangleTypeToggle.Width.Size);
            AddChild(this.space);
            // Plain digit 4 flips this toggle. SelectionMenu binds Alpha4 with extra (false, true)
            // arguments to a different action.
            this.selectObjectToggle = new ToggleButton(ToolCommand.Value63, SettingKey.ThroughSelectSetting);
            this.selectObjectToggle.AddShortcut(new KeyShortcut(UnityEngine.KeyCode.Alpha4, new ShortcutHandler(this.selectObjectShortcutHandler)));
            this.selectObjectToggle.SetX(this.space.GetX() + this.space.Width.Size);
            this.selectObjectToggle.SetTooltip("ELEMENT SELECTION TOGGLE  [4]");
            AddChild(this.selectObjectToggle);
            Panel separator4 = new Panel(ToolCommand.Value33);
            separator4.SetX(this.selectObjectToggle.GetX() + this.selectObjectToggle.Width.Size);
            AddChild(separator4);
        }

        /// <summary>
        /// Runs base.Release first, then clears all five fields.
        /// </summary>
        public override void Release() {
            base.Release();
            this.pointTypeToggle = null;
            this.lineTypeToggle = null;
            this.triangleTypeToggle = null;
            this.space = null;
            this.selectObjectToggle = null;
        }

        /// <summary>
        /// Each click handler and its shortcut twin below make the identical call, so changing one
        /// means changing the other.
        /// </summary>
        private void pointTypeHandler(UiElement sender) {
            CommandRunner.Instance().A(EditMode.Value0);
        }

        private void lineTypeHandler(UiElement sender) {
            CommandRunner.Instance().A(EditMode.Value1);
        }

        private void triangleTypeHandler(UiElement sender) {
            CommandRunner.Instance().A(EditMode.Locked);
        }

        /// <summary>
        /// The shortcut calls CommandRunner directly rather than going through the radio button's
        /// click handler.
        /// </summary>
        private void pointTypeShortcutHandler(KeyShortcut shortcut) {
            CommandRunner.Instance().A(EditMode.Value0);
        }

        private void lineTypeShortcutHandler(KeyShortcut shortcut) {
            CommandRunner.Instance().A(EditMode.Value1);
        }

        private void triangleTypeShortcutHandler(KeyShortcut shortcut) {
            CommandRunner.Instance().A(EditMode.Locked);
        }

        /// <summary>
        /// Inverts the toggle's selected state, so each press of 4 switches it on or off.
        /// </summary>
        private void selectObjectShortcutHandler(KeyShortcut shortcut) {
            this.selectObjectToggle.SetSelected(!this.selectObjectToggle.IsSelected());
        }
    }
}
