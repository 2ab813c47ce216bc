// Stands in for XNA 3.1 on this machine: reads the player's input lines for the game loop and sets what the keyboard and pads report.
// "wait N" runs N frames with nothing pressed; "NAME [NAME ...] [N]" holds Keys members and padK.BUTTON names for N frames (default 1), then releases them for one.
using System;
using System.Collections.Generic;
using System.Globalization;


namespace Microsoft.Xna.Framework.Input
{
    internal sealed class InputLine
    {
        internal Keys[] Keys = new Keys[0];
        internal Buttons[] Pads = new Buttons[4];
        internal int Held;
        internal int Frames;

        internal void Apply(bool down)
        {
            InputScript.keys = down ? Keys : new Keys[0];
            InputScript.pads = down ? Pads : new Buttons[4];
        }
    }

    internal static class InputScript
    {
        internal static Keys[] keys = new Keys[0];
        internal static Buttons[] pads = new Buttons[4];
        internal static bool[] connected = new bool[4];

        internal static void Reset()
        {
            keys = new Keys[0];
            pads = new Buttons[4];
            connected = new bool[4];
        }

        internal static InputLine Parse(string text)
        {
            InputLine line = new InputLine();
            string[] words = text.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
                return line;

            int count;
            if (words[0] == "wait")
            {
                if (words.Length == 2 && int.TryParse(words[1], NumberStyles.None, CultureInfo.InvariantCulture, out count))
                    line.Frames = count;
                else
                    Console.Error.WriteLine("input: expected 'wait N': " + text);
                return line;
            }

            int names = words.Length;
            line.Held = 1;
            // A trailing number is the hold count, so "Left Up 3" holds both for three frames and
            // runs four; NumberStyles.None rejects "-3" as a count, and the name check then skips
            // it as unknown.
            if (int.TryParse(words[names - 1], NumberStyles.None, CultureInfo.InvariantCulture, out count))
            {
                line.Held = count;
                names--;
            }
            line.Frames = line.Held + 1;

            List<Keys> held = new List<Keys>();
            for (int i = 0; i < names; i++)
            {
                string name = words[i];
                Keys key;
                Buttons button;
                int pad;
                if (IsName(name) && Enum.TryParse(name, true, out key) && Enum.IsDefined(key))
                {
                    held.Add(key);
                }
                else if (name.Length > 5 && name.StartsWith("pad", StringComparison.OrdinalIgnoreCase) && name[4] == '.'
                    && (pad = name[3] - '1') >= 0 && pad < 4
                    && IsName(name.Substring(5)) && Enum.TryParse(name.Substring(5), true, out button) && Enum.IsDefined(button))
                {
                    line.Pads[pad] |= button;
                    // A pad stays marked connected after its buttons are released, until Reset.
                    connected[pad] = true;
                }
                else
                {
                    Console.Error.WriteLine("input: unknown name skipped: " + name);
                }
            }
            line.Keys = held.ToArray();
            return line;
        }

        static bool IsName(string name)
        {
            if (name.Length == 0 || !char.IsLetter(name[0]))
                return false;
            foreach (char c in name)
            {
                if (!char.IsLetterOrDigit(c))
                    return false;
            }
            return true;
        }
    }
}
