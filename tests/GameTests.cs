/*
 * Drives whole runs of the game from pad scripts and checks the printed frames and sound lines:
 * play on the grid, the time trial's clock, pausing, game over with a hi score, and losing the
 * storage device. Hooks between frames set the score, empty the grid or delete the storage folder
 * to reach states that a short script would take far longer to reach. Two Runs within one test
 * share this instance's storage folder, so the second Run loads what the first one saved.
 */
using System.IO;
using System.Text.RegularExpressions;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Xunit;

namespace Equitunes.Tests
{
    public class GameTests : GameRunner
    {
        [Fact]
        public void MainGamePlaysTheGridByPad()
        {
            // The four presses after MAIN_GAME are meant to give the four sounds in order: a
            // cursor move, a hint, X refused while the HUD shows no bombs, and a row shift.
            string output = Run(MAIN_GAME + "DPadRight\nY\nX\nRightThumbstickRight\nwait 30\n");

            // The first text is the HUD at the start of the main game, and each later text must
            // follow the one before it; the sounds are looked for only after one beat has passed.
            string game = After(output, "Level 1 | Score | 0000000 | Bombs  0 | 6 cells to clear | 47 beats left",
                "sound newCell", "46 beats left");
            After(game, "sound movement", "sound hint", "sound forbidden", "sound cellShift");
        }

        [Fact]
        public void TimeTrialCountsDownTicksTheClockAndEndsWithTimesUp()
        {
            // A main-game score unlocks level 1; halfway the fixed cells are taken away, so the
            // grid does not fill up before the time does.
            string output = Run(TITLE + "!\nA\nwait 5\nDPadDown\nA\nwait 3000\n!\nwait 2500\n",
                screens => screens.StorageManager.hiScoreData.Score[0] = 1,
                screens =>
                {
                    foreach (Cell cell in GridOf(GameplayOf(screens)).cellArray)
                        cell.owner = Cell.PLAYER_CELL;
                });

            // On game select, DPadDown moves from Main Game to the Level 1 time trial that the
            // first hook unlocked; its HUD adds a 90-second clock to the main game's line.
            string end = After(output, "Level 1 | Score | 0000000 | Bombs  0 | 6 cells to clear | 47 beats left | Time 90", "Time 89");
            // Only five clock sounds follow the count of 89, although about 88 more seconds pass
            // before time runs out, so the clock does not tick every second.
            Assert.Equal(5, Regex.Matches(end, "sound clock").Count);
            After(end, "Time 1", "Notice | Time's Up | Score ");
        }

        [Fact]
        public void PauseOpensInGameOptionsThatResumeOrReturnToTheTitle()
        {
            // Start pauses and B resumes; unplug and Back each pause again; DPadUp wraps from the
            // first entry to Return to Main Menu; the first A asks and the second A confirms.
            string output = Run(MAIN_GAME + "Start\nwait 5\nB\nwait 60\nunplug\nwait 5\nB\nwait 5\nBack\nwait 5\nDPadUp\nA\nwait 5\nA\nwait 20\n");

            // The in-game Options start at the music volume, while the title's Options start with
            // the difficulty (see MenuTests).
            string paused = After(output, "46 beats left | Options | Music / Video Volume: 10");
            Assert.DoesNotContain("Difficulty", paused);
            string resumed = After(paused, "Back | Return to Main Menu", "45 beats left");
            After(resumed, "| Options |", "| Options |", "do you really want to quit?", "sound title");
        }

        [Fact]
        public void GameOverRecordsABeatenHiScoreAndShowsItMarked()
        {
            // The hook sets the score after the Game Over notice has shown 0000000, so the 4321 is
            // recorded only when A dismisses the notice.
            string output = Run(MAIN_GAME + "wait 4700\n!\nA\nwait 5\nB\nwait 5\n", screens => ScoreManager.score = 4321);

            After(output, "Notice | Game Over | Score 0000000", "sound hiscore", "HI SCORES - Beginner", "0004321 Player", "sound title");
            // The constructor sets both values to -1, so 0 here means the game set them: main
            // game, Beginner.
            Assert.Equal(0, ScoreManager.newHiScoreLevel);
            Assert.Equal(0, ScoreManager.newHiScoreDifficulty);

            // With a main-game score saved, game select now offers the Level 1 time trial. The
            // name Player is stored because no gamer is signed in.
            output = Run(TITLE + "A\nwait 5\n");

            Assert.Contains("Main Game | Level 1  90 Seconds Time Trial | back", output);
            Assert.Equal("Player", Screens.StorageManager.hiScoreData.PlayerName[0]);
        }

        [Fact]
        public void StorageWarnsOnceWhenTheDeviceGoesMissingAndWritesNothingMore()
        {
            // The hook deletes the storage folder once the title is up. The script then opens
            // Options and leaves them with B, which saves settings in MenuTests.
            string output = Run(TITLE + "!\nwait 5\nA\nwait 5\nDPadDown\nA\nwait 5\nB\nwait 5\n",
                screens => Directory.Delete(StorageRoot, true));

            string notice = "Notice | the selected storage device has been removed | settings and hi-scores will not be saved";
            // The warning must appear once only, even though leaving Options tries to save again.
            Assert.Single(Regex.Matches(output, Regex.Escape(notice)));
            After(output, notice, "Difficulty: Beginner");
            // The folder must not be created again by any later save.
            Assert.False(Directory.Exists(StorageRoot));
        }
    }
}
