using System.Collections.Generic;
using UnityEditor;
using UnityEngine;
using Core;
using EditorSettings = Core.EditorSettings;

namespace App.Widgets
{
    /// <summary>
    /// Drop-down for choosing the UV view's background texture. Value16 stores a 1-based index into
    /// the Value15 slot list, where 0 means no texture.
    /// </summary>
    public class TexturePicker : UiElement
    {
        /// <summary>
        /// Tags the object picker opened here; picker results are handled in HandleInput.
        /// </summary>
        private const int PICKER_OBJECT_ID_PANEL_TEXTURE = 1313;

        private ToggleButton textureToggle;
        private UiElement textureSelectPanel;
        private UiElement textureListPanel;
        private LinearLayout textureListLinearLayout;
        private ScrollBar textureScrollView;

        private int currentTexture;

        private List<MaterialSlot> textures;

        private CheckBoxToggle noTextureToggle;
        private CheckBoxToggle customTextureToggle;

        private Panel background;

        private bool eventIsWasUsed;
        private Color labelColor = new Color(0.9f, 0.9f, 0.9f);

        public TexturePicker(ToolCommand textureIcon)
        {
            textureToggle = new ToggleButton(textureIcon);
            textureToggle.A(uvToggleClickHandler);
            textureToggle.SetAutoSwitch(false);
            textureToggle.SetDeselectEnabled(true);

            A(textureToggle);

            dZ.ec = textureToggle.dZ.ec;
            dz.ec = textureToggle.dz.ec;

            constructTextureSelectPanel();

            CommandRunner.A().A(reinitHandler);
        }

        private void reinitHandler()
        {
            hideTexturePanel();

            currentTexture = EditorSettings.Instance().GetSetting<int>(SettingKey.Value16);
            textures = EditorSettings.Instance().GetSetting<List<MaterialSlot>>(SettingKey.Value15);
            textureToggle.SetSelected(currentTexture > 0);

            textureScrollView.SetPercent(0f);
        }

        public override void Release()
        {
            base.Release();

            textureToggle = null;
        }

        /// <summary>
        /// Records whether the event was already used before the children saw it, so HandleInput
        /// can tell a click consumed by this panel apart from a click outside it.
        /// </summary>
        protected override void CaptureEventUsed()
        {
            eventIsWasUsed = EventState.ED;
        }

        protected override void HandleInput()
        {
            // Any click while the panel is open closes it, unless a child consumed the click
            // during this pass.
            if (Event.current.clickCount > 0 && textureSelectPanel.g() && (eventIsWasUsed || !EventState.ED))
            {
                a(textureSelectPanel);
                h();
            }

            // Runs whenever the object picker reports a selection.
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
                            texturecount = textures.Count - 1;

                            // A texture already in the list is selected by its position (index +
                            // 1) rather than being added twice.
                            for (; texturecount >= 0; texturecount--)
                            {
                                if (textures[texturecount].Thumbnail == texture)
                                {
                                    EditorSettings.Instance().SetSetting(SettingKey.Value16, texturecount + 1);

                                    reinitHandler();
                                    h();
                                    return;
                                }
                            }
                        }
                        else
                        {
                            textures = new List<MaterialSlot>();
                        }

                        // The material is hidden and not saved, so it exists only in memory while
                        // the editor runs.
                        Material material = new Material(Shader.Find("Hidden/WeldaTix/PELTETRATextureUnlit"));
                        material.SetTexture("_MainTex", texture);
                        material.hideFlags = HideFlags.HideAndDontSave;

                        textures.Add(new MaterialSlot(texture.name, "_MainTex", texture, material));
                        EditorSettings.Instance().SetSetting(SettingKey.Value15, textures);

                        // The new slot is last in the list, so its 1-based index equals the list
                        // count.
                        EditorSettings.Instance().SetSetting(SettingKey.Value16, textures.Count);

