namespace weldatix.peltetra.pview
{
	[System.Reflection.ObfuscationAttribute(Exclude=true, ApplyToMembers=false)]
	public class PELTETRAMainView:Core.UiElement {
		/// <summary>
		/// Host window. It is used to read the docked state through reflection and to forward
		/// Repaint. Release clears it, so no window-bound method may run after that.
		/// </summary>
		private UnityEditor.EditorWindow editorWindow;
		private App.Widgets.UvEditorView uvEditor;
		private App.Widgets.ToolbarView toolbar;
		private App.Widgets.CommandProgressView commandProgressView;
		private App.Widgets.TabPanel tabPanel;
		private App.Widgets.Panel background;
		private App.Widgets.Panel toolbarShadow;
		private App.Widgets.Panel tabPanelShadow;
		private App.Widgets.Panel tabPanelBorder;
		private App.Widgets.Panel statusBarShadow;
		/// <summary>
		/// statusBarAnimation is linear progress from 0 (hidden) to 1 (shown). statusBarFactor is
		/// its eased value, and layout multiplies the status bar height by it. tabPanelAnimation
		/// and tabPanelFactor do the same for the tab panel width.
		/// </summary>
		private float statusBarAnimation;
		private float statusBarFactor;
		private float tabPanelAnimation;
		private float tabPanelFactor;
		/// <summary>
		/// Getter of EditorWindow's non-public docked property. It is resolved once in the
		/// constructor and invoked on every update.
		/// </summary>
		private System.Reflection.MethodInfo dockedGetter;
		public PELTETRAMainView(UnityEditor.EditorWindow window)
		{
			editorWindow = window;
			// NonPublic is required because docked is not a public property of EditorWindow.
			System.Reflection.BindingFlags flags = System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic;
			// If no property named docked is found, GetProperty returns null and this chained call
			// throws, so construction fails.
			dockedGetter = typeof(UnityEditor.EditorWindow).GetProperty("docked", flags).GetGetMethod(true);
			// Both statics are shared by every UiElement. isInited checks exactly these two, and
			// Release sets both back to null.
			global::Core.UiElement.EventState = new Core.ToolHost();
			global::Core.UiElement.Root = this;
			background = new App.Widgets.Panel(global::Core.ToolCommand.Value162);
			uvEditor = new App.Widgets.UvEditorView();
			toolbar = new App.Widgets.ToolbarView();
			// The toolbar height is fixed at 30. The editor starts right below it, and OnLayout
			// subtracts the same 30 from the editor height.
			toolbar.Height.Size = 30f;
			((Core.UiElement)uvEditor).SetY(toolbar.GetY() + toolbar.Height.Size);
			commandProgressView = new App.Widgets.CommandProgressView();
			// The status bar is 21 px high. OnLayout and RefreshLayout scale this by
			// statusBarFactor, so the editor gives up only the visible part of the bar.
			commandProgressView.Height.Size = 21f;
			// Animation starts at its end state, 1 or 0, as the setting asks. The bar therefore
			// appears already open or closed instead of sliding on first display.
			// SettingKey.Value20 is the same key the STATUS BAR checkbox in GeneralSettingsView is
			// bound to.
			statusBarAnimation = global::Core.EditorSettings.Instance().GetSetting<bool>(global::Core.SettingKey.Value20) ? 1 : 0;
			statusBarFactor = statusBarAnimation;
			PELTETRAMainView view = this;
			// Icons pair by index with the three pages passed next. Value129 goes with HelpView,
			// Value128 with AboutView and Value127 with PreferencesView.
			Core.ToolCommand[] tabIcons = new Core.ToolCommand[]
			{ global::Core.ToolCommand.Value129
			, global::Core.ToolCommand.Value128
			, global::Core.ToolCommand.Value127
			};
			view.tabPanel = new App.Widgets.TabPanel(tabIcons, new Core.UiElement[]
			{ new App.Widgets.HelpView(uvEditor)
			, new App.Widgets.AboutView(uvEditor)
			, new App.Widgets.PreferencesView(uvEditor)
			});
			// The tab panel is 214 wide. Layout shifts and shrinks the other widgets by 214 times
			// tabPanelFactor.
			tabPanel.Width.Size = 214f;
			// Same start-at-end-state rule as the status bar, driven by SettingKey.Value7.
			tabPanelAnimation = global::Core.EditorSettings.Instance().GetSetting<bool>(global::Core.SettingKey.Value7) ? 1 : 0;
			tabPanelFactor = tabPanelAnimation;
			toolbarShadow = new App.Widgets.Panel(global::Core.ToolCommand.Value112);
			// The toolbar shadow is placed at the toolbar's bottom edge, y = toolbar y + 30. After
			// this only its width is updated.
			toolbarShadow.SetY(toolbar.GetY() + toolbar.Height.Size);
			tabPanelShadow = new App.Widgets.Panel(global::Core.ToolCommand.Value111);
			statusBarShadow = new App.Widgets.Panel(global::Core.ToolCommand.Value109);
			tabPanelBorder = new App.Widgets.Panel(global::Core.ToolCommand.Value110);
			// Children are added in a fixed order: background first, then the editor, shadows and
			// bars, tabPanelBorder after tabPanel, and the toolbar last. Place any new widget in
			// this order relative to the ones it overlaps.
			this.AddChild((Core.UiElement)background);
			this.AddChild((Core.UiElement)uvEditor);
			this.AddChild((Core.UiElement)toolbarShadow);
			this.AddChild((Core.UiElement)statusBarShadow);
			this.AddChild((Core.UiElement)commandProgressView);
			this.AddChild((Core.UiElement)tabPanelShadow);
			this.AddChild((Core.UiElement)tabPanel);
			this.AddChild((Core.UiElement)tabPanelBorder);
			this.AddChild((Core.UiElement)toolbar);
			// Runs the selection check once so a selection present at startup resets pan, zoom and
			// command state. It needs uvEditor already assigned, so it must stay after the
			// children are built.
			selectedGameObjectChanged();
		}
		[System.Reflection.ObfuscationAttribute(Exclude=true)]
		public void dispose()
		{
			Destroy();
		}
		public override void Release()
		{
			// Clearing Root and EventState makes isInited return false. The singleton Release
			// calls that follow drop the shared settings, command, texture, selection and material
			// state.
			global::Core.UiElement.Root = null;
			global::Core.UiElement.EventState = null;
			global::Core.EditorSettings.Instance().Release();
			global::Core.CommandRunner.Instance().Release();
			global::Core.TextureCache.Instance().Release();
			global::Core.SelectionTracker.Instance().Release();
			global::Core.MaterialCache.Instance().ReleaseMaterials();
			// After these fields are nulled, update, Repaint and selectedGameObjectChanged would
			// dereference null. None of them may be called after Release.
			uvEditor = null;
			toolbar = null;
			tabPanel = null;
			editorWindow = null;
			commandProgressView = null;
		}
		[System.Reflection.ObfuscationAttribute(Exclude=true)]
		public bool isInited()
		{
			// True from construction until Release, since only those two places set or clear these
			// statics in this view.
			return global::Core.UiElement.EventState != null && global::Core.UiElement.Root != null;
		}
		[System.Reflection.ObfuscationAttribute(Exclude=true)]
		public bool onSceneGUIDelegate(UnityEditor.SceneView sceneView)
		{
			// Scene view events are handed to the SelectionTool singleton, and its bool result is
			// returned unchanged.
			return global::UvEditing.SelectionTool.GetInstance().HandleSceneEvent(sceneView);
		}
		[System.Reflection.ObfuscationAttribute(Exclude=true)]
		public void update(int width, int height)
		{
			// The reflected getter is invoked on every call, so docking changes are picked up on
			// the next update. DockState becomes 0 when the window is floating and 2 when it is
			// docked.
			if(!(bool)((System.Reflection.MethodBase)dockedGetter).Invoke((object)editorWindow, (object[])null)) global::Core.UiElement.DockState = 0;
			else  global::Core.UiElement.DockState = 2;
			// Layout and drawing run in the base Update, using the window size passed in.
			this.Update(width, height);
		}
		[System.Reflection.ObfuscationAttribute(Exclude=true)]
		public void selectedGameObjectChanged()
		{
			// When SettingKey.Value17 is true, selection changes are ignored and the current view
			// state is kept.
			if(!global::Core.EditorSettings.Instance().GetSetting<bool>(global::Core.SettingKey.Value17)) {
				// The view resets only when RefreshSelection reports a change: pan goes to the
				// origin, any open dialog closes, the command runner resets and Zoom becomes 0.
				// Zoom 0 is the marker OnLayout uses to refit the view. Invalidate makes that
				// layout pass happen.
				if(global::Core.SelectionTracker.Instance().RefreshSelection()) {
					uvEditor.PanOffset = default(UnityEngine.Vector2);
					if(global::App.Widgets.DialogWindow.Current != null) global::App.Widgets.DialogWindow.Current.Close();
					global::Core.CommandRunner.Instance().Reset();
					uvEditor.Zoom = 0f;
					Invalidate();
				}
			}
		}
		[System.Reflection.ObfuscationAttribute(Exclude=true)]
		public override void Repaint()
		{
			// Repaint is forwarded to the host EditorWindow, so the whole window redraws rather
			// than one element.
			editorWindow.Repaint();
		}
		[System.Reflection.ObfuscationAttribute(Exclude=true)]
		public void undoRedoPerformed()
		{
			// After undo or redo, the command runner refreshes its state first. Only then does the
			// window repaint, so it shows the restored data.
			global::Core.CommandRunner.Instance().Refresh();
			Repaint();
		}
		protected override void OnLayout(Core.UiElement.ElementBounds horizontal, Core.UiElement.ElementBounds vertical)
		{
			// OnLayout sets sizes, and RefreshLayout sets positions. Both scale by the same eased
			// factors, so sizes and positions stay consistent during a slide.
			base.OnLayout(horizontal, vertical);
			background.SetSize(Width.Actual, Height.Actual);
			tabPanel.Height.Size = Height.Actual;
			tabPanel.UpdateBounds();
			// Worked example, window 800x600 with tabPanelFactor 1: the toolbar, status bar,
			// editor and shadows get width 800 - 214 = 586. With factor 0 they span all 800, and
			// values in between slide smoothly.
			toolbar.Width.Size = Width.Actual - tabPanel.Width.Actual * tabPanelFactor;
			commandProgressView.Width.Size = toolbar.Width.Size;
			uvEditor.Width.Size = Width.Actual - tabPanel.Width.Actual * tabPanelFactor;
			// Editor height = H - 30 - 21 * statusBarFactor. For a 600-high window that is 549
			// with the status bar fully shown and 570 with it hidden.
			uvEditor.Height.Size = Height.Actual - toolbar.Height.Size - commandProgressView.Height.Size * statusBarFactor;
			toolbarShadow.Width.Size = Width.Actual - tabPanel.Width.Actual * tabPanelFactor;
			// The tab shadow runs from one pixel below the toolbar to the bottom. RefreshLayout
			// sets its y to toolbar y + toolbar height + 1 to match.
			tabPanelShadow.Height.Size = Height.Actual - toolbar.GetY() - toolbar.Height.Size - 1f;
			statusBarShadow.Width.Size = Width.Actual - tabPanel.Width.Actual * tabPanelFactor;
			tabPanelBorder.Height.Size = Height.Actual;
			// Zoom 0 means not yet fitted. The fit takes 80% of the shorter editor side, truncated
			// to int: a 586x549 editor gives minSide 549 and Zoom 439. If minSide * 0.8 is below
			// 1, the cast yields 0 again and fitting repeats on the next layout.
			if(uvEditor.Zoom == 0f) {
				float minSide = uvEditor.Width.Size > uvEditor.Height.Size ? uvEditor.Height.Size : uvEditor.Width.Size;
				uvEditor.Zoom = (int)(minSide * 0.8f);
				// AspectScale comes from SettingKey.Value41, which restoreTextureButtonHandler
				// also resets.
				uvEditor.AspectScale = global::Core.EditorSettings.Instance().GetSetting<float>(global::Core.SettingKey.Value41);
				// For aspect above 1, Zoom is divided and pan x moves by half the width lost.
				// Aspect 2 gives Zoom 219.5 and PanOffset.x = -(439.2 - 219.5) / 2 = -109.85.
				// Otherwise Zoom is kept and the scaled width is used: aspect 0.5 gives -(219.6 -
				// 439) / 2 = 109.7. Aspect 1 gives about -0.1, from the int truncation. Only
				// PanOffset.x is touched here.
				if(uvEditor.AspectScale > 1f) {
					uvEditor.Zoom /= uvEditor.AspectScale;
					uvEditor.PanOffset.x = -(minSide * 0.8f - uvEditor.Zoom) / 2f;
				}
				else 
					uvEditor.PanOffset.x = -(minSide * 0.8f * uvEditor.AspectScale - uvEditor.Zoom) / 2f;
			}
		}
		protected override void RefreshLayout()
		{
			base.RefreshLayout();
			// The editor's clip rectangle is rebuilt from its current bounds on every pass,
			// because its size changes while the bars slide.
			uvEditor.ClipRect = new System.Nullable<UnityEngine.Rect>(new UnityEngine.Rect(uvEditor.GetX(), uvEditor.GetY(), uvEditor.Width.Actual, uvEditor.Height.Actual));
			// The tab panel slides in from the right: x = W - 214 * factor. In an 800-wide window
			// that is 586 when fully shown and 800, just past the right edge, when hidden. Its
			// shadow sits directly to its left.
			tabPanel.SetX(Width.Actual - tabPanel.Width.Actual * tabPanelFactor);
			tabPanelShadow.SetX(tabPanel.GetX() - tabPanelShadow.Width.Actual);
			tabPanelShadow.SetY(toolbar.GetY() + toolbar.Height.Actual + 1f);
			// The status bar slides up from the bottom: y = H - 21 * factor. That is 579 in a
			// 600-high window when shown and 600 when hidden. Its shadow is placed right above it
			// using the shadow's own height.
			commandProgressView.SetY(Height.Actual - commandProgressView.Height.Actual * statusBarFactor);
			statusBarShadow.SetY(commandProgressView.GetY() - statusBarShadow.Height.Actual);
			bool statusBarEnabled = global::Core.EditorSettings.Instance().GetSetting<bool>(global::Core.SettingKey.Value20);
			// The bar is hidden only once the setting is off and the slide-out has reached 0.
			// While sliding it stays visible so the motion can be seen.
			if(!statusBarEnabled && statusBarAnimation <= 0f) {
				commandProgressView.Visible = false;
			}
			else 
			{
				commandProgressView.Visible = true;
				// Progress moves 3 units per second toward the target and is clamped to [0, 1], so
				// a full slide takes about a third of a second. For example, a delta of 0.05 s
				// adds 0.15. The eased factor feeds the next OnLayout. Invalidate requests another
				// pass, which keeps the slide going until progress reaches 0 or 1, where this
				// branch stops.
				if((statusBarEnabled && statusBarAnimation < 1f) || (!statusBarEnabled && statusBarAnimation > 0f)) {
					statusBarAnimation = UnityEngine.Mathf.Clamp01(statusBarAnimation + (statusBarEnabled ? 3f : -3f) * global::Core.DeltaTimer.GetDeltaTime());
					statusBarFactor = global::UvEditing.Easing.EaseInOutQuad(0f, 1f, statusBarAnimation);
					Invalidate();
				}
			}
			bool tabPanelEnabled = global::Core.EditorSettings.Instance().GetSetting<bool>(global::Core.SettingKey.Value7);
			if(!tabPanelEnabled && tabPanelAnimation <= 0f) {
				tabPanel.Visible = false;
			}
			else 
			{
				tabPanel.Visible = true;
				// Same slide logic as the status bar, driven by SettingKey.Value7 and applied to
				// the tab panel width.
				if((tabPanelEnabled && tabPanelAnimation < 1f) || (!tabPanelEnabled && tabPanelAnimation > 0f)) {
					tabPanelAnimation = UnityEngine.Mathf.Clamp01(tabPanelAnimation + (tabPanelEnabled ? 3f : -3f) * global::Core.DeltaTimer.GetDeltaTime());
					tabPanelFactor = global::UvEditing.Easing.EaseInOutQuad(0f, 1f, tabPanelAnimation);
					Invalidate();
				}
			}
			// An open dialog is anchored 5 px left of the tab panel's left edge and 5 px above the
			// status bar's top. It therefore follows both slides as they animate.
			if(global::App.Widgets.DialogWindow.Current != null) {
				global::App.Widgets.DialogWindow.Current.SetX(tabPanel.GetX() - global::App.Widgets.DialogWindow.Current.Width.Size - 5f);
				global::App.Widgets.DialogWindow.Current.SetY(commandProgressView.GetY() - global::App.Widgets.DialogWindow.Current.Height.Size - 5f);
			}
		}
	}
}
namespace App.Widgets
{
	/// <summary>
	/// Status bar strip. The left side shows a status text read from a setting. The right side
	/// holds a progress bar and a cancel button, visible only while the command runner reports a
	/// running command.
	/// </summary>
	public class CommandProgressView:Panel {
		private TitleLabel label;
		private Core.UiElement commandProgressBarView;
		private ProgressBar commandProgressBar;
		public CommandProgressView():base(global::Core.ToolCommand.Value18)
		{
			// The label starts empty. Draw replaces its text on every draw from the setting.
			label = new TitleLabel("");
			((Core.UiElement)label).SetX(6f);
			label.SetY(7f);
			label.SetFontSize(9);
			this.AddChild((Core.UiElement)label);
			// This container is 127x21. It groups a background panel, a 100x9 progress bar at (7,
			// 6) and the cancel button at (110, 4). OnLayout right-aligns it inside the strip.
			commandProgressBarView = new Panel(global::Core.ToolCommand.Value23);
			commandProgressBarView.Width.Size = 127f;
			commandProgressBarView.Height.Size = 21f;
			this.AddChild(commandProgressBarView);
			Panel progressBackground = new Panel(global::Core.ToolCommand.Value35);
			commandProgressBarView.AddChild((Core.UiElement)progressBackground);
			commandProgressBar = new ProgressBar();
			commandProgressBar.Width.Size = 100f;
			commandProgressBar.Height.Size = 9f;
			commandProgressBar.SetPosition(7f, 6f);
			commandProgressBarView.AddChild((Core.UiElement)commandProgressBar);
			IconButton cancelButton = new IconButton(global::Core.ToolCommand.Value71, global::Core.ToolCommand.Value24, global::Core.ToolCommand.Value23);
			// Escape cancels through the same path as a click. Both end in CommandRunner.Cancel.
			cancelButton.AddShortcut(new Core.KeyShortcut(UnityEngine.KeyCode.Escape, new Core.ShortcutHandler(cancelShortcut), false, false, false, false, true));
			cancelButton.AddClickHandler(new Core.ButtonClickHandler(commandCancelButtonClickHandler));
			((Core.UiElement)cancelButton).SetX(110f);
			cancelButton.SetY(4f);
			commandProgressBarView.AddChild((Core.UiElement)cancelButton);
		}
		protected override void OnLayout(Core.UiElement.ElementBounds horizontal, Core.UiElement.ElementBounds vertical)
		{
			base.OnLayout(horizontal, vertical);
			label.Width.Size = Width.Actual;
			label.Height.Size = Height.Actual;
			// Right alignment: x = width - 127. A 586-wide strip places the container at 459.
			commandProgressBarView.SetX(Width.Actual - commandProgressBarView.Width.Size);
			// Progress is read only while a command runs. When none runs, the container is hidden
			// and the bar keeps its last value.
			bool isRunning = global::Core.CommandRunner.Instance().IsRunning();
			commandProgressBarView.Visible = isRunning;
			if(isRunning) {
				float progress = global::Core.CommandRunner.Instance().GetProgress();
				commandProgressBar.SetProgress(progress);
			}
		}
		protected override void Draw()
		{
			base.Draw();
			// The status text is re-read from SettingKey.Value103 on every draw. Null hides the
			// label; any other string, including an empty one, is shown.
			string status = global::Core.EditorSettings.Instance().GetSetting<string>(global::Core.SettingKey.Value103);
			if(status == null) {
				label.Visible = false;
			}
			else 
			{
				label.SetTitle(status);
				label.Visible = true;
			}
		}
		private void commandCancelButtonClickHandler(Core.UiElement sender)
		{
			// Cancel goes straight to the runner singleton and ignores sender, which is why the
			// shortcut passes null.
			global::Core.CommandRunner.Instance().Cancel();
		}
		private void cancelShortcut(Core.KeyShortcut shortcut)
		{
			commandCancelButtonClickHandler(null);
		}
	}
	/// <summary>
	/// Toolbar strip with three child panels. The first keeps its default x, the second is placed
	/// near the horizontal center, and the third is right-aligned.
	/// </summary>
	public class ToolbarView:Panel {
		private TransformModePanel toolsView;
		private ElementModePanel typeView;
		private ViewOptionsPanel optionsView;
		public ToolbarView():base(global::Core.ToolCommand.Value23)
		{
			toolsView = new TransformModePanel();
			this.AddChild((Core.UiElement)toolsView);
			typeView = new ElementModePanel();
			this.AddChild((Core.UiElement)typeView);
			optionsView = new ViewOptionsPanel();
			this.AddChild((Core.UiElement)optionsView);
		}
		public override void Release()
		{
			// The base releases children first, then the references to them are dropped.
			base.Release();
			toolsView = null;
			typeView = null;
			optionsView = null;
		}
		protected override void RefreshLayout()
		{
			base.RefreshLayout();
			// x = floor(W / 2) - 62.9. For W = 586 that is 293 - 62.9 = 230.1. optionsView then
			// sits with its right edge flush with the toolbar's right edge.
			typeView.SetX(UnityEngine.Mathf.Floor(Width.Actual / 2f) - 62.9f);
			optionsView.SetX(Width.Actual - optionsView.Width.Actual);
		}
	}
	/// <summary>
	/// Scrollable page of four collapsible settings sections. Each section has a restore button in
	/// its header that resets a fixed list of setting keys and reloads that section's widgets.
	/// </summary>
	public class PreferencesView:ScrollBar {
		private LinearLayout verticalLinearLayout;
		private GeneralSettingsView generalSettings;
		private EditorColorsView editorSettings;
		private ColorSettingsPanel uvSettings;
		private TileTransformPanel textureSettings;
		private IconButton restoreGeneralButton;
		private IconButton restoreEditorButton;
		private IconButton restoreUVButton;
		private IconButton restoreTextureButton;
		private FoldoutView generalFoldout;
		private FoldoutView editorFoldout;
		private FoldoutView uvFoldout;
		private FoldoutView textureFoldout;
		private Panel delimeter;
		public PreferencesView(UvEditorView uvEditor):base(global::Core.ToolCommand.Value92, global::Core.ToolCommand.Value93, global::Core.ToolCommand.Value94)
		{
			// Each section follows the same pattern. The foldout is added to the layout, and its
			// content is handed to the foldout with SetContent. The content is also added to the
			// layout right after the foldout, as a sibling. The restore button becomes a child of
			// the foldout itself.
			verticalLinearLayout = new LinearLayout(false, true);
			this.SetContent((Core.UiElement)verticalLinearLayout);
			generalFoldout = new FoldoutView(global::Core.ToolCommand.Value106, global::Core.ToolCommand.Value41, global::Core.ToolCommand.Value42, global::Core.SettingKey.Value35);
			verticalLinearLayout.AddChild((Core.UiElement)generalFoldout);
			generalSettings = new GeneralSettingsView();
			generalFoldout.SetContent((Core.UiElement)generalSettings);
			verticalLinearLayout.AddChild((Core.UiElement)generalSettings);
			restoreGeneralButton = new IconButton(global::Core.ToolCommand.Value89, global::Core.ToolCommand.Value20, global::Core.ToolCommand.Value20);
			restoreGeneralButton.AddClickHandler(new Core.ButtonClickHandler(restoreGeneralButtonHandler));
			((Core.UiElement)generalFoldout).AddChild((Core.UiElement)restoreGeneralButton);
			editorFoldout = new FoldoutView(global::Core.ToolCommand.Value105, global::Core.ToolCommand.Value41, global::Core.ToolCommand.Value42, global::Core.SettingKey.Value36);
			verticalLinearLayout.AddChild((Core.UiElement)editorFoldout);
			editorSettings = new EditorColorsView(uvEditor);
			editorFoldout.SetContent((Core.UiElement)editorSettings);
			verticalLinearLayout.AddChild((Core.UiElement)editorSettings);
			restoreEditorButton = new IconButton(global::Core.ToolCommand.Value89, global::Core.ToolCommand.Value20, global::Core.ToolCommand.Value20);
			restoreEditorButton.AddClickHandler(new Core.ButtonClickHandler(restoreEditorButtonHandler));
			((Core.UiElement)editorFoldout).AddChild((Core.UiElement)restoreEditorButton);
			uvFoldout = new FoldoutView(global::Core.ToolCommand.Value108, global::Core.ToolCommand.Value41, global::Core.ToolCommand.Value42, global::Core.SettingKey.Value37);
			verticalLinearLayout.AddChild((Core.UiElement)uvFoldout);
			uvSettings = new ColorSettingsPanel();
			uvFoldout.SetContent((Core.UiElement)uvSettings);
			verticalLinearLayout.AddChild((Core.UiElement)uvSettings);
			restoreUVButton = new IconButton(global::Core.ToolCommand.Value89, global::Core.ToolCommand.Value20, global::Core.ToolCommand.Value20);
			restoreUVButton.AddClickHandler(new Core.ButtonClickHandler(restoreUVButtonHandler));
			((Core.UiElement)uvFoldout).AddChild((Core.UiElement)restoreUVButton);
			textureFoldout = new FoldoutView(global::Core.ToolCommand.Value107, global::Core.ToolCommand.Value41, global::Core.ToolCommand.Value42, global::Core.SettingKey.Value38);
			verticalLinearLayout.AddChild((Core.UiElement)textureFoldout);
			textureSettings = new TileTransformPanel();
			textureFoldout.SetContent((Core.UiElement)textureSettings);
			verticalLinearLayout.AddChild((Core.UiElement)textureSettings);
			restoreTextureButton = new IconButton(global::Core.ToolCommand.Value89, global::Core.ToolCommand.Value20, global::Core.ToolCommand.Value20);
			restoreTextureButton.AddClickHandler(new Core.ButtonClickHandler(restoreTextureButtonHandler));
			((Core.UiElement)textureFoldout).AddChild((Core.UiElement)restoreTextureButton);
			// A trailing delimiter panel closes the list; RefreshLayout ties its visibility to the
			// last section.
			delimeter = new Panel(global::Core.ToolCommand.Value34);
			verticalLinearLayout.AddChild((Core.UiElement)delimeter);
		}
		public override void Release()
		{
			base.Release();
			generalSettings = null;
			editorSettings = null;
			uvSettings = null;
			delimeter = null;
		}
		protected override void RefreshLayout()
		{
			base.RefreshLayout();
			// The delimiter shows only while the last section's content is visible.
			delimeter.Visible = textureSettings.Visible;
			IconButton generalButton = restoreGeneralButton;
			IconButton editorButton = restoreEditorButton;
			IconButton uvButton = restoreUVButton;
			float buttonX;
			((Core.UiElement)restoreTextureButton).SetX(buttonX = verticalLinearLayout.Width.Size - 40f);
			((Core.UiElement)uvButton).SetX(buttonX = buttonX);
			((Core.UiElement)editorButton).SetX(buttonX = buttonX);
			((Core.UiElement)generalButton).SetX(buttonX);
			// Each restore button is shown only while its own foldout is expanded.
			restoreGeneralButton.Visible = generalFoldout.IsExpanded();
			restoreEditorButton.Visible = editorFoldout.IsExpanded();
			restoreUVButton.Visible = uvFoldout.IsExpanded();
			restoreTextureButton.Visible = textureFoldout.IsExpanded();
		}
		private void restoreGeneralButtonHandler(Core.UiElement sender)
		{
			// Resets exactly the six keys that GeneralSettingsView edits, then reloads its fields
			// so they show the defaults. Without LoadSettings the fields would keep displaying the
			// old numbers.
			global::Core.EditorSettings.Instance().RestoreDefault(global::Core.SettingKey.Value1);
			global::Core.EditorSettings.Instance().RestoreDefault(global::Core.SettingKey.Value20);
			global::Core.EditorSettings.Instance().RestoreDefault(global::Core.SettingKey.Value4);
			global::Core.EditorSettings.Instance().RestoreDefault(global::Core.SettingKey.Value5);
			global::Core.EditorSettings.Instance().RestoreDefault(global::Core.SettingKey.Value59);
			global::Core.EditorSettings.Instance().RestoreDefault(global::Core.SettingKey.Value104);
			generalSettings.LoadSettings();
		}
		private void restoreEditorButtonHandler(Core.UiElement sender)
		{
			// These eight keys are the ones EditorColorsView's color fields are bound to.
			// LoadColors reloads them and also refreshes the editor's colors.
			global::Core.EditorSettings.Instance().RestoreDefault(global::Core.SettingKey.Value74);
			global::Core.EditorSettings.Instance().RestoreDefault(global::Core.SettingKey.Value75);
			global::Core.EditorSettings.Instance().RestoreDefault(global::Core.SettingKey.Value78);
			global::Core.EditorSettings.Instance().RestoreDefault(global::Core.SettingKey.Value77);
			global::Core.EditorSettings.Instance().RestoreDefault(global::Core.SettingKey.Value76);
			global::Core.EditorSettings.Instance().RestoreDefault(global::Core.SettingKey.Value80);
			global::Core.EditorSettings.Instance().RestoreDefault(global::Core.SettingKey.Value81);
			global::Core.EditorSettings.Instance().RestoreDefault(global::Core.SettingKey.Value79);
			editorSettings.LoadColors();
		}
		private void restoreUVButtonHandler(Core.UiElement sender)
		{
			// Resets twelve keys, then asks the UV color panel to resync its widgets from the
			// settings.
			global::Core.EditorSettings.Instance().RestoreDefault(global::Core.SettingKey.Value60);
			global::Core.EditorSettings.Instance().RestoreDefault(global::Core.SettingKey.Value61);
			global::Core.EditorSettings.Instance().RestoreDefault(global::Core.SettingKey.Value62);
			global::Core.EditorSettings.Instance().RestoreDefault(global::Core.SettingKey.Value64);
			global::Core.EditorSettings.Instance().RestoreDefault(global::Core.SettingKey.Value65);
			global::Core.EditorSettings.Instance().RestoreDefault(global::Core.SettingKey.Value66);
			global::Core.EditorSettings.Instance().RestoreDefault(global::Core.SettingKey.Value68);
			global::Core.EditorSettings.Instance().RestoreDefault(global::Core.SettingKey.Value69);
			global::Core.EditorSettings.Instance().RestoreDefault(global::Core.SettingKey.Value70);
			global::Core.EditorSettings.Instance().RestoreDefault(global::Core.SettingKey.Value67);
			global::Core.EditorSettings.Instance().RestoreDefault(global::Core.SettingKey.Value72);
			global::Core.EditorSettings.Instance().RestoreDefault(global::Core.SettingKey.Value63);
			uvSettings.SyncColorsFromSettings();
		}
		private void restoreTextureButtonHandler(Core.UiElement sender)
		{
			// Resets ten keys, including Value41, which the main view's OnLayout reads as
			// AspectScale when fitting zoom. The texture panel then resyncs from the settings.
			global::Core.EditorSettings.Instance().RestoreDefault(global::Core.SettingKey.Value39);
			global::Core.EditorSettings.Instance().RestoreDefault(global::Core.SettingKey.Value40);
			global::Core.EditorSettings.Instance().RestoreDefault(global::Core.SettingKey.Value42);
			global::Core.EditorSettings.Instance().RestoreDefault(global::Core.SettingKey.Value41);
			global::Core.EditorSettings.Instance().RestoreDefault(global::Core.SettingKey.Value45);
			global::Core.EditorSettings.Instance().RestoreDefault(global::Core.SettingKey.Value43);
			global::Core.EditorSettings.Instance().RestoreDefault(global::Core.SettingKey.Value44);
			global::Core.EditorSettings.Instance().RestoreDefault(global::Core.SettingKey.Value48);
			global::Core.EditorSettings.Instance().RestoreDefault(global::Core.SettingKey.Value46);
			global::Core.EditorSettings.Instance().RestoreDefault(global::Core.SettingKey.Value47);
			textureSettings.SyncFromSettings();
		}
	}
	/// <summary>
	/// Scrollable page of four collapsible sections built with the same foldout-plus-sibling
	/// pattern as PreferencesView, but without restore buttons. Of these sections, only RenderPanel
	/// receives the UV editor.
	/// </summary>
	public class AboutView:ScrollBar {
		private LinearLayout verticalLinearLayout;
		private Panel delimeter;
		private AboutPanel about;
		public AboutView(UvEditorView uvEditor):base(global::Core.ToolCommand.Value92, global::Core.ToolCommand.Value93, global::Core.ToolCommand.Value94)
		{
			verticalLinearLayout = new LinearLayout(false, true);
			// Stretch makes the layout span the scroll view's width.
			verticalLinearLayout.Width.Alignment = global::Core.UiElement.ElementAlignment.Stretch;
			this.SetContent((Core.UiElement)verticalLinearLayout);
			FoldoutView renderFoldout = new FoldoutView(global::Core.ToolCommand.Value88, global::Core.ToolCommand.Value41, global::Core.ToolCommand.Value42, global::Core.SettingKey.Value32);
			verticalLinearLayout.AddChild((Core.UiElement)renderFoldout);
			RenderPanel renderPanel = new RenderPanel(uvEditor);
			renderFoldout.SetContent((Core.UiElement)renderPanel);
			verticalLinearLayout.AddChild((Core.UiElement)renderPanel);
			FoldoutView saveFoldout = new FoldoutView(global::Core.ToolCommand.Value54, global::Core.ToolCommand.Value41, global::Core.ToolCommand.Value42, global::Core.SettingKey.Value33);
			verticalLinearLayout.AddChild((Core.UiElement)saveFoldout);
			SaveMeshPanel savePanel = new SaveMeshPanel();
			saveFoldout.SetContent((Core.UiElement)savePanel);
			verticalLinearLayout.AddChild((Core.UiElement)savePanel);
			FoldoutView exportFoldout = new FoldoutView(global::Core.ToolCommand.Value38, global::Core.ToolCommand.Value41, global::Core.ToolCommand.Value42, global::Core.SettingKey.Value34);
			verticalLinearLayout.AddChild((Core.UiElement)exportFoldout);
			ExportMeshPanel exportPanel = new ExportMeshPanel();
			exportFoldout.SetContent((Core.UiElement)exportPanel);
			verticalLinearLayout.AddChild((Core.UiElement)exportPanel);
			FoldoutView aboutFoldout = new FoldoutView(global::Core.ToolCommand.Value3, global::Core.ToolCommand.Value41, global::Core.ToolCommand.Value42, global::Core.SettingKey.Value27);
			verticalLinearLayout.AddChild((Core.UiElement)aboutFoldout);
			about = new AboutPanel();
			aboutFoldout.SetContent((Core.UiElement)about);
			verticalLinearLayout.AddChild((Core.UiElement)about);
			delimeter = new Panel(global::Core.ToolCommand.Value34);
			verticalLinearLayout.AddChild((Core.UiElement)delimeter);
		}
		public override void Release()
		{
			base.Release();
			verticalLinearLayout = null;
			delimeter = null;
		}
		protected override void RefreshLayout()
		{
			base.RefreshLayout();
			// Delimiter visibility follows SettingKey.Value27, the key the last foldout was built
			// with, rather than any widget's Visible flag.
			delimeter.Visible = global::Core.EditorSettings.Instance().GetSetting<bool>(global::Core.SettingKey.Value27);
		}
	}
	/// <summary>
	/// Scrollable page of eight tool sections in the same foldout-plus-sibling pattern. The UV
	/// editor is passed only to the transform and selection menus.
	/// </summary>
	public class HelpView:ScrollBar {
		private LinearLayout verticalLinearLayout;
		private MeshEditor.Dialogs.UvCoordinatesPanel info;
		private Panel delimeter;
		public HelpView(UvEditorView uvEditor):base(global::Core.ToolCommand.Value92, global::Core.ToolCommand.Value93, global::Core.ToolCommand.Value94)
		{
			verticalLinearLayout = new LinearLayout(false, true);
			verticalLinearLayout.Width.Alignment = global::Core.UiElement.ElementAlignment.Stretch;
			this.SetContent((Core.UiElement)verticalLinearLayout);
			FoldoutView transformFoldout = new FoldoutView(global::Core.ToolCommand.Value81, global::Core.ToolCommand.Value41, global::Core.ToolCommand.Value42, global::Core.SettingKey.Value21);
			verticalLinearLayout.AddChild((Core.UiElement)transformFoldout);
			MeshEditor.Dialogs.TransformMenu transformMenu = new MeshEditor.Dialogs.TransformMenu(uvEditor);
			transformFoldout.SetContent((Core.UiElement)transformMenu);
			verticalLinearLayout.AddChild((Core.UiElement)transformMenu);
			FoldoutView alignFoldout = new FoldoutView(global::Core.ToolCommand.Value9, global::Core.ToolCommand.Value41, global::Core.ToolCommand.Value42, global::Core.SettingKey.Value22);
			verticalLinearLayout.AddChild((Core.UiElement)alignFoldout);
			MeshEditor.Dialogs.AlignToolbar alignToolbar = new MeshEditor.Dialogs.AlignToolbar();
			alignFoldout.SetContent((Core.UiElement)alignToolbar);
			verticalLinearLayout.AddChild((Core.UiElement)alignToolbar);
			FoldoutView weldFoldout = new FoldoutView(global::Core.ToolCommand.Value161, global::Core.ToolCommand.Value41, global::Core.ToolCommand.Value42, global::Core.SettingKey.Value28);
			verticalLinearLayout.AddChild((Core.UiElement)weldFoldout);
			MeshEditor.Dialogs.WeldToolbar weldToolbar = new MeshEditor.Dialogs.WeldToolbar();
			weldFoldout.SetContent((Core.UiElement)weldToolbar);
			verticalLinearLayout.AddChild((Core.UiElement)weldToolbar);
			FoldoutView packFoldout = new FoldoutView(global::Core.ToolCommand.Value17, global::Core.ToolCommand.Value41, global::Core.ToolCommand.Value42, global::Core.SettingKey.Value29);
			verticalLinearLayout.AddChild((Core.UiElement)packFoldout);
			MeshEditor.Dialogs.PackToolbar packToolbar = new MeshEditor.Dialogs.PackToolbar();
			packFoldout.SetContent((Core.UiElement)packToolbar);
			verticalLinearLayout.AddChild((Core.UiElement)packToolbar);
			FoldoutView mappingFoldout = new FoldoutView(global::Core.ToolCommand.Value49, global::Core.ToolCommand.Value41, global::Core.ToolCommand.Value42, global::Core.SettingKey.Value31);
			verticalLinearLayout.AddChild((Core.UiElement)mappingFoldout);
			MeshEditor.Dialogs.MappingMenu mappingMenu = new MeshEditor.Dialogs.MappingMenu();
			mappingFoldout.SetContent((Core.UiElement)mappingMenu);
			verticalLinearLayout.AddChild((Core.UiElement)mappingMenu);
			FoldoutView selectionFoldout = new FoldoutView(global::Core.ToolCommand.Value99, global::Core.ToolCommand.Value41, global::Core.ToolCommand.Value42, global::Core.SettingKey.Value30);
			verticalLinearLayout.AddChild((Core.UiElement)selectionFoldout);
			MeshEditor.Dialogs.SelectionMenu selectionMenu = new MeshEditor.Dialogs.SelectionMenu(uvEditor);
			selectionFoldout.SetContent((Core.UiElement)selectionMenu);
			verticalLinearLayout.AddChild((Core.UiElement)selectionMenu);
			FoldoutView snapFoldout = new FoldoutView(global::Core.ToolCommand.Value120, global::Core.ToolCommand.Value41, global::Core.ToolCommand.Value42, global::Core.SettingKey.Value23);
			verticalLinearLayout.AddChild((Core.UiElement)snapFoldout);
			MeshEditor.Dialogs.SnapMenu snapMenu = new MeshEditor.Dialogs.SnapMenu();
			snapFoldout.SetContent((Core.UiElement)snapMenu);
			verticalLinearLayout.AddChild((Core.UiElement)snapMenu);
			FoldoutView visibilityFoldout = new FoldoutView(global::Core.ToolCommand.Value151, global::Core.ToolCommand.Value41, global::Core.ToolCommand.Value42, global::Core.SettingKey.Value26);
			verticalLinearLayout.AddChild((Core.UiElement)visibilityFoldout);
			MeshEditor.Dialogs.VisibilityToolbar visibilityToolbar = new MeshEditor.Dialogs.VisibilityToolbar();
			visibilityFoldout.SetContent((Core.UiElement)visibilityToolbar);
			verticalLinearLayout.AddChild((Core.UiElement)visibilityToolbar);
			FoldoutView infoFoldout = new FoldoutView(global::Core.ToolCommand.Value44, global::Core.ToolCommand.Value41, global::Core.ToolCommand.Value42, global::Core.SettingKey.Value25);
			verticalLinearLayout.AddChild((Core.UiElement)infoFoldout);
			info = new MeshEditor.Dialogs.UvCoordinatesPanel();
			infoFoldout.SetContent((Core.UiElement)info);
			verticalLinearLayout.AddChild((Core.UiElement)info);
			delimeter = new Panel(global::Core.ToolCommand.Value34);
			verticalLinearLayout.AddChild((Core.UiElement)delimeter);
		}
		public override void Release()
		{
			base.Release();
			verticalLinearLayout = null;
			info = null;
			delimeter = null;
		}
		protected override void OnLayout(Core.UiElement.ElementBounds horizontal, Core.UiElement.ElementBounds vertical)
		{
			base.OnLayout(horizontal, vertical);
			// The delimiter follows the visibility of the last section's content, checked in
			// OnLayout.
			delimeter.Visible = info.Visible;
		}
	}
	/// <summary>
	/// Two-column grid of editor color settings. Labels go in the left column and one ColorField
	/// per setting key in the right. Any change makes the UV editor refresh its colors.
	/// </summary>
	public class EditorColorsView:Core.UiElement {
		private UvEditorView uvEditor;
		private LinearLayout linearLayoutVerticalLeft;
		private LinearLayout linearLayoutVerticalRight;
		private ColorField backgroundColorView;
		private ColorField gridColorView;
		private ColorField pivotPointColorView;
		private ColorField uvRectBorderColorView;
		private ColorField uvRectBackgroundColorView;
		private ColorField selectRectBorderColorView;
		private ColorField selectRectBackgroundColorView;
		private ColorField transformToolColorView;
		public EditorColorsView(UvEditorView editor)
		{
			uvEditor = editor;
			// The fixed height of 169 fits the eight label and color rows.
			Height.Size = 169f;
			linearLayoutVerticalLeft = new LinearLayout(false, false, 4);
			linearLayoutVerticalLeft.SetX(7f);
			linearLayoutVerticalLeft.SetY(11f);
			this.AddChild((Core.UiElement)linearLayoutVerticalLeft);
			// The right column is 40 wide and starts at y 6, while labels start at y 11.
			// RefreshLayout pins the column 7 px from the right edge.
			linearLayoutVerticalRight = new LinearLayout(false, false, 4);
			linearLayoutVerticalRight.Width.Size = 40f;
			linearLayoutVerticalRight.SetY(6f);
			this.AddChild((Core.UiElement)linearLayoutVerticalRight);
			// Labels and color fields are added in pairs, so row i on the left matches row i on
			// the right. New entries must add both sides in the same order.
			TitleLabel backgroundLabel = new TitleLabel("BACKGROUND", 9);
			backgroundLabel.SetSize(130f, 16f);
			linearLayoutVerticalLeft.AddChild((Core.UiElement)backgroundLabel);
			backgroundColorView = new ColorField(global::Core.SettingKey.Value74);
			backgroundColorView.AddValueChanged(new Core.ButtonClickHandler(editorColorChangedHandler));
			backgroundColorView.SetSize(50f, 16f);
			linearLayoutVerticalRight.AddChild((Core.UiElement)backgroundColorView);
			TitleLabel gridLabel = new TitleLabel("GRID", 9);
			gridLabel.SetSize(130f, 16f);
			linearLayoutVerticalLeft.AddChild((Core.UiElement)gridLabel);
			gridColorView = new ColorField(global::Core.SettingKey.Value75);
			gridColorView.AddValueChanged(new Core.ButtonClickHandler(editorColorChangedHandler));
			gridColorView.SetSize(50f, 16f);
			linearLayoutVerticalRight.AddChild((Core.UiElement)gridColorView);
			TitleLabel pivotPointLabel = new TitleLabel("PIVOT POINT", 9);
			pivotPointLabel.SetSize(130f, 16f);
			linearLayoutVerticalLeft.AddChild((Core.UiElement)pivotPointLabel);
			pivotPointColorView = new ColorField(global::Core.SettingKey.Value78);
			pivotPointColorView.AddValueChanged(new Core.ButtonClickHandler(editorColorChangedHandler));
			pivotPointColorView.SetSize(50f, 16f);
			linearLayoutVerticalRight.AddChild((Core.UiElement)pivotPointColorView);
			TitleLabel uvRectBorderLabel = new TitleLabel("BORDER OF UV RECT", 9);
			uvRectBorderLabel.SetSize(130f, 16f);
			linearLayoutVerticalLeft.AddChild((Core.UiElement)uvRectBorderLabel);
			uvRectBorderColorView = new ColorField(global::Core.SettingKey.Value77);
			uvRectBorderColorView.AddValueChanged(new Core.ButtonClickHandler(editorColorChangedHandler));
			uvRectBorderColorView.SetSize(50f, 16f);
			linearLayoutVerticalRight.AddChild((Core.UiElement)uvRectBorderColorView);
			TitleLabel uvRectBackgroundLabel = new TitleLabel("BG OF UV RECT", 9);
			uvRectBackgroundLabel.SetSize(130f, 16f);
			linearLayoutVerticalLeft.AddChild((Core.UiElement)uvRectBackgroundLabel);
			uvRectBackgroundColorView = new ColorField(global::Core.SettingKey.Value76);
			uvRectBackgroundColorView.AddValueChanged(new Core.ButtonClickHandler(editorColorChangedHandler));
			uvRectBackgroundColorView.SetSize(50f, 16f);
			linearLayoutVerticalRight.AddChild((Core.UiElement)uvRectBackgroundColorView);
			TitleLabel selectRectBorderLabel = new TitleLabel("BORDER OF SEL RECT", 9);
			selectRectBorderLabel.SetSize(130f, 16f);
			linearLayoutVerticalLeft.AddChild((Core.UiElement)selectRectBorderLabel);
			selectRectBorderColorView = new ColorField(global::Core.SettingKey.Value80);
			selectRectBorderColorView.AddValueChanged(new Core.ButtonClickHandler(editorColorChangedHandler));
			selectRectBorderColorView.SetSize(50f, 16f);
			linearLayoutVerticalRight.AddChild((Core.UiElement)selectRectBorderColorView);
			TitleLabel selectRectBackgroundLabel = new TitleLabel("BG OF SEL RECT", 9);
			selectRectBackgroundLabel.SetSize(130f, 16f);
			linearLayoutVerticalLeft.AddChild((Core.UiElement)selectRectBackgroundLabel);
			selectRectBackgroundColorView = new ColorField(global::Core.SettingKey.Value81);
			selectRectBackgroundColorView.AddValueChanged(new Core.ButtonClickHandler(editorColorChangedHandler));
			selectRectBackgroundColorView.SetSize(50f, 16f);
			linearLayoutVerticalRight.AddChild((Core.UiElement)selectRectBackgroundColorView);
			TitleLabel transformToolLabel = new TitleLabel("FREEFORM BORDER", 9);
			transformToolLabel.SetSize(130f, 16f);
			linearLayoutVerticalLeft.AddChild((Core.UiElement)transformToolLabel);
			transformToolColorView = new ColorField(global::Core.SettingKey.Value79);
			transformToolColorView.AddValueChanged(new Core.ButtonClickHandler(editorColorChangedHandler));
			transformToolColorView.SetSize(50f, 16f);
			linearLayoutVerticalRight.AddChild((Core.UiElement)transformToolColorView);
		}
		public override void Release()
		{
			base.Release();
			uvEditor = null;
			linearLayoutVerticalLeft = null;
			linearLayoutVerticalRight = null;
		}
		public void LoadColors()
		{
			// Each color is stored as a hex string and parsed with FromHex per key. The editor is
			// refreshed once, after all eight fields are set.
			backgroundColorView.SetColor(global::Core.ColorUtility.FromHex(global::Core.EditorSettings.Instance().GetSetting<string>(global::Core.SettingKey.Value74)));
			gridColorView.SetColor(global::Core.ColorUtility.FromHex(global::Core.EditorSettings.Instance().GetSetting<string>(global::Core.SettingKey.Value75)));
			pivotPointColorView.SetColor(global::Core.ColorUtility.FromHex(global::Core.EditorSettings.Instance().GetSetting<string>(global::Core.SettingKey.Value78)));
			uvRectBorderColorView.SetColor(global::Core.ColorUtility.FromHex(global::Core.EditorSettings.Instance().GetSetting<string>(global::Core.SettingKey.Value77)));
			uvRectBackgroundColorView.SetColor(global::Core.ColorUtility.FromHex(global::Core.EditorSettings.Instance().GetSetting<string>(global::Core.SettingKey.Value76)));
			selectRectBorderColorView.SetColor(global::Core.ColorUtility.FromHex(global::Core.EditorSettings.Instance().GetSetting<string>(global::Core.SettingKey.Value80)));
			selectRectBackgroundColorView.SetColor(global::Core.ColorUtility.FromHex(global::Core.EditorSettings.Instance().GetSetting<string>(global::Core.SettingKey.Value81)));
			transformToolColorView.SetColor(global::Core.ColorUtility.FromHex(global::Core.EditorSettings.Instance().GetSetting<string>(global::Core.SettingKey.Value79)));
			uvEditor.RefreshColors();
		}
		protected override void RefreshLayout()
		{
			base.RefreshLayout();
			// x = width - 40 - 7. A 200-wide view places the right column at 153.
			linearLayoutVerticalRight.SetX(Width.Actual - linearLayoutVerticalRight.Width.Actual - 7f);
		}
		private void editorColorChangedHandler(Core.UiElement sender)
		{
			// The handler writes no setting itself. It only has the editor re-read its colors, and
			// sender is ignored.
			uvEditor.RefreshColors();
		}
	}
	/// <summary>
	/// Two-column grid of general settings. Steppers read their initial values from EditorSettings
	/// and write back through value-changed handlers. Checkboxes receive their setting key directly
	/// and have no handler here.
	/// </summary>
	public class GeneralSettingsView:Core.UiElement {
		private LinearLayout linearLayoutVerticalLeft;
		private LinearLayout linearLayoutVerticalRight;
		private StepperControl gridSizeInputField;
		private CheckBoxToggle statusBarCheckBox;
		private StepperControl mouseZoomSpeedInputField;
		private CheckBoxToggle mouseZoomInvertCheckBox;
		private StepperControl rotationSnapAngleInputField;
		private CheckBoxToggle uvAntiAliasingCheckBox;
		public GeneralSettingsView()
		{
			Height.Size = 129f;
			linearLayoutVerticalLeft = new LinearLayout(false, false, 4);
			linearLayoutVerticalLeft.SetX(7f);
			linearLayoutVerticalLeft.SetY(11f);
			this.AddChild((Core.UiElement)linearLayoutVerticalLeft);
			linearLayoutVerticalRight = new LinearLayout(false, false, 4);
			linearLayoutVerticalRight.Width.Size = 40f;
			linearLayoutVerticalRight.SetY(6f);
			this.AddChild((Core.UiElement)linearLayoutVerticalRight);
			TitleLabel gridSizeLabel = new TitleLabel("GRID SIZE");
			gridSizeLabel.SetSize(130f, 16f);
			gridSizeLabel.SetFontSize(9);
			linearLayoutVerticalLeft.AddChild((Core.UiElement)gridSizeLabel);
			// Grid size steps by 5, ranges 4 to 200 and shows whole numbers. The handler is
			// attached to the field returned by GetField, which is why it casts sender to
			// FloatField2.
			gridSizeInputField = new StepperControl(5f);
			gridSizeInputField.GetField().AddValueChanged(new Core.ButtonClickHandler(gridSizeChangedHandler));
			gridSizeInputField.SetSize(50f, 18f);
			gridSizeInputField.GetField().SetMinValue(4f);
			gridSizeInputField.GetField().SetMaxValue(200f);
			gridSizeInputField.GetField().SetFormat("F0");
			gridSizeInputField.GetField().SetValue(global::Core.EditorSettings.Instance().GetSetting<float>(global::Core.SettingKey.Value1));
			linearLayoutVerticalRight.AddChild((Core.UiElement)gridSizeInputField);
			TitleLabel statusBarLabel = new TitleLabel("STATUS BAR");
			statusBarLabel.SetSize(130f, 16f);
			statusBarLabel.SetFontSize(9);
			linearLayoutVerticalLeft.AddChild((Core.UiElement)statusBarLabel);
			// Bound to SettingKey.Value20, the key the main view reads for the status bar slide.
			// Toggling it starts the slide on the next RefreshLayout.
			statusBarCheckBox = new CheckBoxToggle(global::Core.ToolCommand.Value29, global::Core.ToolCommand.Value30, global::Core.SettingKey.Value20);
			linearLayoutVerticalRight.AddChild((Core.UiElement)statusBarCheckBox);
			linearLayoutVerticalRight.AddChild((Core.UiElement)new PaddingBox(2f, 1f));
			TitleLabel zoomSpeedLabel = new TitleLabel("ZOOM SPEED");
			zoomSpeedLabel.SetSize(130f, 16f);
			zoomSpeedLabel.SetFontSize(9);
			linearLayoutVerticalLeft.AddChild((Core.UiElement)zoomSpeedLabel);
			// Zoom speed is stored as a multiplier but shown as (setting - 1) * 10. A stored 1.05
			// shows as 0.5. The field range 0.01 to 10 corresponds to stored values 1.001 to 2,
			// and the handler applies the inverse.
			mouseZoomSpeedInputField = new StepperControl(0.1f);
			mouseZoomSpeedInputField.GetField().AddValueChanged(new Core.ButtonClickHandler(mouseZoomSpeedChangedHandler));
			mouseZoomSpeedInputField.SetSize(50f, 18f);
			mouseZoomSpeedInputField.GetField().SetMinValue(0.01f);
			mouseZoomSpeedInputField.GetField().SetMaxValue(10f);
			mouseZoomSpeedInputField.GetField().SetFormat("F2");
			mouseZoomSpeedInputField.GetField().SetValue((global::Core.EditorSettings.Instance().GetSetting<float>(global::Core.SettingKey.Value4) - 1f) * 10f);
			linearLayoutVerticalRight.AddChild((Core.UiElement)mouseZoomSpeedInputField);
			TitleLabel zoomInversionLabel = new TitleLabel("ZOOM INVERSION");
			zoomInversionLabel.SetSize(130f, 16f);
			zoomInversionLabel.SetFontSize(9);
			linearLayoutVerticalLeft.AddChild((Core.UiElement)zoomInversionLabel);
			mouseZoomInvertCheckBox = new CheckBoxToggle(global::Core.ToolCommand.Value29, global::Core.ToolCommand.Value30, global::Core.SettingKey.Value5);
			linearLayoutVerticalRight.AddChild((Core.UiElement)mouseZoomInvertCheckBox);
			linearLayoutVerticalRight.AddChild((Core.UiElement)new PaddingBox(2f, 1f));
			TitleLabel snapAngleLabel = new TitleLabel("SNAP ANGLE");
			snapAngleLabel.SetSize(130f, 16f);
			snapAngleLabel.SetFontSize(9);
			linearLayoutVerticalLeft.AddChild((Core.UiElement)snapAngleLabel);
			// Snap angle steps by 1 and ranges from 1 to 90, shown as a whole number.
			rotationSnapAngleInputField = new StepperControl(1f);
			rotationSnapAngleInputField.GetField().AddValueChanged(new Core.ButtonClickHandler(rotationSnapAngleChangedHandler));
			rotationSnapAngleInputField.SetSize(50f, 18f);
			rotationSnapAngleInputField.GetField().SetMinValue(1f);
			rotationSnapAngleInputField.GetField().SetMaxValue(90f);
			rotationSnapAngleInputField.GetField().SetFormat("F0");
			rotationSnapAngleInputField.GetField().SetValue(global::Core.EditorSettings.Instance().GetSetting<float>(global::Core.SettingKey.Value59));
			linearLayoutVerticalRight.AddChild((Core.UiElement)rotationSnapAngleInputField);
			TitleLabel antiAliasingLabel = new TitleLabel("ANTIALIASING");
			antiAliasingLabel.SetSize(130f, 16f);
			antiAliasingLabel.SetFontSize(9);
			linearLayoutVerticalLeft.AddChild((Core.UiElement)antiAliasingLabel);
			uvAntiAliasingCheckBox = new CheckBoxToggle(global::Core.ToolCommand.Value29, global::Core.ToolCommand.Value30, global::Core.SettingKey.Value104);
			linearLayoutVerticalRight.AddChild((Core.UiElement)uvAntiAliasingCheckBox);
			linearLayoutVerticalRight.AddChild((Core.UiElement)new PaddingBox(2f, 1f));
		}
		public override void Release()
		{
			base.Release();
			linearLayoutVerticalLeft = null;
			linearLayoutVerticalRight = null;
		}
		public void LoadSettings()
		{
			// Re-reads the same six keys as the constructor, with the same zoom speed conversion.
			// The general restore handler calls it after resetting those keys.
			gridSizeInputField.GetField().SetValue(global::Core.EditorSettings.Instance().GetSetting<float>(global::Core.SettingKey.Value1));
			statusBarCheckBox.SetChecked(global::Core.EditorSettings.Instance().GetSetting<bool>(global::Core.SettingKey.Value20));
			mouseZoomSpeedInputField.GetField().SetValue((global::Core.EditorSettings.Instance().GetSetting<float>(global::Core.SettingKey.Value4) - 1f) * 10f);
			mouseZoomInvertCheckBox.SetChecked(global::Core.EditorSettings.Instance().GetSetting<bool>(global::Core.SettingKey.Value5));
			rotationSnapAngleInputField.GetField().SetValue(global::Core.EditorSettings.Instance().GetSetting<float>(global::Core.SettingKey.Value59));
			uvAntiAliasingCheckBox.SetChecked(global::Core.EditorSettings.Instance().GetSetting<bool>(global::Core.SettingKey.Value104));
		}
		protected override void RefreshLayout()
		{
			base.RefreshLayout();
			linearLayoutVerticalRight.SetX(Width.Actual - linearLayoutVerticalRight.Width.Actual - 7f);
		}
		private void gridSizeChangedHandler(Core.UiElement sender)
		{
			// Sender is cast to FloatField2 via object. This is valid only for the field obtained
			// through GetField; any other sender type throws InvalidCastException.
			global::Core.EditorSettings.Instance().SetSetting<float>(global::Core.SettingKey.Value1, ((FloatField2)(object)sender).GetValue());
		}
		private void mouseZoomSpeedChangedHandler(Core.UiElement sender)
		{
			// Inverse of the display mapping: a field value of 2 is stored as 1 + 2 / 10 = 1.2.
			global::Core.EditorSettings.Instance().SetSetting<float>(global::Core.SettingKey.Value4, 1f + ((FloatField2)(object)sender).GetValue() / 10f);
		}
		private void rotationSnapAngleChangedHandler(Core.UiElement sender)
		{
			global::Core.EditorSettings.Instance().SetSetting<float>(global::Core.SettingKey.Value59, ((FloatField2)(object)sender).GetValue());
		}
	}
}
