/*
 * Builds the small tool dialogs of the mesh editor. Each one places its widgets by hand inside
 * ContentPanel and then sets ContentPanel's height to the bottom of its last button. Number fields
 * write their value into EditorSettings on every change, and toggles and radio buttons are bound
 * to setting keys. Confirming a dialog therefore mostly just calls the matching CommandRunner
 * operation with no arguments. ForceSimulationDialog is different: it stays open and swaps a start
 * and a stop button that share one position, and OnLayout shows start again once CommandRunner
 * reports the simulation has ended.
 */
using System.Collections.Generic;
using UvEditing;
using Core;
using App.Widgets;
using UnityEngine;

namespace MeshEditor.Dialogs
{
	/// <summary>
	/// Dialog that edits an angle value and a normalize flag in the settings, then closes and runs
	/// ApplyAngleThreshold when OK is clicked.
	/// </summary>
	public class AngleThresholdDialog : DialogWindow
	{
		public AngleThresholdDialog() : base(ToolCommand.Value40, 190, 216)
		{
			RadioButton header_label_position = new RadioButton(ToolCommand.Value39, ToolCommand.Value18, ToolCommand.Value133, 0, SettingKey.Value83);
			// Centres the header across the dialog's own width: with the dialog 190 wide and a
			// header 150 wide, x is (190 - 150) / 2 = 20.
			header_label_position.SetX((this.Width.Size - header_label_position.Width.Size) / 2f);
			header_label_position.SetY(10f);
			this.ContentPanel.AddChild(header_label_position);

			Panel content_label_position_panel = new Panel(ToolCommand.Value20);
			content_label_position_panel.SetX(0f);
			content_label_position_panel.SetSize(this.ContentPanel.Width.Size, 51f);
			// Starts 10 below the header's bottom edge, so the panel follows whatever height the
			// header reports instead of a fixed offset.
			content_label_position_panel.SetY(header_label_position.GetY() + header_label_position.Height.Size + 10f);
			this.ContentPanel.AddChild(content_label_position_panel);

			TitleLabel angle_threshold_label = new TitleLabel("Angle threshold");
			angle_threshold_label.SetX(8f);
			angle_threshold_label.SetY(10f);
			angle_threshold_label.SetSize(100f, 16f);
			content_label_position_panel.AddChild(angle_threshold_label);

			FloatField angle_input_field = new FloatField();
			angle_input_field.GetField().AddValueChanged(new ButtonClickHandler(angleInputFieldHandler));
			// Right-aligns the 50-wide field: starting at the content width minus 58 leaves an 8
			// px gap on the right, matching the label's 8 px left inset.
			angle_input_field.SetX(ContentPanel.Width.Size - 58f);
			// Raised by 4 so the 18-high field sits around the 16-high label row instead of
			// hanging below it.
			angle_input_field.SetY(angle_threshold_label.GetY() - 4f);
			angle_input_field.SetSize(50f, 18f);
			// The field is limited to 0 through 179.9, so the stored angle never reaches 180.
			angle_input_field.GetField().SetMinValue(0.0f);
			angle_input_field.GetField().SetMaxValue(179.9f);
			angle_input_field.GetField().SetFormat("0.0##");
			// Seeded from the stored setting, so reopening the dialog shows the last value written
			// by the handler below.
			angle_input_field.GetField().SetValue(EditorSettings.Instance().GetSetting<float>(SettingKey.Value82));
			content_label_position_panel.AddChild(angle_input_field);

			TitleLabel normalize_label = new TitleLabel("Normalize");
			normalize_label.SetX(8f);
			normalize_label.SetY(30f);
			normalize_label.SetSize(100f, 16f);
			content_label_position_panel.AddChild(normalize_label);

			// Bound to SettingKey.Value90, so toggling writes that setting directly and the dialog
			// never reads the toggle itself.
			CheckBoxToggle normalize_toggle = new CheckBoxToggle(ToolCommand.Value29, ToolCommand.Value30, SettingKey.Value90);
			normalize_toggle.SetX(ContentPanel.Width.Size - 21f);
			normalize_toggle.SetY(normalize_label.GetY() - 1f);
			content_label_position_panel.AddChild(normalize_toggle);

			IconButton ok_button = new IconButton(ToolCommand.Value21);
			ok_button.AddClickHandler(new ButtonClickHandler(okButtonClickHandler));
			ok_button.SetSize(ContentPanel.Width.Size, 24f);
			// The OK button sits directly under the panel with no gap, across the full content
			// width.
			ok_button.SetY(content_label_position_panel.GetY() + content_label_position_panel.Height.Size);
			this.ContentPanel.AddChild(ok_button);

			Panel ok_button_label = new Panel(ToolCommand.Value12);
			// Floor keeps the centred label on a whole-pixel offset; for example, a 190-wide
			// button with a 45-wide label gives floor(72.5) = 72.
			ok_button_label.SetX(Mathf.Floor((ok_button.Width.Size - ok_button_label.Width.Size) / 2f));
			ok_button_label.SetY(Mathf.Floor((ok_button.Height.Size - ok_button_label.Height.Size) / 2f));
			ok_button.AddChild(ok_button_label);

			// Resizes the content area to end exactly at the OK button's bottom edge, so the final
			// height follows the layout above rather than a fixed number.
			this.ContentPanel.Height.Size = ok_button.GetY() + ok_button.Height.Size;
		}

