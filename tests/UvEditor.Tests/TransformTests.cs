/*
 * Drives the UV editor end to end through Editor. Each test loads a small OBJ text, feeds mouse
 * and key events to it as Run command strings, and then reads back mesh UVs, canvas zoom and pan,
 * or settings. UV positions become screen points through e.At, so a test can press, drag and
 * release at UV coordinates. Drag adds a midpoint step between press and release. Undo runs
 * between the sub-cases of one test so each sub-case starts from the same UVs, and a toggled snap
 * key is pressed again to turn it back off. Expected values are worked out from the quad's UV
 * square (0,0)-(0.5,0.5), whose centre (0.25,0.25) is the pivot in the rotate, scale, flip and
 * collapse checks.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using App.Widgets;
using Core;
using MeshEditor.Dialogs;
using UnityEngine;
using Xunit;

namespace UvEditor.Tests
{
	public class TransformTests
	{
		/// <summary>Two separate squares: one at (0,0)-(0.2,0.2), one at (0.5,0.3)-(0.7,0.5).</summary>
		private const string TwoIslands = "v 0 0 0\nv 1 0 0\nv 1 1 0\nv 0 1 0\nv 2 0 0\nv 3 0 0\nv 3 1 0\nv 2 1 0\n"
			+ "vt 0 0\nvt 0.2 0\nvt 0.2 0.2\nvt 0 0.2\nvt 0.5 0.3\nvt 0.7 0.3\nvt 0.7 0.5\nvt 0.5 0.5\n"
			+ "f 1/1 2/2 3/3 4/4\nf 5/5 6/6 7/7 8/8\n";

		/// <summary>One triangle whose first edge, (0,0)-(0.4,0.1), is slanted.</summary>
		private const string Slanted = "v 0 0 0\nv 1 0 0\nv 0 1 0\nvt 0 0\nvt 0.4 0.1\nvt 0.2 0.4\nf 1/1 2/2 3/3\n";

		/// <summary>
		/// These are the quad's UVs, which undo must restore in several tests; their half-unit
		/// square puts the selection centre at (0.25,0.25).
		/// </summary>
		private static readonly Vector2[] QuadUvs = { new Vector2(0, 0), new Vector2(0.5f, 0), new Vector2(0.5f, 0.5f), new Vector2(0, 0.5f) };

		// ---------- job 3: zoom and pan ----------

		[Fact]
		public void WheelZoomsAboutTheCursorAndMiddleOrSpaceDragPans()
		{
			using (Editor e = new Editor(Editor.Quad)) {
				float zoom = e.Canvas.Zoom;
				// This is the screen point of UV (0.25,0.25) before zooming; zooming about the
				// cursor there must leave that UV under the same pixel.
				Vector2 under = Px(e, 0.25f, 0.25f);
				e.Run("wheel " + e.At(0.25f, 0.25f) + " -1");
				// One wheel step of -1 zooms in by a factor of 1.1.
				Assert.Equal(zoom * 1.1f, e.Canvas.Zoom, 2);
				AssertNear(under, Px(e, 0.25f, 0.25f));

				Vector2 pan = e.Canvas.PanOffset;
				// A drag with the middle button (third field 2) of (30,20) pixels moves the pan
				// offset by the same (30,20).
				e.Run("down 300 300 2", "drag 330 320 2", "up 330 320 2");
				AssertNear(pan + new Vector2(30, 20), e.Canvas.PanOffset);

				pan = e.Canvas.PanOffset;
				// SendKey holds Space across the drags, so the drags pan: 300,300 to 260,340 adds
				// (-40,40). The drag to 200,400 after the release must not pan.
				SendKey(e, EventType.KeyDown, KeyCode.Space, new Vector2(300, 300));
				e.Run("drag 280 310", "drag 260 340");
				SendKey(e, EventType.KeyUp, KeyCode.Space, new Vector2(260, 340));
				e.Run("drag 200 400");
				AssertNear(pan + new Vector2(-40, 40), e.Canvas.PanOffset);
			}
		}

		[Fact]
		public void ZoomStopsAtItsLimitsAndPanAtFiveThousandTimesTheZoom()
		{
			using (Editor e = new Editor(Editor.Quad)) {
				// A hundred zoom-in steps of 1.1 would pass 100000, so the zoom stops there; two
				// hundred zoom-out steps stop at 0.1.
				for (int i = 0; i < 100; i++) e.Run("wheel 300 300 -1");
				Assert.Equal(100000f, e.Canvas.Zoom);
				for (int i = 0; i < 200; i++) e.Run("wheel 300 300 1");
				Assert.Equal(0.1f, e.Canvas.Zoom, 4);

				// At zoom 0.1 the pan limit is 5000 × 0.1 = 500 per axis, so the drag of
				// (2700,-3300) ends clamped at (500,-500).
				e.Run("down 300 300 2", "drag 3000 -3000 2", "up 3000 -3000 2");
				AssertNear(new Vector2(500, -500), e.Canvas.PanOffset);
			}
		}

		// ---------- job 4: frame the selection ----------

		[Fact]
		public void VFramesTheSelectionInTheMiddleOfTheCanvas()
		{
			using (Editor e = new Editor(Editor.Quad)) {
				e.Run("key A", "key V");
				Rect canvas = e.Canvas.GetScreenRect();
				// The 0.5-high selection fills three quarters of the canvas height: with a
				// 400-pixel canvas the zoom would be 400 / 0.5 × 0.75 = 600.
				Assert.Equal(canvas.height / 0.5f * 0.75f, e.Canvas.Zoom, 2);
				AssertNear(Middle(canvas), Px(e, 0.25f, 0.25f));
			}
		}

		[Fact]
		public void FramingNothingKeepsTheViewAndOnePointGetsAFixedCloseUp()
		{
			using (Editor e = new Editor(Editor.Quad)) {
				float zoom = e.Canvas.Zoom;
				Vector2 pan = e.Canvas.PanOffset;
				// With nothing selected, V leaves zoom and pan exactly as they were.
				e.Run("key V");
				Assert.Equal(zoom, e.Canvas.Zoom);
				Assert.Equal(pan, e.Canvas.PanOffset);

				// A click at (0.5,0.5) selects one vertex, a selection with no size, so framing
				// uses the fixed zoom 10000 and centres that vertex.
				e.Run("down " + e.At(0.5f, 0.5f), "up " + e.At(0.5f, 0.5f), "key V");
				Assert.Equal(10000f, e.Canvas.Zoom);
				AssertNear(Middle(e.Canvas.GetScreenRect()), Px(e, 0.5f, 0.5f));
			}
		}

		// ---------- job 19: choose the transform tool ----------

		[Fact]
		public void QWERChooseTheToolAndRShowsTheFreeformBoxAroundTheSelection()
		{
			using (Editor e = new Editor(Editor.Quad)) {
				e.Run("key W");
				// W, E and Q each write their own ViewKind into setting Value10; R below writes
				// Value3.
				Assert.Equal(ViewKind.Value1, Editor.Setting<ViewKind>(SettingKey.Value10));
				e.Run("key E");
				Assert.Equal(ViewKind.Value2, Editor.Setting<ViewKind>(SettingKey.Value10));
				e.Run("key Q");
				Assert.Equal(ViewKind.Value0, Editor.Setting<ViewKind>(SettingKey.Value10));
				UVTransformTool box = Editor.Find<UVTransformTool>();
				e.Run("key A", "key R");
				Assert.Equal(ViewKind.Value3, Editor.Setting<ViewKind>(SettingKey.Value10));
				Assert.True(box.Visible);
				// The freeform box's local rect equals the selection's UV bounds (0,0)-(0.5,0.5).
				Assert.Equal(new Rect(0, 0, 0.5f, 0.5f), box.GetLocalRect());
			}
		}

		[Fact]
		public void FreeformCornerHandleScalesAndSideHandleRotatesAboutThePivot()
		{
			using (Editor e = new Editor(Editor.Quad)) {
				e.Run("key A", "key R");
				// Dragging the corner (0.5,0.5) to (0.75,0.75) doubles its offset from the pivot
				// (0.25,0.25). uv0's offset (-0.25,-0.25) therefore becomes (-0.5,-0.5), which
				// puts uv0 at (-0.25,-0.25).
				Drag(e, 0.5f, 0.5f, 0.75f, 0.75f);
				AssertUv(new Vector2(-0.25f, -0.25f), e.Mesh().uv[0]);
				AssertUv(new Vector2(0.75f, 0.75f), e.Mesh().uv[2]);

				e.Run("undo");
				// Swinging the side handle from (0.5,0.25) to (0.25,0.5) is a quarter turn
				// counterclockwise about (0.25,0.25). uv0's offset (-0.25,-0.25) turns to
				// (0.25,-0.25), so uv0 lands at (0.5,0).
				Drag(e, 0.5f, 0.25f, 0.25f, 0.5f);
				AssertUv(new Vector2(0.5f, 0), e.Mesh().uv[0]);
				AssertUv(new Vector2(0.5f, 0.5f), e.Mesh().uv[1]);
			}
		}

		// ---------- job 20: move by dragging ----------

		[Fact]
		public void DraggingAnEdgeOrAFaceMovesAllItsPoints()
		{
			using (Editor e = new Editor(Editor.Quad)) {
				// Alpha2 picks edge mode. Grabbing (0.5,0.25), the middle of the right edge, and
				// moving it by (0.1,0.05) shifts only uv1 and uv2.
				e.Run("key Alpha2");
				Drag(e, 0.5f, 0.25f, 0.6f, 0.3f);
				AssertUv(new Vector2(0.6f, 0.05f), e.Mesh().uv[1]);
				AssertUv(new Vector2(0.6f, 0.55f), e.Mesh().uv[2]);
				AssertUv(new Vector2(0, 0), e.Mesh().uv[0]);

				// In face mode with everything selected, the drag from (0.1,0.4) to (0.2,0.3)
				// moves all four UVs by (0.1,-0.1).
				e.Run("undo", "key Alpha3", "key A");
				Drag(e, 0.1f, 0.4f, 0.2f, 0.3f);
				for (int i = 0; i < 4; i++) AssertUv(QuadUvs[i] + new Vector2(0.1f, -0.1f), e.Mesh().uv[i]);
			}
		}

		[Fact]
		public void SnappingPutsTheGrabbedVertexOnAGridLineAVertexOrAnEdge()
		{
			using (Editor e = new Editor(Editor.Quad)) {
				// Only one snap mode is on in each case: undo restores the UVs, and pressing the
				// same F key again turns its snap back off.
				e.Run("key F5");
				Drag(e, 0, 0, 0.07f, 0.01f);
				// With grid snap, 0.07 lies nearest the line at 0.0625 (1/16) and 0.01 lies
				// nearest 0.
				AssertUv(new Vector2(0.0625f, 0), e.Mesh().uv[0]);

				e.Run("undo", "key F5", "key F6");
				Drag(e, 0, 0, 0.49f, 0.505f);
				// With vertex snap, (0.49,0.505) is pulled onto uv2 at (0.5,0.5).
				AssertUv(new Vector2(0.5f, 0.5f), e.Mesh().uv[0]);

				e.Run("undo", "key F6", "key F7");
				Drag(e, 0, 0, 0.51f, 0.3f);
				// With edge snap, (0.51,0.3) drops onto the right edge at u = 0.5 and keeps v 0.3.
				AssertUv(new Vector2(0.5f, 0.3f), e.Mesh().uv[0]);
			}
		}

		[Fact]
		public void GridSnapOnAWideTextureLandsOnADrawnGridLine()
		{
			using (Editor e = new Editor(Editor.Quad)) {
				WideTexture(e);
				// At aspect 2 the drawn vertical grid lines are 1/32 U apart.
				e.Run("key F5");
				Drag(e, 0, 0, 0.07f, 0.01f);
				AssertUv(new Vector2(0.0625f, 0), e.Mesh().uv[0]);
			}
		}

		[Fact]
		public void ShiftKeepsOnlyTheLongerAxisOfAMove()
		{
			using (Editor e = new Editor(Editor.Quad)) {
				// With shift held, the (0.1,0.04) move keeps only its longer U part.
				e.Run("down " + e.At(0, 0), "drag " + e.At(0.1f, 0.04f) + " shift", "up " + e.At(0.1f, 0.04f) + " shift");
				AssertUv(new Vector2(0.1f, 0), e.Mesh().uv[0]);
			}
		}

		[Fact]
		public void AFrozenPointStaysWhenItsFaceIsDragged()
		{
			using (Editor e = new Editor(Editor.Quad)) {
				// Clicking uv0 and then pressing F11 freezes it. Face mode with all selected then
				// drags the other UVs by (0.1,0), so uv2 goes from (0.5,0.5) to (0.6,0.5) while
				// uv0 stays.
				e.Run("down " + e.At(0, 0), "up " + e.At(0, 0), "key F11", "key Alpha3", "key A");
				Drag(e, 0.1f, 0.4f, 0.2f, 0.4f);
				AssertUv(new Vector2(0, 0), e.Mesh().uv[0]);
				AssertUv(new Vector2(0.6f, 0.5f), e.Mesh().uv[2]);
			}
		}

		// ---------- job 21: rotate by dragging ----------

		[Fact]
		public void DraggingWithTheRotateToolTurnsTheSelectionAboutThePivot()
		{
			using (Editor e = new Editor(Editor.Quad)) {
				// Seen from the pivot (0.25,0.25), the grab point (0.5,0) lies at -45 degrees and
				// the release point (0.5,0.5) at +45. That is a 90-degree turn, which sends uv0
				// (0,0) to (0.5,0) and uv1 to (0.5,0.5).
				e.Run("key A", "key W", "down " + e.At(0.5f, 0), "drag " + e.At(0.6f, 0.25f), "drag " + e.At(0.5f, 0.5f), "up " + e.At(0.5f, 0.5f));
				AssertUv(new Vector2(0.5f, 0), e.Mesh().uv[0]);
				AssertUv(new Vector2(0.5f, 0.5f), e.Mesh().uv[1]);
				e.Run("undo");
				for (int i = 0; i < 4; i++) AssertUv(QuadUvs[i], e.Mesh().uv[i]);
			}
		}

		[Fact]
		public void RotationSnapRoundsTheAngleToTheSnapStep()
		{
			using (Editor e = new Editor(Editor.Quad)) {
				// From the pivot, the grab point lies at -45 degrees and the release point at +2.
				Vector2 to = new Vector2(0.25f, 0.25f) + 0.3f * new Vector2(Mathf.Cos(2 * Mathf.Deg2Rad), Mathf.Sin(2 * Mathf.Deg2Rad));
				e.Run("key A", "key W", "key F8");
				Drag(e, 0.5f, 0, to.x, to.y);
				// Without snapping the turn would be 47 degrees. Snapped to 45, uv0's offset
				// (-0.25,-0.25), of radius 0.35355 at -135 degrees, turns to -90 degrees and sits
				// straight below the pivot.
				AssertUv(new Vector2(0.25f, 0.25f - 0.35355f), e.Mesh().uv[0]);
			}
		}

		// ---------- job 22: scale by dragging ----------

		[Fact]
		public void DraggingWithTheScaleToolScalesAboutThePivot()
		{
			using (Editor e = new Editor(Editor.Quad)) {
				// The grab offset from the pivot (0.25,0.25) is (0.25,0.25) and the release offset
				// is (0.5,0.375), giving factors (2,1.5). uv0's offset (-0.25,-0.25) becomes
				// (-0.5,-0.375), so uv0 lands at (-0.25,-0.125).
				e.Run("key A", "key E", "down " + e.At(0.5f, 0.5f), "drag " + e.At(0.6f, 0.55f), "drag " + e.At(0.75f, 0.625f), "up " + e.At(0.75f, 0.625f));
				AssertUv(new Vector2(-0.25f, -0.125f), e.Mesh().uv[0]);
				AssertUv(new Vector2(0.75f, 0.625f), e.Mesh().uv[2]);
			}
		}

		[Fact]
		public void CtrlScalesUniformlyAndShiftScalesOneAxis()
		{
			using (Editor e = new Editor(Editor.Quad)) {
				// The drag is the same as in the previous test. With ctrl both axes take factor 2,
				// sending uv2 to (0.75,0.75); with shift U takes 2 and V stays at 1, giving
				// (0.75,0.5).
				e.Run("key A", "key E", "down " + e.At(0.5f, 0.5f), "drag " + e.At(0.75f, 0.625f) + " ctrl", "up " + e.At(0.75f, 0.625f) + " ctrl");
				AssertUv(new Vector2(0.75f, 0.75f), e.Mesh().uv[2]);
				e.Run("undo", "down " + e.At(0.5f, 0.5f), "drag " + e.At(0.75f, 0.625f) + " shift", "up " + e.At(0.75f, 0.625f) + " shift");
				AssertUv(new Vector2(0.75f, 0.5f), e.Mesh().uv[2]);
			}
		}

		[Fact]
		public void ScaleKeepsAnAxisWhoseGrabPointIsOnThePivotAndSkipsNearZeroFactors()
		{
			using (Editor e = new Editor(Editor.Quad)) {
				// Keypad4 sets the pivot at the left middle (0,0.25), as the results show. The
				// drag from (0.5,0.25) to (0.75,0.5) scales U by 1.5, while V, whose grab offset
				// is zero, stays.
				e.Run("key Alpha2", "key A", "key E", "key Keypad4");
				Drag(e, 0.5f, 0.25f, 0.75f, 0.5f);
				AssertUv(new Vector2(0.75f, 0), e.Mesh().uv[1]);
				AssertUv(new Vector2(0.75f, 0.5f), e.Mesh().uv[2]);

				e.Run("undo");
				// The midpoint step at u 0.2501 already halves U and moves uv1 to 0.25. The final
				// factor 0.0002 / 0.5 = 0.0004 is skipped, so the halving is what remains.
				Drag(e, 0.5f, 0.25f, 0.0002f, 0.25f);
				AssertUv(new Vector2(0.25f, 0), e.Mesh().uv[1]);
			}
		}

		// ---------- job 23: nudge ----------

		[Fact]
		public void ArrowNudgesTheSelectionOnePixelAndKeepsNudgingWhileHeld()
		{
			using (Editor e = new Editor(Editor.Quad)) {
				e.Run("down " + e.At(0, 0), "up " + e.At(0, 0), "key RightArrow", "key UpArrow");
				// One pixel is 1 / Zoom in UV units, so right and then up put uv0 at (1,1) / Zoom.
				AssertUv(new Vector2(1, 1) / e.Canvas.Zoom, e.Mesh().uv[0]);
				Vector2 mouse = Px(e, 0.8f, 0.8f);
				// Two key-downs without a key-up act as a held, repeating key and nudge uv0 up
				// twice more, to (1,3) / Zoom.
				SendKey(e, EventType.KeyDown, KeyCode.UpArrow, mouse);
				SendKey(e, EventType.KeyDown, KeyCode.UpArrow, mouse);
				SendKey(e, EventType.KeyUp, KeyCode.UpArrow, mouse);
				AssertUv(new Vector2(1, 3) / e.Canvas.Zoom, e.Mesh().uv[0]);
			}
		}

		[Fact]
		public void ShiftArrowNudgesTenPixels()
		{
			using (Editor e = new Editor(Editor.Quad)) {
				e.Run("down " + e.At(0, 0), "up " + e.At(0, 0), "key LeftArrow shift");
				// Shift makes the step ten pixels, which is -10 / Zoom in U.
				AssertUv(new Vector2(-10 / e.Canvas.Zoom, 0), e.Mesh().uv[0]);
			}
		}

		[Fact]
		public void ANudgeAfterAKeyboardSelectionChangeMovesTheNewSelection()
		{
			using (Editor e = new Editor(Editor.Quad)) {
				// The second nudge comes after A has selected everything, so it moves all four
				// UVs: uv0 has moved twice and uv2 once.
				e.Run("down " + e.At(0, 0), "up " + e.At(0, 0), "key RightArrow", "key A", "key RightArrow");
				float px = 1 / e.Canvas.Zoom;
				AssertUv(new Vector2(2 * px, 0), e.Mesh().uv[0]);
				AssertUv(new Vector2(0.5f + px, 0.5f), e.Mesh().uv[2]);
			}
		}

		// ---------- job 24: pivot anchor ----------

		[Fact]
		public void ClickingAPivotCellSetsThePivotUndoably()
		{
			using (Editor e = new Editor(Editor.Quad)) {
				Rect r = Editor.Find<PivotPointSelector>().GetScreenRect();
				// This point lies 7.5 pixels right of and 22 below the selector's top-left corner,
				// which the test treats as the bottom-left cell.
				string bottomLeftCell = P(r.x + 7.5f, r.y + 22);
				e.Run("move " + bottomLeftCell, "down " + bottomLeftCell, "up " + bottomLeftCell);
				// That cell stores ModifierFlags.Flag64 in setting Value11; undo brings back
				// Flag16, the value before the click.
				Assert.Equal(ModifierFlags.Flag64, Editor.Setting<ModifierFlags>(SettingKey.Value11));
				e.Run("undo");
				Assert.Equal(ModifierFlags.Flag16, Editor.Setting<ModifierFlags>(SettingKey.Value11));
			}
		}

		[Fact]
		public void KeypadKeysWriteThePivotCell()
		{
			using (Editor e = new Editor(Editor.Quad)) {
				e.Run("key Keypad9");
				// Keypad9 stores Flag4. The flip after A then mirrors uv0 about u = 0.5, sending 0
				// to 1.
				Assert.Equal(ModifierFlags.Flag4, Editor.Setting<ModifierFlags>(SettingKey.Value11));
				e.Run("key A", "key Alpha7");
				AssertUv(new Vector2(1, 0), e.Mesh().uv[0]);
			}
		}

		[Fact]
		public void DraggingThePivotCrosshairInFreeformModeSetsACustomPivot()
		{
			using (Editor e = new Editor(Editor.Quad)) {
				e.Run("key A", "key R");
				// Grabbing the pivot crosshair at the selection centre (0.25,0.25) and dragging it
				// moves the pivot to (0.4,0.1) and sets the Flag512 bit, leaving the UVs
				// untouched.
				Drag(e, 0.25f, 0.25f, 0.4f, 0.1f);
				Assert.True((Editor.Setting<ModifierFlags>(SettingKey.Value11) & ModifierFlags.Flag512) != 0);
				Assert.Equal(QuadUvs, e.Mesh().uv);
				e.Run("key Alpha7");
				// Flipping about the custom pivot u = 0.4 sends uv0 from 0 to 0.8.
				AssertUv(new Vector2(0.8f, 0), e.Mesh().uv[0]);
			}
		}

		[Fact]
		public void OnAWideTextureThePivotCrosshairIsGrabbedWhereItIsDrawn()
		{
			using (Editor e = new Editor(Editor.Quad)) {
				WideTexture(e);
				e.Run("key A", "key R");
				// With setting Value41 at 2, the same UV drag still grabs the crosshair: the UVs
				// stay, and the pivot reported by CommandRunner moves to (0.4,0.1).
				Drag(e, 0.25f, 0.25f, 0.4f, 0.1f);
				Assert.Equal(QuadUvs, e.Mesh().uv);
				AssertUv(new Vector2(0.4f, 0.1f), CommandRunner.Instance().GetPivotPoint().Value);
			}
		}

		// ---------- jobs 25-27: flip, rotate 90, collapse ----------

		[Fact]
		public void SevenAndEightFlipTheSelectionAboutThePivot()
		{
			using (Editor e = new Editor(Editor.Quad)) {
				e.Run("key A", "key Alpha7");
				// Alpha7 mirrors U about the pivot at u = 0.25, so 0 and 0.5 swap; Alpha8 mirrors
				// V the same way.
				AssertUv(new Vector2(0.5f, 0), e.Mesh().uv[0]);
				AssertUv(new Vector2(0, 0), e.Mesh().uv[1]);
				e.Run("key Alpha8");
				AssertUv(new Vector2(0.5f, 0.5f), e.Mesh().uv[0]);
				e.Run("undo", "undo");
				Assert.Equal(QuadUvs, e.Mesh().uv);
			}
		}

		[Fact]
		public void AFlipOverTwoMeshesTurnsAboutTheMiddleOfBoth()
		{
			using (Editor e = new Editor(Strip(0.1f, 0.8f), Strip(0.6f, 0.9f))) {
				e.Run("key A", "key Alpha7");
				// Together the two strips span u 0.1 to 0.9, so the mirror line is u = 0.5: mesh
				// 0's 0.1 goes to 0.9 and mesh 1's 0.9 goes to 0.1.
				AssertUv(new Vector2(0.9f, 0), e.Mesh(0).uv[0]);
				AssertUv(new Vector2(0.1f, 0), e.Mesh(1).uv[1]);
			}
		}

		[Fact]
		public void NineAndZeroTurnTheSelectionAQuarterAboutThePivot()
		{
			using (Editor e = new Editor(Editor.Quad)) {
				e.Run("key A", "key Alpha9");
				// Alpha9 turns the selection a quarter counterclockwise about (0.25,0.25), so
				// uv0's offset (-0.25,-0.25) becomes (0.25,-0.25). Alpha0 turns it back.
				AssertUv(new Vector2(0.5f, 0), e.Mesh().uv[0]);
				AssertUv(new Vector2(0.5f, 0.5f), e.Mesh().uv[1]);
				e.Run("key Alpha0");
				for (int i = 0; i < 4; i++) AssertUv(QuadUvs[i], e.Mesh().uv[i]);
			}
		}

		[Fact]
		public void AlignButtonsCollapseTheSelectionOntoALineThroughThePivot()
		{
			using (Editor e = new Editor(Editor.Quad)) {
				// The collapse buttons sit in TransformMenu's bottom horizontal layout, which is
				// read by its field name.
				List<UiElement> buttons = Editor.Children(Editor.Field<LinearLayout>(Editor.Find<TransformMenu>(), "linearLayoutHorizontalBottom"));
				e.Run("key A");
				e.Click(buttons[0]);
				// The first button puts every U on the pivot's 0.25; after undo, the second button
				// puts every V there.
				foreach (Vector2 uv in e.Mesh().uv) Assert.Equal(0.25f, uv.x, 4);
				e.Run("undo");
				e.Click(buttons[1]);
				foreach (Vector2 uv in e.Mesh().uv) Assert.Equal(0.25f, uv.y, 4);
				// uv1 keeps U 0.5, which shows both that undo restored U and that the second
				// button leaves U alone.
				Assert.Equal(QuadUvs[1].x, e.Mesh().uv[1].x);
			}
		}

		[Fact]
		public void FlipTurnCollapseAndAlignDoNothingWithoutASelection()
		{
			// TwoIslands is loaded with nothing selected, so neither the keys nor the collapse and
			// align-left buttons may change any UV.
			using (Editor e = new Editor(TwoIslands)) {
				Vector2[] before = e.Mesh().uv;
				e.Run("key Alpha7", "key Alpha9");
				e.Click(Editor.Children(Editor.Field<LinearLayout>(Editor.Find<TransformMenu>(), "linearLayoutHorizontalBottom"))[0]);
				e.Click(Editor.Field<IconButton>(Editor.Find<AlignToolbar>(), "leftButton"));
				Assert.Equal(before, e.Mesh().uv);
			}
		}

		// ---------- job 28: straighten one edge ----------

		[Fact]
		public void EdgeAlignTurnsTheOneSelectedEdgeLevelAboutItsMiddle()
		{
			using (Editor e = new Editor(Slanted)) {
				// Clicking (0.2,0.05), the middle of the slanted edge (0,0)-(0.4,0.1), selects
				// that edge in edge mode.
				e.Run("key Alpha2", "down " + e.At(0.2f, 0.05f), "up " + e.At(0.2f, 0.05f));
				e.Click(Editor.Field<IconButton>(Editor.Find<TransformMenu>(), "edgeAlignButton"));
				Vector2[] uv = e.Mesh().uv;
				// The edge turns level about its middle (0.2,0.05) and keeps its length, √(0.4² +
				// 0.1²) = √0.17 ≈ 0.412.
				Assert.Equal(0.05f, uv[0].y, 4);
				Assert.Equal(0.05f, uv[1].y, 4);
				Assert.Equal(0.2f, (uv[0].x + uv[1].x) / 2, 4);
				Assert.Equal(Mathf.Sqrt(0.17f), uv[1].x - uv[0].x, 4);
			}
		}

		[Fact]
		public void EdgeAlignIsOffOutsideEdgeModeAndForMoreThanOneEdge()
		{
			using (Editor e = new Editor(Slanted)) {
				IconButton button = Editor.Field<IconButton>(Editor.Find<TransformMenu>(), "edgeAlignButton");
				Vector2[] before = e.Mesh().uv;
				// In the first case, the button is clicked in vertex mode with the vertex at (0,0)
				// selected.
				e.Run("key Alpha2", "down " + e.At(0.2f, 0.05f), "up " + e.At(0.2f, 0.05f), "key Alpha1", "down " + e.At(0, 0), "up " + e.At(0, 0));
				e.Click(button);
				// In the second case, back in edge mode, ctrl-clicking (0.3,0.25), the middle of
				// the edge (0.4,0.1)-(0.2,0.4), adds that edge to the selection.
				e.Run("key Alpha2", "down " + e.At(0.3f, 0.25f) + " ctrl", "up " + e.At(0.3f, 0.25f) + " ctrl");
				e.Click(button);
				Assert.Equal(before, e.Mesh().uv);
			}
		}

		// ---------- job 29: align islands ----------

		[Fact]
		public void AlignLeftMovesEachIslandToTheLeftEdgeOfTheSelection()
		{
			using (Editor e = new Editor(TwoIslands)) {
				e.Run("key A");
				// The selection's left edge is u = 0. The second island shifts from u 0.5 to 0 and
				// keeps its size, so uv6 goes from (0.7,0.5) to (0.2,0.5).
				e.Click(Editor.Field<IconButton>(Editor.Find<AlignToolbar>(), "leftButton"));
				Vector2[] uv = e.Mesh().uv;
				AssertUv(new Vector2(0, 0), uv[0]);
				AssertUv(new Vector2(0, 0.3f), uv[4]);
				AssertUv(new Vector2(0.2f, 0.5f), uv[6]);
			}
		}

		// ---------- job 30: type exact U / V ----------

		[Fact]
		public void TypingUOrVInTheCoordinatesPanelSetsItOnTheSelectedPoints()
		{
			using (Editor e = new Editor(Editor.Quad)) {
				// uv1 (0.5,0) is clicked and uv2 (0.5,0.5) is ctrl-clicked, so the selected points
				// share U but not V.
				e.Run("down " + e.At(0.5f, 0), "up " + e.At(0.5f, 0), "down " + e.At(0.5f, 0.5f) + " ctrl", "up " + e.At(0.5f, 0.5f) + " ctrl");
				e.Run("wheel 900 400 100", "move 900 400");
				UvCoordinatesPanel panel = Editor.Find<UvCoordinatesPanel>();
				FloatField2 u = Editor.Field<FloatField>(panel, "vertexUInputField").GetField();
				FloatField2 v = Editor.Field<FloatField>(panel, "vertexVInputField").GetField();
				// The shared U shows its value, while the differing V shows NaN.
				Assert.Equal(0.5f, u.GetValue());
				Assert.True(float.IsNaN(v.GetValue()));
				e.Click(v);
				// Blur commits the typed V to both selected points; uv0 is not selected and stays
				// where it was.
				e.Run("type 0.25", "blur", "focus");
				AssertUv(new Vector2(0.5f, 0.25f), e.Mesh().uv[1]);
				AssertUv(new Vector2(0.5f, 0.25f), e.Mesh().uv[2]);
				AssertUv(new Vector2(0, 0), e.Mesh().uv[0]);
				e.Click(u);
				// Eight backspaces clear the field before 0.75 is typed, and Return commits it.
				for (int i = 0; i < 8; i++) e.Run("key Backspace");
				e.Run("type 0.75", "key Return");
				AssertUv(new Vector2(0.75f, 0.25f), e.Mesh().uv[1]);
				AssertUv(new Vector2(0.75f, 0.25f), e.Mesh().uv[2]);
			}
		}

		// ---------- job 31: snapping toggles ----------

		[Fact]
		public void F5ToF8FlipTheSnapSettings()
		{
			using (Editor e = new Editor(Editor.Quad)) {
				e.Run("key F5", "key F6", "key F7", "key F8");
				// F5 to F8 each turn on one of the settings Value55 to Value58; pressing F6 again
				// turns Value56 off.
				Assert.True(Editor.Setting<bool>(SettingKey.Value55) && Editor.Setting<bool>(SettingKey.Value56) && Editor.Setting<bool>(SettingKey.Value57) && Editor.Setting<bool>(SettingKey.Value58));
				e.Run("key F6");
				Assert.False(Editor.Setting<bool>(SettingKey.Value56));
			}
		}

		// ---------- helpers ----------

		/// <summary>The unit square in 3D with UVs over u0..u1 and v 0..0.5.</summary>
		private static string Strip(float u0, float u1)
		{
			// Only the four vt lines of the quad are replaced, so the positions and faces stay the
			// same.
			return Editor.Quad.Replace("vt 0 0\nvt 0.5 0\nvt 0.5 0.5\nvt 0 0.5", "vt " + P(u0, 0) + "\nvt " + P(u1, 0) + "\nvt " + P(u1, 0.5f) + "\nvt " + P(u0, 0.5f));
		}

		/// <summary>The aspect that a texture twice as wide as high gives the canvas.</summary>
		private static void WideTexture(Editor e)
		{
			Core.EditorSettings.Instance().SetSetting(SettingKey.Value41, 2f);
			e.Run("move 10 100");
		}

		private static string P(float x, float y)
		{
			// Invariant culture keeps '.' as the decimal sign in command strings, whatever the
			// machine's locale.
			return x.ToString(CultureInfo.InvariantCulture) + " " + y.ToString(CultureInfo.InvariantCulture);
		}

		private static Vector2 Px(Editor e, float u, float v)
		{
			// e.At gives an "x y" string, which is split and parsed back with the invariant
			// culture.
			string[] p = e.At(u, v).Split(' ');
			return new Vector2(float.Parse(p[0], CultureInfo.InvariantCulture), float.Parse(p[1], CultureInfo.InvariantCulture));
		}

		/// <summary>Left press at one UV point, drag through the midpoint to another, release.</summary>
		private static void Drag(Editor e, float u0, float v0, float u1, float v1)
		{
			// The scale test with a near-zero final factor relies on the factor taken at this
			// midpoint step.
			e.Run("down " + e.At(u0, v0), "drag " + e.At((u0 + u1) / 2, (v0 + v1) / 2), "drag " + e.At(u1, v1), "up " + e.At(u1, v1));
		}

		/// <summary>A lone key-down or key-up, for keys held across other events.</summary>
		private static void SendKey(Editor e, EventType type, KeyCode key, Vector2 mouse)
		{
			Event ev = new Event();
			ev.type = type;
			ev.keyCode = key;
			ev.mousePosition = mouse;
			e.Host.Window.SendEvent(ev);
			e.Host.Pump(5);
		}

		private static Vector2 Middle(Rect r)
		{
			return new Vector2(r.x + r.width / 2, r.y + r.height / 2);
		}

		private static void AssertUv(Vector2 expected, Vector2 actual)
		{
			// Each axis must be within 0.001 of the expected value.
			Assert.True(Mathf.Abs(expected.x - actual.x) < 0.001f && Mathf.Abs(expected.y - actual.y) < 0.001f, "expected " + expected + ", got " + actual);
		}

		private static void AssertNear(Vector2 expected, Vector2 actual)
		{
			// Screen points and pan offsets may differ by a distance of less than 0.05.
			Assert.True(Vector2.Distance(expected, actual) < 0.05f, "expected " + expected + ", got " + actual);
		}
	}
}
