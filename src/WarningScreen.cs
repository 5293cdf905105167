/*
 * Shows a popup notice with a red "Notice" title, each string of the given array centred on its
 * own line, and a "press … to close" hint, over a backdrop darkened in step with the screen's
 * fade. The constructor sets the static open flag. HandleInput raises Accepted when menu-select
 * input arrives, then clears the flag and exits the screen. Draw recomputes the box size every
 * frame from the sentences and the hint row, so the array must hold at least one string.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;


namespace Equitunes
{
    class WarningScreen : GameScreen
    {
        /// <summary>
        /// Shared by all instances. Each constructor sets it to true and any acceptance sets it to
        /// false, so it reflects the latest open or close rather than a count of open notices.
        /// </summary>
        public static bool windowIsOpen;
        string[] sentences;


        /// <summary>
        /// Event raised when the player accepts the message box.
        /// </summary>
        public event EventHandler<PlayerIndexEventArgs> Accepted;


        // Colors
        Color bgColor = new Color(0, 90, 100, 215);
        Color titleColor = Color.Red;
        Color messageColor = Color.Yellow;
        Color hintColor = Color.LightSalmon;



        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="sentences">The lines of text to show.</param>
        public WarningScreen(string[] sentences)
        {

            IsPopup = true;
            this.sentences = sentences;
            windowIsOpen = true;
           
            TransitionOnTime = TimeSpan.FromSeconds(0.2);
            TransitionOffTime = TimeSpan.FromSeconds(0.2);

        }

        /// <summary>
        /// Responds to user input, accepting the message box.
        /// </summary>
        public override void HandleInput(InputState input)
        {
            PlayerIndex playerIndex;

            // We pass in our ControllingPlayer, which may either be null (to
            // accept input from any player) or a specific index. If we pass a null
            // controlling player, the InputState helper returns to us which player
            // actually provided the input. We pass that through to our Accepted
            // event, so it can tell which player triggered it.
            if (input.IsMenuSelect(ControllingPlayer, out playerIndex))
            {
                // Raise the accepted event, then exit the message box.
                if (Accepted != null)
                {
                    Accepted(this, new PlayerIndexEventArgs(playerIndex));
                }

                // Cleared only after Accepted has run, so handlers still see the flag as true.
                windowIsOpen = false;
                ExitScreen();
            }

        }


        /// <summary>
        /// Draws the message box.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            SpriteFont font = ScreenManager.TextFont;
            SpriteFont font2 = ScreenManager.Text2Font;
            SpriteFont controllerFont = ScreenManager.ControllerFont;


            // Darkens the screens underneath to two thirds of the transition alpha, so the
            // backdrop fades with the 0.2-second transitions.
            ScreenManager.FadeBackBufferToBlack(TransitionAlpha * 2 / 3);




            float controllerScale = 0.35f;



            float hintWidth = font2.MeasureString("press").X + 10 + controllerFont.MeasureString("'").X * controllerScale + 7 + font2.MeasureString("to close").X;
            // The box is as wide as the widest sentence or the hint row, plus 20 pixels; an
            // empty array makes this index throw.
            float w = font.MeasureString(sentences[0]).X;
            for (int f = 1; f < sentences.Length; f++)
                w = Math.Max(w, font.MeasureString(sentences[f]).X);
            int width = (int)((w > hintWidth ? w : hintWidth) + 20);
            // Gives one row of the first sentence's height to the title and to each sentence, then
            // adds 20 pixels, the hint height and 10 more.
            int height = (int)(font.MeasureString(sentences[0]).Y * (sentences.Length + 1) + 20 + font2.MeasureString("press").Y) + 10;

            Rectangle backgroundRectangle = new Rectangle(ScreenManager.TitleSafeArea.Center.X - width / 2,
                ScreenManager.TitleSafeArea.Center.Y - height / 2,
                width,
                height);





            spriteBatch.Begin();
            spriteBatch.Draw(ScreenManager.BlankTexture, backgroundRectangle, bgColor);

            //Notice
            ScreenManager.drawStringBorder(spriteBatch, font, "Notice",
                new Vector2(backgroundRectangle.Center.X - font.MeasureString("Notice").X / 2,
                    backgroundRectangle.Top + 10), titleColor, 255);

            // Running y position, starting just below the title and advancing by each sentence's
            // own measured height.
            float y = backgroundRectangle.Top + 10 + font.MeasureString("Notice").Y;

            for (int f = 0; f < sentences.Length; f++)
            {
                ScreenManager.drawStringBorder(spriteBatch, font, sentences[f],
                new Vector2(backgroundRectangle.Center.X - font.MeasureString(sentences[f]).X / 2, y), messageColor, 255);
                y += font.MeasureString(sentences[f]).Y;
            }



            /* Hint */
            float x = backgroundRectangle.Center.X -
                (controllerFont.MeasureString("'").X * controllerScale + font2.MeasureString("press to close").X + 17) / 2;

            // Leaves a 10-pixel gap above the hint. The hint's start x was centred on the glyph's
            // scaled width plus "press to close" plus 17 pixels of spacing.
            y += 10;


            // The controller glyph is drawn at 0.35 scale, so its y is raised by half its scaled
            // height and lowered 18 pixels to line up with the hint text.
            float symbolY = y - controllerFont.MeasureString("'").Y * controllerScale / 2 + 18;

            spriteBatch.DrawString(font2, "press ", new Vector2(x, y), hintColor);
            // Steps past "press" plus 12 pixels, because the trailing space in "press " is not
            // measured.
            x += font2.MeasureString("press").X + 12;

            spriteBatch.DrawString(controllerFont, "'", new Vector2(x, symbolY), Color.White, 0f, new Vector2(0,0),
                controllerScale, SpriteEffects.None, 0);

            // Steps past the scaled glyph plus a 7-pixel gap before drawing "to close".
            x += controllerFont.MeasureString("'").X * controllerScale + 7;
            spriteBatch.DrawString(font2, "to close", new Vector2(x, y), hintColor);




            spriteBatch.End();
        }





    }


}
