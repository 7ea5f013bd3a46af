// Stand-in for two Xbox 360 pads, for machines without one: two SDL2 virtual game controllers
// whose buttons follow keyboard keys (or a test's Set), read by the game through GamePad.GetState.
using System;
using System.IO;
using System.Runtime.InteropServices;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace XnaAnimationCreator.Stubs
{
    public class VirtualPads : GameComponent
    {
        // Pad buttons; SdlButtons and each PadKeys row below follow this order.
        static readonly Buttons[] PadButtons =
        {
            Buttons.DPadUp, Buttons.DPadDown, Buttons.DPadLeft, Buttons.DPadRight,
            Buttons.A, Buttons.B, Buttons.X, Buttons.Y,
            Buttons.LeftShoulder, Buttons.RightShoulder, Buttons.Start, Buttons.Back,
        };

        // SDL's automatic mapping of a virtual game controller takes its buttons in
        // SDL_GameControllerButton order: A 0, B 1, X 2, Y 3, Back 4, Guide 5, Start 6,
        // LeftStick 7, RightStick 8, LB 9, RB 10, D-pad up 11, down 12, left 13, right 14.
        static readonly int[] SdlButtons = { 11, 12, 13, 14, 0, 1, 2, 3, 9, 10, 6, 4 };
        const int SdlButtonCount = 15;

        static readonly Keys[][] PadKeys =
        {
            new[] { Keys.Up, Keys.Down, Keys.Left, Keys.Right, Keys.Z, Keys.X, Keys.C, Keys.V,
                    Keys.D1, Keys.D2, Keys.Enter, Keys.Back },
            new[] { Keys.I, Keys.K, Keys.J, Keys.L, Keys.N, Keys.M, Keys.H, Keys.U,
                    Keys.D3, Keys.D4, Keys.Space, Keys.Tab },
        };

        readonly IntPtr[] _joysticks = new IntPtr[2];
        readonly bool[,] _setDown = new bool[2, 12];

        public VirtualPads(Game game) : base(game) { }

        /// <summary>Holds (or releases) a button of pad One or Two, as if its key were down.</summary>
        public void Set(PlayerIndex pad, Buttons button, bool down)
        {
            int b = Array.IndexOf(PadButtons, button);
            if ((pad != PlayerIndex.One && pad != PlayerIndex.Two) || b < 0)
                throw new ArgumentException("VirtualPads has pads One and Two with D-pad, A, B, X, Y, LB, RB, Start and Back only.");
            _setDown[(int)pad, b] = down;
        }

        public override void Initialize()
        {
            // SDL_Init already ran in the Game constructor; MonoGame adds each pad on the
            // SDL_JOYDEVICEADDED event that its run loop handles next frame.
            for (int p = 0; p < 2; p++)
            {
                int index = SDL_JoystickAttachVirtual(SDL_JOYSTICK_TYPE_GAMECONTROLLER, 0, SdlButtonCount, 0);
                if (index < 0)
                    throw new InvalidOperationException("SDL_JoystickAttachVirtual: " + Marshal.PtrToStringUTF8(SDL_GetError()));
                _joysticks[p] = SDL_JoystickOpen(index);
                if (_joysticks[p] == IntPtr.Zero)
                    throw new InvalidOperationException("SDL_JoystickOpen: " + Marshal.PtrToStringUTF8(SDL_GetError()));
            }
            base.Initialize();
        }

        public override void Update(GameTime gameTime)
        {
            KeyboardState keys = Keyboard.GetState();
            for (int p = 0; p < 2; p++)
            {
                if (_joysticks[p] == IntPtr.Zero)
                    continue;
                for (int b = 0; b < PadButtons.Length; b++)
                {
                    bool down = keys.IsKeyDown(PadKeys[p][b]) || _setDown[p, b];
                    SDL_JoystickSetVirtualButton(_joysticks[p], SdlButtons[b], (byte)(down ? 1 : 0));
                }
            }
            // Publish the new state now: MonoGame pumps SDL events once per Tick only, and a
            // fixed time step catching up runs several Updates in one Tick.
            SDL_JoystickUpdate();
            base.Update(gameTime);
        }

        // --- SDL2, the very library instance MonoGame loaded ---

        const string Sdl = "SDL2";
        const int SDL_JOYSTICK_TYPE_GAMECONTROLLER = 1;

        [DllImport(Sdl)] static extern int SDL_JoystickAttachVirtual(int type, int naxes, int nbuttons, int nhats);
        [DllImport(Sdl)] static extern IntPtr SDL_JoystickOpen(int deviceIndex);
        [DllImport(Sdl)] static extern int SDL_JoystickSetVirtualButton(IntPtr joystick, int button, byte value);
        [DllImport(Sdl)] static extern void SDL_JoystickUpdate();
        [DllImport(Sdl)] static extern IntPtr SDL_GetError();

        static VirtualPads()
        {
            NativeLibrary.SetDllImportResolver(typeof(VirtualPads).Assembly,
                (name, assembly, path) => name == Sdl ? LoadSdlAsMonoGameDoes() : IntPtr.Zero);
        }

        // Same file names and search order as MonoGame 3.8.3 on Linux (Sdl.GetNativeLibrary and
        // FuncLoader.LoadLibraryExt); loading an already loaded library returns its handle.
        static IntPtr LoadSdlAsMonoGameDoes()
        {
            const string file = "libSDL2-2.0.so.0";
            string dir = AppContext.BaseDirectory;
            foreach (string candidate in new[] {
                Path.Combine(dir, Environment.Is64BitProcess ? "x64" : "x86", file),
                Path.Combine(dir, "runtimes", "linux-x64", "native", file),
                Path.Combine(dir, file),
                file })
                if (NativeLibrary.TryLoad(candidate, out IntPtr handle))
                    return handle;
            throw new DllNotFoundException("VirtualPads could not load " + file + " as MonoGame does.");
        }
    }
}
