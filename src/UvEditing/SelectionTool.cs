/*
 * Handles scene-view mouse input for click selection and rectangle selection, through a singleton
 * created on demand. HandleSceneEvent draws during repaint. For other events it claims a default
 * control and sends left-button down, drag and up events, and Ignore events, to handlers. Mouse
 * down stores the start point and a mode taken from the modifier keys, then selects or deselects
 * at that point. A drag sets the dragging flag, and the release turns the drag into a rectangle
 * selection using the mode stored at mouse down. The selection lock setting blocks both click
 * selection and the start of a drag.
 */
using UnityEngine;
using UnityEditor;
using Core;


namespace UvEditing
{
	public class SelectionTool
	{
		private static SelectionTool instance;
		
		/// <summary>
		/// The first call creates the instance; later calls return the same one.
		/// </summary>
		public static SelectionTool GetInstance ()
		{
			if (SelectionTool.instance == null) {
				instance = new SelectionTool ();
			}
			
			return instance;
		}
		
		/// <summary>
		/// Set on mouse down; the drawn rectangle and the rectangle used on mouse up both span from
		/// this point.
		/// </summary>
		private Vector2 dragStartMousePosition;
		private Color selectRectColor;
		
		/// <summary>
		/// Set on mouse down to 0 (replace), 1 (Ctrl/Command, add) or -1 (Shift, remove), and
		/// reused on mouse up.
		/// </summary>
		private int selectMode;

		/// <summary>
		/// Set by a left drag and cleared on mouse up; while it is true, a rectangle is drawn.
		/// </summary>
		private bool dragging = false;
		
		private SelectionTool ()
		{
			// Translucent fill for the drag rectangle, with alpha 0.15.
			this.selectRectColor = new Color (0.525f, 0.63f, 0.85f, 0.15f);
		}
		
		/// <summary>
		/// Returns true when the tool took a non-repaint event, and false on repaint or when the
		/// event is passed through.
		/// </summary>
		public bool HandleSceneEvent (SceneView sceneView)
		{		
			// Get current event
			Event currentEvent = Event.current;
			
			if (currentEvent.type == EventType.repaint) 
			{
				// IN REPAINT EVENT ---		
				
				// Set pass
				MaterialCache.Instance().GetDefaultSceneMaterial().SetPass(0);
				
				// Draw
				CommandRunner.Instance().H ();
				// The drag rectangle is drawn after H, so it appears on top.
				this.drawDragRect (currentEvent);
			} 
			else 
			{
				// NOT IN REPAINT EVENT ---
				
				// Check if needs to pass
				if (currentEvent.alt || GUIUtility.hotControl > 0 || (currentEvent.isMouse && currentEvent.button > 1)) 
				{
					// Alt, an active hot control, or mouse buttons 2 and above are left to other
					// handling. Right-button events still reach the switch, but no case acts on
					// them.
					return false;
				}			
				
				int controlId = GUIUtility.GetControlID (FocusType.Passive);
				// Registers a passive control as the scene's default control, so events that no
				// other handle claims come to this tool.
				HandleUtility.AddDefaultControl (controlId);
				
				this.drawDragRect (currentEvent);
				
				switch (currentEvent.type) 
				{
					case EventType.mouseDown:
					{
						if (currentEvent.button == 0)
						{
							this.mouseDownLeftHandler (currentEvent, sceneView);
						}
						break;
					}
					case EventType.mouseUp:
					{
						if (currentEvent.button == 0)
						{
							this.mouseUpLeftHandler (currentEvent, sceneView);
						}
						break;
					}
					case EventType.mouseDrag:
					{
						if (currentEvent.button == 0)
						{
							this.mouseDragLeftHandler (currentEvent, sceneView);
						}
						break;
					}
					case EventType.ignore:
					{
						if (this.dragging)
						{
							// An Ignore event in the middle of a drag ends it like a release, at
							// the event's mouse position.
							this.mouseUpLeftHandler (currentEvent, sceneView);
						}
						break;
					}
					case EventType.mouseMove:
					{
						break;
					}
				}
				
				// Return frame used
				return true;
			}
			
			// Reached only from the repaint path, which reports the event as not consumed.
			return false;
		}
		
