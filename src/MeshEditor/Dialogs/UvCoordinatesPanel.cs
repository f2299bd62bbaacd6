/*
 * Shows and edits the U and V coordinates of the current selection's center. Each layout pass
 * copies CommandRunner.GetSelectionCenter into the two fields unless an input is active. Editing a
 * field sends its value back through SetSelectionU or SetSelectionV. A NaN center is carried into
 * the fields like any other value, using comparisons that account for NaN.
 */
using UnityEngine;
using Core;
using UvEditing;
using App.Widgets;

namespace MeshEditor.Dialogs
{
	public class UvCoordinatesPanel : LinearLayout
	{
		private FloatField vertexUInputField;
		private FloatField vertexVInputField;

		public UvCoordinatesPanel() : base( true, false, 8, true )
		{
			this .Height .Size = 40;
			this .Height .Alignment = UiElement .ElementAlignment .Fixed;

			do
			{
				{
					TitleLabel uLabel = new TitleLabel( "U:" );
					uLabel .SetY( 14 );
					uLabel .Width .Size = 8;
					uLabel .Height .Size = 18;
					this .AddChild( uLabel );

					this .vertexUInputField = new FloatField();
					this .vertexUInputField .SetY( 10 );
					this .vertexUInputField .Width .Size = 60;
					this .vertexUInputField .Height .Size = 18;
					this .vertexUInputField .GetField() .AddValueChanged( this .vertexUInputFieldChangedHandler );
					this .vertexUInputField .GetField() .SetControlName( "PELTETRATransformInfoUInputField" );
					this .AddChild( this .vertexUInputField );

					// A blank element 4 pixels wide acts as a gap between the U field and the V
					// label.
					UiElement divideLine = new UiElement();
					divideLine.Width.Size = 4;
					this.AddChild(divideLine);
					
					TitleLabel vLabel = new TitleLabel( "V:" );
					vLabel .SetY( 14 );
					vLabel .Width .Size = 8;
					vLabel .Height .Size = 18;
					this .AddChild( vLabel );

					this .vertexVInputField = new FloatField();
					this .vertexVInputField .SetY( 10 );
					this .vertexVInputField .Width .Size = 60;
					this .vertexVInputField .Height .Size = 18;
					this .vertexVInputField .GetField() .SetControlName( "PELTETRATransformInfoVInputField" );
					this .vertexVInputField .GetField() .AddValueChanged( this .vertexVInputFieldChangedHandler );
					this .AddChild( this .vertexVInputField );
				}
			}
			while( false );
		}
		
		public override void Release()
		{
			base .Release();
			
			this .vertexUInputField = null;
			this .vertexVInputField = null;
		}

		protected override void RefreshLayout()
		{
			base .RefreshLayout();

			// Skips the sync while any input is active, so a value being typed is not overwritten
			// mid-edit.
			if( UiElement .EventState .IsInputActive == false )
			{
				Vector2 containerGlobalVertex = CommandRunner .Instance() .GetSelectionCenter();

				bool isInputFieldValueNaN = float .IsNaN( vertexUInputField .GetField() .GetValue() );
				bool isContainerVertexNaN = float .IsNaN( containerGlobalVertex.x );
				
				// NaN never equals anything, itself included, so a plain != would rewrite the
				// field on every pass while both sides are NaN. Instead the field is written only
				// when exactly one side is NaN, or both are numbers that differ. For example,
				// field NaN and center 0.25 writes 0.25, while both NaN writes nothing.
				if( ( ( isInputFieldValueNaN != isContainerVertexNaN ) ) || 
					( ( isInputFieldValueNaN == false && isContainerVertexNaN == false ) && vertexUInputField .GetField() .GetValue() != containerGlobalVertex.x ) )
					vertexUInputField .GetField() .SetValue( containerGlobalVertex.x );
				
				isInputFieldValueNaN = float.IsNaN( vertexVInputField.GetField().GetValue() );
				isContainerVertexNaN = float.IsNaN( containerGlobalVertex.y );
				
				if( ( ( isInputFieldValueNaN != isContainerVertexNaN ) ) || 
					( ( isInputFieldValueNaN == false && isContainerVertexNaN == false ) && vertexVInputField.GetField() .GetValue() != containerGlobalVertex.y ) )
					vertexVInputField .GetField() .SetValue( containerGlobalVertex.y );
			}
		}
		
		private void vertexUInputFieldChangedHandler( UiElement sender )
		{
			// Sends the typed U to the selection, and the next layout pass shows the center that
			// results; the V handler works the same way.
			CommandRunner .Instance() .SetSelectionU( vertexUInputField .GetField() .GetValue() );
		}
		
		private void vertexVInputFieldChangedHandler( UiElement sender )
		{
			CommandRunner .Instance() .SetSelectionV( vertexVInputField .GetField() .GetValue() );
		}
	}
}