                        // Unless the Value42 setting is on, the view aspect follows the texture.
                        // For example, a 1024x512 texture gives 2.0.
                        if (!EditorSettings.Instance().GetSetting<bool>(SettingKey.Value42))
                            EditorSettings.Instance().SetSetting(SettingKey.Value41, (float)texture.width / texture.height);

                        reinitHandler();
                        h();
                    }
                }
            }
        }

        private void constructTextureSelectPanel()
        {
            textureSelectPanel = new UiElement();
            // The popup opens just below the toggle and extends left from its right edge, with the
            // list area 201 units wide.
            textureSelectPanel.a(dz.ec + 1);
            textureSelectPanel.A(dZ.ec - 201);

            Panel label = new Panel(ToolCommand.Value121);
            label.A(202 - label.dZ.ec);
            label.a(-1f);
            textureSelectPanel.A(label);

            background = new Panel(ToolCommand.Value20);
            background.A(0f);
            background.a(label.n() + label.dz.ec - 1);
            background.dZ.ec = 202;
            textureSelectPanel.A(background);

            textureScrollView = new ScrollBar();
            textureScrollView.SetPadding(0);
            textureScrollView.dZ.ec = 201;
            textureScrollView.A(1, label.n() + label.dz.ec);
            textureSelectPanel.A(textureScrollView);

            textureListLinearLayout = new LinearLayout(false, true, 1);
            textureListLinearLayout.dZ.eb = ElementAlignment.eD;
            textureScrollView.SetContent(textureListLinearLayout);

            //Custom texture option
            customTextureToggle = new CheckBoxToggle(ToolCommand.Value21, ToolCommand.Value23);
            customTextureToggle.A(customTextureToggleHandler);
            customTextureToggle.dZ.eb = ElementAlignment.ed;
            customTextureToggle.dz.ec = 28;
            customTextureToggle.A(0f);
            textureListLinearLayout.A(customTextureToggle);

            label = new Panel(ToolCommand.Value130);
            label.a(26, 26);
            label.A(2, 1);
            customTextureToggle.A(label);

            TitleLabel customTextureLabel = new TitleLabel("Select custom texture");
            customTextureLabel.SetTextColor(labelColor);
            customTextureLabel.a(180, 18);
            customTextureLabel.SetFontSize(11);
            customTextureLabel.A(36, 9);
            customTextureToggle.A(customTextureLabel);

            Panel layoutSeparator = new Panel(ToolCommand.Value18);
            layoutSeparator.dz.ec = 1;
            layoutSeparator.dZ.eb = ElementAlignment.ed;
            textureListLinearLayout.A(layoutSeparator);

            noTextureToggle = new CheckBoxToggle(ToolCommand.Value21, ToolCommand.Value23);
            noTextureToggle.A(noTextureToggleHandler);
            noTextureToggle.dZ.eb = ElementAlignment.ed;
            noTextureToggle.dz.ec = 30;
            noTextureToggle.A(0f);
            textureListLinearLayout.A(noTextureToggle);

            label = new Panel(ToolCommand.Value131);
            label.a(30, 30);
            label.A(0, 0);
            noTextureToggle.A(label);

            TitleLabel noTextureLabel = new TitleLabel("Without texture");
            noTextureLabel.SetTextColor(labelColor);
            noTextureLabel.a(180, 18);
            noTextureLabel.SetFontSize(11);
            noTextureLabel.A(36, 10);
            noTextureToggle.A(noTextureLabel);

            textureListPanel = new UiElement();
            textureListPanel.dZ.ec = 50;
            textureListPanel.dZ.eb = ElementAlignment.ed;
            textureListLinearLayout.A(textureListPanel);
        }

        private void noTextureToggleHandler(UiElement sender)
        {
            currentTexture = 0;
            EditorSettings.Instance().SetSetting(SettingKey.Value16, currentTexture);
            hideTexturePanel();
        }

        private void customTextureToggleHandler(UiElement sender)
        {
            // The picker starts on the current texture when one is selected; Value16 is 1-based,
            // hence the -1.
            EditorGUIUtility.ShowObjectPicker<Texture2D>(currentTexture > 0 ? EditorSettings.Instance().GetSetting<List<MaterialSlot>>(SettingKey.Value15)[currentTexture - 1].Thumbnail : null, true, "t:Texture", PICKER_OBJECT_ID_PANEL_TEXTURE);
            hideTexturePanel();
        }

        private void hideTexturePanel()
        {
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
                updateTextureListPanel();
                A(textureSelectPanel);
            }
        }

        /// <summary>
        /// B returns the sender's position among the panel's children, and -1 if it is absent,
        /// which makes senderId 0 and does nothing. Children are added only as toggles, so the
        /// position matches the slot index.
        /// </summary>
        private void textureToggleHandler(UiElement sender)
        {
            if (textureListPanel != null)
            {
                int senderId = textureListPanel.B(sender) + 1;
                if (senderId > 0)
                {
                    currentTexture = senderId;

                    EditorSettings.Instance().SetSetting(SettingKey.Value16, currentTexture);

                    if (!EditorSettings.Instance().GetSetting<bool>(SettingKey.Value42))
                        EditorSettings.Instance().SetSetting(SettingKey.Value41, (float)textures[senderId - 1].Thumbnail.width / textures[senderId - 1].Thumbnail.height);
                }
            }
            hideTexturePanel();
        }


        /// <summary>
        /// Each call rebuilds the list from scratch with rows 31 units apart (30 high plus a 1-unit
        /// gap). The two fixed rows count as 2 lines.
        /// </summary>
        private void updateTextureListPanel()
        {
            noTextureToggle.a(currentTexture == 0);
            customTextureToggle.a(false);

            textureListPanel.F();
            int totalLines = 2;

            if (EditorSettings.Instance().HasSetting(SettingKey.Value15) && textures != null && textures.Count > 0)
            {
                for (int i = 0; i < textures.Count; i++)
                {
                    CheckBoxToggle toggle = new CheckBoxToggle(ToolCommand.Value21, ToolCommand.Value23);
                    toggle.A(textureToggleHandler);
                    toggle.dz.ec = 30;
                    toggle.dZ.eb = ElementAlignment.ed;
                    toggle.A(0, i * 31);
                    toggle.a(currentTexture == i + 1);
                    textureListPanel.A(toggle);

                    Panel image = new Panel(ToolCommand.Value20);
                    image.a(26, 26);
                    image.A(2, 2);
                    toggle.A(image);

                    Panel image2 = new Panel(textures[i].Thumbnail);
                    image2.a(24, 24);
                    image2.A(3, 3);
                    toggle.A(image2);

                    TitleLabel label = new TitleLabel(textures[i].Label, 9);
                    label.SetTextColor(labelColor);
                    label.dz.ec = 30;
                    // More than 6 textures bring up the scrollbar, so the labels are narrowed to
                    // leave room for it.
                    label.dZ.ec = textures.Count > 6 ? 142 : 156;
                    label.SetFontSize(11);
                    label.A(36, 10);
                    toggle.A(label);
                }
                textureListPanel.dz.ec = textures.Count * 31 - 1;

                // The visible height is capped at 6 texture rows. For example, 10 textures give 8
                // lines and 8 * 31 - 1 = 247.
                totalLines += textures.Count > 6 ? 6 : textures.Count;

                textureScrollView.dZ.ec = textures.Count > 6 ? 201 : 200;
                textureScrollView.dz.ec = totalLines * 31 - 1;
            }
            else
            {
                textureListPanel.dz.ec = 0;
                textureScrollView.dZ.ec = 200;
                textureScrollView.dz.ec = totalLines * 31;
            }

            background.dz.ec = (totalLines * 31 + 1);
        }
    }
}
