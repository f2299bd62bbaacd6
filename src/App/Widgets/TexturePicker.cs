/*
 * Lets the user choose which texture is shown, either from a drop-down of earlier picks, a
 * no-texture entry or the editor's object picker. The toggle button opens or closes
 * textureSelectPanel and rebuilds its rows from the texture list each time it opens; row handlers
 * write the 1-based selection to settings and close the panel. A custom pick opens the object
 * picker, whose result arrives later as an ObjectSelectorUpdated command in ProcessEvents, which
 * selects a matching entry or appends a new material slot. Settings hold the shared state: the
 * slot list, the selected index and, while Value42 is false, the texture's aspect ratio.
 * reinitHandler reloads the first two from there.
 */
using System.Collections.Generic;
using UnityEditor;
using UnityEngine;
using Core;
using EditorSettings = Core.EditorSettings;

namespace App.Widgets
{
    public class TexturePicker : UiElement
    {
        /// <summary>
        /// Tags the object picker opened here; picker results are handled in ProcessEvents.
        /// </summary>
        private const int PICKER_OBJECT_ID_PANEL_TEXTURE = 1313;

        private ToggleButton textureToggle;
        private UiElement textureSelectPanel;
        private UiElement textureListPanel;
        private LinearLayout textureListLinearLayout;
        private ScrollBar textureScrollView;

        /// <summary>
        /// Selected entry, 1-based: 0 means no texture and n means textures[n - 1].
        /// </summary>
        private int currentTexture;

        /// <summary>
        /// Slot list read from settings; ProcessEvents creates it when it is null, appends to it
        /// and stores it back.
        /// </summary>
        private List<MaterialSlot> textures;

        private CheckBoxToggle noTextureToggle;
        private CheckBoxToggle customTextureToggle;

        private Panel background;

        private bool eventIsWasUsed;
        /// <summary>
        /// Light grey text colour shared by every label in the drop-down.
        /// </summary>
        private Color labelColor = new Color(0.9f, 0.9f, 0.9f);

        public TexturePicker(ToolCommand textureIcon)
        {
            textureToggle = new ToggleButton(textureIcon);
            // The toggle's selected state is set from currentTexture in reinitHandler and
            // hideTexturePanel.
            textureToggle.AddClickHandler(uvToggleClickHandler);
            textureToggle.SetAutoSwitch(false);
            textureToggle.SetDeselectEnabled(true);

            AddChild(textureToggle);

            Width.Size = textureToggle.Width.Size;
            Height.Size = textureToggle.Height.Size;

            constructTextureSelectPanel();

            // reinitHandler is passed to CommandRunner's A; ProcessEvents also calls it directly
            // after each successful pick.
            CommandRunner.Instance().A(reinitHandler);
        }

        private void reinitHandler()
        {
            hideTexturePanel();

            currentTexture = EditorSettings.Instance().GetSetting<int>(SettingKey.Value16);
            textures = EditorSettings.Instance().GetSetting<List<MaterialSlot>>(SettingKey.Value15);
            // The toggle shows as selected whenever a texture is chosen, meaning the index is
            // above 0.
            textureToggle.SetSelected(currentTexture > 0);

            // Scroll position goes back to the top of the list.
            textureScrollView.SetPercent(0f);
        }

        public override void Release()
        {
            base.Release();

            textureToggle = null;
        }

        /// <summary>
        /// Records whether the event was already used before the children saw it, so ProcessEvents
        /// can tell a click consumed by this panel apart from a click outside it.
        /// </summary>
        protected override void CaptureEventUsed()
        {
            eventIsWasUsed = EventState.Used;
        }

