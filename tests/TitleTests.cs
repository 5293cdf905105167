using Xunit;

namespace Equitunes.Tests
{
    public class TitleTests : GameRunner
    {
        [Fact]
        public void StartShowsLoadingThenTitleWithSevenEntriesAndMusic()
        {
            string output = Run(TITLE);

            string title = After(output, "frame 1: Loading ...");
            Assert.Contains("Equitunes | Start | Options | How To Play | Gameplay Video | Hi Scores | Purchase | Quit | copyright 2009", title);
            Assert.Contains("sound title", title);
        }

        [Fact]
        public void QuitAsksAndAEndsTheProgram()
        {
            Run(TITLE + "DPadUp\nA\nwait 5\nA\nwait 100\n");

            Assert.Equal("wait 100", Rest.ReadToEnd());
        }
    }
}
