/*
 * Walks through the title's menus by pad: Options values with their bounds, audio and saving, the
 * How To Play pages, the gameplay video, the hi-score pages, the purchase checks, and game select
 * with the time trials that a main-game score unlocks. Most checks read the printed frame lines. A
 * few hooks set stored data or read the audio engine between frames.
 */
using System.Text.RegularExpressions;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Xunit;

namespace Equitunes.Tests
{
    public class MenuTests : GameRunner
    {
        /// <summary>
        /// Options is the second title entry, one DPadDown from Start.
        /// </summary>
        const string OPTIONS = TITLE + "DPadDown\nA\nwait 5\n";

        [Fact]
        public void OptionsChangeWithinBoundsReachTheAudioEngineAndBackSavesThem()
        {
            // The sentinel -1 makes the assert fail if the hook never ran.
            float musicVolume = -1;
            // Music 10 -> 9 -> 10 -> 10 (at the bound: silent), FX 10 -> 9, difficulty -> Equituner.
            string output = Run(OPTIONS + "DPadDown\nDPadLeft\n!\nDPadRight\nDPadRight\nDPadDown\nDPadLeft\nDPadUp\nDPadUp\nDPadRight\nB\nwait 5\n",
                screens => musicVolume = screens.AudioManager.audioEngine.GetGlobalVariable("musicVolume"));

            // The hook runs right after DPadLeft, so the engine already has 9 before any save.
            Assert.Equal(9, musicVolume);
            // The first line shows the default values; the later texts trace each change in order.
            After(output, "Music / Video Volume: 10 | FX Volume: 10 | Vibration Intensity: 5 | Background FX: Yes | Highlight fixed cells: No | Back",
                "Music / Video Volume: 9", "Music / Video Volume: 10", "FX Volume: 9", "Difficulty: Equituner");
            Assert.Equal(5, Regex.Matches(output, "sound menuValue").Count);

            // A second run in the same storage folder shows that B saved the new settings.
            output = Run(OPTIONS);

            Assert.Contains("Difficulty: Equituner | Music / Video Volume: 10 | FX Volume: 9", output);
            // The saved FX volume reaches the audio engine at start-up, without Options being
            // opened.
            Assert.Equal(9, Screens.AudioManager.audioEngine.GetGlobalVariable("fxVolume"));
        }

        [Fact]
        public void HowToPlayTurnsPagesBothWaysAndCloses()
        {
            // How To Play is the third entry. With the two pages seen here, the second DPadRight
            // wraps back to THE GAME and DPadLeft wraps on to CONTROLS.
            string output = Run(TITLE + "DPadDown\nDPadDown\nA\nwait 5\nDPadRight\nDPadRight\nDPadLeft\nwait 5\nB\nwait 5\n");

            // The last text "\n" ends the CONTROLS frame line, so nothing about How To Play may be
            // printed after B.
            string closed = After(output, "HOW TO PLAY - THE GAME | The grid has 4 rows of 6 cells", "sound menuVoice",
                "HOW TO PLAY - CONTROLS | left stick or D-pad: move the cursor", "HOW TO PLAY - THE GAME", "HOW TO PLAY - CONTROLS", "\n");
            Assert.DoesNotContain("HOW TO PLAY", closed);
        }

        [Fact]
        public void GameplayVideoPlaysPausesResumesAndBBringsBackTheTitleMusic()
        {
            // Four DPadUp presses from Start wrap through Quit, Purchase and Hi Scores to Gameplay
            // Video. A opens it, A pauses, A resumes and B stops it.
            string output = Run(TITLE + "DPadUp\nDPadUp\nDPadUp\nDPadUp\nA\nwait 5\nA\nA\nB\nwait 5\n");

            After(output, "video playing", "video paused", "video playing", "video stopped", "sound title");
        }

        [Fact]
        public void HiScoresOpenOnTheSavedDifficultyTurnBothWaysAndShowTheNotes()
        {
            // The hook sets the difficulty before any menu opens, so Hi Scores open on Equituner.
            // DPadUp three times reaches Hi Scores; DPadRight shows Beginner and DPadLeft returns.
            string output = Run(TITLE + "!\nDPadUp\nDPadUp\nDPadUp\nA\nwait 5\nDPadRight\nDPadLeft\nA\nwait 5\n",
                screens => screens.StorageManager.gameSettings.difficulty = 1);

            string page = After(output, "HI SCORES - Equituner | main game (max 90000 points in trial mode) | 0000000");
            // In trial mode levels 1 to 3 are listed, 2 and 3 locked until a main-game score, and
            // levels 6 and 7 are unavailable; the lines pair level n with level n+5.
            Assert.Contains("level 1 | 0000000  | level 6 | not available in trial mode | level 2 | unlock in main game! | "
                + "level 7 | not available in trial mode | level 3 | unlock in main game!", page);
            string closed = After(page, "HI SCORES - Beginner", "HI SCORES - Equituner", "\n");
            Assert.DoesNotContain("HI SCORES", closed);
        }

        [Fact]
        public void PurchaseNeedsASignedInGamerWithPurchaseRightsAndLeavesTheTrial()
        {
            // Two DPadUp presses from Start wrap through Quit to Purchase.
            const string PURCHASE = TITLE + "DPadUp\nDPadUp\nA\nwait 5\n";

            // The constructor signs out player one, so the offer is refused at once.
            Assert.Contains("Notice | Please sign in first!", Run(PURCHASE));

            // With the last argument false, the signed-in profile is refused.
            Gamer.SignedInGamers[PlayerIndex.One] = new SignedInGamer("Tester", true, false);
            Assert.Contains("Sorry, it seems that your profile is not | allowed to purchase content", Run(PURCHASE));

            Gamer.SignedInGamers[PlayerIndex.One] = new SignedInGamer("Tester", true, true);
            // With purchase allowed, A on the offer opens the marketplace and returns to a
            // Purchase | Quit notice.
            string output = Run(PURCHASE + "A\nwait 20\n");

            After(output, "purchase Equitunes ?", "marketplace for One", "Purchase | Quit");
            // The trial flag is still set after the marketplace has been shown.
            Assert.True(Guide.IsTrialMode);
        }

        [Fact]
        public void GameSelectOffersMainGameAndBackReturnsToTheTitleMusic()
        {
            // A on Start opens game select, DPadDown moves to back and A leaves it.
            string output = Run(TITLE + "A\nwait 5\nDPadDown\nA\nwait 20\n");

            // With no main-game score saved, only Main Game and back are offered, unlike the
            // unlocked list below.
            string menu = After(output, "Select Game Mode - Beginner | Main Game | back");
            After(menu, "sound choose", "sound title");
        }

        [Theory]
        [InlineData(true, "Level 3  90 Seconds Time Trial | back")]
        [InlineData(false, "Level 9  90 Seconds Time Trial | back")]
        public void TimeTrialsUnlockWithTheMainGameScoreUpToLevelThreeInTrial(bool trial, string lastLevel)
        {
            Guide.IsTrialMode = trial;

            // A stored main-game score of 250000 reaches past level 3, so only the trial stops the
            // list there.
            string output = Run(TITLE + "!\nA\nwait 5\n", screens => screens.StorageManager.hiScoreData.Score[0] = 250000);

            Assert.Contains("Main Game | Level 1  90 Seconds Time Trial | Level 2", output);
            // Trial mode ends the list at Level 3, the full game at Level 9.
            Assert.Contains(lastLevel, output);
        }
    }
}
