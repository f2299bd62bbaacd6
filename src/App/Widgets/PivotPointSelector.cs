/*
 * Shows a 3x3 grid for choosing a pivot alignment and reports picks to listeners. A mouse press
 * inside one of nine cells stores the matching flag in pivotPoint, marks the event used and
 * invokes pivotChangeHandler; getAlignRect supplies the cell rectangles for both hit testing and
 * drawing. Draw reads the value stored under pivotPointState in settings, uses InvertedFlag to
 * choose the background texture and places the marker on the cell of the remaining flag.
 * SetPivotPoint writes that setting, while GetPivotPoint returns the field set by clicks.
 */
using UnityEngine;
using Core;

namespace App.Widgets
{
    public class PivotPointSelector : UiElement
    {
        /// <summary>
        /// Extra bit carried in the stored value next to the cell flag; Draw tests it to pick the
        /// background and clears it before locating the cell.
        /// </summary>
        private const ModifierFlags InvertedFlag = (ModifierFlags)512;

        private Texture2D backgroundTexture;
        private Texture2D backgroundActiveTexture;
        private Texture2D pivotPointTexture;

        private ButtonClickHandler pivotChangeHandler;

        /// <summary>
        /// Cell last picked by a click, or the value read in the constructor; ProcessEvents updates
        /// it before handlers run, so they can read the new value through GetPivotPoint.
        /// </summary>
        private ModifierFlags pivotPoint;
        /// <summary>
        /// Settings key that Draw reads and SetPivotPoint writes.
        /// </summary>
        private SettingKey pivotPointState;

        public void AddPivotChangeHandler(ButtonClickHandler value)
        {
            pivotChangeHandler += value;
        }

        public void RemovePivotChangeHandler(ButtonClickHandler value)
        {
            pivotChangeHandler -= value;
        }

        public PivotPointSelector(ToolCommand backgroundTexture, ToolCommand backgroundActiveTexture, ToolCommand pivotTexture, SettingKey pivotPointState)
        {
            this.pivotPointState = pivotPointState;

            this.backgroundTexture = TextureCache.Instance().GetTexture(backgroundTexture);
            this.backgroundActiveTexture = TextureCache.Instance().GetTexture(backgroundActiveTexture);
            this.pivotPointTexture = TextureCache.Instance().GetTexture(pivotTexture);

            // The widget takes its size from the active background texture's pixel size.
            Width.Size = this.backgroundActiveTexture.width;
            Height.Size = this.backgroundActiveTexture.height;

            this.pivotPoint = EditorSettings.Instance().GetSetting<ModifierFlags>(SettingKey.Value11);
        }

        public override void Release()
        {
            base.Release();
            pivotChangeHandler = null;

            backgroundActiveTexture = null;

            pivotPointTexture = null;
        }

        public void SetPivotPoint(ModifierFlags newValue)
        {
            EditorSettings.Instance().SetSetting(pivotPointState, newValue);
        }

        public ModifierFlags GetPivotPoint()
        {
            return pivotPoint;
        }

