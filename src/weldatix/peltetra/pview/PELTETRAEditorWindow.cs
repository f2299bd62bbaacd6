using UnityEditor;

namespace weldatix.peltetra.pview
{
	/// <summary>
	/// The editor window: it opens from the Window menu, hosts the main view and hands it the
	/// editor's GUI events, focus and selection changes, undo and redo, and scene view GUI. While a command
	/// runs, every editor update steps it and asks for another frame.
	/// </summary>
	public class PELTETRAEditorWindow : EditorWindow
	{
		private PELTETRAMainView view;

		[MenuItem("Window/UV Editor")]
		public static void Open()
		{
			GetWindow<PELTETRAEditorWindow>();
		}

		private PELTETRAMainView getView()
		{
			// The static state behind the view is lost on a domain reload, so the view is built again.
			if (view == null || !view.isInited()) view = new PELTETRAMainView(this);
			return view;
		}

		private void OnEnable()
		{
			Undo.undoRedoPerformed += undoRedoPerformed;
			SceneView.duringSceneGui += onSceneGUI;
			EditorApplication.update += update;
		}

		private void OnDisable()
		{
			Undo.undoRedoPerformed -= undoRedoPerformed;
			SceneView.duringSceneGui -= onSceneGUI;
			EditorApplication.update -= update;
			if (view != null) view.dispose();
			view = null;
		}

		private void OnGUI()
		{
			getView().update((int)position.width, (int)position.height);
		}

		private void OnFocus()
		{
			getView().OnFocusChanged(true);
		}

		private void OnLostFocus()
		{
			getView().OnFocusChanged(false);
		}

		private void OnSelectionChange()
		{
			getView().selectedGameObjectChanged();
		}

		private void undoRedoPerformed()
		{
			getView().undoRedoPerformed();
		}

		private void onSceneGUI(SceneView sceneView)
		{
			getView().onSceneGUIDelegate(sceneView);
		}

		private void update()
		{
			if (view != null && Core.CommandRunner.Instance().IsRunning()) Repaint();
		}
	}
}