		private void angleInputFieldHandler(UiElement sender)
		{
			// Stores each new value as soon as the field changes, so the edited angle stays in the
			// settings even if the dialog is left without pressing OK.
			EditorSettings.Instance().SetSetting<float>(SettingKey.Value82, (sender as FloatField2).GetValue());
		}

		private void okButtonClickHandler(UiElement sender)
		{
			// The dialog closes before the command runs, and nothing edited here is passed to
			// ApplyAngleThreshold; the values were already stored in EditorSettings as they
			// changed.
			this.Close();
			CommandRunner.Instance().ApplyAngleThreshold();
		}
	}

	/// <summary>
	/// Dialog for saving meshes as separate assets; in warning mode it adds an explanation and may
	/// stay open after saving.
	/// </summary>
	public class SaveAsMeshDialog : DialogWindow
	{
		/// <summary>
		/// Kept for the click handler, which forwards it to the export and uses it to decide
		/// whether the dialog closes.
		/// </summary>
		private bool warning;

		/// <summary>
		/// The flag also picks which title command the base window gets.
		/// </summary>
		public SaveAsMeshDialog(bool warning) : base(warning ? ToolCommand.Value153 : ToolCommand.Value54, 260, 100)
		{
			this.warning = warning;

			if (warning) {
				TitleLabel warning_label = new TitleLabel("Some of the selected objects can not be\nedited. You can save meshes as separate\nassets and edit it instead.");
				warning_label.SetX(7f);
				warning_label.SetY(7f);
				warning_label.SetFontSize(10);
				warning_label.SetSize(240f, 42f);
				warning_label.SetAlignment(UnityEngine.TextAnchor.UpperCenter);
				ContentPanel.AddChild(warning_label);
			}

			// With the warning, the panel uses ToolCommand.Value20 and starts at 49, just under
			// the label that begins at 7 and is 42 high; without it, the panel uses
			// ToolCommand.Value18 at the top.
			Panel content_label_position_panel = new Panel(warning ? ToolCommand.Value20 : ToolCommand.Value18);
			content_label_position_panel.SetX(0f);
			content_label_position_panel.SetSize(this.ContentPanel.Width.Size, 32f);
			content_label_position_panel.SetY(warning ? 49f : 0f);
			this.ContentPanel.AddChild(content_label_position_panel);

			TitleLabel save_as_label = new TitleLabel("Replace the mesh of the GameObject");
			save_as_label.SetX(8f);
			save_as_label.SetY(10f);
			save_as_label.SetSize(220f, 16f);
			content_label_position_panel.AddChild(save_as_label);

			CheckBoxToggle save_as_toggle = new CheckBoxToggle(ToolCommand.Value29, ToolCommand.Value30, SettingKey.Value105);
			// Same right inset of 21 as every other checkbox toggle in this file, so the boxes
			// line up across dialogs.
			save_as_toggle.SetX(ContentPanel.Width.Size - 21f);
			save_as_toggle.SetY(save_as_label.GetY() - 1f);
			content_label_position_panel.AddChild(save_as_toggle);

			IconButton save_as_button = new IconButton(ToolCommand.Value21);
			save_as_button.AddClickHandler(new ButtonClickHandler(saveAsButtonHandler));
			save_as_button.SetSize(ContentPanel.Width.Size, 24f);
			save_as_button.SetY(content_label_position_panel.GetY() + content_label_position_panel.Height.Size);
			this.ContentPanel.AddChild(save_as_button);

			Panel save_as_button_label = new Panel(ToolCommand.Value53);
			save_as_button_label.SetX(Mathf.Floor((save_as_button.Width.Size - save_as_button_label.Width.Size) / 2f));
			save_as_button_label.SetY(Mathf.Floor((save_as_button.Height.Size - save_as_button_label.Height.Size) / 2f));
			save_as_button.AddChild(save_as_button_label);

			// Content height ends at the save button: 49 + 32 + 24 = 105 with the warning, 0 + 32
			// + 24 = 56 without.
			this.ContentPanel.Height.Size = save_as_button.GetY() + save_as_button.Height.Size;
		}

