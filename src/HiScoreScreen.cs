/*
 * Draws one hi score page per difficulty: a centered panel with a title, the main game score, the
 * ten time trial scores in two columns of five, and a controls hint. The page number picks the
 * title text and, through StorageManager.getScoreOffset, the block of Score and PlayerName entries
 * to show, with the main game at the offset and levels 1 to 10 right after it. Changing page exits
 * this screen and pushes a new one for the neighbouring page, wrapping at both ends, while A or B
 * stops the hi score music and leaves. The NewBitmap marker goes next to the entry that
 * ScoreManager.newHiScoreLevel and newHiScoreDifficulty point to.
 */
#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
#endregion

namespace Equitunes
{
    /// <summary>
    /// The HiScore screen displays the main game and time trial level hi scores,
    /// one difficulty per page.  Controls to change the page or exit are also displayed here.
    /// </summary>
    class HiScoreScreen : GameScreen
    {
        /// <summary>
        /// Indexed by page, so it needs one entry for each of the PAGES pages.
        /// </summary>
        public static string[] difficultyDescription = { "Beginner", "Equituner" };
        private int page;
        /// <summary>
        /// Pages wrap at this count: going left from page 0 opens page 1, and going right from page
        /// 1 opens page 0.
        /// </summary>
        private int PAGES=2;
        private Color hiScoreBGColor = new Color(0, 90, 100, 245);
        private Color hiScoreTitleColor = Color.LightCoral;
        private Color modeTitleColor = Color.LightGreen;
        private Color scoreColor = Color.LightBlue;
        private Color newColor = Color.Yellow;
        private Color levelColor = Color.MediumOrchid;
        private Color notAvailableColor = Color.LightSalmon;
        private Color unlockColor = Color.LightGreen;
        private Color hintColor = Color.LightSalmon;

        /// <summary>
        /// Constructor.
        /// </summary>
        public HiScoreScreen(int page)
            : base()
        {
            IsPopup = true;
            this.page = page;
        }

        /// <summary>
        /// Handles user input for this screen
        /// </summary>
        /// <param name="input"></param>
        public override void HandleInput(InputState input)
        {
            PlayerIndex playerIndex;

            //previous page
            if (input.IsNewButtonPress(Buttons.DPadLeft, ControllingPlayer, out playerIndex) ||
                input.IsNewButtonPress(Buttons.LeftThumbstickLeft, ControllingPlayer, out playerIndex))
            {
                ExitScreen();
                ScreenManager.AudioManager.playFX("menuVoice");
                // From page 0 the new screen opens page PAGES - 1; otherwise the prefix decrement
                // lowers this screen's own page by one before passing it on.
                ScreenManager.AddScreen(new HiScoreScreen(page == 0 ? PAGES - 1 : --page), playerIndex);
            }

            //next page
            if (input.IsNewButtonPress(Buttons.DPadRight, ControllingPlayer, out playerIndex) ||
                input.IsNewButtonPress(Buttons.LeftThumbstickRight, ControllingPlayer, out playerIndex))
            {
                ExitScreen();
                ScreenManager.AudioManager.playFX("menuVoice");
                // From the last page the new screen opens page 0; otherwise it opens page + 1.
                ScreenManager.AddScreen(new HiScoreScreen(page == PAGES - 1 ? 0 : ++page), playerIndex);
            }

            //exit screen
            if (input.IsNewButtonPress(Buttons.B, ControllingPlayer, out playerIndex) ||
                input.IsNewButtonPress(Buttons.A, ControllingPlayer, out playerIndex))
            {
                // Only this exit path stops the hi score music; page changes do not call it.
                ScreenManager.AudioManager.stopHiScoreMusic();
                ExitScreen();
            }
        }

