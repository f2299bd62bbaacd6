/*
 * Shows UV coordinates in a pannable, zoomable editor view and turns mouse and key input into
 * selection, move, rotate, scale, weld and pivot commands sent to CommandRunner. PanOffset, Zoom
 * and AspectScale define the mapping between view pixels and UV units, which ToUvPosition (pixels
 * to UV), ConvertRect (UV rect to pixels), SnapToGrid and the draw methods share. ProcessEvents
 * hands each event to a handler. A left press arms one drag state kept in fields: ActiveDrag for a
 * box selection or weld line, moveDrag for a transform, panDrag for panning; drags apply changes
 * step by step, and a release or Ignore event commits and clears that state. Draw renders
 * background, texture, grid and geometry into a cached render texture only when CommandRunner
 * reports no rendered frame or a needed redraw, then blits that texture on every call. The
 * transform-tool and pivot child widgets are created before their events are subscribed, and they
 * start drags through the same fields.
 */
using UnityEngine;
using System.Collections.Generic;
using UvEditing;
using Core;
using UnityEditor;
using ColorUtility = Core.ColorUtility;
using EditorSettings = Core.EditorSettings;

namespace App.Widgets {
	public class UvEditorView : UiElement {
		/// <summary>
		/// Pixel offset of the UV square's centre from the view's centre when AspectScale is 1.
		/// Panning adds mouse deltas to it, and both pan and scroll clamp each component to
		/// ±(setting Value6 × Zoom).
		/// </summary>
		public Vector2 PanOffset;
		/// <summary>
		/// Pixels per UV unit: a UV distance of 1 spans Zoom pixels vertically and Zoom ×
		/// AspectScale horizontally. FrameSelection and the scroll wheel clamp it between settings
		/// Value2 and Value3, except when FrameSelection picks 10000.
		/// </summary>
		public float Zoom;
		/// <summary>
		/// Horizontal stretch applied to UV x when drawing and removed when converting the mouse
		/// back; RefreshLayout reloads it from setting Value41.
		/// </summary>
		public float AspectScale;
		/// <summary>
		/// Rubber-band rectangle in UV space while a box selection or weld drag is in progress,
		/// null otherwise; mouseDragHandler moves its end with the mouse.
		/// </summary>
		public RectSelection ActiveDrag;

		/// <summary>
		/// Transform applied by the current drag: Value0 moves the selection, Value4 moves the
		/// pivot, Value1 rotates and Value2 scales. When a drag starts, Value3 is turned into
		/// Value0 or Value4.
		/// </summary>
		private ViewKind toolType;
		/// <summary>
		/// True from a middle press or Space press until its release; while set, drags pan the view
		/// and left presses only record the mouse.
		/// </summary>
		private bool panDrag = false;
		/// <summary>
		/// True while a left drag transforms the selection or pivot; it also keeps events arriving
		/// after the mouse leaves the view.
		/// </summary>
		private bool moveDrag = false;
		/// <summary>
		/// True while a weld line is dragged from the picked element's pivot; the left release
		/// welds to the mouse position.
		/// </summary>
		private bool isWeldTarget = false;
		/// <summary>
		/// Last mouse position relative to the view, in pixels, used to compute pan deltas.
		/// </summary>
		private Vector2 lastPanMousePosition;
		/// <summary>
		/// Running total already applied in the current drag, so each frame sends only the change:
		/// the move offset for moves, the angle in degrees in x for rotation, or the product of
		/// scale factors for scaling. Reset to (0,0) when a left drag ends; scaling restarts it at
		/// (1,1).
		/// </summary>
		private Vector2 prevTransformDifVector;
		/// <summary>
		/// UV position of the mouse when the transform drag began.
		/// </summary>
		private Vector2 startTransformMousePosition;
		/// <summary>
		/// For moves, the grabbed vertex or pivot minus the start mouse position, used by snapping;
		/// for rotation and scaling, the absolute pivot. While null, snapping is skipped and
		/// rotation and scaling do nothing.
		/// </summary>
		private Vector2? startTransformPivotPoint;
		/// <summary>
		/// Set in the MouseUp branch to the time of each release; a release within 0.3 s of the
		/// previous one, at the same pixel, counts as a double click.
		/// </summary>
		private double lastMouseDownTime = 0;
		/// <summary>
		/// View-relative pixel of the previous release, compared exactly for double-click
		/// detection.
		/// </summary>
		private Vector2 lastMousePositionClick = new Vector2();
		/// <summary>
		/// These colours are parsed from hex strings in settings by RefreshColors.
		/// </summary>
		private Color gridColor;
		private Color gridFrontColor;
		private Color backgroundRectColor;
		private Color selectRectColor;
		private Color selectRectFillColor;
		private Color uvRectFillColor;
		private Color uvRectBorderColor;
		/// <summary>
		/// Cached render of the whole view, taken from RenderTexture.GetTemporary and replaced when
		/// its size or antialiasing no longer matches.
		/// </summary>
		private RenderTexture renderTexture;
		/// <summary>
		/// Only its translation entries m03 and m13 are used, added to the UV drawing matrix in
		/// drawUV.
		/// </summary>
		private Matrix4x4 globalMatrix = new Matrix4x4();
		private PivotCrosshair editorViewPivotPoint;
		private UVTransformTool editorViewTransformTool;

		/// <summary>
		/// The order matters: initEditorView creates the child widgets that RefreshColors and
		/// initEditorEventHandler then use.
		/// </summary>
		public UvEditorView() {
			PanOffset = new Vector2();
			Zoom = 0;
			AspectScale = 1;

			initEditorView();
			initEditorEventHandler();
			initShortcuts();
		}