		private void saveAsButtonHandler(UiElement sender)
		{
			// Export runs on every click, with the warning flag passed through unchanged.
			MeshExporter.ExportMeshAssets(warning);
			// Without the warning the dialog always closes after exporting.
			if (!warning) {
				this.Close();
			}
			else {
				// In warning mode the dialog closes only if no session reports IsEditing false
				// after the export; a single such session keeps it open. An empty Sessions list
				// leaves the flag false, so the dialog closes.
				bool write_needed = false;
				List<MeshEditSession> packs = CommandRunner.Instance().Sessions;
				// Stops at the first session that is not editing, since one is enough to keep the
				// dialog open.
				foreach (MeshEditSession pack in packs) {
					if (!pack.IsEditing) {
						write_needed = true;
						break;
					}
				}
				if (!write_needed) this.Close();
			}
		}
	}

	/// <summary>
	/// Dialog for the unwrap options: five radio buttons on one setting and three toggles. It then
	/// closes and runs Unwrap on OK or Return.
	/// </summary>
	public class UnwrapPackingDialog : DialogWindow
	{
		public UnwrapPackingDialog() : base(ToolCommand.Value61, 220, 260)
		{
			// All five radio buttons use SettingKey.Value84 and differ only by their index, 0 to
			// 4, so they act on the same setting.
			RadioButton weld_radius_label = new RadioButton(ToolCommand.Value58, ToolCommand.Value133, ToolCommand.Value133, 0, SettingKey.Value84);
			weld_radius_label.SetX(4f);
			weld_radius_label.SetY(4f);
			this.ContentPanel.AddChild(weld_radius_label);

			RadioButton weld_margin_label = new RadioButton(ToolCommand.Value59, ToolCommand.Value133, ToolCommand.Value133, 1, SettingKey.Value84);
			// Chained to the right edge of the previous button, so the spacing in this row follows
			// each button's own width.
			weld_margin_label.SetX(weld_radius_label.GetX() + weld_radius_label.Width.Size);
			weld_margin_label.SetY(weld_radius_label.GetY());
			this.ContentPanel.AddChild(weld_margin_label);

			RadioButton weld_type_label = new RadioButton(ToolCommand.Value60, ToolCommand.Value133, ToolCommand.Value133, 2, SettingKey.Value84);
			weld_type_label.SetX(weld_margin_label.GetX() + weld_margin_label.Width.Size);
			weld_type_label.SetY(weld_radius_label.GetY());
			this.ContentPanel.AddChild(weld_type_label);

			RadioButton packing_type_label = new RadioButton(ToolCommand.Value57, ToolCommand.Value133, ToolCommand.Value133, 3, SettingKey.Value84);
			// The second row starts at a fixed x of 36 rather than 4 and sits directly below the
			// first row.
			packing_type_label.SetX(36f);
			packing_type_label.SetY(weld_radius_label.GetY() + weld_radius_label.Height.Size);
			this.ContentPanel.AddChild(packing_type_label);

			RadioButton adjust_uv_position_label = new RadioButton(ToolCommand.Value56, ToolCommand.Value133, ToolCommand.Value133, 4, SettingKey.Value84);
			adjust_uv_position_label.SetX(packing_type_label.GetX() + packing_type_label.Width.Size);
			adjust_uv_position_label.SetY(packing_type_label.GetY());
			this.ContentPanel.AddChild(adjust_uv_position_label);

			Panel content_label_position_panel = new Panel(ToolCommand.Value20);
			content_label_position_panel.SetX(0f);
			// A height of 71 holds three 16-high rows at y 10, 30 and 50, leaving 5 below the last
			// row.
			content_label_position_panel.SetSize(this.ContentPanel.Width.Size, 71f);
			content_label_position_panel.SetY(adjust_uv_position_label.GetY() + adjust_uv_position_label.Height.Size);
			this.ContentPanel.AddChild(content_label_position_panel);

			TitleLabel packing_rotation_label = new TitleLabel("Along the game object");
			packing_rotation_label.SetX(8f);
			packing_rotation_label.SetY(10f);
			packing_rotation_label.SetSize(140f, 16f);
			content_label_position_panel.AddChild(packing_rotation_label);

			CheckBoxToggle packing_rotation_toggle = new CheckBoxToggle(ToolCommand.Value29, ToolCommand.Value30, SettingKey.Value88);
			packing_rotation_toggle.SetX(ContentPanel.Width.Size - 21f);
			packing_rotation_toggle.SetY(packing_rotation_label.GetY() - 1f);
			content_label_position_panel.AddChild(packing_rotation_toggle);

			TitleLabel adjust_uv_method_label = new TitleLabel("Packing");
			adjust_uv_method_label.SetX(8f);
			adjust_uv_method_label.SetY(30f);
			adjust_uv_method_label.SetSize(100f, 16f);
			content_label_position_panel.AddChild(adjust_uv_method_label);

			CheckBoxToggle adjust_uv_method_toggle = new CheckBoxToggle(ToolCommand.Value29, ToolCommand.Value30, SettingKey.Value89);
			adjust_uv_method_toggle.SetX(ContentPanel.Width.Size - 21f);
			adjust_uv_method_toggle.SetY(adjust_uv_method_label.GetY() - 1f);
			content_label_position_panel.AddChild(adjust_uv_method_toggle);

			TitleLabel normalize_spacing_label = new TitleLabel("Normalize");
			normalize_spacing_label.SetX(8f);
			normalize_spacing_label.SetY(50f);
			normalize_spacing_label.SetSize(100f, 16f);
			content_label_position_panel.AddChild(normalize_spacing_label);

			CheckBoxToggle normalize_spacing_toggle = new CheckBoxToggle(ToolCommand.Value29, ToolCommand.Value30, SettingKey.Value87);
			normalize_spacing_toggle.SetX(ContentPanel.Width.Size - 21f);
			normalize_spacing_toggle.SetY(normalize_spacing_label.GetY() - 1f);
			content_label_position_panel.AddChild(normalize_spacing_toggle);

			IconButton ok_button = new IconButton(ToolCommand.Value21);
			// Return runs the same path as clicking OK.
			ok_button.AddShortcut(new KeyShortcut(KeyCode.Return, new ShortcutHandler(okButtonShortcutHandler)));
			ok_button.AddClickHandler(new ButtonClickHandler(okButtonClickHandler));
			ok_button.SetSize(ContentPanel.Width.Size, 24f);
			ok_button.SetY(content_label_position_panel.GetY() + content_label_position_panel.Height.Size);
			this.ContentPanel.AddChild(ok_button);

			Panel ok_button_label = new Panel(ToolCommand.Value12);
			ok_button_label.SetX(Mathf.Floor((ok_button.Width.Size - ok_button_label.Width.Size ) / 2f));
			ok_button_label.SetY(Mathf.Floor((ok_button.Height.Size - ok_button_label.Height.Size) / 2f));
			ok_button.AddChild(ok_button_label);

			this.ContentPanel.Height.Size = ok_button.GetY() + ok_button.Height.Size;
		}

