using System.Collections.Generic;
using UnityEngine;
using UnityEditor;

namespace Core
{
	/// <summary>
	/// Base of every panel, widget and dialog. Each element sits at a position in its parent's
	/// space; each axis holds a requested size, an actual size and an alignment. Update runs one
	/// GUI event through the tree: layout (a size pass, OnLayout, then a position pass,
	/// RefreshLayout), input, shortcuts, tooltips and drawing.
	/// </summary>
	public class UiElement
	{
		/// <summary>
		/// Fixed takes the requested size, Fill the parent's actual size, Stretch the requested
		/// size or more if the children reach further.
		/// </summary>
		public enum ElementAlignment { Fixed, Fill, Stretch }

		public class ElementBounds
		{
			public float Width;
			public float Height;
		}

		public class Dimension
		{
			public float Size;
			public float Actual;
			public ElementAlignment Alignment;
		}

		public static ToolHost EventState;
		public static UiElement Root;
		public static int DockState;
		public static float Margin;

		private static int createdCount;
		private static KeyCode heldKey;
		private static string shownTooltip;

		private List<UiElement> children = new List<UiElement>();
		private List<KeyShortcut> shortcuts = new List<KeyShortcut>();
		private float x;
		private float y;
		private string tooltip;
		private bool destroyed;
		private bool childrenLaidOut;

		public Dimension Width { get; private set; }
		public Dimension Height { get; private set; }
		public UiElement Parent { get; private set; }
		public bool Visible { get; set; }
		public bool Enabled { get; set; }
		public float Alpha { get; set; }
		public Rect? ClipRect { get; set; }
		public string ControlName { get; protected set; }

		/// <summary>
		/// The status bar text; a null value hides it.
		/// </summary>
		public string Hint {
			get { return EditorSettings.Instance().GetSetting<string>(SettingKey.Value103); }
			set { EditorSettings.Instance().SetSetting<string>(SettingKey.Value103, value); }
		}

		public UiElement()
		{
			Width = new Dimension();
			Height = new Dimension();
			Visible = true;
			Enabled = true;
			Alpha = 1f;
			ControlName = "UiElement" + (createdCount++);
		}

		public static void RestoreViewport(Rect screenRect)
		{
			GL.Viewport(screenRect);
		}

		//===================================
		//  TREE
		//===================================
		public void AddChild(UiElement child)
		{
			if (child.Parent != null) child.Parent.a(child);
			children.Add(child);
			child.Parent = this;
		}

		/// <summary>
		/// Removes a child; an element that is not a child is ignored.
		/// </summary>
		public void a(UiElement child)
		{
			if (children.Remove(child)) child.Parent = null;
		}

		/// <summary>
		/// Whether this element is attached to a parent.
		/// </summary>
		public bool g()
		{
			return Parent != null;
		}

		/// <summary>
		/// Detaches every child.
		/// </summary>
		public void F()
		{
			foreach (UiElement child in children) child.Parent = null;
			children.Clear();
		}

		/// <summary>
		/// Index of a child, or -1.
		/// </summary>
		public int B(UiElement child)
		{
			return children.IndexOf(child);
		}

		/// <summary>
		/// Destroys the children, then releases this element and detaches it. A second call does
		/// nothing.
		/// </summary>
		public void Destroy()
		{
			if (destroyed) return;
			destroyed = true;
			foreach (UiElement child in children.ToArray()) child.Destroy();
			Release();
			if (Parent != null) Parent.a(this);
		}

		public virtual void Release()
		{
			shortcuts.Clear();
		}

		//===================================
		//  POSITION AND SIZE
		//===================================
		public float GetX() { return x; }
		public float GetY() { return y; }
		public void SetX(float value) { x = value; }
		public void SetY(float value) { y = value; }
		public void SetPosition(float newX, float newY) { x = newX; y = newY; }
		public float GetWidth() { return Width.Actual; }
		public float GetHeight() { return Height.Actual; }

		public void SetSize(float width, float height)
		{
			Width.Size = width;
			Height.Size = height;
		}

		/// <summary>
		/// The element's rect in its parent's space.
		/// </summary>
		public Rect GetLocalRect()
		{
			return new Rect(x, y, Width.Actual, Height.Actual);
		}

		public Rect GetScreenRect()
		{
			return GetViewRect(GetLocalRect(), false);
		}

		/// <summary>
		/// The screen rect, cut by every clip rect on the way up when clip is set.
		/// </summary>
		public Rect GetHitRect(bool clip)
		{
			return GetViewRect(GetLocalRect(), clip);
		}

		public bool m()
		{
			return ClipRect.HasValue;
		}

