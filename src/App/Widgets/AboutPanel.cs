/*
 * Builds a strip of four icon buttons, separated by padding spacers, that open external pages or a
 * mail link through Unity's Application.OpenURL. Each button's Y is computed from the button above
 * it. The panel's height is then derived from the last button, so the whole stack fits.
 */
using UnityEngine;
using Core;

namespace App.Widgets
{
	public class AboutPanel : LinearLayout
	{
		public AboutPanel() : base ( false, false, 4, false, true )
		{
			// The containerHeader variable is reused for each of the four spacers; each instance
			// is already added to the layout before the variable is reassigned, so earlier spacers
			// stay in place.
			PaddingBox containerHeader = new PaddingBox( 10, 7 );
			this .AddChild( containerHeader );
			
			IconButton versionButton = new IconButton( ToolCommand .Value4, ToolCommand .Value23, ToolCommand .Value24);
			versionButton .SetTooltip( "GO TO THE PLUGIN PAGE AT THE ASSET STORE" );
			versionButton .SetY( 4 );
			versionButton .AddClickHandler( this .versionButtonHandler );
			this .AddChild( versionButton );
			
			containerHeader = new PaddingBox( 10, 7 );
			this .AddChild( containerHeader );
			
			IconButton siteButton = new IconButton( ToolCommand .Value2, ToolCommand .Value23, ToolCommand .Value24);
			siteButton .SetTooltip( "GO TO THE PLUGIN WEBSITE" );
			siteButton .SetY( versionButton .GetY() + versionButton .Height .Size + 4 );
			siteButton .AddClickHandler( this .siteButtonHandler );
			this .AddChild( siteButton );
			
			IconButton emailButton = new IconButton( ToolCommand .Value1, ToolCommand .Value23, ToolCommand .Value24);
			emailButton .SetTooltip( "SEND AN EMAIL TO THE DEVELOPER" );
			emailButton .SetY( siteButton .GetY() + siteButton .Height .Size + 2 );
			emailButton .AddClickHandler( this .emailButtonHandler );
			this .AddChild( emailButton );
			
			containerHeader = new PaddingBox( 10, 7 );
			this .AddChild( containerHeader );
			
			IconButton copyrightButton = new IconButton( ToolCommand .Value0, ToolCommand .Value23, ToolCommand .Value24);
			copyrightButton .SetTooltip( "GO TO THE DEVELOPER'S PROFILE AT THE ASSET STORE" );
			copyrightButton .SetY( emailButton .GetY() + emailButton .Height .Size + 6 );
			copyrightButton .AddClickHandler( this .copyrightButtonHandler );
			this .AddChild( copyrightButton );
			
			containerHeader = new PaddingBox( 10, 7 );
			this .AddChild( containerHeader );

			this .Width .Alignment = UiElement .ElementAlignment .Fill;
			this .Height .Size = copyrightButton .GetY() + copyrightButton .Height .Size + 4;
		}

		private void versionButtonHandler( UiElement sender )
		{
			UnityEngine .Application .OpenURL( "https://assetstore.example/content/uv-editor-plugin" );
		}
		
		private void siteButtonHandler( UiElement sender )
		{
			UnityEngine .Application .OpenURL( "http://www.vendor.example/" );
		}
		
		private void emailButtonHandler( UiElement sender )
		{
			// A mailto link is handed to the system's default mail client rather than to a
			// browser.
			UnityEngine .Application .OpenURL( "mailto:support@vendor.example" );
		}
		
		private void copyrightButtonHandler( UiElement sender )
		{
			UnityEngine .Application .OpenURL( "https://assetstore.example/publisher/vendor" );
		}
	}
}
