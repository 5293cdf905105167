/*
 * Holds a floating text whose byte counter acts as its fade value. setMessage restarts the counter
 * at 255 and returns y to its starting row. Each updateCounter call then lowers the counter by up
 * to 3 and y by up to 2, stopping at 0.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Storage;

namespace Equitunes
{
    class MovingAlphaMessage
    {
        public string message;
        public byte messageCounter;
        public int messageX;
        public int messageY;
        public int messageYInit;


        public MovingAlphaMessage(string message, int messageX, int messageY)
        {
            this.message = message;
            messageCounter = 0;
            this.messageX = messageX;
            this.messageY = messageY;
            messageYInit = messageY;
        }

        public void setMessage(string message)
        {
            messageCounter = 255;
            messageY = messageYInit;
            this.message = message;
        }

        /// <summary>
        /// Every step is guarded, so the byte never wraps. Starting from 255, it reaches 0 after 85
        /// calls, by which point the text has risen 170 pixels.
        /// </summary>
        public void updateCounter()
        {
            if (messageCounter != 0)
            {
                messageCounter -= 1;
                messageY--;
            }

            if (messageCounter != 0)
            {
                messageCounter -= 1;
                messageY--;
            }

            if (messageCounter != 0)
            {
                messageCounter -= 1;          
            }
        }
    }
}
