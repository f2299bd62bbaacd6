/*
 * Toolbar of six alignment buttons, each calling CommandRunner.Align with its own DisplayMode
 * value. The horizontal layout holds left, a column of top and bottom, right, a divider, then a
 * column of two more buttons, so child order alone fixes their positions. The only state is the
 * button and column references, cleared in Release.
 */
using UnityEditor;
using UnityEngine;
using Core;
using UvEditing;
using App.Widgets;

namespace MeshEditor.Dialogs
{
	public class AlignToolbar : LinearLayout
	{
		private IconButton topButton;
		private IconButton horizontalButton;
		private IconButton verticalButton;

		private IconButton leftButton;
		private IconButton rightButton;
		private IconButton bottomButton;

		LinearLayout linearLayoutVertical1;
		LinearLayout linearLayoutVertical2;

		public AlignToolbar() : base ( true, false, 8, true )
		{
			leftButton = new IconButton( ToolCommand .Value7 ); 
			leftButton .SetTooltip( "Align elements to the left edge" );
			leftButton .AddClickHandler( this .alignLeftButtonHandler );
			// Left and right sit at Y 24, while the stacked columns start at Y 4, so these single
			// buttons sit lower than the top of each column.
			leftButton .SetY( 24 );
			this .AddChild( leftButton );

			// The column is created here but added to the toolbar only after its buttons, between
			// the left and right buttons. AddChild order, not creation order, sets where it
			// appears.
			linearLayoutVertical1 = new LinearLayout( false, false, 8 ); 
			linearLayoutVertical1 .SetY( 4 );

			topButton = new IconButton( ToolCommand .Value10 );
			topButton .SetTooltip( "Align elements to the top edge" );
			topButton .AddClickHandler( this .alignTopButtonHandler );
			linearLayoutVertical1 .AddChild( topButton );
			
			bottomButton = new IconButton( ToolCommand .Value5 );
			bottomButton .SetTooltip( "Align elements to the bottom edge" );
			bottomButton .AddClickHandler( this .alignBottomButtonHandler );
			linearLayoutVertical1 .AddChild( bottomButton );
			
			this .AddChild( linearLayoutVertical1 );

			rightButton = new IconButton( ToolCommand .Value8 );
			rightButton .SetTooltip( "Align elements to the right edge" );
			rightButton .AddClickHandler( this .alignRightButtonHandler );
			rightButton .SetY( 24 );
			this .AddChild( rightButton );
		
			// The divider separates the first group of buttons from the column of horizontalButton
			// and verticalButton.
			Panel devideLine = new Panel( ToolCommand .Value35 );
			devideLine .Height .Size = 80;
			this .AddChild( devideLine );
			
			linearLayoutVertical2 = new LinearLayout( false, false, 8 );
			linearLayoutVertical2 .SetY( 4 );
			
			horizontalButton = new IconButton( ToolCommand .Value6 ); 
			horizontalButton .SetTooltip( "Align elements vertically" );
			horizontalButton .AddClickHandler( this .alignHorizontalButtonHandler );
			linearLayoutVertical2 .AddChild( horizontalButton );
			
			verticalButton = new IconButton( ToolCommand .Value11);
			verticalButton .SetTooltip( "Align elements horizontally" );
			verticalButton .AddClickHandler( this .alignVerticalButtonHandler );
			linearLayoutVertical2 .AddChild( verticalButton );

			this .AddChild( linearLayoutVertical2 );
		}
		
		public override void Release()
		{
			base .Release();
			
			this .topButton = null;
			this .horizontalButton = null;
			this .verticalButton = null;
			
			this .leftButton = null;
			this .rightButton = null;
			this .bottomButton = null;

			this .linearLayoutVertical1 = null;
			this .linearLayoutVertical2 = null;
		}
		
		protected override void RefreshLayout()
		{
			base .RefreshLayout();
		}
		
		/// <summary>
		/// Mapping from button to mode: top uses Value0, right Value1, bottom Value2, left Value3,
		/// verticalButton Value4 and horizontalButton Value5. Changing a value changes which
		/// alignment that button performs.
		/// </summary>
		private void alignTopButtonHandler( UiElement sender )
		{
			CommandRunner .Instance() .Align( DisplayMode.Value0 );
		}
		
		private void alignHorizontalButtonHandler( UiElement sender )
		{
			CommandRunner .Instance() .Align( DisplayMode.Value5 );
		}
		
		private void alignLeftButtonHandler( UiElement sender )
		{
			CommandRunner .Instance() .Align( DisplayMode.Value3 );
		}
		
		private void alignRightButtonHandler( UiElement sender )
		{
			CommandRunner .Instance() .Align( DisplayMode.Value1 );
		}
		
		private void alignBottomButtonHandler( UiElement sender )
		{
			CommandRunner .Instance() .Align( DisplayMode.Value2 );
		}
		
		private void alignVerticalButtonHandler( UiElement sender )
		{
			CommandRunner .Instance() .Align( DisplayMode.Value4 );
		}
	}
}
