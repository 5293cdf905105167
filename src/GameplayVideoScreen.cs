/*
 * Shows a looping gameplay video in a popup panel with a hint row for pausing and leaving.
 * LoadContent creates the VideoPlayer and starts it at the stored music volume. HandleInput
 * toggles pause on A, and on B exits the screen and disposes the player. Draw fetches the player's
 * current frame on every call, sizes one panel from the video dimensions plus one hint line, puts
 * the video at the top of the panel and centers the hint row along its bottom.
 */
#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
#endregion

namespace Equitunes
{
    /// <summary>
    /// This screen plays the gameplay video in a popup.
    ///
    /// It loads the video, plays it in a loop, lets the player pause or resume it,
    /// and disposes the player when the screen is left.
    /// </summary>
    class GameplayVideoScreen : GameScreen
    {
        /// <summary>
        /// Created in LoadContent and disposed on exit; HandleInput and Draw both use it, so both
        /// depend on LoadContent having run.
        /// </summary>
        VideoPlayer videoPlayer;
        private Color videoBGColor = new Color(0, 90, 100, 230);
        private Color hintColor = Color.LightSalmon;

        #region Initialization
        public GameplayVideoScreen()
        {

            IsPopup = true;
            TransitionOnTime = TimeSpan.FromSeconds(.7);
        }

        public override void HandleInput(InputState input)
        {
            PlayerIndex playerIndex;

            //exit screen
            if (input.IsNewButtonPress(Buttons.B, ControllingPlayer, out playerIndex))
            {
                ExitScreen();
                videoPlayer.Dispose();
            }

            //play or pause video
            if (input.IsNewButtonPress(Buttons.A, ControllingPlayer, out playerIndex))
            {
                if (videoPlayer.State == MediaState.Paused)
                    videoPlayer.Resume();
                else
                    videoPlayer.Pause();
            }
        }

        public override void LoadContent()
        {
            videoPlayer = new VideoPlayer();
            videoPlayer.IsLooped = true;
            // The stored volume is divided by 10, so a setting of 7 gives the player a volume of
            // 0.7f.
            videoPlayer.Volume = ScreenManager.StorageManager.gameSettings.musicVolume / 10.0f;
            videoPlayer.Play(ScreenManager.GameplayVideo);
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
        }
        #endregion

        #region Draw


        /// <summary>
        /// Draws the video screen.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;

            // If the game is transitioning on or off, fade it out to black.
            ScreenManager.FadeBackBufferToBlack(TransitionAlpha*2/3);

            // Panel height is the video height plus one text line and a 10 pixel gap, centered on
            // both axes of the title safe area; a 640 by 360 video with a 30 pixel line gives a
            // 640 by 400 panel.
            Rectangle focusRectangle = new Rectangle(ScreenManager.TitleSafeArea.
                Center.X - ScreenManager.GameplayVideo.Width / 2, (int)(ScreenManager.TitleSafeArea.Center.Y -
                (ScreenManager.GameplayVideo.Height+ScreenManager.Text2Font.MeasureString("press").Y+10) / 2),
                ScreenManager.GameplayVideo.Width, (int)(ScreenManager.GameplayVideo.Height+
                ScreenManager.Text2Font.MeasureString("press").Y+10));

            Rectangle videoRectangle = new Rectangle(focusRectangle.Left, focusRectangle.Top,
                ScreenManager.GameplayVideo.Width,
                ScreenManager.GameplayVideo.Height);

            spriteBatch.Begin();

            spriteBatch.Draw(ScreenManager.BlankTexture, focusRectangle, videoBGColor);

            // Tinting the frame with TransitionAlpha fades the video in over the 0.7 second
            // transition.
            spriteBatch.Draw(videoPlayer.GetTexture(), videoRectangle,
                                 new Color(255, 255, 255, TransitionAlpha));

            SpriteFont message2Font = ScreenManager.Text2Font;
            SpriteFont controllerFont = ScreenManager.ControllerFont;
            float CONTROLLER_SCALE = 0.35f;

            // Sum of the segment widths and gaps that the draw calls below add to x; if a gap
            // changes there but not here, the row is no longer centered.
            int promtWidth = (int)(message2Font.MeasureString("press").X + 10 +
                controllerFont.MeasureString("'").X * CONTROLLER_SCALE + 7 +
                message2Font.MeasureString("to pause/play").X + 15 +
                controllerFont.MeasureString(")").X * CONTROLLER_SCALE + 7 +
                message2Font.MeasureString("to return to main menu").X);

            float x = focusRectangle.Center.X - promtWidth/2;
            float y = focusRectangle.Bottom - message2Font.MeasureString("press").Y-7;
            // Controller glyphs are drawn at 0.35 scale, so the glyph y is raised by half the
            // scaled glyph height and then lowered 17 pixels to line up with the hint text.
            float symbolY = y - (controllerFont.MeasureString("'").Y * CONTROLLER_SCALE / 2) + 17;

            spriteBatch.DrawString(message2Font, "press ", new Vector2(x, y), hintColor);
            x += message2Font.MeasureString("press").X + 10;
            spriteBatch.DrawString(controllerFont, "'", new Vector2(x, symbolY),
                Color.White, 0, new Vector2(0, 0), CONTROLLER_SCALE, SpriteEffects.None, 0);
            x += controllerFont.MeasureString("'").X * CONTROLLER_SCALE + 7;

            spriteBatch.DrawString(message2Font, "to pause/play", new Vector2(x, y), hintColor);
            x += message2Font.MeasureString("to pause/play").X + 15;

            spriteBatch.DrawString(controllerFont, ")", new Vector2(x, symbolY),
                Color.White, 0, new Vector2(0, 0), CONTROLLER_SCALE, SpriteEffects.None, 0);
            x += controllerFont.MeasureString(")").X * CONTROLLER_SCALE + 7;

            spriteBatch.DrawString(message2Font, "to return to main menu", new Vector2(x, y), hintColor);

            spriteBatch.End();
        }

        #endregion
    }
}
