/*
 * Lets the user choose the active UV channel and create, delete, copy or paste channels. A toggle
 * opens uvSelectPanel, which has one button per icon. A left click on a button makes that channel
 * current, saves its index under the state setting and updates the toggle icon; any other mouse
 * button opens copyPastePanel beside that row. The context panel acts on currentContextUVChannel
 * through CommandRunner and keeps a copy source in copyUVChannel until it is pasted.
 * updateButtonTexture refreshes the selection and opacity of every button after each change.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Core;

namespace App.Widgets
{
    public class UVChannelPanel : UiElement
    {
        /// <summary>
        /// Settings key holding the current channel as a 0-based index into uvIconTextures.
        /// </summary>
        private SettingKey state;

        private ToolCommand[] uvIconTextures;
        private Texture2D[] iconTextures;

        private ToggleButton uvToggle;

        private UiElement uvSelectPanel;
        private UiElement copyPastePanel;

        private List<ToggleButton> uvButtons;

        /// <summary>
        /// currentUVChannel is the active channel; currentContextUVChannel is the row the
        /// copy-paste panel was last opened for.
        /// </summary>
        private int currentUVChannel;
        private int currentContextUVChannel;
        /// <summary>
        /// -1 means nothing has been copied; paste is enabled only while this holds a channel
        /// index, and pasting resets it to -1.
        /// </summary>
        private int copyUVChannel = -1;

        private IconButton createButton;
        private IconButton deleteButton;
        private IconButton copyButton;
        private IconButton pasteButton;

        public UVChannelPanel(ToolCommand[] uvIconTextures, SettingKey state)
        {
            this.state = state;
            this.uvIconTextures = uvIconTextures;

            iconTextures = new Texture2D[uvIconTextures.Length];

            for (int i = uvIconTextures.Length - 1;i >= 0;i--)
                iconTextures[i] = TextureCache.Instance().GetTexture(uvIconTextures[i]);

            // The toggle starts with the first channel's icon; reinitHandler then swaps in the
            // stored channel's icon.
            uvToggle = new ToggleButton(uvIconTextures[0]);
            uvToggle.AddClickHandler(uvToggleClickHandler);
            uvToggle.SetAutoSwitch(false);
            uvToggle.SetDeselectEnabled(true);
            uvToggle.SetSelected(true);

            AddChild(uvToggle);

            Panel channelIcon = new Panel(ToolCommand.Value32);
            // Small overlay icon placed 24 px into the toggle.
            channelIcon.SetPosition(24f, 24f);
            uvToggle.AddChild(channelIcon);

            Width.Size = uvToggle.Width.Size;
            Height.Size = uvToggle.Height.Size;

            constructUVSelectPanel();

            constructCopyPastePanel();

            CommandRunner.Instance().A(reinitHandler);
        }

        private void reinitHandler()
        {
            a(uvSelectPanel);
            a(copyPastePanel);

            // The stored index is used directly as an index into uvIconTextures, so it must lie
            // between 0 and the icon count minus one.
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

        protected override void ProcessEvents()
        {
            // While g reports true for uvSelectPanel, a press outside both panels and the toggle
            // passes both panels to a. The toggle is excluded so its click goes only through
            // uvToggleClickHandler.
            if (EventState.Type == EventType.MouseDown && uvSelectPanel.g() && !uvSelectPanel.GetHitRect(uvSelectPanel.m()).Contains(Mouse.Position) && !copyPastePanel.GetHitRect(copyPastePanel.m()).Contains(Mouse.Position) && !uvToggle.GetScreenRect().Contains(Mouse.Position))
            {
                a(uvSelectPanel);
                a(copyPastePanel);
                Invalidate();
            }
        }

        private void constructUVSelectPanel()
        {
            uvButtons = new List<ToggleButton>();

            uvSelectPanel = new UiElement();
            uvSelectPanel.SetX(-1f);
            uvSelectPanel.SetY(30f);

            Panel bg = new Panel(ToolCommand.Value121);
            uvSelectPanel.AddChild(bg);

            Panel label = new Panel(ToolCommand.Value20);
            label.SetX(0f);
            label.SetY(bg.GetY() + bg.Height.Size);
            label.Width.Size = 32;
            // Fixed background height of 124 px, which is four rows of 31 px.
            label.Height.Size = 124;

            uvSelectPanel.AddChild(label);

            for (int i = 0; i < uvIconTextures.Length; i++)
            {
                ToggleButton button = new ToggleButton(uvIconTextures[i], ToolCommand.Value21, ToolCommand.Value23);
                button.SetTooltip("SELECT UV" + (i + 1) + " CHANNEL");
                button.SetShowBackground(true);
                button.SetAutoSwitch(false);
                button.SetDeselectEnabled(true);
                button.AddClickHandler(uvChannelToggleHandler);


                button.SetX(1f);
                // Buttons stack below the header, with channel i at i * 31 px; the tooltip numbers
                // channels from 1.
                button.SetY(label.GetY() + (i * 31));

                uvSelectPanel.AddChild(button);
                uvButtons.Add(button);
            }
        }

        private void constructCopyPastePanel()
        {
            copyPastePanel = new UiElement();

            Panel bg = new Panel(ToolCommand.Value20);
            copyPastePanel.AddChild(bg);

            Panel bg2 = new Panel(ToolCommand.Value23);
            bg2.SetPosition(1, 1);
            copyPastePanel.AddChild(bg2);

            createButton = new IconButton(ToolCommand.Value145, ToolCommand.Value23, ToolCommand.Value18);
            createButton.SetTooltip("CREATE CHANNEL");
            createButton.SetPosition(1, 1);
            createButton.AddClickHandler(createUVButtonHandler);

            copyPastePanel.AddChild(createButton);

            bg2 = new Panel(ToolCommand.Value23);
            // Buttons run left to right, each 1 px after the previous one with a background panel
            // behind it, and separators follow delete and paste; the panel width ends at the last
            // separator.
            bg2.SetPosition(createButton.GetX() + createButton.Width.Size + 1, 1);
            copyPastePanel.AddChild(bg2);

            deleteButton = new IconButton(ToolCommand.Value146, ToolCommand.Value23, ToolCommand.Value18);
            deleteButton.SetTooltip("DELETE CHANNEL");
            deleteButton.SetPosition(createButton.GetX() + createButton.Width.Size + 1, 1);
            deleteButton.AddClickHandler(deleteUVButtonHandler);

            copyPastePanel.AddChild(deleteButton);

            Panel label = new Panel(ToolCommand.Value122);
            label.SetPosition(deleteButton.GetX() + deleteButton.Width.Size, 1);

            copyPastePanel.AddChild(label);

            bg2 = new Panel(ToolCommand.Value23);
            bg2.SetPosition(label.GetX() + label.Width.Size, 1);

            copyPastePanel.AddChild(bg2);

            copyButton = new IconButton(ToolCommand.Value144, ToolCommand.Value23, ToolCommand.Value18);
            copyButton.SetTooltip("COPY CHANNEL");
            copyButton.SetPosition(label.GetX() + label.Width.Size, 1);
            copyButton.AddClickHandler(copyUVButtonHandler);

            copyPastePanel.AddChild(copyButton);

            bg2 = new Panel(ToolCommand.Value23);
            bg2.SetPosition(copyButton.GetX() + copyButton.Width.Size + 1, 1);
            copyPastePanel.AddChild(bg2);

            pasteButton = new IconButton(ToolCommand.Value147, ToolCommand.Value23, ToolCommand.Value18);
            pasteButton.SetTooltip("PASTE CHANNEL");
            pasteButton.SetPosition(copyButton.GetX() + copyButton.Width.Size + 1, 1);
            pasteButton.AddClickHandler(pasteUVButtonHandler);

            copyPastePanel.AddChild(pasteButton);

            label = new Panel(ToolCommand.Value122);
            label.SetPosition(pasteButton.GetX() + pasteButton.Width.Size, 1);

            copyPastePanel.AddChild(label);

            copyPastePanel.Width.Size = label.GetX() + label.Width.Size;
            bg.Width.Size = copyPastePanel.Width.Size;
            bg.Height.Size = 32;

            // Fixed x of -201 + 68 = -133 relative to this widget.
            copyPastePanel.SetX((-201 + 68));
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
                AddChild(uvSelectPanel);
            }
        }

        private void updateButtonTexture()
        {
            // Each button is selected only for the current channel; CommandRunner's a result for
            // the channel sets full opacity when true and half when false.
            for (int i = uvButtons.Count - 1; i >= 0; i--)
            {
                uvButtons[i].SetSelected(i == currentUVChannel);

                bool isEmpty = CommandRunner.Instance().a(i);
                uvButtons[i].Alpha = isEmpty ? 1f : 0.5f;
            }
        }

        private void uvChannelToggleHandler(UiElement sender)
        {
            int index = uvButtons.IndexOf((ToggleButton) sender);

            // Button 0 is the left mouse button; any other button opens the context panel instead.
            if (Event.current.button == 0)
            {
                // Left clicks on a channel for which a returns false are ignored and leave the
                // panel as it is.
                if (!CommandRunner.Instance().a(index))
                    return;

                // Reuses the toggle handler, so whichever of its two branches g selects runs here
                // too.
                uvToggleClickHandler(null);

                // Settings, CommandRunner's A and the toggle icon are touched only when the
                // channel actually changes; the buttons are refreshed either way.
                if (currentUVChannel != index)
                {
                    currentUVChannel = index;

                    EditorSettings.Instance().SetSetting(state, currentUVChannel);

                    CommandRunner.Instance().A(currentUVChannel);

                    uvToggle.SetIcon(uvIconTextures[currentUVChannel]);
                }

                updateButtonTexture();
            }
            else
            {
                // Clicking the same row again while the panel has a parent passes it to a instead
                // of reopening it.
                if (currentContextUVChannel == index && copyPastePanel.Parent != null) //If same, close panel
                {
                    a(copyPastePanel);
                }
                else
                {
                    bool isEmpty = CommandRunner.Instance().a(index);
                    currentContextUVChannel = index;

                    // Aligns the panel with the clicked row: channel 2 gets y = 34 + 2 * 31 = 96.
                    copyPastePanel.SetY(34 + (index * 31));
                    AddChild(copyPastePanel);

                    // Delete and copy are enabled when a returns true for the channel, and create
                    // when it returns false, so the two sets are never enabled together.
                    if (isEmpty)
                    {
                        deleteButton.Enabled = true;
                        copyButton.Enabled = true;
                        createButton.Enabled = false;
                    }
                    else
                    {
                        deleteButton.Enabled = false;
                        copyButton.Enabled = false;
                        createButton.Enabled = true;
                    }

                    pasteButton.Enabled = copyUVChannel != -1;
                }
            }
        }

        private void createUVButtonHandler(UiElement sender)
        {
            // Each action first passes the context panel to a, then works on the channel the panel
            // was opened for.
            a(copyPastePanel);

            CommandRunner.Instance().B(currentContextUVChannel);
            updateButtonTexture();
        }

        private void deleteUVButtonHandler(UiElement sender)
        {
            a(copyPastePanel);

            CommandRunner.Instance().b(currentContextUVChannel);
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

            // Pastes from the copied channel into the context channel, then clears the copy source
            // so paste is disabled the next time the panel opens.
            CommandRunner.Instance().A(copyUVChannel, currentContextUVChannel);

            copyUVChannel = -1;

            updateButtonTexture();
        }
    }
}