		private void okButtonClickHandler(UiElement sender)
		{
			this.Close();
			// The dialog closes before Unwrap runs; the options reach the command only through the
			// settings written by the widgets above.
			CommandRunner.Instance().Unwrap();
		}

		private void okButtonShortcutHandler(KeyShortcut shortcut)
		{
			// The shortcut passes null as the sender, which the click handler never reads.
			okButtonClickHandler(null);
		}
	}

	/// <summary>
	/// Dialog for margin and spacing values plus two toggles. It closes and runs Pack on OK or
	/// Return.
	/// </summary>
	public class MarginSpacingDialog : DialogWindow
	{
		public MarginSpacingDialog() : base(ToolCommand.Value65, 190, 214)
		{
			RadioButton adjust_uv_rotation_label = new RadioButton(ToolCommand.Value64, ToolCommand.Value18, ToolCommand.Value133, 0, SettingKey.Value100);
			adjust_uv_rotation_label.SetX((this.Width.Size - adjust_uv_rotation_label.Width.Size) / 2f);
			adjust_uv_rotation_label.SetY(10f);
			this.ContentPanel.AddChild(adjust_uv_rotation_label);

			Panel content_label_position_panel = new Panel(ToolCommand.Value20);
			content_label_position_panel.SetX(0f);
			// A height of 91 holds four 16-high rows at y 10, 30, 50 and 70, leaving 5 below the
			// last row.
			content_label_position_panel.SetSize(this.ContentPanel.Width.Size, 91f);
			content_label_position_panel.SetY(adjust_uv_rotation_label.GetY() + adjust_uv_rotation_label.Height.Size + 10f);
			this.ContentPanel.AddChild(content_label_position_panel);

			TitleLabel margin_label = new TitleLabel("Margin");
			margin_label.SetX(8f);
			margin_label.SetY(10f);
			margin_label.SetSize(70f, 16f);
			content_label_position_panel.AddChild(margin_label);

			FloatField margin_input_field = new FloatField();
			margin_input_field.SetX(ContentPanel.Width.Size - 58f);
			margin_input_field.SetY(margin_label.GetY() - 4f);
			margin_input_field.SetSize(50f, 18f);
			// Margin and spacing are both limited to 0 through 1 and shown with up to five
			// decimals.
			margin_input_field.GetField().SetMinValue(0.0f);
			margin_input_field.GetField().SetMaxValue(1.0f);
			margin_input_field.GetField().SetFormat("0.#####");
			margin_input_field.GetField().SetValue(EditorSettings.Instance().GetSetting<float>(SettingKey.Value97));
			margin_input_field.GetField().AddValueChanged(new ButtonClickHandler(marginInputFieldHandler));
			content_label_position_panel.AddChild(margin_input_field);

			TitleLabel spacing_label = new TitleLabel("Spacing");
			spacing_label.SetX(8f);
			spacing_label.SetY(30f);
			spacing_label.SetSize(100f, 16f);
			content_label_position_panel.AddChild(spacing_label);

			FloatField spacing_input_field = new FloatField();
			spacing_input_field.SetX(ContentPanel.Width.Size - 58f);
			spacing_input_field.SetY(spacing_label.GetY() - 4f);
			spacing_input_field.SetSize(50f, 18f);
			spacing_input_field.GetField().SetMinValue(0.0f);
			spacing_input_field.GetField().SetMaxValue(1.0f);
			spacing_input_field.GetField().SetFormat("0.#####");
			spacing_input_field.GetField().SetValue(EditorSettings.Instance().GetSetting<float>(SettingKey.Value98));
			spacing_input_field.GetField().AddValueChanged(new ButtonClickHandler(spacingInputFieldHandler));
			content_label_position_panel.AddChild(spacing_input_field);

			TitleLabel rotation_label = new TitleLabel("Rotation");
			rotation_label.SetX(8f);
			rotation_label.SetY(50f);
			rotation_label.SetSize(100f, 16f);
			content_label_position_panel.AddChild(rotation_label);

			CheckBoxToggle rotation_toggle = new CheckBoxToggle(ToolCommand.Value29, ToolCommand.Value30, SettingKey.Value96);
			rotation_toggle.SetX(ContentPanel.Width.Size - 21f);
			rotation_toggle.SetY(rotation_label.GetY() - 1f);
			content_label_position_panel.AddChild(rotation_toggle);

			TitleLabel normalize_label = new TitleLabel("Normalize");
			normalize_label.SetX(8f);
			normalize_label.SetY(70f);
			normalize_label.SetSize(100f, 16f);
			content_label_position_panel.AddChild(normalize_label);

			CheckBoxToggle normalize_toggle = new CheckBoxToggle(ToolCommand.Value29, ToolCommand.Value30, SettingKey.Value99);
			normalize_toggle.SetX(ContentPanel.Width.Size - 21f);
			normalize_toggle.SetY(normalize_label.GetY() - 1f);
			content_label_position_panel.AddChild(normalize_toggle);

			IconButton ok_button = new IconButton(ToolCommand.Value21);
			ok_button.AddShortcut(new KeyShortcut(KeyCode.Return, new ShortcutHandler(okButtonShortcutHandler)));
			ok_button.AddClickHandler(new ButtonClickHandler(okButtonClickHandler));
			ok_button.SetSize(ContentPanel.Width.Size, 24f);
			ok_button.SetY(content_label_position_panel.GetY() + content_label_position_panel.Height.Size);
			this.ContentPanel.AddChild(ok_button);

			Panel ok_button_label = new Panel(ToolCommand.Value12);
			ok_button_label.SetX(Mathf.Floor((ok_button.Width.Size - ok_button_label.Width.Size) / 2f));
			ok_button_label.SetY(Mathf.Floor((ok_button.Height.Size - ok_button_label.Height.Size) / 2f));
			ok_button.AddChild(ok_button_label);

			this.ContentPanel.Height.Size = ok_button.GetY() + ok_button.Height.Size;
		}

