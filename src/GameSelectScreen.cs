/*
 * Builds a popup menu with one main game entry, ten time trial level entries and a back entry, and
 * shows only the entries the player has unlocked. loadMenuVoices fills the visible list from the
 * stored hi scores. Choosing a game entry records its index in ScoreManager.gameModeIndex, stops
 * the selection music and replaces this screen with a GameplayScreen. Music is requested on each
 * update until the screen starts exiting, and both ways out stop it first.
 */
#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
#endregion

namespace Equitunes
{
    /// <summary>
    /// The Game Select screen lets the player choose the main game or one of the
    /// unlocked time trial levels.
    /// </summary>
    class GameSelectScreen : MenuScreen
    {
        MenuEntry[] menuEntries;

        public GameSelectScreen(string difficulty) : base("Select Game Mode - " + difficulty, false)
        {
            IsPopup = true;
            // Slot 0 is the main game, slots 1 to 10 are time trial levels and slot 11 is back;
            // loadMenuVoices and gameSelected both rely on this layout.
            menuEntries = new MenuEntry[12];

            //build menu entries
            for (int i = 0; i < 11; i++)
            {
                // For i = 3 the label reads "Level 3  " followed by TIME_TRIAL_SECONDS and "
                // Seconds Time Trial".
                menuEntries[i] = new MenuEntry(i == 0 ? "Main Game" :
                    "Level " + i + "  " + Equitunes.TIME_TRIAL_SECONDS + " Seconds Time Trial");
                menuEntries[i].Selected += gameSelected;
            }

            menuEntries[11] = new MenuEntry("back");
            menuEntries[11].Selected += OnCancel;

            TransitionOffTime = TimeSpan.FromSeconds(0.2);
        }

        /// <summary>
        /// Adds the main game, the unlocked levels and the back entry to the menu.
        /// </summary>
        public void loadMenuVoices()
        {
            MenuEntries.Add(menuEntries[0]);
            for (int i = 1; i < 11; i++)
            {
                // Level i is listed only if trial mode does not cap it and Score[0] or Score[11]
                // is strictly above levelScore[i - 1]; level 1 is checked against levelScore[0].
                if ((i <= Equitunes.LEVEL_MAX_TRIAL_MODE || !Guide.IsTrialMode) &&
                    (ScreenManager.StorageManager.hiScoreData.Score[0] > ScoreManager.levelScore[i - 1] ||
                     ScreenManager.StorageManager.hiScoreData.Score[11] > ScoreManager.levelScore[i-1]))
                    MenuEntries.Add(menuEntries[i]);
            }
            MenuEntries.Add(menuEntries[11]);
        }

        void gameSelected(object sender, PlayerIndexEventArgs e)
        {
            for (int i = 0; i < 11; i++)
            {
                // Matching by reference sets gameModeIndex to 0 for the main game, or to the level
                // number for a time trial.
                if ((MenuEntry)sender == menuEntries[i])
                    ScoreManager.gameModeIndex = i;
            }

            ScreenManager.AudioManager.stopGameSelectMusic();
            ExitScreen();
            ScreenManager.AddScreen(new GameplayScreen(), ControllingPlayer);
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus,
                                                       bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            //play menu music
            if (!IsExiting)
                ScreenManager.AudioManager.playGameSelectMusic();
        }

        protected override void OnCancel(PlayerIndex playerIndex)
        {
            ScreenManager.AudioManager.stopGameSelectMusic();
            ExitScreen();
        }

    }
}
