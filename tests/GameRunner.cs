using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Equitunes.Tests
{
    /// <summary>
    /// Starts the program as Main does, with a script of pad lines on Console.In, and gives back
    /// what it printed. A line "!" in the script runs the next hook, between frames, with the
    /// running game's ScreenManager. Each test class gets a storage folder of its own.
    /// </summary>
    public abstract class GameRunner : IDisposable
    {
        protected readonly string StorageRoot = Path.Combine(Path.GetTempPath(), "equitunes-" + Guid.NewGuid().ToString("N"));

        /// <summary>
        /// Title screen reached and its entry transitions over.
        /// </summary>
        protected const string TITLE = "wait 40\n";

        /// <summary>
        /// Start, then Main Game: the grid plays.
        /// </summary>
        protected const string MAIN_GAME = TITLE + "A\nwait 40\nA\nwait 30\n";

        internal Equitunes Game;
        internal TextReader Rest;

        protected GameRunner()
        {
            Environment.SetEnvironmentVariable("XNA_STORAGE_ROOT", StorageRoot);
            Guide.IsTrialMode = true;
            Gamer.SignedInGamers[PlayerIndex.One] = null;
            ScoreManager.score = 0;
            ScoreManager.gameModeIndex = 0;
            ScoreManager.newHiScoreLevel = -1;
            ScoreManager.newHiScoreDifficulty = -1;
        }

        public void Dispose()
        {
            if (Game != null)
                Game.Dispose();
            if (Directory.Exists(StorageRoot))
                Directory.Delete(StorageRoot, true);
        }

        internal ScreenManager Screens
        {
            get { return Game.Components.OfType<ScreenManager>().Single(); }
        }

        internal string Run(string script, params Action<ScreenManager>[] hooks)
        {
            TextWriter output = new StringWriter();
            TextWriter oldOut = Console.Out;
            ScriptReader reader = new ScriptReader(script, hooks, this);
            Console.SetIn(reader);
            Console.SetOut(output);
            try
            {
                if (Game != null)
                    Game.Dispose();
                Game = new Equitunes();
                Game.Run();
            }
            finally
            {
                Console.SetOut(oldOut);
            }
            Rest = reader;
            return output.ToString();
        }

        /// <summary>
        /// The game being played, which the ScreenManager keeps to itself.
        /// </summary>
        internal static GameplayScreen GameplayOf(ScreenManager screens)
        {
            return ((List<GameScreen>)typeof(ScreenManager).GetField("screens", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(screens)).OfType<GameplayScreen>().Single();
        }

        /// <summary>
        /// The grid of a running game, which GameplayScreen keeps to itself.
        /// </summary>
        internal static CellGrid GridOf(GameplayScreen gameplay)
        {
            return (CellGrid)typeof(GameplayScreen).GetField("cellGrid", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(gameplay);
        }

        /// <summary>
        /// What was printed after the texts, each found after the one before it.
        /// </summary>
        internal static string After(string output, params string[] texts)
        {
            foreach (string text in texts)
            {
                int i = output.IndexOf(text);
                Assert.True(i >= 0, "never printed: " + text);
                output = output.Substring(i + text.Length);
            }
            return output;
        }

        class ScriptReader : TextReader
        {
            Queue<string> lines;
            Queue<Action<ScreenManager>> hooks;
            GameRunner runner;

            public ScriptReader(string script, Action<ScreenManager>[] hooks, GameRunner runner)
            {
                lines = new Queue<string>(script.Split('\n', StringSplitOptions.RemoveEmptyEntries));
                this.hooks = new Queue<Action<ScreenManager>>(hooks);
                this.runner = runner;
            }

            public override string ReadLine()
            {
                while (lines.Count > 0 && lines.Peek() == "!")
                {
                    lines.Dequeue();
                    hooks.Dequeue()(runner.Screens);
                }
                return lines.Count > 0 ? lines.Dequeue() : null;
            }

            public override string ReadToEnd()
            {
                return string.Join("\n", lines);
            }
        }
    }
}
