/*
 * Checks the title by pad: the loading frame and the menu line, wrapping of the cursor with its
 * sounds, and leaving through Back or Quit, where A ends the program before the rest of the script
 * is read.
 */
using System.Text.RegularExpressions;
using Xunit;

namespace Equitunes.Tests
{
    public class TitleTests : GameRunner
    {
        const string TITLE_LINE = "Equitunes | Start | Options | How To Play | Gameplay Video | Hi Scores | Purchase | Quit | copyright 2009";

        [Fact]
        public void StartShowsLoadingThenTitleWithSevenEntriesAndMusic()
        {
            string output = Run(TITLE);

            // The Loading frame must come before the title.
            string title = After(output, "frame 1: Loading ...");
            Assert.Contains(TITLE_LINE, title);
            Assert.Contains("sound title", title);
        }

        [Fact]
        public void MenuWrapsBothWaysWithSoundAndAOpensTheChosenEntry()
        {
            // Up from Start wraps to Quit, down from Quit wraps to Start, down again is Options.
            string output = Run(TITLE + "DPadUp\nDPadDown\nLeftThumbstickDown\nA\nwait 5\n");

            // Each of the three moves plays one menuVoice, and LeftThumbstickDown moves the cursor
            // as DPadDown does.
            Assert.Equal(3, Regex.Matches(output, "sound menuVoice").Count);
            Assert.Contains("Difficulty: Beginner", output);
        }

        [Fact]
        public void BackAndQuitAskToLeaveBClosesAndAEndsTheProgram()
        {
            string output = Run(TITLE + "Back\nwait 5\nB\nwait 20\nDPadUp\nA\nwait 5\nA\nwait 100\n");

            // The middle text is the whole title line, ending a frame, so B has closed the
            // question and the title is back. DPadUp wraps to Quit and A asks again.
            After(output, "leave the game?", ": " + TITLE_LINE + "\n", "leave the game?");
            // The final A ended the program, so "wait 100" was never read.
            Assert.Equal("wait 100", Rest.ReadToEnd());
        }
    }
}