		/// <summary>
		/// Each key is registered twice with different KeyShortcut flags; moveKeyShortcut scales
		/// its step by 10 when the shortcut reports Shift.
		/// </summary>
		private void initShortcuts() {
			AddShortcut (new KeyShortcut(KeyCode.A, selectAllKeyShortcut, true));
			AddShortcut (new KeyShortcut(KeyCode.A, selectAllKeyShortcut));

			AddShortcut (new KeyShortcut(KeyCode.RightArrow, moveKeyShortcut, false, false, false, true));
			AddShortcut (new KeyShortcut(KeyCode.LeftArrow, moveKeyShortcut, false, false, false, true));
			AddShortcut (new KeyShortcut(KeyCode.UpArrow, moveKeyShortcut, false, false, false, true));
			AddShortcut (new KeyShortcut(KeyCode.DownArrow, moveKeyShortcut, false, false, false, true));

			AddShortcut (new KeyShortcut(KeyCode.RightArrow, moveKeyShortcut, false, true, false, true));
			AddShortcut (new KeyShortcut(KeyCode.LeftArrow, moveKeyShortcut, false, true, false, true));
			AddShortcut (new KeyShortcut(KeyCode.UpArrow, moveKeyShortcut, false, true, false, true));
			AddShortcut (new KeyShortcut(KeyCode.DownArrow, moveKeyShortcut, false, true, false, true));
		}
		private void selectAllKeyShortcut(KeyShortcut shortcut) {
			CommandRunner.Instance().SelectAll();
		}
		/// <summary>
		/// Moves the selection by one pixel, or ten with Shift, converted to UV by dividing by
		/// Zoom: at Zoom 200 one press moves 0.005 UV. Up is +V because UV v grows upward on
		/// screen.
		/// </summary>
		private void moveKeyShortcut(KeyShortcut shortcut) {
			Vector2 difPos = new Vector2 ();
			switch (shortcut.Key) {
					case KeyCode.LeftArrow:
						difPos.Set (-1.0f, 0);
						break;
					case KeyCode.RightArrow:
						difPos.Set (1.0f, 0);
						break;
					case KeyCode.UpArrow:
						difPos.Set (0, 1.0f);
						break;
					case KeyCode.DownArrow:
						difPos.Set (0, -1.0f);
						break;
			}
			difPos *= (shortcut.Shift ? 10 : 1) / Zoom;
			CommandRunner.Instance().MoveSelection (difPos);
		}
		public override void Release() {
		}
		/// <summary>
		/// Converts a screen mouse position into UV. It subtracts the view's offset from
		/// base.ConvertRect, then the pixel position of the UV origin (left edge and bottom of the
		/// unit square), flips y and divides by pixels per unit. Example with zero view offset: a
		/// 400×300 view, Zoom 200, PanOffset 0 and AspectScale 1 put the origin at (100, 250), so a
		/// mouse at (300, 50) maps to (1, 1). z carries 1/Zoom² and w carries AspectScale to the
		/// CommandRunner queries that receive the result.
		/// </summary>
		public Vector4 ToUvPosition(Vector4 p) {
			Rect viewRect = new Rect(0, 0, GetLocalRect().width, GetLocalRect().height);
			base.ConvertRect(GetLocalRect(), ref viewRect, false);
			p.x -= viewRect.x;
			p.y -= viewRect.y;
		
			float centerX = PanOffset.x + GetWidth() / 2 - Zoom / 2;
			float centerY = PanOffset.y + GetHeight() / 2 + Zoom / 2;

			p.x -= centerX;
			p.y = centerY - p.y;

			p.x /= Zoom * AspectScale;
			p.y /= Zoom;

			p.z = 1 / (Zoom * Zoom);
			p.w = AspectScale;

			return p;
		}
		/// <summary>
		/// Starts a box selection or weld line anchored at UV point p. q is stored as the mode, and
		/// mouseUpLeftHandler reads it to choose between select and deselect.
		/// </summary>
		public void BeginSelection(Vector2 p, SelectOperation q) {
			ActiveDrag = new RectSelection(p, q);
		}
		public void UpdateSelection(Vector2 p) {
			ActiveDrag.UpdateEnd(p);
		}
		/// <summary>
		/// Fits the selection bounds into the view at 75% of the tighter axis and centres them.
		/// Example: a 400×300 view and bounds (0.2, 0.3, 0.4, 0.2) give scales 1000 and 1500, so
		/// Zoom becomes 750 if within the clamp. The centre (0.4, 0.4) becomes (300, 300) pixels,
		/// PanOffset becomes (75, -75), and ConvertRect maps that centre back to the view centre
		/// (200, 150).
		/// </summary>
		public void FrameSelection() {
			Rect? gp = CommandRunner.Instance().GetSelectionBounds();
			
			if(gp.HasValue) {
				Rect r = gp.Value;
				float result;
				// Bounds of 0.01 or less on both axes, such as a single vertex, get a fixed zoom
				// of 10000 that bypasses the settings clamp.
				if(r.width > 0.01 || r.height > 0.01) {
					float scaleX = GetWidth() / r.width;
					float scaleY = GetHeight() / r.height;

					result = scaleX;
					if(scaleX > scaleY) {
						result = scaleY;
					}
					Zoom = Mathf.Clamp(result * 0.75f, EditorSettings.Instance().GetSetting<float>(SettingKey.Value2), EditorSettings.Instance().GetSetting<float>(SettingKey.Value3));
				}
				else {
					Zoom = 10000;
				}

				Rect rr = new Rect(r.x * Zoom, r.y * Zoom, 0, 0);
				rr.width = r.width * Zoom;
				rr.height = r.height * Zoom;

				float difX = rr.x + rr.width / 2;
				float difY = rr.y + rr.height / 2;

				// The y term has the opposite sign because UV v grows upward while screen y grows
				// downward.
				PanOffset = new Vector2(-difX + Zoom / 2, difY - Zoom / 2);
			}
		}
		/// <summary>
		/// Returns the UV offset from mousePoint, given in view pixels, to the nearest grid line on
		/// each axis, using the same grid step as drawGrid. Example: step 50, grid lines at
		/// multiples of 50 and mouse x 120 give ((0 - 120 - 25) % 50) + 25 = -20 pixels, toward the
		/// line at 100; mouse x 140 gives +10, toward 150. The y part flips sign to match upward v,
		/// and both parts are divided by pixels per unit.
		/// </summary>
		public Vector2 SnapToGrid(Vector2 mousePoint) {
			float centerX = PanOffset.x + GetWidth() / 2 - Zoom / 2;
			float centerY = PanOffset.y + GetHeight() / 2 + Zoom / 2;

			float realScale = Zoom * AspectScale;
			float bestScale = EditorSettings.Instance().GetSetting<float>(SettingKey.Value1);

			// Halve or double the displayed unit (Zoom × AspectScale) until it sits near setting
			// Value1. From above, it ends at or below Value1 but above half of it; from below, it
			// ends at half of Value1 or more but under Value1. Example with Value1 50: 200 becomes
			// 50 and 20 becomes 40.
			if (realScale < bestScale) {
				while (realScale * 2 < bestScale) {
					realScale *= 2;
				}
			}
			else if (realScale > bestScale) {
				while (realScale > bestScale) {
					realScale /= 2;
				}
			}

			float halfScale = realScale / 2;
			float difX = centerX % realScale;
			float difY = centerY % realScale;

			Vector2 pos = new Vector2 ();
			pos.x = ((difX - mousePoint.x - halfScale) % realScale) + halfScale;
			pos.y = ((difY - mousePoint.y) * -1 - halfScale) % realScale - halfScale;
			pos.x /= Zoom * AspectScale;
			pos.y /= Zoom;

			return pos;
		}
		/// <summary>
		/// Writes the selection count and element type for the current edit mode to the hint; 3
		/// edges give "3 EDGES  SELECTED". Any other edit mode leaves the type word empty, and an
		/// empty selection clears the hint.
		/// </summary>
		private void updateHint() {
			int count = CommandRunner.Instance().GetSelectedCount();
			if(count > 0) {
				EditMode etype = EditorSettings.Instance().GetSetting<EditMode>(SettingKey.EditModeSetting);
				string typeString = "";
				switch (etype) {
				case EditMode.Value0:
					typeString = count == 1 ? " VERTEX " : " VERTICES ";
					break;
				case EditMode.Value1:
					typeString = count == 1 ? " EDGE " : " EDGES ";
					break;
                case EditMode.Locked:
					typeString = count == 1 ? " POLYGON " : " POLYGONS ";
					break;
				}
				Hint = count + typeString + " SELECTED";
			}
			else {
				Hint = null;
			}
		}
		/// <summary>
		/// Reloads AspectScale from setting Value41, which drawTexture writes back unless setting
		/// Value42 is set.
		/// </summary>
		protected override void RefreshLayout() {
			AspectScale = EditorSettings.Instance().GetSetting<float>(SettingKey.Value41);
		}
		/// <summary>
		/// Both of these use the base-class mapping instead of the UV mapping in the override
		/// below; GetViewRect converts a rect of p's size placed at the origin.
		/// </summary>
		public override Rect GetViewRect(Rect p, bool q) {
			Rect r = new Rect(0, 0, p.width, p.height);
			return base.ConvertRect(p, ref r, q);
		}
		public override Rect ToViewRect(Rect p, ref Rect q) {
			return base.ConvertRect(p, ref q, false);
		}
		/// <summary>
		/// Maps a rect in UV units to pixels, then lets each parent add its own offset. x = u ×
		/// Zoom + left edge + p.x; y flips v so that v = 1 lands on the square's top: (1 - v) ×
		/// Zoom + top - height. Example: Zoom 200, a 400×300 view and PanOffset 0 map the unit rect
		/// to (100, 50, 200, 200), the square that ToUvPosition inverts. AspectScale is not applied
		/// here, so callers stretch x beforehand, as OnLayout does.
		/// </summary>
		public override Rect ConvertRect(Rect p, ref Rect q, bool r) {
			float centerX = PanOffset.x + GetWidth() / 2 - Zoom / 2;
			float centerY = PanOffset.y + GetHeight() / 2 - Zoom / 2;

			q.width *= Zoom;
			q.height *= Zoom;

			q.x = q.x * Zoom + centerX + p.x;
			q.y = ((1 - q.y) * Zoom + centerY - q.height) + p.y;

			// With r true and a ClipRect present, the rect is trimmed to the clip rect; on each
			// axis only one side is trimmed, and the far side takes precedence.
			if(r == true && ClipRect.HasValue) {
				Rect gp = ClipRect.Value;

				if(gp.x + gp.width < q.x + q.width) {
					q.width = gp.x + gp.width - q.x;
				}
				else if(q.x < gp.x) {
					float dif = gp.x - q.x;
					q.x += dif;
					q.width -= dif;
				}
				if(gp.y + gp.height < q.y + q.height) {
					q.height = gp.y + gp.height - q.y;
				}
				else if(q.y < gp.y) {
					float dif = gp.y - q.y;
					q.y += dif;
					q.height -= dif;
				}
			}

			// Climbs the parent chain, each parent converting within its own local rect; the root
			// returns the final rect.
			if(Parent != null) return Parent.ConvertRect(Parent.GetLocalRect(), ref q, r);
			else return q;
		}



