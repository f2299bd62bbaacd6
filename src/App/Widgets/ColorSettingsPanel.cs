/*
 * Builds a settings panel of twelve labelled color pickers, one per editor setting key, in two
 * vertical columns: labels on the left and color fields on the right, with rows matched by the
 * order children are added. Each field is bound to its setting key at construction.
 * SyncColorsFromSettings reloads all twelve from stored hex strings. Both a field change and a
 * sync ask the command runner to repaint, so new colors show at once. RefreshLayout keeps the
 * right column pinned to the panel's right edge as the width changes.
 */
using UnityEngine;
using Core;
using UvEditing;

namespace App.Widgets
{
	public class ColorSettingsPanel : UiElement
	{
		/// <summary>
		/// The left column holds only the row titles. Its children must be added in the same order
		/// as the right column's fields, or labels and colors stop lining up.
		/// </summary>
		private LinearLayout linearLayoutVerticalLeft;
		/// <summary>
		/// The right column holds the color fields. Its X is not fixed here; RefreshLayout
		/// recomputes it from the panel's actual width.
		/// </summary>
		private LinearLayout linearLayoutVerticalRight;
		
		/// <summary>
		/// The twelve fields are kept so SyncColorsFromSettings can push stored values back into
		/// them; the column layouts hold them as children.
		/// </summary>
		private ColorField vertexColorView;
		private ColorField edgeColorView;
		private ColorField polygonColorView;
		
		private ColorField selectedVertexColorView;
		private ColorField selectedEdgeColorView;
		private ColorField selectedPolygonColorView;
		
		private ColorField freezeVertexColorView;
		private ColorField freezeEdgeColorView;
		private ColorField freezePolygonColorView;
		
		private ColorField weldableColorView;
		private ColorField seamColorView;
		private ColorField selectingColorView;
		
