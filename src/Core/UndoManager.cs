/*
 * Keeps undo and redo stacks of UvCommand objects and ties them to Unity's undo through a hidden
 * PELTETRAUndoObject whose undoCount goes up by one per recorded command. RecordCommand runs a
 * command to its end at once, while BeginCommand starts one that ContinueCommand advances in time
 * slices over editor updates. When Unity's undo or redo restores undoCount, SyncUndoState pops or
 * replays commands until the count and the undo stack size agree. NotifyRefresh tells
 * CommandRunner what to rebuild after each change.
 */
using System.Collections.Generic;
using UnityEditor;

using weldatix.peltetra.pmodel;

namespace Core
{
	/** @private */
	public class UndoManager
	{		
		private PELTETRAUndoObject undoObject;
		
		private Stack<UvCommand> undoCommandList = new Stack<UvCommand>();
		private Stack<UvCommand> redoCommandList = new Stack<UvCommand>();
		
		private bool currentCommandUndouble;
		private string currentCommandName;
		private UvCommand currentCommand;
		private PanelEventHandler currentCommandHandler;
		private IEnumerator<float> currentCommandEnumerator;
	
		/** @private */
		public UndoManager()
		{
			undoObject = UnityEngine.ScriptableObject.CreateInstance<PELTETRAUndoObject>();
			undoObject.hideFlags = UnityEngine.HideFlags.HideAndDontSave;
		}	
		
		/** @private */
		public void Destroy()
		{
			ClearHistory();
			UnityEngine.Object.DestroyImmediate(undoObject);
		}
		
		/** @private */
		public void ClearHistory()
		{
			undoCommandList.Clear();
			redoCommandList.Clear();
			
			// undoCount is reset with the stacks so the two start again from zero.
			UnityEditor.Undo.ClearUndo(undoObject);
			undoObject.undoCount = 0;
		}
		
		/** @private */
		public void ClearRedoHistory()
		{
			redoCommandList.Clear();
		}
		
		/** @private */
		public UvCommand PeekUndoCommand()
		{
			if (undoCommandList.Count == 0) return null;
			return undoCommandList.Peek();
		}
		
		/** @private */
		public float GetCurrentProgress()
		{
			if (currentCommandEnumerator != null)
			{
				return currentCommandEnumerator.Current;
			}
			else
			{
				return 1f;
			}
		}
		
		/** @private */
		public void CancelCurrentCommand()
		{
			if (currentCommand != null)
			{
				UvCommand _currentCommand = currentCommand;
				
				currentCommand = null;
				currentCommandEnumerator = null;
				currentCommandHandler = null;
				
				// State is cleared before Execute, the call performUndo uses to revert, so the
				// command is reverted without being pushed and its handler is never called.
				_currentCommand.Execute();
			}
		}
		
		/** @private */
		public void StepCurrentCommand()
		{
			if (currentCommand != null)
			{
				currentCommand.Begin();
			}
		}
		
		/** @private */
		public bool HasCurrentCommand()
		{
			return currentCommand != null;
		}
		
		/** @private */
		public bool ExportDefaults()
		{
			return (currentCommand != null && currentCommand.IsFinished());
		}
		
		/** @private */
		public bool RecordCommand(string actionName, UvCommand command)
		{
			if (command == null) return false;
			
			// Avoid Duplicate result per GUI event
			if (undoCommandList.Count == 0 || command != undoCommandList.Peek())
			{
				// The same instance already on top of the undo stack is not run again; otherwise
				// the command runs synchronously and is pushed only when its result is
				// EventPhase.Value1.
				IEnumerator<float> enumerator = command.Run();

				if (enumerator != null) do { } while(enumerator.MoveNext());
				
				if (command.GetResult() == EventPhase.Value1)
				{
					redoCommandList.Clear();
					undoCommandList.Push(command);
					
					// Unity snapshots undoObject before the increment, so undoing this step
					// restores the lower count that SyncUndoState compares.
					UnityEditor.Undo.RegisterCompleteObjectUndo(undoObject, actionName);
					undoObject.undoCount++;
				}
			}
			
			NotifyRefresh(command);
			
			return (command.GetResult() == EventPhase.Value1);
		}

