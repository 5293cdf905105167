// Stand-in for the XNA Framework 3.1 input: pad one's state comes from the host's input lines,
// pads two to four are never connected; vibration changes are printed.
using System;
using System.Globalization;

namespace Microsoft.Xna.Framework.Input
{
    [Flags]
    public enum Buttons
    {
        DPadUp = 1, DPadDown = 1 << 1, DPadLeft = 1 << 2, DPadRight = 1 << 3,
        Start = 1 << 4, Back = 1 << 5, LeftStick = 1 << 6, RightStick = 1 << 7,
        LeftShoulder = 1 << 8, RightShoulder = 1 << 9, BigButton = 1 << 10,
        A = 1 << 11, B = 1 << 12, X = 1 << 13, Y = 1 << 14,
        LeftThumbstickLeft = 1 << 15, LeftThumbstickRight = 1 << 16, LeftThumbstickUp = 1 << 17, LeftThumbstickDown = 1 << 18,
        RightThumbstickLeft = 1 << 19, RightThumbstickRight = 1 << 20, RightThumbstickUp = 1 << 21, RightThumbstickDown = 1 << 22,
        LeftTrigger = 1 << 23, RightTrigger = 1 << 24
    }

    public enum ButtonState { Released, Pressed }

    public struct GamePadButtons
    {
        Buttons held;
        internal GamePadButtons(Buttons held) { this.held = held; }
        public ButtonState A { get { return GamePadState.Get(held, Buttons.A); } }
        public ButtonState B { get { return GamePadState.Get(held, Buttons.B); } }
        public ButtonState X { get { return GamePadState.Get(held, Buttons.X); } }
        public ButtonState Y { get { return GamePadState.Get(held, Buttons.Y); } }
        public ButtonState Back { get { return GamePadState.Get(held, Buttons.Back); } }
        public ButtonState Start { get { return GamePadState.Get(held, Buttons.Start); } }
    }

    public struct GamePadDPad
    {
        Buttons held;
        internal GamePadDPad(Buttons held) { this.held = held; }
        public ButtonState Up { get { return GamePadState.Get(held, Buttons.DPadUp); } }
        public ButtonState Down { get { return GamePadState.Get(held, Buttons.DPadDown); } }
        public ButtonState Left { get { return GamePadState.Get(held, Buttons.DPadLeft); } }
        public ButtonState Right { get { return GamePadState.Get(held, Buttons.DPadRight); } }
    }

    public struct GamePadThumbSticks
    {
        Vector2 left, right;
        internal GamePadThumbSticks(Vector2 left, Vector2 right) { this.left = left; this.right = right; }
        public Vector2 Left { get { return left; } }
        public Vector2 Right { get { return right; } }
    }

    public struct GamePadTriggers
    {
        float left, right;
        internal GamePadTriggers(float left, float right) { this.left = left; this.right = right; }
        public float Left { get { return left; } }
        public float Right { get { return right; } }
    }

    // default(GamePadState) is a disconnected pad with nothing held. A stick or trigger name held
    // also moves that stick (Y is positive upwards) or trigger all the way.
    public struct GamePadState
    {
        bool connected;
        Buttons held;
        internal GamePadState(bool connected, Buttons held) { this.connected = connected; this.held = connected ? held : 0; }

        public bool IsConnected { get { return connected; } }
        public GamePadButtons Buttons { get { return new GamePadButtons(held); } }
        public GamePadDPad DPad { get { return new GamePadDPad(held); } }
        public GamePadThumbSticks ThumbSticks
        {
            get
            {
                return new GamePadThumbSticks(
                    new Vector2(Axis(Input.Buttons.LeftThumbstickLeft, Input.Buttons.LeftThumbstickRight), Axis(Input.Buttons.LeftThumbstickDown, Input.Buttons.LeftThumbstickUp)),
                    new Vector2(Axis(Input.Buttons.RightThumbstickLeft, Input.Buttons.RightThumbstickRight), Axis(Input.Buttons.RightThumbstickDown, Input.Buttons.RightThumbstickUp)));
            }
        }
        public GamePadTriggers Triggers { get { return new GamePadTriggers(Axis(0, Input.Buttons.LeftTrigger), Axis(0, Input.Buttons.RightTrigger)); } }
        public bool IsButtonDown(Buttons b) { return (held & b) == b; }
        public bool IsButtonUp(Buttons b) { return !IsButtonDown(b); }
        float Axis(Buttons minus, Buttons plus) { return ((held & plus) != 0 ? 1f : 0f) - ((held & minus) != 0 ? 1f : 0f); }
        internal static ButtonState Get(Buttons held, Buttons b) { return (held & b) != 0 ? ButtonState.Pressed : ButtonState.Released; }
    }

    public static class GamePad
    {
        public static GamePadState GetState(PlayerIndex playerIndex)
        {
            // Pad one reads as disconnected, with nothing held, from an unplug input until the
            // next input line that holds a button.
            return playerIndex == PlayerIndex.One ? new GamePadState(!Host.Unplugged, Host.Held) : new GamePadState();
        }

        // Prints only when the pair differs from the last one set for that pad (each pad starts at 0 0).
        public static bool SetVibration(PlayerIndex playerIndex, float leftMotor, float rightMotor)
        {
            int i = (int)playerIndex;
            if (Host.Vibration[i, 0] != leftMotor || Host.Vibration[i, 1] != rightMotor)
            {
                Host.Vibration[i, 0] = leftMotor;
                Host.Vibration[i, 1] = rightMotor;
                Host.Print("vibration " + leftMotor.ToString("0.##", CultureInfo.InvariantCulture) + " " + rightMotor.ToString("0.##", CultureInfo.InvariantCulture));
            }
            // Always true here, even for pads two to four, which GetState never reports as
            // connected. XNA returns false when the pad cannot take the request.
            return true;
        }
    }
}
