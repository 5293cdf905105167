/*
 * Runs one game session on a cell grid. Update advances a per-cell frame counter, and each time it
 * wraps to zero it asks the CellGrid for the next cell, adds any points reported and ends the game
 * when the grid sets gameOver or, in timed modes, when the frame clock runs out. HandleInput turns
 * the controlling player's gamepad into row and column shifts, selection moves, bar edits and bomb
 * use, and sets rumble from the same counters. Draw renders the bar bitmap through one shader
 * technique into a small render target and hands it to the grid, then draws the level background
 * through another technique and the HUD text over a tinted panel. Score, level and bomb awards
 * pass through updateScore and checkLevelUpdate, which use the static ScoreManager.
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
    class GameplayScreen : GameScreen
    {
        /// <summary>
        /// Level index from 0 upward; it indexes the ten-entry levelColor and getLevelFrames tables
        /// and ScreenManager.LevelBGBitmap, so it must stay within those arrays.
        /// </summary>
        public int level;
        /// <summary>
        /// Bombs the player can still spend; updateScore adds one each time the score crosses a
        /// POINTS_FOR_BOMB boundary, and the X button spends one.
        /// </summary>
        public int bombs;
        /// <summary>
        /// Value written into a cell's own bombCounter when a bomb is used on it.
        /// </summary>
        public static byte BOMB_FRAMES = 180;
        /// <summary>
        /// Divisor in the background offset step in Update; a larger value makes bgOffset advance
        /// more slowly.
        /// </summary>
        const int SHADER_LOOPS = 4;
        /// <summary>
        /// Amount the bar shader window moves each time Update shifts it.
        /// </summary>
        const float BAR_LINE = 0.0125f;
        /// <summary>
        /// Width of the bar shader window, kept as the gap between barOffsetFrom and barOffsetTo.
        /// </summary>
        const float SHADER_SIZE = 0.0375f;

        /// <summary>
        /// 1024 by 576 panel centred in the title safe area; its four corners anchor all HUD text.
        /// </summary>
        public Rectangle bgArea;

        ContentManager content;

        /// <summary>
        /// Frames of rumble left after a bomb is used; set to 60 in HandleInput and lowered by one
        /// per Update.
        /// </summary>
        public int bombCounter;

        Color scoreColor = Cell.PLAYER_COLOR;
        Color bombsColor = Cell.PLAYER_COLOR;
        Color newBombColor = Color.Yellow;
        Color cellsToGoColor = Cell.PLAYER_COLOR;
        Color remainingBeatColor = Cell.PLAYER_COLOR;
        Color beatBonusColor = Color.Yellow;
        Color loopBonusColor = Color.Yellow;
        Color timeColor = Cell.PLAYER_COLOR;

        bool hint = false;

        /// <summary>
        /// Fade counter for the "Level UP!" text and the background change; set to 255 on a level
        /// up and lowered by two per Update.
        /// </summary>
        byte newLevelAlphaCounter;
        /// <summary>
        /// Fade counter for the "New Bomb!" text; set to 255 by updateScore and lowered by two per
        /// Update.
        /// </summary>
        int newBombAlphaCounter;

        Random randEmpty = new Random();
        /// <summary>
        /// Frame within the current cell, from 0 up to getLevelFrames() - 1, or up to
        /// GRID_CLEAR_CELL_FRAMES - 1 while the grid is cleared; zero marks the moment the next
        /// cell begins.
        /// </summary>
        public byte cellFrameCounter = 0;
        /// <summary>
        /// Frames per cell while the grid is in its cleared state, and the length of the rumble
        /// pulse at the start of each cell.
        /// </summary>
        int GRID_CLEAR_CELL_FRAMES = 4;

        /// <summary>
        /// Phase passed to the background shader as bgOffset; it only increases, by a step in
        /// Update that depends on the level.
        /// </summary>
        float bgOffset = 2f;

        /// <summary>
        /// Tint of the description panel for each of the ten levels, all with alpha 220.
        /// </summary>
        Color[] levelColor = new Color[10];

        public Vector2 upperLeftCorner, lowerLeftCorner, upperRightCorner, lowerRightCorner;

        /// <summary>
        /// Game clock counted in Update frames; timed modes treat 60 frames as one second.
        /// </summary>
        int elapsedTime;
        public bool gameOver;
        public int levelUpCounter = 0;

        MovingAlphaMessage loopBonusMessage;

        /// <summary>
        /// Start of the bar shader window; barOffsetTo is always SHADER_SIZE ahead of it.
        /// </summary>
        float barOffsetFrom;
        float barOffsetTo = SHADER_SIZE;

        CellGrid cellGrid;
        /// <summary>
        /// Only its width and height are used, as the size of the full-screen background draw.
        /// </summary>
        RenderTarget2D renderTarget;
        /// <summary>
        /// Target the bar bitmap is shaded into each Draw; the result replaces cellGrid.barBitmap.
        /// </summary>
        RenderTarget2D renderTargetCell;

        public GameplayScreen()
        {
            // Only the leaving transition is set here, so the screen fades out in 0.2 seconds.
            TransitionOffTime = TimeSpan.FromSeconds(0.2);

            levelColor[0] = new Color(180, 180, 180, 220);
            levelColor[1] = new Color(190, 180, 200, 220);
            levelColor[2] = new Color(200, 160, 175, 220);
            levelColor[3] = new Color(170, 180, 190, 220);
            levelColor[4] = new Color(130, 180, 190, 220);
            levelColor[5] = new Color(210, 190, 170, 220);
            levelColor[6] = new Color(170, 195, 220, 220);
            levelColor[7] = new Color(170, 175, 195, 220);
            levelColor[8] = new Color(200, 190, 200, 220);
            levelColor[9] = new Color(200, 180, 220, 220);
        }

        /// <summary>
        /// Load graphics content for the game.
        /// </summary>
        public override void LoadContent()
        {

            // The content manager is created once and kept if LoadContent runs again.
            if (content == null) 
            {
                content = new ContentManager(ScreenManager.Game.Services, "Content");
            }
            // The grid is built with the current level value, but newGameInit at the end of this
            // method sets level again and reinitializes the grid for the chosen game mode.
            cellGrid = new CellGrid(ScreenManager.BarBitmap, ScreenManager.CellBitmap, ScreenManager.CurrentCellBitmap, ScreenManager.SelectedCellBitmap, ScreenManager.BlankTexture, ScreenManager.TargetBitmap, level, ScreenManager.StorageManager.gameSettings.difficulty);

            // Centre minus half of 1024 by 576 gives the top-left corner, so the panel is centred
            // in the title safe area whatever its size.
            bgArea = new Rectangle(ScreenManager.TitleSafeArea.Center.X - 512, ScreenManager.TitleSafeArea.Center.Y - 288, 1024, 576);

            upperLeftCorner = new Vector2(bgArea.X, bgArea.Y);
            lowerLeftCorner = new Vector2(bgArea.X, bgArea.Y + bgArea.Height);
            upperRightCorner = new Vector2(bgArea.X + bgArea.Width, bgArea.Y);
            lowerRightCorner = new Vector2(bgArea.X + bgArea.Width, bgArea.Y + bgArea.Height);
            
            // The message is placed half the width of "beat bonus!" left of the lower right corner
            // and one text line above the bottom; Draw uses that same X.
            loopBonusMessage = new MovingAlphaMessage("", (int)(lowerRightCorner.X - 5f - ScreenManager.Text2Font.MeasureString("beat bonus!").X / 2), (int)(lowerRightCorner.Y - ScreenManager.Text2Font.MeasureString("beat bonus!").Y));

            // A full viewport sized target, matched to the display format and multisampling of the
            // device.
            renderTarget = new RenderTarget2D(ScreenManager.GraphicsDevice, ScreenManager.GraphicsDevice.Viewport.Width, ScreenManager.GraphicsDevice.Viewport.Height, 1, ScreenManager.GraphicsDevice.DisplayMode.Format, ScreenManager.GraphicsDevice.PresentationParameters.MultiSampleType, 1);
            // Sized to the bar bitmap so the shaded copy can stand in for it one to one.
            renderTargetCell = new RenderTarget2D(ScreenManager.GraphicsDevice, ScreenManager.BarBitmap.Width, ScreenManager.BarBitmap.Height, 1, SurfaceFormat.Color);

            // once the load has finished, we use ResetElapsedTime to tell the game's
            // timing mechanism that we have just finished a very long frame, and that
            // it should not try to catch up.
            ScreenManager.Game.ResetElapsedTime();
            
            // Must follow the CellGrid construction, since it calls cellGrid.newGameInit.
            newGameInit();

        }

        /// <summary>
        /// Unload graphics content used by the game.
        /// </summary>
        public override void UnloadContent()
        {
            // Disposes the two render targets made in LoadContent along with the content manager's
            // assets.
            content.Unload();
            renderTarget.Dispose();
            renderTargetCell.Dispose();
        }

        /// <summary>
        /// Updates the state of the game.
        /// </summary>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus,
                                                       bool coveredByOtherScreen)
        {

            // The base update runs first so IsActive and the transition state are current for the
            // checks below.
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            // Rumble is switched off while the system guide is open.
            if (Guide.IsVisible)
            {
                GamePad.SetVibration(ControllingPlayer.Value, 0f, 0f);
            }

            // Game logic advances only while this screen is active and no game over has been
            // reached; a paused or finished game keeps its state frozen.
            if (IsActive && !gameOver)
            {

                // check first loop and last loop sounds
                if (cellGrid.currentCellIndex == 0 && cellFrameCounter == 0)
                {
                    // Sounds mark the cell loop whose counter is 1 and then 0, played at frame 0
                    // of cell 0, that is, when a loop begins.
                    if (cellGrid.loops == 1)
                    {
                        ScreenManager.AudioManager.playFX("firstLoop");
                    }
                    else if (cellGrid.loops == 0)
                    {
                        ScreenManager.AudioManager.playFX("lastLoop");
                    }
                }
                
                //time elapsing sound, training/survival modes
                if (ScoreManager.gameModeIndex != 0)
                {
                    // Each term is 60 frames apart, so the clock sound plays at 5, 4, 3, 2 and 1
                    // seconds before the end of a timed game; the exact equality only matches
                    // because elapsedTime grows by one per frame.
                    if (elapsedTime == Equitunes.TIME_TRIAL_SECONDS * 60 - 60 || elapsedTime == Equitunes.TIME_TRIAL_SECONDS * 60 - 120 || elapsedTime == Equitunes.TIME_TRIAL_SECONDS * 60 - 180 || elapsedTime == Equitunes.TIME_TRIAL_SECONDS * 60 - 240 || elapsedTime == Equitunes.TIME_TRIAL_SECONDS * 60 - 300)
                    {
                        ScreenManager.AudioManager.playFX("clock");
                    }
                }
                    
                // update sounds
                if(!cellGrid.hasBeenCleared) ScreenManager.AudioManager.handleSounds(level, cellFrameCounter, cellGrid.currentCellIndex, cellGrid.getCell(cellGrid.currentCellIndex).barAmount, cellGrid.loops, getLevelFrames(), cellGrid.getCell(cellGrid.currentCellIndex).owner);
                
                //update cells owner
                int outcome = cellGrid.updateCellOwner();
                // updateCellOwner reports one outcome per frame, and at most one of these two
                // sounds plays for it.
                if (outcome == CellGrid.SOME_CELLS_TURNED_BLUE) ScreenManager.AudioManager.playFX("barMiss");
                else if (outcome == CellGrid.SOME_CELLS_TURNED_GREEN) ScreenManager.AudioManager.playFX("barOk");
                //beat bonus, update score
                int beatBonus = (cellGrid.getRemainingBeats() + 1) * ScoreManager.BEAT_BONUS;
                if (cellGrid.hasJustBeenCleared())
                    {
                    ScreenManager.AudioManager.playFX("gridClear");
                    ScreenManager.AudioManager.playFX("crash");
                    loopBonusMessage.setMessage(beatBonus.ToString());
                    // The score gain is the points clearCells returns plus the beat bonus, and it
                    // passes through updateScore so bombs are awarded for it.
                    updateScore(cellGrid.clearCells(ScoreManager.CLEAR_ALL_CELLS_POINTS) + beatBonus);
                }

                //check level update
                checkLevelUpdate();

                //not game not just over
                if (!gameOver)
                {

                    // update GRADIENT
                    cellGrid.updatePointCounter();

                    // update final bonus messages
                    loopBonusMessage.updateCounter();

                    // update level alpha
                    if (newLevelAlphaCounter != 0) newLevelAlphaCounter--;
                    // The second decrement makes the fade twice as fast; from 255 it hits 1 after
                    // 127 frames, then the zero check stops the second decrement, so it ends at 0
                    // after 128 frames instead of going below.
                    if (newLevelAlphaCounter != 0) newLevelAlphaCounter--;

                    // update new bomb alpha
                    if (newBombAlphaCounter != 0) newBombAlphaCounter--;
                    // Same double step as the level fade, so "New Bomb!" fades out in 128 frames.
                    if (newBombAlphaCounter != 0) newBombAlphaCounter--;

                    // update cell's movements
                    cellGrid.moveCells();

                    // update shift cell GRADIENT CHARACTER
                    cellGrid.updateCellColor();

                    //update bomb counter
                    cellGrid.updateBombCounter();

                    //update shaders effect
                    ScreenManager.Effect.Parameters["bgOffset"].SetValue(bgOffset);
                    // The window values computed below are sent to the shader here, so the shader
                    // sees them one frame after they change.
                    ScreenManager.Effect.Parameters["barShaderFrom"].SetValue(barOffsetFrom);
                    ScreenManager.Effect.Parameters["barShaderTo"].SetValue(barOffsetTo);
                    ScreenManager.Effect.Parameters["apply"].SetValue(ScreenManager.StorageManager.gameSettings.backgroundFX);

                    //update bomb counter
                    if (bombCounter > 0) bombCounter--;

                    // update time frames
                    if (!cellGrid.hasBeenCleared)
                    {
                        // In timed modes this is the value checked for the clock sounds and for
                        // time running out.
                        elapsedTime++;

                        //update bars offset
                        if (cellFrameCounter % (getLevelFrames() / 3) == 0)
                        {
                            barOffsetFrom += BAR_LINE;
                            barOffsetTo += BAR_LINE;

                            // The window wraps within its level's band from 0.1 * level to 0.1 *
                            // (level + 1). At level 2 it climbs in 0.0125 steps until its start
                            // reaches about 0.3, then returns to 0.2 with its end at 0.2375.
                            if (barOffsetFrom >= 0.1f * (level + 1))
                            {
                                barOffsetFrom = 0.1f * level;
                                barOffsetTo = barOffsetFrom + SHADER_SIZE;
                            }
                        }
                        // At level 0 the step is pi / (24 * 6 * 4 * 4) = pi / 2304, so the phase
                        // advances by pi every 2304 frames, that is every 96 cells; faster levels
                        // have fewer frames per cell and a larger step.
                        bgOffset += (float)(Math.PI / (getLevelFrames() * 6 * 4 * SHADER_LOOPS));

                    }
                }

                //update cell frame for next cell update
                if (cellGrid.hasBeenCleared)
                {
                    // The modulo keeps the byte counter below the frames per cell; while cleared,
                    // a new cell starts every 4 frames instead of every getLevelFrames() frames.
                    cellFrameCounter = (byte)((cellFrameCounter + 1) % GRID_CLEAR_CELL_FRAMES);
                }
                else
                {
                    cellFrameCounter = (byte)((cellFrameCounter + 1) % getLevelFrames());
                }

                //update next cell bar
                if (cellFrameCounter == 0)
                {
                    // Which sound plays depends on whether the grid is cleared as the new cell
                    // starts.
                    if (cellGrid.hasBeenCleared)
                    {
                        ScreenManager.AudioManager.playFX("newCellEmptyGrid");
                    }
                    else
                    {
                        ScreenManager.AudioManager.playFX("newCell");
                    }

                    int pointsTemp = 0;
                    // nextCell may set gameOver and may write points into pointsTemp through the
                    // ref parameters; the score changes only when it returns true.
                    if (cellGrid.nextCell(ref gameOver, level, ScreenManager.StorageManager.gameSettings.difficulty, ref pointsTemp))
                    {
                        updateScore(pointsTemp);
                    }
                    if (gameOver)
                    {
                        // The grid's counter is reset and the game over screen pushed on the same
                        // frame that gameOver turns true, so the block at the top of Update does
                        // not run again.
                        cellGrid.resetNewCounter();
                        ScreenManager.AudioManager.playFX("firstLoop");
                        toGameOver("Game Over");
                    }
                }


                // update game over
                if (!gameOver)
                {
                    if (ScoreManager.gameModeIndex != 0)
                    {
                        // Only modes other than index 0 are timed; the game ends on the frame
                        // elapsedTime reaches TIME_TRIAL_SECONDS * 60.
                        gameOver = elapsedTime == Equitunes.TIME_TRIAL_SECONDS * 60;
                    }
                    if (gameOver)
                    {
                        toGameOver("Time's Up");
                    }
                }
            }
            
        }

        public override void HandleInput(InputState input)
        {

            // The controlling player must be set, since its index selects the gamepad state to
            // read.
            if (input == null)
                throw new ArgumentNullException("input");

            // Look up inputs for the active player profile.
            int playerIndex = (int)ControllingPlayer.Value;

            GamePadState gamePadState = input.CurrentGamePadStates[playerIndex];
            GamePadState lastGamePadState = input.LastGamePadStates[playerIndex];

            // True only on the frame after a connected pad drops out, which is treated like a
            // pause request.
            bool disconnected = !gamePadState.IsConnected &&
                                 input.GamePadWasConnected[playerIndex];

            if (input.IsPauseGame(ControllingPlayer) || disconnected)
            {
                GamePad.SetVibration(ControllingPlayer.Value, 0f, 0f);

                // setValues is called after the options screen has been added to the screen
                // manager.
                OptionsMenuScreen opts = new OptionsMenuScreen(this);
                ScreenManager.AddScreen(opts, ControllingPlayer);
                opts.setValues();
            }
            else
            {
                // The left motor pulses for the first GRID_CLEAR_CELL_FRAMES frames of each cell
                // and also runs while the screen's bombCounter is above zero; the right motor runs
                // while cells are moving. Both scale with the vibration setting and stop after a
                // game over.
                GamePad.SetVibration(ControllingPlayer.Value,
                    gameOver ? 0f : (cellFrameCounter < GRID_CLEAR_CELL_FRAMES ? 0.1f * ScreenManager.StorageManager.gameSettings.vibrationIntensity : (bombCounter > 0  ? 0.1f * ScreenManager.StorageManager.gameSettings.vibrationIntensity : 0f)),
                        gameOver ? 0f : (cellGrid.isMoving() ? 0.1f * ScreenManager.StorageManager.gameSettings.vibrationIntensity : 0f)
                     );

                // spostamento celle
                if (!(cellGrid.isMoving() || cellGrid.hasBeenCleared))
                {
                    // A shift starts on any right stick push, or with the left trigger held and
                    // either a held DPad or a left stick that has just crossed 0.3; new shifts
                    // wait until the grid stops moving and are blocked while it is cleared.
                    if (gamePadState.ThumbSticks.Right.X < 0f ||
                        (gamePadState.Triggers.Left > 0.1f &&
                            (gamePadState.DPad.Left == ButtonState.Pressed || 
                            (gamePadState.ThumbSticks.Left.X < -0.3f && lastGamePadState.ThumbSticks.Left.X > -0.3))
                         )
                        )
                    {
                        // Horizontal shifts take the row of the selection, selectedCellIndex /
                        // GRID_COLUMNS; with 4 columns, index 6 is row 1.
                        cellGrid.startMovement(cellGrid.selectedCellIndex / CellGrid.GRID_COLUMNS, CellGrid.MOVEMENT_LEFT);
                        ScreenManager.AudioManager.playFX("cellShift");
                    }
                    if (gamePadState.ThumbSticks.Right.X > 0f ||
                        (gamePadState.Triggers.Left > 0.1f &&
                            (gamePadState.DPad.Right == ButtonState.Pressed || 
                            (gamePadState.ThumbSticks.Left.X > 0.3f && lastGamePadState.ThumbSticks.Left.X < 0.3))
                         )
                        )
                    {
                        cellGrid.startMovement(cellGrid.selectedCellIndex / CellGrid.GRID_COLUMNS, CellGrid.MOVEMENT_RIGHT);
                        ScreenManager.AudioManager.playFX("cellShift");
                    }
                    if (gamePadState.ThumbSticks.Right.Y > 0f ||
                        (gamePadState.Triggers.Left > 0.1f &&
                            (gamePadState.DPad.Up == ButtonState.Pressed ||
                            (gamePadState.ThumbSticks.Left.Y > 0.3f && lastGamePadState.ThumbSticks.Left.Y < 0.3))
                         )
                        )
                    {
                        // Vertical shifts take the column of the selection, selectedCellIndex %
                        // GRID_COLUMNS; with 4 columns, index 6 is column 2.
                        cellGrid.startMovement(cellGrid.selectedCellIndex % CellGrid.GRID_COLUMNS, CellGrid.MOVEMENT_UP);
                        ScreenManager.AudioManager.playFX("cellShift");
                    }
                    if (gamePadState.ThumbSticks.Right.Y < 0f ||
                        (gamePadState.Triggers.Left > 0.1f &&
                            (gamePadState.DPad.Down == ButtonState.Pressed || 
                            (gamePadState.ThumbSticks.Left.Y < -0.3f && lastGamePadState.ThumbSticks.Left.Y > -0.3))
                        )
                       )
                    {
                        cellGrid.startMovement(cellGrid.selectedCellIndex % CellGrid.GRID_COLUMNS, CellGrid.MOVEMENT_DOWN);
                        ScreenManager.AudioManager.playFX("cellShift");
                    }
                }


                // Actions and selection moves run only while no shift is in progress, and all
                // react to the frame a button goes down or a stick crosses 0.3, not to holding it.
                if (!cellGrid.isMoving())
                {
                    // aggiunta bar
                    if (gamePadState.Buttons.A == ButtonState.Pressed && lastGamePadState.Buttons.A == ButtonState.Released)
                    {
                        // Bars can be added only to cells owned by the player; any other owner
                        // gets the forbidden sound.
                        if (cellGrid.getCell(cellGrid.selectedCellIndex).owner == Cell.PLAYER_CELL)
                        {
                            cellGrid.getCell(cellGrid.selectedCellIndex).nextBarValue();
                            ScreenManager.AudioManager.playFX("addBar");
                        }
                        else
                        {
                            ScreenManager.AudioManager.playFX("forbidden");
                        }
                    }

                    // hint
                    if((hint = gamePadState.Buttons.Y == ButtonState.Pressed) && lastGamePadState.Buttons.Y == ButtonState.Released)
                    {
                        ScreenManager.AudioManager.playFX("hint");
                    }

                    // rimozione bar
                    if (gamePadState.Buttons.B == ButtonState.Pressed && lastGamePadState.Buttons.B == ButtonState.Released)
                    {
                        // Only player cells can have their bars cleared; the bar amount goes back
                        // to 0.
                        if (cellGrid.getCell(cellGrid.selectedCellIndex).owner == Cell.PLAYER_CELL)
                        {
                            cellGrid.getCell(cellGrid.selectedCellIndex).barAmount = 0;
                            cellGrid.getCell(cellGrid.selectedCellIndex).owner = Cell.PLAYER_CELL;
                            ScreenManager.AudioManager.playFX("remove");
                        }
                        else
                        {
                            ScreenManager.AudioManager.playFX("forbidden");
                        }
                    }

                    // utilizzo bomba
                    if (gamePadState.Buttons.X == ButtonState.Pressed && lastGamePadState.Buttons.X == ButtonState.Released)
                    {
                        // A bomb works only on cells the player does not own, and only while bombs
                        // remain; the cell becomes the player's with no bars.
                        if (cellGrid.getCell(cellGrid.selectedCellIndex).owner != Cell.PLAYER_CELL)
                        {
                            if (bombs > 0)
                            {
                                cellGrid.getCell(cellGrid.selectedCellIndex).barAmount = 0;
                                cellGrid.getCell(cellGrid.selectedCellIndex).owner = Cell.PLAYER_CELL;
                                // The cell gets BOMB_FRAMES, while the screen's own counter gets
                                // 60 and drives the rumble.
                                cellGrid.getCell(cellGrid.selectedCellIndex).bombCounter = BOMB_FRAMES;
                                ScreenManager.AudioManager.playFX("bomb");
                                bombs--;
                                bombCounter = 60;
                            }
                            else
                            {
                                ScreenManager.AudioManager.playFX("forbidden");
                            }
                        }
                        else
                        {
                            ScreenManager.AudioManager.playFX("forbidden");
                        }
                    }

                    // selezione cella
                    if (gamePadState.ThumbSticks.Left.Y < -0.3f && lastGamePadState.ThumbSticks.Left.Y > -0.3f || 
                        gamePadState.DPad.Down == ButtonState.Pressed && lastGamePadState.DPad.Down == ButtonState.Released)
                    {
                        cellGrid.selectCellDown();
                            ScreenManager.AudioManager.playFX("movement");
                    }
                    if (gamePadState.ThumbSticks.Left.Y > 0.3f && lastGamePadState.ThumbSticks.Left.Y < 0.3f ||
                        gamePadState.DPad.Up == ButtonState.Pressed && lastGamePadState.DPad.Up == ButtonState.Released)
                    {
                        cellGrid.selectCellUp();
                        ScreenManager.AudioManager.playFX("movement");
                    }
                    if (gamePadState.ThumbSticks.Left.X > 0.3f && lastGamePadState.ThumbSticks.Left.X < 0.3f ||
                        gamePadState.DPad.Right == ButtonState.Pressed && lastGamePadState.DPad.Right == ButtonState.Released)
                    {
                        cellGrid.selectCellRight();
                        ScreenManager.AudioManager.playFX("movement");
                    }
                    if (gamePadState.ThumbSticks.Left.X < -0.3f && lastGamePadState.ThumbSticks.Left.X > -0.3f ||
                        gamePadState.DPad.Left == ButtonState.Pressed && lastGamePadState.DPad.Left == ButtonState.Released)
                    {
                        cellGrid.selectCellLeft();
                        ScreenManager.AudioManager.playFX("movement");
                    }
                }
            }
        }

        public override void Draw(GameTime gameTime)
        {
            // Draw runs three batches in order: bar shader into a render target, background shader
            // to the back buffer, then alpha-blended HUD and grid.
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            Effect effect = ScreenManager.Effect;

            SpriteFont titleFont = ScreenManager.TitleFont;
 
            // While the screen is in transition the back buffer is darkened in proportion to
            // TransitionAlpha.
            if (TransitionPosition > 0) 
            {
                ScreenManager.FadeBackBufferToBlack(255 - TransitionAlpha);      
            }

            // CELL BAR SHADER
            ScreenManager.GraphicsDevice.SetRenderTarget(0, renderTargetCell);
            // The bar target is cleared before the bar bitmap is stretched across it.
            ScreenManager.GraphicsDevice.Clear(Color.Black);

            effect.CurrentTechnique = effect.Techniques["barTechnique"];

            effect.Begin();
            spriteBatch.Begin(SpriteBlendMode.None, SpriteSortMode.Deferred, SaveStateMode.None);
            EffectPass pass = effect.CurrentTechnique.Passes[0];

            pass.Begin();
            spriteBatch.Draw(ScreenManager.BarBitmap, 
                new Rectangle(0,0,
                    renderTargetCell.Width, renderTargetCell.Height), 
                    Color.White);
            spriteBatch.End();
            pass.End();

            effect.End();

            ScreenManager.GraphicsDevice.SetRenderTarget(0, null);

            // The texture is read after slot 0 is reset to the back buffer, and the grid draws its
            // bars from this shaded copy each frame.
            cellGrid.barBitmap = renderTargetCell.GetTexture();

            // Background shader
            effect.CurrentTechnique = effect.Techniques["bgTechinque"];

            //background
            effect.Begin();
            spriteBatch.Begin(SpriteBlendMode.None, SpriteSortMode.Deferred, SaveStateMode.None); //backgroundFX, draw BG 
            pass = effect.CurrentTechnique.Passes[0];

            pass.Begin(); //backgroundFX, draw BG
            // Nonzero only after checkLevelUpdate has raised the level, so level - 1 is a valid
            // background index here.
            if (newLevelAlphaCounter != 0)
            {
                // fade from the previous level background to the new one
                spriteBatch.Draw(ScreenManager.LevelBGBitmap[level - 1],
                    new Rectangle(0, 0,
                        renderTarget.Width, renderTarget.Height),
                        new Color(newLevelAlphaCounter, newLevelAlphaCounter, newLevelAlphaCounter));
                // The two tints add up to 255: with the counter at 200, the old background is
                // tinted 200 and the new one 55.
                int newLevelAlpha = 255 - newLevelAlphaCounter;
                spriteBatch.Draw(ScreenManager.LevelBGBitmap[level],
                    new Rectangle(0, 0,
                        renderTarget.Width, renderTarget.Height),
                        new Color((byte)newLevelAlpha, (byte)newLevelAlpha, (byte)newLevelAlpha));
            }
            else
            {
                spriteBatch.Draw(ScreenManager.LevelBGBitmap[level], 
                    new Rectangle(0,0,
                        renderTarget.Width, renderTarget.Height), 
                        Color.White);
            }
            spriteBatch.End(); //backgroundFX, draw BG
            pass.End(); //backgroundFX, draw BG

            effect.End();

            // Alpha blending is needed from here on so HUD text, the panel's alpha 220 and the
            // faded messages show over the background.
            spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None);

            // draw description panel
            spriteBatch.Draw(ScreenManager.BlankTexture, bgArea, levelColor[level]);

            // disegna testi superiori
            drawStringBorder(spriteBatch, ScreenManager.Text2Font, "Level " + (level + 1).ToString(), new Vector2(upperLeftCorner.X + 5, upperLeftCorner.Y), Cell.PLAYER_COLOR, 255);
            // Placed 25 pixels right of the level label, with the label measured so the two never
            // overlap.
            if (newLevelAlphaCounter != 0)
                drawStringBorder(spriteBatch, ScreenManager.Text2Font, "Level UP!", new Vector2(upperLeftCorner.X + ScreenManager.Text2Font.MeasureString("Level " + (level + 1).ToString()).X + 25, upperLeftCorner.Y), Color.Yellow, (byte)newLevelAlphaCounter);

            // "0000000" is the width of the seven-digit padded score, so the label and score stay
            // right-aligned 5 pixels inside the panel.
            float xMessageScore = upperRightCorner.X - (ScreenManager.Text2Font.MeasureString("Score").X + ScreenManager.Text2Font.MeasureString("0000000").X + 15);
            float xScore = upperRightCorner.X - (ScreenManager.Text2Font.MeasureString("0000000").X + 5);
            drawStringBorder(spriteBatch, ScreenManager.Text2Font, "Score", new Vector2(xMessageScore, upperRightCorner.Y), scoreColor, 255);
            drawStringBorder(spriteBatch, ScreenManager.Text2Font, ScoreManager.score.ToString().PadLeft(7, '0'), new Vector2(xScore, upperRightCorner.Y), scoreColor, 255);

            drawStringBorder(spriteBatch, ScreenManager.Text2Font, "Bombs  " + bombs.ToString(), new Vector2(upperLeftCorner.X + 5, upperLeftCorner.Y + 25), bombsColor, 255);
            if (newBombAlphaCounter !=0)
                drawStringBorder(spriteBatch, ScreenManager.Text2Font, "New Bomb!", new Vector2(upperLeftCorner.X + 5, upperLeftCorner.Y + 50), newBombColor, (byte) newBombAlphaCounter);

            // disegna testi inferiori
            if (!gameOver)
            {
                String cellLeftText = "";
                int cellLeft = cellGrid.getCellsToGo();
                // With 0 cells left nothing is shown, with 1 a special message, otherwise the
                // count.
                switch (cellLeft)
                {
                    case 0:
                        cellLeftText = "";
                        break;

                    case 1:
                        cellLeftText = "last cell!";
                        break;

                    default:
                        cellLeftText = cellLeft.ToString() + " cells to clear";
                        break;
                }
                drawStringBorder(spriteBatch, ScreenManager.Text2Font, cellLeftText, new Vector2(lowerLeftCorner.X + 5, lowerLeftCorner.Y - ScreenManager.Text2Font.MeasureString(cellLeftText).Y), cellsToGoColor, 255);
            }

            if (!cellGrid.hasBeenCleared)
            {
                if (!gameOver)
                {
                    drawStringBorder(spriteBatch, ScreenManager.Text2Font, cellGrid.getRemainingBeatsMessage(), new Vector2(lowerRightCorner.X - ScreenManager.Text2Font.MeasureString(cellGrid.getRemainingBeatsMessage()).X - 5, lowerRightCorner.Y - ScreenManager.Text2Font.MeasureString(cellGrid.getRemainingBeatsMessage()).Y), remainingBeatColor, 255);
                }
            }
            else
            {
                if (!gameOver)
                {   
                    String clearMessage;
                    // While the grid is cleared, "beat bonus!" shows only if no cells remain;
                    // otherwise an empty string is drawn.
                    if (cellGrid.getCellsToGo() == 0)
                        clearMessage = "beat bonus!";
                    else
                        clearMessage = "";
                    drawStringBorder(spriteBatch, ScreenManager.Text2Font, clearMessage, new Vector2(lowerRightCorner.X - ScreenManager.Text2Font.MeasureString(clearMessage).X - 5, lowerRightCorner.Y - ScreenManager.Text2Font.MeasureString(clearMessage).Y), beatBonusColor, 255);

                }
            }
            
            // Alpha comes from the message's own counter, so the bonus number set in Update shows
            // briefly and fades; its Y moves with messageY.
            spriteBatch.DrawString(ScreenManager.Text2Font, loopBonusMessage.message, new Vector2(lowerRightCorner.X - 5 - ScreenManager.Text2Font.MeasureString("beat bonus!").X / 2, loopBonusMessage.messageY), new Color(loopBonusColor, loopBonusMessage.messageCounter));
            
            // draw grid
            cellGrid.draw(spriteBatch, ScreenManager.Text2Font, (byte)(cellFrameCounter * 225 / getLevelFrames()), level, hint, ScreenManager.StorageManager.gameSettings.showCpuBG);
            // Advanced on each Draw, not each Update.
            cellGrid.colorCounter += 4;

            // draw time
            if (ScoreManager.gameModeIndex != 0)
            {
                // Seconds left, from frames: after 150 frames, 150 / 60 is 2 in integer division,
                // so the display shows TIME_TRIAL_SECONDS - 2.
                int time = Equitunes.TIME_TRIAL_SECONDS - elapsedTime / 60;

                if (!gameOver)
                {
                    drawStringBorder(spriteBatch, ScreenManager.Text2Font, "Time " + time.ToString(), new Vector2(upperRightCorner.X - ScreenManager.Text2Font.MeasureString("Time 00").X - 5, upperRightCorner.Y + 25), timeColor, 255);
                }
            }
            spriteBatch.End();

        }

        /// <summary>
        /// Frames per cell for each level, from 24 at level 0 down to 11 at level 9; a level
        /// outside 0 to 9 throws an index exception. Update uses it for the cell length, shader
        /// steps and sounds.
        /// </summary>
        public int getLevelFrames()
        {
            int[] levelFrames = { 24, 22, 21, 20, 18, 16, 14, 13, 12, 11 };
            return levelFrames[level];
        }

        /// <summary>
        /// Raises the level by at most one per call, restarting the level fade at 255 and playing
        /// the level up sound.
        /// </summary>
        public void checkLevelUpdate()
        {
            if (ScoreManager.checkLevelUpdate(level))
            {
                level++;
                ScreenManager.AudioManager.playFX("levelUp");
                newLevelAlphaCounter = 255;
            }
        }

        /// <summary>
        /// Mode 0 starts at level 0; any other mode index n starts at level n - 1. Score, hi score
        /// markers, clock, game over flag and bombs are reset here, but not the fade counters or
        /// the shader offsets.
        /// </summary>
        public void newGameInit()
        {
            if(ScoreManager.gameModeIndex == 0) level = 0;
            else level = ScoreManager.gameModeIndex - 1;
            cellGrid.newGameInit(level, ScreenManager.StorageManager.gameSettings.difficulty);
            cellFrameCounter = 0;

            ScoreManager.score = 0;
            ScoreManager.newHiScoreLevel = -1;
            ScoreManager.newHiScoreDifficulty = -1;
            elapsedTime = 0;
            gameOver = false;

            bombs = 0;
            bombCounter = 0;
        }

        /// <summary>
        /// Draws the text four times in black with the given alpha, one pixel right, left, up and
        /// down of the position, then once in the given colour on top, which gives an outline. At
        /// (10, 20) the black copies land at (11, 20), (9, 20), (10, 19) and (10, 21).
        /// </summary>
        public static void drawStringBorder(SpriteBatch spriteBatch, SpriteFont spriteFont, String message, Vector2 position, Color color, byte alpha)
        {
            Vector2 tempPosition = new Vector2(position.X, position.Y);
            Color tempColor = new Color(0, 0, 0, alpha);

            tempPosition.X = tempPosition.X + 1;
            spriteBatch.DrawString(spriteFont, message, tempPosition, tempColor);
            tempPosition.X = tempPosition.X - 2;
            spriteBatch.DrawString(spriteFont, message, tempPosition, tempColor);
            tempPosition.X = tempPosition.X + 1;

            tempPosition.Y = tempPosition.Y - 1;
            spriteBatch.DrawString(spriteFont, message, tempPosition, tempColor);
            tempPosition.Y = tempPosition.Y + 2;
            spriteBatch.DrawString(spriteFont, message, tempPosition, tempColor);

            spriteBatch.DrawString(spriteFont, message, position, new Color(color.R, color.G, color.B, alpha));
        }

        /// <summary>
        /// Rumble is stopped first because this screen stops updating vibration once gameOver is
        /// set.
        /// </summary>
        public void toGameOver(String message)
        {
            GamePad.SetVibration(ControllingPlayer.Value, 0f, 0f);
            ScreenManager.AudioManager.playFX("gameOver");
            ScreenManager.AddScreen(new GameOverScreen(message, this), ControllingPlayer);
        }

        /// <summary>
        /// A bomb is awarded when the score moves into a new multiple of POINTS_FOR_BOMB. With
        /// POINTS_FOR_BOMB at 1000, going from 950 to 1050 changes the quotient from 0 to 1 and
        /// gives one bomb; a jump across two multiples still gives only one.
        /// </summary>
        public void updateScore(int points)
        {
            int oldScore = ScoreManager.score / ScoreManager.POINTS_FOR_BOMB;
            ScoreManager.score += points;
            // In trial mode the score is capped at the score for LEVEL_MAX_TRIAL_MODE before the
            // bomb check, so the cap also limits bomb awards.
            if (Guide.IsTrialMode && ScoreManager.score > ScoreManager.levelScore[Equitunes.LEVEL_MAX_TRIAL_MODE])
            {
                ScoreManager.score = ScoreManager.levelScore[Equitunes.LEVEL_MAX_TRIAL_MODE];
            }
            if(ScoreManager.score / ScoreManager.POINTS_FOR_BOMB != oldScore)
            {
                ScreenManager.AudioManager.playFX("newBomb");
                bombs++;
                newBombAlphaCounter = 255;
            }
        }
    }
}