		private void marginInputFieldHandler(UiElement sender)
		{
			// Margin and spacing are stored under separate keys on every change, independently of
			// OK.
			EditorSettings.Instance().SetSetting<float>(SettingKey.Value97, (sender as FloatField2).GetValue());
		}

		private void spacingInputFieldHandler(UiElement sender)
		{
			EditorSettings.Instance().SetSetting<float>(SettingKey.Value98, (sender as FloatField2).GetValue());
		}

		private void okButtonClickHandler(UiElement sender)
		{
			this.Close();
			// Pack gets no arguments; the margin, spacing and toggles reach it only through
			// EditorSettings.
			CommandRunner.Instance().Pack();
		}

		private void okButtonShortcutHandler(KeyShortcut shortcut)
		{
			okButtonClickHandler(null);
		}
	}

	/// <summary>
	/// Dialog that starts and stops a force simulation without closing, swapping a start and a stop
	/// button that occupy the same spot.
	/// </summary>
	public class ForceSimulationDialog : DialogWindow
	{
		/// <summary>
		/// Kept as fields because their visibility changes after construction, in the click
		/// handlers and in OnLayout.
		/// </summary>
		private IconButton startButton;
		private IconButton stopButton;

		public ForceSimulationDialog() : base(ToolCommand.Value83, 190, 297)
		{
			// Titel
			RadioButton adjust_uv_force_label = new RadioButton(ToolCommand.Value82, ToolCommand.Value18, ToolCommand.Value133, 0, SettingKey.Value93);
			adjust_uv_force_label.SetX((this.Width.Size - adjust_uv_force_label.Width.Size) / 2f);
			adjust_uv_force_label.SetY(10f);
			this.ContentPanel.AddChild(adjust_uv_force_label);

			Panel content_label_position_panel = new Panel(ToolCommand.Value20);
			content_label_position_panel.SetX(0f);
			// A height of 51 holds two 16-high rows at y 10 and 30, leaving 5 below the last row.
			content_label_position_panel.SetSize(this.ContentPanel.Width.Size, 51f);
			content_label_position_panel.SetY(adjust_uv_force_label.GetY() + adjust_uv_force_label.Height.Size + 10f);
			this.ContentPanel.AddChild(content_label_position_panel);

			TitleLabel force_label = new TitleLabel("Force amount");
			force_label.SetX(8f);
			force_label.SetY(10f);
			force_label.SetSize(100f, 16f);
			content_label_position_panel.AddChild(force_label);

			FloatField force_input_field = new FloatField();
			force_input_field.GetField().AddValueChanged(new ButtonClickHandler(forceInputFieldHandler));
			// This field is narrower, 40 wide at the content width minus 48, which keeps the same
			// 8 px right gap.
			force_input_field.SetX(ContentPanel.Width.Size - 48f);
			force_input_field.SetY(force_label.GetY() - 4f);
			force_input_field.SetSize(40f, 18f);
			force_input_field.GetField().SetMinValue(0.0f);
			force_input_field.GetField().SetMaxValue(1.0f);
			force_input_field.GetField().SetFormat("0.0##");
			// Force is limited to 0 through 1 and seeded from SettingKey.Value95, the same key the
			// handler writes.
			force_input_field.GetField().SetValue(EditorSettings.Instance().GetSetting<float>(SettingKey.Value95));
			content_label_position_panel.AddChild(force_input_field);

			TitleLabel preserve_outside_edges_label = new TitleLabel("Preserve outside edges");
			preserve_outside_edges_label.SetX(8f);
			preserve_outside_edges_label.SetY(30f);
			preserve_outside_edges_label.SetSize(150f, 16f);
			content_label_position_panel.AddChild(preserve_outside_edges_label);

			CheckBoxToggle preserve_outside_edges_toggle = new CheckBoxToggle(ToolCommand.Value29, ToolCommand.Value30, SettingKey.Value94);
			preserve_outside_edges_toggle.SetX(ContentPanel.Width.Size - 21f);
			preserve_outside_edges_toggle.SetY(preserve_outside_edges_label.GetY() - 1f);
			content_label_position_panel.AddChild(preserve_outside_edges_toggle);

			// Start is kept in a field so OnLayout can swap visibility later.
			startButton = new IconButton(ToolCommand.Value21);
			startButton.AddClickHandler(new ButtonClickHandler(startButtonClickHandler));
			startButton.SetSize(ContentPanel.Width.Size, 24f);
			startButton.SetY(content_label_position_panel.GetY() + content_label_position_panel.Height.Size);
			ContentPanel.AddChild(startButton);

			Panel start_button_label = new Panel(ToolCommand.Value125);
			// The Return shortcut for starting is attached to the label panel inside the start
			// button, not to the button.
			start_button_label.AddShortcut(new KeyShortcut(KeyCode.Return, new ShortcutHandler(startButtonShortcutHandler)));
			start_button_label.SetX(Mathf.Floor((startButton.Width.Size - start_button_label.Width.Size) / 2f));
			start_button_label.SetY(Mathf.Floor((startButton.Height.Size - start_button_label.Height.Size) / 2f));
			startButton.AddChild(start_button_label);

			stopButton = new IconButton(ToolCommand.Value25);
			// Stop is also bound to Return, with five extra boolean arguments given to
			// KeyShortcut.
			stopButton.AddShortcut(new KeyShortcut(KeyCode.Return, new ShortcutHandler(stopButtonShortcutHandler), false, false, false, false, true));
			// Stop starts hidden. Start becomes visible again only through OnLayout.
			stopButton.Visible = false;
			stopButton.AddClickHandler(new ButtonClickHandler(stopButtonClickHandler));
			stopButton.SetSize(ContentPanel.Width.Size, 24f);
			// Placed at the same y as the start button, so the two overlap and only visibility
			// tells them apart.
			stopButton.SetY(content_label_position_panel.GetY() + content_label_position_panel.Height.Size);
			ContentPanel.AddChild(stopButton);

			Panel stop_button_label = new Panel(ToolCommand.Value126);
			stop_button_label.SetX(Mathf.Floor((stopButton.Width.Size - stop_button_label.Width.Size) / 2f));
			stop_button_label.SetY(Mathf.Floor((stopButton.Height.Size - stop_button_label.Height.Size) / 2f));
			stopButton.AddChild(stop_button_label);

			// Height comes from the start button; stop fills the same rectangle, so either one
			// fits.
			ContentPanel.Height.Size = startButton.GetY() + startButton.Height.Size;
		}

