/*
 * Hosts the game loop and holds everything back until a storage device has been picked. Until
 * StorageCallback runs no ScreenManager exists, so Draw shows a loading message and Update opens
 * the Guide's device selector once; storagePending keeps it from reopening while the asynchronous
 * call is still outstanding. The callback builds the ScreenManager with a StorageManager for the
 * chosen device, or for null, registers it as a component and adds the TitleScreen. After that,
 * Update watches the device, and the first time it finds it missing it turns off saving and shows
 * a warning.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Storage;
using System.Xml.Serialization;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.GamerServices;

namespace Equitunes
{
    /// <summary>
    /// Main game class. It shows a loading text until a storage device has
    /// been chosen; all the interesting stuff then happens in the
    /// ScreenManager component.
    /// </summary>
    public class Equitunes : Microsoft.Xna.Framework.Game
    {
        // Resolution
        public const int VIEWPORT_WIDTH = 1280;
        public const int VIEWPORT_HEIGHT = 720;

        public static int LEVEL_MAX_TRIAL_MODE = 3;

        public const int TIME_TRIAL_SECONDS = 90;

        SpriteFont loadingFont;

        GraphicsDeviceManager graphics;
        ScreenManager screenManager;

        /// <summary>
        /// Set the first time the missing-device check runs with a screen manager present, so that
        /// path runs at most once.
        /// </summary>
        bool disconnectedDeviceWarned = false;

        /// <summary>
        /// True between BeginShowStorageDeviceSelector and its callback, so Update does not open
        /// the selector a second time.
        /// </summary>
        bool storagePending;
        StorageDevice storageDevice;

        public Equitunes()
        {
            // Guide and Gamer calls made later need this component to be registered.
            Components.Add(new Microsoft.Xna.Framework.GamerServices.GamerServicesComponent(this));

            Content.RootDirectory = "Content";

            graphics = new GraphicsDeviceManager(this);

            graphics.PreferredBackBufferWidth = VIEWPORT_WIDTH;
            graphics.PreferredBackBufferHeight = VIEWPORT_HEIGHT;
        }

        protected override void Draw(GameTime gameTime)
        {
            if (screenManager == null)
            {
                // A new SpriteBatch is created, and disposed, on every frame drawn before the
                // screen manager exists.
                SpriteBatch spriteBatch = new SpriteBatch(this.GraphicsDevice);
                Rectangle titleSafeArea = this.GraphicsDevice.Viewport.TitleSafeArea;
                string loading = "Loading ...";

                spriteBatch.Begin();
                GraphicsDevice.Clear(Color.Black);
                spriteBatch.DrawString(loadingFont, loading, new Vector2(titleSafeArea.Center.X - loadingFont.MeasureString(loading).X / 2, titleSafeArea.Center.Y), Color.White);
                spriteBatch.End();
                spriteBatch.Dispose();
            }

            // The real drawing happens inside the screen manager component.
            base.Draw(gameTime);
        }

        static void Main(string[] args)
        {
            using (Equitunes game = new Equitunes())
                game.Run();
        }

        /// <summary>
        /// Update the state of the game. Asks for a storage device at start and
        /// checks to see if the storage device has been removed.
        /// </summary>
        /// <param name="gameTime"></param>
        protected override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
            // Acts only when the Guide is closed, no selection is pending and there is no
            // connected device. Before the screen manager exists this is start-up and opens the
            // selector; afterwards it means no usable device, and the warning appears only if
            // useDevice was still true, which it then clears.
            if (!Guide.IsVisible && !storagePending && (storageDevice == null || !storageDevice.IsConnected))
            {
                if (!disconnectedDeviceWarned)
                {
                    if (screenManager != null)
                    {
                        string[] msg = { "the selected storage device has been removed",
                                                 "settings and hi-scores will not be saved" };
                        disconnectedDeviceWarned = true;
                        if (screenManager.StorageManager.useDevice)
                        {
                            screenManager.StorageManager.useDevice = false;
                            screenManager.AddScreen(new WarningScreen(msg), null);
                        }
                    }
                    else
                    {
                        storagePending = true;
                        Guide.BeginShowStorageDeviceSelector(StorageCallback, null);
                    }
                }
            }
        }

        /// <summary>
        /// The callback method passed to BeginShowStorageDeviceSelector.
        /// Gets the result of the StorageDevice selection and then creates
        /// the screen manager and shows the title screen.
        /// </summary>
        /// <param name="result">The AsyncResult returned from BeginShowStorageDeviceSelector.</param>
        void StorageCallback(IAsyncResult result)
        {
            storageDevice = Guide.EndShowStorageDeviceSelector(result);
            // A cancelled selection gives null, and a device already disconnected is also treated
            // as none; in both cases StorageManager receives null.
            if (storageDevice != null && !storageDevice.IsConnected) storageDevice = null;

            screenManager = new ScreenManager(this, new StorageManager(storageDevice));
            Components.Add(screenManager);
            screenManager.AddScreen(new TitleScreen(), null);

            // Cleared last, so Update never sees storagePending false while screenManager is still
            // null and opens the selector again.
            storagePending = false;
        }

        protected override void LoadContent()
        {
            loadingFont = Content.Load<SpriteFont>("Font/kootenay17");
        }
    }

    /// <summary>
    /// Carries the pad index that triggered an event, such as the player who accepted a
    /// MessageBoxScreen.
    /// </summary>
    class PlayerIndexEventArgs : EventArgs
    {
        PlayerIndex playerIndex;

        public PlayerIndexEventArgs(PlayerIndex playerIndex)
        {
            this.playerIndex = playerIndex;
        }

        public PlayerIndex PlayerIndex { get { return playerIndex; } }
    }
}
