using UnityEngine;
using System;
using System.Collections.Generic;
using Core;

namespace App.Widgets
{
    /// <summary>
    /// Toolbar control for picking the active UV channel. It also opens a per-channel context panel
    /// to create, delete, copy or paste a channel, and it persists the active channel under the
    /// setting key given to the constructor.
    /// </summary>
    public class UVChannelPanel : UiElement
    {
        private SettingKey state;

        private ToolCommand[] uvIconTextures;
        private Texture2D[] iconTextures;

        private ToggleButton uvToggle;

        private UiElement uvSelectPanel;
        private UiElement copyPastePanel;

        private List<ToggleButton> uvButtons;

        private int currentUVChannel;
        private int currentContextUVChannel;
        private int copyUVChannel = -1;

        private Button createButton;
        private Button deleteButton;
        private Button copyButton;
        private Button pasteButton;

        /// <summary>
        /// uvIconTextures must hold at least one entry, since element 0 becomes the starting toggle
        /// icon; it also fixes how many channel buttons are built.
        /// </summary>
        public UVChannelPanel(ToolCommand[] uvIconTextures, SettingKey state)
        {
            this.state = state;
            this.uvIconTextures = uvIconTextures;

            iconTextures = new Texture2D[uvIconTextures.Length];

            for (int i = uvIconTextures.Length - 1;i >= 0;i--)
                iconTextures[i] = TextureCache.Instance().GetTexture(uvIconTextures[i]);

            uvToggle = new ToggleButton(uvIconTextures[0]);
            uvToggle.A(uvToggleClickHandler);
            uvToggle.SetAutoSwitch(false);
            uvToggle.SetDeselectEnabled(true);
            uvToggle.SetSelected(true);

            A(uvToggle);

            Panel channelIcon = new Panel(ToolCommand.Value32);
            channelIcon.A(24f, 24f);
            uvToggle.A(channelIcon);

            // The panel takes the toggle's size, so its own bounds match the toolbar button.
            dZ.ec = uvToggle.dZ.ec;
            dz.ec = uvToggle.dz.ec;

            constructUVSelectPanel();

            constructCopyPastePanel();

            // The reinit callback reloads the stored channel, so it runs again whenever the runner
            // reinitialises, not just once.
            CommandRunner.A().A(reinitHandler);
        }

        /// <summary>
        /// Closes both popups and syncs the icon with the saved setting. The stored value indexes
        /// uvIconTextures, so it must lie between 0 and the icon count minus 1.
        /// </summary>
        private void reinitHandler()
        {
            a(uvSelectPanel);
            a(copyPastePanel);

            currentUVChannel = EditorSettings.Instance().GetSetting<int>(state);
            updateButtonTexture();
            uvToggle.SetIcon(uvIconTextures[currentUVChannel]);
        }

        public override void Release()
        {
            base.Release();

            uvButtons = null;

            uvIconTextures = null;
            iconTextures = null;
            uvToggle = null;
            uvSelectPanel = null;
        }

        /// <summary>
        /// A mouse-down outside the select panel, the context panel and the toggle closes both
        /// popups while the select panel is open.
        /// </summary>
        protected override void HandleInput()
        {
            if (EventState.Ed == EventType.MouseDown && uvSelectPanel.g() && !uvSelectPanel.a(uvSelectPanel.m()).Contains(Mouse.d) && !copyPastePanel.a(copyPastePanel.m()).Contains(Mouse.d) && !uvToggle.l().Contains(Mouse.d))
            {
                a(uvSelectPanel);
                a(copyPastePanel);
                h();
            }
        }

        private void constructUVSelectPanel()
        {
            uvButtons = new List<ToggleButton>();

            uvSelectPanel = new UiElement();
            uvSelectPanel.A(-1f);
            uvSelectPanel.a(30f);

            Panel bg = new Panel(ToolCommand.Value121);
            uvSelectPanel.A(bg);

            Panel label = new Panel(ToolCommand.Value20);
            label.A(0f);
            label.a(bg.n() + bg.dz.ec);
            label.dZ.ec = 32;
            label.dz.ec = 124;

            uvSelectPanel.A(label);

            // Buttons are stacked 31 units apart beneath the label. For example, channel 2 (i = 1)
            // sits at label.n() + 31.
            for (int i = 0; i < uvIconTextures.Length; i++)
            {
                ToggleButton button = new ToggleButton(uvIconTextures[i], ToolCommand.Value21, ToolCommand.Value23);
                // The shown label counts from 1, while the list index counts from 0.
                button.a("SELECT UV" + (i + 1) + " CHANNEL");
                button.SetShowBackground(true);
                button.SetAutoSwitch(false);
                button.SetDeselectEnabled(true);
                button.A(uvChannelToggleHandler);


                button.A(1f);
                button.a(label.n() + (i * 31));

                uvSelectPanel.A(button);
                uvButtons.Add(button);
            }
        }