		public ColorSettingsPanel()
		{
			// Fixed height that holds all twelve rows; adding or removing a row means changing
			// this value by hand.
			this .Height .Size = 249;

			// The left column starts 7 pixels in and 11 pixels down; the right column starts at Y
			// 6, so the two columns are offset vertically by 5 pixels.
			this .linearLayoutVerticalLeft = new LinearLayout( false, false, 4 );
			this .linearLayoutVerticalLeft .SetX( 7 );
			this .linearLayoutVerticalLeft .SetY( 11 );
			this .AddChild( this .linearLayoutVerticalLeft );
			
			this .linearLayoutVerticalRight = new LinearLayout( false, false, 4 );
			this .linearLayoutVerticalRight .Width .Size = 40;
			this .linearLayoutVerticalRight .SetY( 6 );
			this .AddChild( this .linearLayoutVerticalRight );
			
			// Each do/while(false) block runs exactly once. It only gives each row its own scope,
			// so local names such as vertexTitle can be declared again in later blocks.
			do//vertex
			{
				TitleLabel vertexTitle = new TitleLabel( "VERTEX", 9 );
				vertexTitle .SetSize( 135, 16 );
				// Padding is set only on this first title; the other rows set none.
				vertexTitle .SetPadding( 0, 12 );
				this .linearLayoutVerticalLeft .AddChild( vertexTitle );
					
				// Each ColorField is constructed with the setting key it edits, which is the same
				// key SyncColorsFromSettings reads back. The key must match in both places for
				// every row.
				this .vertexColorView = new ColorField( SettingKey .Value60 );
				this .vertexColorView .AddValueChanged( this .uvColorChangedHandler );
				this .vertexColorView .SetSize( 50, 16 );
				this .linearLayoutVerticalRight .AddChild( this .vertexColorView );
			}
			while( false );
			
			do//edge
			{
				TitleLabel edgeTitle = new TitleLabel( "EDGE", 9 );
				edgeTitle .SetSize( 135, 16 );
				this .linearLayoutVerticalLeft .AddChild( edgeTitle );
					
				this .edgeColorView = new ColorField( SettingKey .Value61 );
				this .edgeColorView .AddValueChanged( this .uvColorChangedHandler );
				this .edgeColorView .SetSize( 50, 16 );
				this .linearLayoutVerticalRight .AddChild( this .edgeColorView );
			}
			while( false );

			do//polygon
			{
				TitleLabel polygonTitle = new TitleLabel( "POLYGON", 9 );
				polygonTitle .SetSize( 135, 16 );
				this .linearLayoutVerticalLeft .AddChild( polygonTitle );
					
				this .polygonColorView = new ColorField( SettingKey .Value62 );
				this .polygonColorView .AddValueChanged( this .uvColorChangedHandler );
				this .polygonColorView .SetSize( 50, 16 );
				this .linearLayoutVerticalRight .AddChild( this .polygonColorView );
			}
			while( false );

			do//selected vertex
			{
				TitleLabel vertexTitle = new TitleLabel( "SELECTED VERTEX", 9 );
				vertexTitle .SetSize( 135, 16 );
				this .linearLayoutVerticalLeft .AddChild( vertexTitle );
					
				this .selectedVertexColorView = new ColorField( SettingKey .Value64 );
				this .selectedVertexColorView .AddValueChanged( this .uvColorChangedHandler );
				this .selectedVertexColorView .SetSize( 50, 16 );
				this .linearLayoutVerticalRight .AddChild( this .selectedVertexColorView );
			}
			while( false );
			
			do//selected edge
			{
				TitleLabel edgeTitle = new TitleLabel( "SELECTED EDGE", 9 );
				edgeTitle .SetSize( 135, 16 );
				this .linearLayoutVerticalLeft .AddChild( edgeTitle );
					
				this .selectedEdgeColorView = new ColorField( SettingKey .Value65 );
				this .selectedEdgeColorView .AddValueChanged( this .uvColorChangedHandler );
				this .selectedEdgeColorView .SetSize( 50, 16 );
				this .linearLayoutVerticalRight .AddChild( this .selectedEdgeColorView );
			}
			while( false );

			do//selected polygon
			{
				TitleLabel polygonTitle = new TitleLabel( "SELECTED POLYGON", 9 );
				polygonTitle .SetSize( 135, 16 );
				this .linearLayoutVerticalLeft .AddChild( polygonTitle );
					
				this .selectedPolygonColorView = new ColorField( SettingKey .Value66 );
				this .selectedPolygonColorView .AddValueChanged( this .uvColorChangedHandler );
				this .selectedPolygonColorView .SetSize( 50, 16 );
				this .linearLayoutVerticalRight .AddChild( this .selectedPolygonColorView );
			}
			while( false );

			do//frozen vertex
			{
				TitleLabel vertexTitle = new TitleLabel( "FROZEN VERTEX", 9 );
				vertexTitle .SetSize( 135, 16 );
				this .linearLayoutVerticalLeft .AddChild( vertexTitle );
					
				this .freezeVertexColorView = new ColorField( SettingKey .Value68 );
				this .freezeVertexColorView .AddValueChanged( this .uvColorChangedHandler );
				this .freezeVertexColorView .SetSize( 50, 16 );
				this .linearLayoutVerticalRight .AddChild( this .freezeVertexColorView );
			}
			while( false );
			
			do//frozen edge
			{
				TitleLabel edgeTitle = new TitleLabel( "FROZEN EDGE", 9 );
				edgeTitle .SetSize( 135, 16 );
				this .linearLayoutVerticalLeft .AddChild( edgeTitle );
					
				this .freezeEdgeColorView = new ColorField( SettingKey .Value69 );
				this .freezeEdgeColorView .AddValueChanged( this .uvColorChangedHandler );
				this .freezeEdgeColorView .SetSize( 50, 16 );
				this .linearLayoutVerticalRight .AddChild( this .freezeEdgeColorView );
			}
			while( false );

			do//frozen polygon
			{
				TitleLabel polygonTitle = new TitleLabel( "FROZEN POLYGON", 9 );
				polygonTitle .SetSize( 135, 16 );
				this .linearLayoutVerticalLeft .AddChild( polygonTitle );
					
				this .freezePolygonColorView = new ColorField( SettingKey .Value70 );
				this .freezePolygonColorView .AddValueChanged( this .uvColorChangedHandler );
				this .freezePolygonColorView .SetSize( 50, 16 );
				this .linearLayoutVerticalRight .AddChild( this .freezePolygonColorView );
			}
			while( false );

			// This row sits between the frozen rows and the weldable row. The on-screen order
			// therefore differs from the order of the field declarations and of
			// SyncColorsFromSettings; only the order of the AddChild calls decides the layout.
			do//selecting color
			{
				TitleLabel polygonTitle = new TitleLabel( "SELECTING COLOR", 9 );
				polygonTitle .SetSize( 135, 16 );
				this .linearLayoutVerticalLeft .AddChild( polygonTitle );
					
				this .selectingColorView = new ColorField( SettingKey .Value67 );
				this .selectingColorView .AddValueChanged( this .uvColorChangedHandler );
				this .selectingColorView .SetSize( 50, 16 );
				this .linearLayoutVerticalRight .AddChild( this .selectingColorView );
			}
			while( false );
			
			do//weldable
			{
				TitleLabel weldableTitle = new TitleLabel( "WELDABLE", 9 );
				weldableTitle .SetSize( 135, 16 );
				this .linearLayoutVerticalLeft .AddChild( weldableTitle );
					
				this .weldableColorView = new ColorField( SettingKey .Value72 );
				this .weldableColorView .AddValueChanged( this .uvColorChangedHandler );
				this .weldableColorView .SetSize( 50, 16 );
				this .linearLayoutVerticalRight .AddChild( this .weldableColorView );
			}
			while( false );
			
			do//seam
			{
				TitleLabel seamTitle = new TitleLabel( "SEAM", 9 );
				seamTitle .SetSize( 135, 16 );
				this .linearLayoutVerticalLeft .AddChild( seamTitle );
					
				this .seamColorView = new ColorField( SettingKey .Value63 );
				this .seamColorView .AddValueChanged( this .uvColorChangedHandler );
				this .seamColorView .SetSize( 50, 16 );
				this .linearLayoutVerticalRight .AddChild( this .seamColorView );
			}
			while( false );
		}
		