		/// <summary>
		/// Both children start left drags through this view: the transform tool reports which tool
		/// kind, and the pivot crosshair reports its mouse press.
		/// </summary>
		private void initEditorEventHandler() {
			editorViewTransformTool.TransformStarted += transformToolMoveHandler;
			editorViewPivotPoint.AddMouseDownHandler(pivotPointMoveHandler);
		}
		public void SetEnabled(bool p) {
			Enabled = p;
		}
		/// <summary>
		/// Filters before dispatch. Nothing runs while disabled. Events a child already used are
		/// dropped, except drags and releases, so drags begun on the transform tool or pivot still
		/// run here. Events outside the view are dropped unless a pan, box selection or move is in
		/// progress. pos is relative to the screen rect, and tt is the UV position.
		/// </summary>
		protected override void ProcessEvents() {
			if(!Enabled) return;
			if(EventState.Used && EventState.Type != EventType.MouseDrag && EventState.Type != EventType.MouseUp) return;
			if(!GetScreenRect().Contains(Mouse.Position) && !panDrag && ActiveDrag == null && !moveDrag) return;

			Rect gp = GetScreenRect();
			Vector2 pos = Mouse.Position;
			pos.x -= gp.x;
			pos.y -= gp.y;
			Vector4 tt = ToUvPosition(Mouse.Position);

			switch (EventState.Type) {
				case EventType.MouseDown: //Down
					switch (EventState.Button) {
						case 0:
							mouseDownLeftHandler(tt, pos);
							break;
						case 1:
							mouseDownRightHandler(tt, pos);
							break;
						case 2:
							mouseDownCenterHandler(tt, pos);
							break;
					}
					break;
				case EventType.MouseUp: //Up
					// A left release within 0.3 s of the previous release, at exactly the same
					// pixel, also runs the double-click handler before the normal release
					// handling.
					double now = UnityEditor.EditorApplication.timeSinceStartup;
					if (now - lastMouseDownTime < 0.3f && lastMousePositionClick == pos) {
						switch (EventState.Button) {
							case 0:
								mouseDoubleClickLeftHandler(tt, pos);
								break;
						}
					}
					lastMouseDownTime = now;
					lastMousePositionClick = pos;

					// Runs on every mouse release, whatever the button, before the per-button
					// handlers.
					CommandRunner.Instance().FinishOperation();

					switch (EventState.Button) {
						case 0:
							mouseUpLeftHandler(tt, pos);
							break;
						case 1:
							mouseUpRightHandler(tt, pos);
							break;
						case 2:
							mouseUpCenterHandler(tt, pos);
							break;
					}
					break;
				case EventType.MouseDrag:
					mouseDragHandler(tt, pos);
					break;
				case EventType.ScrollWheel: //ScrollWheel
					mouseScrollWheelHandler(tt, pos);
					break;
				case EventType.KeyDown: //KeyDown
					keyDownHandler(tt, pos);
					break;
				case EventType.KeyUp: //KeyUp
					keyUpHandler(tt, pos);
					break;
				case EventType.Ignore: //Ignore
					ignoreHandler(tt, pos);
					break;
			}
			// Skipped on drags so the MOVE, ROTATION and SCALE hints written there stay visible.
			if(EventState.Type != EventType.MouseDrag) updateHint();
		}


		/// <summary>
		/// Starts a drag from the transform tool with the tool kind it reports. It follows
		/// mouseDownLeftHandler but has no box-selection branch: empty space also starts a move.
		/// Ctrl/Cmd or Alt over geometry only adds or removes, then returns without starting a
		/// move.
		/// </summary>
		private void transformToolMoveHandler(ViewKind toolType) {
			this.toolType = toolType;

			Rect gp = GetScreenRect();
			Vector3 relativePos = Mouse.Position;
			relativePos.x -= gp.x;
			relativePos.y -= gp.y;
			Vector4 p = ToUvPosition(Mouse.Position);

			lastPanMousePosition = relativePos;
			if(panDrag) return;

			if(EditorSettings.Instance().GetSetting<bool>(SettingKey.TargetWeldSetting)) {
				CommandRunner.Instance().ClearSelection();
				if(CommandRunner.Instance().SelectAt(p, false)) {
					BeginSelection (CommandRunner.Instance().GetPivotPoint().Value, SelectOperation.Value0);
					isWeldTarget = true;
				}
			}
			else {
				bool ceeDrag = EditorSettings.Instance().GetSetting<bool>(SettingKey.SelectionLockSetting);

				if(!ceeDrag) {
					if(!CommandRunner.Instance().IsEmptyArea(p)) {
						if(EventState.Control || EventState.Command) {
							CommandRunner.Instance().SelectAt(p, EditorSettings.Instance().GetSetting<bool>(SettingKey.ThroughSelectSetting));
							return;
						}
						if(EventState.Alt) {
							CommandRunner.Instance().DeselectAt(p, EditorSettings.Instance().GetSetting<bool>(SettingKey.ThroughSelectSetting));
							return;
						}
					}
				}

				moveDrag = true;

				EventState.Use();

				// In vertex edit mode, a move keeps the grabbed vertex's offset from the mouse for
				// snapping. Other tools use the selection pivot, and scaling restarts its factor
				// product at (1, 1).
				startTransformMousePosition = p;
				if(toolType == ViewKind.Value0) {
					if(EditorSettings.Instance().GetSetting<EditMode>(SettingKey.EditModeSetting) == EditMode.Value0) {
						Vector2? difPivotPos = CommandRunner.Instance().GetVertexAt(p);
						if(difPivotPos.HasValue) {
							startTransformPivotPoint = difPivotPos.Value - (Vector2)p;
						}
						else {
							startTransformPivotPoint = null;
						}
					}
				}
				else {
					startTransformPivotPoint = CommandRunner.Instance().GetPivotPoint();
					if(toolType == ViewKind.Value2) prevTransformDifVector.Set(1, 1);
				}
			}
		}
		/// <summary>
		/// A press on the pivot crosshair, only while setting Value10 selects Value3, turns the
		/// drag into a pivot move (Value4) and stores the pivot's offset from the mouse for
		/// snapping.
		/// </summary>
		private void pivotPointMoveHandler(UiElement sender) {

			toolType = EditorSettings.Instance().GetSetting<ViewKind>(SettingKey.Value10);
			if(toolType != ViewKind.Value3) return;

			Rect gp = GetScreenRect();
			Vector3 relativePos = Mouse.Position;
			relativePos.x -= gp.x;
			relativePos.y -= gp.y;
			Vector4 p = ToUvPosition(Mouse.Position);

			moveDrag = true;

			EventState.Use();

			startTransformMousePosition = p;

			toolType = ViewKind.Value4;

			Vector2? difPivotPos = CommandRunner.Instance().GetPivotPoint();
			if(difPivotPos.HasValue) {
				startTransformPivotPoint = difPivotPos.Value - (Vector2)p;
			}
			else {
				startTransformPivotPoint = null;
			}
		}