        protected override void ProcessEvents()
        {
            switch (EventState.Type)
            {
                // Marks a mouse move over the widget's hit rect as used, with no other change.
                case EventType.MouseMove:
                    if (!EventState.Used && GetHitRect(true).Contains(Mouse.Position))
                        EventState.Use();
                    break;

                case EventType.MouseDown:
                    if (!EventState.Used)
                    {
                        // Cells are tested in flag order and the first hit wins; cells start 8 px
                        // apart but are 9 px wide, so neighbours share a 1 px strip that goes to
                        // the earlier flag.
                        if (getAlignRect(ModifierFlags.Flag1).Contains(Mouse.Position))
                        {
                            EventState.Use();
                            pivotPoint = ModifierFlags.Flag1;
                        }
                        else if (getAlignRect(ModifierFlags.Flag2).Contains(Mouse.Position))
                        {
                            EventState.Use();
                            pivotPoint = ModifierFlags.Flag2;
                        }
                        else if (getAlignRect(ModifierFlags.Flag4).Contains(Mouse.Position))
                        {
                            EventState.Use();
                            pivotPoint = ModifierFlags.Flag4;
                        }
                        else if (getAlignRect(ModifierFlags.Flag8).Contains(Mouse.Position))
                        {
                            EventState.Use();
                            pivotPoint = ModifierFlags.Flag8;
                        }
                        else if (getAlignRect(ModifierFlags.Flag16).Contains(Mouse.Position))
                        {
                            EventState.Use();
                            pivotPoint = ModifierFlags.Flag16;
                        }
                        else if (getAlignRect(ModifierFlags.Flag32).Contains(Mouse.Position))
                        {
                            EventState.Use();
                            pivotPoint = ModifierFlags.Flag32;
                        }
                        else if (getAlignRect(ModifierFlags.Flag64).Contains(Mouse.Position))
                        {
                            EventState.Use();
                            pivotPoint = ModifierFlags.Flag64;
                        }
                        else if (getAlignRect(ModifierFlags.Flag128).Contains(Mouse.Position))
                        {
                            EventState.Use();
                            pivotPoint = ModifierFlags.Flag128;
                        }
                        else if (getAlignRect(ModifierFlags.Flag256).Contains(Mouse.Position))
                        {
                            EventState.Use();
                            pivotPoint = ModifierFlags.Flag256;
                        }


                        // The block is entered only with an unused event, so Used is true here
                        // only if a branch above took the press; a press outside every cell fires
                        // no handler. A press on the cell that is already chosen still fires it.
                        if (EventState.Used)//value changed
                        {
                            if (pivotChangeHandler != null)
                            {
                                pivotChangeHandler(this);
                            }
                        }
                    }
                    break;
            }
        }

        protected override void Draw()
        {
            ModifierFlags currentPivotPoint = EditorSettings.Instance().GetSetting<ModifierFlags>(pivotPointState);
            // For example, a stored value of Flag16 combined with InvertedFlag draws
            // backgroundTexture with the marker on the centre cell; without the bit,
            // backgroundActiveTexture is drawn.
            bool inverceColor = (currentPivotPoint & InvertedFlag) > 0;

            Graphics.DrawTexture(GetScreenRect(), inverceColor ? backgroundTexture : backgroundActiveTexture);

            ModifierFlags value = currentPivotPoint & ~InvertedFlag;

            Rect dragRect = getAlignRect(value);
            // Only the cell's origin is kept; the marker is drawn at its texture's own size rather
            // than the 9 px cell size.
            dragRect.width = pivotPointTexture.width;
            dragRect.height = pivotPointTexture.height;

            Graphics.DrawTexture(dragRect, pivotPointTexture);
        }


        /// <summary>
        /// Maps a flag to its cell in screen space: columns and rows sit at offsets 3, 11 and 19
        /// from the widget's top-left, so Flag32 yields (x + 19, y + 11, 9, 9), the right column of
        /// the middle row.
        /// </summary>
        private Rect getAlignRect(ModifierFlags pivotPoint)
        {
            const float size = 9f;
            const int first = 3;
            const int center = 11;
            const int last = 19;

            Rect pivotPointRect = GetScreenRect();
            switch (pivotPoint)
            {
                case ModifierFlags.Flag2:
                    return new Rect(center + pivotPointRect.x, first + pivotPointRect.y, size, size);
                case ModifierFlags.Flag4:
                    return new Rect(last + pivotPointRect.x, first + pivotPointRect.y, size, size);
                case ModifierFlags.Flag8:
                    return new Rect(first + pivotPointRect.x, center + pivotPointRect.y, size, size);
                case ModifierFlags.Flag16:
                    return new Rect(center + pivotPointRect.x, center + pivotPointRect.y, size, size);
                case ModifierFlags.Flag32:
                    return new Rect(last + pivotPointRect.x, center + pivotPointRect.y, size, size);
                case ModifierFlags.Flag64:
                    return new Rect(first + pivotPointRect.x, last + pivotPointRect.y, size, size);
                case ModifierFlags.Flag128:
                    return new Rect(center + pivotPointRect.x, last + pivotPointRect.y, size, size);
                case ModifierFlags.Flag256:
                    return new Rect(last + pivotPointRect.x, last + pivotPointRect.y, size, size);
                // Flag1 and any other value, including combined flags, fall through to the
                // top-left cell.
                default:
                    return new Rect(first + pivotPointRect.x, first + pivotPointRect.y, size, size);
            }
        }
    }
}
