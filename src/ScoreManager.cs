/*
 * Keeps the game-wide score, point values and level thresholds as static state; checkLevelUpdate
 * compares the score with the threshold for the next level.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace Equitunes
{
    static class ScoreManager
    {
        public static int score;

        public const int CLEAR_CELL_POINTS = 200;
        public const int CLEAR_ALL_CELLS_POINTS = 500;
        public static int BEAT_BONUS = 75;

        public const int POINTS_FOR_BOMB = 16000;

        /// <summary>
        /// Score a player must exceed to reach each level index; index 0 is the starting level.
        /// </summary>
        public static int[] levelScore = new int[10] { 0, 30000, 60000, 90000, 120000, 150000, 180000, 210000, 240000, 270000};

        public static int gameModeIndex;
        // Used to highlight recently obtained high score in high score table
        public static int newHiScoreLevel = -1;
        public static int newHiScoreDifficulty = -1;

        /// <summary>
        /// Level-ups apply only in game mode 0 and below level 9. E.g. at level 2, a score of 90001
        /// exceeds levelScore[3] = 90000 and returns true, while exactly 90000 does not.
        /// </summary>
        public static bool checkLevelUpdate(int level)
        {
            bool retorno = false;
            if (ScoreManager.gameModeIndex == 0)
            {
                if(level < 9)
                {
                    if (ScoreManager.score > ScoreManager.levelScore[level+1])
                    {
                        retorno = true;
                    }
                }
            }
            return retorno;
        }
    }
}
