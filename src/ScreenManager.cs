/*
 * Runs the stack of screens: each update reads the pads once, updates every screen from the top
 * down and gives the input to the topmost active screen only; each draw draws the screens that
 * are not hidden, bottom first. It also owns what the screens share: fonts, textures, the effect,
 * the gameplay video, the audio manager and the storage manager.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;

namespace Equitunes
{
    /// <summary>
    /// As a drawable game component it is driven by the game: Update and Draw run every frame, and
    /// the screens are reached only through these calls.
    /// </summary>
    class ScreenManager : DrawableGameComponent
    {
        /// <summary>
        /// Number of level backgrounds, loaded as Textures/levelBG0 to Textures/levelBG9 into
        /// levelBGBitmap.
        /// </summary>
        const int LEVELS = 10;
        /// <summary>
        /// Must equal the scale screens use to measure glyphs, as InstructionsScreen does, or their
        /// layout will not match what symbol draws.
        /// </summary>
        const float CONTROLLER_SCALE = 0.35f;

        /// <summary>
        /// Ordered bottom to top: AddScreen appends, so the last item is the topmost screen.
        /// </summary>
        List<GameScreen> screens = new List<GameScreen>();
        /// <summary>
        /// Per-update copy of screens, so screens may add or remove screens while the stack is
        /// walked; a screen added mid-walk is first updated on the next frame.
        /// </summary>
        List<GameScreen> screensToUpdate = new List<GameScreen>();

        InputState input = new InputState();

        /// <summary>
        /// Until this is set, AddScreen does not load a screen's content; such screens are loaded
        /// by the loop in LoadContent instead.
        /// </summary>
        bool isInitialized;

        StorageManager storageManager;
        AudioManager audioManager;
        SpriteBatch spriteBatch;

        SpriteFont textFont, text2Font, text3Font, instructionFont, titleFont, controllerFont;

        Texture2D blankTexture, titleBGBitmap, talneZaLogoBitmap, newBitmap;
        Texture2D barBitmap, cellBitmap, currentCellBitmap, selectedCellBitmap, targetBitmap;
        Texture2D[] levelBGBitmap = new Texture2D[LEVELS];

        Effect effect;
        Video gameplayVideo;

        public ScreenManager(Game game, StorageManager storageManager)
            : base(game)
        {
            this.storageManager = storageManager;
        }

        public StorageManager StorageManager { get { return storageManager; } }
        public AudioManager AudioManager { get { return audioManager; } }
        public SpriteBatch SpriteBatch { get { return spriteBatch; } }

        public SpriteFont TextFont { get { return textFont; } }
        public SpriteFont Text2Font { get { return text2Font; } }
        public SpriteFont Text3Font { get { return text3Font; } }
        public SpriteFont InstructionFont { get { return instructionFont; } }
        public SpriteFont TitleFont { get { return titleFont; } }
        public SpriteFont ControllerFont { get { return controllerFont; } }

        public Texture2D BlankTexture { get { return blankTexture; } }
        public Texture2D TitleBGBitmap { get { return titleBGBitmap; } }
        public Texture2D TalneZaLogoBitmap { get { return talneZaLogoBitmap; } }
        public Texture2D NewBitmap { get { return newBitmap; } }
        public Texture2D BarBitmap { get { return barBitmap; } }
        public Texture2D CellBitmap { get { return cellBitmap; } }
        public Texture2D CurrentCellBitmap { get { return currentCellBitmap; } }
        public Texture2D SelectedCellBitmap { get { return selectedCellBitmap; } }
        public Texture2D TargetBitmap { get { return targetBitmap; } }
        public Texture2D[] LevelBGBitmap { get { return levelBGBitmap; } }

        public Effect Effect { get { return effect; } }
        public Video GameplayVideo { get { return gameplayVideo; } }

        public Rectangle TitleSafeArea { get { return GraphicsDevice.Viewport.TitleSafeArea; } }

        public Rectangle ViewportArea
        {
            get { return new Rectangle(0, 0, GraphicsDevice.Viewport.Width, GraphicsDevice.Viewport.Height); }
        }

        public override void Initialize()
        {
            base.Initialize();
            isInitialized = true;
        }

        protected override void LoadContent()
        {
            ContentManager content = Game.Content;

            spriteBatch = new SpriteBatch(GraphicsDevice);

            textFont = content.Load<SpriteFont>("Font/text");
            text2Font = content.Load<SpriteFont>("Font/text2");
            text3Font = content.Load<SpriteFont>("Font/text3");
            instructionFont = content.Load<SpriteFont>("Font/instruction");
            titleFont = content.Load<SpriteFont>("Font/title");
            controllerFont = content.Load<SpriteFont>("Font/controller");

            blankTexture = content.Load<Texture2D>("Textures/blank");
            titleBGBitmap = content.Load<Texture2D>("Textures/titleBG");
            talneZaLogoBitmap = content.Load<Texture2D>("Textures/talneZaLogo");
            newBitmap = content.Load<Texture2D>("Textures/new");
            barBitmap = content.Load<Texture2D>("Textures/bar");
            cellBitmap = content.Load<Texture2D>("Textures/cell");
            currentCellBitmap = content.Load<Texture2D>("Textures/currentCell");
            selectedCellBitmap = content.Load<Texture2D>("Textures/selectedCell");
            targetBitmap = content.Load<Texture2D>("Textures/target");
            for (int i = 0; i < LEVELS; i++)
                levelBGBitmap[i] = content.Load<Texture2D>("Textures/levelBG" + i);

            effect = content.Load<Effect>("Effects/shaders");
            gameplayVideo = content.Load<Video>("Video/gameplay");

            // Created after the content and given the saved volumes before any screen's
            // LoadContent runs, so screens can rely on the audio manager and the fonts.
            audioManager = new AudioManager();
            audioManager.setGlobalMusicVolume(storageManager.gameSettings.musicVolume);
            audioManager.setGlobalFXVolume(storageManager.gameSettings.fxVolume);

            // Loads the screens added before initialization; later ones are loaded by AddScreen.
            foreach (GameScreen screen in screens)
                screen.LoadContent();
        }

        protected override void UnloadContent()
        {
            foreach (GameScreen screen in screens)
                screen.UnloadContent();
        }

        public override void Update(GameTime gameTime)
        {
            // Pads are read once per update, so every screen compares the same current and last
            // states.
            input.Update();

            screensToUpdate.Clear();
            screensToUpdate.AddRange(screens);

            // While the game window is inactive no screen receives input, though all still run
            // their transitions.
            bool otherScreenHasFocus = !Game.IsActive;
            bool coveredByOtherScreen = false;

            // Walks from the top down. With the title screen under an active popup, the popup gets
            // the input and sets otherScreenHasFocus, and, being a popup, leaves
            // coveredByOtherScreen false; the title then updates unfocused but uncovered, staying
            // visible without input. If the top screen were not a popup, the title would fade to
            // Hidden.
            while (screensToUpdate.Count > 0)
            {
                GameScreen screen = screensToUpdate[screensToUpdate.Count - 1];
                screensToUpdate.RemoveAt(screensToUpdate.Count - 1);

                screen.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

                // Screens fading off or hidden neither take input nor cover the screens below
                // them.
                if (screen.ScreenState == ScreenState.TransitionOn || screen.ScreenState == ScreenState.Active)
                {
                    if (!otherScreenHasFocus)
                    {
                        screen.HandleInput(input);
                        otherScreenHasFocus = true;
                    }

                    if (!screen.IsPopup)
                        coveredByOtherScreen = true;
                }
            }
        }

        public override void Draw(GameTime gameTime)
        {
            // Bottom first, so higher screens paint over lower ones; each screen opens its own
            // sprite batch.
            foreach (GameScreen screen in screens)
            {
                if (screen.ScreenState != ScreenState.Hidden)
                    screen.Draw(gameTime);
            }
        }

        /// <summary>
        /// Puts a screen on top of the stack, tied to the given pad, and loads its content at once.
        /// </summary>
        public void AddScreen(GameScreen screen, PlayerIndex? controllingPlayer)
        {
            // Both are set before LoadContent, so a screen's LoadContent can use ScreenManager and
            // its controlling player.
            screen.ControllingPlayer = controllingPlayer;
            screen.ScreenManager = this;

            if (isInitialized)
                screen.LoadContent();

            screens.Add(screen);
        }

        public void RemoveScreen(GameScreen screen)
        {
            if (isInitialized)
                screen.UnloadContent();

            // Removing it from screensToUpdate too keeps a walk in progress from updating a screen
            // that has just left the stack.
            screens.Remove(screen);
            screensToUpdate.Remove(screen);
        }

        /// <summary>
        /// Darkens everything drawn so far; popups use it to dim the screens below them.
        /// </summary>
        public void FadeBackBufferToBlack(int alpha)
        {
            spriteBatch.Begin();
            // The byte cast keeps only the low 8 bits, so 0 to 255 is the useful range: 128
            // darkens about halfway, and 300 would wrap to 44.
            spriteBatch.Draw(blankTexture, ViewportArea, new Color(0, 0, 0, (byte)alpha));
            spriteBatch.End();
        }

        public void drawStringBorder(SpriteBatch spriteBatch, SpriteFont spriteFont, string message, Vector2 position, Color color)
        {
            // Same as the next overload with alpha 255, fully opaque.
            drawStringBorder(spriteBatch, spriteFont, message, position, color, 255);
        }

        public void drawStringBorder(SpriteBatch spriteBatch, SpriteFont spriteFont, string message, Vector2 position, Color color, byte alpha)
        {
            // Drawing is delegated to the static routine on GameplayScreen, so menus and gameplay
            // outline their text the same way.
            GameplayScreen.drawStringBorder(spriteBatch, spriteFont, message, position, color, alpha);
        }

        /// <summary>
        /// Draws a controller button glyph; the sprite batch must already be open.
        /// </summary>
        public void symbol(string glyph, float x, float y)
        {
            // Origin (0, 0) makes (x, y) the top-left of the glyph after scaling by
            // CONTROLLER_SCALE; the white tint leaves the glyph's colours unchanged.
            spriteBatch.DrawString(controllerFont, glyph, new Vector2(x, y), Color.White, 0f, new Vector2(0, 0),
                CONTROLLER_SCALE, SpriteEffects.None, 0f);
        }

        /// <summary>
        /// Stores the options chosen in the options menu, applies the volumes and saves them.
        /// </summary>
        public void updateParameters(int difficulty, int musicVolume, int fxVolume, int vibrationIntensity,
            bool backgroundFX, bool showCpuBG)
        {
            // Each option is written to the shared settings that the rest of the game reads from
            // StorageManager.
            storageManager.gameSettings.difficulty = difficulty;
            storageManager.gameSettings.musicVolume = musicVolume;
            storageManager.gameSettings.fxVolume = fxVolume;
            storageManager.gameSettings.vibrationIntensity = vibrationIntensity;
            storageManager.gameSettings.backgroundFX = backgroundFX;
            storageManager.gameSettings.showCpuBG = showCpuBG;

            // Volumes are applied at once, so the change is heard while the player is still in the
            // menu.
            audioManager.setGlobalMusicVolume(musicVolume);
            audioManager.setGlobalFXVolume(fxVolume);

            // Writes the settings file to the storage device; when no device is in use or it is
            // disconnected, the settings stay in memory only.
            storageManager.saveSettings();
        }
    }
}
