/*
 * Base for the pop-up menus. It keeps a list of MenuEntry objects and a selected index, passes
 * select, left and right presses on to the selected entry, and closes the screen on cancel.
 * Derived classes fill MenuEntries and may override the On methods. Each frame, Update tells every
 * entry whether it is selected. Draw sizes a translucent panel from the title, the entries and a
 * footer hint line, centres it in the title safe area and draws everything inside it. changeValue
 * chooses between the footer hint for entries whose value changes with left and right and the hint
 * for plain choose-style menus.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;

namespace Equitunes
{
    /// <summary>
    /// Base class for screens that contain a menu of options. The user can
    /// move up and down to select an entry, or cancel to back out of the screen.
    /// </summary>
    abstract class MenuScreen : GameScreen
    {
        List<MenuEntry> menuEntries = new List<MenuEntry>();
        /// <summary>
        /// Index into menuEntries, wrapped by HandleInput so it stays between 0 and Count-1 once
        /// entries exist.
        /// </summary>
        int selectedEntry = 0;
        string menuTitle;
        /// <summary>
        /// Chooses which footer hint Draw shows and which width term it uses; it is only set by the
        /// constructor.
        /// </summary>
        bool changeValue;

        /// <summary>
        /// Gets the list of menu entries, so derived classes can add
        /// or change the menu contents.
        /// </summary>
        protected IList<MenuEntry> MenuEntries
        {
            get { return menuEntries; }
        }


        /// <summary>
        /// Constructor.
        /// </summary>
        public MenuScreen(string menuTitle, bool changeValue)
        {
            this.menuTitle = menuTitle;
            this.changeValue = changeValue;

            // Opening fades in over half a second, while closing takes a tenth of a second.
            TransitionOnTime = TimeSpan.FromSeconds(0.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.1);
        }

        /// <summary>
        /// Responds to user input, changing the selected entry and accepting
        /// or cancelling the menu.
        /// </summary>
        public override void HandleInput(InputState input)
        {
            // Move to the previous menu entry?
            if (input.IsMenuUp(ControllingPlayer))
            {
                selectedEntry--;
                this.ScreenManager.AudioManager.playFX("menuVoice");

                // Moving up from entry 0 gives -1, which wraps to the last entry; with 4 entries
                // it becomes 3.
                if (selectedEntry < 0)
                    selectedEntry = menuEntries.Count - 1;
            }

            // Move to the next menu entry?
            if (input.IsMenuDown(ControllingPlayer))
            {
                selectedEntry++;
                this.ScreenManager.AudioManager.playFX("menuVoice");

                // Moving down past the last entry wraps to 0; with 4 entries, 3 goes to 4 and then
                // to 0.
                if (selectedEntry >= menuEntries.Count)
                    selectedEntry = 0;
            }

            // Accept or cancel the menu? We pass in our ControllingPlayer, which may
            // either be null (to accept input from any player) or a specific index.
            // If we pass a null controlling player, the InputState helper returns to
            // us which player actually provided the input. We pass that through to
            // OnSelectEntry and OnCancel, so they can tell which player triggered them.
            PlayerIndex playerIndex;
            if (input.IsMenuSelect(ControllingPlayer, out playerIndex))
            {
                OnSelectEntry(selectedEntry, playerIndex);
            }
            // Left and right count only new presses, so holding the stick changes a value once per
            // press.
            if (input.IsNewButtonPress(Buttons.DPadLeft, ControllingPlayer, out playerIndex) ||
                input.IsNewButtonPress(Buttons.LeftThumbstickLeft, ControllingPlayer, out playerIndex))
            {
                OnEntryLeft(selectedEntry, playerIndex);
            }
            if (input.IsNewButtonPress(Buttons.DPadRight, ControllingPlayer, out playerIndex) ||
                input.IsNewButtonPress(Buttons.LeftThumbstickRight, ControllingPlayer, out playerIndex))
            {
                OnEntryRight(selectedEntry, playerIndex);
            }
            if (input.IsMenuCancel(ControllingPlayer, out playerIndex))
            {
                OnCancel(playerIndex);
            }
        }


        /// <summary>
        /// Virtual method responding to the Select event. This can be
        /// overriden by derived classes to add customized behavior for
        /// particular menu entries.
        /// </summary>
        protected virtual void OnSelectEntry(int entryIndex, PlayerIndex playerIndex)
        {
            // By default each MenuEntry handles its own select, left and right, always for the
            // entry currently held in selectedEntry.
            menuEntries[selectedEntry].OnSelectEntry(playerIndex);
        }

        protected virtual void OnEntryLeft(int entryIndex, PlayerIndex playerIndex)
        {
            menuEntries[selectedEntry].OnEntryLeft(playerIndex);
        }

        protected virtual void OnEntryRight(int entryIndex, PlayerIndex playerIndex)
        {
            menuEntries[selectedEntry].OnEntryRight(playerIndex);
        }

        /// <summary>
        /// When the user cancels the menu, exit the menu
        /// </summary>
        protected virtual void OnCancel(PlayerIndex playerIndex)
        {
            // Removes this menu and returns to the screen below it.
            ExitScreen();
        }


        /// <summary>
        /// Helper overload makes it easy to use OnCancel as a MenuEntry event handler.
        /// </summary>
        protected void OnCancel(object sender, PlayerIndexEventArgs e)
        {
            // Matches the event handler signature, so OnCancel can be subscribed directly to an
            // event such as a Back entry being selected.
            OnCancel(e.PlayerIndex);
        }


        /// <summary>
        /// Allows the screen the chance to update the menu entries.
        /// </summary>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            // Update each nested MenuEntry object.
            for (int i = 0; i < menuEntries.Count; i++)
            {
                // An entry counts as selected only while IsActive is true, so a menu without focus
                // shows no highlight.
                bool isSelected = IsActive && (i == selectedEntry);
                menuEntries[i].Update(this, isSelected, gameTime);
            }
        }

        /// <summary>
        /// Draws the menu.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = this.ScreenManager.SpriteBatch;
            SpriteFont textFont = this.ScreenManager.TextFont;
            SpriteFont text2Font = this.ScreenManager.Text2Font;
            SpriteFont controllerFont = this.ScreenManager.ControllerFont;

            const int ENTRY_SPACE = 4;
            const int FREE_SPACE = 15;
            const int COMMAND_BORDER = 10;
            const int BORDER_X = 30;

            const float CONTROLLER_SCALE = 0.2f;
            const float CONTROLLER_BUTTON_SCALE = 0.4f;

            // The width covers the whole footer row: border, "use", a glyph, "or", a second glyph,
            // the hint text (plus a third glyph for menus without changeValue) and border, with 10
            // pixel gaps between them. The panel is sized to fit this hint line rather than the
            // entries.
            int menuWidth = (int)(BORDER_X + text2Font.MeasureString("use").X + 10
                                      + controllerFont.MeasureString(" ").X * CONTROLLER_SCALE + 10
                                      + text2Font.MeasureString("or").X + 10
                                      + controllerFont.MeasureString("!").X * CONTROLLER_SCALE + 10
                                      + (changeValue ? text2Font.MeasureString("to select a voice and change its value").X : 15 + text2Font.MeasureString("to select a voice to choose").X
                                                            + controllerFont.MeasureString("'").X * 0.3f) + BORDER_X);

            // The height starts with the title block and the footer, then the loop adds each
            // entry's text height plus ENTRY_SPACE, which is 4.
            int menuHeight = (int)(COMMAND_BORDER + textFont.MeasureString(menuTitle).Y + FREE_SPACE
                                                     + text2Font.MeasureString("use").Y + COMMAND_BORDER);

            for (int i = 0; i < menuEntries.Count; ++i)
            {
                menuHeight += (int)(text2Font.MeasureString(menuEntries[i].Text).Y + ENTRY_SPACE);
            }

            Rectangle titleSafeArea = this.ScreenManager.TitleSafeArea;
            // Centres the panel on the title safe area in both directions.
            Rectangle menuRect = new Rectangle(titleSafeArea.Center.X - menuWidth / 2,
                                               this.ScreenManager.TitleSafeArea.Center.Y - menuHeight / 2,
                                               menuWidth, menuHeight);

            spriteBatch.Begin();
            // BlankTexture is stretched over menuRect with alpha 230, giving a mostly opaque panel
            // behind the text.
            spriteBatch.Draw(this.ScreenManager.BlankTexture, menuRect, new Color(0, 90, 100, 230));

            int y = menuRect.Top + COMMAND_BORDER;
            ScreenManager.drawStringBorder(spriteBatch, textFont, menuTitle, new Vector2(this.ScreenManager.TitleSafeArea.Center.X - textFont.MeasureString(menuTitle).X / 2, y), Color.Yellow, 255);

            y += (int)(FREE_SPACE + textFont.MeasureString(menuTitle).Y);
            // draw each entry
            for (int i = 0; i < menuEntries.Count; i++)
            {
                MenuEntry menuEntry = menuEntries[i];
                bool isSelected = IsActive && (i == selectedEntry);
                // Each entry is centred horizontally, and y moves down by the same amount
                // menuHeight reserved for it, so the entries fill exactly the space counted
                // earlier.
                menuEntry.Draw(this, new Vector2(this.ScreenManager.TitleSafeArea.Center.X - text2Font.MeasureString(menuEntry.Text).X / 2, y), isSelected, gameTime);

                // adjust for vertical space needed for other menu entries
                y += (int)(text2Font.MeasureString(menuEntry.Text).Y + ENTRY_SPACE);
            }

            float x = menuRect.Left + BORDER_X;
            // symbolY is the vertical position for the controller glyphs, placed relative to the
            // hint text's y by half a glyph height at CONTROLLER_BUTTON_SCALE plus 35.
            float symbolY = y - controllerFont.MeasureString("'").Y * CONTROLLER_BUTTON_SCALE / 2 + 35;

            spriteBatch.DrawString(text2Font, "use", new Vector2(x, y), Color.LightSalmon);
            // After each piece, x moves right by that piece's measured width plus a 10 pixel gap,
            // using the same terms summed in menuWidth.
            x += text2Font.MeasureString("use").X + 10;

            spriteBatch.DrawString(controllerFont, " ", new Vector2(x + 2, symbolY), Color.White, 0f, new Vector2(0, 0), CONTROLLER_SCALE, SpriteEffects.None, 0f);
            x += controllerFont.MeasureString(" ").X * CONTROLLER_SCALE + 10;

            spriteBatch.DrawString(text2Font, "or", new Vector2(x, y), Color.LightSalmon);
            x += text2Font.MeasureString("or").X + 10;

            spriteBatch.DrawString(controllerFont, "!", new Vector2(x, symbolY), Color.White, 0f, new Vector2(0, 0), CONTROLLER_SCALE, SpriteEffects.None, 0f);
            x += controllerFont.MeasureString("!").X * CONTROLLER_SCALE + 10;

            if (changeValue)
            {
                spriteBatch.DrawString(text2Font, "to select a voice and change its value", new Vector2(x, y), Color.LightSalmon);
            }
            else
            {
                spriteBatch.DrawString(text2Font, "to select a voice", new Vector2(x, y), Color.LightSalmon);
                x += text2Font.MeasureString("to select a voice").X + 10;

                // The third glyph is drawn at scale 0.35 and 12 pixels higher than the other two.
                spriteBatch.DrawString(controllerFont, "'", new Vector2(x, symbolY - 12), Color.White, 0f, new Vector2(0, 0), 0.35f, SpriteEffects.None, 0f);
                x += controllerFont.MeasureString("'").X * 0.35f + 5;

                spriteBatch.DrawString(text2Font, "to choose", new Vector2(x, y), Color.LightSalmon);
            }

            spriteBatch.End();
        }
    }
}