        /// <summary>
        /// Draws the hi scores of the current page, starting with the main game at the top.
        /// </summary>
        /// <param name="gameTime"></param>
        public override void Draw(GameTime gameTime)
        {
            /**************** BASIC LAYOUT ********************/
            //padding
            int NAME_SCORE_H_PAD = 5;
            int LEVEL_SCORE_H_PAD = 5;
            int SCORES_V_PAD = 15;
            int LEVEL_SCORE_V_SPACE = 5;
            int TITLE_V_SPACE = 12;
            int SUB_TITLE_V_SPACE=5;
            int COLUMNS_H_SPACE = 0;
            int NAME_MAX = 10;
            int SCORE_H_SPACE=5;
            int NEW_BITMAP_V_OFFSET=7;


            //main containing rectangle
            SpriteFont title2Font = ScreenManager.Text3Font;
            SpriteFont message2Font = ScreenManager.Text2Font;
            SpriteFont messageFont = ScreenManager.TextFont;
            SpriteFont instructionFont= ScreenManager.InstructionFont;
            SpriteFont titleFont = ScreenManager.TitleFont;
            SpriteFont controllerFont = ScreenManager.ControllerFont;

            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            Rectangle titleSafeArea = ScreenManager.TitleSafeArea;

            /********************** BEGIN TO DRAW ELEMENTS *************************/
            spriteBatch.Begin();

            //determine x-position of 2 columns in focus rectangle
            int column1Width = (int)(title2Font.MeasureString("level 00 ").X +
                message2Font.MeasureString("0000000 " + "W".PadLeft(NAME_MAX, 'W')).X + LEVEL_SCORE_H_PAD + ScreenManager.NewBitmap.Width);
            // Two columns, each with its padding; a 300 pixel column gives (300 + 5) * 2 + 0 =
            // 610.
            int columnsWidth = (column1Width + NAME_SCORE_H_PAD) * 2 + COLUMNS_H_SPACE;

            String subTitle ="90 seconds time trial";

            //determine height of the rows in focus rectangle
            int columnsHeight = (int)(SCORES_V_PAD +
                 messageFont.MeasureString("HI SCORES").Y + TITLE_V_SPACE +
                 messageFont.MeasureString("main game").Y + SUB_TITLE_V_SPACE +
                 message2Font.MeasureString("W").Y + TITLE_V_SPACE +
                 messageFont.MeasureString(subTitle).Y + SUB_TITLE_V_SPACE +
                 ((message2Font.MeasureString("level").Y) + LEVEL_SCORE_V_SPACE) * 5 +
                 message2Font.MeasureString("press").Y + 15);

                 // The panel is centered on the title safe area using the measured totals.
                 Rectangle focusRectangle = new Rectangle(
                    titleSafeArea.Center.X - columnsWidth / 2,
                    titleSafeArea.Center.Y - columnsHeight / 2,
                    columnsWidth,
                    columnsHeight);

            int firstColumnX = focusRectangle.Left + NAME_SCORE_H_PAD;
            int secondColumnX = firstColumnX + column1Width + COLUMNS_H_SPACE;

            spriteBatch.Draw(ScreenManager.BlankTexture, focusRectangle, hiScoreBGColor);

            int drawingY = focusRectangle.Top+SCORES_V_PAD;

            //HI SCORES BANNER
            ScreenManager.drawStringBorder(spriteBatch, messageFont,
                "HI SCORES - " + difficultyDescription[page],
                new Vector2(focusRectangle.Center.X - (int)(messageFont.MeasureString("HI SCORES - " + difficultyDescription[page]).X / 2), drawingY),
                hiScoreTitleColor);

            drawingY += (int)messageFont.MeasureString("HI SCORES").Y + TITLE_V_SPACE;

            StorageManager.HighScoreData highScoreData = ScreenManager.StorageManager.hiScoreData;

            //MAIN GAME BANNER
            String mainGameString = "main game" + (Guide.IsTrialMode ? " (max " +
                ScoreManager.levelScore[Equitunes.LEVEL_MAX_TRIAL_MODE]+" points in trial mode)" : "");
            ScreenManager.drawStringBorder(spriteBatch, messageFont,
                mainGameString,
                new Vector2((focusRectangle.Center.X - (int)(messageFont.MeasureString(mainGameString).X / 2)), drawingY),
                modeTitleColor);

            drawingY += (int)messageFont.MeasureString(mainGameString).Y + SUB_TITLE_V_SPACE;

            /* MAIN GAME HI SCORE */
            int scoreOffset = ScreenManager.StorageManager.getScoreOffset(page);
            // Names longer than NAME_MAX are cut, so a 14 letter name keeps its first 10 letters;
            // shorter names are used whole.
            String offsetPlayerName = highScoreData.PlayerName[scoreOffset].Substring(0, (highScoreData.
                PlayerName[scoreOffset].Length > NAME_MAX ? NAME_MAX : highScoreData.PlayerName[scoreOffset].Length));
            // Centers the score line by taking half the combined width of a seven digit score and
            // the name.
            int LEVEL_X_OFFSET = (int)(focusRectangle.Center.X - (message2Font.MeasureString("0000000").X +
                message2Font.MeasureString(" " + offsetPlayerName).X) / 2);
            // Scores are zero padded to seven digits, so 4520 shows as 0004520.
            ScreenManager.drawStringBorder(spriteBatch, message2Font,
                highScoreData.Score[scoreOffset].ToString().PadLeft(7, '0') + " " + offsetPlayerName,
                new Vector2(LEVEL_X_OFFSET, drawingY), scoreColor);

            // A newHiScoreLevel of 0 marks a new main game record, and the difficulty also has to
            // match this page.
            if (ScoreManager.newHiScoreLevel==0 && ScoreManager.newHiScoreDifficulty == page)
            {
                // The marker is placed SCORE_H_SPACE pixels past the measured width of the score
                // text and NEW_BITMAP_V_OFFSET pixels lower.
                LEVEL_X_OFFSET += (int)(message2Font.MeasureString(highScoreData.Score[scoreOffset].ToString().PadLeft(7, '0') + " " + offsetPlayerName).X + SCORE_H_SPACE);
                spriteBatch.Draw(ScreenManager.NewBitmap,
                    new Vector2(LEVEL_X_OFFSET, drawingY + NEW_BITMAP_V_OFFSET), newColor);
            }

            drawingY += (int)(message2Font.MeasureString(highScoreData.Score[scoreOffset].ToString().PadLeft(7, '0') + " " + offsetPlayerName).Y + TITLE_V_SPACE);

            /* TIME TRIAL BANNER */
            ScreenManager.drawStringBorder(spriteBatch, messageFont,
                subTitle,
                new Vector2((focusRectangle.Center.X - (int)(messageFont.MeasureString(subTitle).X / 2)), drawingY),
                modeTitleColor);

            drawingY += (int)(messageFont.MeasureString(subTitle).Y + SUB_TITLE_V_SPACE);

            //show up to 5 scores per column
            for (int i = 1; i <= 5; i++)
            {
                /* DISPLAY COLUMN ONE WITH LEVELS 1-5 */
                showScore(firstColumnX, drawingY, i, spriteBatch, message2Font,
                    NAME_SCORE_H_PAD, NAME_MAX, SCORE_H_SPACE, NEW_BITMAP_V_OFFSET, LEVEL_SCORE_V_SPACE, highScoreData, scoreOffset);

                /* DISPLAY COLUMN TWO WITH LEVELS 6-10 */
                drawingY = showScore(secondColumnX, drawingY, i + 5, spriteBatch, message2Font,
                    NAME_SCORE_H_PAD, NAME_MAX, SCORE_H_SPACE, NEW_BITMAP_V_OFFSET, LEVEL_SCORE_V_SPACE, highScoreData, scoreOffset);
            }

            //PRESS BUTTONS TO CHANGE PAGE AND EXIT
            String helpText = "use      or        to change page            or      to exit";
            // The hint row sits one text line plus 10 pixels above the panel bottom and is
            // centered on the measured width of helpText.
            float helpY = focusRectangle.Bottom - ScreenManager.Text2Font.MeasureString("Press").Y - 10;
            float helpX = focusRectangle.Center.X - ScreenManager.Text2Font.MeasureString(helpText).X / 2;
            float symbolY = helpY + 35;
            spriteBatch.DrawString(ScreenManager.Text2Font, helpText,
                new Vector2(helpX, helpY), hintColor);
            // The symbols use fixed x positions while helpText is centered by measurement, so
            // changing the text or its font moves the gaps but not the symbols.
            ScreenManager.symbol(" ", 376, symbolY);
            ScreenManager.symbol("!", 452, symbolY);
            ScreenManager.symbol("'", 761, symbolY);
            ScreenManager.symbol(")", 831, symbolY);

            /************ END DRAW ELEMENTS **************/
            spriteBatch.End();
        }

