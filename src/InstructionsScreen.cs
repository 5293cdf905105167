/*
 * Draws a popup panel of help text sized to fit its page, and turns pages by replacing itself. The
 * page number given at construction indexes pageTitles and pageLines. Draw measures the title,
 * every line and the hint row to size a panel centred on the title-safe area, then draws them top
 * to bottom inside one sprite batch. HandleInput exits this screen and pushes a fresh
 * InstructionsScreen for the neighbouring page, tied to the pad that pressed, so each instance
 * only ever shows one page.
 */
#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
#endregion

namespace Equitunes
{
    /// <summary>
    /// The How To Play screen shows the rules and the controls, one page at a time, in a popup
    /// over the title screen. Left and right turn the page, A or B closes it.
    /// </summary>
    class InstructionsScreen : GameScreen
    {
        /// <summary>
        /// Titles and line sets share the page index, so both arrays must hold as many pages as
        /// PAGES says.
        /// </summary>
        private static string[] pageTitles = { "HOW TO PLAY - THE GAME", "HOW TO PLAY - CONTROLS" };

        /// <summary>
        /// Built when the type is first used, from the constants of the grid, cell and score
        /// classes, so the text follows any change to those values.
        /// </summary>
        private static string[][] pageLines =
        {
            new string[]
            {
                "The grid has " + CellGrid.GRID_ROWS + " rows of " + CellGrid.GRID_COLUMNS + " cells: the red cells are yours,",
                "the blue ones are fixed cells placed by the CPU with 1 to " + Cell.MAX_BARS + " bars.",
                "A fixed cell turns green when the bars of your cells to its left,",
                "right, above and below it add up to its own bars.",
                "The beat runs over the grid, two laps a round. At the round's end the",
                "green cells are cleared for " + ScoreManager.CLEAR_CELL_POINTS + " points each and new fixed cells arrive:",
                "6 or 8 at the start, 5 or 7 each round, by difficulty.",
                "Clear every fixed cell to end the round at once: " + ScoreManager.CLEAR_ALL_CELLS_POINTS + " points a cell",
                "and " + ScoreManager.BEAT_BONUS + " points for each beat left. A bomb every " + ScoreManager.POINTS_FOR_BOMB + " points.",
                "The game ends when no free cell is left. In the main game the level",
                "and tempo rise with the score; a time trial lasts " + Equitunes.TIME_TRIAL_SECONDS + " seconds.",
            },
            new string[]
            {
                "left stick or D-pad: move the cursor",
                "A: add a bar (up to " + Cell.MAX_BARS + ", then none)",
                "B: remove the bars",
                "X: use a bomb on a fixed cell",
                "Y: show hints",
                "right stick, or LT with left stick or D-pad: shift the row or column",
                "Start or Back: pause",
            },
        };

        /// <summary>
        /// Hint pieces: text at even indices, controller glyphs at odd ones.
        /// </summary>
        private static string[] hint = { "use", " ", "or", "!", "to change page", "'", "or", ")", "to close" };

        /// <summary>
        /// Fixed for the life of the instance; a page turn makes a new screen instead of changing
        /// it.
        /// </summary>
        private int page;
        /// <summary>
        /// Wrap-around bound for page turns: left from page 0 gives 1, right from page 1 gives 0.
        /// </summary>
        private int PAGES = 2;
        /// <summary>
        /// Alpha 245 of 255 keeps the panel nearly opaque over the screen below.
        /// </summary>
        private Color instructionsBGColor = new Color(0, 90, 100, 245);
        private Color titleColor = Color.LightCoral;
        private Color textColor = Color.LightBlue;
        private Color hintColor = Color.LightSalmon;

        public InstructionsScreen(int page)
        {
            // As a popup it does not mark lower screens covered, so the title screen keeps drawing
            // beneath the panel while only this screen receives input.
            IsPopup = true;
            this.page = page;
        }

        public override void HandleInput(InputState input)
        {
            PlayerIndex playerIndex;

            //previous page
            if (input.IsNewButtonPress(Buttons.DPadLeft, ControllingPlayer, out playerIndex) ||
                input.IsNewButtonPress(Buttons.LeftThumbstickLeft, ControllingPlayer, out playerIndex))
            {
                // TransitionOffTime is never set here and stays zero, so ExitScreen removes this
                // screen at once, before its replacement is pushed.
                ExitScreen();
                ScreenManager.AudioManager.playFX("menuVoice");
                // playerIndex is the pad that pressed, and it becomes the new screen's controlling
                // player; with a null ControllingPlayer any pad can turn the page.
                ScreenManager.AddScreen(new InstructionsScreen(page == 0 ? PAGES - 1 : page - 1), playerIndex);
            }

            //next page
            if (input.IsNewButtonPress(Buttons.DPadRight, ControllingPlayer, out playerIndex) ||
                input.IsNewButtonPress(Buttons.LeftThumbstickRight, ControllingPlayer, out playerIndex))
            {
                ExitScreen();
                ScreenManager.AudioManager.playFX("menuVoice");
                ScreenManager.AddScreen(new InstructionsScreen(page == PAGES - 1 ? 0 : page + 1), playerIndex);
            }

            //exit screen
            if (input.IsNewButtonPress(Buttons.B, ControllingPlayer, out playerIndex) ||
                input.IsNewButtonPress(Buttons.A, ControllingPlayer, out playerIndex))
            {
                ExitScreen();
            }
        }

