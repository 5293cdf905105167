/*
 * A popup that lets the player step each option with decrease and increase input and passes the
 * values on when it closes. The working values are static fields that setValues loads from the
 * storage manager's game settings. Each change rebuilds every label and plays a sound only if some
 * label actually changed. Music and FX volume are sent to the audio manager immediately. All
 * values reach ScreenManager.updateParameters only when the popup is backed out of or a quit is
 * confirmed.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;

namespace Equitunes
{
    internal class OptionsMenuScreen : MenuScreen
    {
        /// <summary>
        /// Null when the popup is opened outside a game. It decides which entries are listed and is
        /// exited together with this popup on a confirmed quit.
        /// </summary>
        private GameplayScreen gameplayScreen;
        private MenuEntry difficultyEntry;
        private MenuEntry musicVolumeEntry;
        private MenuEntry fxVolumeEntry;
        private MenuEntry vibrationIntensityEntry;
        private MenuEntry backgroundFXEntry;
        private MenuEntry showCpuBGEntry;
        private MenuEntry exitGameEntry;
        private MenuEntry backMenuEntry;


        /// <summary>
        /// Static, so the values outlive any one popup; setValues overwrites them from the saved
        /// settings.
        /// </summary>
        static int difficulty;
        static int musicVolume;
        static int fxVolume;
        static int vibrationIntensity;
        static bool backgroundFX;
        static bool showCpuBG;



        public OptionsMenuScreen(GameplayScreen gameplayScreen) : base("Options", true)
        {
   
            IsPopup = true;

            this.gameplayScreen = gameplayScreen;

            // Labels start empty and are filled only by SetMenuEntryText, so setValues has to run
            // before these entries show any text.
            difficultyEntry = new MenuEntry(string.Empty);
            musicVolumeEntry = new MenuEntry(string.Empty);
            fxVolumeEntry = new MenuEntry(string.Empty);
            vibrationIntensityEntry = new MenuEntry(string.Empty);
            backgroundFXEntry = new MenuEntry(string.Empty);
            showCpuBGEntry = new MenuEntry(string.Empty);
            exitGameEntry = new MenuEntry("Return to Main Menu");
            backMenuEntry = new MenuEntry("Back");


            difficultyEntry.MenuVoiceDecrease += difficultyEntryLeft;
            difficultyEntry.MenuVoiceIncrease += difficultyEntryRight;

            musicVolumeEntry.MenuVoiceDecrease += musicVolumeEntryLeft;
            musicVolumeEntry.MenuVoiceIncrease += musicVolumeEntryRight;

            fxVolumeEntry.MenuVoiceDecrease += fxVolumeEntryLeft;
            fxVolumeEntry.MenuVoiceIncrease += fxVolumeEntryRight;

            vibrationIntensityEntry.MenuVoiceDecrease += vibrationIntensityEntryLeft;
            vibrationIntensityEntry.MenuVoiceIncrease += vibrationIntensityEntryRight;

            backgroundFXEntry.MenuVoiceDecrease += backgroundFXEntryLeft;
            backgroundFXEntry.MenuVoiceIncrease += backgroundFXEntryRight;

            showCpuBGEntry.MenuVoiceDecrease += showCpuBGEntryLeft;
            showCpuBGEntry.MenuVoiceIncrease += showCpuBGEntryRight;

            exitGameEntry.Selected += QuitGameMenuEntrySelected;
            backMenuEntry.Selected += OnCancel;


            // Difficulty appears only outside a game. In a game, the return-to-main-menu entry is
            // added after Back instead.
            if (gameplayScreen == null)  MenuEntries.Add(difficultyEntry);

            MenuEntries.Add(musicVolumeEntry);
            MenuEntries.Add(fxVolumeEntry);
            MenuEntries.Add(vibrationIntensityEntry);
            MenuEntries.Add(backgroundFXEntry);
            MenuEntries.Add(showCpuBGEntry);
            MenuEntries.Add(backMenuEntry);

            if (gameplayScreen != null) MenuEntries.Add(exitGameEntry);
        }




        public void setValues()
        {
            // Copies the saved settings into the working fields before building the labels.
            // Because the labels start empty, the first call also plays the value sound.
            difficulty = ScreenManager.StorageManager.gameSettings.difficulty;
            musicVolume = ScreenManager.StorageManager.gameSettings.musicVolume;
            fxVolume = ScreenManager.StorageManager.gameSettings.fxVolume;
            vibrationIntensity = ScreenManager.StorageManager.gameSettings.vibrationIntensity;
            backgroundFX = ScreenManager.StorageManager.gameSettings.backgroundFX;
            showCpuBG = ScreenManager.StorageManager.gameSettings.showCpuBG;

            SetMenuEntryText();
        }


        void SetMenuEntryText()
        {
            // Snapshots the current labels so the sound below plays only on a visible change; for
            // example, pressing decrease at volume 0 stays silent.
            string originalDifficultyEntry = difficultyEntry.Text;
            string originalMusicVolumeEntry = musicVolumeEntry.Text;
            string originalFxVolumeEntry = fxVolumeEntry.Text;
            string originalVibrationIntensityEntry = vibrationIntensityEntry.Text;
            string originalBackgroundFXEntry = backgroundFXEntry.Text;
            string originalShowCpuBGEntry = showCpuBGEntry.Text;

            // difficulty indexes HiScoreScreen.difficultyDescription; the handlers here only ever
            // set it to 0 or 1.
            difficultyEntry.Text = "Difficulty: " + HiScoreScreen.difficultyDescription[difficulty];          
            // A value of 0 is shown as "Off" rather than as a number.
            musicVolumeEntry.Text = "Music / Video Volume: " + (musicVolume > 0 ? musicVolume.ToString() : "Off");
            fxVolumeEntry.Text = "FX Volume: " + (fxVolume > 0 ? fxVolume.ToString() : "Off");
            vibrationIntensityEntry.Text = "Vibration Intensity: " + (vibrationIntensity > 0 ? vibrationIntensity.ToString() : "Off");
            backgroundFXEntry.Text = "Background FX: " + (backgroundFX ? "Yes" : "No");
            showCpuBGEntry.Text = "Highlight fixed cells: " + (showCpuBG ? "Yes" : "No");

            if (originalDifficultyEntry != difficultyEntry.Text || originalMusicVolumeEntry != musicVolumeEntry.Text ||
               originalFxVolumeEntry != fxVolumeEntry.Text || originalVibrationIntensityEntry != vibrationIntensityEntry.Text ||
               originalBackgroundFXEntry != backgroundFXEntry.Text || originalShowCpuBGEntry != showCpuBGEntry.Text) 
                ScreenManager.AudioManager.playFX("menuValue");
        }



        void difficultyEntryLeft(object sender, PlayerIndexEventArgs e)
        {
            // Left and right set difficulty outright instead of stepping it, so there are exactly
            // two choices.
            difficulty = 0;
            SetMenuEntryText();
        }


        void difficultyEntryRight(object sender, PlayerIndexEventArgs e)
        {
            difficulty = 1;
            SetMenuEntryText();
        }

        // Music and FX volume menus
        void musicVolumeEntryLeft(object sender, PlayerIndexEventArgs e)
        {
            // Clamped to 0..10. The volume is still pushed to the audio manager at a limit, but
            // the label does not change there, so no sound plays.
            if (musicVolume != 0) musicVolume--;
            ScreenManager.AudioManager.setGlobalMusicVolume(musicVolume);
            SetMenuEntryText();
        }

        void musicVolumeEntryRight(object sender, PlayerIndexEventArgs e)
        {
            if (musicVolume != 10) musicVolume++;
            ScreenManager.AudioManager.setGlobalMusicVolume(musicVolume);
            SetMenuEntryText();
        }

        void fxVolumeEntryLeft(object sender, PlayerIndexEventArgs e)
        {
            if (fxVolume != 0) fxVolume--;
            ScreenManager.AudioManager.setGlobalFXVolume(fxVolume);
            SetMenuEntryText();
        }

        void fxVolumeEntryRight(object sender, PlayerIndexEventArgs e)
        {
            if (fxVolume != 10) fxVolume++;
            ScreenManager.AudioManager.setGlobalFXVolume(fxVolume);
            SetMenuEntryText();
        }

        void vibrationIntensityEntryLeft(object sender, PlayerIndexEventArgs e)
        {
            // Vibration is only stored and relabelled here; it is passed on together with the
            // other values when the popup closes.
            if (vibrationIntensity != 0) vibrationIntensity--;
            SetMenuEntryText();
        }

        void vibrationIntensityEntryRight(object sender, PlayerIndexEventArgs e)
        {
            if (vibrationIntensity != 10) vibrationIntensity++;
            SetMenuEntryText();
        }


        void backgroundFXEntryLeft(object sender, PlayerIndexEventArgs e)
        {
            // This and the other toggles are set rather than flipped: left always gives No and
            // right always gives Yes.
            backgroundFX = false;
            SetMenuEntryText();
        }

        void backgroundFXEntryRight(object sender, PlayerIndexEventArgs e)
        {
            backgroundFX = true;
            SetMenuEntryText();
        }


        void showCpuBGEntryLeft(object sender, PlayerIndexEventArgs e)
        {
            showCpuBG = false;
            SetMenuEntryText();
        }

        void showCpuBGEntryRight(object sender, PlayerIndexEventArgs e)
        {
            showCpuBG = true;
            SetMenuEntryText();
        }





        void QuitGameMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {

            // Quitting goes through a confirmation box, and only its Accepted event continues to
            // the exit below.
            MessageBoxScreen confirmQuitMessageBox = new MessageBoxScreen("do you really want to quit?");

            confirmQuitMessageBox.Accepted += ConfirmQuitMessageBoxAccepted;

            ScreenManager.AddScreen(confirmQuitMessageBox, ControllingPlayer);
        }



        void ConfirmQuitMessageBoxAccepted(object sender, PlayerIndexEventArgs e)
        {

            // Passes on the settings before closing both this popup and the gameplay screen behind
            // it. gameplayScreen is non-null here because the quit entry is added only when one
            // was given.
            ScreenManager.updateParameters(difficulty, musicVolume, fxVolume, vibrationIntensity,
                    backgroundFX, showCpuBG);

            ExitScreen();
            gameplayScreen.ExitScreen();
        }



        protected override void OnCancel(PlayerIndex playerIndex)
        {
            // Both cancel input and the Back entry, which is wired to this method, pass on the
            // current values before closing.
            ScreenManager.updateParameters(difficulty, musicVolume, fxVolume, vibrationIntensity,
                    backgroundFX, showCpuBG);

            ExitScreen();
        }



    }
}
