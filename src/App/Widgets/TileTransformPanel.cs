/*
 * Builds a settings panel for the tile preview: a transparency slider, a tile count, and aspect,
 * offset and tiling values. Each is labelled in a left column, edited in a right column and backed
 * by an EditorSettings key. Every value change writes straight to its key, and SyncFromSettings
 * and RefreshLayout read the keys back into the controls. Aspect, offset and tiling each have a
 * checkbox whose checked state enables their input fields. UpdateEnabledState applies that rule
 * and is called once at the end of construction.
 */
using UnityEngine;
using System;
using Math = System.Math;
using Random = System.Random;
using Core;
using UvEditing;

namespace App.Widgets
{
	public class TileTransformPanel : UiElement
	{
		/// <summary>
		/// The left column holds titles and the right column holds controls, matched row by row in
		/// the order they are added.
		/// </summary>
		private LinearLayout linearLayoutVerticalLeft;
		private LinearLayout linearLayoutVerticalRight;
		
		/// <summary>
		/// Bound to its setting key at construction, with no change handler here; SyncFromSettings
		/// sets its position from the stored float.
		/// </summary>
		private Slider alphaSlider;
		
		/// <summary>
		/// An integer tile count held in a float field. It is limited to 1–10, shown with no
		/// decimals and stored as an int.
		/// </summary>
		private StepperControl tileInputField;

		private CheckBoxToggle aspectLockToggle;
		private FloatField aspectInputField;

		private CheckBoxToggle offsetLockToggle;
		private FloatField offsetXInputField;
		private FloatField offsetYInputField;

		private CheckBoxToggle tilingLockToggle;
		private FloatField tilingXInputField;
		private FloatField tilingYInputField;
		
