/*
 * Builds a row of three icon buttons, each of which constructs a dialog when clicked or when F, N
 * or U is pressed. The menu pins its height to 40 after base layout.
 */
namespace MeshEditor.Dialogs {
    using Core;
    using App.Widgets;
    using UnityEngine;

    /// <summary>
    /// The shortcuts reuse the click handlers with a null sender, which the handlers never read.
    /// </summary>
    public class MappingMenu : LinearLayout {
        public MappingMenu() : base(true, false, 16, true) {
            IconButton button = new IconButton(ToolCommand.Value46);
            button.AddShortcut(new KeyShortcut(KeyCode.F, new ShortcutHandler(this.flattenMappingShortcut)));
            button.SetTooltip("Flatten mapping  [F]");
            button.AddClickHandler(new ButtonClickHandler(this.flattenMappingButtonHandler));
            button.SetY(4f);
            this.AddChild(button);
            IconButton button2 = new IconButton(ToolCommand.Value47);
            button2.AddShortcut(new KeyShortcut(KeyCode.N, new ShortcutHandler(this.normalMappingShortcut)));
            button2.SetTooltip("Normal mapping  [N]");
            button2.AddClickHandler(new ButtonClickHandler(this.normalMappingButtonHandler));
            button2.SetY(4f);
            this.AddChild(button2);
            IconButton button3 = new IconButton(ToolCommand.Value50);
            button3.AddShortcut(new KeyShortcut(KeyCode.U, new ShortcutHandler(this.unwrapMappingShortcut)));
            button3.SetTooltip("Unfold mapping  [U]");
            button3.AddClickHandler(new ButtonClickHandler(this.unwrapMappingButtonHandler));
            button3.SetY(4f);
            this.AddChild(button3);
        }

        /// <summary>
        /// The height is set after the base pass, so 40 wins over whatever base.OnLayout computed.
        /// </summary>
        protected override void OnLayout(UiElement.ElementBounds bounds, UiElement.ElementBounds otherBounds) {
            base.OnLayout(bounds, otherBounds);
            Height.Actual = 40f;
        }

        /// <summary>
        /// Each handler constructs its dialog and keeps no reference to it, so this menu never
        /// holds or releases the dialogs it opens.
        /// </summary>
        private void flattenMappingButtonHandler(UiElement sender) {
            new AngleThresholdDialog();
        }

        private void normalMappingButtonHandler(UiElement sender) {
            new UnwrapPackingDialog();
        }

        private void unwrapMappingButtonHandler(UiElement sender) {
            new StitchNormalizeDialog();
        }

        private void unwrapMappingShortcut(KeyShortcut shortcut) {
            this.unwrapMappingButtonHandler(null);
        }

        private void normalMappingShortcut(KeyShortcut shortcut) {
            this.normalMappingButtonHandler(null);
        }

        private void flattenMappingShortcut(KeyShortcut shortcut) {
            this.flattenMappingButtonHandler(null);
        }
    }
}