		/// <summary>
		/// Releases children through the base class, then drops the two column references.
		/// </summary>
		public override void Release()
		{
			base .Release();

			this .linearLayoutVerticalLeft = null;
			this .linearLayoutVerticalRight = null;
		}

		/// <summary>
		/// Reads each key from the shared EditorSettings instance as a string, parses it with
		/// ColorUtility.FromHex and pushes the color into the matching field. The order of these
		/// twelve calls does not matter, since each touches only its own field.
		/// </summary>
		public void SyncColorsFromSettings()
		{
			this .vertexColorView .SetColor( Core .ColorUtility .FromHex( EditorSettings .Instance() .GetSetting< string >( SettingKey .Value60 ) ) );
			this .edgeColorView .SetColor( Core .ColorUtility .FromHex( EditorSettings .Instance() .GetSetting< string >( SettingKey .Value61 ) ) );
			this .polygonColorView .SetColor( Core .ColorUtility .FromHex( EditorSettings .Instance() .GetSetting< string >( SettingKey .Value62 ) ) );
			this .selectedVertexColorView .SetColor( Core .ColorUtility .FromHex( EditorSettings .Instance() .GetSetting< string >( SettingKey .Value64 ) ) );
			this .selectedEdgeColorView .SetColor( Core .ColorUtility .FromHex( EditorSettings .Instance() .GetSetting< string >( SettingKey .Value65 ) ) );
			this .selectedPolygonColorView .SetColor( Core .ColorUtility .FromHex( EditorSettings .Instance() .GetSetting< string >( SettingKey .Value66 ) ) );
			this .freezeVertexColorView .SetColor( Core .ColorUtility .FromHex( EditorSettings .Instance() .GetSetting< string >( SettingKey .Value68 ) ) );
			this .freezeEdgeColorView .SetColor( Core .ColorUtility .FromHex( EditorSettings .Instance() .GetSetting< string >( SettingKey .Value69 ) ) );
			this .freezePolygonColorView .SetColor( Core .ColorUtility .FromHex( EditorSettings .Instance() .GetSetting< string >( SettingKey .Value70 ) ) );
			this .weldableColorView .SetColor( Core .ColorUtility .FromHex( EditorSettings .Instance() .GetSetting< string >( SettingKey .Value72 ) ) );
			this .seamColorView .SetColor( Core .ColorUtility .FromHex( EditorSettings .Instance() .GetSetting< string >( SettingKey .Value63 ) ) );
			this .selectingColorView .SetColor( Core .ColorUtility .FromHex( EditorSettings .Instance() .GetSetting< string >( SettingKey .Value67 ) ) );

			// A single repaint after all twelve colors are set, rather than one per field.
			CommandRunner .Instance() .Repaint();
		}

		protected override void RefreshLayout()
		{
			base .RefreshLayout();

			// Pins the right column 7 pixels from the right edge, matching the left column's
			// 7-pixel inset. For a panel 220 wide and a column 40 wide, X = 220 - 40 - 7 = 173.
			this .linearLayoutVerticalRight .SetX( this .Width .Actual - this .linearLayoutVerticalRight .Width .Actual - 7 );
		}

		/// <summary>
		/// Shared by all twelve fields. It ignores the sender and only triggers a repaint, so the
		/// edited color shows immediately.
		/// </summary>
		private void uvColorChangedHandler( UiElement sender )
		{
			CommandRunner .Instance() .Repaint();
		}


	}
}
