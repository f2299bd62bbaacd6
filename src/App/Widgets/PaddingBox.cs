/*
 * Empty element that only occupies a fixed width and height, used for spacing.
 */
using UnityEngine;
using UvEditing;

namespace App.Widgets
{
	public class PaddingBox:Core.UiElement
	{
		public PaddingBox(float pWidth,float pHeight):base(){
			this.SetSize(pWidth,pHeight);
		}
		
	}
}