		/// <summary>
		/// Left press: mode is 1 for Ctrl/Cmd, -1 for Alt and 0 otherwise. The press then starts a
		/// weld line, a box selection, a single add or remove click, or a move of the selection.
		/// </summary>
		private void mouseDownLeftHandler(Vector4 uvMousePosition, Vector2 mousePosition) {
			toolType = EditorSettings.Instance().GetSetting<ViewKind>(SettingKey.Value10);
			lastPanMousePosition = mousePosition;
			if(panDrag) return;

			int mode = 0;
			if(EventState.Control || EventState.Command) mode = 1;
			else if(EventState.Alt) mode = -1;

			// Weld mode: the press selects only the element under the mouse. On success a weld
			// line starts at its pivot; otherwise the press is consumed and nothing starts.
			if(EditorSettings.Instance().GetSetting<bool>(SettingKey.TargetWeldSetting)) {
				CommandRunner.Instance().ClearSelection();
				if(CommandRunner.Instance().SelectAt(uvMousePosition, false)) {
					BeginSelection (CommandRunner.Instance().GetPivotPoint().Value, SelectOperation.Value0);
					isWeldTarget = true;
				}
				else {
					EventState.Use();
				}
				return;
			}

			// True when nothing is under the mouse. Empty space starts a box selection, with mode
			// cast directly to SelectOperation; a plain click clears the selection first.
			bool anyUVVertex = CommandRunner.Instance().IsEmptyArea(uvMousePosition);
			bool ceeDrag = EditorSettings.Instance().GetSetting<bool>(SettingKey.SelectionLockSetting);
			if(!ceeDrag) {
				if(anyUVVertex) {
					if(mode == 0) CommandRunner.Instance().ClearSelection();
					EventState.Use();
					BeginSelection(uvMousePosition, (SelectOperation)mode);
					return;
				}

				// Over geometry, Ctrl/Cmd or Alt adds or removes with a single click and starts no
				// drag.
				if(mode == 1) {
					CommandRunner.Instance().SelectAt(uvMousePosition, EditorSettings.Instance().GetSetting<bool>(SettingKey.ThroughSelectSetting));
					EventState.Use();
					return;
				}
				if(mode == -1) {
					CommandRunner.Instance().DeselectAt(uvMousePosition, EditorSettings.Instance().GetSetting<bool>(SettingKey.ThroughSelectSetting));
					EventState.Use();
					return;
				}
			}

			// Over geometry with the selection lock, only an element that is already selected can
			// be dragged. Without the lock, a plain click on an unselected element replaces the
			// selection, opening a new Undo group when something was picked, and then starts the
			// move.
			if(!anyUVVertex) {
				bool select = CommandRunner.Instance().IsSelectedAt(uvMousePosition);
				if(ceeDrag) {
					if(select) moveDrag = true;
				}
				else {
					if(mode == 0) {
						if(!select) {
							CommandRunner.Instance().ClearSelection();
							if(CommandRunner.Instance().SelectAt(uvMousePosition, EditorSettings.Instance().GetSetting<bool>(SettingKey.ThroughSelectSetting))) Undo.IncrementCurrentGroup();
						}
						moveDrag = true;
					}
				}

				EventState.Use();

				startTransformMousePosition = uvMousePosition;
				// Value3 is treated as a plain move. In vertex edit mode, the offset from the
				// mouse to the vertex under it is kept for the snapping in mouseDragHandler.
				if(toolType == ViewKind.Value0 || toolType == ViewKind.Value3) {
					toolType = ViewKind.Value0;
					if(EditorSettings.Instance().GetSetting<EditMode>(SettingKey.EditModeSetting) == EditMode.Value0) {
						Vector2? difPivotPos = CommandRunner.Instance().GetVertexAt(uvMousePosition);
						if(difPivotPos.HasValue) {
							startTransformPivotPoint = difPivotPos.Value - (Vector2)uvMousePosition;
						}
						else {
							startTransformPivotPoint = null;
						}
					}
				}
				else {
					// Rotation and scaling work about the selection pivot; scaling multiplies its
					// factors onto (1, 1).
					startTransformPivotPoint = CommandRunner.Instance().GetPivotPoint();

					if(toolType == ViewKind.Value2) {
						prevTransformDifVector.Set(1, 1);
					}
				}
			}
		}
		/// <summary>
		/// Adds under the mouse, or removes with Alt. It passes true where single clicks pass
		/// setting ThroughSelectSetting, and does nothing under the selection lock.
		/// </summary>
		private void mouseDoubleClickLeftHandler(Vector4 uvMousePosition, Vector2 mousePosition) {
			bool ceeDrag = EditorSettings.Instance().GetSetting<bool>(SettingKey.SelectionLockSetting);
			if(!ceeDrag) {
				int mode = 1;
				if(EventState.Alt) mode = -1;

				if(mode == 1) {
					CommandRunner.Instance().SelectAt(uvMousePosition, true);
					EventState.Use();
				}
				else if(mode == -1) {
					CommandRunner.Instance().DeselectAt(uvMousePosition, true);
					EventState.Use();
				}
			}
		}
		/// <summary>
		/// A middle press starts panning from the current mouse position.
		/// </summary>
		private void mouseDownCenterHandler(Vector4 uvMousePosition, Vector2 mousePosition) {
			EventState.Use();
			lastPanMousePosition = mousePosition;
			panDrag = true;
		}
		/// <summary>
		/// A right press leaves weld mode by clearing its setting, or cancels a pending box
		/// selection without applying it.
		/// </summary>
		private void mouseDownRightHandler(Vector4 uvMousePosition, Vector2 mousePosition) {
			if(EditorSettings.Instance().GetSetting<bool>(SettingKey.TargetWeldSetting)) {
				EditorSettings.Instance().SetSetting(SettingKey.TargetWeldSetting, false);
				EventState.Use();
				return;
			}

			if(ActiveDrag != null) {
				ActiveDrag = null;
				EventState.Use();
			}
		}