		/// <summary>
		/// Converts a rect given in this element's parent space to the screen.
		/// </summary>
		public Rect ToScreen(Rect local)
		{
			if (Parent == null) return local;
			return Parent.ToViewRect(Parent.GetLocalRect(), ref local);
		}

		public virtual Rect GetViewRect(Rect rect, bool clip)
		{
			Rect r = new Rect(0, 0, rect.width, rect.height);
			return ConvertRect(rect, ref r, clip);
		}

		public virtual Rect ToViewRect(Rect parentRect, ref Rect rect)
		{
			return ConvertRect(parentRect, ref rect, false);
		}

		/// <summary>
		/// Moves a rect given inside this element (whose own rect is parentRect) into the parent's
		/// space, clips it to ClipRect when clip is set, and hands it up to the root.
		/// </summary>
		public virtual Rect ConvertRect(Rect parentRect, ref Rect rect, bool clip)
		{
			rect.x += parentRect.x;
			rect.y += parentRect.y;
			if (clip && ClipRect.HasValue) {
				Rect c = ClipRect.Value;
				float xMax = Mathf.Min(rect.x + rect.width, c.x + c.width);
				float yMax = Mathf.Min(rect.y + rect.height, c.y + c.height);
				rect.x = Mathf.Max(rect.x, c.x);
				rect.y = Mathf.Max(rect.y, c.y);
				rect.width = Mathf.Max(0, xMax - rect.x);
				rect.height = Mathf.Max(0, yMax - rect.y);
			}
			if (Parent != null) return Parent.ConvertRect(Parent.GetLocalRect(), ref rect, clip);
			return rect;
		}

		//===================================
		//  LAYOUT
		//===================================
		/// <summary>
		/// Asks the host window for another frame.
		/// </summary>
		public void Invalidate()
		{
			if (Root != null) Root.Repaint();
		}

		public virtual void Repaint()
		{
		}

		/// <summary>
		/// Lays this element and its children out now.
		/// </summary>
		public void UpdateBounds()
		{
			ElementBounds parent = new ElementBounds();
			parent.Width = Parent == null ? Width.Size : Parent.Width.Actual;
			parent.Height = Parent == null ? Height.Size : Parent.Height.Actual;
			layoutSizes(parent);
			layoutPositions();
		}

		private void layoutSizes(ElementBounds parent)
		{
			ElementBounds own = new ElementBounds();
			own.Width = resolve(Width, parent.Width, true);
			own.Height = resolve(Height, parent.Height, false);
			childrenLaidOut = false;
			OnLayout(own, parent);
			if (!childrenLaidOut) LayoutChildren();
			// A plain container with no size of its own, that nothing sized, covers its children.
			if (Width.Size == 0 && Width.Alignment == ElementAlignment.Fixed && Width.Actual == 0) Width.Actual = ChildrenExtent(true);
			if (Height.Size == 0 && Height.Alignment == ElementAlignment.Fixed && Height.Actual == 0) Height.Actual = ChildrenExtent(false);
		}

		/// <summary>
		/// Sizes the visible children within this element's actual size. The size pass does it
		/// after OnLayout, unless OnLayout did it already to read their sizes.
		/// </summary>
		protected void LayoutChildren()
		{
			ElementBounds current = new ElementBounds();
			current.Width = Width.Actual;
			current.Height = Height.Actual;
			foreach (UiElement child in children.ToArray()) if (child.Visible) child.layoutSizes(current);
			childrenLaidOut = true;
		}

		/// <summary>
		/// How far the visible children that do not fill this element reach on one axis.
		/// </summary>
		protected float ChildrenExtent(bool horizontal)
		{
			float far = 0;
			foreach (UiElement child in children) {
				Dimension cd = horizontal ? child.Width : child.Height;
				if (child.Visible && cd.Alignment != ElementAlignment.Fill) far = Mathf.Max(far, (horizontal ? child.x : child.y) + cd.Actual);
			}
			return far;
		}

		private void layoutPositions()
		{
			UpdateEnabledState();
			RefreshLayout();
			LayoutRect();
			foreach (UiElement child in children.ToArray()) if (child.Visible) child.layoutPositions();
		}

		private float resolve(Dimension d, float parentSize, bool horizontal)
		{
			if (d.Alignment == ElementAlignment.Fill) return parentSize;
			if (d.Alignment == ElementAlignment.Stretch) return Mathf.Max(d.Size, ChildrenExtent(horizontal));
			return d.Size;
		}

		protected List<UiElement> GetChildren()
		{
			return children;
		}

