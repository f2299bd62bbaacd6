/*
 * Tabbed container with a row of icon buttons along the top and one view below it. The chosen tab
 * is read from setting Value19 at construction and saved back when a switch finishes. A click sets
 * targetTab and restarts tabChangePercent at 0. Each OnLayout then advances it, slides and resizes
 * the highlight between the two buttons, fades an overlay in and out, and swaps the visible view
 * halfway through. It keeps invalidating itself until the change is committed.
 */
using System.Collections.Generic;
using UnityEngine;
using UvEditing;

namespace App.Widgets
{
	public class TabPanel:Core.UiElement
	{
		private Panel backgroundImage;
		private Panel backgroundActiveImage;
		private Panel backgroundLine;
		private Panel fadeImage;
		private List<IconButton>tabButtons;
		private Core.UiElement[] tabViews;
		/// <summary>
		/// currentTab is the settled tab; targetTab differs from it only while a switch animates.
		/// </summary>
		private int currentTab=0;
		private int targetTab=0;
		/// <summary>
		/// Runs from 0 to 1 during a switch; 1 means idle.
		/// </summary>
		private float tabChangePercent=1;

		public TabPanel(Core.ToolCommand[] pButtons,Core.UiElement[] pViews):base(){
			tabViews=pViews;
			backgroundImage=new Panel(Core.ToolCommand.Value18);
			AddChild(backgroundImage);
			backgroundLine=new Panel(Core.ToolCommand.Value21);
			backgroundLine.Height.Size=5;
			backgroundLine.SetY(31);
			AddChild(backgroundLine);
			backgroundActiveImage=new Panel(Core.ToolCommand.Value21);
			backgroundActiveImage.Height.Size=31;
			backgroundActiveImage.Width.Size=30;
			AddChild(backgroundActiveImage);

			tabChangePercent=1;
			currentTab=targetTab=Core.EditorSettings.Instance().GetSetting<int>(Core.SettingKey.Value19);

			// Only the first three views are added, so pViews needs at least three entries, and
			// the stored tab index must be valid for both the views and the buttons.
			for(int i=0;i<3;i++){
				pViews[i].Visible=i==currentTab;
				AddChild(pViews[i]);
			}

			float currentViewWidth=0;
			tabButtons=new List<IconButton>();
			for(int i=0;i<pButtons.Length;i++){
				IconButton button=new IconButton(pButtons[i],Core.ToolCommand.Value136,Core.ToolCommand.Value136);
				button.AddClickHandler(new Core.ButtonClickHandler(tabButtonClickHandler));
				button.SetX(currentViewWidth);
				// Disabled buttons keep full alpha, because the active tab's button is kept
				// disabled to block re-clicks.
				button.DisabledAlpha=1;
				tabButtons.Add(button);
				AddChild(button);
				currentViewWidth+=button.Width.Size;
			}
			tabButtons[currentTab].Enabled=false;
			backgroundLine.Width.Size=currentViewWidth;	

			fadeImage=new Panel(Core.ToolCommand.Value18);
			fadeImage.SetY(36);
			AddChild(fadeImage);
		}
		override public void Release(){
			for(int i=0;i<tabViews.Length;i++)tabViews[i].Destroy();
			backgroundActiveImage=null;
			tabButtons=null;
			tabViews=null;
		}
		override protected void OnLayout(ElementBounds pPrevBoundSize,ElementBounds pCurrBoundSize){
			base.OnLayout(pPrevBoundSize,pCurrBoundSize);
			backgroundImage.Width.Size=Width.Actual;
			backgroundImage.Height.Size=Height.Actual;

			// The view swaps halfway through, while the overlay is most opaque.
			int li=Mathf.RoundToInt(tabChangePercent<0.5f?currentTab:targetTab);
			tabViews[li].SetY(36);
			tabViews[li].Width.Size=Width.Actual;
			tabViews[li].Height.Size=Height.Actual-36;

			for(int i=0;i<tabViews.Length;i++){
				tabViews[i].Visible=i==li;
			}

			fadeImage.Width.Size=Width.Actual;
			fadeImage.Height.Size=Height.Actual-36;
			fadeImage.Visible=tabChangePercent<1;
			// Alpha rises to 1 at the midpoint and falls back; for example, percent 0.25 gives
			// 1-2*0.25 = 0.5.
			fadeImage.Alpha=Mathf.Clamp01(1-2*Mathf.Abs(tabChangePercent-0.5f));

			// The highlight slides between the summed widths of the buttons before each tab; for
			// example, 30 pixel buttons switching from tab 0 to tab 2 slide from 0 to 60.
			float cc=0;
			for(int i=0;i<currentTab;i++)cc+=tabButtons[i].Width.Size;
			float ce=0;
			for(int i=0;i<targetTab;i++)ce+=tabButtons[i].Width.Size;
			backgroundActiveImage.SetX(Easing.EaseInOutCubic(cc,ce,tabChangePercent));
			backgroundActiveImage.Width.Size=Easing.EaseInOutCubic(tabButtons[currentTab].Width.Size,tabButtons[targetTab].Width.Size,tabChangePercent);

			if(tabChangePercent<1){
				// Advances 2 per second of delta time, so a switch takes about half a second.
				// Invalidate keeps requesting layouts until the switch ends.
				tabChangePercent+=2*Core.DeltaTimer.GetDeltaTime();
				Invalidate();
			}else{
				if(currentTab!=targetTab){
					tabChangePercent=1;
					currentTab=targetTab;
					Core.EditorSettings.Instance().SetSetting<int>(Core.SettingKey.Value19,currentTab);
					Invalidate();
				}

			}
		}
		private void tabButtonClickHandler(Core.UiElement sender){
			// Re-enables the previous tab's button before the clicked one is disabled.
			tabButtons[currentTab].Enabled=true;
			// A change still running leaves its target's button disabled, so it is enabled too.
			tabButtons[targetTab].Enabled=true;
			IconButton button=(IconButton)sender;
			button.Enabled=false;
			// IndexOf maps the sender back to its tab number.
			targetTab=tabButtons.IndexOf(button);
			tabChangePercent=0;
		}
	}
}
