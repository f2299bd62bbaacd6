/*
 * Central runner behind the UV tool's widgets, kept as one lazily built instance. The EditMode
 * setting picks one of three selection strategies, all constructed around the same Sessions list,
 * and that strategy builds the command for each operation. Quick commands go through record,
 * sliced ones through begin, and drag transforms through operate, which keeps reusing one command
 * until FinishOperation. Reset starts the sliced load, whose completion runs loaded and the
 * registered handlers.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEditor;
using App.Widgets;
using UvEditing;

namespace Core
{
	/// <summary>
	/// Joins the widgets to the UV sessions. Every operation asks the selection strategy of the
	/// current edit mode for its command and runs it through one UndoManager: quick commands at
	/// once, mappings, packing, relaxing and the mesh load a slice per frame while IsRunning is
	/// polled.
	/// </summary>
	public class CommandRunner
	{
		/// <summary>
		/// UV channel that the points edit and write to.
		/// </summary>
		public static int CurrentUvChannel;

		/// <summary>
		/// Built on the first Instance call; Release sets it back to null, so the next call builds
		/// a new runner.
		/// </summary>
		private static CommandRunner instance;

		/// <summary>
		/// Assigned only in the constructor and afterwards only cleared, so the list handed to the
		/// three strategies stays the one this property returns.
		/// </summary>
		public List<MeshEditSession> Sessions { get; private set; }

		private UndoManager undoManager;
		private UvSelectionBase[] selections;
		private UvDrawer drawer;
		/// <summary>
		/// Multicast; each delegate runs after every finished load.
		/// </summary>
		private VoidAction reinitHandler;
		/// <summary>
		/// The live drag transform and the step name it was recorded under; a later operate call
		/// with the same name builds on this command.
		/// </summary>
		private UvCommand operation;
		private string operationName;
		/// <summary>
		/// Used by GetPivotPoint only while flag 512 is set; Reset clears it.
		/// </summary>
		private Vector2? customPivot;
		private bool frameRendered;

		public static CommandRunner Instance()
		{
			if (instance == null) instance = new CommandRunner();
			return instance;
		}

		private CommandRunner()
		{
			List<MeshEditSession> sessions = new List<MeshEditSession>();
			Sessions = sessions;
			undoManager = new UndoManager();
			// Indexed by EditMode: vertices, edges, polygons.
			selections = new UvSelectionBase[] { new UvSelectionSet(ref sessions), new SelectionCommands(ref sessions), new CommandFactory(ref sessions) };
			drawer = new UvDrawer();
		}

		private UvSelectionBase selection()
		{
			// The setting's EditMode, cast to int, must be 0, 1 or 2, the three slots of
			// selections.
			return selections[(int)EditorSettings.Instance().GetSetting<EditMode>(SettingKey.EditModeSetting)];
		}

		//===================================
		//  SESSIONS AND HISTORY
		//===================================
		public void Release()
		{
			undoManager.CancelCurrentCommand();
			undoManager.Destroy();
			Sessions.Clear();
			instance = null;
		}

		/// <summary>
		/// Drops the sessions and the history, then loads the selected meshes.
		/// </summary>
		public void Reset()
		{
			// Unlike record and begin, this does not wait for a running command: it ends the live
			// operation and cancels the command before dropping history and sessions.
			FinishOperation();
			undoManager.CancelCurrentCommand();
			undoManager.ClearHistory();
			Sessions.Clear();
			customPivot = null;
			frameRendered = false;
			// The load goes through BeginCommand with false, where begin passes true, and with
			// loaded as its completion callback.
			undoManager.BeginCommand("load", new MeshUvUnwrapper(), false, loaded);
			Repaint();
		}

		private void loaded(EventPhase result)
		{
			updateSelectionPointVertices();
			if (reinitHandler != null) reinitHandler();
			Repaint();
		}

		/// <summary>
		/// Registers a handler run each time the meshes have been loaded.
		/// </summary>
		public void A(VoidAction handler)
		{
			reinitHandler += handler;
		}

		/// <summary>
		/// Replays an editor undo or redo.
		/// </summary>
		public void Refresh()
		{
			// Dropping the live operation first means a transform after the undo or redo starts a
			// new step instead of extending the command from before it.
			FinishOperation();
			undoManager.SyncUndoState();
			updateModel();
		}

		public void Repaint()
		{
			drawer.LoadColors();
			if (UiElement.Root != null) UiElement.Root.Invalidate();
		}

		public void Cancel()
		{
			undoManager.CancelCurrentCommand();
			Repaint();
		}

		/// <summary>
		/// Advances the running command by one slice; false once nothing runs.
		/// </summary>
		public bool IsRunning()
		{
			// Each call runs one slice, so the caller polls it once per frame until it returns
			// false.
			return undoManager.ContinueCommand();
		}

		public float GetProgress()
		{
			return undoManager.GetCurrentProgress();
		}

		public bool HasTarget()
		{
			return Sessions.Count > 0;
		}

		public bool HasRenderedFrame()
		{
			return frameRendered;
		}

		public bool NeedsRedraw()
		{
			// Reads Event.current, so it only answers during a GUI event, where Unity sets it.
			return Event.current.type == EventType.Repaint;
		}

		/// <summary>
		/// Ends the live operation, so the next transform starts a new undo step.
		/// </summary>
		public void FinishOperation()
		{
			operation = null;
			operationName = null;
		}

		private bool record(string name, UvCommand command)
		{
			// Declines with false while a sliced command runs; otherwise it ends the live
			// operation, so a later drag starts its own step, and returns whether RecordCommand
			// reports a change.
			if (undoManager.HasCurrentCommand()) return false;
			FinishOperation();
			bool changed = undoManager.RecordCommand(name, command);
			Repaint();
			return changed;
		}

		private void begin(string name, UvCommand command)
		{
			// A second sliced command is dropped silently while one still runs.
			if (undoManager.HasCurrentCommand()) return;
			FinishOperation();
			undoManager.BeginCommand(name, command, true, null);
			Repaint();
		}

		/// <summary>
		/// A transform repeated during a drag updates the command built by its first call, which
		/// stays one undo step until FinishOperation.
		/// </summary>
		private void operate(string name, System.Func<UvCommand, UvCommand> build)
		{
			// Example: in one drag, the first MoveSelection finds operation null, and build
			// creates command M. The second call passes M to build and records the result again
			// under "move". A Rotate in between changes the name, so operation is nulled and the
			// next build starts fresh. RecordCommand is called directly because record would end
			// the live operation.
			if (undoManager.HasCurrentCommand()) return;
			if (operationName != name) FinishOperation();
			operation = build(operation);
			operationName = name;
			undoManager.RecordCommand(name, operation);
			Repaint();
		}

		//===================================
		//  REFRESH (called by UndoManager)
		//===================================
		/// <summary>
		/// Puts each point's position back into the vertices it owns on the current channel.
		/// </summary>
		public void restoreModel()
		{
			// Points that are null are skipped, and only the current channel is written.
			foreach (MeshEditSession session in Sessions)
				foreach (Vertex2 vertex in session.Vertices)
					if (vertex.Point != null) vertex.SetUV(CurrentUvChannel, vertex.Point.Position);
		}

		public void updateModel()
		{
			foreach (MeshEditSession session in Sessions) session.WriteMesh();
			Repaint();
		}

		public void updateSelectionPointVertices()
		{
			selection().Invalidate();
		}

		public void updateMarker()
		{
			Repaint();
		}

		//===================================
		//  SELECTION
		//===================================
		public void SelectAll() { record("select all", selection().ResetPosition()); }
		/// <summary>
		/// Like every command here, this one is built by the current mode's strategy and recorded
		/// under the quoted step name; the SelectAt overloads return record's result.
		/// </summary>
		public void ClearSelection() { record("clear selection", selection().MirrorVertical()); }
		public bool SelectAt(Vector4 uvPosition, bool through) { return record("select", selection().MoveAt(uvPosition, through)); }
		public bool SelectAt(Rect uvRect, bool through) { return record("select", selection().ScaleToRect(uvRect, through)); }
		public void DeselectAt(Vector4 uvPosition, bool through) { record("deselect", selection().RotateAt(uvPosition, through)); }
		public void DeselectAt(Rect uvRect, bool through) { record("deselect", selection().FitToRect(uvRect, through)); }
		public void SelectAt(SceneView sceneView, Vector2 mousePosition, bool through) { record("select", selection().MoveInView(sceneView, mousePosition, through)); }
		public void SelectAt(SceneView sceneView, Rect rect, bool through) { record("select", selection().ScaleToRectInView(sceneView, rect, through)); }
		public void DeselectAt(SceneView sceneView, Vector2 mousePosition, bool through) { record("deselect", selection().RotateInView(sceneView, mousePosition, through)); }
		public void DeselectAt(SceneView sceneView, Rect rect, bool through) { record("deselect", selection().FitToRectInView(sceneView, rect, through)); }
		public void ik() { record("select elements", selection().Reverse()); }
		public void l() { record("invert selection", selection().MirrorHorizontal()); }
		public void m() { record("grow selection", selection().RotateClockwise()); }
		public void N() { record("shrink selection", selection().RotateCounterClockwise()); }
		public void o() { record("show", selection().BuildVisibleCommand()); }
		public void O() { record("hide", selection().SnapToGrid()); }
		public void P() { record("freeze", selection().AlignToAxis()); }
		public void p() { record("unfreeze", selection().BuildSelectedCommand()); }

		public bool IsSelectedAt(Vector4 uvPosition)
		{
			// LayoutOptions.Value3 is the hit-test filter; the result is true only when an element
			// is hit and its flags include Value2.
			SelectableBase element = selection().HitTest(uvPosition, LayoutOptions.Value3);
			return element != null && (element.Flags & LayoutOptions.Value2) != 0;
		}

		public bool IsEmptyArea(Vector4 uvPosition)
		{
			return selection().HitTest(uvPosition, LayoutOptions.Value3) == null;
		}

		public int GetSelectedCount() { return selection().GetElementCount(); }
		public Rect? GetSelectionBounds() { return selection().GetBounds(); }
		public Vector2 GetSelectionCenter() { return selection().GetCenter(); }

		public Vector2? GetVertexAt(Vector4 uvPosition)
		{
			// Always queries the strategy in slot Value0, whatever the current mode, and returns
			// null when no ControlPoint is hit.
			ControlPoint point = selections[(int)EditMode.Value0].HitTest(uvPosition, LayoutOptions.Value3) as ControlPoint;
			if (point == null) return null;
			return point.Position;
		}

		public Vector2? SnapToVertex(Vector4 uvPosition, LayoutOptions options)
		{
			// The w component of uvPosition is dropped. The cast holds because the constructor
			// puts a UvSelectionSet in slot Value0.
			return ((UvSelectionSet)selections[(int)EditMode.Value0]).FindNearestPointFromVertex(new Vector3(uvPosition.x, uvPosition.y, uvPosition.z), options);
		}

		public Vector2? SnapToEdge(Vector4 uvPosition, LayoutOptions options)
		{
			return ((SelectionCommands)selections[(int)EditMode.Value1]).FindNearestPointFromVector3(new Vector3(uvPosition.x, uvPosition.y, uvPosition.z), options);
		}

		/// <summary>
		/// Switches the edit mode; the selection of each mode is kept apart.
		/// </summary>
		public void A(EditMode mode)
		{
			EditMode current = EditorSettings.Instance().GetSetting<EditMode>(SettingKey.EditModeSetting);
			// No step is recorded when the mode is unchanged.
			if (current != mode) record("edit mode", new SwapSelectionTypesCommand(current, mode));
		}

		/// <summary>
		/// Selects in mode "to" what the selection of mode "from" covers; the caller has already
		/// switched the mode, and undo switches it back.
		/// </summary>
		public void A(EditMode from, EditMode to)
		{
			// Both parts go into one CompositeCommand, so a single undo reverts them together;
			// when from equals to, only the ApplyPivot part is added.
			CompositeCommand command = new CompositeCommand();
			if (from != to) command.Add(new SwapSelectionTypesCommand(from, to));
			command.Add(selections[(int)to].ApplyPivot(from));
			record("convert selection", command);
		}

		//===================================
		//  PIVOT AND TRANSFORMS
		//===================================
		/// <summary>
		/// The custom pivot when flag 512 is set, else the chosen cell of the selection bounds:
		/// flags 1, 2, 4 are the top row, 8, 16, 32 the middle and 64, 128, 256 the bottom.
		/// </summary>
		public Vector2? GetPivotPoint()
		{
			ModifierFlags mode = EditorSettings.Instance().GetSetting<ModifierFlags>(SettingKey.Value11);
			Rect? bounds = selection().GetBounds();
			// With no selection bounds there is no pivot, even when a custom pivot is set.
			if (bounds == null) return null;
			if ((mode & ModifierFlags.Flag512) != 0 && customPivot.HasValue) return customPivot;
			int cell = 0;
			while (cell < 8 && ((int)mode & (1 << cell)) == 0) cell++;
			Rect r = bounds.Value;
			// Column cell % 3 puts x at 0, half or all of the width, and row cell / 3 puts y at
			// all, half or none of the height. Example: bounds (0,0,2,2) with flag 16 give cell 4,
			// x = 0 + 2·1/2 = 1 and y = 0 + 2·(1 − 0.5) = 1.
			return new Vector2(r.x + r.width * (cell % 3) / 2f, r.y + r.height * (1f - (cell / 3) / 2f));
		}

		public void A(ModifierFlags pivot)
		{
			record("pivot point", new PivotPointCommand(pivot));
		}

		public void A(Vector2 pivot)
		{
			// Sets the custom pivot without touching flag 512 or recording an undo step.
			customPivot = pivot;
		}

		public void MovePivot(Vector2 delta)
		{
			// Starts from the pivot now in effect, cell or custom, and turns flag 512 on so later
			// lookups return the moved point; neither change enters the undo history.
			Vector2? pivot = GetPivotPoint();
			if (pivot == null) return;
			customPivot = pivot.Value + delta;
			ModifierFlags mode = EditorSettings.Instance().GetSetting<ModifierFlags>(SettingKey.Value11);
			EditorSettings.Instance().SetSetting(SettingKey.Value11, mode | ModifierFlags.Flag512);
		}

		public void MoveSelection(Vector2 delta)
		{
			operate("move", (previous) => selection().ApplyWith(delta, previous));
		}

		public void Rotate(float radians, float aspect, Vector2? pivot = null)
		{
			Vector2? center = pivot ?? GetPivotPoint();
			if (center == null) return;
			operate("rotate", (previous) => selection().ApplyAt(radians, aspect, center.Value, previous));
		}

		/// <summary>
		/// A name that differs from the live operation's ends it, so a scale drag and an axis align
		/// never merge into one step.
		/// </summary>
		public void Scale(Vector2 scale, Vector2? pivot, string name = "scale")
		{
			Vector2? center = pivot ?? GetPivotPoint();
			if (center == null) return;
			operate(name, (previous) => selection().ApplyBetween(scale, center.Value, previous));
		}

		/// <summary>
		/// Lines the selection up on one axis: the zero component of axis collapses it.
		/// </summary>
		public void b(Vector2 axis)
		{
			// Goes through Scale with the current pivot but under its own step name, so repeated
			// calls merge only with each other.
			Scale(axis, null, "align on axis");
		}

		/// <summary>
		/// Straightens the single selected edge of each object (edge mode).
		/// </summary>
		public void B(float aspect)
		{
			// Always uses the edge-mode strategy, whatever mode is current.
			record("edge align", ((SelectionCommands)selections[(int)EditMode.Value1]).CreateRotationCommand(aspect));
		}

		public void SetSelectionU(float u) { record("set U", selection().ScaleBy(u)); }
		public void SetSelectionV(float v) { record("set V", selection().OffsetBy(v)); }
		public void Align(DisplayMode mode) { record("align", selection().ApplySnap(mode)); }

		//===================================
		//  TOPOLOGY
		//===================================
		public void q() { record("break", selection().JoinEdges()); }
		/// <summary>
		/// R passes the same values as C(0.5f); WeldWithRadius passes true and its radius where R
		/// and C pass false and -1.
		/// </summary>
		public void R() { record("weld", selection().ShiftBy(0.5f, false, -1f)); }
		public void C(float lerp) { record("weld", selection().ShiftBy(lerp, false, -1f)); }
		public void WeldWithRadius(float radius) { record("weld", selection().ShiftBy(0.5f, true, radius)); }
		public void WeldTo(Vector4 uvPosition) { record("weld", selection().NudgeBy(uvPosition)); }
		public Vector2? GetWeldOffset(Vector4 uvPosition) { return selection().ProjectPoint(uvPosition); }

		//===================================
		//  MAPPING AND LAYOUT
		//===================================
		public void Fit() { record("fit", selection().CreateFaceListCommand(selection().CollectFaces(true))); }
		public void Normalize() { record("normalize", selection().SplitEdges()); }

		public void Pack()
		{
			EditorSettings s = EditorSettings.Instance();
			// Settings are read at the moment of the call, and begin runs the result in slices, as
			// it does for Unwrap, Stitch, ApplyAngleThreshold and StartSimulation.
			begin("pack", selection().CreatePolylineCommand(s.GetSetting<GroupKind>(SettingKey.Value100), s.GetSetting<float>(SettingKey.Value97), s.GetSetting<float>(SettingKey.Value98), s.GetSetting<bool>(SettingKey.Value99), s.GetSetting<bool>(SettingKey.Value96)));
		}

		public void Unwrap()
		{
			EditorSettings s = EditorSettings.Instance();
			begin("projection mapping", selection().CreateFaceCommand(s.GetSetting<ToolGroup>(SettingKey.Value84), s.GetSetting<bool>(SettingKey.Value89), s.GetSetting<bool>(SettingKey.Value87), s.GetSetting<bool>(SettingKey.Value88)));
		}

		public void Stitch()
		{
			EditorSettings s = EditorSettings.Instance();
			begin("unfold mapping", selection().CreateVertexCommand(s.GetSetting<StatusKind>(SettingKey.Value85), s.GetSetting<bool>(SettingKey.Value86)));
		}

		public void ApplyAngleThreshold()
		{
			EditorSettings s = EditorSettings.Instance();
			begin("flatten mapping", selection().CreateEdgeCommand(s.GetSetting<PanelKind>(SettingKey.Value83), s.GetSetting<float>(SettingKey.Value82), s.GetSetting<bool>(SettingKey.Value90)));
		}

		public void StartSimulation() { begin("relax", selection().CreateSelectedFacesCommand()); }
		public void StopSimulation() { undoManager.StepCurrentCommand(); }
		public bool IsSimulating() { return undoManager.ExportDefaults(); }

		//===================================
		//  UV CHANNELS
		//===================================
		/// <summary>
		/// Whether any session has the channel.
		/// </summary>
		public bool a(int channel)
		{
			return Sessions.Exists((session) => session.HasUvChannel(channel));
		}

		/// <summary>
		/// Rebuilds the points from the channel; commands on the old points leave the history.
		/// </summary>
		public void A(int channel)
		{
			// Declines while a command runs. The builder's enumerator is driven to its end within
			// this call rather than a slice per frame, and then the whole history is cleared.
			if (undoManager.HasCurrentCommand()) return;
			FinishOperation();
			IEnumerator<float> build = new ChannelTriangleBuilder(Sessions, channel).Run();
			while (build.MoveNext()) { }
			undoManager.ClearHistory();
			updateSelectionPointVertices();
			Repaint();
		}

		public void B(int channel)
		{
			// updateModel runs even when record declines, writing the meshes as they stand.
			record("create UV channel", new ShowUvChannelCommand(Sessions, channel));
			updateModel();
		}

		public void b(int channel)
		{
			record("delete UV channel", new HideUvChannelCommand(Sessions, channel));
			updateModel();
		}

		public void A(int fromChannel, int toChannel)
		{
			record("copy UV channel", new SwapUvChannelCommand(Sessions, fromChannel, toChannel));
			updateModel();
			// When the target is the channel being edited, the points are rebuilt from it, which
			// also clears the history, including the copy step just recorded.
			if (toChannel == CurrentUvChannel) A(toChannel);
		}

		//===================================
		//  DRAWING
		//===================================
		private EditMode mode()
		{
			return EditorSettings.Instance().GetSetting<EditMode>(SettingKey.EditModeSetting);
		}

		/// <summary>
		/// True while a rubber band is dragged; a target weld drag is no rubber band.
		/// </summary>
		private bool banding(RectSelection drag)
		{
			return drag != null && drag.IsActive() && !weldTarget();
		}

		private bool weldTarget()
		{
			return EditorSettings.Instance().GetSetting<bool>(SettingKey.TargetWeldSetting);
		}

		public void DrawPolygons(float zoom, float aspect, RectSelection drag)
		{
			// Set before the mode check, so any call, whether it draws or not, makes
			// HasRenderedFrame true.
			frameRendered = true;
			if (mode() != EditMode.Locked) return;
			foreach (MeshEditSession session in Sessions) {
				// Three passes, each over the triangles whose flags pass one LayoutOptions filter
				// and each in its own colour.
				drawer.DrawFilteredEdgeLines(session.Triangles, aspect, LayoutOptions.Value1, drawer.EdgeColor);
				drawer.DrawFilteredEdgeLines(session.Triangles, aspect, LayoutOptions.Value2, drawer.PivotColor);
				drawer.DrawFilteredEdgeLines(session.Triangles, aspect, LayoutOptions.Value24, drawer.LabelColor);
				// During a rubber band, the triangles inside its rect that pass Value3 are drawn
				// in the hover colour.
				if (banding(drag)) drawer.DrawEdgeLines(TriangleSelection.FilterByRect(session.Triangles, drag.GetRect(), LayoutOptions.Value3), aspect, drawer.HoverColor);
			}
		}

		public void DrawEdges(float zoom, float aspect, RectSelection drag)
		{
			foreach (MeshEditSession session in Sessions) {
				drawer.DrawFilteredEdgeLines(session.Points, aspect, LayoutOptions.Value1, drawer.SelectedVertexColor);
				drawer.DrawBoundaryEdgeLines(session.Points, aspect, LayoutOptions.Value3, drawer.SelectedEdgeColor);
				// The Value2 pass, the band highlight and the weld-target lines are drawn only in
				// mode Value1.
				if (mode() == EditMode.Value1) drawer.DrawFilteredEdgeLines(session.Points, aspect, LayoutOptions.Value2, drawer.SelectedFaceColor);
				drawer.DrawFilteredEdgeLines(session.Points, aspect, LayoutOptions.Value24, drawer.GridColor);
				if (mode() == EditMode.Value1 && banding(drag)) drawer.DrawEdgeLines(SegmentMath.FilterEdgesInBounds(session.Points, drag.GetRect(), LayoutOptions.Value3), aspect, drawer.HoverColor);
				if (mode() == EditMode.Value1 && weldTarget()) drawer.DrawEdgeLines(session.SelectedPoints, aspect, drawer.BackgroundColor);
			}
		}

		public void DrawVertices(float zoom, float aspect, RectSelection drag)
		{
			if (mode() != EditMode.Value0) return;
			foreach (MeshEditSession session in Sessions) {
				// Square sizes are divided by zoom: at zoom 4 the size-2 squares get 0.5 and the
				// size-3 ones 0.75.
				drawer.DrawFilteredVertexSquares(session.Edges, LayoutOptions.Value1, 2f / zoom, aspect, drawer.VertexColor);
				drawer.DrawFilteredVertexSquares(session.Edges, LayoutOptions.Value2, 3f / zoom, aspect, drawer.FaceColor);
				drawer.DrawFilteredVertexSquares(session.Edges, LayoutOptions.Value24, 2f / zoom, aspect, drawer.SnapColor);
				if (banding(drag)) drawer.DrawVertexSquares(VertexPicking.FilterVerticesInBounds(session.Edges, drag.GetRect(), LayoutOptions.Value3), 3f / zoom, aspect, drawer.HoverColor);
				if (weldTarget()) drawer.DrawVertexSquares(session.SelectedEdges, 3f / zoom, aspect, drawer.BackgroundColor);
			}
		}

		/// <summary>
		/// Draws the selection over the meshes in the scene view.
		/// </summary>
		public void H()
		{
			SceneView view = SceneView.lastActiveSceneView;
			// Nothing is drawn without a last active scene view, and sessions without a Source
			// object are skipped.
			if (view == null) return;
			Transform camera = view.camera.transform;
			foreach (MeshEditSession session in Sessions) {
				if (session.Source == null) continue;
				Matrix4x4 matrix = session.Source.transform.localToWorldMatrix;
				switch (mode()) {
					case EditMode.Value0:
						drawer.DrawVertexMarkers(session.Edges, LayoutOptions.Value2, drawer.FaceColor, matrix, camera.rotation * Vector3.right, camera.rotation * Vector3.up, camera.position);
						break;
					case EditMode.Value1:
						// The other modes push the object's local-to-world matrix onto GL so the
						// drawer's points are placed on the object, and pop it afterwards.
						GL.PushMatrix();
						GL.MultMatrix(matrix);
						drawer.DrawEdgeVertices(session.Points, LayoutOptions.Value2, drawer.SelectedFaceColor);
						GL.PopMatrix();
						break;
					default:
						GL.PushMatrix();
						GL.MultMatrix(matrix);
						drawer.DrawEdgeVertices(session.Triangles, LayoutOptions.Value2, drawer.PivotColor);
						GL.PopMatrix();
						break;
				}
			}
		}
	}
}
