/*
 * Draws the title menu and turns controller input into screen changes. The menu has seven entries
 * in trial mode, including Purchase, and six otherwise. getMenuVoices, drawMenu and the input code
 * all reread Guide.IsTrialMode, so the entry count and the meaning of index 5 follow the current
 * licence state. selectedVoice is the state that drawing and input share: HandleInput wraps it
 * around the menu and, when A is pressed, dispatches on it by pushing a new screen onto the
 * ScreenManager. Quitting and purchasing both open a MessageBoxScreen whose Accepted event calls
 * back into this class.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Equitunes
{
    class TitleScreen : GameScreen
    {
        /// <summary>
        /// Index of the highlighted entry, kept between 0 and getMenuVoices()-1 by HandleInput;
        /// drawMenu colours the entry with this index as selected.
        /// </summary>
        public int selectedVoice = 0;

        Color titleColor = Cell.PLAYER_COLOR;
        Color copyrightColor = new Color(38, 70, 70);
        Color hintColor = Color.Blue;
        Color selectedVoiceColor = Cell.PLAYER_COLOR;
        Color voiceColor = Cell.CPU_COLOR;

        /// <summary>
        /// The trial list differs only by Purchase at index 5, which moves Quit to index 6; the
        /// switch in HandleInput depends on these positions.
        /// </summary>
        string[] trialMenuVoices = { "Start", "Options", "How To Play", "Gameplay Video", "Hi Scores", "Purchase", "Quit" };
        string[] fullMenuVoices = { "Start", "Options", "How To Play", "Gameplay Video", "Hi Scores", "Quit" };

        /// <summary>
        /// Reads through ScreenManager on every access rather than holding its own reference.
        /// </summary>
        public StorageManager StorageManager { get { return this.ScreenManager.StorageManager; } }

        public override void Draw(GameTime gameTime)
        {
            int YOFFSET_TITLE = 0;
            int YOFFSET_LOGO = 5;

            string title = "Equitunes";
            string copyright = "copyright 2009";

            SpriteFont text2Font = this.ScreenManager.Text2Font;
            SpriteFont textFont = this.ScreenManager.TextFont;
            SpriteFont instructionFont = this.ScreenManager.InstructionFont;
            SpriteFont titleFont = this.ScreenManager.TitleFont;
            SpriteFont controllerFont = this.ScreenManager.ControllerFont;

            SpriteBatch spriteBatch = this.ScreenManager.SpriteBatch;
            Rectangle titleSafeArea = this.ScreenManager.TitleSafeArea;

            float y = titleSafeArea.Top + YOFFSET_TITLE;

            spriteBatch.Begin();

            spriteBatch.Draw(this.ScreenManager.TitleBGBitmap, this.ScreenManager.ViewportArea, Color.White);

            ScreenManager.drawStringBorder(spriteBatch, titleFont, title, new Vector2(titleSafeArea.Center.X - (int)(titleFont.MeasureString(title).X / 2), y), titleColor, 255);

            // drawMenu uses this same SpriteBatch without calling Begin itself, so it has to stay
            // between Begin and End.
            drawMenu();

            const float LOGO_SCALE = 0.6f;

            // y is the top of the scaled logo, 5 pixels above the bottom of the safe area; for
            // example, a 100 pixel tall bitmap at scale 0.6 puts it 65 pixels above the bottom.
            y = titleSafeArea.Bottom - YOFFSET_LOGO - this.ScreenManager.TalneZaLogoBitmap.Height * LOGO_SCALE;

            float x = titleSafeArea.Center.X - (instructionFont.MeasureString(copyright).X + this.ScreenManager.TalneZaLogoBitmap.Width * LOGO_SCALE + 10) / 2;

            spriteBatch.DrawString(instructionFont, copyright, new Vector2(x, y - 15), copyrightColor);
            // The logo starts 10 pixels right of the text and is raised by half its scaled height
            // plus 5, so its middle sits near the text drawn 15 pixels above y.
            spriteBatch.Draw(this.ScreenManager.TalneZaLogoBitmap, new Vector2(x + 10 + instructionFont.MeasureString(copyright).X, y - this.ScreenManager.TalneZaLogoBitmap.Height * LOGO_SCALE / 2 - 5), null, new Color(193, 216, 230), 0f, new Vector2(0, 0), LOGO_SCALE, SpriteEffects.None, 0f);

            spriteBatch.End();
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
            // Title music is requested on every update while no other screen has focus; the Start
            // and Gameplay Video choices stop it. The audio engine is updated every frame
            // regardless of focus.
            if (!otherScreenHasFocus)
                this.ScreenManager.AudioManager.playTitleMusic();
            this.ScreenManager.AudioManager.updateAudioEngine();
        }

        /// <summary>
        /// Responds to user input, moving through the menu voices and choosing one.
        /// </summary>
        public override void HandleInput(InputState input)
        {
            if (input == null)
                throw new ArgumentNullException("input");

            PlayerIndex playerIndex;

            // Back opens the same quit confirmation as the Quit entry. IsNewButtonPress makes a
            // held button act only once, and playerIndex receives the pad that pressed it, which
            // the new screen is then tied to.
            if (input.IsNewButtonPress(Buttons.Back, ControllingPlayer, out playerIndex))
                exitGame(playerIndex);
            if (input.IsNewButtonPress(Buttons.DPadUp, ControllingPlayer, out playerIndex) ||
                input.IsNewButtonPress(Buttons.LeftThumbstickUp, ControllingPlayer, out playerIndex))
            {
                // Moving up from entry 0 wraps to the last entry: index 6 in trial mode or 5 in
                // the full game.
                selectedVoice = (selectedVoice != 0) ? selectedVoice - 1 : getMenuVoices()-1;
                this.ScreenManager.AudioManager.playFX("menuVoice");
            }
            if (input.IsNewButtonPress(Buttons.DPadDown, ControllingPlayer, out playerIndex) ||
                input.IsNewButtonPress(Buttons.LeftThumbstickDown, ControllingPlayer, out playerIndex))
            {
                // Moving down wraps by modulo; in the full game, 5 becomes 6 % 6 = 0.
                selectedVoice = (selectedVoice + 1) % getMenuVoices();
                this.ScreenManager.AudioManager.playFX("menuVoice");
            }
            if (input.IsNewButtonPress(Buttons.A, ControllingPlayer, out playerIndex))
            {
                // Case numbers follow the order of the menu arrays; index 6 exists only in the
                // trial list.
                switch (selectedVoice)
                {
                    case 0:
                        // The saved difficulty is used as an index into
                        // HiScoreScreen.difficultyDescription, and the text found there is passed
                        // to the game select screen.
                        GameSelectScreen gameSelect = new GameSelectScreen(HiScoreScreen.difficultyDescription[this.ScreenManager.StorageManager.gameSettings.difficulty]);
                        this.ScreenManager.AddScreen(gameSelect, playerIndex);
                        gameSelect.loadMenuVoices(); // hack to update customized voices
                        // Music is stopped so it does not keep playing under the next screen.
                        this.ScreenManager.AudioManager.stopTitleMusic();
                        break;
                    case 1:
                        OptionsMenuScreen options = new OptionsMenuScreen(null);
                        this.ScreenManager.AddScreen(options, playerIndex);
                        options.setValues(); // hack to update customized voices
                        break;
                    case 2:
                        this.ScreenManager.AddScreen(new InstructionsScreen(0), playerIndex);
                        break;
                    case 3:
                        // The video plays without the title music, so the music is stopped before
                        // the screen is added.
                        this.ScreenManager.AudioManager.stopTitleMusic();
                        this.ScreenManager.AddScreen(new GameplayVideoScreen(), playerIndex);
                        break;
                    case 4:
                        this.ScreenManager.AddScreen(new HiScoreScreen(this.ScreenManager.StorageManager.gameSettings.difficulty), playerIndex);
                        break;
                    case 5:
                        // Purchase or Exit game depending on trial mode
                        if (Guide.IsTrialMode)
                            purchase(playerIndex);
                        else
                            exitGame(playerIndex);
                        break;
                    case 6:
                        exitGame(playerIndex);
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Event handler for when the user selects ok on the "are you sure
        /// you want to exit" message box.
        /// </summary>
        void ConfirmExitMessageBoxAccepted(object sender, PlayerIndexEventArgs e)
        {
            // Runs only after the player confirms in the box opened by exitGame.
            this.ScreenManager.Game.Exit();
        }

        private void drawMenu()
        {
            int YOFFSET_VOICES = 15;
            int SPACE_VOICES = 15;

            SpriteBatch spriteBatch = this.ScreenManager.SpriteBatch;
            Rectangle titleSafeArea = this.ScreenManager.TitleSafeArea;
            SpriteFont textFont = this.ScreenManager.TextFont;

            String[] menuVoices;
            if ( Guide.IsTrialMode )
                menuVoices = trialMenuVoices;
            else
                menuVoices = fullMenuVoices;

            // Places the first entry so that the block of entries, each as tall as Start plus 15,
            // is centred on the safe area and then moved 15 pixels down. With 30 pixel lines and 7
            // entries, the first entry starts 45*7/2 - 15 = 142.5 pixels above the centre.
            float y = titleSafeArea.Center.Y - (textFont.MeasureString("Start").Y + YOFFSET_VOICES) * getMenuVoices() / 2 + SPACE_VOICES;
            for (int i = 0; i < getMenuVoices(); ++i)
            {
                ScreenManager.drawStringBorder(spriteBatch, textFont, menuVoices[i], new Vector2(titleSafeArea.Center.X - (int)(textFont.MeasureString(menuVoices[i]).X / 2), y), i == selectedVoice ? selectedVoiceColor : voiceColor, 255);
                // Each entry moves y down by its own measured height plus 15.
                y += textFont.MeasureString(menuVoices[i]).Y + YOFFSET_VOICES;
            }
        }

        /// <summary>
        /// Only opens the confirmation; the game exits when Accepted fires.
        /// </summary>
        private void exitGame(PlayerIndex? playerIndex)
        {
            MessageBoxScreen confirmExitMessageBox = new MessageBoxScreen("leave the game?");
            confirmExitMessageBox.Accepted += ConfirmExitMessageBoxAccepted;
            this.ScreenManager.AddScreen(confirmExitMessageBox, playerIndex);
        }

        /// <summary>
        /// Entry count for the current licence state: 7 in trial mode, 6 otherwise.
        /// </summary>
        private int getMenuVoices()
        {
            if (!Guide.IsTrialMode)
                return fullMenuVoices.Length;
            else
                return trialMenuVoices.Length;
        }

        #region Guide UI Methods

        /// <summary>
        /// Checks in order that the pad's gamer is signed in to Live and that the profile's
        /// privileges allow purchasing content. Only then does it ask for confirmation; otherwise a
        /// WarningScreen explains which check failed.
        /// </summary>
        private void purchase(PlayerIndex playerIndex)
        {
            SignedInGamer signedInGamer = Gamer.SignedInGamers[playerIndex];
            if (signedInGamer == null || !signedInGamer.IsSignedInToLive)
            {
                string[] msg = { "Please sign in first!" };
                this.ScreenManager.AddScreen(new WarningScreen(msg), playerIndex);
            }
            else if (signedInGamer.Privileges.AllowPurchaseContent)
            {
                MessageBoxScreen confirmPurchaseMessageBox = new MessageBoxScreen("purchase Equitunes ?");
                confirmPurchaseMessageBox.Accepted += ConfirmPurchaseMessageBoxAccepted;
                this.ScreenManager.AddScreen(confirmPurchaseMessageBox, playerIndex);
            }
            else
            {
                string[] msg = { "Sorry, it seems that your profile is not", "allowed to purchase content" };
                this.ScreenManager.AddScreen(new WarningScreen(msg), playerIndex);
            }
        }

        /// <summary>
        /// Opens the Marketplace for the player who confirmed, skipping the call while the Guide is
        /// already on screen because Guide calls fail while it is visible.
        /// </summary>
        void ConfirmPurchaseMessageBoxAccepted(object sender, PlayerIndexEventArgs e)
        {
            if (!Guide.IsVisible)
                Guide.ShowMarketplace(e.PlayerIndex);
        }

        #endregion
    }
}
