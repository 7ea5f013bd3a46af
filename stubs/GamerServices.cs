// Stand-in for Microsoft.Xna.Framework.GamerServices (Xbox Live: its guide overlay, sign-in and
// marketplace), which MonoGame does not have. A plain stand-in: there is no overlay, every pad has a
// local profile that is not signed in to Live, and nothing is ever bought, so the game stays in trial.
using System;
using System.Threading;
using Microsoft.Xna.Framework.Storage;

namespace Microsoft.Xna.Framework.GamerServices
{
    public class GamerServicesComponent : GameComponent
    {
        public GamerServicesComponent(Game game) : base(game) { }
    }

    public static class Guide
    {
        /// <summary>Unpaid unless a test's own call sets it false.</summary>
        public static bool SimulateTrialMode = true;

        public static bool IsTrialMode { get { return SimulateTrialMode; } }

        public static bool IsVisible { get { return false; } }

        public static void ShowMarketplace(PlayerIndex player) { }

        public static void ShowSignIn(int paneCount, bool onlineOnly) { }

        public static IAsyncResult BeginShowStorageDeviceSelector(PlayerIndex player, AsyncCallback callback, object state)
        {
            return new StorageDeviceSelection(new StorageDevice(), state);
        }

        public static StorageDevice EndShowStorageDeviceSelector(IAsyncResult result)
        {
            return ((StorageDeviceSelection)result).Device;
        }

        class StorageDeviceSelection : IAsyncResult
        {
            public readonly StorageDevice Device;
            readonly object _state;

            public StorageDeviceSelection(StorageDevice device, object state)
            {
                Device = device;
                _state = state;
            }

            public object AsyncState { get { return _state; } }
            public WaitHandle AsyncWaitHandle { get { return new ManualResetEvent(true); } }
            public bool CompletedSynchronously { get { return true; } }
            public bool IsCompleted { get { return true; } }
        }
    }

    public class Gamer
    {
        public string Gamertag { get; private set; }

        public static readonly SignedInGamerCollection SignedInGamers = new SignedInGamerCollection();

        protected Gamer(string gamertag)
        {
            Gamertag = gamertag;
        }
    }

    public class SignedInGamer : Gamer
    {
        internal SignedInGamer(PlayerIndex player) : base("Player" + ((int)player + 1)) { }

        public bool IsSignedInToLive { get { return false; } }
    }

    public class SignedInGamerCollection
    {
        readonly SignedInGamer[] _gamers =
        {
            new SignedInGamer(PlayerIndex.One), new SignedInGamer(PlayerIndex.Two),
            new SignedInGamer(PlayerIndex.Three), new SignedInGamer(PlayerIndex.Four)
        };

        public SignedInGamer this[PlayerIndex player] { get { return _gamers[(int)player]; } }
    }
}