		/// <summary>
		/// A left release commits the active drag. A weld goes to the release position; a box
		/// selection deselects for mode ValueNegative1 and selects otherwise; a move ends with its
		/// applied total reset.
		/// </summary>
		private void mouseUpLeftHandler(Vector4 uvMousePosition, Vector2 mousePosition) {
			if(isWeldTarget) {
				isWeldTarget = false;
				ActiveDrag = null;
				CommandRunner.Instance().WeldTo(uvMousePosition);
				EventState.Use();
			}

			if(ActiveDrag != null) {
				if(ActiveDrag.GetMode() == SelectOperation.ValueNegative1) CommandRunner.Instance().DeselectAt(ActiveDrag.GetRect(), EditorSettings.Instance().GetSetting<bool>(SettingKey.ThroughSelectSetting));
				else CommandRunner.Instance().SelectAt(ActiveDrag.GetRect(), EditorSettings.Instance().GetSetting<bool>(SettingKey.ThroughSelectSetting));
				ActiveDrag = null;
				EventState.Use();
			}
			if(moveDrag) {
				moveDrag = false;
				prevTransformDifVector.Set(0, 0);
			}
		}
		private void mouseUpRightHandler(Vector4 uvMousePosition, Vector2 mousePosition) {

		}
		private void mouseUpCenterHandler(Vector4 uvMousePosition, Vector2 mousePosition) {
			EventState.Use();
			panDrag = false;
		}
		/// <summary>
		/// Panning is handled first and on its own. After it, only one of these runs, in this
		/// priority: weld line, box selection, transform.
		/// </summary>
		private void mouseDragHandler(Vector4 uvMousePosition, Vector2 mousePosition) {
			if(panDrag) {
				EventState.Use();
				// Pans by the mouse delta since the last frame, clamped to ±(setting Value6 ×
				// Zoom) on each axis.
				PanOffset += mousePosition - lastPanMousePosition;
				float maxRange = EditorSettings.Instance().GetSetting<float>(SettingKey.Value6) * Zoom;
				PanOffset.x = Mathf.Clamp(PanOffset.x, -maxRange, maxRange);
				PanOffset.y = Mathf.Clamp(PanOffset.y, -maxRange, maxRange);
				lastPanMousePosition = mousePosition;
			}
			if(isWeldTarget) {
				Vector2? weltPos = CommandRunner.Instance().GetWeldOffset(uvMousePosition);
				// The weld line's end follows the mouse, shifted by CommandRunner's weld offset
				// when one is returned.
				UpdateSelection (weltPos == null ? (Vector2)uvMousePosition : (Vector2)uvMousePosition + weltPos.Value);
				EventState.Use();
			}
			else if(ActiveDrag != null) {
				UpdateSelection (uvMousePosition);
				EventState.Use();
			}
			else if(moveDrag) {
				switch (toolType) {

				case ViewKind.Value0:
				case ViewKind.Value4:
					// Total move in UV since the press. Snapping below adjusts it, then only the
					// change since the last frame is applied.
					Vector2 dif = (Vector2)uvMousePosition - startTransformMousePosition;
						if(startTransformPivotPoint.HasValue && (EditorSettings.Instance().GetSetting<EditMode>(SettingKey.EditModeSetting) == EditMode.Value0 || toolType == ViewKind.Value4)) {
						// Vertex, edge and grid snapping each give a candidate, reduced by
						// startTransformPivotPoint, and they compete to be the correction. The
						// first found wins. A later edge or grid candidate replaces it only if its
						// squared length times 10 is still smaller, meaning it is about 3.2 times
						// shorter. Example: a vertex correction of 0.02 beats an edge correction
						// of 0.01, since 0.0004 is not above 0.001.
						Vector2? weldDifPos = null;
						if(EditorSettings.Instance().GetSetting<bool>(SettingKey.Value56)) {
							Vector2? tempWeldDifPos = CommandRunner.Instance().SnapToVertex(uvMousePosition, toolType == ViewKind.Value0 ? LayoutOptions.Value1 : LayoutOptions.Value3);
							if(tempWeldDifPos.HasValue) {
								tempWeldDifPos = tempWeldDifPos.Value - startTransformPivotPoint.Value;
								if(weldDifPos == null || weldDifPos.Value.SqrMagnitude() > tempWeldDifPos.Value.SqrMagnitude()) weldDifPos = tempWeldDifPos;
							} 
						}
						if(EditorSettings.Instance().GetSetting<bool>(SettingKey.Value57)) {
							Vector2? tempWeldDifPos = CommandRunner.Instance().SnapToEdge(uvMousePosition, toolType == ViewKind.Value0 ? LayoutOptions.Value1 : LayoutOptions.Value3);
							if(tempWeldDifPos.HasValue) {
								tempWeldDifPos = tempWeldDifPos.Value - startTransformPivotPoint.Value;
								if(weldDifPos == null || weldDifPos.Value.SqrMagnitude() > tempWeldDifPos.Value.SqrMagnitude() * 10) weldDifPos = tempWeldDifPos;
							} 
						}
						if(EditorSettings.Instance().GetSetting<bool>(SettingKey.Value55)) {
							// SnapToGrid takes the view-pixel position, not the UV one.
							Vector2? tempWeldDifPos = SnapToGrid(mousePosition);
							if(tempWeldDifPos.HasValue) {
								tempWeldDifPos = tempWeldDifPos.Value - startTransformPivotPoint.Value;
								if(weldDifPos == null || weldDifPos.Value.SqrMagnitude() > tempWeldDifPos.Value.SqrMagnitude() * 10) weldDifPos = tempWeldDifPos;
							}
						}

						if(weldDifPos.HasValue) {
							dif += weldDifPos.Value;
						}
					}

					// Shift keeps only the larger axis of the move.
					if(EventState.Shift) {
						if(Mathf.Abs(dif.x) > Mathf.Abs(dif.y)) dif.y = 0;
						else dif.x = 0;
					}
					
					Vector2 pivotPoint = startTransformPivotPoint == null ? new Vector2() : startTransformPivotPoint.Value;
					// The hint shows the absolute target (start mouse plus move plus stored
					// offset) and the move itself, with V's sign flipped in the DIF part.
					Hint = "MOVE        U: " + (dif.x + startTransformMousePosition.x + pivotPoint.x).ToString("F4") + "    V: " + (dif.y + startTransformMousePosition.y + pivotPoint.y).ToString("F4") + "            DIF        U: " + dif.x.ToString("F4") + "    V: " + (dif.y * -1).ToString("F4");

					// Only the change since the last frame is sent: a total of 0.1 and then 0.15
					// moves by 0.1 and then by 0.05.
					Vector2 moveDif = dif - prevTransformDifVector;
						if(toolType == ViewKind.Value0) {
						CommandRunner.Instance().MoveSelection(moveDif);
					}
					else {
						CommandRunner.Instance().MovePivot(moveDif);
					}
					prevTransformDifVector = dif;
					EventState.Use();
					break;

				case ViewKind.Value1:
					// Without a pivot, rotation does nothing and leaves the event unused.
					if(startTransformPivotPoint == null) return;

					// Vectors from the pivot to the start and current mouse, with x stretched by
					// AspectScale so the angle matches the displayed square.
					Vector2 uvPosition0 = startTransformMousePosition - startTransformPivotPoint.Value;
					Vector2 uvPosition1 = (Vector2)uvMousePosition - startTransformPivotPoint.Value;

					uvPosition0.x *= AspectScale;
					uvPosition1.x *= AspectScale;

					// Vector2.Angle is unsigned, from 0 to 180 degrees; the sign of the 2D cross
					// product gives the direction, counter-clockwise being positive in UV space.
					float sign = Mathf.Sign (uvPosition0.x * uvPosition1.y - uvPosition0.y * uvPosition1.x);
					float angle = sign * Vector2.Angle (uvPosition0, uvPosition1);

					// Optional snapping rounds to a multiple of setting Value59: 37° with a 15°
					// step becomes 30°.
					if(EditorSettings.Instance().GetSetting<bool>(SettingKey.Value58)) {
						float angleSnap = EditorSettings.Instance().GetSetting<float>(SettingKey.Value59);
						angle = Mathf.Round(angle / angleSnap) * angleSnap;
					}

					Hint = "ROTATION    ANGLE: " + angle.ToString("F2") + "°";
					// Applies only the change in angle, in radians: totals of 30° and then 45°
					// rotate by 30° and then by 15°.
					CommandRunner.Instance().Rotate((angle - prevTransformDifVector.x) * Mathf.Deg2Rad, AspectScale, startTransformPivotPoint);
					prevTransformDifVector.x = angle;
					EventState.Use();
					break;

				case ViewKind.Value2:
					if(startTransformPivotPoint == null) {
						return;
					}

					Vector2 scale0 = startTransformMousePosition - startTransformPivotPoint.Value;
					Vector2 scale1 = (Vector2)uvMousePosition - startTransformPivotPoint.Value;

					// Per-axis factor is the current distance from the pivot over the start
					// distance: 0.2 growing to 0.3 gives 1.5.
					Vector2 scaleDif = new Vector2 (1 + (scale1.x - scale0.x) / scale0.x, 1 + (scale1.y - scale0.y) / scale0.y);

					// An axis whose start distance is under 0.00001 keeps factor 1, replacing the
					// division result. The modifiers apply only when both axes are usable:
					// Ctrl/Cmd copies the larger-magnitude factor to both axes, and Shift resets
					// the smaller one to 1.
					if(Mathf.Abs(scale0.x) < 0.00001f || Mathf.Abs(scale0.y) < 0.00001f) {
						if(Mathf.Abs(scale0.x) < 0.00001) scaleDif.x = 1;
						if(Mathf.Abs(scale0.y) < 0.00001) scaleDif.y = 1;
					}
					else {
						if(EventState.Control || EventState.Command) {
							if(Mathf.Abs(scaleDif.x) > Mathf.Abs(scaleDif.y)) scaleDif.y = scaleDif.x;
							else scaleDif.x = scaleDif.y;
						}
						else if(EventState.Shift) {
							if(Mathf.Abs(scaleDif.x) > Mathf.Abs(scaleDif.y)) scaleDif.y = 1;
							else scaleDif.x = 1;
						}
					}

					Hint = "SCALE    X: " + (scaleDif.x * 100).ToString("F2") + "%    Y: " + (scaleDif.y * 100).ToString("F2") + "%";

					// Factors with magnitude 0.001 or less are skipped, which keeps
					// prevTransformDifVector, used as a divisor, away from zero. Otherwise the
					// factor relative to what was already applied is sent: with 1.5 applied and 2
					// wanted, 1.333 is sent and the product becomes 2.
					if(Mathf.Abs(scaleDif.x) > 0.001f && Mathf.Abs(scaleDif.y) > 0.001f) {
						Vector2 relativeScaleDif = new Vector2(1 / prevTransformDifVector.x * scaleDif.x, 1 / prevTransformDifVector.y * scaleDif.y);
						CommandRunner.Instance().Scale(relativeScaleDif, startTransformPivotPoint);
						prevTransformDifVector.x *= relativeScaleDif.x;
						prevTransformDifVector.y *= relativeScaleDif.y;
					}

					EventState.Use();
					break;
				}
			}
		}
		/// <summary>
		/// Scroll zooms by setting Value4 per event, in or out by the sign of the delta, with
		/// setting Value5 reversing the direction; the result is clamped between Value2 and Value3.
		/// PanOffset is adjusted so the UV point under the cursor stays in place. Example: view 400
		/// wide, mouse x 300 (normalized 0.25), Zoom from 200 to 400, PanOffset.x 0: the new
		/// PanOffset.x is 0 × 2 - 0.25 × 400 × 1 = -100, and u under the mouse is 1 before and
		/// after.
		/// </summary>
		private void mouseScrollWheelHandler(Vector4 uvMousePosition, Vector2 mousePosition) {
			if(GetLocalRect().Contains(Mouse.Position)) {
				EventState.Use();
				float currentEt = Zoom;
				float newEt = currentEt;
				float scrollFactor = EditorSettings.Instance().GetSetting<float>(SettingKey.Value4);
				if(EventState.Delta.y > 0) {
					if(!EditorSettings.Instance().GetSetting<bool>(SettingKey.Value5)) newEt *= scrollFactor;
					else newEt /= scrollFactor;
				}
				else {
					if(!EditorSettings.Instance().GetSetting<bool>(SettingKey.Value5)) newEt /= scrollFactor;
					else newEt *= scrollFactor;
				}
				float minEt = EditorSettings.Instance().GetSetting<float>(SettingKey.Value2);
				float maxEt = EditorSettings.Instance().GetSetting<float>(SettingKey.Value3);
				if(newEt < minEt) newEt = minEt;
				else if(newEt > maxEt) newEt = maxEt;

				Vector2 normalizedMousePos = new Vector2((mousePosition.x - GetWidth() / 2) / GetWidth(), (mousePosition.y - GetHeight() / 2) / GetHeight());

				float currentOverscale = newEt / currentEt;
				float difOverscale = (newEt - currentEt) / currentEt;
				PanOffset.x = PanOffset.x * currentOverscale - normalizedMousePos.x * GetWidth() * difOverscale;
				PanOffset.y = PanOffset.y * currentOverscale - normalizedMousePos.y * GetHeight() * difOverscale;


				// The limit scales with the new zoom, as the pan above already does.
				float maxRange = EditorSettings.Instance().GetSetting<float>(SettingKey.Value6) * newEt;
				PanOffset.x = Mathf.Clamp(PanOffset.x, -maxRange, maxRange);
				PanOffset.y = Mathf.Clamp(PanOffset.y, -maxRange, maxRange);

				Zoom = newEt;
			}
		}
		/// <summary>
		/// Space starts panning unless a move or box selection is running; any key release then
		/// ends the pan.
		/// </summary>
		private void keyDownHandler(Vector4 uvMousePosition, Vector2 mousePosition) {
			if(EventState.Key == KeyCode.Space && !moveDrag && ActiveDrag == null) {
				EventState.Use();
				lastPanMousePosition = mousePosition;
				panDrag = true;
			}
		}
		private void keyUpHandler(Vector4 uvMousePosition, Vector2 mousePosition) {
			if(panDrag) {
				EventState.Use();
				panDrag = false;
			}
		}
		/// <summary>
		/// Commits a pending box selection the same way a left release does, and clears the pan and
		/// move state.
		/// </summary>
		private void ignoreHandler(Vector4 uvMousePosition, Vector2 mousePosition) {
			if(ActiveDrag != null) {
				if(ActiveDrag.GetMode() == SelectOperation.ValueNegative1) CommandRunner.Instance().DeselectAt(ActiveDrag.GetRect(), EditorSettings.Instance().GetSetting<bool>(SettingKey.ThroughSelectSetting));
				else CommandRunner.Instance().SelectAt(ActiveDrag.GetRect(), EditorSettings.Instance().GetSetting<bool>(SettingKey.ThroughSelectSetting));
				ActiveDrag = null;
				EventState.Use();
			}

			if(panDrag) {
				panDrag = false;
			}
			if(moveDrag) {
				moveDrag = false;
				prevTransformDifVector.Set(0, 0);
			}
		}


