using Core;

namespace App.Widgets
{
	/// <summary>
	/// Tool dialog under a title bar. Building one opens it on the root, in place of any open one;
	/// Close removes it.
	/// </summary>
	public class DialogWindow:UiElement
	{
		public static DialogWindow Current;

		public UiElement ContentPanel{get;private set;}

		public DialogWindow(ToolCommand pTitle,int pWidth,int pHeight):base(){
			if(Current!=null)Current.Close();
			SetSize(pWidth,pHeight);
			Panel title=new Panel(pTitle);
			AddChild(title);
			ContentPanel=new UiElement();
			ContentPanel.SetY(title.Height.Size);
			ContentPanel.SetSize(pWidth,pHeight-title.Height.Size);
			AddChild(ContentPanel);
			Current=this;
			if(Root!=null)Root.AddChild(this);
			Invalidate();
		}
		public void Close(){
			if(Current==this)Current=null;
			Destroy();
			Invalidate();
		}
	}
}
