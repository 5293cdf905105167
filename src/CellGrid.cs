/*
 * Holds the 6x4 play grid of cells and drives one round of the game over it. The constructor lays
 * the cells out centred in the viewport, and newGameInit fills some of them with CPU cells. During
 * play the caller starts a slide with startMovement and calls moveCells each frame until isMoving
 * is false. It also calls updateCellOwner to recolour cells and nextCell to advance the beat
 * pointer, which ends the round after the set number of passes. Cells are indexed row-major as row
 * * GRID_COLUMNS + column, and draw renders the state these methods share, including the animation
 * offsets, cursor indices and the cleared flag.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace Equitunes
{
    /// <summary>
    /// Grid state lives in the cellArray; the Cell objects keep their screen position for the whole
    /// game, and only barAmount and owner move between them when a row or column is rotated.
    /// </summary>
    class CellGrid
    {
        /// <summary>
        /// Codes returned by updateCellOwner; a cell turning blue takes priority over one turning
        /// green.
        /// </summary>
        public const int SOME_CELLS_TURNED_BLUE = -1;
        public const int SOME_CELLS_TURNED_GREEN = 1;
        public const int NO_CELLS_CHANGED_COLOR = 0;


        /// <summary>
        /// GRID_SIZE must stay equal to GRID_ROWS * GRID_COLUMNS, because every index formula
        /// assumes a row-major 6x4 layout.
        /// </summary>
        public const int GRID_ROWS = 4;
        public const int GRID_COLUMNS = 6;
        /// <summary>
        /// Number of extra full passes of the beat pointer before a round ends; nextCell counts
        /// loops down each time the pointer wraps to cell 0.
        /// </summary>
        public const int INIT_LOOPS = 1;

        public const int GRID_SIZE = 24;

        /// <summary>
        /// Direction codes; draw maps each one to a frame of selectedCellBitmap.
        /// </summary>
        public const int NO_MOVEMENT = 0;
        public const int MOVEMENT_UP = 4;
        public const int MOVEMENT_DOWN = 3;
        public const int MOVEMENT_LEFT = 2;
        public const int MOVEMENT_RIGHT = 1;

        /// <summary>
        /// Pixel step per frame of a slide; moveCells stops when the offset equals exactly one cell
        /// pitch, so cell width plus SPACE_BETWEEN_COLUMNS must be a multiple of this step.
        /// </summary>
        public const int CURRENT_CELL_OFFSET_X = 3;
        public const int CURRENT_CELL_OFFSET_Y = 70;

        private const int BARS_Y_OFFSET = 5;
        private const int SPACE_BETWEEN_BARS = 5;
        private const int BAR_BITMAPS = 10;

        public const int HORIZONTAL_MOVEMENT = 10;

        private const int SPACE_BETWEEN_COLUMNS = 24;

        /// <summary>
        /// Vertical slide step; cell height plus SPACE_BETWEEN_ROWS must be a multiple of it for
        /// moveCells to detect the end of a slide.
        /// </summary>
        public const int VERTICAL_MOVEMENT = 13;
        private const int SPACE_BETWEEN_ROWS = 29;


        private Color hintColor = new Color(200, 50, 200, 160);
        private Color cpuBGColor = new Color(115, 115, 115, 175);
        private Color pointsColor = Color.Yellow;

        /// <summary>
        /// CPU cells created per round, indexed by difficulty (0 or 1); newCells applies when the
        /// grid is entirely player-owned and newCellsLoop otherwise. Any other difficulty value is
        /// out of range.
        /// </summary>
        int[] newCells = new int[] { 6, 8 };
        int[] newCellsLoop = new int[] { 5, 7 };

        

        #region Grid properties

        public Cell[] cellArray = new Cell[GRID_SIZE];

        /// <summary>
        /// Shared pixel offset of the row or column that is sliding; moveCells copies it into every
        /// cell of that line each frame.
        /// </summary>
        private int cellXOffset;
        private int cellYOffset;

        /// <summary>
        /// Slide in progress: a direction code, plus whatToMove, which is a row index for
        /// left/right and a column index for up/down.
        /// </summary>
        private int movementDirection;
        private int whatToMove;

        private int selectedColor;

        /// <summary>
        /// Set once no CPU cell remains; while set, updateCellOwner does nothing and draw paints
        /// everything in PLAYER_COLOR.
        /// </summary>
        public bool hasBeenCleared;

        public byte colorCounter;

        /// <summary>
        /// Passes of the beat pointer still to run after the current one; hasJustBeenCleared forces
        /// it to 0 so the round ends at the next wrap.
        /// </summary>
        public int loops;

        /// <summary>
        /// Width of the whole grid
        /// </summary>
        public int gridWidth;
        /// <summary>
        /// Height of the whole grid
        /// </summary>
        public int gridHeight;


        /// <summary>
        /// currentCellIndex is the beat pointer advanced by nextCell; selectedCellIndex is the
        /// player's cursor, moved with wraparound by the selectCell methods.
        /// </summary>
        public int currentCellIndex;
        public int selectedCellIndex;


        public Texture2D barBitmap;

        /// <summary>
        /// Contains the shape of an array cell
        /// </summary>
        public Texture2D cellBitmap;
        public Texture2D currentCellBitmap;
        public Texture2D selectedCellBitmap;

        public Texture2D bgBitmap;
        public Texture2D targetBitmap;
        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="CellGrid"/> class.
        /// </summary>
        public CellGrid(Texture2D barBitmap,
                            Texture2D cellBitmap,
                            Texture2D currentCellBitmap,
                            Texture2D selectedCellBitmap,
                            Texture2D bgBitmap,
                            Texture2D targetBitmap,
                            int level,
                            int difficulty)
        {
            // Textures are kept by reference, and cellBitmap's size fixes the layout computed
            // below.
            this.barBitmap = barBitmap;
            this.cellBitmap = cellBitmap;
            this.currentCellBitmap = currentCellBitmap;
            this.selectedCellBitmap = selectedCellBitmap;
            this.bgBitmap = bgBitmap;
            this.targetBitmap = targetBitmap;

            // Total span is the cells plus the gaps between them, e.g. with 60-pixel-wide cells:
            // 6*60 + 5*24 = 480.
            this.gridWidth = (cellBitmap.Width * GRID_COLUMNS) + (SPACE_BETWEEN_COLUMNS * (GRID_COLUMNS - 1));
            this.gridHeight = (cellBitmap.Height * GRID_ROWS) + (SPACE_BETWEEN_ROWS * (GRID_ROWS - 1));

            // Half the free space on each side centres the grid in the viewport.
            int tmpCellX = (Equitunes.VIEWPORT_WIDTH - this.gridWidth) / 2;
            int firstCellX = tmpCellX;

            int tmpCellY = (Equitunes.VIEWPORT_HEIGHT - this.gridHeight) / 2;

            int cellYStep = cellBitmap.Height + SPACE_BETWEEN_ROWS;
            int cellXStep = cellBitmap.Width + SPACE_BETWEEN_COLUMNS;
            // Positions are assigned row-major: after the last column (i % 6 == 5) x returns to
            // the first column and y moves down one row pitch.
            for (int i = 0; i < GRID_SIZE; i++)
            {
                this.cellArray[i] = new Cell(tmpCellX, tmpCellY);
                if ((i % GRID_COLUMNS) == (GRID_COLUMNS - 1))
                {
                    tmpCellX = firstCellX;
                    tmpCellY += cellYStep;
                }
                else
                    tmpCellX += cellXStep;
            }

            // Runs last because newGameInit needs every Cell object to exist already.
            this.newGameInit(level, difficulty);
        }

        /// <summary>
        /// Resets every cell and all cursor and animation state, then seeds the round's CPU cells;
        /// the cells are reset before generateCells so its free-cell count reflects the fresh grid.
        /// </summary>
        public void newGameInit(int level, int difficulty)
        {
            for (int i = 0; i < GRID_SIZE; i++)
            {
                this.cellArray[i].initState();
             }
             
            this.selectedColor = 0;
            this.cellYOffset = 0;
            this.hasBeenCleared = false;
            this.cellXOffset = 0;
            this.movementDirection = NO_MOVEMENT;
            this.whatToMove = 0;
            this.currentCellIndex = 0;
            this.selectedCellIndex = 0;
            this.generateCells(getNewCells(difficulty));
            this.loops = INIT_LOOPS;

        }

        /// <summary>
        /// Only records the slide; moveCells performs the animation and the data rotation over the
        /// following frames.
        /// </summary>
        public void startMovement(int whatToMove, int movementDirection)
        {
            this.whatToMove = whatToMove;
            this.movementDirection = movementDirection;
        }

        public bool isMoving()
        {
            return (movementDirection != NO_MOVEMENT);
        }


        /// <summary>
        /// cellIndex must be in 0..GRID_SIZE-1; no bounds check is done here.
        /// </summary>
        public Cell getCell(int cellIndex)
        {
            return cellArray[cellIndex];
        }



        /// <summary>
        /// Draws each cell in layers: the body, flash overlays, the optional CPU shading, the beat
        /// marker, hint highlights, the bars, the cursor frame and the floating points text. Body
        /// and bars fade in while newCounter is non-zero.
        /// </summary>
        public void draw(SpriteBatch spriteBatch,
                            SpriteFont spriteFont,
                            byte updateCounter,
                            int level,
                            bool hint,
                            bool showCpuBG)
        {
            // Y offset of the lowest bar slot inside a cell: one tenth of barBitmap's height per
            // bar times MAX_BARS, plus the gaps, minus a small margin. Later bars are stacked
            // upward from here.
            int barYOffset = Cell.MAX_BARS * (barBitmap.Height / BAR_BITMAPS) + (Cell.MAX_BARS - 1) * SPACE_BETWEEN_BARS - BARS_Y_OFFSET;
            // Centres the bar horizontally within the cell.
            int barXOffset = (cellBitmap.Width - barBitmap.Width) / 2;

            for (int i = 0; i < GRID_SIZE; i++)
            {
                Cell tmpCell = this.cellArray[i];

                Vector2 tmpCellPosition = new Vector2(tmpCell.cellX, tmpCell.cellY);

                // Cells in a sliding line are drawn at their base position plus the slide offset
                // that moveCells set.
                Vector2 tmpCurrentCellPosition = new Vector2(
                    tmpCell.cellX + tmpCell.cellXOffset,
                    tmpCell.cellY + tmpCell.cellYOffset);
                
                spriteBatch.Draw(this.cellBitmap,
                                    tmpCurrentCellPosition,
                                    (hasBeenCleared ?
                                        Cell.PLAYER_COLOR :
                                        new Color(tmpCell.red,
                                        tmpCell.green,
                                        tmpCell.blue,
                                        (byte)(255 - tmpCell.newCounter))));

                // Flash overlays whose alpha is the counter itself, so they fade as the Cell
                // counters count down.
                if (tmpCell.bombCounter != 0)
                {
                    spriteBatch.Draw(this.targetBitmap,
                        tmpCurrentCellPosition,
                        new Color(Cell.PLAYER_COLOR, tmpCell.bombCounter));
                }
                if (tmpCell.cpuCounter != 0)
                {
                    spriteBatch.Draw(this.targetBitmap,
                        tmpCurrentCellPosition,
                        new Color(Cell.CPU_COLOR, tmpCell.cpuCounter));
                }

                if (showCpuBG && tmpCell.owner != Cell.PLAYER_CELL)
                    spriteBatch.Draw(this.targetBitmap,
                                      tmpCurrentCellPosition,
                                      cpuBGColor);

                // The beat marker uses the base position, so it stays on its slot while the
                // contents slide underneath. Its pulsing alpha comes from the caller's
                // updateCounter.
                if (i == currentCellIndex)
                {
                    spriteBatch.Draw(this.targetBitmap,
                                        tmpCellPosition,
                                        hasBeenCleared ? 
                                            Cell.PLAYER_COLOR :
                                            new Color(Color.Yellow,
                                                (byte)(updateCounter + 30)));
                }

                // Hint highlights the orthogonal neighbours of the cursor cell, but only when
                // exactly one of the pair is a player cell with bars and the other is a CPU or
                // clear cell, which is the pairing updateCellOwner sums.
                if (hint)
                {
                    // If the selected bar is of the player origin, highlight the cell below
                    // else, if the selected bar is of CPU origin, highlight the cells above
                    if (((tmpCell.owner == Cell.CPU_CELL || tmpCell.owner == Cell.CLEAR_CELL) &&
                        (cellArray[selectedCellIndex].owner == Cell.PLAYER_CELL &&
                        cellArray[selectedCellIndex].barAmount != 0)) ||
                        ((cellArray[selectedCellIndex].owner == Cell.CPU_CELL || 
                        cellArray[selectedCellIndex].owner == Cell.CLEAR_CELL) &&
                        (tmpCell.owner == Cell.PLAYER_CELL && tmpCell.barAmount != 0)))
                    {
                        // Above and below need no edge test, because an index outside 0..23 never
                        // equals any i.
                        if (i == (selectedCellIndex - GRID_COLUMNS))
                        {
                            spriteBatch.Draw(this.targetBitmap, tmpCurrentCellPosition, this.hintColor);
                        }
                        if (i == (selectedCellIndex + GRID_COLUMNS))
                        {
                            spriteBatch.Draw(this.targetBitmap, tmpCurrentCellPosition, this.hintColor);
                        }
                        // Left and right are skipped at the row edges so that index ±1 does not
                        // highlight a cell at the far end of the neighbouring row.
                        if ((i == (selectedCellIndex - 1)) && (selectedCellIndex % GRID_COLUMNS) != 0)
                        {
                            spriteBatch.Draw(this.targetBitmap, tmpCurrentCellPosition, this.hintColor);
                        }
                        if ((i == (selectedCellIndex + 1)) && (selectedCellIndex % GRID_COLUMNS) != 5)
                        {
                            spriteBatch.Draw(this.targetBitmap, tmpCurrentCellPosition, this.hintColor);
                        }
                    }
                }

                // Bottom-to-top
                int barStep = 0;
                // One slot per possible bar; barStep moves up one bar height plus a gap each time,
                // so bar 0 sits at the bottom. E.g. barAmount 2 draws the two lowest slots.
                for (int j = 0; j < Cell.MAX_BARS; j++)
                {
                    if (tmpCell.barAmount > j)
                    {
                        // The source rectangle picks the 58x16 strip at row level * 16 of
                        // barBitmap, so the bar's look depends on the level.
                        spriteBatch.Draw(barBitmap,
                                            new Vector2(
                                                tmpCell.cellX + tmpCell.cellXOffset + barXOffset,
                                                tmpCell.cellY + tmpCell.cellYOffset + barStep + barYOffset),
                                                new Rectangle(0,
                                                            level * 16,
                                                            58,
                                                            16),
                                                new Color(tmpCell.red,
                                                            tmpCell.green,
                                                            tmpCell.blue,
                                                            (tmpCell.newCounter == 0 ?
                                                                (byte)255 :
                                                                (byte)(255 - tmpCell.newCounter))));
                    }
                    barStep -= barBitmap.Height / BAR_BITMAPS + SPACE_BETWEEN_BARS;
                }

                // It's the selected cell
                if (i == selectedCellIndex)
                {
                    // selectedCellBitmap holds 6 frames side by side, and the cursor frame is
                    // centred over the cell by half the size difference.
                    int tmp = 0;
                    int totalFrames = 6;

                    int offsetX = (selectedCellBitmap.Width / totalFrames - cellBitmap.Width) / 2;
                    int offsetY = (selectedCellBitmap.Height - cellBitmap.Height) / 2;

                    Vector2 selectedCellPosition = new Vector2(
                        tmpCell.cellX - offsetX,
                        tmpCell.cellY - offsetY);

                    // Frame by slide direction: 0 idle, 1 right, 2 left, 3 up, 4 down.
                    switch (movementDirection)
                    {
                        case NO_MOVEMENT:
                            tmp = 0; break;
                        case MOVEMENT_UP:
                            tmp = 3; break;
                        case MOVEMENT_DOWN:
                            tmp = 4; break;
                        case MOVEMENT_LEFT:
                            tmp = 2; break;
                        case MOVEMENT_RIGHT:
                            tmp = 1; break;

                    }

                    // An idle cursor on a non-player cell uses frame 5 instead of frame 0.
                    if (tmp == 0 && tmpCell.owner != Cell.PLAYER_CELL)
                    {
                        tmp = 5;
                    }

                    spriteBatch.Draw(selectedCellBitmap,
                                        selectedCellPosition,
                                        new Rectangle(
                                        selectedCellBitmap.Width / totalFrames * tmp,
                                        0,
                                        selectedCellBitmap.Width / totalFrames,
                                        selectedCellBitmap.Height),
                                        Cell.PLAYER_COLOR);
                }

                // Points text is centred over the cell using its measured width, with its alpha
                // taken from the counter so it fades out.
                if (tmpCell.points.messageCounter != 0)
                {
                    float tmpLeft = spriteFont.MeasureString(tmpCell.points.message).X;
                    spriteBatch.DrawString(spriteFont,
                                            tmpCell.points.message,
                                            new Vector2(
                                                tmpCell.points.messageX + ((cellBitmap.Width - (int)tmpLeft) / 2),
                                                tmpCell.points.messageY),
                                            new Color(pointsColor, tmpCell.points.messageCounter));
                }

            }
            selectedColor = (selectedColor + 1) % 15;
            
        }

        /// <summary>
        /// Advances the current slide by one step per call. Once the offset reaches exactly one
        /// cell pitch, the line's barAmount and owner values rotate by one cell with wraparound,
        /// the offset returns to 0 and the slide ends. Does nothing when no slide is active.
        /// </summary>
        public void moveCells()
        {
            switch (movementDirection)
            {
                case NO_MOVEMENT:
                    break;

                case MOVEMENT_LEFT:
                case MOVEMENT_RIGHT:
                    // A full pitch is cell width plus gap; the equality test needs the offset to
                    // land on it exactly.
                    if (Math.Abs(cellXOffset) == this.cellBitmap.Width + SPACE_BETWEEN_COLUMNS)
                    {
                        this.cellXOffset = 0;
                        if (movementDirection == MOVEMENT_RIGHT)
                        {
                            // Right rotation: the last cell of row whatToMove is saved, each cell
                            // takes its left neighbour's values from the end backwards so nothing
                            // is overwritten early, and the saved values go to column 0. E.g. row
                            // [a,b,c,d,e,f] becomes [f,a,b,c,d,e].
                            int tmpIndex = (whatToMove * GRID_COLUMNS) + GRID_COLUMNS - 1;
                            int tmpSwap = cellArray[tmpIndex].barAmount;
                            int tmpSwapOwner = cellArray[tmpIndex].owner;
                            for (int k = (GRID_COLUMNS - 1); k > 0; k--)
                            {
                                this.cellArray[(whatToMove * GRID_COLUMNS) + k].barAmount =
                                                                        cellArray[(whatToMove * GRID_COLUMNS) + (k - 1)].barAmount;
                                this.cellArray[(whatToMove * GRID_COLUMNS) + k].owner =
                                                                        cellArray[(whatToMove * GRID_COLUMNS) + (k - 1)].owner;
                            }
                            cellArray[(whatToMove * GRID_COLUMNS)].barAmount = tmpSwap;
                            cellArray[whatToMove * GRID_COLUMNS].owner = tmpSwapOwner;
                        }
                        else
                        {
                            // Left rotation is the mirror case: column 0 is saved, values shift
                            // down from the front, and the saved values go to the last column, so
                            // [a,b,c,d,e,f] becomes [b,c,d,e,f,a].
                            int tmpIndex = (whatToMove * GRID_COLUMNS);
                            int tmp = cellArray[tmpIndex].barAmount;
                            int tmpOwner = cellArray[tmpIndex].owner;
                            for (int k = 0; k < (GRID_COLUMNS - 1); k++)
                            {
                                cellArray[(whatToMove * GRID_COLUMNS) + k].barAmount =
                                                                        this.cellArray[(whatToMove * GRID_COLUMNS) + (k + 1)].barAmount;
                                this.cellArray[(whatToMove * GRID_COLUMNS) + k].owner =
                                                                        this.cellArray[(whatToMove * GRID_COLUMNS) + (k + 1)].owner;
                            }
                            cellArray[(whatToMove * GRID_COLUMNS) + GRID_COLUMNS - 1].barAmount = tmp;
                            cellArray[(whatToMove * GRID_COLUMNS) + GRID_COLUMNS - 1].owner = tmpOwner;
                        }
                        movementDirection = NO_MOVEMENT;
                    }
                    else
                    {
                        if (movementDirection == MOVEMENT_RIGHT)
                        {
                            this.cellXOffset += HORIZONTAL_MOVEMENT;
                        }
                        else
                        {
                            this.cellXOffset -= HORIZONTAL_MOVEMENT;
                        }
                    }
                    // Runs on every step, including the final one, so after the rotation the line
                    // snaps back to offset 0 with its data already moved.
                    for (int i = 0; i < GRID_COLUMNS; i++)
                    {
                        cellArray[(whatToMove * GRID_COLUMNS) + i].cellXOffset = cellXOffset;
                    }

                    break;

                case MOVEMENT_UP:
                case MOVEMENT_DOWN:
                    if (Math.Abs(cellYOffset) == this.cellBitmap.Height + SPACE_BETWEEN_ROWS)
                    {
                        this.cellYOffset = 0;
                        if (movementDirection == MOVEMENT_DOWN)
                        {
                            // Row 3 is the bottom row, so the downward rotation saves the bottom
                            // cell of column whatToMove and moves every value down one row; the
                            // bottom cell's values wrap to row 0.
                            int tmpIndex = (3 * GRID_COLUMNS) + whatToMove;
                            int tmp = cellArray[tmpIndex].barAmount;
                            int tmpOwner = cellArray[tmpIndex].owner;
                            for (int k = (GRID_ROWS - 1); k > 0; k--)
                            {
                                this.cellArray[(k * GRID_COLUMNS) + whatToMove].barAmount =
                                                                        cellArray[((k-1) * GRID_COLUMNS) + whatToMove].barAmount;
                                this.cellArray[(k * GRID_COLUMNS) + whatToMove].owner =
                                                                        cellArray[((k - 1) * GRID_COLUMNS) + whatToMove].owner;
                            }
                            cellArray[whatToMove].barAmount = tmp;
                            cellArray[whatToMove].owner = tmpOwner;
                        }
                        else
                        {
                            // Upward rotation saves the top cell, moves values up one row and puts
                            // the saved values in the bottom row.
                            int tmp = cellArray[whatToMove].barAmount;
                            int tmpOwner = cellArray[whatToMove].owner;
                            for (int k = 0; k < (GRID_ROWS - 1); k++)
                            {
                                cellArray[(k * GRID_COLUMNS) + whatToMove].barAmount =
                                                                        cellArray[((k + 1) * GRID_COLUMNS) + whatToMove].barAmount;
                                this.cellArray[(k * GRID_COLUMNS) + whatToMove].owner =
                                                                        this.cellArray[((k + 1) * GRID_COLUMNS) + whatToMove].owner;
                            }
                            cellArray[(3*GRID_COLUMNS) + whatToMove].barAmount = tmp;
                            cellArray[(3*GRID_COLUMNS) + whatToMove].owner = tmpOwner;
                        }

                        movementDirection = NO_MOVEMENT;
                    }
                    else
                    {
                        if (movementDirection == MOVEMENT_DOWN)
                        {
                            this.cellYOffset += VERTICAL_MOVEMENT;
                        }
                        else
                        {
                            this.cellYOffset -= VERTICAL_MOVEMENT;
                        }
                    }
                    for (int i = 0; i < GRID_ROWS; i++)
                    {
                        cellArray[(i * GRID_COLUMNS) + whatToMove].cellYOffset = cellYOffset;
                    }

                    break;
            }
        }


        /// <summary>
        /// Advances the beat pointer by one cell. When it wraps past the last cell, a pass is used
        /// up; when the passes run out, the round ends and the method returns true. gameOver and
        /// score are updated through their references.
        /// </summary>
        public bool nextCell(ref bool gameOver, int level, int difficulty, ref int score)
        {
            bool resultado = false;

            currentCellIndex = (currentCellIndex + 1) % GRID_SIZE;
            if (currentCellIndex == 0)
            {
                // With INIT_LOOPS = 1 and the pointer starting at 0, the first wrap leaves loops
                // at 0 and the second makes it -1, so a round lasts 48 advances unless
                // hasJustBeenCleared zeroed loops earlier.
                loops--;
                if (loops < 0)
                {
                    // End of round: each clear cell becomes a player cell worth CLEAR_CELL_POINTS
                    // with a bomb flash, and player cells lose their bars, so those cells count as
                    // free again before new CPU cells are placed.
                    foreach (Cell tmpCell in cellArray)
                    {
                        if (tmpCell.owner == Cell.CLEAR_CELL)
                        {
                            tmpCell.barAmount = 0;
                            tmpCell.owner = Cell.PLAYER_CELL;
                            tmpCell.bombCounter = GameplayScreen.BOMB_FRAMES;
                            tmpCell.setPoints(ScoreManager.CLEAR_CELL_POINTS);
                            score += ScoreManager.CLEAR_CELL_POINTS;
                        }
                        else if (tmpCell.owner == Cell.PLAYER_CELL)
                        {
                            tmpCell.barAmount = 0;
                        }
                    }
                    resultado = true;
                    // gameOver becomes true when placing the new CPU cells leaves no player cell.
                    gameOver = generateCells(getNewCells(difficulty));
                    this.hasBeenCleared = false;
                    loops = INIT_LOOPS;
                }
            }
            return resultado;
        }

        /// <summary>
        /// Converts one cell only if it is clear and returns the points awarded, or 0 otherwise.
        /// </summary>
        public int clearCell(int cellIndex, int cellPoints)
        {
            int retorno = 0;

            if (cellArray[cellIndex].owner == Cell.CLEAR_CELL)
            {
                cellArray[cellIndex].barAmount = 0;
                cellArray[cellIndex].owner = Cell.PLAYER_CELL;
                cellArray[cellIndex].setPoints(cellPoints);
                retorno = cellPoints;
            }

            return retorno;
        }

        /// <summary>
        /// Converts all clear cells into empty player cells and removes the bars from existing
        /// player cells. Returns the total points, e.g. 3 cells at 200 points each gives 600.
        /// </summary>
        public int clearCells(int cellPoints)
        {
            int cellsCleared = 0;

            for (int i = 0; i < GRID_SIZE; i++)
            {
                if (cellArray[i].owner == Cell.CLEAR_CELL)
                {
                    cellArray[i].barAmount = 0;
                    cellArray[i].owner = Cell.PLAYER_CELL;
                    cellsCleared++;
                    cellArray[i].setPoints(cellPoints);
                }
                else if (cellArray[i].owner == Cell.PLAYER_CELL)
                {
                    cellArray[i].barAmount = 0;
                }
            }
            return (cellsCleared * cellPoints);
        }

        /// <summary>
        /// Counts player-owned cells, which are the cells generateCells may take over.
        /// </summary>
        public int getFreeCells()
        {
            int retorno = 0;
            for (int i = 0; i < GRID_SIZE; i++)
            {
                if (cellArray[i].owner == Cell.PLAYER_CELL)
                {
                    retorno++;
                }
            }
            return retorno;
        }

        private Random rand = new Random();

        /// <summary>
        /// Turns up to cells player cells into CPU cells with 1..MAX_BARS bars (Random.Next
        /// excludes its upper bound) and a fade-in counter. Stops early once no player cell is
        /// left, and returns whether the grid is then full.
        /// </summary>
        public bool generateCells(int cells)
        {
            int tmp = 0;
            int randomCellIndex;
            bool noMoreCells = (getFreeCells() == 0);

            while (tmp < cells && !noMoreCells)
            {
                randomCellIndex = rand.Next(GRID_SIZE);
                // Starting from a random index, probes forward with wraparound to the next player
                // cell; this ends because the loop condition has just confirmed at least one free
                // cell.
                while (cellArray[randomCellIndex].owner != Cell.PLAYER_CELL)
                {
                    randomCellIndex = (randomCellIndex + 1) % GRID_SIZE;
                }
                cellArray[randomCellIndex].owner = Cell.CPU_CELL;
                cellArray[randomCellIndex].setColor(Cell.CPU_COLOR);
                cellArray[randomCellIndex].barAmount = rand.Next(Cell.MAX_BARS) + 1;
                cellArray[randomCellIndex].newCounter = 1260;
                tmp++;
                noMoreCells = (getFreeCells() == 0);
            }
            return noMoreCells;
        }


        public void updateCellColor()
        {
            for (int i = 0; i < GRID_SIZE; i++)
            {
                cellArray[i].updateColor();
            }
        }

        /// <summary>
        /// Returns true only on the first call after no CPU cell remains; clear cells do not count
        /// as CPU. It then latches hasBeenCleared and zeroes loops, so the round ends at the next
        /// wrap of the beat pointer.
        /// </summary>
        public bool hasJustBeenCleared()
        {
            bool resultado = false;
            if (hasBeenCleared == false)
            {
                resultado = true;
                // Stops scanning at the first CPU cell found.
                for (int i = 0; i < GRID_SIZE && resultado != false; i++)
                {
                    resultado = (cellArray[i].owner != Cell.CPU_CELL);
                }
                if (resultado)
                {
                    this.hasBeenCleared = true;
                    this.loops = 0;
                }
            }
            return resultado;
        }

        /// <summary>
        /// Cursor moves wrap around: down from the bottom row returns to the top of the same
        /// column, e.g. 20 becomes 20 % 6 = 2.
        /// </summary>
        public void selectCellDown()
        {
            if (this.selectedCellIndex / GRID_COLUMNS < (GRID_ROWS - 1))
            {
                this.selectedCellIndex += GRID_COLUMNS;
            }
            else
            {
                this.selectedCellIndex %= GRID_COLUMNS;
            }
        }

        /// <summary>
        /// Up from the top row jumps to the bottom of the same column, e.g. 2 becomes 2 + 18 = 20.
        /// </summary>
        public void selectCellUp()
        {
            if (this.selectedCellIndex / GRID_COLUMNS > 0)
            {
                this.selectedCellIndex -= GRID_COLUMNS;
            }
            else
            {
                this.selectedCellIndex = (this.selectedCellIndex % GRID_COLUMNS) + (GRID_COLUMNS * (GRID_ROWS - 1));
            }
        }

        /// <summary>
        /// Left from column 0 wraps to the end of the same row, e.g. 6 becomes 11.
        /// </summary>
        public void selectCellLeft()
        {
            if ((this.selectedCellIndex % GRID_COLUMNS) != 0)
            {
                this.selectedCellIndex--;
            }
            else
            {
                this.selectedCellIndex += (GRID_COLUMNS - 1);
            }
        }

        /// <summary>
        /// Right from the last column wraps to the start of the same row, e.g. 11 becomes 6.
        /// </summary>
        public void selectCellRight()
        {
            if ((this.selectedCellIndex % GRID_COLUMNS) != (GRID_COLUMNS - 1))
            {
                this.selectedCellIndex++;
            }
            else
            {
                this.selectedCellIndex -= (GRID_COLUMNS - 1);
            }
        }

        /// <summary>
        /// Updates the cell color.
        /// </summary>
        /// <returns>A value indicating whether some cells for sure have turned blue, or green</returns>
        public int updateCellOwner()
        {
            bool isAnyCellNewGreen = false;
            bool isAnyCellNewBlue = false;

            // Each non-player cell compares its barAmount with the total bars of its orthogonal
            // player-owned neighbours. An equal total makes it clear (green), any other total
            // makes it CPU (blue), and player cells just retarget to PLAYER_COLOR. E.g. a 3-bar
            // cell with player neighbours holding 1 and 2 bars becomes clear. The edge tests keep
            // index ±1 from reaching the next row.
            if (!this.hasBeenCleared)
                for (int i = 0; i < GRID_SIZE; i++)
                {
                    if (cellArray[i].owner != Cell.PLAYER_CELL)
                    {
                        int tmp = 0;
                        if (i % GRID_COLUMNS != 0 && cellArray[i - 1].owner == Cell.PLAYER_CELL)
                        {
                            tmp += cellArray[i - 1].barAmount;
                        }
                        if (i % GRID_COLUMNS != GRID_COLUMNS - 1 && cellArray[i + 1].owner == Cell.PLAYER_CELL)
                        {
                            tmp += cellArray[i + 1].barAmount;
                        }
                        if (i / GRID_COLUMNS != 0 && cellArray[i - GRID_COLUMNS].owner == Cell.PLAYER_CELL)
                        {
                            tmp += cellArray[i - GRID_COLUMNS].barAmount;
                        }
                        if (i / GRID_COLUMNS != GRID_ROWS - 1 && cellArray[i + GRID_COLUMNS].owner == Cell.PLAYER_CELL)
                        {
                            tmp += cellArray[i + GRID_COLUMNS].barAmount;
                        }
                        if (tmp == cellArray[i].barAmount)
                        {
                            if (cellArray[i].owner != Cell.CLEAR_CELL)
                            {
                                isAnyCellNewGreen = true;
                            }
                            cellArray[i].owner = Cell.CLEAR_CELL;
                            cellArray[i].setTargetColor(Cell.CLEAR_COLOR);
                        }
                        else
                        {
                            if (cellArray[i].owner != Cell.CPU_CELL)
                            {
                                isAnyCellNewBlue = true;
                                // The CPU flash is restarted only when a cell changes to CPU, not
                                // on every update.
                                cellArray[i].cpuCounter = 255;
                            }
                            cellArray[i].owner = Cell.CPU_CELL;
                            cellArray[i].setTargetColor(Cell.CPU_COLOR);
                        }
                    }
                    else
                    {
                        cellArray[i].setTargetColor(Cell.PLAYER_COLOR);
                    }
                }
            
            // Blue is checked first, so a pass where cells turn both ways reports
            // SOME_CELLS_TURNED_BLUE.
            if (isAnyCellNewBlue)
            {
                return SOME_CELLS_TURNED_BLUE;
            }
            if (isAnyCellNewGreen)
            {
                return SOME_CELLS_TURNED_GREEN;
            }
            return NO_CELLS_CHANGED_COLOR;
        }

        /// <summary>
        /// Counts cells still owned by the CPU; clear cells are not included.
        /// </summary>
        public int getCellsToGo()
        {
            int retorno = 0;
            for (int i = 0; i < GRID_SIZE; i++)
            {
                if (this.cellArray[i].owner == Cell.CPU_CELL)
                {
                    retorno++;
                }
            }
            return retorno;
        }

        public void updatePointCounter()
        {
            for (int i = 0; i < GRID_SIZE; i++)
            {
                this.cellArray[i].updatePointCounter();
            }
        }

        /// <summary>
        /// Overwrites every cell's vertical offset, including any set by a slide in progress, with
        /// offset * 9 pixels.
        /// </summary>
        public void setCellVOffset(int offset)
        {
            for (int i = 0; i < GRID_SIZE; i++)
            {
                this.cellArray[i].cellYOffset = offset*9;
            }
        }

        /// <summary>
        /// Beats after the current one: the remaining full passes plus the cells left in this pass.
        /// E.g. loops 1 at index 0 gives 24 + 24 - 1 = 47, and loops 0 at index 23 gives 0.
        /// </summary>
        public int getRemainingBeats()
        {
            return (GRID_SIZE * loops) + (GRID_SIZE - currentCellIndex) - 1;
        }

        public string getRemainingBeatsMessage()
        {
            int tmpRemainingBeats = getRemainingBeats();
            // Zero or a negative count both produce "last beat!".
            if (tmpRemainingBeats > 1)
            {
                return tmpRemainingBeats.ToString() + " beats left";
            }
            else
            {
                if (tmpRemainingBeats == 1)
                {
                    return tmpRemainingBeats.ToString() + " beat left";
                }
                else
                {
                    return "last beat!";
                }
            }
        }

        /// <summary>
        /// Advances both the bomb and the CPU flash counters of every cell, so the overlays in draw
        /// fade together.
        /// </summary>
        public void updateBombCounter()
        {
            for (int i = 0; i < GRID_SIZE; i++)
            {
                this.cellArray[i].updateBombCounter();
                this.cellArray[i].updateCpuCounter();
            }
        }

        public void resetNewCounter()
        {
            for (int i = 0; i < GRID_SIZE; i++)
            {
                this.cellArray[i].newCounter = 0;
            }
        }

        /// <summary>
        /// A grid with no CPU or clear cells at all gets the larger opening count, e.g. difficulty
        /// 1 places 8 cells on an empty grid and 7 otherwise.
        /// </summary>
        private int getNewCells(int difficulty)
        {
            int retorno = 0;

            if (this.getFreeCells() == GRID_SIZE)
                retorno = newCells[difficulty];
            else
                retorno = newCellsLoop[difficulty];

            return retorno;
        }
    }
}