        public override void Draw(GameTime gameTime)
        {
            const int BORDER = 20;
            const int LINE_SPACE = 4;
            const int GAP = 10;
            const float CONTROLLER_SCALE = 0.35f;

            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            SpriteFont titleFont = ScreenManager.TextFont;
            SpriteFont instructionFont = ScreenManager.InstructionFont;
            SpriteFont hintFont = ScreenManager.Text2Font;
            SpriteFont controllerFont = ScreenManager.ControllerFont;
            string[] lines = pageLines[page];

            // The panel is as wide as the widest of the title, the lines and the hint row.
            float hintWidth = 0;
            // Every piece adds GAP, the last one included, so the nine pieces carry 90 pixels of
            // gaps and the row is centred with that trailing gap counted. Glyph widths are scaled
            // by CONTROLLER_SCALE to match how symbol draws them.
            for (int i = 0; i < hint.Length; i++)
                hintWidth += (i % 2 == 0 ? hintFont.MeasureString(hint[i]).X : controllerFont.MeasureString(hint[i]).X * CONTROLLER_SCALE) + GAP;

            float width = Math.Max(titleFont.MeasureString(pageTitles[page]).X, hintWidth);
            // Height starts with the title, the gap below it and one hint line; each text line
            // then adds its own height plus LINE_SPACE.
            float height = titleFont.MeasureString(pageTitles[page]).Y + GAP + hintFont.MeasureString("use").Y;
            foreach (string line in lines)
            {
                width = Math.Max(width, instructionFont.MeasureString(line).X);
                height += instructionFont.MeasureString(line).Y + LINE_SPACE;
            }

            Rectangle titleSafeArea = ScreenManager.TitleSafeArea;
            // Centred on the title-safe area with BORDER on every side: a 600 by 300 block centred
            // at (640, 360) gives left 640 - 300 - 20 = 320, top 360 - 150 - 20 = 190, and a 640
            // by 340 panel.
            Rectangle focusRectangle = new Rectangle(
                titleSafeArea.Center.X - (int)(width / 2) - BORDER,
                titleSafeArea.Center.Y - (int)(height / 2) - BORDER,
                (int)width + 2 * BORDER,
                (int)height + 2 * BORDER);

            spriteBatch.Begin();
            spriteBatch.Draw(ScreenManager.BlankTexture, focusRectangle, instructionsBGColor);

            float y = focusRectangle.Top + BORDER;
            // The title is centred on the panel; the lines below are left-aligned at the inner
            // border.
            ScreenManager.drawStringBorder(spriteBatch, titleFont, pageTitles[page],
                new Vector2(focusRectangle.Center.X - titleFont.MeasureString(pageTitles[page]).X / 2, y), titleColor);
            y += titleFont.MeasureString(pageTitles[page]).Y + GAP;

            foreach (string line in lines)
            {
                spriteBatch.DrawString(instructionFont, line, new Vector2(focusRectangle.Left + BORDER, y), textColor);
                y += instructionFont.MeasureString(line).Y + LINE_SPACE;
            }

            // Glyphs are raised by half their scaled height and lowered to line up with the text.
            float x = focusRectangle.Center.X - hintWidth / 2;
            float symbolY = y - controllerFont.MeasureString("'").Y * CONTROLLER_SCALE / 2 + 17;
            // Even pieces are text drawn at y; odd pieces are glyphs drawn at symbolY by
            // ScreenManager.symbol through the same shared sprite batch, which is why this loop
            // runs before End.
            for (int i = 0; i < hint.Length; i++)
            {
                if (i % 2 == 0)
                {
                    spriteBatch.DrawString(hintFont, hint[i], new Vector2(x, y), hintColor);
                    x += hintFont.MeasureString(hint[i]).X + GAP;
                }
                else
                {
                    ScreenManager.symbol(hint[i], x, symbolY);
                    x += controllerFont.MeasureString(hint[i]).X * CONTROLLER_SCALE + GAP;
                }
            }

            spriteBatch.End();
        }
    }
}
