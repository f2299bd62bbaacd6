/*
 * Defines two small fixed-height button bars. One exports the current mesh as FBX or OBJ through
 * MeshExporter; the other opens a dialog to save the mesh as an asset. Neither keeps state: each
 * click calls the exporter or creates the dialog.
 */
using UnityEditor;
using UnityEngine;
using Core;
using UvEditing;
using MeshEditor.Dialogs;

namespace App.Widgets
{
	public class ExportMeshPanel : LinearLayout
	{
		public ExportMeshPanel() : base ( true, false, 12, true )
		{
			this.Height.Size = 40;
			// With fixed alignment the bar keeps its 40-pixel height instead of taking a size from
			// its parent.
			this.Height.Alignment = UiElement.ElementAlignment.Fixed;

			IconButton exportFBXButton = new IconButton(ToolCommand.Value36, ToolCommand.Value23, ToolCommand.Value24);
			exportFBXButton.SetTooltip("EXPORT MESH TO FBX");
			exportFBXButton.SetY(4);
			exportFBXButton.AddClickHandler(this.exportFBXButtonHandler);
			this.AddChild(exportFBXButton);
			
			IconButton exportOBJButton = new IconButton(ToolCommand.Value37, ToolCommand.Value23, ToolCommand.Value24);
			exportOBJButton.SetTooltip("EXPORT MESH TO OBJ");
			exportOBJButton.SetY(4);
			exportOBJButton.AddClickHandler(this.exportOBJButtonHandler);
			this.AddChild(exportOBJButton);
		}

		private void exportFBXButtonHandler( UiElement sender )
		{
			MeshExporter .ExportFbx();
		}
		
		private void exportOBJButtonHandler( UiElement sender )
		{
			MeshExporter .ExportObj();
		}
	}

	public class SaveMeshPanel : LinearLayout
	{
		public SaveMeshPanel () : base ( true, false, 8, true )
		{
			this .Height .Size = 40;
			this .Height .Alignment = UiElement .ElementAlignment .Fixed;
			
			IconButton saveAsButton = new IconButton( ToolCommand .Value53, ToolCommand .Value23, ToolCommand .Value24);
			saveAsButton .SetTooltip( "SAVE MESH AS ASSET" );
			saveAsButton .SetY( 4 );
			saveAsButton .AddClickHandler( this .saveAsButtonHandler );
			this .AddChild( saveAsButton );
		}

		private void saveAsButtonHandler( UiElement sender )
		{
			// The dialog is created and not stored; constructing it is the whole action.
			new SaveAsMeshDialog( false );
		}
	}
}