        protected override void ProcessEvents()
        {
            // Acts on a click while g reports true for the drop-down, but only if the children
            // left the event unused or it was already used before they saw it. A click that the
            // drop-down's own children used is left alone.
            if (Event.current.clickCount > 0 && textureSelectPanel.g() && (eventIsWasUsed || !EventState.Used))
            {
                a(textureSelectPanel);
                Invalidate();
            }

            // The editor's object picker sends ObjectSelectorUpdated as the selection in it
            // changes; the picked object is then fetched with GetObjectPickerObject.
            if (Event.current.type == EventType.ExecuteCommand && Event.current.commandName == "ObjectSelectorUpdated")
            {
                Object r = EditorGUIUtility.GetObjectPickerObject();

                if (r is Texture2D)
                {
                    Texture2D texture = (Texture2D)r;

                    if (texture != null)
                    {
                        int texturecount;
                        if (textures != null)
                        {
                            // Searches from the end for a slot whose thumbnail is this texture; a
                            // match at list index 2 stores selection 3, and the return below keeps
                            // the texture from being appended a second time.
                            texturecount = textures.Count - 1;

                            for (; texturecount >= 0; texturecount--)
                            {
                                if (textures[texturecount].Thumbnail == texture)
                                {
                                    EditorSettings.Instance().SetSetting(SettingKey.Value16, texturecount + 1);
                                    // Aspect ratio is width over height, so a 512 by 256 texture
                                    // gives 2.0; it is written only when the Value42 setting is
                                    // false.
                                    if (!EditorSettings.Instance().GetSetting<bool>(SettingKey.Value42))
                                        EditorSettings.Instance().SetSetting(SettingKey.Value41, (float)texture.width / texture.height);

                                    reinitHandler();
                                    Invalidate();
                                    return;
                                }
                            }
                        }
                        else
                        {
                            // With no stored list a new one is created, and the picked texture
                            // becomes its first entry, selection 1.
                            textures = new List<MaterialSlot>();
                        }

                        // The new slot gets its own material with the texture in _MainTex;
                        // HideAndDontSave keeps this runtime material out of the hierarchy and out
                        // of saved scenes.
                        Material material = new Material(Shader.Find("Hidden/WeldaTix/PELTETRATextureUnlit"));
                        material.SetTexture("_MainTex", texture);
                        material.hideFlags = HideFlags.HideAndDontSave;

                        textures.Add(new MaterialSlot(texture.name, "_MainTex", texture, material));
                        EditorSettings.Instance().SetSetting(SettingKey.Value15, textures);

                        // The selection points at the entry just appended, whose 1-based index
                        // equals the new count.
                        EditorSettings.Instance().SetSetting(SettingKey.Value16, textures.Count);

                        if (!EditorSettings.Instance().GetSetting<bool>(SettingKey.Value42))
                            EditorSettings.Instance().SetSetting(SettingKey.Value41, (float)texture.width / texture.height);

                        reinitHandler();
                        Invalidate();
                    }
                }
            }
        }

