/*
 * Toolbar of four buttons (pack, fit, normalize and relax), each also reachable by a single key:
 * P, T, Y or H. Each key shortcut goes through its own handler, which calls the matching click
 * handler with a null sender. Pack and relax open dialogs, while fit and normalize act at once
 * through CommandRunner.
 */
using UnityEditor;
using UnityEngine;
using System;
using Random = System.Random;
using Core;
using UvEditing;
using App.Widgets;
using MeshEditor.Dialogs;

namespace MeshEditor.Dialogs
{
	public class PackToolbar : LinearLayout
	{
		public PackToolbar () : base ( true, false, 8, true )
		{
			IconButton packButton = new IconButton( ToolCommand .Value15 );
			// The shortcut is attached to the button and handled by a method of this toolbar. The
			// tooltip repeats the key, so both need changing together if the key changes.
			packButton.AddShortcut( new KeyShortcut( KeyCode.P, new ShortcutHandler( this.packShortcutHandler ) ) );
			packButton .SetTooltip( "PACKING  [P]" );
			packButton .AddClickHandler( this .packButtonHandler );
			packButton .SetY( 4 );
			this .AddChild( packButton );
			
			Panel devideLine = new Panel( ToolCommand .Value35 );
			devideLine .Height .Size = 40;
			this .AddChild( devideLine );

			IconButton fitButton = new IconButton( ToolCommand .Value13 );
			fitButton .AddShortcut( new KeyShortcut( KeyCode.T, new ShortcutHandler( this.fitShortcutHandler ) ) );
			fitButton .SetTooltip( "FIT  [T]" );
			fitButton .AddClickHandler( this .fitButtonHandler );
			fitButton .SetY( 4 );
			this .AddChild( fitButton );

			IconButton normalizeButton = new IconButton( ToolCommand .Value14 );
			normalizeButton .AddShortcut( new KeyShortcut( KeyCode.Y, new ShortcutHandler( this.normalizeShortcutHandler ) ) );
			normalizeButton .SetTooltip( "NORMALIZE  [Y]" );
			normalizeButton .AddClickHandler( this .normalizeButtonHandler );
			normalizeButton .SetY( 4 );
			this .AddChild( normalizeButton );
			
			IconButton relaxMappingButton = new IconButton( ToolCommand .Value48 );
			relaxMappingButton.AddShortcut( new KeyShortcut( KeyCode.H, new ShortcutHandler( this.relaxMappingShortcut ) ) );
			relaxMappingButton.SetTooltip( "Relax  [H]" );
			relaxMappingButton.AddClickHandler( this.relaxMappingButtonHandler );
			relaxMappingButton.SetY( 4 );
			this.AddChild( relaxMappingButton );
		}

		public override void Release()
		{
			base .Release();
		}

		private void packButtonHandler( UiElement sender )
		{
			// Packing does not run here; the button only creates a dialog, which is not stored.
			new MarginSpacingDialog();
		}

		private void fitButtonHandler( UiElement sender )
		{
			CommandRunner .Instance() .Fit();
		}

		private void normalizeButtonHandler( UiElement sender )
		{
			CommandRunner .Instance() .Normalize();
		}

		private void relaxMappingButtonHandler( UiElement sender )
		{
			new ForceSimulationDialog();
		}

		/// <summary>
		/// A null sender is fine here because none of the click handlers read it.
		/// </summary>
		private void packShortcutHandler(KeyShortcut shortcut )
		{
			this .packButtonHandler( null );
		}

		private void fitShortcutHandler(KeyShortcut shortcut )
		{
			this .fitButtonHandler( null );
		}

		private void normalizeShortcutHandler(KeyShortcut shortcut )
		{
			this .normalizeButtonHandler( null );
		}

		private void relaxMappingShortcut(KeyShortcut shortcut )
		{
			this .relaxMappingButtonHandler( null );
		}
	}
}