		/// <summary>
		/// Runs on each layout pass: if the simulation is no longer running while start is hidden,
		/// the pair swaps back. The Visible check makes this happen once rather than on every later
		/// pass, and the swap waits until the window lays out again.
		/// </summary>
		protected override void OnLayout(UiElement.ElementBounds previous, UiElement.ElementBounds current)
		{
			base.OnLayout(previous, current);
			if (!CommandRunner.Instance().IsSimulating() && !startButton.Visible) {
				stopButton.Visible = false;
				startButton.Visible = true;
			}
		}

		private void forceInputFieldHandler(UiElement sender)
		{
			EditorSettings.Instance().SetSetting<float>(SettingKey.Value95, (sender as FloatField2).GetValue());
		}

		private void startButtonClickHandler(UiElement sender)
		{
			// Starts the simulation and hides start in favour of stop right away; nothing here
			// checks whether a simulation was already running.
			CommandRunner.Instance().StartSimulation();
			stopButton.Visible = true;
			startButton.Visible = false;
		}

		private void stopButtonClickHandler(UiElement sender)
		{
			// Stop does not swap the buttons. OnLayout does that once IsSimulating reports
			// false.
			CommandRunner.Instance().StopSimulation();
		}

		private void startButtonShortcutHandler(KeyShortcut shortcut)
		{
			// Passes null as the sender, which the click handler does not use.
			startButtonClickHandler(null);
		}

