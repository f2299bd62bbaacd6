/*
 * Drives the UV editor end to end through the Editor harness. Each test loads meshes, either
 * built-in ones or OBJ text such as the constants below, and replays input as strings: keys,
 * presses and drags at UV positions that e.At turns into pixels, scene-view events, object
 * selection, undo and redo. It then checks sessions, selection counts, point flags, settings or
 * the rebuilt mesh's UVs. The helpers at the end read that state from the CommandRunner singleton
 * and its first session, and find widgets by tooltip through reflection.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using App.Widgets;
using Core;
using MeshEditor.Dialogs;
using UnityEditor;
using UnityEngine;
using Xunit;
using EditorSettings = Core.EditorSettings;

namespace UvEditor.Tests
{
	public class SelectionTests
	{
		/// <summary>A 3x3 grid of vertices (four squares); only the middle vertex is inside.</summary>
		private const string Grid = "v 0 0 0\nv 0.5 0 0\nv 1 0 0\nv 0 0.5 0\nv 0.5 0.5 0\nv 1 0.5 0\nv 0 1 0\nv 0.5 1 0\nv 1 1 0\n"
			+ "vt 0 0\nvt 0.25 0\nvt 0.5 0\nvt 0 0.25\nvt 0.25 0.25\nvt 0.5 0.25\nvt 0 0.5\nvt 0.25 0.5\nvt 0.5 0.5\n"
			+ "f 1/1 2/2 5/5 4/4\nf 2/2 3/3 6/6 5/5\nf 4/4 5/5 8/8 7/7\nf 5/5 6/6 9/9 8/8\n";

		/// <summary>The quad cut along its diagonal: the second triangle's copies of the diagonal's
		/// corners sit 0.0042 (at 0,0) and 0.013, about 7 px, (at 0.5,0.5) away from the first one's.</summary>
		private const string Seam = "v 0 0 0\nv 1 0 0\nv 1 1 0\nv 0 1 0\n"
			+ "vt 0 0\nvt 0.5 0\nvt 0.5 0.5\nvt 0 0.5\nvt 0.003 0.003\nvt 0.513 0.5\n"
			+ "f 1/1 2/2 3/3\nf 1/5 3/6 4/4\n";

		/// <summary>The quad with one corner pulled in, so relaxing moves it.</summary>
		private const string Bent = "v 0 0 0\nv 1 0 0\nv 1 1 0\nv 0 1 0\nvt 0 0\nvt 0.5 0\nvt 0.2 0.3\nvt 0 0.5\nf 1/1 2/2 3/3 4/4\n";

		//===================================
		//  JOBS
		//===================================

		// Job 1.
		[Fact]
		public void EachSelectedMeshGetsASessionAndASelectionChangeReloads()
		{
			using (Editor e = new Editor(Editor.Quad, Editor.Cube)) {
				Assert.Equal(new[] { e.Mesh(0), e.Mesh(1) }, Sessions().Select(s => s.Mesh));
				e.Run("key A");
				// Four quad points plus the cube's eighteen, which shows that A selects across
				// every session and that Selected counts all of them.
				Assert.Equal(4 + 18, Selected());
				// Ctrl+D opens the weld radius dialog. Changing the selected object must close it,
				// reload a single session for the new object and drop the earlier selection.
				e.Run("key D ctrl", "select uvtest1");
				Assert.Null(DialogWindow.Current);
				Assert.Equal(e.Mesh(1), Assert.Single(Sessions()).Mesh);
				Assert.Equal(0, Selected());
				e.Run("select");
				Assert.Empty(Sessions());
			}
		}

		// Job 2.
		[Fact]
		public void CtrlLLocksTheObjectAgainstSelectionChanges()
		{
			using (Editor e = new Editor(Editor.Quad, Editor.Cube)) {
				// With Value17 on, the object change leaves both sessions in place.
				e.Run("key L ctrl", "select uvtest1");
				Assert.True(Editor.Setting<bool>(SettingKey.Value17));
				Assert.Equal(2, Sessions().Count);
				// A second Ctrl+L turns the lock off, so the same change now reloads to one
				// session.
				e.Run("key L ctrl", "select uvtest1");
				Assert.Equal(e.Mesh(1), Assert.Single(Sessions()).Mesh);
			}
		}

		[Fact]
		public void LocksAndTogglesStayOnWhenTheWindowLosesFocus()
		{
			using (Editor e = new Editor(Editor.Quad, Editor.Cube)) {
				// Turns on four toggles, then changes the object while the window is blurred.
				// After refocus, both sessions and the three asserted settings must remain.
				e.Run("key L ctrl", "key L", "key Alpha4", "key F5", "blur", "select uvtest1", "focus");
				Assert.Equal(2, Sessions().Count);
				Assert.True(Editor.Setting<bool>(SettingKey.SelectionLockSetting) && Editor.Setting<bool>(SettingKey.ThroughSelectSetting) && Editor.Setting<bool>(SettingKey.Value55));
			}
		}

		// Job 9.
		[Fact]
		public void NumberKeysAndModeButtonsSwitchTheElementModeUndoably()
		{
			using (Editor e = new Editor(Editor.Quad)) {
				// In key 2's mode, A selects five elements of the quad rather than its four
				// points.
				e.Run("key Alpha2", "key A");
				Assert.Equal(EditMode.Value1, Mode());
				Assert.Equal(5, Selected());
				e.Click(Widget("POLYGON EDIT MODE  [3]"));
				Assert.Equal(EditMode.Locked, Mode());
				Assert.Equal(0, Selected());
				e.Run("undo");
				Assert.Equal(EditMode.Value1, Mode());
			}
		}

		// Job 10: click replaces, Ctrl adds, Alt removes, a click on empty space clears.
		[Fact]
		public void ClicksReplaceCtrlAddsAltRemovesAndEmptySpaceClears()
		{
			using (Editor e = new Editor(Editor.Quad)) {
				// The quad's UV corners are (0,0), (0.5,0), (0.5,0.5) and (0,0.5). A plain press
				// on a second corner replaces the first.
				Press(e, 0, 0);
				Press(e, 0.5f, 0);
				Assert.Equal(new[] { new Vector2(0.5f, 0) }, SelectedPositions());
				Press(e, 0, 0.5f, "ctrl");
				Assert.Equal(2, Selected());
				Press(e, 0.5f, 0, "alt");
				Assert.Equal(new[] { new Vector2(0, 0.5f) }, SelectedPositions());
				// (0.25,0.25) is the middle of the square, away from every corner, so the press
				// hits nothing and clears the selection.
				Press(e, 0.25f, 0.25f);
				Assert.Equal(0, Selected());
			}
		}

		// Job 10: rubber band.
		[Fact]
		public void ARubberBandSelectsWhatItEnclosesAndARightPressCancelsIt()
		{
			using (Editor e = new Editor(Editor.Quad)) {
				// This band encloses the two lower corners. The Ctrl band then adds (0,0.5), and
				// the Alt band over u 0.4 to 0.6 removes both right-hand corners.
				Band(e, -0.1f, -0.1f, 0.6f, 0.1f);
				Assert.Equal(2, Selected());
				Band(e, -0.1f, 0.4f, 0.1f, 0.6f, "ctrl");
				Assert.Equal(3, Selected());
				Band(e, 0.4f, -0.1f, 0.6f, 0.6f, "alt");
				Assert.Equal(new[] { new Vector2(0, 0), new Vector2(0, 0.5f) }, SelectedPositions().OrderBy(p => p.y));
				// The Ctrl band spans the whole square, but a button-1 press before release
				// cancels it, so the two left corners stay the only selection.
				e.Run("down " + e.At(-0.1f, -0.1f) + " ctrl", "drag " + e.At(0.3f, 0.3f), "drag " + e.At(0.6f, 0.6f), "down " + e.At(0.6f, 0.6f) + " 1", "up " + e.At(0.6f, 0.6f));
				Assert.Equal(2, Selected());
			}
		}

		// Job 10: double-click.
		[Fact]
		public void ADoubleClickSelectsTheConnectedPieceAndWithAltDeselectsIt()
		{
			using (Editor e = new Editor(Editor.Cube)) {
				// Two presses at one spot make a double click. The piece under (0.25,0.75) has ten
				// points, and the Alt double click brings the count back to zero.
				Press(e, 0.25f, 0.75f);
				Press(e, 0.25f, 0.75f);
				Assert.Equal(10, Selected());
				Press(e, 0.5f, 0.75f, "alt");
				Press(e, 0.5f, 0.75f, "alt");
				Assert.Equal(0, Selected());
			}
		}

		// Job 11.
		[Fact]
		public void Key4MakesAClickPickTheWholeConnectedPiece()
		{
			using (Editor e = new Editor(Editor.Cube)) {
				e.Run("key Alpha4");
				Assert.True(Editor.Setting<bool>(SettingKey.ThroughSelectSetting));
				Press(e, 0.25f, 0.75f);
				Assert.Equal(10, Selected());
			}
		}

		// Job 12.
		[Fact]
		public void AAndCtrlASelectEveryVertex()
		{
			using (Editor e = new Editor(Editor.Quad)) {
				e.Run("key A");
				Assert.Equal(4, Selected());
				Press(e, 0.25f, 0.25f);
				e.Run("key A ctrl");
				Assert.Equal(4, Selected());
			}
		}

		// Job 13.
		[Fact]
		public void EqualsGrowsTheSelectionAlongEdgesAndMinusShrinksItBack()
		{
			using (Editor e = new Editor(Grid)) {
				// Grid's UVs are its positions halved, so this press picks the middle point that
				// all four quads share. One growth step reaches seven points, and Minus shrinks
				// them back to that one point.
				Press(e, 0.25f, 0.25f);
				e.Run("key Equals");
				Assert.Equal(7, Selected());
				e.Run("key Minus");
				Assert.Equal(new[] { new Vector2(0.25f, 0.25f) }, SelectedPositions());
			}
		}

		// Job 14.
		[Fact]
		public void IInvertsTheSelection()
		{
			using (Editor e = new Editor(Editor.Quad)) {
				Press(e, 0, 0);
				e.Run("key I");
				Assert.Equal(3, Selected());
				Assert.DoesNotContain(new Vector2(0, 0), SelectedPositions());
			}
		}

		// Job 15.
		[Fact]
		public void Shift4ExpandsTheSelectionToItsWholePiece()
		{
			using (Editor e = new Editor(Editor.Cube)) {
				Press(e, 0.25f, 0.75f);
				e.Run("key Alpha4 shift");
				Assert.Equal(10, Selected());
			}
		}

		// Job 16.
		[Fact]
		public void Shift3ConvertsSelectedVerticesToTheFacesTheyCover()
		{
			using (Editor e = new Editor(Editor.Quad)) {
				Press(e, 0, 0);
				Press(e, 0.5f, 0, "ctrl");
				Press(e, 0.5f, 0.5f, "ctrl");
				// The three chosen corners cover exactly one face, so after the switch to polygon
				// mode one face is selected.
				e.Run("key Alpha3 shift");
				Assert.Equal(EditMode.Locked, Mode());
				Assert.Equal(1, Selected());
			}
		}

		// Job 17.
		[Fact]
		public void LLocksTheSelectionAgainstCanvasAndSceneClicks()
		{
			using (Editor e = new Editor(Editor.Quad)) {
				Press(e, 0, 0);
				e.Run("key L");
				Assert.True(Editor.Setting<bool>(SettingKey.SelectionLockSetting));
				// While the lock is on, a canvas press, a band, a scene click and a scene drag
				// across the view (which selects all four points when unlocked) all leave the
				// selection as it was.
				Press(e, 0.5f, 0);
				Band(e, -0.1f, -0.1f, 0.6f, 0.6f);
				e.Run("scene down " + ScenePixel(new Vector3(1, 1, 0)), "scene up " + ScenePixel(new Vector3(1, 1, 0)));
				e.Run("scene down 1 1", "scene drag 400 300", "scene up 799 599");
				Assert.Equal(new[] { new Vector2(0, 0) }, SelectedPositions());
			}
		}

		// Job 18.
		[Fact]
		public void SceneClicksAndDragsSelectThroughTheCamera()
		{
			using (Editor e = new Editor(Editor.Quad)) {
				// A scene click on a 3D vertex selects its UV point: (1,0,0) maps to (0.5,0) and
				// (0,1,0) maps to (0,0.5).
				SceneClick(e, new Vector3(1, 0, 0));
				Assert.Equal(new[] { new Vector2(0.5f, 0) }, SelectedPositions());
				SceneClick(e, new Vector3(0, 1, 0), "ctrl");
				Assert.Equal(2, Selected());
				// In the scene view Shift removes, because Alt clicks are left to the scene view,
				// as the last rule test shows.
				SceneClick(e, new Vector3(1, 0, 0), "shift");
				Assert.Equal(new[] { new Vector2(0, 0.5f) }, SelectedPositions());
				e.Run("scene down 1 1", "scene drag 400 300", "scene up 799 599");
				Assert.Equal(4, Selected());
			}
		}

		// Job 32.
		[Fact]
		public void BBreaksTheSelectedVertexIntoOnePerFace()
		{
			using (Editor e = new Editor(Editor.Quad)) {
				Press(e, 0, 0);
				// Breaking (0,0) adds one point and one mesh vertex, so 4 becomes 5.
				e.Run("key B");
				Assert.Equal(5, Points().Count);
				Assert.Equal(5, e.Mesh().vertexCount);
			}
		}

		// Job 33.
		[Fact]
		public void DWeldsSelectedPointsOfOne3DPosition()
		{
			using (Editor e = new Editor(Seam)) {
				// Seam has six UV points on four 3D positions. Welding both pairs leaves four, and
				// the far corner's u becomes the average (0.5 + 0.513) / 2 = 0.5065.
				e.Run("key A", "key D");
				Assert.Equal(4, Points().Count);
				Assert.Equal(4, e.Mesh().vertexCount);
				Assert.Equal(0.5065f, Assert.Single(UvsAt(e.Mesh(), new Vector3(1, 1, 0))).x, 4);
			}
		}

		// Job 34: the pair 0.0042 apart is welded at the default radius 0.005, the pair 0.013 apart is not.
		[Fact]
		public void CtrlDWeldsSelectedPointsWithinTheDialogRadius()
		{
			using (Editor e = new Editor(Seam)) {
				// Return accepts the dialog's default radius. Only the pair at (0,0) is merged, so
				// six points become five.
				e.Run("key A", "key D ctrl");
				Assert.IsType<WeldRadiusDialog>(DialogWindow.Current);
				e.Run("key Return");
				Assert.Null(DialogWindow.Current);
				Assert.Equal(5, Points().Count);
				Assert.Single(UvsAt(e.Mesh(), new Vector3(0, 0, 0)));
				Assert.Equal(2, UvsAt(e.Mesh(), new Vector3(1, 1, 0)).Count);
			}
		}

		// Job 35.
		[Fact]
		public void WeldButtonsPutTheMergedPointAtTargetAverageOrSource()
		{
			// These checks do not say whether target or source gives the lower end, so the two
			// results are sorted before they are compared with 0.5 and 0.513.
			float[] ends = new[] { WeldWith("WELD TO TARGET").x, WeldWith("WELD TO SOURCE").x }.OrderBy(x => x).ToArray();
			Assert.Equal(0.5f, ends[0], 4);
			Assert.Equal(0.513f, ends[1], 4);
			Assert.Equal(0.5065f, WeldWith("WELD TO AVERANGE").x, 4);
		}

		// Job 36.
		[Fact]
		public void ShiftDThenADragWeldsAVertexOntoItsSeamPartner()
		{
			using (Editor e = new Editor(Editor.Cube)) {
				// Shift+D turns on target weld. Dragging the point at (0.25,0) to (0.25,1) merges
				// it there, so 18 points become 17 and the corner (-1,-1,-1) keeps two UVs.
				e.Run("key D shift");
				Assert.True(Editor.Setting<bool>(SettingKey.TargetWeldSetting));
				e.Run("down " + e.At(0.25f, 0), "drag " + e.At(0.25f, 0.5f), "drag " + e.At(0.25f, 1), "up " + e.At(0.25f, 1));
				Assert.Equal(17, Points().Count);
				Assert.Equal(new[] { new Vector2(0.25f, 0.25f), new Vector2(0.25f, 1) }, UvsAt(e.Mesh(), new Vector3(-1, -1, -1)).OrderBy(p => p.y));
			}
			// A partner a few pixels away is the target, not the dragged vertex itself.
			using (Editor e = new Editor(Seam)) {
				// Both copies end at the partner's (0.513,0.5), not at an average.
				e.Run("key D shift", "down " + e.At(0.5f, 0.5f), "drag " + e.At(0.505f, 0.5f), "drag " + e.At(0.513f, 0.5f), "up " + e.At(0.513f, 0.5f));
				Assert.Equal(new Vector2(0.513f, 0.5f), Assert.Single(UvsAt(e.Mesh(), new Vector3(1, 1, 0))));
			}
		}

		// Job 37.
		[Fact]
		public void F10HidesTheSelectionAndF9ShowsItAgain()
		{
			using (Editor e = new Editor(Editor.Quad)) {
				Press(e, 0, 0);
				// Hiding the selected corner sets its flags to Value4 and deselects it. F9 then
				// returns it to Value1.
				e.Run("key F10");
				Assert.Equal(LayoutOptions.Value4, PointAt(0, 0).Flags);
				Assert.Equal(0, Selected());
				e.Run("key F9");
				Assert.Equal(LayoutOptions.Value1, PointAt(0, 0).Flags);
			}
		}

		// Job 38: the frozen face's corners stay while the other face is dragged; F12 frees them.
		[Fact]
		public void F11FreezesAFaceSoItsCornersIgnoreMovesAndF12Unfreezes()
		{
			using (Editor e = new Editor(Editor.Quad)) {
				// In polygon mode, (0.4,0.1) picks the face on the (0.5,0) side, which F11
				// freezes. The other face is then dragged 0.1 to the right.
				e.Run("key Alpha3");
				Press(e, 0.4f, 0.1f);
				e.Run("key F11");
				e.Run("down " + e.At(0.1f, 0.4f), "drag " + e.At(0.15f, 0.4f), "drag " + e.At(0.2f, 0.4f), "up " + e.At(0.2f, 0.4f));
				// uv[0] and uv[2] are also corners of the frozen face, so they stay put. uv[3]
				// belongs only to the dragged face and moves by the drag's 0.1.
				Assert.Equal(new Vector2(0, 0), e.Mesh().uv[0]);
				Assert.Equal(new Vector2(0.5f, 0.5f), e.Mesh().uv[2]);
				Assert.Equal(0.1f, e.Mesh().uv[3].x, 3);
				e.Run("key F12");
				Assert.Equal(LayoutOptions.Value1, PointAt(0, 0).Flags);
			}
		}

		// Job 52.
		[Fact]
		public void UndoRevertsOneCommandAndRedoRepeatsIt()
		{
			using (Editor e = new Editor(Editor.Quad)) {
				e.Run("key A", "key F10");
				Assert.Equal(0, Selected());
				e.Run("undo");
				Assert.Equal(4, Selected());
				e.Run("redo");
				Assert.Equal(0, Selected());
				Assert.Equal(LayoutOptions.Value4, PointAt(0, 0).Flags);
			}
		}

		[Fact]
		public void RedoAfterUndoingEveryStepRepeatsItAndItUndoesAgain()
		{
			using (Editor e = new Editor(Editor.Quad)) {
				// Undoing the only step must keep it available to redo, and after redo it can be
				// undone again.
				e.Run("key A", "undo", "redo");
				Assert.Equal(4, Selected());
				e.Run("undo");
				Assert.Equal(0, Selected());
			}
		}

		// Job 53.
		[Fact]
		public void EscapeCancelsARunningRelaxAndPutsThePointsBack()
		{
			using (Editor e = new Editor(Bent)) {
				ControlPoint corner = PointAt(0.2f, 0.3f);
				// H and Return start a relax. The wait lets it run part of the way, so the bent
				// corner has moved and the progress bar is showing.
				e.Run("key H", "key Return", "wait 0.2");
				UiElement progress = Editor.Field<UiElement>(Editor.Find<CommandProgressView>(), "commandProgressBarView");
				Assert.True(progress.Visible);
				Assert.NotEqual(new Vector2(0.2f, 0.3f), corner.Position);
				// Escape must hide the bar and put both the control point and the mesh's uv[2]
				// back at (0.2,0.3).
				e.Run("key Escape");
				Assert.False(progress.Visible);
				Assert.Equal(new Vector2(0.2f, 0.3f), corner.Position);
				Assert.Equal(new Vector2(0.2f, 0.3f), e.Mesh().uv[2]);
			}
		}

		//===================================
		//  RULES
		//===================================

		[Fact]
		public void HiddenAndFrozenVerticesAreNeitherPickedNorSelectedInBulk()
		{
			using (Editor e = new Editor(Editor.Quad)) {
				// Makes (0,0) hidden and (0.5,0) frozen. The canvas and scene picks that follow
				// target exactly those two points and must select nothing.
				Press(e, 0, 0);
				e.Run("key F10");
				Press(e, 0.5f, 0);
				e.Run("key F11");
				Press(e, 0, 0);
				Press(e, 0.5f, 0, "ctrl");
				SceneClick(e, new Vector3(0, 0, 0), "ctrl");
				Assert.Equal(0, Selected());
				// The band covers all four corners, but only the two visible, unfrozen ones are
				// selected. Inverting those gives none, and A selects just the two.
				Band(e, -0.1f, -0.1f, 0.6f, 0.6f);
				Assert.Equal(2, Selected());
				e.Run("key I");
				Assert.Equal(0, Selected());
				e.Run("key A");
				Assert.Equal(2, Selected());
				Assert.Equal(LayoutOptions.Value4, PointAt(0, 0).Flags);
				Assert.Equal(LayoutOptions.Value8, PointAt(0.5f, 0).Flags);
			}
		}

		// A single undo after these reverts the first A, so none of the later no-ops was recorded.
		[Fact]
		public void CommandsThatChangeNothingAreNotRecorded()
		{
			using (Editor e = new Editor(Editor.Quad)) {
				// After the first A each command finds nothing to change. Every point is already
				// selected, none is hidden or frozen, the quad's points sit at four 3D positions,
				// and the mode is already key 1's.
				e.Run("key A", "key A", "key Equals", "key F9", "key F12", "key D", "key Alpha1");
				e.Click(Widget("VERTEX EDIT MODE  [1]"));
				e.Run("undo");
				Assert.Equal(0, Selected());
			}
		}

		[Fact]
		public void PointsOfDifferent3DPositionsAreNotWelded()
		{
			using (Editor e = new Editor(Editor.Cube)) {
				// The band around the cube's UV centre picks two points at different 3D positions,
				// so D has nothing to merge.
				Band(e, 0.45f, 0.45f, 0.55f, 0.55f);
				Assert.Equal(2, Selected());
				e.Run("key D");
				Assert.Equal(18, Points().Count);
				Assert.Equal(18, e.Mesh().vertexCount);
			}
		}

		[Fact]
		public void RadiusWeldLeavesHiddenPointsAlone()
		{
			using (Editor e = new Editor(Seam)) {
				// The first band, drawn from upper right to lower left, catches only
				// (0.003,0.003), which F10 then hides. The hidden point lies 0.0042 from (0,0),
				// inside the default radius, yet it is not merged, so all six points stay.
				Band(e, 0.1f, 0.1f, 0.0015f, 0.0015f);
				e.Run("key F10");
				Band(e, -0.1f, -0.1f, 0.0015f, 0.0015f);
				e.Run("key D ctrl", "key Return");
				Assert.Equal(6, Points().Count);
			}
		}

		[Fact]
		public void TargetWeldStaysOffInPolygonModeAndARightClickEndsIt()
		{
			using (Editor e = new Editor(Editor.Quad)) {
				// In polygon mode Shift+D leaves target weld off. In vertex mode it turns target
				// weld on, and a button-1 press turns it off again.
				e.Run("key Alpha3", "key D shift");
				Assert.False(Editor.Setting<bool>(SettingKey.TargetWeldSetting));
				e.Run("key Alpha1", "key D shift");
				Assert.True(Editor.Setting<bool>(SettingKey.TargetWeldSetting));
				e.Run("down " + e.At(0.25f, 0.25f) + " 1", "up " + e.At(0.25f, 0.25f) + " 1");
				Assert.False(Editor.Setting<bool>(SettingKey.TargetWeldSetting));
			}
		}

		[Fact]
		public void UndoingAConversionReturnsToTheFormerModeAndSelection()
		{
			using (Editor e = new Editor(Editor.Quad)) {
				Press(e, 0, 0);
				Press(e, 0.5f, 0, "ctrl");
				Press(e, 0.5f, 0.5f, "ctrl");
				e.Run("key Alpha3 shift", "undo");
				Assert.Equal(EditMode.Value0, Mode());
				Assert.Equal(3, Selected());
			}
		}

		[Fact]
		public void SceneClicksWithAltOrTheMiddleButtonAreLeftToTheSceneView()
		{
			using (Editor e = new Editor(Editor.Quad)) {
				// Neither an Alt click nor a button-2 click on the scene vertex at (0,0,0) selects
				// anything.
				SceneClick(e, new Vector3(0, 0, 0), "alt");
				string at = ScenePixel(new Vector3(0, 0, 0));
				e.Run("scene down " + at + " 2", "scene up " + at + " 2");
				Assert.Equal(0, Selected());
			}
		}

		//===================================
		//  HELPERS
		//===================================

		private static List<MeshEditSession> Sessions() { return CommandRunner.Instance().Sessions; }

		/// <summary>
		/// Returns only the first session's points. Every test that calls it loads a single mesh.
		/// </summary>
		private static List<ControlPoint> Points() { return Sessions()[0].Edges; }

		/// <summary>
		/// Counts selected elements over all sessions, not just the first.
		/// </summary>
		private static int Selected() { return CommandRunner.Instance().GetSelectedCount(); }

		private static EditMode Mode() { return Editor.Setting<EditMode>(SettingKey.EditModeSetting); }

		private static ControlPoint PointAt(float u, float v)
		{
			// Single throws unless exactly one point lies within 1e-4 of (u,v) on both axes.
			return Points().Single(p => Mathf.Abs(p.Position.x - u) < 1e-4f && Mathf.Abs(p.Position.y - v) < 1e-4f);
		}

		private static List<Vector2> SelectedPositions()
		{
			// Compares the whole flag value, so only points whose flags equal Value2 count.
			return Points().Where(p => p.Flags == LayoutOptions.Value2).Select(p => p.Position).ToList();
		}

		/// <summary>The distinct UVs of the mesh vertices at a 3D position.</summary>
		private static List<Vector2> UvsAt(Mesh mesh, Vector3 position)
		{
			Vector3[] vertices = mesh.vertices;
			// Distinct collapses the vertices at the position that share a UV, so a fully welded
			// position yields one entry.
			return Enumerable.Range(0, vertices.Length).Where(i => vertices[i] == position).Select(i => mesh.uv[i]).Distinct().ToList();
		}

		private static void Press(Editor e, float u, float v, string mods = "")
		{
			// Press and release at the same pixel. The modifier text, possibly empty, follows the
			// coordinates on both events.
			e.Run("down " + e.At(u, v) + " " + mods, "up " + e.At(u, v) + " " + mods);
		}

		private static void Band(Editor e, float u0, float v0, float u1, float v1, string mods = "")
		{
			// Drags through the midpoint before reaching the far corner, with the modifiers on all
			// four events.
			e.Run("down " + e.At(u0, v0) + " " + mods, "drag " + e.At((u0 + u1) / 2, (v0 + v1) / 2) + " " + mods, "drag " + e.At(u1, v1) + " " + mods, "up " + e.At(u1, v1) + " " + mods);
		}

		private static string ScenePixel(Vector3 world)
		{
			// Invariant culture keeps '.' as the decimal separator on any machine.
			Vector2 p = HandleUtility.WorldToGUIPoint(world);
			return p.x.ToString(CultureInfo.InvariantCulture) + " " + p.y.ToString(CultureInfo.InvariantCulture);
		}

		private static void SceneClick(Editor e, Vector3 world, string mods = "")
		{
			e.Run("scene down " + ScenePixel(world) + " " + mods, "scene up " + ScenePixel(world) + " " + mods);
		}

		/// <summary>Selects the pair at the diagonal's far corner of a fresh Seam, clicks a weld
		/// button and returns the one UV left there.</summary>
		private static Vector2 WeldWith(string tooltip)
		{
			// A fresh editor on each call keeps the three weld buttons from seeing each other's
			// results. The band encloses both copies, at 0.5 and at 0.513.
			using (Editor e = new Editor(Seam)) {
				Band(e, 0.45f, 0.45f, 0.55f, 0.55f);
				e.Click(Widget(tooltip));
				return Assert.Single(UvsAt(e.Mesh(), new Vector3(1, 1, 0)));
			}
		}

		/// <summary>The visible widget with this tooltip.</summary>
		private static UiElement Widget(string tooltip, UiElement from = null)
		{
			from = from ?? UiElement.Root;
			// Reads the non-public tooltip and children fields by reflection. The search goes
			// depth first, skips invisible subtrees and returns null when nothing matches.
			if (from.Visible && (string)typeof(UiElement).GetField("tooltip", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(from) == tooltip) return from;
			foreach (UiElement child in (List<UiElement>)typeof(UiElement).GetField("children", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(from)) {
				UiElement found = child.Visible ? Widget(tooltip, child) : null;
				if (found != null) return found;
			}
			return null;
		}
	}
}
