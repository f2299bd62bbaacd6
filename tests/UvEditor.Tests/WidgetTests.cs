/*
 * Checks input routing in the widget tree through Editor: shortcut keys that match their modifiers
 * exactly, a button click that needs both press and release inside the button, and a foldout that
 * keeps its open state in a setting. The foldout helper searches the tree for the FoldoutView
 * bound to a given setting key.
 */
using System.Collections.Generic;
using System.Linq;
using App.Widgets;
using Core;
using MeshEditor.Dialogs;
using UnityEngine;
using Xunit;

namespace UvEditor.Tests
{
	/// <summary>The element tree's input: shortcuts, clicks and foldouts.</summary>
	public class WidgetTests
	{
		/// <summary>
		/// Depth-first search that returns the first FoldoutView whose "state" field equals key, or
		/// null when the subtree has none.
		/// </summary>
		private static FoldoutView foldout(SettingKey key, UiElement from)
		{
			foreach (UiElement child in Editor.Children(from)) {
				if (child is FoldoutView f && Editor.Field<SettingKey>(f, "state") == key) return f;
				FoldoutView deeper = foldout(key, child);
				if (deeper != null) return deeper;
			}
			return null;
		}

		[Fact]
		public void ShortcutsMatchTheirModifiersExactlyAndOnlyOnVisibleWidgets()
		{
			using (Editor e = new Editor(Editor.Quad)) {
				e.Run("key L");
				Assert.True(Editor.Setting<bool>(SettingKey.SelectionLockSetting));
				Assert.False(Editor.Setting<bool>(SettingKey.Value17));
				// Neither modified L toggles the lock again, yet one of them sets Value17.
				e.Run("key L ctrl", "key L shift");
				Assert.True(Editor.Setting<bool>(SettingKey.Value17));
				Assert.True(Editor.Setting<bool>(SettingKey.SelectionLockSetting));
				// Closing the Value21 foldout hides widgets, after which the Alpha7 shortcut must
				// leave uv0 at (0,0).
				e.Click(foldout(SettingKey.Value21, UiElement.Root));
				e.Run("key Alpha7");
				Assert.Equal(new Vector2(0, 0), e.Mesh().uv[0]);
			}
		}

		[Fact]
		public void AClickNeedsPressAndReleaseOnTheButton()
		{
			using (Editor e = new Editor(Editor.Quad)) {
				UiElement fit = Editor.Children(Editor.Find<PackToolbar>())[2];
				Rect r = fit.GetHitRect(true);
				// The press lands 2 pixels inside the third PackToolbar child and the release 40
				// pixels left of it, so nothing runs and uv1 stays where it was.
				e.Run("down " + (r.x + 2) + " " + (r.y + 2), "up " + (r.x - 40) + " " + (r.y + 2));
				Assert.Equal(new Vector2(0.5f, 0), e.Mesh().uv[1]);
				e.Click(fit);
				Assert.Equal(new Vector2(1, 0), e.Mesh().uv[1]);
			}
		}

		[Fact]
		public void AFoldoutKeepsItsStateInItsSettingAndTheListCloses()
		{
			using (Editor e = new Editor(Editor.Quad)) {
				float below = Editor.Find<AlignToolbar>().GetScreenRect().y;
				e.Click(foldout(SettingKey.Value21, UiElement.Root));
				Assert.False(Editor.Setting<bool>(SettingKey.Value21));
				Assert.False(Editor.Find<TransformMenu>().Visible);
				// With the list closed, the AlignToolbar below it moves up.
				Assert.True(Editor.Find<AlignToolbar>().GetScreenRect().y < below);
			}
		}
	}
}