        private void constructTextureSelectPanel()
        {
            textureSelectPanel = new UiElement();
            // Drop-down sits 1 px below the toggle, with its left edge 201 px left of the toggle's
            // right edge.
            textureSelectPanel.SetY(Height.Size + 1);
            textureSelectPanel.SetX(Width.Size - 201);

            Panel label = new Panel(ToolCommand.Value121);
            // Header is right-aligned within the 202 px background width and raised 1 px; the
            // background starts 1 px above the header's bottom, so the two overlap.
            label.SetX(202 - label.Width.Size);
            label.SetY(-1f);
            textureSelectPanel.AddChild(label);

            background = new Panel(ToolCommand.Value20);
            background.SetX(0f);
            background.SetY(label.GetY() + label.Height.Size - 1);
            background.Width.Size = 202;
            textureSelectPanel.AddChild(background);

            textureScrollView = new ScrollBar();
            textureScrollView.SetPadding(0);
            textureScrollView.Width.Size = 201;
            // Scroll view is inset 1 px from the background's left edge and starts at the header's
            // bottom.
            textureScrollView.SetPosition(1, label.GetY() + label.Height.Size);
            textureSelectPanel.AddChild(textureScrollView);

            textureListLinearLayout = new LinearLayout(false, true, 1);
            textureListLinearLayout.Width.Alignment = ElementAlignment.Stretch;
            textureScrollView.SetContent(textureListLinearLayout);

            //Custom texture option
            customTextureToggle = new CheckBoxToggle(ToolCommand.Value21, ToolCommand.Value23);
            customTextureToggle.AddClickHandler(customTextureToggleHandler);
            customTextureToggle.Width.Alignment = ElementAlignment.Fill;
            customTextureToggle.Height.Size = 28;
            customTextureToggle.SetX(0f);
            textureListLinearLayout.AddChild(customTextureToggle);

            label = new Panel(ToolCommand.Value130);
            label.SetSize(26, 26);
            label.SetPosition(2, 1);
            customTextureToggle.AddChild(label);

            TitleLabel customTextureLabel = new TitleLabel("Select custom texture");
            customTextureLabel.SetTextColor(labelColor);
            customTextureLabel.SetSize(180, 18);
            customTextureLabel.SetFontSize(11);
            customTextureLabel.SetPosition(36, 9);
            customTextureToggle.AddChild(customTextureLabel);

            Panel layoutSeparator = new Panel(ToolCommand.Value18);
            layoutSeparator.Height.Size = 1;
            layoutSeparator.Width.Alignment = ElementAlignment.Fill;
            textureListLinearLayout.AddChild(layoutSeparator);

            noTextureToggle = new CheckBoxToggle(ToolCommand.Value21, ToolCommand.Value23);
            noTextureToggle.AddClickHandler(noTextureToggleHandler);
            noTextureToggle.Width.Alignment = ElementAlignment.Fill;
            noTextureToggle.Height.Size = 30;
            noTextureToggle.SetX(0f);
            textureListLinearLayout.AddChild(noTextureToggle);

            label = new Panel(ToolCommand.Value131);
            label.SetSize(30, 30);
            label.SetPosition(0, 0);
            noTextureToggle.AddChild(label);

            TitleLabel noTextureLabel = new TitleLabel("Without texture");
            noTextureLabel.SetTextColor(labelColor);
            noTextureLabel.SetSize(180, 18);
            noTextureLabel.SetFontSize(11);
            noTextureLabel.SetPosition(36, 10);
            noTextureToggle.AddChild(noTextureLabel);

            // Holds one row per texture and is refilled by updateTextureListPanel each time the
            // drop-down opens.
            textureListPanel = new UiElement();
            textureListPanel.Width.Size = 50;
            textureListPanel.Width.Alignment = ElementAlignment.Fill;
            textureListLinearLayout.AddChild(textureListPanel);
        }

        private void noTextureToggleHandler(UiElement sender)
        {
            // Index 0 is the no-texture state; hideTexturePanel then shows the toggle unselected.
            currentTexture = 0;
            EditorSettings.Instance().SetSetting(SettingKey.Value16, currentTexture);
            hideTexturePanel();
        }

        private void customTextureToggleHandler(UiElement sender)
        {
            // The chosen texture does not come back from this call but arrives later through
            // ObjectSelectorUpdated. The current texture is preselected, or nothing at index 0.
            EditorGUIUtility.ShowObjectPicker<Texture2D>(currentTexture > 0 ? EditorSettings.Instance().GetSetting<List<MaterialSlot>>(SettingKey.Value15)[currentTexture - 1].Thumbnail : null, true, "t:Texture", PICKER_OBJECT_ID_PANEL_TEXTURE);
            hideTexturePanel();
        }

        private void hideTexturePanel()
        {
            // Resyncs the toggle with currentTexture, because row clicks can change the selection
            // while the drop-down is open.
            textureToggle.SetSelected(currentTexture > 0);

            if (textureSelectPanel.g())
                a(textureSelectPanel);
        }

        private void uvToggleClickHandler(UiElement sender)
        {
            if (textureSelectPanel.g())
            {
                a(textureSelectPanel);
            }
            else
            {
                // Rows are rebuilt before the panel is added, so it shows the current list and
                // check marks.
                updateTextureListPanel();
                AddChild(textureSelectPanel);
            }
        }

