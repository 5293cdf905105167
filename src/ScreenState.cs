/*
 * Names the phases a screen passes through: fading in, shown, fading out and hidden.
 */
namespace Equitunes
{
        /// <summary>
        /// Describes the transition state of a screen.
        /// </summary>
        public enum ScreenState
        {
            TransitionOn,
            Active,
            TransitionOff,
            Hidden,
        }
   
}