        /// <summary>
        /// Shows the score at the provided level.
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <param name="levelCounter"></param>
        /// <param name="spriteBatch"></param>
        /// <param name="message2Font"></param>
        public int showScore(int x, int y, int levelCounter, SpriteBatch spriteBatch, SpriteFont message2Font,
            int LEVEL_SCORE_H_PAD, int PLAYER_NAME_LENGTH, int SCORE_H_SPACE, int NEW_BITMAP_V_OFFSET,
            int LEVEL_SCORE_V_SPACE, StorageManager.HighScoreData highScoreData, int scoreOffset)
        {
            // Draws one time trial row and returns y moved down by one row so the caller can stack
            // rows. The label sits 3 pixels lower than the score text, and the score starts after
            // the width of "level 00", which lines up scores for one and two digit levels.
            ScreenManager.drawStringBorder(spriteBatch, ScreenManager.Text3Font, "level " + levelCounter, new Vector2(x, y + 3), levelColor);

            x += (int)ScreenManager.Text3Font.MeasureString("level 00").X;
            // Level n reads entry scoreOffset + n and is cut to PLAYER_NAME_LENGTH characters, the
            // same way as the main game name.
            String playerName = highScoreData.PlayerName[levelCounter + scoreOffset].Substring(0, (highScoreData.PlayerName[levelCounter + scoreOffset].Length > PLAYER_NAME_LENGTH ? PLAYER_NAME_LENGTH : highScoreData.PlayerName[levelCounter + scoreOffset].Length));

            // There are three outcomes: levels above LEVEL_MAX_TRIAL_MODE in trial mode show a
            // notice, levels whose levelScore[levelCounter - 1] is reached by Score[0] or
            // Score[11] show the score, and all others show an unlock hint.
            if (levelCounter > Equitunes.LEVEL_MAX_TRIAL_MODE && Guide.IsTrialMode)
                ScreenManager.drawStringBorder(spriteBatch, message2Font, "not available in trial mode", new Vector2(x, y), notAvailableColor);
            else if (ScreenManager.StorageManager.hiScoreData.Score[0] >= ScoreManager.levelScore[levelCounter - 1] ||
                     ScreenManager.StorageManager.hiScoreData.Score[11] >= ScoreManager.levelScore[levelCounter-1])
            {
                ScreenManager.drawStringBorder(spriteBatch, message2Font,
                    highScoreData.Score[levelCounter + scoreOffset].ToString().PadLeft(7, '0') + " " + playerName,
                        new Vector2(x, y), scoreColor);

                // Same marker rule as the main game: both the level and the page difficulty have
                // to match.
                if (ScoreManager.newHiScoreLevel == levelCounter && ScoreManager.newHiScoreDifficulty == page)
                {
                    x += (int)(message2Font.MeasureString(highScoreData.Score[levelCounter + scoreOffset].ToString().PadLeft(7, '0') + " " + playerName).X +
                        SCORE_H_SPACE);
                    spriteBatch.Draw(ScreenManager.NewBitmap, new Vector2(x, y + NEW_BITMAP_V_OFFSET), newColor);
                }
            }
            else
                ScreenManager.drawStringBorder(spriteBatch, message2Font, "unlock in main game!", new Vector2(x, y), unlockColor);

            // Row height uses Text2Font, which the caller passes in as message2Font, plus
            // LEVEL_SCORE_V_SPACE.
            y += (int)(ScreenManager.Text2Font.MeasureString("level").Y + LEVEL_SCORE_V_SPACE);
            return y;
        }

    }
}