		public TileTransformPanel()
		{
			this .Height .Size = 109;

			this .linearLayoutVerticalLeft = new LinearLayout( false, false, 4 );
			this .linearLayoutVerticalLeft .SetX( 7 );
			this .linearLayoutVerticalLeft .SetY( 11 );
			this .AddChild( this .linearLayoutVerticalLeft );
			
			this .linearLayoutVerticalRight = new LinearLayout( false, false, 2 );
			this .linearLayoutVerticalRight .Width .Size = 40;
			this .linearLayoutVerticalRight .SetY( 5 );
			this .AddChild( this .linearLayoutVerticalRight );
			
			do//transparency
			{
				{
					TitleLabel transparncyTitle = new TitleLabel( "TRANSPARENCY", 9 );
					transparncyTitle .SetSize( 135, 16 );
					this .linearLayoutVerticalLeft .AddChild( transparncyTitle );
					
					this .alphaSlider = new Slider( SettingKey .Value39 );
					this .alphaSlider .SetSize( 50, 18 );
					this .linearLayoutVerticalRight .AddChild( this .alphaSlider );
				}
			}
			while( false );
			
			do//tiling
			{
				{
					TitleLabel tileTitle = new TitleLabel( "TILE", 9 );
					tileTitle .SetSize( 135, 16 );
					this .linearLayoutVerticalLeft .AddChild( tileTitle );
					
					this .tileInputField = new StepperControl( 1.0f );
					this .tileInputField .GetField() .AddValueChanged( this .tileChangedHandler );
					this .tileInputField .SetSize( 50, 18 );
					this .tileInputField .GetField() .SetMinValue( 1.0f );
					this .tileInputField .GetField() .SetMaxValue( 10.0f );
					this .tileInputField .GetField() .SetFormat( "F0" );
					// The stored int is converted to float for the field. tileChangedHandler casts
					// it back, which truncates, so 3.7 becomes 3.
					this .tileInputField .GetField() .SetValue( EditorSettings .Instance() .GetSetting< int >( SettingKey .Value40 ) );
					
					this .linearLayoutVerticalRight .AddChild( this .tileInputField );
				}
			}
			while( false );

			do//aspect
			{
				{
					TitleLabel aspectTitle = new TitleLabel( "ASPECT", 9 );
					aspectTitle .SetSize( 135, 16 );
					this .linearLayoutVerticalLeft .AddChild( aspectTitle );

					// The aspect, offset and tiling rows each place a fixed-height container in
					// the right column, so a toggle and one or two fields share one row. The
					// children position themselves by X offsets relative to this container.
					UiElement aspsectContainer = new UiElement();
					aspsectContainer .Height .Size = 18;
					this .linearLayoutVerticalRight .AddChild( aspsectContainer );

					this .aspectLockToggle = new CheckBoxToggle( ToolCommand .Value29, ToolCommand .Value30, SettingKey .Value42 );
					// A negative X places the lock toggle 70 pixels left of the container's
					// origin, to the left of the input fields.
					this .aspectLockToggle .SetX( -70.0f );
					this .aspectLockToggle .SetY( 2 );
					aspsectContainer .AddChild( this .aspectLockToggle );

					this .aspectInputField = new FloatField();
					this .aspectInputField .GetField() .AddValueChanged( this .aspectChangedHandler );
					this .aspectInputField .SetSize( 50, 18 );
					// Aspect is limited to 0.00001–10000, so it stays positive, and it is shown
					// with four decimals.
					this .aspectInputField .GetField() .SetMinValue( 0.00001f );
					this .aspectInputField .GetField() .SetMaxValue( 10000.0f );
					this .aspectInputField .GetField() .SetFormat( "F4");
					aspsectContainer .AddChild( this .aspectInputField );
				}
			}
			while( false );

			do//offset
			{
				{
					TitleLabel offsetTitle = new TitleLabel( "OFFSET", 9 );
					offsetTitle .SetSize( 135, 16 );
					this .linearLayoutVerticalLeft .AddChild( offsetTitle );

					UiElement offsetHolder = new UiElement();
					offsetHolder .Height .Size = 18;
					this .linearLayoutVerticalRight .AddChild( offsetHolder );

					this .offsetLockToggle = new CheckBoxToggle( ToolCommand .Value29, ToolCommand .Value30, SettingKey .Value45 );
					this .offsetLockToggle .SetX( -70.0f );
					this .offsetLockToggle .SetY( 2 );
					offsetHolder .AddChild( this .offsetLockToggle );

					this .offsetXInputField = new FloatField();
					this .offsetXInputField .GetField() .AddValueChanged( this .offsetXChangedHandler );
					this .offsetXInputField .SetSize( 50, 18 );
					// Offset X sits 52 pixels left of offset Y, which stays at the container
					// origin; with 50-pixel fields that leaves a 2-pixel gap. The tiling row uses
					// the same arrangement.
					this .offsetXInputField .SetX( -52.0f );
					this .offsetXInputField .GetField() .SetFormat( "F4");
					offsetHolder .AddChild( this .offsetXInputField );

					this .offsetYInputField = new FloatField();
					this .offsetYInputField .GetField() .AddValueChanged( this .offsetYChangedHandler );
					this .offsetYInputField .SetSize( 50, 18 );
					this .offsetYInputField .GetField() .SetFormat( "F4");
					offsetHolder .AddChild( this .offsetYInputField );
				}
			}
			while( false );
			
			do//tiling
			{
				{
					TitleLabel Title = new TitleLabel( "TILING", 9 );
					Title .SetSize( 135, 16 );
					this .linearLayoutVerticalLeft .AddChild( Title );
					
					UiElement container = new UiElement();
					container .Height .Size = 18;
					this .linearLayoutVerticalRight .AddChild( container );
					
					this .tilingLockToggle = new CheckBoxToggle( ToolCommand .Value29, ToolCommand .Value30, SettingKey .Value48 );
					this .tilingLockToggle .SetX( -70.0f );
					this .tilingLockToggle .SetY( 2 );
					container .AddChild( this .tilingLockToggle );
					
					this .tilingXInputField = new FloatField();
					this .tilingXInputField .GetField() .AddValueChanged( this .tilingXChangedHandler );
					this .tilingXInputField .SetSize( 50, 18 );
					this .tilingXInputField .SetX( -52.0f );
					this .tilingXInputField .GetField() .SetFormat( "F4" );
					container .AddChild( this .tilingXInputField );
					
					this .tilingYInputField = new FloatField();
					this .tilingYInputField .GetField() .AddValueChanged( this .tilingYChangedHandler );
					this .tilingYInputField .SetSize( 50, 18 );
					this .tilingYInputField .GetField() .SetFormat( "F4" );
					container .AddChild( this .tilingYInputField );
				}
			}
			while( false );
			
			// Runs after every toggle and field exists, because UpdateEnabledState reads the
			// toggles and sets the fields.
			this .UpdateEnabledState();
		}

		/// <summary>
		/// Releases children through the base class, then clears the two column references.
		/// </summary>
		public override void Release()
		{
			base .Release();

			this .linearLayoutVerticalLeft = null;
			this .linearLayoutVerticalRight = null;
		}