        private void constructCopyPastePanel()
        {
            copyPastePanel = new UiElement();

            Panel bg = new Panel(ToolCommand.Value20);
            copyPastePanel.A(bg);

            Panel bg2 = new Panel(ToolCommand.Value23);
            bg2.A(1, 1);
            copyPastePanel.A(bg2);

            createButton = new Button(ToolCommand.Value145, ToolCommand.Value23, ToolCommand.Value18);
            createButton.a("CREATE CHANNEL");
            createButton.A(1, 1);
            createButton.A(createUVButtonHandler);

            copyPastePanel.A(createButton);

            bg2 = new Panel(ToolCommand.Value23);
            bg2.A(createButton.N() + createButton.dZ.ec + 1, 1);
            copyPastePanel.A(bg2);

            deleteButton = new Button(ToolCommand.Value146, ToolCommand.Value23, ToolCommand.Value18);
            deleteButton.a("DELETE CHANNEL");
            deleteButton.A(createButton.N() + createButton.dZ.ec + 1, 1);
            deleteButton.A(deleteUVButtonHandler);

            copyPastePanel.A(deleteButton);

            Panel label = new Panel(ToolCommand.Value122);
            label.A(deleteButton.N() + deleteButton.dZ.ec, 1);

            copyPastePanel.A(label);

            bg2 = new Panel(ToolCommand.Value23);
            bg2.A(label.N() + label.dZ.ec, 1);

            copyPastePanel.A(bg2);

            copyButton = new Button(ToolCommand.Value144, ToolCommand.Value23, ToolCommand.Value18);
            copyButton.a("COPY CHANNEL");
            copyButton.A(label.N() + label.dZ.ec, 1);
            copyButton.A(copyUVButtonHandler);

            copyPastePanel.A(copyButton);

            bg2 = new Panel(ToolCommand.Value23);
            bg2.A(copyButton.N() + copyButton.dZ.ec + 1, 1);
            copyPastePanel.A(bg2);

            pasteButton = new Button(ToolCommand.Value147, ToolCommand.Value23, ToolCommand.Value18);
            pasteButton.a("PASTE CHANNEL");
            pasteButton.A(copyButton.N() + copyButton.dZ.ec + 1, 1);
            pasteButton.A(pasteUVButtonHandler);

            copyPastePanel.A(pasteButton);

            label = new Panel(ToolCommand.Value122);
            label.A(pasteButton.N() + pasteButton.dZ.ec, 1);

            copyPastePanel.A(label);

            copyPastePanel.dZ.ec = label.N() + label.dZ.ec;
            bg.dZ.ec = copyPastePanel.dZ.ec;
            bg.dz.ec = 32;

            // Offsets the context panel horizontally by -133, that is -201 + 68.
            copyPastePanel.A((-201 + 68));
        }

        private void uvToggleClickHandler(UiElement sender)
        {
            if (uvSelectPanel.g())
            {
                a(uvSelectPanel);
                a(copyPastePanel);
            }
            else
            {
                updateButtonTexture();
                A(uvSelectPanel);
            }
        }

        /// <summary>
        /// The select state follows currentUVChannel. A channel for which the runner's a(i) call
        /// returns false is drawn at half alpha.
        /// </summary>
        private void updateButtonTexture()
        {
            for (int i = uvButtons.Count - 1; i >= 0; i--)
            {
                uvButtons[i].SetSelected(i == currentUVChannel);

                bool isEmpty = CommandRunner.A().a(i);
                uvButtons[i].dx = isEmpty ? 1f : 0.5f;
            }
        }

        private void uvChannelToggleHandler(UiElement sender)
        {
            // The handler relies on the sender being one of the uvButtons; any other sender gives
            // index -1.
            int index = uvButtons.IndexOf((ToggleButton) sender);

            // A left click makes the channel active; any other mouse button opens the context
            // panel for that channel.
            if (Event.current.button == 0)
            {
                // Clicks on channels for which a(index) is false are ignored, so such a channel
                // never becomes active.
                if (!CommandRunner.A().a(index))
                    return;

                // Passing null toggles the popup; since a click can only arrive while it is open,
                // this closes it.
                uvToggleClickHandler(null);

                if (currentUVChannel != index)
                {
                    currentUVChannel = index;

                    // The setting is saved before the runner switches channel, so a later reinit
                    // restores this choice.
                    EditorSettings.Instance().SetSetting(state, currentUVChannel);

                    CommandRunner.A().A(currentUVChannel);

                    uvToggle.SetIcon(uvIconTextures[currentUVChannel]);
                }

                updateButtonTexture();
            }
            else
            {
                // Clicking the same channel again while its context panel is shown works as a
                // close toggle.
                if (currentContextUVChannel == index && copyPastePanel.G() != null) //If same, close panel
                {
                    a(copyPastePanel);
                }
                else
                {
                    bool isEmpty = CommandRunner.A().a(index);
                    currentContextUVChannel = index;

                    // 34 + index * 31 lines the context panel up with the clicked row. For
                    // example, index 2 gives 96.
                    copyPastePanel.a(34 + (index * 31));
                    A(copyPastePanel);

                    // Delete and copy are enabled only when a(index) is true, and create only when
                    // it is false, so the two sets are mutually exclusive.
                    if (isEmpty)
                    {
                        deleteButton.dX = true;
                        copyButton.dX = true;
                        createButton.dX = false;
                    }
                    else
                    {
                        deleteButton.dX = false;
                        copyButton.dX = false;
                        createButton.dX = true;
                    }

                    // Paste is available only after a copy; -1 means nothing has been copied.
                    pasteButton.dX = copyUVChannel != -1;
                }
            }
        }

        private void createUVButtonHandler(UiElement sender)
        {
            a(copyPastePanel);

            CommandRunner.A().B(currentContextUVChannel);
            updateButtonTexture();
        }

        private void deleteUVButtonHandler(UiElement sender)
        {
            a(copyPastePanel);

            CommandRunner.A().b(currentContextUVChannel);
            updateButtonTexture();
        }

        private void copyUVButtonHandler(UiElement sender)
        {
            a(copyPastePanel);

            copyUVChannel = currentContextUVChannel;
        }

        private void pasteUVButtonHandler(UiElement sender)
        {
            a(copyPastePanel);

            // The copy source is cleared after one paste, so each copy allows a single paste.
            CommandRunner.A().A(copyUVChannel, currentContextUVChannel);

            copyUVChannel = -1;

            updateButtonTexture();
        }
    }
}