		private void stopButtonShortcutHandler(KeyShortcut shortcut)
		{
			stopButtonClickHandler(null);
		}
	}

	/// <summary>
	/// Dialog with a single normalize toggle. It closes and runs Stitch on OK or Return.
	/// </summary>
	public class StitchNormalizeDialog : DialogWindow
	{
		public StitchNormalizeDialog() : base(ToolCommand.Value138, 190, 260)
		{
			RadioButton uv_linked_angle_label = new RadioButton(ToolCommand.Value139, ToolCommand.Value18, ToolCommand.Value133, 0, SettingKey.Value85);
			uv_linked_angle_label.SetX((this.Width.Size - uv_linked_angle_label.Width.Size) / 2f);
			uv_linked_angle_label.SetY(10f);
			this.ContentPanel.AddChild(uv_linked_angle_label);

			Panel content_label_position_panel = new Panel(ToolCommand.Value20);
			content_label_position_panel.SetX(0f);
			// A height of 30 holds one 16-high row at y 10, leaving 4 below it.
			content_label_position_panel.SetSize(this.ContentPanel.Width.Size, 30f);
			content_label_position_panel.SetY(uv_linked_angle_label.GetY() + uv_linked_angle_label.Height.Size + 10f);
			this.ContentPanel.AddChild(content_label_position_panel);

			TitleLabel normalize_label = new TitleLabel("Normalize");
			normalize_label.SetX(8f);
			normalize_label.SetY(10f);
			normalize_label.SetSize(100f, 16f);
			content_label_position_panel.AddChild(normalize_label);

			CheckBoxToggle normalize_toggle = new CheckBoxToggle(ToolCommand.Value29, ToolCommand.Value30, SettingKey.Value86);
			normalize_toggle.SetX(ContentPanel.Width.Size - 21f);
			normalize_toggle.SetY(normalize_label.GetY() - 1f);
			content_label_position_panel.AddChild(normalize_toggle);

			IconButton ok_button = new IconButton(ToolCommand.Value21);
			ok_button.AddShortcut(new KeyShortcut(KeyCode.Return, new ShortcutHandler(okButtonShortcutHandler)));
			ok_button.AddClickHandler(new ButtonClickHandler(okButtonClickHandler));
			ok_button.SetSize(ContentPanel.Width.Size, 24f);
			ok_button.SetY(content_label_position_panel.GetY() + content_label_position_panel.Height.Size);
			this.ContentPanel.AddChild(ok_button);

			Panel ok_button_label = new Panel(ToolCommand.Value12);
			ok_button_label.SetX(Mathf.Floor((ok_button.Width.Size - ok_button_label.Width.Size) / 2f));
			ok_button_label.SetY(Mathf.Floor((ok_button.Height.Size - ok_button_label.Height.Size) / 2f));
			ok_button.AddChild(ok_button_label);

			this.ContentPanel.Height.Size = ok_button.GetY() + ok_button.Height.Size;
		}

