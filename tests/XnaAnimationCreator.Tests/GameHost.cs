using System;
using System.IO;
using System.Threading;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using XnaAnimationCreator;
using XnaAnimationCreator.Stubs;
using Xunit;

namespace XnaAnimationCreator.Tests
{
    /// <summary>
    /// Runs one Game1 for the whole test run on a thread of its own, as Program.Main runs it. The game
    /// stops inside each frame's update until a test lets it go on, so tests step it frame by frame and
    /// run their own code on its thread between frames.
    /// </summary>
    public static class GameHost
    {
        static readonly AutoResetEvent _go = new AutoResetEvent(false);
        static readonly AutoResetEvent _done = new AutoResetEvent(false);
        static Thread _thread;
        static Action _pending;
        static Exception _error;

        public static Game1 Game { get; private set; }
        public static VirtualPads Pads { get; private set; }
        /// <summary>How often the game asked to exit; the host keeps it running.</summary>
        public static int Exits { get; private set; }

        /// <summary>Medals are saved under a folder of the test run's own, not the user's.</summary>
        public static void UseTestStorage()
        {
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(Path.GetTempPath(), "XnaAnimationCreator.Tests"));
        }

        static void Start()
        {
            if (_thread != null)
                return;
            UseTestStorage();
            _thread = new Thread(() =>
            {
                try
                {
                    Directory.SetCurrentDirectory(AppContext.BaseDirectory);
                    Game = new Game1();
                    Pads = new VirtualPads(Game);
                    Game.Components.Add(Pads);
                    Game.Components.Add(new Driver(Game));
                    Game.Exiting += (sender, e) => { Exits++; e.Cancel = true; };
                    Game.Run();
                }
                catch (Exception e)
                {
                    _error = e;
                }
                _done.Set();
            });
            _thread.IsBackground = true;
            _thread.Start();
            Wait();
        }

        static void Wait()
        {
            if (!_done.WaitOne(TimeSpan.FromSeconds(120)))
                throw new TimeoutException("The game did not finish its frame.");
            if (_error != null)
            {
                Exception e = _error;
                _error = null;
                throw new Exception("The game failed: " + e.Message, e);
            }
        }

        /// <summary>Lets the game run this many frames.</summary>
        public static void Frames(int count)
        {
            Start();
            for (int i = 0; i < count; i++)
            {
                _go.Set();
                Wait();
            }
        }

        /// <summary>Presses a button of a stand-in pad and lets it go, a few frames each.</summary>
        public static void Press(PlayerIndex pad, Buttons button)
        {
            Hold(pad, button, true);
            Hold(pad, button, false);
        }

        public static void Hold(PlayerIndex pad, Buttons button, bool down)
        {
            Start();
            Pads.Set(pad, button, down);
            Frames(3);
        }

        /// <summary>Runs the action on the game's thread, between two frames.</summary>
        public static void Do(Action action)
        {
            Start();
            _pending = action;
            _go.Set();
            Wait();
        }

        class Driver : GameComponent
        {
            public Driver(Game game) : base(game) { }

            public override void Update(GameTime gameTime)
            {
                while (true)
                {
                    _done.Set();
                    _go.WaitOne();
                    Action action = _pending;
                    if (action == null)
                        break;
                    _pending = null;
                    try
                    {
                        action();
                    }
                    catch (Exception e)
                    {
                        _error = e;
                    }
                }
            }
        }
    }

    [CollectionDefinition("Game", DisableParallelization = true)]
    public class GameCollection { }
}
