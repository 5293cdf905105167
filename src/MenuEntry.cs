using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace Equitunes
{
    class MenuEntry
    {
        #region Fields

        string text;

        float selectionFade;

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the text of this menu entry.
        /// </summary>
        public string Text
        {
            get { return text; }
            set { text = value; }
        }

        #endregion

        #region Events

        #region selected
        /// <summary>
        /// Event raised when the menu entry is selected.
        /// </summary>
        public event EventHandler<PlayerIndexEventArgs> Selected;

        /// <summary>
        /// Method for raising the Selected event.
        /// </summary>
        protected internal virtual void OnSelectEntry(PlayerIndex playerIndex)
        {
            if (Selected != null)
                Selected(this, new PlayerIndexEventArgs(playerIndex));
        }
        #endregion

        #region "Previous"
        /// <summary>
        /// Event raised when the menu entry shows the previous value ("&lt;&lt;").
        /// </summary>
        public event EventHandler<PlayerIndexEventArgs> MenuVoiceDecrease;

        /// <summary>
        /// Method for raising the MenuVoiceDecrease event.
        /// </summary>
        protected internal virtual void OnEntryLeft(PlayerIndex playerIndex)
        {
            if (MenuVoiceDecrease != null)
                MenuVoiceDecrease(this, new PlayerIndexEventArgs(playerIndex));
        }
        #endregion

        #region "Next"
        /// <summary>
        /// Event raised when the menu entry gives the next value ("&gt;&gt;").
        /// </summary>
        public event EventHandler<PlayerIndexEventArgs> MenuVoiceIncrease;

        /// <summary>
        /// Method for raising the MenuVoiceIncrease event.
        /// </summary>
        protected internal virtual void OnEntryRight(PlayerIndex playerIndex)
        {
            if (MenuVoiceIncrease != null)
                MenuVoiceIncrease(this, new PlayerIndexEventArgs(playerIndex));
        }
        #endregion

        #endregion

        #region Initialization

        /// <summary>
        /// Constructs a new menu entry with the specified text.
        /// </summary>
        public MenuEntry(string text)
        {
            this.text = text;
        }

        #endregion

        #region Update and Draw
        
        /// <summary>
        /// Updates the menu entry.
        /// </summary>
        public virtual void Update(MenuScreen screen, bool isSelected,
                                                      GameTime gameTime)
        {
            // When the menu selection changes, entries gradually fade between
            // their selected and deselected appearance, rather than instantly
            // popping to the new state.
            float fadeSpeed = (float)gameTime.ElapsedGameTime.TotalSeconds * 4;

            if (isSelected)
                selectionFade = Math.Min(selectionFade + fadeSpeed, 1);
            else
                selectionFade = Math.Max(selectionFade - fadeSpeed, 0);
        }


        /// <summary>
        /// Draws the menu entry. This can be overridden to customize the appearance.
        /// </summary>
        public virtual void Draw(MenuScreen screen, Vector2 position,
                                 bool isSelected, GameTime gameTime)
        {
            // Draw the selected entry in a pulsating color, otherwise white.
            double tmp = gameTime.TotalGameTime.TotalSeconds;
            float pulsate = (float)Math.Sin(tmp * 6);

            Color color = isSelected ?
                new Color(
                    (byte)(220 + 30 * pulsate),
                    (byte)(180 + 40 * pulsate),
                    (byte)(210 + 30 * pulsate)) :
            Color.White;

            // Modify the alpha to fade text out during transitions.
            color = new Color(color.R, color.G, color.B, screen.TransitionAlpha);

            // Draw text, centered on the middle of each line.
            ScreenManager screenManager = screen.ScreenManager;
            SpriteBatch spriteBatch = screenManager.SpriteBatch;
            SpriteFont font = screenManager.Text2Font;
            Vector2 origin = new Vector2(0, font.LineSpacing / 2);

            spriteBatch.DrawString(font, text, position, color, 0, origin, 1, SpriteEffects.None, 0);
        }


        /// <summary>
        /// Queries how much space this menu entry requires.
        /// </summary>
        public virtual int GetHeight(MenuScreen screen)
        {
            return (int)screen.ScreenManager.Text2Font.MeasureString(this.text).Y;
        }

        #endregion
    }
}
