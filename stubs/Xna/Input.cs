// Stands in for XNA 3.1 on this machine: keyboard and game pads, driven by lines read from standard input.
// The states hold what InputScript presses for the current frame; a pad is connected from the first line that names it.
using System;


namespace Microsoft.Xna.Framework.Input
{
    public enum ButtonState { Released, Pressed }
    public enum Keys { A = 65, C = 67, D = 68, E = 69, F = 70, Q = 81, S = 83, W = 87, Delete = 46, Down = 40, Enter = 13, Escape = 27,
        F1 = 112, F5 = 116, F12 = 123, Insert = 45, Left = 37, LeftAlt = 164, LeftControl = 162, LeftShift = 160, PageDown = 34, PageUp = 33,
        Pause = 19, Right = 39, Space = 32, Up = 38 }
    [Flags]
    public enum Buttons
    {
        A = 1 << 0, B = 1 << 1, X = 1 << 2, Y = 1 << 3, Back = 1 << 4, Start = 1 << 5, BigButton = 1 << 6,
        LeftShoulder = 1 << 7, RightShoulder = 1 << 8, LeftTrigger = 1 << 9, RightTrigger = 1 << 10, LeftStick = 1 << 11, RightStick = 1 << 12,
        DPadUp = 1 << 13, DPadDown = 1 << 14, DPadLeft = 1 << 15, DPadRight = 1 << 16,
        LeftThumbstickLeft = 1 << 17, LeftThumbstickRight = 1 << 18, LeftThumbstickUp = 1 << 19, LeftThumbstickDown = 1 << 20,
        RightThumbstickLeft = 1 << 21, RightThumbstickRight = 1 << 22, RightThumbstickUp = 1 << 23, RightThumbstickDown = 1 << 24
    }
    /// <summary>
    /// The state holds only the keys the input script pressed for the current frame, not the
    /// physical keyboard that XNA reads.
    /// </summary>
    public static class Keyboard { public static KeyboardState GetState() => new KeyboardState(InputScript.keys); }
    public struct KeyboardState
    {
        Keys[] pressed;

        internal KeyboardState(Keys[] pressed)
        {
            this.pressed = pressed;
        }

        public bool IsKeyDown(Keys key) => pressed != null && Array.IndexOf(pressed, key) >= 0;
        public bool IsKeyUp(Keys key) => !IsKeyDown(key);
    }
    public static class GamePad
    {
        public static GamePadState GetState(PlayerIndex playerIndex) => new GamePadState(InputScript.pads[(int)playerIndex], InputScript.connected[(int)playerIndex]);
        public static bool SetVibration(PlayerIndex playerIndex, float leftMotor, float rightMotor) => InputScript.connected[(int)playerIndex];
    }
    public struct GamePadState
    {
        Buttons held;
        bool connected;

        internal GamePadState(Buttons held, bool connected)
        {
            this.held = held;
            this.connected = connected;
        }

        public GamePadButtons Buttons => new GamePadButtons(held); public GamePadDPad DPad => new GamePadDPad(held);
        public GamePadThumbSticks ThumbSticks => new GamePadThumbSticks(held); public GamePadTriggers Triggers => new GamePadTriggers(held);
        public bool IsConnected => connected;
    }
    public struct GamePadButtons
    {
        Buttons held;

        internal GamePadButtons(Buttons held)
        {
            this.held = held;
        }

        ButtonState State(Buttons button) => (held & button) != 0 ? ButtonState.Pressed : ButtonState.Released;

        public ButtonState A => State(Buttons.A); public ButtonState B => State(Buttons.B); public ButtonState Back => State(Buttons.Back);
        public ButtonState LeftShoulder => State(Buttons.LeftShoulder); public ButtonState RightShoulder => State(Buttons.RightShoulder); public ButtonState RightStick => State(Buttons.RightStick);
        public ButtonState Start => State(Buttons.Start); public ButtonState X => State(Buttons.X); public ButtonState Y => State(Buttons.Y);
    }
    public struct GamePadDPad
    {
        Buttons held;

        internal GamePadDPad(Buttons held)
        {
            this.held = held;
        }

        ButtonState State(Buttons button) => (held & button) != 0 ? ButtonState.Pressed : ButtonState.Released;

        public ButtonState Up => State(Buttons.DPadUp); public ButtonState Down => State(Buttons.DPadDown); public ButtonState Left => State(Buttons.DPadLeft); public ButtonState Right => State(Buttons.DPadRight);
    }
    public struct GamePadThumbSticks
    {
        Buttons held;

        internal GamePadThumbSticks(Buttons held)
        {
            this.held = held;
        }

        /// <summary>
        /// Each stick axis here is only -1, 0 or 1, built from direction buttons, and each trigger
        /// only 0 or 1, where XNA reports analog values.
        /// </summary>
        Vector2 Stick(Buttons left, Buttons right, Buttons up, Buttons down) =>
            new Vector2(Deflection(right) - Deflection(left), Deflection(up) - Deflection(down));
        float Deflection(Buttons button) => (held & button) != 0 ? 1f : 0f;

        public Vector2 Left => Stick(Buttons.LeftThumbstickLeft, Buttons.LeftThumbstickRight, Buttons.LeftThumbstickUp, Buttons.LeftThumbstickDown);
        public Vector2 Right => Stick(Buttons.RightThumbstickLeft, Buttons.RightThumbstickRight, Buttons.RightThumbstickUp, Buttons.RightThumbstickDown);
    }
    public struct GamePadTriggers
    {
        Buttons held;

        internal GamePadTriggers(Buttons held)
        {
            this.held = held;
        }

        public float Left => (held & Buttons.LeftTrigger) != 0 ? 1f : 0f; public float Right => (held & Buttons.RightTrigger) != 0 ? 1f : 0f;
    }
}
