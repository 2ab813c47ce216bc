// Stands in for XNA 3.1 on this machine: keyboard and game pads, driven by lines read from standard input.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;


namespace Microsoft.Xna.Framework.Input
{
    public enum ButtonState { Released, Pressed }
    public enum Keys { A = 65, C = 67, D = 68, E = 69, F = 70, Q = 81, S = 83, W = 87, Delete = 46, Down = 40, Enter = 13, Escape = 27,
        F1 = 112, F5 = 116, F12 = 123, Insert = 45, Left = 37, LeftAlt = 164, LeftControl = 162, LeftShift = 160, PageDown = 34, PageUp = 33,
        Pause = 19, Right = 39, Space = 32, Up = 38 }
    public static class Keyboard { public static KeyboardState GetState() => throw null; }
    public struct KeyboardState { public bool IsKeyDown(Keys key) => throw null; public bool IsKeyUp(Keys key) => throw null; }
    public static class GamePad
    {
        public static GamePadState GetState(PlayerIndex playerIndex) => throw null;
        public static bool SetVibration(PlayerIndex playerIndex, float leftMotor, float rightMotor) => throw null;
    }
    public struct GamePadState
    {
        public GamePadButtons Buttons => throw null; public GamePadDPad DPad => throw null;
        public GamePadThumbSticks ThumbSticks => throw null; public GamePadTriggers Triggers => throw null;
        public bool IsConnected => throw null;
    }
    public struct GamePadButtons
    {
        public ButtonState A => throw null; public ButtonState B => throw null; public ButtonState Back => throw null;
        public ButtonState LeftShoulder => throw null; public ButtonState RightShoulder => throw null; public ButtonState RightStick => throw null;
        public ButtonState Start => throw null; public ButtonState X => throw null; public ButtonState Y => throw null;
    }
    public struct GamePadDPad { public ButtonState Up => throw null; public ButtonState Down => throw null; public ButtonState Left => throw null; public ButtonState Right => throw null; }
    public struct GamePadThumbSticks { public Vector2 Left => throw null; public Vector2 Right => throw null; }
    public struct GamePadTriggers { public float Left => throw null; public float Right => throw null; }
}
