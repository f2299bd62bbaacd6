/*
 * Panel for rendering the UV layout to an image file. It edits the output width and height, a lock
 * that ties height to width, and a background color, then exports through MeshExporter as PNG or
 * SVG. Width and height are written to EditorSettings as they are edited, and the export buttons
 * read the field values at click time. While the lock is on, the height field is disabled and
 * follows the width, both at construction and whenever the width changes.
 */
using UnityEngine;
using Core;
using UvEditing;
using MeshEditor.Dialogs;

namespace App.Widgets
{
	public class RenderPanel : LinearLayout
	{
		/// <summary>
		/// Passed on only to the PNG export; the SVG export is called without it.
		/// </summary>
		private UvEditorView uvEditor;
		private CheckBoxToggle renderLockToggle;
		private IconButton renderPNGButton;
		private IconButton renderSVGButton;
		
		private TitleLabel widthLabel;
		private TitleLabel heightLabel;

		private FloatField widthInputField;
		private FloatField heightInputField;

		LinearLayout linearLayoutHorizontal1;
		LinearLayout linearLayoutHorizontal2;
		LinearLayout linearLayoutHorizontal3;
		LinearLayout linearLayoutVertical;
		LinearLayout linearLayoutVertical2;
		
		public RenderPanel( UvEditorView uvEditor ) : base ( true, false, 8, true )
		{
			this.uvEditor = uvEditor;

			linearLayoutVertical = new LinearLayout( false, false, 4 );
			linearLayoutVertical.SetY( 7 );
			this.AddChild( linearLayoutVertical );

			do//width
			{
				linearLayoutHorizontal1 = new LinearLayout( true, false, 4 );
				linearLayoutVertical.AddChild(linearLayoutHorizontal1);
				
				widthLabel = new TitleLabel("Width");
				widthLabel.SetY(4);
				widthLabel.Width.Size = 70;
				widthLabel.Height.Size = 18;
				linearLayoutHorizontal1.AddChild(widthLabel);
				
				widthInputField = new FloatField();
				// The field limits width to 32–4096 and shows it with format F0, so a value of
				// 512.6 displays as 513. The initial value comes from its setting key.
				widthInputField.GetField().AddValueChanged( this.widthInputFieldHandler );
				widthInputField.Width.Size = 40;
				widthInputField.Height.Size = 18;
				widthInputField.GetField().SetFormat( "F0" );
				widthInputField.GetField().SetMinValue(32);
				widthInputField.GetField().SetMaxValue(4096);
				widthInputField.GetField().SetValue( EditorSettings .Instance() .GetSetting< float >( SettingKey .Value8 ) );
			
				linearLayoutHorizontal1.AddChild(widthInputField);
			}
			while( false );
			
			do//height
			{
				linearLayoutHorizontal2 = new LinearLayout( true, false, 4 );
				linearLayoutVertical.AddChild( linearLayoutHorizontal2 );
				
				heightLabel = new TitleLabel("Height");
				heightLabel.SetY(4);
				heightLabel.Width.Size = 70;
				heightLabel.Height.Size = 18;
				linearLayoutHorizontal2.AddChild(heightLabel);
				
				heightInputField = new FloatField();
				heightInputField.GetField().AddValueChanged( this.heightInputFieldHandler );
				heightInputField.Width.Size = 40;
				heightInputField.Height.Size = 18;
				heightInputField.GetField().SetFormat( "F0" );
				heightInputField.GetField().SetMinValue(32);
				heightInputField.GetField().SetMaxValue(4096);
				heightInputField.GetField().SetValue( EditorSettings .Instance() .GetSetting< float >( SettingKey .Value9 ) );
				linearLayoutHorizontal2.AddChild(heightInputField);
				
				// The toggle is bound to its own setting key, and the end of the constructor reads
				// its state to apply the lock.
				this.renderLockToggle = new CheckBoxToggle( ToolCommand .Value84, ToolCommand .Value85, SettingKey .Value52);
				renderLockToggle.AddClickHandler( this .renderLockHandler );
				this.renderLockToggle.SetY( 1 );
				linearLayoutHorizontal2.AddChild(this.renderLockToggle);
			}
			while( false );

			do//background color
			{
				linearLayoutHorizontal3 = new LinearLayout( true, false, 4 );
				linearLayoutVertical.AddChild( linearLayoutHorizontal3 );
				
				TitleLabel label = new TitleLabel("Background");
				label.Width.Size = 70;
				label.Height.Size = 18;
				label.SetY(4);
				linearLayoutHorizontal3.AddChild( label );
				
				// The background color field is bound directly to its setting key and gets no
				// handler here, so it is not kept in a member.
				ColorField view = new ColorField(SettingKey.Value51);
				view.Width.Size = 58;
				view.Height.Size = 18;
				linearLayoutHorizontal3.AddChild( view );
			}
			while( false );

			do//last
			{
				linearLayoutVertical2 = new LinearLayout( false, true, 2, true  );
				linearLayoutVertical2 .Width .Size = 32;
				linearLayoutVertical2 .Height .Size = 66;
				linearLayoutVertical2 .SetY( 5 );

				// The divider is added before the button column even though that column was
				// created first. Child order, not creation order, puts the divider between the
				// size settings and the export buttons.
				Panel divideLine = new Panel(ToolCommand.Value35);
				divideLine.Height.Size = 77;
				this.AddChild( divideLine );
				
				this.AddChild( linearLayoutVertical2 );
				
				renderPNGButton = new IconButton( ToolCommand .Value86 );
				renderPNGButton.SetTooltip( "RENDER UV TO PNG" );
				renderPNGButton.AddClickHandler( this .renderPNGButtonHandler );
				linearLayoutVertical2.AddChild( renderPNGButton );
				
				renderSVGButton = new IconButton( ToolCommand .Value87 );
				renderSVGButton.SetTooltip( "RENDER UV TO SVG" );
				renderSVGButton.AddClickHandler( this .renderEPSButtonHandler );
				linearLayoutVertical2.AddChild( renderSVGButton );
			}
			while( false );
			
			// Applies the lock once at construction, the same way renderLockHandler does: height
			// is disabled and set equal to width.
			if( renderLockToggle .IsChecked() )
			{
				heightInputField .SetEnabled( false );
				heightInputField .GetField() .SetValue( widthInputField .GetField() .GetValue() );
			}
		}
		
