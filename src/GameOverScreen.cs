/*
 * Shows "Game Over" or "Time's Up" with the final score over the stopped game. When it is
 * accepted it closes the game; a score that beats the stored one for this difficulty and game
 * mode is recorded with the player's name, saved, and shown marked on the hi-score page to the
 * sound of the hi-score music.
 */
using Microsoft.Xna.Framework.GamerServices;

namespace Equitunes
{
    class GameOverScreen : WarningScreen
    {
        /// <summary>
        /// Name recorded when nobody is signed in on the pad.
        /// </summary>
        const string DEFAULT_PLAYER_NAME = "Player";

        GameplayScreen gameplayScreen;

        public GameOverScreen(string message, GameplayScreen gameplayScreen)
            : base(new string[] { message, "Score " + ScoreManager.score.ToString().PadLeft(7, '0') })
        {
            this.gameplayScreen = gameplayScreen;
            Accepted += GameOverScreenAccepted;
        }

        void GameOverScreenAccepted(object sender, PlayerIndexEventArgs e)
        {
            StorageManager storageManager = ScreenManager.StorageManager;
            int difficulty = storageManager.gameSettings.difficulty;
            int slot = storageManager.getScoreOffset(difficulty) + ScoreManager.gameModeIndex;

            gameplayScreen.ExitScreen();

            if (ScoreManager.score > storageManager.hiScoreData.Score[slot])
            {
                SignedInGamer signedInGamer = Gamer.SignedInGamers[e.PlayerIndex];

                storageManager.hiScoreData.Score[slot] = ScoreManager.score;
                storageManager.hiScoreData.PlayerName[slot] = signedInGamer != null ? signedInGamer.Gamertag : DEFAULT_PLAYER_NAME;
                ScoreManager.newHiScoreLevel = ScoreManager.gameModeIndex;
                ScoreManager.newHiScoreDifficulty = difficulty;
                storageManager.saveHiScores();

                ScreenManager.AudioManager.playHiScoreMusic();
                ScreenManager.AddScreen(new HiScoreScreen(difficulty), e.PlayerIndex);
            }
        }
    }
}
