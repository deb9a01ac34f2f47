using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using EasyStorage;
using Haiku.Engine;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace PelreZo.Tests
{
    /// <summary>
    /// Builds the game as Program does and drives it a frame at a time with player one's pad.
    /// Each driver saves to its own fresh storage folder, unless it is given one to reuse.
    /// </summary>
    internal sealed class GameDriver : IDisposable
    {
        static readonly FieldInfo screenManagerField =
            typeof(PelreZo).GetField("screenManager", BindingFlags.NonPublic | BindingFlags.Instance);

        public readonly PelreZo Game;
        public readonly string StorageFolder;
        public bool Exited;
        public int Frames;

        public GameDriver()
            : this(NewStorageFolder())
        {
        }

        /// <summary>
        /// A storage folder no test has used.
        /// </summary>
        public static string NewStorageFolder()
        {
            return Path.Combine(Path.GetTempPath(), "PelreZoTests", Guid.NewGuid().ToString("N"));
        }

        public GameDriver(string storageFolder)
        {
            StorageFolder = storageFolder;
            EasyStorageSettings.StorageRoot = storageFolder;
            Guide.SimulateTrialMode = true;
            Hold();
            ResetSettings();
            Game = new PelreZo();
            Game.Exiting += delegate(object sender, EventArgs e) { Exited = true; };
        }

        /// <summary>
        /// Puts the settings in memory back to their defaults, as a new process has them.
        /// </summary>
        public static void ResetSettings()
        {
            StorageManager.Instance.Settings.musicVolume = Volume.Normal;
            StorageManager.Instance.Settings.sfxVolume = Volume.Normal;
            for (int i = 0; i < 4; i++)
            {
                StorageManager.Instance.PlayerSettings[i] = PlayerSavedSettings.Defaults();
            }
        }

        public ScreenManager Screens
        {
            get { return (ScreenManager)screenManagerField.GetValue(Game); }
        }

        /// <summary>
        /// Runs the given number of frames.
        /// </summary>
        public void Tick(int frames)
        {
            for (int i = 0; i < frames; i++)
            {
                Game.Tick();
                Frames++;
            }
        }

        /// <summary>
        /// Runs frames until the condition holds; fails after the given number of frames.
        /// </summary>
        public void TickUntil(Func<bool> condition, int maxFrames, string what)
        {
            for (int i = 0; i < maxFrames; i++)
            {
                if (condition())
                {
                    return;
                }
                Tick(1);
            }
            if (!condition())
            {
                throw new TimeoutException("Not reached in " + maxFrames + " frames: " + what);
            }
        }

        /// <summary>
        /// Holds the given buttons on player one's pad (none releases them all).
        /// </summary>
        public static void Hold(params Buttons[] buttons)
        {
            GamePad.SetState(PlayerIndex.One, new GamePadState(Vector2.Zero, Vector2.Zero, 0, 0, buttons));
        }

        /// <summary>
        /// Holds the sticks and triggers of player one's pad.
        /// </summary>
        public static void Hold(Vector2 leftStick, Vector2 rightStick, float leftTrigger, float rightTrigger)
        {
            GamePad.SetState(PlayerIndex.One, new GamePadState(leftStick, rightStick, leftTrigger, rightTrigger));
        }

        /// <summary>
        /// Presses the buttons for one frame, then releases them for one frame.
        /// </summary>
        public void Press(params Buttons[] buttons)
        {
            Hold(buttons);
            Tick(1);
            Hold();
            Tick(1);
        }

        /// <summary>
        /// The topmost screen of the given type, or null.
        /// </summary>
        public T Find<T>() where T : GameScreen
        {
            GameScreen[] screens = Screens == null ? new GameScreen[0] : Screens.GetScreens();
            for (int i = screens.Length - 1; i >= 0; i--)
            {
                if (screens[i] is T && !screens[i].IsExiting)
                {
                    return (T)screens[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Runs until a screen of the given type is on top and takes input.
        /// </summary>
        public T WaitFor<T>() where T : GameScreen
        {
            TickUntil(delegate() { T screen = Find<T>(); return screen != null && screen.IsActive && screen.ScreenState == ScreenState.Active; }, 900, typeof(T).Name);
            return Find<T>();
        }

        /// <summary>
        /// The texts of a menu screen's entries.
        /// </summary>
        public static List<MenuEntry> Entries(GameScreen menu)
        {
            PropertyInfo entries = typeof(MenuScreen).GetProperty("MenuEntries", BindingFlags.NonPublic | BindingFlags.Instance);
            return new List<MenuEntry>((IList<MenuEntry>)entries.GetValue(menu));
        }

        /// <summary>
        /// The text of a menu screen's selected entry.
        /// </summary>
        public static string Selected(GameScreen menu)
        {
            PropertyInfo selected = typeof(MenuScreen).GetProperty("SelectedEntry", BindingFlags.NonPublic | BindingFlags.Instance);
            return Entries(menu)[(int)selected.GetValue(menu)].Text;
        }

        /// <summary>
        /// Moves down the top menu to the entry whose text starts with the given text and presses A.
        /// </summary>
        public void Choose(string entryText)
        {
            GameScreen menu = Screens.GetScreens()[Screens.GetScreens().Length - 1];
            for (int i = 0; i < 12 && !Selected(menu).StartsWith(entryText); i++)
            {
                Press(Buttons.DPadDown);
            }
            Assert.StartsWith(entryText, Selected(menu));
            Press(Buttons.A);
        }

        /// <summary>
        /// From launch through Challenges to the given row of the event menu, in Razor Tooth Cove
        /// by day, started from the challenge stats: the run is loaded and shown.
        /// </summary>
        public GameplayScreen StartChallenge(int eventRow)
        {
            ToMainMenu();
            Choose("Challenges");
            WaitFor<EventSelectMenuScreen>();
            for (int i = 0; i < eventRow; i++)
            {
                Press(Buttons.DPadDown);
            }
            Press(Buttons.A);
            WaitFor<LevelSelectMenuScreen>();
            Press(Buttons.A);
            WaitFor<ChallengeInfoMenuScreen>();
            Choose("Start");
            return WaitFor<GameplayScreen>();
        }

        /// <summary>
        /// A game time for one update that the given seconds have passed in.
        /// </summary>
        public static GameTime Elapsed(double seconds)
        {
            return (GameTime)Activator.CreateInstance(typeof(GameTime), BindingFlags.Instance | BindingFlags.NonPublic,
                null, new object[] { TimeSpan.FromSeconds(seconds), TimeSpan.Zero }, null);
        }

        /// <summary>
        /// A private field of the object or of one of its base classes.
        /// </summary>
        public static object Field(object owner, string name)
        {
            for (Type type = owner.GetType(); type != null; type = type.BaseType)
            {
                FieldInfo field = type.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic);
                if (field != null)
                {
                    return field.GetValue(owner);
                }
            }
            throw new MissingFieldException(owner.GetType().Name, name);
        }

        /// <summary>
        /// From launch, past the splash screens and the title, to the main menu.
        /// </summary>
        public MainMenuScreen ToMainMenu()
        {
            WaitFor<TitleScreen>();
            Press(Buttons.Start);
            return WaitFor<MainMenuScreen>();
        }

        public void Dispose()
        {
            // Screens keep process-wide state (the upsell's single instance) until they are removed.
            if (Screens != null)
            {
                foreach (GameScreen screen in Screens.GetScreens())
                {
                    Screens.RemoveScreen(screen);
                }
            }
            Hold();
            Guide.SimulateTrialMode = true;
            Game.Dispose();
        }
    }
}
