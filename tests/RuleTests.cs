/*
 * Checks the grid's rules, partly on a CellGrid built directly and partly through full runs: when
 * a fixed cell clears, what a round end scores and brings, when the grid is too full, how the
 * cursor wraps and how rows and columns shift, level rises, the all-clear bonus, bombs with the
 * trial's score cap, and which game overs are stored as hi scores. Cell indices count along rows
 * of six, so 6 starts the second row and GRID_SIZE - 1 is the last cell.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Xunit;

namespace Equitunes.Tests
{
    public class RuleTests : GameRunner
    {
        /// <summary>
        /// Builds a grid with blank textures and no graphics device, then resets every cell so the
        /// cells that tests do not set start alike.
        /// </summary>
        static CellGrid NewGrid(int difficulty)
        {
            Texture2D cell = new Texture2D(null, 96, 101);
            CellGrid grid = new CellGrid(new Texture2D(null, 58, 160), cell, cell, new Texture2D(null, 636, 111), cell, cell, 0, difficulty);
            foreach (Cell c in grid.cellArray)
                c.initState();
            return grid;
        }

        /// <summary>
        /// Writes owner and bars straight into the cell, without any game rule.
        /// </summary>
        static void Set(CellGrid grid, int index, int owner, int bars)
        {
            grid.cellArray[index].owner = owner;
            grid.cellArray[index].barAmount = bars;
        }

        [Fact]
        public void FixedCellTurnsGreenWhenItsOwnNeighboursBarsAddUp()
        {
            CellGrid grid = NewGrid(0);
            // Cell 7 needs 3 bars from cells 6 and 8: 1 + 2 = 3, so it turns green (CLEAR_CELL).
            Set(grid, 7, Cell.CPU_CELL, 3);
            Set(grid, 6, Cell.PLAYER_CELL, 1);
            Set(grid, 8, Cell.PLAYER_CELL, 2);
            // Row neighbours only: cell 11 ends row 1, cell 12 starts row 2.
            Set(grid, 11, Cell.CPU_CELL, 1);
            // Cell 12 has the 1 bar that cell 11 needs, but it is on the next row, so cell 11
            // stays fixed.
            Set(grid, 12, Cell.PLAYER_CELL, 1);

            Assert.Equal(CellGrid.SOME_CELLS_TURNED_GREEN, grid.updateCellOwner());
            Assert.Equal(Cell.CLEAR_CELL, grid.cellArray[7].owner);
            Assert.Equal(Cell.CPU_CELL, grid.cellArray[11].owner);

            // Now 1 + 1 = 2, not 3: the same call turns cell 7 back to a fixed cell and reports
            // blue.
            grid.cellArray[8].barAmount = 1;
            Assert.Equal(CellGrid.SOME_CELLS_TURNED_BLUE, grid.updateCellOwner());
            Assert.Equal(Cell.CPU_CELL, grid.cellArray[7].owner);
        }

        [Theory]
        [InlineData(0, 5)]
        [InlineData(1, 7)]
        public void RoundEndClearsGreenCellsForPointsAndBringsNewFixedCells(int difficulty, int newCells)
        {
            // Cells 0 and 5 are green, 9 is a player cell with bars and 20 stays fixed. With no
            // loops left and the current cell at the last index, nextCell ends the round.
            CellGrid grid = NewGrid(difficulty);
            Set(grid, 0, Cell.CLEAR_CELL, 2);
            Set(grid, 5, Cell.CLEAR_CELL, 1);
            Set(grid, 9, Cell.PLAYER_CELL, 3);
            Set(grid, 20, Cell.CPU_CELL, 4);
            grid.loops = 0;
            grid.currentCellIndex = CellGrid.GRID_SIZE - 1;
            bool gameOver = false;
            int score = 0;

            Assert.True(grid.nextCell(ref gameOver, 0, difficulty, ref score));

            // Two green cells give two clears' points.
            Assert.Equal(2 * ScoreManager.CLEAR_CELL_POINTS, score);
            // Cell 20 survives and new fixed cells are added: 5 on Beginner, 7 on Equituner.
            Assert.Equal(1 + newCells, grid.getCellsToGo());
            // Every player cell is left with no bars after the round.
            Assert.All(grid.cellArray, c => Assert.True(c.owner != Cell.PLAYER_CELL || c.barAmount == 0));
            Assert.Equal(CellGrid.INIT_LOOPS, grid.loops);
            Assert.False(gameOver);
        }

        [Theory]
        [InlineData(18, false)]
        [InlineData(20, true)]
        public void GridFullOfFixedCellsEndsTheGame(int fixedCells, bool gameOver)
        {
            // With 18 fixed cells, 6 of the 24 cells are free for 5 new ones and play goes on;
            // with 20, only 4 are free and generateCells reports game over.
            CellGrid grid = NewGrid(0);
            for (int i = 0; i < fixedCells; i++)
                Set(grid, i, Cell.CPU_CELL, 1);

            Assert.Equal(gameOver, grid.generateCells(5));
        }

        [Fact]
        public void CursorWrapsAroundRowsAndColumns()
        {
            CellGrid grid = NewGrid(0);
            // Index 6 is the first cell of row 1.
            grid.selectedCellIndex = 6;
            // Left from the first column wraps to 11, the end of the same row.
            grid.selectCellLeft();
            Assert.Equal(11, grid.selectedCellIndex);
            grid.selectCellRight();
            Assert.Equal(6, grid.selectedCellIndex);
            // Up from row 1 goes to 0, then wraps to 18 in the last row; down from 18 wraps to 0.
            grid.selectCellUp();
            grid.selectCellUp();
            Assert.Equal(18, grid.selectedCellIndex);
            grid.selectCellDown();
            Assert.Equal(0, grid.selectedCellIndex);
        }

        [Fact]
        public void RowsAndColumnsShiftTheWayTheyArePushed()
        {
            CellGrid grid = null;
            // After the first hook only one cell is fixed, so the first non-player index tracks
            // where that cell has been shifted.
            Func<int> marker = () => Array.FindIndex(grid.cellArray, c => c.owner != Cell.PLAYER_CELL);
            Action<int> expect = index => Assert.Equal(index, marker());

            // The first "!" empties the grid and fixes cell 0 with 4 bars. Each later "!" checks
            // one shift in turn: row right to 1, row left back to 0, column down to 6, column up
            // back to 0.
            Run(MAIN_GAME + "!\nRightThumbstickRight\nwait 20\n!\nLeftTrigger+DPadLeft\nwait 20\n!\nRightThumbstickDown\nwait 20\n!\nLeftTrigger+DPadUp\nwait 20\n!\n",
                screens =>
                {
                    grid = GridOf(GameplayOf(screens));
                    foreach (Cell c in grid.cellArray)
                        c.initState();
                    Set(grid, 0, Cell.CPU_CELL, 4);
                },
                screens => expect(1), screens => expect(0), screens => expect(6), screens => expect(0));

            // The bars move with the cell through all four shifts.
            Assert.Equal(4, grid.cellArray[0].barAmount);
        }

        [Fact]
        public void LevelRisesPastEachThresholdInTheMainGameOnly()
        {
            // Level 0 rises only above 30000. Level 9 never rises, and no level rises outside game
            // mode 0.
            ScoreManager.score = 30000;
            Assert.False(ScoreManager.checkLevelUpdate(0));
            ScoreManager.score = 30001;
            Assert.True(ScoreManager.checkLevelUpdate(0));
            ScoreManager.score = 1000000;
            Assert.False(ScoreManager.checkLevelUpdate(9));
            ScoreManager.gameModeIndex = 1;
            Assert.False(ScoreManager.checkLevelUpdate(0));
            // ScoreManager's fields are static, and the Run below plays the main game, so the mode
            // is set back first.
            ScoreManager.gameModeIndex = 0;

            // The hook passes the threshold during a running main game.
            string output = Run(MAIN_GAME + "!\nwait 5\n", screens => ScoreManager.score = 30001);

            After(output, "sound levelUp", "Level 2 | Level UP!");
        }

        [Fact]
        public void ClearingEveryFixedCellGivesTheBeatBonus()
        {
            // Only cell 7 is fixed, and player cell 6 holds its one bar, so the next check clears
            // the whole grid.
            int expected = 0;
            string output = Run(MAIN_GAME + "!\nwait 5\n", screens =>
            {
                CellGrid grid = GridOf(GameplayOf(screens));
                foreach (Cell c in grid.cellArray)
                    c.initState();
                Set(grid, 7, Cell.CPU_CELL, 1);
                Set(grid, 6, Cell.PLAYER_CELL, 1);
                // The bonus counts one beat more than getRemainingBeats gives when the hook runs;
                // the score must equal this sum alone.
                expected = ScoreManager.CLEAR_ALL_CELLS_POINTS + (grid.getRemainingBeats() + 1) * ScoreManager.BEAT_BONUS;
            });

            After(output, "sound barOk", "sound gridClear", "beat bonus!");
            Assert.Equal(expected, ScoreManager.score);
        }

        [Fact]
        public void PointsGiveBombsThatClearAFixedCellAndTrialCapsTheScore()
        {
            GameplayScreen gameplay = null;
            // The first hook fixes cell 0, where the cursor has been since the game began, and
            // adds exactly enough points for one bomb. X then spends the bomb on that cell.
            string output = Run(MAIN_GAME + "!\nwait 5\nX\nwait 5\n!\n",
                screens =>
                {
                    gameplay = GameplayOf(screens);
                    Set(GridOf(gameplay), 0, Cell.CPU_CELL, 2);
                    gameplay.updateScore(ScoreManager.POINTS_FOR_BOMB);
                },
                screens => gameplay.updateScore(200000));

            After(output, "sound newBomb", "Bombs  1 | New Bomb!", "sound bomb", "Bombs  0");
            Assert.Equal(Cell.PLAYER_CELL, GridOf(gameplay).cellArray[0].owner);
            // In trial mode the 200000 points are capped at 90000.
            Assert.Equal(90000, ScoreManager.score);

            Guide.IsTrialMode = false;
            // The game object still exists after Run returns. Outside the trial the same 200000 is
            // added in full: 90000 + 200000 = 290000.
            gameplay.updateScore(200000);
            Assert.Equal(290000, ScoreManager.score);
        }

        [Theory]
        [InlineData(4000, 5000, "Player")]
        [InlineData(6000, 6000, "Tester")]
        public void GameOverRecordsOnlyABeatenScoreInItsDifficultyAndModeSlot(int score, int stored, string name)
        {
            // A signed-in gamer's name, Tester, is what a beaten score is stored under.
            Gamer.SignedInGamers[PlayerIndex.One] = new SignedInGamer("Tester", true, false);
            // Equituner, time trial level 2: slot 11 + 2.
            string output = Run(TITLE + "!\nA\nwait 5\nDPadDown\nDPadDown\nA\nwait 5\n!\nwait 40\n!\nA\nwait 5\n",
                screens =>
                {
                    screens.StorageManager.gameSettings.difficulty = 1;
                    screens.StorageManager.hiScoreData.Score[11] = 40000;
                    screens.StorageManager.hiScoreData.Score[13] = 5000;
                    screens.StorageManager.hiScoreData.PlayerName[13] = "Player";
                    screens.StorageManager.saveHiScores();
                },
                screens =>
                {
                    // Every cell is fixed and the round is at its end, so the next step finds no
                    // room and the game is over.
                    CellGrid grid = GridOf(GameplayOf(screens));
                    for (int i = 0; i < CellGrid.GRID_SIZE; i++)
                        Set(grid, i, Cell.CPU_CELL, 1);
                    grid.loops = 0;
                    grid.currentCellIndex = CellGrid.GRID_SIZE - 1;
                },
                screens => ScoreManager.score = score);

            Assert.Contains("Select Game Mode - Equituner", output);
            Assert.Contains("Notice | Game Over", output);
            // The hi-score page shows only when 5000 is beaten: 6000 is, 4000 is not.
            Assert.Equal(score > 5000, output.Contains("HI SCORES - Equituner"));

            // A fresh run reloads slot 13 from the storage folder.
            Run(TITLE);

            Assert.Equal(stored, Screens.StorageManager.hiScoreData.Score[13]);
            Assert.Equal(name, Screens.StorageManager.hiScoreData.PlayerName[13]);
        }
    }
}
