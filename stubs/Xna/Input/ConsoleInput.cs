// Part of the XNA 3.1 stand-in: feeds player one's pad and the keyboard from the terminal while Game.Run runs.
using System;
using System.Collections.Generic;
using System.Threading;

namespace Microsoft.Xna.Framework.Input
{
    /// <summary>
    /// Terminal keys for pad One: arrows = left stick and D-pad, Enter = A, Esc = B, X, Y,
    /// Space = Start, Tab = Back, Q/E = shoulders, Z/C = triggers, W/A/S/D = right stick.
    /// A key holds its button for HoldFrames frames, then releases it for one frame.
    /// </summary>
    internal static class ConsoleInput
    {
        private const int HoldFrames = 4;

        private static readonly Binding[] bindings = new Binding[]
        {
            new Binding(Keys.Up, Buttons.DPadUp, new Vector2(0f, 1f), Vector2.Zero, 0f, 0f),
            new Binding(Keys.Down, Buttons.DPadDown, new Vector2(0f, -1f), Vector2.Zero, 0f, 0f),
            new Binding(Keys.Left, Buttons.DPadLeft, new Vector2(-1f, 0f), Vector2.Zero, 0f, 0f),
            new Binding(Keys.Right, Buttons.DPadRight, new Vector2(1f, 0f), Vector2.Zero, 0f, 0f),
            new Binding(Keys.Enter, Buttons.A, Vector2.Zero, Vector2.Zero, 0f, 0f),
            new Binding(Keys.Escape, Buttons.B, Vector2.Zero, Vector2.Zero, 0f, 0f),
            new Binding(Keys.X, Buttons.X, Vector2.Zero, Vector2.Zero, 0f, 0f),
            new Binding(Keys.Y, Buttons.Y, Vector2.Zero, Vector2.Zero, 0f, 0f),
            new Binding(Keys.Space, Buttons.Start, Vector2.Zero, Vector2.Zero, 0f, 0f),
            new Binding(Keys.Tab, Buttons.Back, Vector2.Zero, Vector2.Zero, 0f, 0f),
            new Binding(Keys.Q, Buttons.LeftShoulder, Vector2.Zero, Vector2.Zero, 0f, 0f),
            new Binding(Keys.E, Buttons.RightShoulder, Vector2.Zero, Vector2.Zero, 0f, 0f),
            new Binding(Keys.Z, 0, Vector2.Zero, Vector2.Zero, 1f, 0f),
            new Binding(Keys.C, 0, Vector2.Zero, Vector2.Zero, 0f, 1f),
            new Binding(Keys.W, 0, Vector2.Zero, new Vector2(0f, 1f), 0f, 0f),
            new Binding(Keys.A, 0, Vector2.Zero, new Vector2(-1f, 0f), 0f, 0f),
            new Binding(Keys.S, 0, Vector2.Zero, new Vector2(0f, -1f), 0f, 0f),
            new Binding(Keys.D, 0, Vector2.Zero, new Vector2(1f, 0f), 0f, 0f),
        };

        private static readonly List<Keys> queue = new List<Keys>();
        private static bool started;
        private static bool interactive;

        /// <summary>
        /// Starts reading: from the console keys when input is a terminal, otherwise from a
        /// background thread reading characters.
        /// </summary>
        public static void Start()
        {
            if (started)
            {
                return;
            }
            started = true;
            try
            {
                interactive = !Console.IsInputRedirected;
                if (!interactive)
                {
                    Thread reader = new Thread(new ThreadStart(ReadRedirected));
                    reader.IsBackground = true;
                    reader.Start();
                }
            }
            catch (Exception)
            {
                interactive = false;
            }
        }

