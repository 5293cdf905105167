/*
 * Shows a centered popup with a message and a confirm/cancel hint, and reports the player's choice
 * through the Accepted and Cancelled events. HandleInput raises at most one of these events per
 * frame, passes on the index of the player who pressed, and then exits the screen, so handlers run
 * before the exit starts. Draw sizes the panel to the wider of the message and the hint row and
 * stacks the two inside it.
 */
#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
#endregion

namespace Equitunes
{
    /// <summary>
    /// The MessageBox screen is a popup that shows a message and lets the player
    /// confirm or cancel it.
    /// </summary>
    class MessageBoxScreen : GameScreen
    {
        /// <summary>
        /// Raised on menu select; handlers get the index of the confirming player through
        /// PlayerIndexEventArgs.
        /// </summary>
        public event EventHandler<PlayerIndexEventArgs> Accepted;
        public event EventHandler<PlayerIndexEventArgs> Cancelled;

        private string message;

        private Color bgColor = new Color(0, 90, 100, 215);
        private Color messageColor = Color.Yellow;
        private Color hintColor = Color.LightSalmon;

        public MessageBoxScreen(string message)
        {
            this.message = message;
            IsPopup = true;
            TransitionOnTime = TimeSpan.FromSeconds(0.2);
            TransitionOffTime = TimeSpan.FromSeconds(0.2);
        }

        public override void HandleInput(InputState input)
        {
            PlayerIndex playerIndex;

            // We pass in our ControllingPlayer, which may either be null (to
            // accept input from any player) or a specific index. If we pass a null
            // controlling player, the InputState helper returns to us which player
            // actually provided the input. We pass that through to our Accepted and
            // Cancelled events, so they can tell which player triggered them.
            if (input.IsMenuSelect(ControllingPlayer, out playerIndex))
            {
                // With no subscribers no event is raised, but the screen still exits.
                if (Accepted != null)
                    Accepted(this, new PlayerIndexEventArgs(playerIndex));

                ExitScreen();
            }
            else if (input.IsMenuCancel(ControllingPlayer, out playerIndex))
            {
                // Cancel is checked only when select was not pressed, so a frame with both raises
                // Accepted alone.
                if (Cancelled != null)
                    Cancelled(this, new PlayerIndexEventArgs(playerIndex));

                ExitScreen();
            }
        }

        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            SpriteFont messageFont = ScreenManager.TextFont;
            SpriteFont message2Font = ScreenManager.Text2Font;
            SpriteFont controllerFont = ScreenManager.ControllerFont;

            // Darkens the screens below by two thirds of the transition alpha, which is 170 at a
            // full 255.
            ScreenManager.FadeBackBufferToBlack(TransitionAlpha*2/ 3);
            float CONTROLLER_SCALE = 0.35f;

            // Total width of the hint row as drawn below: each text segment and scaled glyph plus
            // the 10, 7, 15 and 7 pixel gaps; it has to change whenever those calls change.
            int promtWidth = (int)(message2Font.MeasureString("press").X + 10 +
                controllerFont.MeasureString("'").X * CONTROLLER_SCALE + 7 +
                message2Font.MeasureString("to confirm").X + 15 +
                controllerFont.MeasureString(")").X * CONTROLLER_SCALE + 7 +
                message2Font.MeasureString("to cancel").X);

            float messageWidth= messageFont.MeasureString(message).X;

            // The panel takes the wider of the message and the hint plus 10 pixels on each side,
            // so a 300 pixel message and a 420 pixel hint give 440.
            int barWidth = (int)(messageWidth > promtWidth ? messageWidth : promtWidth)+20;

            // Height is 10 pixels above the message, the message, 10 pixels between, the hint line
            // and 10 pixels below.
            int barHeight = (int)(messageFont.MeasureString(message).Y + 20 +
                message2Font.MeasureString("press").Y)+10;

            Rectangle titleSafeArea = ScreenManager.TitleSafeArea;
            Rectangle focusRectangle = new Rectangle(titleSafeArea.Center.X - (barWidth/2),
                ScreenManager.TitleSafeArea.Center.Y - (barHeight/2), barWidth, barHeight);

            spriteBatch.Begin();
            spriteBatch.Draw(ScreenManager.BlankTexture, focusRectangle, bgColor);
            // The message is centered using the width measured earlier and placed 10 pixels below
            // the panel top.
            ScreenManager.drawStringBorder(spriteBatch, messageFont, message,
                new Vector2(focusRectangle.Center.X - messageWidth/2, focusRectangle.Top + 10), messageColor);

            // The hint row starts at the left padding rather than being centered, so with a wide
            // message it stays at the left edge.
            float x = focusRectangle.Left + 10;
            float y = focusRectangle.Top + 10 + messageFont.MeasureString(message).Y + 10;
            // The glyph y is raised by half the glyph height at 0.35 scale and lowered 17 pixels,
            // the same alignment GameplayVideoScreen uses.
            float symbolY = y - (controllerFont.MeasureString("'").Y * CONTROLLER_SCALE / 2) + 17;

            spriteBatch.DrawString(message2Font, "press ", new Vector2(x, y), hintColor);
            x += message2Font.MeasureString("press").X + 10;
            spriteBatch.DrawString(controllerFont, "'", new Vector2(x, symbolY),
                Color.White, 0, new Vector2(0, 0), CONTROLLER_SCALE, SpriteEffects.None, 0);
            x+= controllerFont.MeasureString("'").X * CONTROLLER_SCALE + 7;

            spriteBatch.DrawString(message2Font, "to confirm", new Vector2(x, y), hintColor);
            x += message2Font.MeasureString("to confirm").X + 15;

            spriteBatch.DrawString(controllerFont, ")", new Vector2(x, symbolY),
                Color.White, 0, new Vector2(0, 0), CONTROLLER_SCALE, SpriteEffects.None, 0);
            x += controllerFont.MeasureString(")").X * CONTROLLER_SCALE + 7;

            spriteBatch.DrawString(message2Font, "to cancel", new Vector2(x, y), hintColor);

            spriteBatch.End();
        }
    }
}
