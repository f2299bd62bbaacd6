/*
 * Drives the side panel and dialogs the way a user would, then checks the effect on settings,
 * meshes, materials and written files. The areas covered are read-only meshes and saving them as
 * assets, the texture picker and texture display, tabs and foldouts, the status text, UV channel
 * actions, export, rendering, the preferences, and the about links. Widgets are reached by private
 * field name through Editor.Field and Editor.Find. They are clicked at their centres or typed
 * into, with Return to confirm. Files written under Assets or the temporary folder are removed in
 * finally blocks, so a failing assertion still cleans up.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using App.Widgets;
using Core;
using MeshEditor.Dialogs;
using UnityEditor;
using UnityEngine;
using UvEditorExample;
using Xunit;
using EditorSettings = Core.EditorSettings;
using Object = UnityEngine.Object;

namespace UvEditor.Tests
{
	public class OutputAndSettingsTests
	{
		/// <summary>
		/// Positions in the TabPanel's tabButtons list, as Tab uses them.
		/// </summary>
		private const int HelpTab = 0, AboutTab = 1, PreferencesTab = 2;

		//===================================
		//  HELPERS
		//===================================
		private static void Tab(Editor e, int tab)
		{
			e.Click(Editor.Field<List<IconButton>>(Editor.Find<TabPanel>(), "tabButtons")[tab]);
		}

		/// <summary>Clicks a text field, clears it, types the text and confirms with Return.</summary>
		private static void Type(Editor e, UiElement field, string text)
		{
			e.Click(field);
			// Sixteen backspaces clear text of up to sixteen characters, which covers every value
			// the tests type over.
			for (int i = 0; i < 16; i++) e.Run("key Backspace");
			e.Run("type " + text, "key Return");
		}

		/// <summary>The foldout headers and contents of a tab's list, in order.</summary>
		private static List<UiElement> Sections(UiElement tabView)
		{
			// Headers and contents alternate: a foldout header sits at an even index and its
			// content follows it, as the About tab test reads sections 4 to 7.
			return Editor.Children(Editor.Field<LinearLayout>(tabView, "verticalLinearLayout"));
		}

		/// <summary>Opens the UV channel list of the toolbar; returns its four channel buttons.</summary>
		private static List<ToggleButton> OpenChannelList(Editor e)
		{
			UVChannelPanel panel = Editor.Find<UVChannelPanel>();
			// Clicking uvToggle opens the list. The button at index n stands for channel n: 0 is
			// uv, 1 is uv2, 2 is uv3.
			e.Click(Editor.Field<ToggleButton>(panel, "uvToggle"));
			return Editor.Field<List<ToggleButton>>(panel, "uvButtons");
		}

		private static IconButton ContextButton(string name)
		{
			// Reads one of the channel panel's context buttons by field name: createButton,
			// deleteButton, copyButton or pasteButton.
			return Editor.Field<IconButton>(Editor.Find<UVChannelPanel>(), name);
		}

		/// <summary>Right-clicks a channel and clicks one of its context buttons.</summary>
		private static void ChannelAction(Editor e, List<ToggleButton> channels, int channel, string button)
		{
			// Mouse button 1 is a right-click, which opens the context buttons for that channel
			// before the named one is clicked.
			e.Click(channels[channel], 1);
			e.Click(ContextButton(button));
		}

		/// <summary>Gives the loaded quad a second UV channel and loads it again.</summary>
		private static void AddSecondChannel(Editor e, Vector2[] uv2)
		{
			e.Mesh().uv2 = uv2;
			// The bare select clears the selection, and selecting uvtest0 again makes the editor
			// reload the mesh with its new uv2.
			e.Run("select", "select uvtest0");
		}

		private static readonly Vector2[] Inner = { new Vector2(0.2f, 0.2f), new Vector2(0.4f, 0.2f), new Vector2(0.4f, 0.4f), new Vector2(0.2f, 0.4f) };
		/// <summary>
		/// The UVs the Quad text loads with.
		/// </summary>
		private static readonly Vector2[] QuadUv = { new Vector2(0, 0), new Vector2(0.5f, 0), new Vector2(0.5f, 0.5f), new Vector2(0, 0.5f) };
		/// <summary>
		/// The unit square, which is what key T leaves in the edited channel in these tests.
		/// </summary>
		private static readonly Vector2[] Filled = { new Vector2(0, 0), new Vector2(1, 0), new Vector2(1, 1), new Vector2(0, 1) };

		/// <summary>A GameObject whose mesh is no asset under Assets/, so the editor cannot write it.</summary>
		private static GameObject SceneObject(string meshName)
		{
			string file = Path.Combine(Path.GetTempPath(), "uvtest-scene.obj");
			File.WriteAllText(file, Editor.Quad);
			// The OBJ is loaded straight from a temporary file, which is deleted at once, so the
			// mesh has no asset path for the editor to write back to.
			Mesh mesh = EditorHost.LoadObj(file);
			File.Delete(file);
			mesh.name = meshName;
			GameObject gameObject = new GameObject("scene object");
			gameObject.AddComponent<MeshFilter>().sharedMesh = mesh;
			return gameObject;
		}

		private static void Select(Editor e, params Object[] objects)
		{
			Selection.objects = objects;
			// Pumping the host after setting the selection lets the window react before the next
			// assertion runs.
			e.Host.Pump(5);
		}

		private static IconButton DialogOkButton()
		{
			// Takes the dialog's top-most IconButton as its OK button.
			return Editor.Find<IconButton>(DialogWindow.Current);
		}

		private static string Saved(string name)
		{
			// An absolute path under the Assets folder of the current directory.
			return Path.GetFullPath(Path.Combine("Assets", name));
		}

		private static void Delete(params string[] files)
		{
			// Missing files are skipped, so cleanup works whether or not the test got far enough
			// to write them.
			foreach (string file in files) if (File.Exists(file)) File.Delete(file);
		}

		//===================================
		//  JOB 1: READ-ONLY MESHES
		//===================================
		[Fact]
		public void AMeshOutsideAssetsOpensReadOnlyWithTheSaveWarningAndSavingMakesItEditable()
		{
			string saved = Saved("readonly.asset");
			try {
				using (Editor e = new Editor(Editor.Quad)) {
					GameObject scene = SceneObject("readonly");
					Mesh original = scene.GetComponent<MeshFilter>().sharedMesh;
					Select(e, scene);
					// Selecting a mesh that is not an asset opens the save dialog with its warning
					// set.
					SaveAsMeshDialog dialog = Assert.IsType<SaveAsMeshDialog>(DialogWindow.Current);
					Assert.True(Editor.Field<bool>(dialog, "warning"));
					e.Run("key T");
					// Key T must leave the read-only mesh untouched.
					Assert.Equal(QuadUv, original.uv);

					e.Click(DialogOkButton());
					// Saving swaps in a copy written to Assets. The dialog closes and edits then
					// reach the copy.
					Mesh copy = scene.GetComponent<MeshFilter>().sharedMesh;
					Assert.NotSame(original, copy);
					Assert.Equal("Assets/readonly.asset", AssetDatabase.GetAssetPath(copy));
					Assert.True(File.Exists(saved));
					Assert.Null(DialogWindow.Current);
					e.Run("key T");
					Assert.Equal(Filled, copy.uv);
				}
			}
			finally { Delete(saved); }
		}

		[Fact]
		public void AnImportedModelsMeshOpensReadOnlyAndSavingItMakesItEditable()
		{
			string file = Path.Combine(Path.GetTempPath(), "uvimported.obj");
			File.WriteAllText(file, Editor.Quad);
			try {
				// Naming the file again as imported makes its mesh load as an imported model's
				// mesh, which opens read-only like a scene mesh.
				using (Editor e = Editor.Files(new[] { file }, file)) {
					Assert.True(Editor.Field<bool>(Assert.IsType<SaveAsMeshDialog>(DialogWindow.Current), "warning"));
					e.Run("key T");
					Assert.Equal(QuadUv, e.Mesh().uv);
					e.Click(DialogOkButton());
					Assert.Equal("Assets/uvimported.asset", AssetDatabase.GetAssetPath(e.Mesh()));
					e.Run("key T");
					Assert.Equal(Filled, e.Mesh().uv);
				}
			}
			finally { Delete(file, Saved("uvimported.obj"), Saved("uvimported.asset")); }
		}

		//===================================
		//  JOB 5: TEXTURE PICKER
		//===================================
		private static void OpenTextureList(Editor e)
		{
			// Clicking textureToggle opens the picker's texture list.
			e.Click(Editor.Field<ToggleButton>(Editor.Find<TexturePicker>(), "textureToggle"));
		}

		/// <summary>A PNG of the given size in the temporary folder.</summary>
		private static string Png(string name, int width, int height)
		{
			string file = Path.Combine(Path.GetTempPath(), name + ".png");
			// The texture comes from a blank Texture2D of the given size. The file name becomes
			// the texture's name, and the size sets the aspect.
			File.WriteAllBytes(file, new Texture2D(width, height).EncodeToPNG());
			return file;
		}

		[Fact]
		public void TheObjectsTextureIsListedAndAPickedOneIsAddedWithItsAspect()
		{
			using (Editor e = Editor.Files(new[] { Editor.Sample("quad.obj") })) {
				// The sample's own texture is the only material slot at first.
				Assert.Equal("quad", Assert.Single(Editor.Setting<List<MaterialSlot>>(SettingKey.Value15)).Thumbnail.name);
				OpenTextureList(e);
				Assert.Single(Editor.Children(Editor.Field<UiElement>(Editor.Find<TexturePicker>(), "textureListPanel")));
				e.Click(Editor.Field<CheckBoxToggle>(Editor.Find<TexturePicker>(), "customTextureToggle"));
				// Ticking the custom texture box opens the object picker under the control id this
				// assertion expects. The pick line then answers it with a file.
				Assert.Equal(1313, EditorGUIUtility.PickerControlId);
				e.Run("pick " + Png("checker", 256, 128));
				List<MaterialSlot> slots = Editor.Setting<List<MaterialSlot>>(SettingKey.Value15);
				Assert.Equal("checker", slots[1].Thumbnail.name);
				// The selected-slot setting counts from 1, with 0 meaning no texture: the picked
				// checker sits at slot 1, so the setting is 2. Its aspect 256 / 128 gives 2.
				Assert.Equal(2, Editor.Setting<int>(SettingKey.Value16));
				Assert.Equal(2f, Editor.Setting<float>(SettingKey.Value41));
			}
		}

		[Fact]
		public void MoreThanSixTexturesScrollFromTheDrawnBar()
		{
			using (Editor e = Editor.Files(new[] { Editor.Sample("quad.obj") })) {
				// Seven picks plus the object's own texture put eight entries in the list, which
				// is more than six.
				for (int i = 0; i < 7; i++) e.Run("pick " + Png("scroll" + i, 2, 2));
				OpenTextureList(e);
				ScrollBar scroll = Editor.Field<ScrollBar>(Editor.Find<TexturePicker>(), "textureScrollView");
				Assert.Equal(1f, scroll.GetX());
				// The right-most column and bottom row of the track, where it is drawn.
				Rect r = scroll.GetScreenRect();
				string at = (r.xMax - 0.5f).ToString(CultureInfo.InvariantCulture) + " " + (r.yMax - 0.5f).ToString(CultureInfo.InvariantCulture);
				e.Run("down " + at, "up " + at);
				// A press on the bottom-right corner of the track must scroll nearly to the end.
				Assert.True(Editor.Field<float>(scroll, "currentPercent") > 0.9f);
			}
		}

		[Fact]
		public void APickedTextureAlreadyListedIsReselectedWithItsAspectUnlessTheAspectIsLocked()
		{
			using (Editor e = Editor.Files(new[] { Editor.Sample("quad.obj") })) {
				string wide = Png("wide", 300, 100);
				e.Run("pick " + wide);
				// 300 / 100 gives the aspect 3.
				Assert.Equal(3f, Editor.Setting<float>(SettingKey.Value41));
				e.Run("pick " + Editor.Sample("quad.png"));
				// The sample's PNG is already in slot 0, so picking it reselects that slot
				// (setting 1) and restores its aspect 1 instead of adding an entry.
				Assert.Equal(2, Editor.Setting<List<MaterialSlot>>(SettingKey.Value15).Count);
				Assert.Equal(1, Editor.Setting<int>(SettingKey.Value16));
				Assert.Equal(1f, Editor.Setting<float>(SettingKey.Value41));

				OpenTextureList(e);
				e.Click(Editor.Field<CheckBoxToggle>(Editor.Find<TexturePicker>(), "noTextureToggle"));
				Assert.Equal(0, Editor.Setting<int>(SettingKey.Value16));
				// With the aspect locked, a reselected texture keeps the current aspect 1 instead
				// of its own 3.
				EditorSettings.Instance().SetSetting(SettingKey.Value42, true);
				e.Run("pick " + wide);
				Assert.Equal(2, Editor.Setting<int>(SettingKey.Value16));
				Assert.Equal(1f, Editor.Setting<float>(SettingKey.Value41));
			}
		}

		//===================================
		//  JOB 6: TEXTURE DISPLAY
		//===================================
		/// <summary>The Preferences tab with the uv colours folded, so the texture section fits.</summary>
		private static TileTransformPanel OpenTextureSettings(Editor e)
		{
			Tab(e, PreferencesTab);
			PreferencesView view = Editor.Find<PreferencesView>();
			// Clicking uvFoldout folds that section, which starts expanded, so the texture section
			// is in reach of the clicks.
			e.Click(Editor.Field<FoldoutView>(view, "uvFoldout"));
			return Editor.Field<TileTransformPanel>(view, "textureSettings");
		}

		[Fact]
		public void TextureDisplaySettingsChangeFromTheirWidgetsAndRestoreToDefaults()
		{
			using (Editor e = new Editor(Editor.Quad)) {
				TileTransformPanel panel = OpenTextureSettings(e);
				Slider slider = Editor.Field<Slider>(panel, "alphaSlider");
				Rect r = slider.GetHitRect(true);
				// Pressing 3 pixels from the slider's left edge sets the alpha close to 0, which
				// is checked to two decimals.
				e.Run("down " + (r.x + 3) + " " + (r.y + 5), "up " + (r.x + 3) + " " + (r.y + 5));
				StepperControl tile = Editor.Field<StepperControl>(panel, "tileInputField");
				e.Click(Editor.Field<IconButton>(tile, "arrowUp"));
				e.Click(Editor.Field<CheckBoxToggle>(panel, "tilingLockToggle"));
				// The up arrow raised the tiling from 1 to 2, and the click on the tiling lock set
				// its flag.
				Assert.Equal(0f, Editor.Setting<float>(SettingKey.Value39), 2);
				Assert.Equal(2, Editor.Setting<int>(SettingKey.Value40));
				Assert.True(Editor.Setting<bool>(SettingKey.Value48));

				e.Click(Editor.Field<IconButton>(Editor.Find<PreferencesView>(), "restoreTextureButton"));
				Assert.Equal(1f, Editor.Setting<float>(SettingKey.Value39));
				Assert.Equal(1, Editor.Setting<int>(SettingKey.Value40));
				Assert.False(Editor.Setting<bool>(SettingKey.Value48));
				// Restoring the defaults must move the widgets too, not only the settings.
				Assert.Equal(1f, slider.GetPercent());
				Assert.Equal(1f, tile.GetField().GetValue());
			}
		}

		[Fact]
		public void LockedOffsetAndTilingAreWhatTheTextureIsDrawnWith()
		{
			using (Editor e = Editor.Files(new[] { Editor.Sample("quad.obj") })) {
				TileTransformPanel panel = OpenTextureSettings(e);
				// The two locks open the offset and tiling fields for typing.
				e.Click(Editor.Field<CheckBoxToggle>(panel, "offsetLockToggle"));
				e.Click(Editor.Field<CheckBoxToggle>(panel, "tilingLockToggle"));
				Type(e, Editor.Field<FloatField>(panel, "offsetXInputField").GetField(), "0.25");
				Type(e, Editor.Field<FloatField>(panel, "offsetYInputField").GetField(), "0.125");
				Type(e, Editor.Field<FloatField>(panel, "tilingXInputField").GetField(), "4");
				Type(e, Editor.Field<FloatField>(panel, "tilingYInputField").GetField(), "4");
				Material material = MaterialCache.Instance().GetTextureMaterial();
				// The material's tiling and offset vector is (tiling x, tiling y, offset x, offset
				// y), so the typed values give (4, 4, 0.25, 0.125). It is read from the material's
				// private value table.
				Assert.Equal(new Vector4(4, 4, 0.25f, 0.125f), Editor.Field<Dictionary<string, object>>(material, "values")["_MainTexST"]);
			}
		}

		[Fact]
		public void TheAspectFieldTakesTypedTextOnlyWhileItsLockIsCheckedAndRevertsOnBadText()
		{
			using (Editor e = new Editor(Editor.Quad)) {
				TileTransformPanel panel = OpenTextureSettings(e);
				FloatField aspect = Editor.Field<FloatField>(panel, "aspectInputField");
				Type(e, aspect.GetField(), "2");
				// Without the lock, typed text is ignored and the aspect stays 1.
				Assert.Equal(1f, Editor.Setting<float>(SettingKey.Value41));

				e.Click(Editor.Field<CheckBoxToggle>(panel, "aspectLockToggle"));
				Type(e, aspect.GetField(), "2");
				Assert.Equal(2f, Editor.Setting<float>(SettingKey.Value41));
				Type(e, aspect.GetField(), "wide");
				// Text that is not a number leaves the setting at 2 and puts 2 back into the
				// field.
				Assert.Equal(2f, Editor.Setting<float>(SettingKey.Value41));
				Assert.Equal(2f, aspect.GetField().GetValue());
			}
		}

		//===================================
		//  JOB 7: SIDE PANEL, TABS, FOLDOUTS
		//===================================
		[Fact]
		public void TheSidePanelHidesAndShowsTabsSwitchAndFoldoutsFold()
		{
			using (Editor e = new Editor(Editor.Quad)) {
				TabPanel panel = Editor.Find<TabPanel>();
				CheckBoxToggle sidebar = Editor.Field<CheckBoxToggle>(Editor.Find<ViewOptionsPanel>(), "menuToggleCheckBox");
				// The checkbox both stores the side panel setting and shows or hides the TabPanel.
				e.Click(sidebar);
				Assert.False(Editor.Setting<bool>(SettingKey.Value7));
				Assert.False(panel.Visible);
				e.Click(sidebar);
				Assert.True(Editor.Setting<bool>(SettingKey.Value7));
				Assert.True(panel.Visible);

				Tab(e, AboutTab);
				Assert.Equal(1, Editor.Setting<int>(SettingKey.Value19));
				Assert.True(Editor.Find<AboutView>().Visible);
				Assert.False(Editor.Find<HelpView>().Visible);

				List<UiElement> sections = Sections(Editor.Find<AboutView>());
				// The first entry is a foldout header. Clicking it stores the folded state and
				// hides the content after it.
				e.Click(sections[0]);
				Assert.False(Editor.Setting<bool>(SettingKey.Value32));
				Assert.False(sections[1].Visible);
			}
		}

		[Fact]
		public void ATabClickedAwayFromBeforeItsChangeEndsCanBeChosenAgain()
		{
			using (Editor e = new Editor(Editor.Quad)) {
				List<IconButton> buttons = Editor.Field<List<IconButton>>(Editor.Find<TabPanel>(), "tabButtons");
				// Both clicks go to the window before the editor loop runs the first change on.
				foreach (int tab in new[] { AboutTab, PreferencesTab }) {
					Rect r = buttons[tab].GetHitRect(true);
					foreach (EventType type in new[] { EventType.MouseDown, EventType.MouseUp }) {
						// Events are built by hand and sent straight to the window. The press
						// carries click count 1 and the release 0.
						Event click = new Event();
						click.type = type;
						click.mousePosition = new Vector2(r.x + r.width / 2, r.y + r.height / 2);
						click.clickCount = type == EventType.MouseDown ? 1 : 0;
						e.Host.Window.SendEvent(click);
					}
				}
				e.Run("wait 1");
				// The later click wins once the editor loop has run.
				Assert.Equal(PreferencesTab, Editor.Setting<int>(SettingKey.Value19));
				Tab(e, AboutTab);
				Assert.Equal(AboutTab, Editor.Setting<int>(SettingKey.Value19));
			}
		}

		[Fact]
		public void HidingTheSidePanelClosesTheOpenDialog()
		{
			using (Editor e = new Editor(Editor.Quad)) {
				Tab(e, AboutTab);
				// The SaveMeshPanel's button opens the save dialog while the side panel is shown.
				e.Click(Editor.Find<IconButton>(Editor.Find<SaveMeshPanel>()));
				Assert.NotNull(DialogWindow.Current);
				e.Click(Editor.Field<CheckBoxToggle>(Editor.Find<ViewOptionsPanel>(), "menuToggleCheckBox"));
				Assert.Null(DialogWindow.Current);
			}
		}

		[Fact]
		public void EachAboutTabFoldoutFoldsOnlyItsOwnSection()
		{
			using (Editor e = new Editor(Editor.Quad)) {
				Tab(e, AboutTab);
				List<UiElement> sections = Sections(Editor.Find<AboutView>());
				// By the header and content pattern, 4 and 6 are headers, 5 and 7 their contents.
				FoldoutView export = (FoldoutView)sections[4], about = (FoldoutView)sections[6];
				e.Click(about);
				Assert.False(sections[7].Visible);
				Assert.True(sections[5].Visible);
				Assert.True(export.IsExpanded());
			}
		}

		//===================================
		//  JOB 8: STATUS BAR
		//===================================
		[Fact]
		public void TheStatusTextCountsTheSelectionShowsTooltipsAndClearsOnAnEmptySelection()
		{
			using (Editor e = new Editor(Editor.Quad)) {
				// UV (0, 0) is a corner of the quad, so the click selects one vertex. The status
				// text has two spaces before SELECTED.
				e.Run("move " + e.At(0, 0), "down " + e.At(0, 0), "up " + e.At(0, 0));
				Assert.Equal("1 VERTEX  SELECTED", Editor.Setting<string>(SettingKey.Value103));
				Rect r = Editor.Field<ToggleButton>(Editor.Find<ViewOptionsPanel>(), "lockSelectionToggle").GetHitRect(true);
				e.Run("move " + (r.x + 5) + " " + (r.y + 5));
				// Hovering a button replaces the count with its tooltip and shortcut.
				Assert.Equal("LOCK SELECTION  [L]", Editor.Setting<string>(SettingKey.Value103));
				// UV (0.8, 0.8) lies outside the quad's 0 to 0.5 square. Clicking there empties
				// the selection and clears the status text.
				e.Run("move " + e.At(0.8f, 0.8f), "down " + e.At(0.8f, 0.8f), "up " + e.At(0.8f, 0.8f));
				Assert.Null(Editor.Setting<string>(SettingKey.Value103));
			}
		}

		[Fact]
		public void TheMoveReadoutStaysInTheStatusTextWhileDragging()
		{
			using (Editor e = new Editor(Editor.Quad)) {
				// Pressing on a vertex and dragging it keeps the move readout in the status text
				// during the drag.
				e.Run("move " + e.At(0, 0), "down " + e.At(0, 0), "drag " + e.At(0.05f, 0), "drag " + e.At(0.1f, 0));
				Assert.StartsWith("MOVE ", Editor.Setting<string>(SettingKey.Value103));
			}
		}

		//===================================
		//  JOBS 46-48: UV CHANNELS
		//===================================
		[Fact]
		public void ChoosingAnotherUvChannelMakesTheEditsGoToIt()
		{
			using (Editor e = new Editor(Editor.Quad)) {
				AddSecondChannel(e, Inner);
				e.Click(OpenChannelList(e)[1]);
				// The channel setting follows the chosen button, and key T then fills only uv2.
				Assert.Equal(1, Editor.Setting<int>(SettingKey.Value14));
				e.Run("key T");
				Assert.Equal(Filled, e.Mesh().uv2);
				Assert.Equal(QuadUv, e.Mesh().uv);
			}
		}

		[Fact]
		public void AChannelThatDoesNotExistIgnoresClicks()
		{
			using (Editor e = new Editor(Editor.Quad)) {
				// The quad has no uv2, so the click leaves channel 0 selected and edits still go
				// to uv.
				e.Click(OpenChannelList(e)[1]);
				Assert.Equal(0, Editor.Setting<int>(SettingKey.Value14));
				e.Run("key T");
				Assert.Equal(Filled, e.Mesh().uv);
			}
		}

		[Fact]
		public void CreateWorksOnlyOnAnEmptyChannelAndDeleteOnlyOnAnExistingOne()
		{
			using (Editor e = new Editor(Editor.Quad)) {
				List<ToggleButton> channels = OpenChannelList(e);
				e.Click(channels[2], 1);
				// Channel 2 holds nothing, so only create is enabled. Creating gives uv3 one UV
				// per vertex, four in all.
				Assert.False(ContextButton("deleteButton").Enabled);
				Assert.False(ContextButton("copyButton").Enabled);
				e.Click(ContextButton("createButton"));
				Assert.Equal(4, e.Mesh().uv3.Length);
				e.Click(channels[0], 1);
				// Channel 0 exists, so create is disabled and delete empties uv.
				Assert.False(ContextButton("createButton").Enabled);
				e.Click(ContextButton("deleteButton"));
				Assert.Empty(e.Mesh().uv);
			}
		}

		[Fact]
		public void UndoTakesBackACreatedAndADeletedChannelOnTheMesh()
		{
			using (Editor e = new Editor(Editor.Quad)) {
				List<ToggleButton> channels = OpenChannelList(e);
				// Each channel action must undo as a single step on the mesh.
				ChannelAction(e, channels, 1, "createButton");
				e.Run("undo");
				Assert.Empty(e.Mesh().uv2);
				ChannelAction(e, channels, 0, "deleteButton");
				e.Run("undo");
				Assert.Equal(QuadUv, e.Mesh().uv);
			}
		}

		[Fact]
		public void ACopiedChannelIsPastedIntoAnotherAndUndoRestoresIt()
		{
			using (Editor e = new Editor(Editor.Quad)) {
				AddSecondChannel(e, Inner);
				List<ToggleButton> channels = OpenChannelList(e);
				ChannelAction(e, channels, 0, "copyButton");
				ChannelAction(e, channels, 1, "pasteButton");
				// Pasting copies channel 0's UVs over uv2, and one undo brings back the inner
				// square.
				Assert.Equal(QuadUv, e.Mesh().uv2);
				e.Run("undo");
				Assert.Equal(Inner, e.Mesh().uv2);
			}
		}

		[Fact]
		public void PasteWorksOnlyAfterACopyAndOncePerCopy()
		{
			using (Editor e = new Editor(Editor.Quad)) {
				AddSecondChannel(e, Inner);
				List<ToggleButton> channels = OpenChannelList(e);
				ChannelAction(e, channels, 0, "pasteButton");
				// A paste before any copy does nothing.
				Assert.Equal(QuadUv, e.Mesh().uv);
				ChannelAction(e, channels, 1, "copyButton");
				ChannelAction(e, channels, 0, "pasteButton");
				Assert.Equal(Inner, e.Mesh().uv);
				e.Run("key T");
				// After one paste the copy is used up, so this paste leaves T's filled square in
				// place.
				ChannelAction(e, channels, 0, "pasteButton");
				Assert.Equal(Filled, e.Mesh().uv);
			}
		}

		//===================================
		//  JOB 49: SAVE AS ASSET
		//===================================
		[Fact]
		public void SaveAsAssetWritesACopyThatTheGameObjectAndTheEditsThenUse()
		{
			using (Editor e = new Editor(Editor.Quad)) {
				Mesh original = e.Mesh();
				Tab(e, AboutTab);
				e.Click(Editor.Find<IconButton>(Editor.Find<SaveMeshPanel>()));
				// An editable mesh opens the same dialog without the warning.
				Assert.False(Editor.Field<bool>(Assert.IsType<SaveAsMeshDialog>(DialogWindow.Current), "warning"));
				e.Click(DialogOkButton());
				Assert.Null(DialogWindow.Current);
				Assert.NotSame(original, e.Mesh());
				Assert.Equal("Assets/uvtest0.asset", AssetDatabase.GetAssetPath(e.Mesh()));
				// The saved asset holds the copy, named as a clone of the original mesh.
				Assert.Contains("name: uvtest0(Clone)", File.ReadAllText(Saved("uvtest0.asset")));
				Tab(e, HelpTab);
				// The Help tab is reopened before key T, and T's edit lands on the saved copy
				// while the original keeps its UVs.
				e.Run("key T");
				Assert.Equal(Filled, e.Mesh().uv);
				Assert.Equal(QuadUv, original.uv);
			}
		}

		[Fact]
		public void WithoutReplaceTheSavedCopyLeavesTheGameObjectOnItsMesh()
		{
			string saved = Saved("kept.asset");
			try {
				using (Editor e = new Editor(Editor.Quad)) {
					Mesh original = e.Mesh();
					// The mesh name becomes the saved file's name, kept.asset.
					original.name = "kept";
					Tab(e, AboutTab);
					e.Click(Editor.Find<IconButton>(Editor.Find<SaveMeshPanel>()));
					// The dialog's first checkbox turns replacing off, so the object keeps its own
					// mesh even though the file is written.
					e.Click(Editor.Find<CheckBoxToggle>(DialogWindow.Current));
					Assert.False(Editor.Setting<bool>(SettingKey.Value105));
					e.Click(DialogOkButton());
					Assert.True(File.Exists(saved));
					Assert.Same(original, e.Mesh());
				}
			}
			finally { Delete(saved); }
		}

		[Fact]
		public void TheWarningSaveSkipsEditableMeshesStopsOutsideTheProjectAndStaysOpen()
		{
			using (Editor e = new Editor(Editor.Quad)) {
				Mesh editable = e.Mesh();
				// The stand-in's save panel answers with the mesh name: this one leads out of the project.
				GameObject scene = SceneObject("../../outside");
				Mesh readOnly = scene.GetComponent<MeshFilter>().sharedMesh;
				Select(e, e.Host.Objects[0], scene);
				e.Click(DialogOkButton());
				// Neither mesh changes and the dialog stays open.
				Assert.Same(editable, e.Mesh());
				Assert.Same(readOnly, scene.GetComponent<MeshFilter>().sharedMesh);
				Assert.IsType<SaveAsMeshDialog>(DialogWindow.Current);
				// The second editing session must not have entered editing.
				Assert.False(CommandRunner.Instance().Sessions[1].IsEditing);
			}
		}

		//===================================
		//  JOB 50: EXPORT FBX / OBJ
		//===================================
		/// <summary>The quad's UVs, a pair per triangle corner.</summary>
		private const string FbxUvs = "a: 0,0,0.5,0,0.5,0.5,0,0,0.5,0.5,0,0.5";

		private static void Export(Editor e, int button)
		{
			Tab(e, AboutTab);
			// The ExportMeshPanel's first child writes FBX and its second writes OBJ.
			e.Click(Editor.Children(Editor.Find<ExportMeshPanel>())[button]);
		}

		[Fact]
		public void ExportWritesTheMeshToFbxAndObj()
		{
			string fbx = Saved("model.fbx"), obj = Saved("model.obj");
			CultureInfo culture = CultureInfo.CurrentCulture;
			try {
				using (Editor e = new Editor(Editor.Quad)) {
					// Numbers are written with points whatever the machine's culture.
					CultureInfo.CurrentCulture = new CultureInfo("de-DE");
					Export(e, 0);
					string fbxText = File.ReadAllText(fbx);
					Assert.Contains("Model::uvtest0", fbxText);
					Assert.Contains("Name: \"UVChannel_1\"", fbxText);
					Assert.Contains(FbxUvs, fbxText);
					Export(e, 1);
					string[] objLines = File.ReadAllLines(obj);
					Assert.Contains("g uvtest0", objLines);
					Assert.Contains("vt 0.50000 0.50000", objLines);
					// The quad is written as two triangular faces, and the last export path is
					// remembered.
					Assert.Equal(2, objLines.Count(l => l.StartsWith("f ")));
					Assert.Equal(obj, Editor.Setting<string>(SettingKey.Value49));
				}
			}
			finally {
				CultureInfo.CurrentCulture = culture;
				Delete(fbx, obj);
			}
		}

		[Fact]
		public void ExportSavesNextToTheLastFileAndFallsBackToAssetsWhenItIsGone()
		{
			string folder = Path.Combine(Path.GetTempPath(), "uvtest-export");
			string last = Path.Combine(folder, "last.obj"), beside = Path.Combine(folder, "model.obj"), fallback = Saved("model.obj");
			try {
				Directory.CreateDirectory(folder);
				File.WriteAllText(last, "");
				using (Editor e = new Editor(Editor.Quad)) {
					// An existing last export file makes the next export land in the same folder.
					EditorSettings.Instance().SetSetting(SettingKey.Value49, last);
					Export(e, 1);
					Assert.True(File.Exists(beside));
					Assert.False(File.Exists(fallback));
					// A last path that no longer exists sends the export to Assets.
					EditorSettings.Instance().SetSetting(SettingKey.Value49, last + ".gone");
					Export(e, 1);
					Assert.True(File.Exists(fallback));
				}
			}
			finally {
				Delete(fallback);
				if (Directory.Exists(folder)) Directory.Delete(folder, true);
			}
		}

		//===================================
		//  JOB 51: RENDER PNG / SVG
		//===================================
		private static RenderPanel OpenRender(Editor e)
		{
			Tab(e, AboutTab);
			return Editor.Find<RenderPanel>();
		}

		[Fact]
		public void RenderWritesTheUvLayoutToPngAndSvg()
		{
			string png = Saved("uv.png"), svg = Saved("uv.svg");
			try {
				using (Editor e = new Editor(Editor.Quad)) {
					RenderPanel panel = OpenRender(e);
					e.Click(Editor.Field<IconButton>(panel, "renderPNGButton"));
					byte[] bytes = File.ReadAllBytes(png);
					// A PNG file starts with the byte 0x89 followed by the letters PNG.
					Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, bytes.Take(4).ToArray());
					Assert.Equal(png, Editor.Setting<string>(SettingKey.Value53));
					e.Click(Editor.Field<IconButton>(panel, "renderSVGButton"));
					string text = File.ReadAllText(svg);
					Assert.Contains("width=\"1024\" height=\"1024\"", text);
					// The quad has four outer edges and one shared diagonal, so the SVG holds five
					// lines. Corner (0.5, 0.5) × 1024 gives 512.
					Assert.Equal(5, text.Split("<line ").Length - 1);
					Assert.Contains("x1=\"512\" y1=\"512\"", text);
				}
			}
			finally { Delete(png, svg); }
		}

		[Fact]
		public void RenderSizeIsClampedAndHeightFollowsWidthOnlyWhileLocked()
		{
			string svg = Saved("uv.svg");
			try {
				using (Editor e = new Editor(Editor.Quad)) {
					RenderPanel panel = OpenRender(e);
					FloatField width = Editor.Field<FloatField>(panel, "widthInputField"), height = Editor.Field<FloatField>(panel, "heightInputField");
					Type(e, width.GetField(), "5000");
					// Width is clamped to 4096, and with the lock on at first, the height follows
					// it.
					Assert.Equal(4096f, Editor.Setting<float>(SettingKey.Value8));
					Assert.Equal(4096f, Editor.Setting<float>(SettingKey.Value9));
					Type(e, height.GetField(), "100");
					// While locked, a typed height is ignored.
					Assert.Equal(4096f, Editor.Setting<float>(SettingKey.Value9));

					e.Click(Editor.Field<CheckBoxToggle>(panel, "renderLockToggle"));
					Type(e, width.GetField(), "10");
					Type(e, height.GetField(), "100");
					// After the lock is turned off, a width of 10 is raised to the minimum of 32,
					// and the height takes its own value.
					Assert.Equal(32f, Editor.Setting<float>(SettingKey.Value8));
					Assert.Equal(100f, Editor.Setting<float>(SettingKey.Value9));
					e.Click(Editor.Field<IconButton>(panel, "renderSVGButton"));
					Assert.Contains("width=\"32\" height=\"100\"", File.ReadAllText(svg));
				}
			}
			finally { Delete(svg); }
		}

		//===================================
		//  JOB 54: GENERAL PREFERENCES
		//===================================
		private static GeneralSettingsView OpenGeneral(Editor e)
		{
			Tab(e, PreferencesTab);
			return Editor.Field<GeneralSettingsView>(Editor.Find<PreferencesView>(), "generalSettings");
		}

		[Fact]
		public void GeneralPreferencesChangeFromTheirWidgetsAndRestoreToDefaults()
		{
			using (Editor e = new Editor(Editor.Quad)) {
				GeneralSettingsView view = OpenGeneral(e);
				StepperControl grid = Editor.Field<StepperControl>(view, "gridSizeInputField");
				// The up arrow steps the grid from 50 to 55. Turning off the status bar also hides
				// the CommandProgressView.
				e.Click(Editor.Field<IconButton>(grid, "arrowUp"));
				e.Click(Editor.Field<CheckBoxToggle>(view, "statusBarCheckBox"));
				Type(e, Editor.Field<StepperControl>(view, "rotationSnapAngleInputField").GetField(), "30");
				Assert.Equal(55f, Editor.Setting<float>(SettingKey.Value1));
				Assert.False(Editor.Setting<bool>(SettingKey.Value20));
				Assert.False(Editor.Find<CommandProgressView>().Visible);
				Assert.Equal(30f, Editor.Setting<float>(SettingKey.Value59));

				// Restore puts back 50, the shown status bar and a snap angle of 5, and the grid
				// field must show 50 again.
				e.Click(Editor.Field<IconButton>(Editor.Find<PreferencesView>(), "restoreGeneralButton"));
				Assert.Equal(50f, Editor.Setting<float>(SettingKey.Value1));
				Assert.True(Editor.Setting<bool>(SettingKey.Value20));
				Assert.True(Editor.Find<CommandProgressView>().Visible);
				Assert.Equal(5f, Editor.Setting<float>(SettingKey.Value59));
				Assert.Equal(50f, grid.GetField().GetValue());
			}
		}

		[Fact]
		public void GeneralFieldsClampTheirRangeRevertBadTextAndMapTheZoomSpeed()
		{
			using (Editor e = new Editor(Editor.Quad)) {
				GeneralSettingsView view = OpenGeneral(e);
				FloatField2 grid = Editor.Field<StepperControl>(view, "gridSizeInputField").GetField();
				Type(e, grid, "500");
				// 500 is clamped to 200. Text that is not a number keeps 200 in both the setting
				// and the field.
				Assert.Equal(200f, Editor.Setting<float>(SettingKey.Value1));
				Type(e, grid, "big");
				Assert.Equal(200f, Editor.Setting<float>(SettingKey.Value1));
				Assert.Equal(200f, grid.GetValue());
				Type(e, Editor.Field<StepperControl>(view, "mouseZoomSpeedInputField").GetField(), "5");
				// A typed zoom speed of 5 is stored as 1.5, so the field and the setting use
				// different scales.
				Assert.Equal(1.5f, Editor.Setting<float>(SettingKey.Value4), 4);
			}
		}

		//===================================
		//  JOBS 55, 56: COLOURS
		//===================================
		private static EditorColorsView OpenEditorColours(Editor e)
		{
			Tab(e, PreferencesTab);
			return Editor.Field<EditorColorsView>(Editor.Find<PreferencesView>(), "editorSettings");
		}

		private static ColorSettingsPanel OpenUvColours(Editor e)
		{
			Tab(e, PreferencesTab);
			PreferencesView view = Editor.Find<PreferencesView>();
			// Clicking these two foldouts folds the general and editor sections so the UV colour
			// panel can be reached.
			e.Click(Editor.Field<FoldoutView>(view, "generalFoldout"));
			e.Click(Editor.Field<FoldoutView>(view, "editorFoldout"));
			return Editor.Field<ColorSettingsPanel>(view, "uvSettings");
		}

		[Fact]
		public void AnEditorColourTypedAsHexRecoloursTheCanvasAndRestoreResetsIt()
		{
			using (Editor e = new Editor(Editor.Quad)) {
				EditorColorsView view = OpenEditorColours(e);
				Type(e, Editor.Field<ColorField>(view, "backgroundColorView"), "FF112233");
				Assert.Equal("FF112233", Editor.Setting<string>(SettingKey.Value74));
				// The canvas reads the colour into a private field as soon as it is typed.
				Assert.Equal(Core.ColorUtility.FromHex("FF112233"), Editor.Field<Color>(e.Canvas, "backgroundRectColor"));

				e.Click(Editor.Field<IconButton>(Editor.Find<PreferencesView>(), "restoreEditorButton"));
				Assert.Equal("FF666666", Editor.Setting<string>(SettingKey.Value74));
				Assert.Equal(Core.ColorUtility.FromHex("FF666666"), Editor.Field<Color>(e.Canvas, "backgroundRectColor"));
			}
		}

		[Fact]
		public void RestoreEditorColoursAlsoResetsTheFreeformBorder()
		{
			using (Editor e = new Editor(Editor.Quad)) {
				EditorColorsView view = OpenEditorColours(e);
				ColorField field = Editor.Field<ColorField>(view, "transformToolColorView");
				Type(e, field, "FF112233");
				Assert.Equal("FF112233", Editor.Setting<string>(SettingKey.Value79));
				e.Click(Editor.Field<IconButton>(Editor.Find<PreferencesView>(), "restoreEditorButton"));
				Assert.Equal("FF80CCFF", Editor.Setting<string>(SettingKey.Value79));
				// The restore must also rewrite the field's text, not only the setting.
				Assert.Equal("FF80CCFF", Editor.Field<string>(field, "text"));
			}
		}

		[Fact]
		public void AColourFieldRevertsTextThatIsNotAnArgbHexColour()
		{
			using (Editor e = new Editor(Editor.Quad)) {
				ColorField field = Editor.Field<ColorField>(OpenEditorColours(e), "gridColorView");
				Type(e, field, "GG000000");
				// G is not a hex digit, so the field goes back to the stored default 20000000.
				Assert.Equal("20000000", Editor.Setting<string>(SettingKey.Value75));
				Assert.Equal("20000000", Editor.Field<string>(field, "text"));
				// Nine digits are rejected as well, since the colour needs exactly eight ARGB
				// digits.
				Type(e, field, "FF0000000");
				Assert.Equal("20000000", Editor.Setting<string>(SettingKey.Value75));
			}
		}

		[Fact]
		public void AUvColourTypedAsHexRecoloursTheUvsAndRestoreResetsIt()
		{
			using (Editor e = new Editor(Editor.Quad)) {
				ColorSettingsPanel panel = OpenUvColours(e);
				Type(e, Editor.Field<ColorField>(panel, "vertexColorView"), "FF112233");
				Assert.Equal("FF112233", Editor.Setting<string>(SettingKey.Value60));
				// The new vertex colour reaches the CommandRunner's UV drawer.
				Core.UvDrawer drawer = Editor.Field<Core.UvDrawer>(CommandRunner.Instance(), "drawer");
				Assert.Equal(Core.ColorUtility.FromHex("FF112233"), drawer.VertexColor);

				e.Click(Editor.Field<IconButton>(Editor.Find<PreferencesView>(), "restoreUVButton"));
				Assert.Equal("FFFFFFFF", Editor.Setting<string>(SettingKey.Value60));
				Assert.Equal(Core.ColorUtility.FromHex("FFFFFFFF"), drawer.VertexColor);
			}
		}

		[Fact]
		public void RestoreUvColoursAlsoResetsTheSelectingColourField()
		{
			using (Editor e = new Editor(Editor.Quad)) {
				ColorSettingsPanel panel = OpenUvColours(e);
				// The selecting colour is the tenth field, index 9, of the right column.
				ColorField selecting = (ColorField)Editor.Children(Editor.Field<LinearLayout>(panel, "linearLayoutVerticalRight"))[9];
				Type(e, selecting, "FF112233");
				Assert.Equal("FF112233", Editor.Setting<string>(SettingKey.Value67));
				e.Click(Editor.Field<IconButton>(Editor.Find<PreferencesView>(), "restoreUVButton"));
				Assert.Equal("FF88CCFF", Editor.Setting<string>(SettingKey.Value67));
				Assert.Equal("FF88CCFF", Editor.Field<string>(selecting, "text"));
			}
		}

		//===================================
		//  JOB 57: ABOUT LINKS
		//===================================
		[Fact]
		public void TheAboutButtonsOpenTheirLinks()
		{
			TextWriter console = Console.Out;
			StringWriter opened = new StringWriter();
			try {
				using (Editor e = new Editor(Editor.Quad)) {
					Tab(e, AboutTab);
					// Output is redirected only around the clicks, because each opened link is
					// written to the console. The original writer is put back in finally.
					Console.SetOut(opened);
					foreach (UiElement button in Editor.Children(Editor.Find<AboutPanel>()).OfType<IconButton>().ToList()) e.Click(button);
				}
			}
			finally { Console.SetOut(console); }
			// The four links are expected in the panel's button order. Splitting on newlines and
			// trimming drops the carriage returns and blank lines.
			Assert.Equal(new[] { "https://assetstore.example/content/uv-editor-plugin", "http://www.vendor.example/", "mailto:support@vendor.example", "https://assetstore.example/publisher/vendor" },
				opened.ToString().Split('\n', StringSplitOptions.RemoveEmptyEntries).Select(l => l.Trim()).ToArray());
		}
	}
}