        /// <summary>
        /// Takes the keys pressed since the last call and sets pad One and the keyboard.
        /// </summary>
        public static void Feed()
        {
            ReadConsoleKeys();
            for (int i = 0; i < bindings.Length; i++)
            {
                if (bindings[i].Hold > 0)
                {
                    bindings[i].Hold--;
                }
            }
            lock (queue)
            {
                // Presses start in the order they were typed, at most one a frame.
                while (queue.Count > 0)
                {
                    Binding binding = Find(queue[0]);
                    if (binding == null)
                    {
                        queue.RemoveAt(0);
                        continue;
                    }
                    if (binding.Hold == 0)
                    {
                        // Down for HoldFrames frames, then up for one.
                        binding.Hold = HoldFrames + 1;
                        queue.RemoveAt(0);
                    }
                    break;
                }
            }

            Vector2 leftStick = Vector2.Zero;
            Vector2 rightStick = Vector2.Zero;
            float leftTrigger = 0f;
            float rightTrigger = 0f;
            List<Buttons> buttons = new List<Buttons>();
            List<Keys> keys = new List<Keys>();
            for (int i = 0; i < bindings.Length; i++)
            {
                Binding binding = bindings[i];
                if (binding.Hold > 1)
                {
                    keys.Add(binding.Key);
                    buttons.Add(binding.Buttons);
                    leftStick += binding.LeftStick;
                    rightStick += binding.RightStick;
                    leftTrigger = Math.Max(leftTrigger, binding.LeftTrigger);
                    rightTrigger = Math.Max(rightTrigger, binding.RightTrigger);
                }
            }
            // Unlike real XNA, where GamePad and Keyboard read the hardware and have no public
            // setter, here pad One and the keyboard report whatever Feed last set, built only from
            // terminal keys.
            GamePad.SetState(PlayerIndex.One, new GamePadState(leftStick, rightStick, leftTrigger, rightTrigger, buttons.ToArray()));
            Keyboard.SetState(new KeyboardState(keys.ToArray()));
        }

        private static void ReadConsoleKeys()
        {
            if (!interactive)
            {
                return;
            }
            try
            {
                while (Console.KeyAvailable)
                {
                    // ConsoleKey shares its values with Keys.
                    Keys key = (Keys)(int)Console.ReadKey(true).Key;
                    lock (queue)
                    {
                        // Key repeat must not pile up presses.
                        if (!queue.Contains(key))
                        {
                            queue.Add(key);
                        }
                    }
                }
            }
            catch (Exception)
            {
                interactive = false;
            }
        }

        private static void ReadRedirected()
        {
            try
            {
                int c = Console.In.Read();
                while (c >= 0)
                {
                    int next = -2;
                    Keys key = Keys.None;
                    if (c == 27)
                    {
                        next = Console.In.Read();
                        if (next == '[')
                        {
                            int arrow = Console.In.Read();
                            key = arrow == 'A' ? Keys.Up : arrow == 'B' ? Keys.Down : arrow == 'C' ? Keys.Right : arrow == 'D' ? Keys.Left : Keys.None;
                            next = -2;
                        }
                        else
                        {
                            key = Keys.Escape;
                        }
                    }
                    else if (c == '\n')
                    {
                        key = Keys.Enter;
                    }
                    else if (c == ' ' || c == '\t')
                    {
                        key = (Keys)c;
                    }
                    else if (char.IsLetter((char)c))
                    {
                        key = (Keys)(int)char.ToUpperInvariant((char)c);
                    }
                    if (key != Keys.None)
                    {
                        lock (queue)
                        {
                            queue.Add(key);
                        }
                    }
                    c = next == -2 ? Console.In.Read() : next;
                }
            }
            catch (Exception)
            {
            }
        }

        private static Binding Find(Keys key)
        {
            for (int i = 0; i < bindings.Length; i++)
            {
                if (bindings[i].Key == key)
                {
                    return bindings[i];
                }
            }
            return null;
        }

        /// <summary>
        /// What one key does on the pad, and how many more frames it stays down.
        /// </summary>
        private class Binding
        {
            public Keys Key;
            public Buttons Buttons;
            public Vector2 LeftStick;
            public Vector2 RightStick;
            public float LeftTrigger;
            public float RightTrigger;
            public int Hold;

            public Binding(Keys key, Buttons buttons, Vector2 leftStick, Vector2 rightStick, float leftTrigger, float rightTrigger)
            {
                this.Key = key;
                this.Buttons = buttons;
                this.LeftStick = leftStick;
                this.RightStick = rightStick;
                this.LeftTrigger = leftTrigger;
                this.RightTrigger = rightTrigger;
            }
        }
    }
}