		/// <summary>
		/// Children are added before RefreshColors, which calls into both.
		/// </summary>
		private void initEditorView() {
			editorViewTransformTool = new UVTransformTool (this);
			AddChild (editorViewTransformTool);

			editorViewPivotPoint = new PivotCrosshair (this);
			AddChild (editorViewPivotPoint);

			RefreshColors();
		}

		/// <summary>
		/// Each colour is read as a hex string from settings; the front grid uses the grid colour
		/// at 40% of its alpha.
		/// </summary>
		public void RefreshColors() {
			gridColor = ColorUtility.FromHex(EditorSettings.Instance().GetSetting<string>(SettingKey.Value75));
			gridFrontColor = ColorUtility.FromHex(EditorSettings.Instance().GetSetting<string>(SettingKey.Value75));
			gridFrontColor.a *= 0.4f;
			backgroundRectColor = ColorUtility.FromHex(EditorSettings.Instance().GetSetting<string>(SettingKey.Value74));
			selectRectColor = ColorUtility.FromHex(EditorSettings.Instance().GetSetting<string>(SettingKey.Value80));
			selectRectFillColor = ColorUtility.FromHex(EditorSettings.Instance().GetSetting<string>(SettingKey.Value81));
			uvRectFillColor = ColorUtility.FromHex(EditorSettings.Instance().GetSetting<string>(SettingKey.Value76));
			uvRectBorderColor = ColorUtility.FromHex(EditorSettings.Instance().GetSetting<string>(SettingKey.Value77));

			editorViewPivotPoint.RefreshColor();
			editorViewTransformTool.InitializeColor();
		}
		/// <summary>
		/// After layout, places the pivot crosshair at the pivot (x stretched by AspectScale) or
		/// hides it. The transform tool is shown around the selection bounds only while setting
		/// Value10 selects Value3 and there are selection bounds.
		/// </summary>
		protected override void OnLayout(UiElement.ElementBounds oldView, UiElement.ElementBounds newView) {
			base.OnLayout(oldView, newView);

			Vector2? pivotPoint = CommandRunner.Instance().GetPivotPoint();
			if(pivotPoint.HasValue) {
				editorViewPivotPoint.Visible = true;
				editorViewPivotPoint.SetPosition(pivotPoint.Value.x * AspectScale, pivotPoint.Value.y);
			}
			else editorViewPivotPoint.Visible = false;

			if(EditorSettings.Instance().GetSetting<ViewKind>(SettingKey.Value10) == ViewKind.Value3) {
				Rect? bp = CommandRunner.Instance().GetSelectionBounds();
				if(bp.HasValue) {
					Rect rect = bp.Value;
					editorViewTransformTool.SetBoundsWithMinSize(rect.x * AspectScale, rect.y, rect.width * AspectScale, rect.height);
					editorViewTransformTool.Visible = true;
				}
				else {
					editorViewTransformTool.Visible = false;
				}
			}
			else {
				editorViewTransformTool.Visible = false;
			}
		}
		/// <summary>
		/// Renders into renderTexture only when CommandRunner has no rendered frame or asks for a
		/// redraw; otherwise the cached texture is drawn again unchanged.
		/// </summary>
		protected override void Draw() {
			if(CommandRunner.Instance().HasRenderedFrame() == false || CommandRunner.Instance().NeedsRedraw()) {
				int sample = EditorSettings.Instance().GetSetting<bool>(SettingKey.Value104) ? 4 : 1;
				// Recreated when missing, not created, resized, or when the antialiasing sample
				// count (4 if setting Value104 is set, else 1) has changed; the old temporary
				// texture is released first.
				if(renderTexture == null || renderTexture.IsCreated() == false || renderTexture.width != GetWidth() || renderTexture.height != GetHeight() || renderTexture.antiAliasing != sample) {
					if(renderTexture != null) RenderTexture.ReleaseTemporary(renderTexture);
					renderTexture = RenderTexture.GetTemporary(Mathf.CeilToInt(GetWidth()), Mathf.CeilToInt(GetHeight()), 0, RenderTextureFormat.ARGB32, RenderTextureReadWrite.Linear, sample);
				}

				Rect rect = GetHitRect(true);
				// Offsets the current GUI matrix by the hit rect so that GL drawing uses
				// view-local coordinates.
				Matrix4x4 gm = GUI.matrix;
				gm.m03 += rect.x;
				gm.m13 += rect.y;
			
				GL.PushMatrix();
				GL.MultMatrix(gm);

				// Draw order sets the layering: opaque background, UV square fill, back grid,
				// texture, square outline, geometry when there is a target, then the faint front
				// grid on top.
				RenderTexture.active = renderTexture;
				MaterialCache.Instance().GetDefaultOpaqueMaterial().SetPass(0);
				drawBackground();
				MaterialCache.Instance().GetDefaultMaterial().SetPass(0);
				drawUVFillRect();
				drawGrid(gridColor);
				drawTexture();
				drawUVRect();
				if(CommandRunner.Instance().HasTarget())
					drawUV();
				drawGrid(gridFrontColor);
				// Clears the render target and restores the viewport so later GUI drawing is not
				// redirected.
				RenderTexture.active = null;
				GL.sRGBWrite = false;
				
				GL.PopMatrix();

				UiElement.RestoreViewport(GetScreenRect());
			}


			// Blits the cached render on every call, including calls that did not re-render.
			if(renderTexture != null && renderTexture.IsCreated()) {
				Graphics.DrawTexture(GetScreenRect(), renderTexture);
			}
		}
		private void drawBackground() {
			GL.Begin(GL.QUADS);
			GL.Color(backgroundRectColor);
			GL.Vertex3(0, 0, 0);
			GL.Vertex3(GetWidth(), 0, 0);
			GL.Vertex3(GetWidth(), GetHeight(), 0);
			GL.Vertex3(0, GetHeight(), 0);
			GL.End();
		}
		/// <summary>
		/// Fills the UV unit square from the same left and top edges ConvertRect uses, Zoom ×
		/// AspectScale wide and Zoom tall.
		/// </summary>
		private void drawUVFillRect() {
			float centerX = PanOffset.x + GetWidth() / 2 - Zoom / 2;
			float centerY = PanOffset.y + GetHeight() / 2 - Zoom / 2;

			GLDrawing.DrawRectFilled(centerX, centerY, centerX + Zoom * AspectScale, centerY + Zoom, uvRectFillColor);
		}
		/// <summary>
		/// Setting Value16 is a 1-based index into the slot list in setting Value15, with 0 meaning
		/// no texture. A slot whose thumbnail is null is removed and the index moves back one, so a
		/// later draw tries the previous slot.
		/// </summary>
		private void drawTexture() {
			EditorSettings p = EditorSettings.Instance();
			int lt = p.GetSetting<int>(SettingKey.Value16);
			if(lt > 0) {
				List<MaterialSlot> hc = p.GetSetting<List<MaterialSlot>>(SettingKey.Value15);
				MaterialSlot ld = hc[lt - 1];

				Texture2D t = ld.Thumbnail;
				if(t == null) {
					hc.RemoveAt(lt - 1);
					p.SetSetting<List<MaterialSlot>>(SettingKey.Value15, hc);
					p.SetSetting<int>(SettingKey.Value16, lt - 1);
				}
				else {
					// Repeat wrapping lets the widened quad below show tiles around the centre
					// tile.
					t.wrapMode = TextureWrapMode.Repeat;

					float centerX = PanOffset.x + GetWidth() / 2 - Zoom / 2;
					float centerY = PanOffset.y + GetHeight() / 2 - Zoom / 2;

					float tWidth = Zoom * AspectScale;
					float tHeight = Zoom;

					float transparency = p.GetSetting<float>(SettingKey.Value39);
					int repeatCount = p.GetSetting<int>(SettingKey.Value40);

					Vector2 offset = ld.Material.GetTextureOffset(ld.AssetPath);
					Vector2 scale = ld.Material.GetTextureScale(ld.AssetPath);

					// The current aspect, offset and scale are written back to settings unless the
					// matching lock flag is set; a locked offset or scale is drawn from the settings.
					if(!p.GetSetting<bool>(SettingKey.Value42)) {
						p.SetSetting<float>(SettingKey.Value41, AspectScale);
					}
					if(!p.GetSetting<bool>(SettingKey.Value45)) {
						p.SetSetting<float>(SettingKey.Value43, offset.x);
						p.SetSetting<float>(SettingKey.Value44, offset.y);
					}
					else offset = new Vector2(p.GetSetting<float>(SettingKey.Value43), p.GetSetting<float>(SettingKey.Value44));
					if(!p.GetSetting<bool>(SettingKey.Value48)) {
						p.SetSetting<float>(SettingKey.Value46, scale.x);
						p.SetSetting<float>(SettingKey.Value47, scale.y);
					}
					else scale = new Vector2(p.GetSetting<float>(SettingKey.Value46), p.GetSetting<float>(SettingKey.Value47));

					// A repeat count n widens the quad to 2n - 1 tiles and moves it n - 1 tiles
					// left and up; scale and offset change to match, so the central tile still
					// covers the unit square. Example: n = 2 draws three tiles per axis starting
					// one tile before the square, with scale ×3 and offset reduced by one original
					// scale.
					if(repeatCount > 1) {
						centerX -= tWidth * (repeatCount - 1);
						centerY -= tHeight * (repeatCount - 1);
						offset.x -= (repeatCount - 1) * scale.x;
						offset.y -= (repeatCount - 1) * scale.y;
						tWidth *= repeatCount * 2 - 1;
						tHeight *= repeatCount * 2 - 1;
						scale.x *= (repeatCount * 2 - 1);
						scale.y *= (repeatCount * 2 - 1);
					}
				
					// The texture material takes its parameters through MaterialCache; the default
					// material pass is set again afterwards for the GL drawing that follows.
					MaterialCache.Instance().SetTextureParameters(transparency, scale.x, scale.y, offset.x, offset.y);
					Graphics.DrawTexture(new Rect (centerX, centerY, tWidth, tHeight), t, MaterialCache.Instance().GetTextureMaterial());
				
					MaterialCache.Instance().GetDefaultMaterial().SetPass(0);
				}
			}
		}
		/// <summary>
		/// Outlines the UV unit square with the same geometry as drawUVFillRect.
		/// </summary>
		private void drawUVRect() {
			float centerX = PanOffset.x + GetWidth() / 2 - Zoom / 2;
			float centerY = PanOffset.y + GetHeight() / 2 - Zoom / 2;

			GLDrawing.DrawRectOutline(centerX, centerY, centerX + Zoom * AspectScale, centerY + Zoom, uvRectBorderColor);
		}
		/// <summary>
		/// Draws grid lines every realScale pixels, with the step chosen as in SnapToGrid. The
		/// first line's position is the origin modulo the step, moved into [0, step) because C# %
		/// keeps the dividend's sign: an origin of -30 with step 50 gives -30 and then 20.
		/// </summary>
		private void drawGrid(Color color) {
			float centerX = PanOffset.x + GetWidth() / 2 - Zoom / 2;
			float centerY = PanOffset.y + GetHeight() / 2 + Zoom / 2;

			float realScale = Zoom * AspectScale;
			float bestScale = EditorSettings.Instance().GetSetting<float>(SettingKey.Value1);

			if (realScale < bestScale) {
				while (realScale * 2 < bestScale) {
					realScale *= 2;
				}
			}
			else if (realScale > bestScale) {
				while (realScale > bestScale) {
					realScale /= 2;
				}
			}

			float difX = centerX % realScale;
			float difY = centerY % realScale;
			if(difX < 0) difX += realScale;
			if(difY < 0) difY += realScale;

			GL.Begin(GL.LINES);
			GL.Color(color);
			for(int i = 0;i < GetWidth() / realScale;i++) {
				GL.Vertex3(difX + i * realScale, 0, 0);
				GL.Vertex3(difX + i * realScale, GetHeight(), 0);
			}
			for(int i = 0;i < GetHeight() / realScale;i++) {
				GL.Vertex3(0, difY + i * realScale, 0);
				GL.Vertex3(GetWidth(), difY + i * realScale, 0);
			}
			GL.End();
		}
		/// <summary>
		/// Sets a GL matrix that scales UV units by Zoom and moves the origin to the bottom-left of
		/// the unit square in screen coordinates, plus globalMatrix's translation. y is not
		/// flipped, so the drawers shown here negate v and multiply u by AspectScale themselves.
		/// </summary>
		private void drawUV() {
			Rect moveEditorRect = GetScreenRect();

			Matrix4x4 gm = Matrix4x4.identity;
			gm.m00 = Zoom;
			gm.m03 = PanOffset.x + GetWidth() / 2 - Zoom / 2 + globalMatrix.m03;
			gm.m11 = Zoom;
			gm.m13 = PanOffset.y + GetHeight() / 2 + Zoom / 2 + globalMatrix.m13;
			gm.m03 += moveEditorRect.x;
			gm.m13 += moveEditorRect.y;

			GL.PushMatrix();
			GL.MultMatrix(gm);
			
			// The call order layers polygons under the transform handles and pivot, then edges and
			// vertices, with the selection rectangle or weld line drawn on top.
			CommandRunner.Instance().DrawPolygons(Zoom, AspectScale, ActiveDrag);
			editorViewTransformTool.DrawHandles();
			editorViewPivotPoint.Draw();
			CommandRunner.Instance().DrawEdges(Zoom, AspectScale, ActiveDrag);
			CommandRunner.Instance().DrawVertices(Zoom, AspectScale, ActiveDrag);

			drawSelectRect();
			DrawWeldRect();

			GL.PopMatrix();
		}
		/// <summary>
		/// The box-selection rectangle in UV, drawn only for an active drag that is not a weld.
		/// </summary>
		private void drawSelectRect() {
			if(ActiveDrag != null && ActiveDrag.IsActive() && !isWeldTarget) {
				Vector2 point0 = ActiveDrag.GetStartPosition();
				Vector2 point1 = ActiveDrag.GetEndPosition();

				GLDrawing.DrawRectFilled(point0.x * AspectScale, point0.y * -1, point1.x * AspectScale, point1.y * -1, selectRectFillColor);
				GLDrawing.DrawRectOutline(point0.x * AspectScale, point0.y * -1, point1.x * AspectScale, point1.y * -1, selectRectColor);
			}
		}
		/// <summary>
		/// A weld drag is shown as a line from its start to the mouse, using the selection colour.
		/// </summary>
		public void DrawWeldRect() {
			if(ActiveDrag != null && isWeldTarget) {
				Vector2 point0 = ActiveDrag.GetStartPosition();
				Vector2 point1 = ActiveDrag.GetEndPosition();

				GLDrawing.DrawLine(point0.x * AspectScale, point0.y * -1, point1.x * AspectScale, point1.y * -1, selectRectColor);
			}
		}
	}
}