		private void okButtonClickHandler(UiElement sender)
		{
			this.Close();
			// Stitch takes no arguments; the toggle state reaches it only through
			// SettingKey.Value86.
			CommandRunner.Instance().Stitch();
		}

		private void okButtonShortcutHandler(KeyShortcut shortcut)
		{
			okButtonClickHandler(null);
		}
	}

	/// <summary>
	/// Dialog with no header and no inner panel: the radius label and field sit directly on
	/// ContentPanel above the OK button.
	/// </summary>
	public class WeldRadiusDialog : DialogWindow
	{
		public WeldRadiusDialog() : base(ToolCommand.Value159, 125, 214)
		{
			TitleLabel radius_label = new TitleLabel("Radius");
			radius_label.SetX(8f);
			radius_label.SetY(10f);
			radius_label.SetSize(70f, 16f);
			this.ContentPanel.AddChild(radius_label);

			FloatField radius_input_field = new FloatField();
			// In this 125-wide dialog, the field keeps the usual 8 px right gap by starting at the
			// width minus 58.
			radius_input_field.SetX(ContentPanel.Width.Size - 58f);
			radius_input_field.SetY(radius_label.GetY() - 4f);
			radius_input_field.SetSize(50f, 18f);
			radius_input_field.GetField().SetMinValue(0.0f);
			radius_input_field.GetField().SetMaxValue(1.0f);
			// The radius is limited to 0 through 1 and shown with up to four decimals.
			radius_input_field.GetField().SetFormat("0.####");
			radius_input_field.GetField().SetValue(EditorSettings.Instance().GetSetting<float>(SettingKey.Value73));
			radius_input_field.GetField().AddValueChanged(new ButtonClickHandler(weldRadiusInputFieldHandler));
			this.ContentPanel.AddChild(radius_input_field);

			IconButton ok_button = new IconButton(ToolCommand.Value21);
			ok_button.AddShortcut(new KeyShortcut(KeyCode.Return, new ShortcutHandler(okButtonShortcutHandler)));
			ok_button.AddClickHandler(new ButtonClickHandler(okButtonClickHandler));
			ok_button.SetSize(ContentPanel.Width.Size, 24f);
			// A y of 32 clears both widgets: the label at 10 with height 16 ends at 26, and the
			// field at 6 with height 18 ends at 24.
			ok_button.SetY(32f);
			this.ContentPanel.AddChild(ok_button);

			Panel ok_button_label = new Panel(ToolCommand.Value12);
			ok_button_label.SetX(Mathf.Floor((ok_button.Width.Size - ok_button_label.Width.Size) / 2f));
			ok_button_label.SetY(Mathf.Floor((ok_button.Height.Size - ok_button_label.Height.Size) / 2f));
			ok_button.AddChild(ok_button_label);

			this.ContentPanel.Height.Size = ok_button.GetY() + ok_button.Height.Size;
		}

		private void weldRadiusInputFieldHandler(UiElement sender)
		{
			// Writes the radius on every change; the OK handler reads it back from this same key.
			EditorSettings.Instance().SetSetting<float>(SettingKey.Value73, (sender as FloatField2).GetValue());
		}

		private void okButtonClickHandler(UiElement sender)
		{
			// Unlike the other dialogs, the radius is read from the settings and passed as an
			// argument, and the dialog closes only after WeldWithRadius returns; if the call
			// throws, Close is not reached.
			CommandRunner.Instance().WeldWithRadius(EditorSettings.Instance().GetSetting<float>(SettingKey.Value73));
			this.Close();
		}

		private void okButtonShortcutHandler(KeyShortcut shortcut)
		{
			okButtonClickHandler(null);
		}
	}
}