		public override void Release()
		{
			base.Release();
			
			this.uvEditor = null;
			this.renderLockToggle = null;
			this.renderPNGButton = null;
			
			this.widthLabel = null;
			this.heightLabel = null;

			this.widthInputField = null;
			this.heightInputField = null;

			this.linearLayoutHorizontal1 = null;
			this.linearLayoutHorizontal2 = null;
			this.linearLayoutHorizontal3 = null;
			this.linearLayoutVertical = null;
		}

		/// <summary>
		/// Reads the toggle's state when clicked. When locked, height is disabled and copied from
		/// width; when unlocked, height becomes editable again but keeps its last value.
		/// </summary>
		private void renderLockHandler( UiElement sender )
		{
			if( renderLockToggle .IsChecked() )
			{
				heightInputField .SetEnabled( false );
				heightInputField .GetField() .SetValue( widthInputField .GetField() .GetValue() );
			}
			else
			{
				heightInputField .SetEnabled( true );
			}
		}
		
		/// <summary>
		/// The width is always saved. When locked, the height field and its setting are also set to
		/// the same value, so the two settings stay equal.
		/// </summary>
		private void widthInputFieldHandler( UiElement sender )
		{
			EditorSettings .Instance() .SetSetting<float>( SettingKey .Value8, widthInputField .GetField() .GetValue() );

			if( renderLockToggle .IsChecked() )
			{
				heightInputField .GetField() .SetValue( widthInputField .GetField() .GetValue() );
				EditorSettings .Instance() .SetSetting<float>( SettingKey .Value9, heightInputField .GetField() .GetValue() );
			}
		}
		
		private void heightInputFieldHandler( UiElement sender )
		{
			EditorSettings .Instance() .SetSetting<float>( SettingKey .Value9, heightInputField .GetField() .GetValue() );
		}
		
		private void renderPNGButtonHandler( UiElement sender )
		{
			// Casting to int truncates, so a field value of 1023.9 exports as 1023 pixels. The
			// field limits keep both sizes within 32–4096.
			int width = ( int )widthInputField .GetField() .GetValue();
			int height = ( int )heightInputField .GetField() .GetValue();
			
			MeshExporter .ExportUvPng( uvEditor, width, height );
		}
		
		/// <summary>
		/// Wired to the SVG button. It calls ExportUvSvg with the same truncated sizes as the PNG
		/// export, but without the editor view.
		/// </summary>
		private void renderEPSButtonHandler( UiElement sender )
		{
			int width = ( int )widthInputField .GetField() .GetValue();
			int height = ( int )heightInputField .GetField() .GetValue();
			
			MeshExporter .ExportUvSvg( width, height );
		}
	}
}