		/// <summary>
		/// Reloads every control from EditorSettings: the slider as a percent from a float, the
		/// tile count from an int, each toggle from a bool and each input from its float key.
		/// </summary>
		public void SyncFromSettings()
		{
			this .alphaSlider .SetPercent( EditorSettings .Instance() .GetSetting< float >( SettingKey .Value39 ) );

			this .tileInputField .GetField() .SetValue( ( float )EditorSettings .Instance() .GetSetting< int >( SettingKey .Value40 ) );
			
			this .aspectLockToggle .SetChecked( EditorSettings .Instance() .GetSetting< bool >( SettingKey .Value42 ) );
			this .aspectInputField .GetField() .SetValue( EditorSettings .Instance() .GetSetting< float >( SettingKey .Value41 ) );

			this .offsetLockToggle .SetChecked( EditorSettings .Instance() .GetSetting< bool >( SettingKey .Value45 ) );
			this .offsetXInputField .GetField() .SetValue( EditorSettings .Instance() .GetSetting< float >( SettingKey .Value43 ) );
			this .offsetYInputField .GetField() .SetValue( EditorSettings .Instance() .GetSetting< float >( SettingKey .Value44 ) );
			
			this .tilingLockToggle .SetChecked( EditorSettings .Instance() .GetSetting< bool >( SettingKey .Value48 ) );
			this .tilingXInputField .GetField() .SetValue( EditorSettings .Instance() .GetSetting< float >( SettingKey .Value46 ) );
			this .tilingYInputField .GetField() .SetValue( EditorSettings .Instance() .GetSetting< float >( SettingKey .Value47 ) );
		}

		/// <summary>
		/// A checked toggle makes its linked fields editable and an unchecked one disables them.
		/// Offset and tiling each drive both their X and Y fields from one toggle.
		/// </summary>
		protected override void UpdateEnabledState()
		{
			base .UpdateEnabledState();
			
			this .aspectInputField .SetEnabled( this .aspectLockToggle .IsChecked() );
			this .offsetXInputField .SetEnabled( this .offsetLockToggle .IsChecked() );
			this .offsetYInputField .SetEnabled( this .offsetLockToggle .IsChecked() );
			this .tilingXInputField .SetEnabled( this .tilingLockToggle .IsChecked() );
			this .tilingYInputField .SetEnabled( this .tilingLockToggle .IsChecked() );
		}
		
		protected override void RefreshLayout()
		{
			base .RefreshLayout();

			// The right column sits 7 pixels from the right edge; for example, width 200 and
			// column width 40 give X 153.
			this .linearLayoutVerticalRight .SetX( this .Width .Actual - this .linearLayoutVerticalRight .Width .Actual - 7 );
			
			// Each layout pass rewrites the aspect, offset and tiling fields from their settings.
			// The slider, tile count and toggles are not refreshed here.
			this .aspectInputField .GetField() .SetValue( EditorSettings .Instance() .GetSetting< float >( SettingKey .Value41 ) );
			this .offsetXInputField .GetField() .SetValue( EditorSettings .Instance() .GetSetting< float >( SettingKey .Value43 ) );
			this .offsetYInputField .GetField() .SetValue( EditorSettings .Instance() .GetSetting< float >( SettingKey .Value44 ) );
			this .tilingXInputField .GetField() .SetValue( EditorSettings .Instance() .GetSetting< float >( SettingKey .Value46 ) );
			this .tilingYInputField .GetField() .SetValue( EditorSettings .Instance() .GetSetting< float >( SettingKey .Value47 ) );
		}

		/// <summary>
		/// The sender is the inner field returned by GetField, so it is cast to FloatField2;
		/// attaching this handler to another kind of control would throw InvalidCastException.
		/// </summary>
		private void tileChangedHandler( UiElement sender )
		{
			EditorSettings .Instance() .SetSetting<int>( SettingKey .Value40, ( int )( ( FloatField2 )sender ) .GetValue() );
		}
		
		/// <summary>
		/// This and the four handlers below each map one field to one float setting key: aspect,
		/// offset X, offset Y, tiling X and tiling Y.
		/// </summary>
		private void aspectChangedHandler( UiElement sender )
		{
			EditorSettings .Instance() .SetSetting< float >( SettingKey .Value41, ( float )( ( FloatField2 )sender ) .GetValue() );
		}
		
		private void offsetXChangedHandler( UiElement sender )
		{
			EditorSettings .Instance() .SetSetting< float >( SettingKey .Value43, ( float )( ( FloatField2 )sender ) .GetValue() );
		}
		
		private void offsetYChangedHandler( UiElement sender )
		{
			EditorSettings .Instance() .SetSetting< float >( SettingKey .Value44, ( float )( ( FloatField2 )sender ) .GetValue() );
		}
		
		private void tilingXChangedHandler( UiElement sender )
		{
			EditorSettings .Instance() .SetSetting< float >( SettingKey .Value46, ( float )( ( FloatField2 )sender ) .GetValue() );
		}
		
		private void tilingYChangedHandler( UiElement sender )
		{
			EditorSettings .Instance() .SetSetting< float >( SettingKey .Value47, ( float )( ( FloatField2 )sender ) .GetValue() );
		}


	}
}