		/** @private */
		public void StartCommand(string actionName, UvCommand command)
		{
			BeginCommand(actionName, command, true, null);
		}

		/**
		 * @private
		 */ 
		public void BeginCommand(string actionName, UvCommand command, bool undouble, PanelEventHandler handler)
		{
			if (command == null) return;
			
			currentCommandUndouble = undouble;
			currentCommandName = actionName;
			currentCommand = command;
			currentCommandHandler = handler;
			
			currentCommandEnumerator = command.Run();
			
			if (currentCommandEnumerator == null)
			{
				// A command whose Run returns null ends here: the handler gets its result, but
				// nothing is pushed and NotifyRefresh is not called.
				EventPhase _result =  currentCommand.GetResult();
				
				currentCommand = null;
				currentCommandEnumerator = null;
				currentCommandHandler = null;
				
				if (handler != null) handler(_result);				
			}
		}
		
		/** @private */ 
		public bool ContinueCommand()
		{
			if (currentCommandEnumerator != null)
			{
				double timeout = UnityEditor.EditorApplication.timeSinceStartup;
				
				// You need to avoid delays due to synchronization.
				// To ensure freedom of Layout update process writing in OnGUI.
				do {
					
					// Steps run until the enumerator ends or about 16 ms pass, and true is
					// returned while work remains; the push below depends only on
					// currentCommandUndouble, not on the result.
					if (currentCommandEnumerator.MoveNext() == false)
					{
						PanelEventHandler _handler = currentCommandHandler;
						
						if (currentCommandUndouble)
						{
							redoCommandList.Clear();
							undoCommandList.Push(currentCommand);
							
							UnityEditor.Undo.RegisterCompleteObjectUndo(undoObject, currentCommandName);
							undoObject.undoCount++;
						}
						
						NotifyRefresh(currentCommand);
						
						EventPhase _result =  currentCommand.GetResult();
						
						// Fields are cleared before the handler runs, so the handler may start
						// another command.
						currentCommand = null;
						currentCommandEnumerator = null;
						currentCommandHandler = null;
						
						if (_handler != null) _handler(_result);
					
						return false;
					}
					
				} while ((UnityEditor.EditorApplication.timeSinceStartup - timeout) < 0.016f);
				
				return true;
			}
			else return false;
		}
		
		/** @private */ 
		public void NotifyRefresh(UvCommand command)
		{
			if (command == null) return;
			
			SelectionFlags updateFlag = command.GetKind();
			
			// The flags are separate bits, so one command can trigger all three refreshes, in this
			// order.
			if ((updateFlag & SelectionFlags.Value2) > 0)
			{
				CommandRunner.Instance().restoreModel();
				CommandRunner.Instance().updateModel();	
			}
			
			if ((updateFlag & SelectionFlags.Value1) > 0)
			{
				CommandRunner.Instance().updateSelectionPointVertices();
				SceneView.RepaintAll();
			}
			
			if ((updateFlag & SelectionFlags.Value4) > 0)
			{
				CommandRunner.Instance().updateMarker();
			}
		}

		/** @public */ 
		public void SyncUndoState()
		{
			// Undo by TextEditor etc..
			while (undoObject.undoCount < undoCommandList.Count)
			{
				// With three commands stacked and undoCount restored to 2, one performUndo runs.
				performUndo();
			}
			
			// Redo by TextEditor etc..
			while (undoObject.undoCount > undoCommandList.Count && redoCommandList.Count > 0)
			{
				// This loop also stops when the redo stack empties, even if the counts still
				// differ.
				performRedo();
			}
		}
		
		//===================================
		//  PRIVATE METHODS
		//===================================
		
		//Undo Method
		private void performUndo()
		{
			UvCommand command = undoCommandList.Pop();
			command.Execute();
			redoCommandList.Push(command);
			
			NotifyRefresh(command);
		}
		
		//Redo Method.
		private void performRedo()
		{
			UvCommand command = redoCommandList.Pop();
			
			IEnumerator<float> enumerator = command.Run();
			
			// Redo re-runs the command to its end without touching undoCount, which Unity's redo
			// has already restored.
			if (enumerator != null) do { } while(enumerator.MoveNext());
			
			undoCommandList.Push(command);
			
			NotifyRefresh(command);
		}
	}
}