		/// <summary>
		/// Size pass: sets the actual size from the resolved bounds; overrides size their children.
		/// </summary>
		protected virtual void OnLayout(ElementBounds bounds, ElementBounds parentBounds)
		{
			Width.Actual = bounds.Width;
			Height.Actual = bounds.Height;
		}

		/// <summary>
		/// Position pass, run after every size is known, and after UpdateEnabledState.
		/// </summary>
		protected virtual void RefreshLayout()
		{
		}

		protected virtual void LayoutRect()
		{
		}

		protected virtual void UpdateEnabledState()
		{
		}

		//===================================
		//  DRAWING
		//===================================
		protected virtual void Draw()
		{
		}

		protected void DrawTexture(Rect rect, Texture2D texture)
		{
			DrawTexture(rect, texture, 1f, 1f);
		}

		/// <summary>
		/// Draws a texture over a rect given in this element's parent space.
		/// </summary>
		protected void DrawTexture(Rect rect, Texture2D texture, float alpha, float brightness)
		{
			if (texture == null) return;
			Color color = GUI.color;
			GUI.color = new Color(brightness, brightness, brightness, alpha * Alpha);
			GUI.DrawTexture(ToScreen(rect), texture);
			GUI.color = color;
		}

		private void drawTree()
		{
			Draw();
			foreach (UiElement child in children.ToArray()) if (child.Visible) child.drawTree();
		}

		//===================================
		//  INPUT
		//===================================
		public void AddShortcut(KeyShortcut shortcut)
		{
			shortcuts.Add(shortcut);
		}

		public void SetTooltip(string text)
		{
			tooltip = text;
		}

		/// <summary>
		/// Runs before the children see the event.
		/// </summary>
		protected virtual void CaptureEventUsed()
		{
		}

		protected virtual void ProcessEvents()
		{
		}

		/// <summary>
		/// Tells the element and its children that the window gained or lost the keyboard.
		/// </summary>
		public virtual void OnFocusChanged(bool focused)
		{
			foreach (UiElement child in children.ToArray()) child.OnFocusChanged(focused);
		}

		/// <summary>
		/// Top-most first: the last child added gets the event before the ones under it, and
		/// before its parent.
		/// </summary>
		private void processTree()
		{
			CaptureEventUsed();
			UiElement[] list = children.ToArray();
			for (int i = list.Length - 1; i >= 0; i--) if (list[i].Visible && list[i].Parent == this) list[i].processTree();
			ProcessEvents();
		}

		/// <summary>
		/// A key press reaches the first visible shortcut whose key and modifiers match; a held key
		/// repeats only shortcuts that allow it.
		/// </summary>
		private bool dispatchShortcut(Event e, bool repeat)
		{
			foreach (KeyShortcut s in shortcuts.ToArray()) {
				if (s.Key == e.keyCode && s.Control == e.control && s.Alt == e.alt && s.Shift == e.shift && s.Command == e.command && (s.Repeat || !repeat)) {
					EventState.Use();
					s.Handler(s);
					return true;
				}
			}
			UiElement[] list = children.ToArray();
			for (int i = list.Length - 1; i >= 0; i--) if (list[i].Visible && list[i].dispatchShortcut(e, repeat)) return true;
			return false;
		}

		private string findTooltip(Vector2 mouse)
		{
			UiElement[] list = children.ToArray();
			for (int i = list.Length - 1; i >= 0; i--) {
				if (!list[i].Visible) continue;
				string found = list[i].findTooltip(mouse);
				if (found != null) return found;
			}
			return tooltip != null && GetHitRect(true).Contains(mouse) ? tooltip : null;
		}

		/// <summary>
		/// Runs one GUI event through the tree: the element is the root and fills width x height.
		/// </summary>
		public void Update(int width, int height)
		{
			Event e = Event.current;
			EventState.Begin(e);
			Width.Size = width;
			Height.Size = height;
			Mouse.SetCursor(MouseCursor.Arrow);
			UpdateBounds();
			// Layout and repaint events only lay out and draw.
			bool input = e.type != EventType.Repaint && e.type != EventType.Layout;
			if (input) processTree();
			if (e.type == EventType.KeyDown) {
				bool repeat = heldKey == e.keyCode;
				heldKey = e.keyCode;
				if (!EventState.Used && !EventState.IsInputActive) dispatchShortcut(e, repeat);
			}
			else if (e.type == EventType.KeyUp) heldKey = KeyCode.None;
			if (input && e.isMouse) {
				string text = findTooltip(Mouse.Position);
				if (text != null) Hint = shownTooltip = text;
				else if (shownTooltip != null && Hint == shownTooltip) Hint = shownTooltip = null;
			}
			drawTree();
			DeltaTimer.Update();
		}
	}
}