        private void textureToggleHandler(UiElement sender)
        {
            if (textureListPanel != null)
            {
                // B's result for the sender plus one is used as the 1-based selection; only a
                // result of 0 or more changes it, and the panel is hidden either way.
                int senderId = textureListPanel.B(sender) + 1;
                if (senderId > 0)
                {
                    currentTexture = senderId;

                    EditorSettings.Instance().SetSetting(SettingKey.Value16, currentTexture);

                    // Aspect ratio comes from the chosen slot's thumbnail size, with the same
                    // Value42 check as in ProcessEvents.
                    if (!EditorSettings.Instance().GetSetting<bool>(SettingKey.Value42))
                        EditorSettings.Instance().SetSetting(SettingKey.Value41, (float)textures[senderId - 1].Thumbnail.width / textures[senderId - 1].Thumbnail.height);
                }
            }
            hideTexturePanel();
        }


        private void updateTextureListPanel()
        {
            // The no-texture row is checked only at index 0, and the custom row always opens
            // unchecked.
            noTextureToggle.SetChecked(currentTexture == 0);
            customTextureToggle.SetChecked(false);

            textureListPanel.F();
            // Counts the two fixed rows; each row takes 31 px, which is a 30 px row plus a 1 px
            // gap.
            int totalLines = 2;

            if (EditorSettings.Instance().HasSetting(SettingKey.Value15) && textures != null && textures.Count > 0)
            {
                for (int i = 0; i < textures.Count; i++)
                {
                    CheckBoxToggle toggle = new CheckBoxToggle(ToolCommand.Value21, ToolCommand.Value23);
                    toggle.AddClickHandler(textureToggleHandler);
                    toggle.Height.Size = 30;
                    toggle.Width.Alignment = ElementAlignment.Fill;
                    // Rows are placed by hand at 31 px steps; the row at index i is checked when i
                    // + 1 equals currentTexture.
                    toggle.SetPosition(0, i * 31);
                    toggle.SetChecked(currentTexture == i + 1);
                    textureListPanel.AddChild(toggle);

                    Panel image = new Panel(ToolCommand.Value20);
                    image.SetSize(26, 26);
                    image.SetPosition(2, 2);
                    toggle.AddChild(image);

                    Panel image2 = new Panel(textures[i].Thumbnail);
                    image2.SetSize(24, 24);
                    image2.SetPosition(3, 3);
                    toggle.AddChild(image2);

                    TitleLabel label = new TitleLabel(textures[i].Label, 9);
                    label.SetTextColor(labelColor);
                    label.Height.Size = 30;
                    // Labels are 14 px narrower once there are more than six rows.
                    label.Width.Size = textures.Count > 6 ? 142 : 156;
                    label.SetFontSize(11);
                    label.SetPosition(36, 10);
                    toggle.AddChild(label);
                }
                // The last row has no gap below it, so four textures give 4 * 31 - 1 = 123 px.
                textureListPanel.Height.Size = textures.Count * 31 - 1;

                // At most six texture rows count toward the visible height. Four textures give
                // totalLines 6 and a 185 px scroll view; ten textures stop at 8 rows and 247 px
                // while the list itself is 309 px.
                totalLines += textures.Count > 6 ? 6 : textures.Count;

                textureScrollView.Width.Size = textures.Count > 6 ? 201 : 200;
                textureScrollView.Height.Size = totalLines * 31 - 1;
            }
            else
            {
                // With no textures only the two fixed rows remain, which gives a 62 px scroll
                // view.
                textureListPanel.Height.Size = 0;
                textureScrollView.Width.Size = 200;
                textureScrollView.Height.Size = totalLines * 31;
            }

            // Background height is totalLines * 31 + 1, which is 187 px for four textures and 63
            // px for none.
            background.Height.Size = (totalLines * 31 + 1);
        }
    }
}