		private void mouseDownLeftHandler (Event currentEvent, SceneView sceneView)
		{
			// With the lock on, the whole handler is skipped and the event is not used.
			bool activity = Core.EditorSettings.Instance().GetSetting<bool> (SettingKey.SelectionLockSetting);
			if (!activity) {
				this.dragStartMousePosition = currentEvent.mousePosition;
				this.selectMode = 0;
				
				// Check modifier keys
				if (currentEvent.control || currentEvent.command) 
				{
					// Ctrl or Command wins over Shift when both are held.
					this.selectMode = 1;
				} 
				else if (currentEvent.shift) 
				{
					this.selectMode = -1;
				}
				
				// If there is no modifiers, clear old selections
				if (this.selectMode == 0) 
				{
					// Clearing first makes a plain click replace the selection, while mode 1 below
					// adds to it without clearing.
					CommandRunner.Instance().ClearSelection();
					CommandRunner.Instance().SelectAt (sceneView, currentEvent.mousePosition, Core.EditorSettings.Instance().GetSetting<bool> (SettingKey.ThroughSelectSetting));
				}
				
				// Select target
				if (this.selectMode == 1) 
				{
					CommandRunner.Instance().SelectAt (sceneView, currentEvent.mousePosition, Core.EditorSettings.Instance().GetSetting<bool> (SettingKey.ThroughSelectSetting));
				} 
				else if (this.selectMode == -1) 
				{
					CommandRunner.Instance().DeselectAt (sceneView, currentEvent.mousePosition, Core.EditorSettings.Instance().GetSetting<bool> (SettingKey.ThroughSelectSetting));
				}
				
				// Used event
				currentEvent.Use ();
			}
		}
		
		private void mouseUpLeftHandler (Event currentEvent, SceneView sceneView)
		{
			if (this.dragging) 
			{
				// The flag is cleared first; a release without a drag does nothing here, since the
				// click already selected on mouse down.
				this.dragging = false;
				
				// Calculate drag rect
				Vector2 vector = currentEvent.mousePosition;
				// The rectangle is built from the smaller corner and absolute sizes. For example,
				// start (50,80) and end (20,100) give x 20, y 80, width 30 and height 20.
				Rect dragRect = new Rect (this.dragStartMousePosition.x<vector.x ? this.dragStartMousePosition.x : vector.x, 
				this.dragStartMousePosition.y<vector.y ? this.dragStartMousePosition.y : vector.y, 
				Mathf.Abs (this.dragStartMousePosition.x - vector.x), Mathf.Abs (this.dragStartMousePosition.y - vector.y));
				
				// Drag select
				if (!(this.selectMode < 0)) 
				{
					// Modes 0 and 1 both add the rectangle's contents; only -1 removes. In mode 0,
					// the selection was already cleared on mouse down.
					CommandRunner.Instance().SelectAt (sceneView, dragRect, Core.EditorSettings.Instance().GetSetting<bool> (SettingKey.ThroughSelectSetting));
				} 
				else 
				{
					CommandRunner.Instance().DeselectAt (sceneView, dragRect, Core.EditorSettings.Instance().GetSetting<bool> (SettingKey.ThroughSelectSetting));
				}
			}
		}
		
		private void mouseDragLeftHandler (Event currentEvent, SceneView sceneView)
		{
			// Any left drag while the selection lock is off, even a one-pixel one, turns the
			// release into a rectangle select.
			if (!Core.EditorSettings.Instance().GetSetting<bool> (SettingKey.SelectionLockSetting)) this.dragging = true;
		}
		
		private void drawDragRect (Event currentEvent)
		{
			if (this.dragging) 
			{
				Handles.BeginGUI ();
				
				// The Min/Max corners give the same normalized rectangle as mouseUpLeftHandler, so
				// the drawn area matches the selected one.
				Vector2 vector = Vector2.Min (this.dragStartMousePosition, currentEvent.mousePosition);
				Vector2 vector2 = Vector2.Max (this.dragStartMousePosition, currentEvent.mousePosition);
				EditorGUI.DrawRect (new Rect (vector.x, vector.y, vector2.x - vector.x, vector2.y - vector.y), this.selectRectColor);
				
				// Requests a repaint so the rectangle keeps following the mouse.
				HandleUtility.Repaint ();
				Handles.EndGUI ();
			}
		}
	}
}
