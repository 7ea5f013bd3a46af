/*
 * Keeps twelve medal flags in static fields and stores them in one binary file inside a storage
 * container, using a request-then-poll pattern. Callers call SaveGame or OpenGame to queue a
 * request. Update must then be called repeatedly to act on it: it shows sign-in once or starts the
 * asynchronous storage device selector, and when that finishes, or a device is already connected,
 * it runs doSaveGame or doOpenGame. writeInfoInFile and readInfoFromFile share the same field
 * order, so the file holds exactly twelve booleans.
 */
using System;
using System.Linq;

using System.IO;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;

namespace XnaAnimationCreator
{
    public class Medals
    {
        /// <summary>
        /// Handle of the pending device selector; Update starts a new selector only while this is
        /// null and sets it back to null once the selector is ended.
        /// </summary>
        static IAsyncResult _result;
        static bool _openRequest;
        static bool _saveRequest;
        static bool _opened;
        /// <summary>
        /// Set only by OpenGame, so SaveGame uses the player from the last OpenGame call, or
        /// PlayerIndex.One if OpenGame was never called.
        /// </summary>
        static PlayerIndex _playerIndexRequest;
        /// <summary>
        /// Cached device reused by later requests without showing the selector again; it is set to
        /// null after a failed save or open so the next request reopens the selector.
        /// </summary>
        static StorageDevice _device;
        /// <summary>
        /// Limits the sign-in prompt to one per request; if the player is still not signed in on a
        /// later Update, both requests are dropped.
        /// </summary>
        static bool _trySignIn;

        public static bool Opened { get { return _opened; } set { _opened = value; } }
        public static bool Medal1S1 = false;
        public static bool Medal1G1 = false;
        public static bool Medal1S2 = false;
        public static bool Medal1G2 = false;

        public static bool Medal2S1 = false;
        public static bool Medal2G1 = false;
        public static bool Medal2S2 = false;
        public static bool Medal2G2 = false;

        public static bool Medal3S1 = false;
        public static bool Medal3G1 = false;
        public static bool Medal3S2 = false;
        public static bool Medal3G2 = false;


        /// <summary>
        /// The write order here must match readInfoFromFile; with one more field, an older 12-byte
        /// file ends early, the read throws, and doOpenGame returns false.
        /// </summary>
        static void writeInfoInFile(BinaryWriter w)
        {

            w.Write(Medal1S1);
            w.Write(Medal1G1);
            w.Write(Medal1S2);
            w.Write(Medal1G2);

            w.Write(Medal2S1);
            w.Write(Medal2G1);
            w.Write(Medal2S2);
            w.Write(Medal2G2);

            w.Write(Medal3S1);
            w.Write(Medal3G1);
            w.Write(Medal3S2);
            w.Write(Medal3G2);
        }

        static void readInfoFromFile(BinaryReader r)
        {
            Medal1S1 = r.ReadBoolean();
            Medal1G1 = r.ReadBoolean();
            Medal1S2 = r.ReadBoolean();
            Medal1G2 = r.ReadBoolean();

            Medal2S1 = r.ReadBoolean();
            Medal2G1 = r.ReadBoolean();
            Medal2S2 = r.ReadBoolean();
            Medal2G2 = r.ReadBoolean();

            Medal3S1 = r.ReadBoolean();
            Medal3G1 = r.ReadBoolean();
            Medal3S2 = r.ReadBoolean();
            Medal3G2 = r.ReadBoolean();
        }








        /// <summary>
        /// Opens the container, creates or overwrites the save file, writes the flags, and disposes
        /// the container to commit. Any exception returns false after releasing the container.
        /// </summary>
        static bool doSaveGame(StorageDevice device)
        {
            StorageContainer container = null;
            try
            {
                // The container and file names must match those in doOpenGame or saves will not be
                // found.
                container = device.OpenContainer("StorageDemo");

                string filename = Path.Combine(container.Path, "socce.sav");

                // Create the file.
                FileStream stream = File.Create(filename);

                // Write the medal data to the stream.
                BinaryWriter wr = new BinaryWriter(stream);
                writeInfoInFile(wr);

                // Close the file.
                stream.Close();

                // Dispose the container, to commit changes.
                container.Dispose();

                return true;
            }
            catch
            {
                if (container != null && !container.IsDisposed)
                    container.Dispose();

                return false;
            }
        }



        /// <summary>
        /// If there is no save file yet, it writes the current in-memory flags as a new one and
        /// returns that result. Otherwise it reads the flags over the static fields and returns
        /// false on any read error.
        /// </summary>
        static bool doOpenGame(StorageDevice device)
        {
            StorageContainer container = null;
            FileStream stream = null;
            try
            {
                container = device.OpenContainer("StorageDemo");

                // Get the path of the save game.
                string filename = Path.Combine(container.Path, "socce.sav");
                if (!File.Exists(filename))
                {
                    // The container is disposed before doSaveGame opens the same container again.
                    container.Dispose();
                    return doSaveGame(device);
                }

                // Open the file.
                stream = File.Open(filename, FileMode.Open);

                // Read the data from the file.
                BinaryReader r = new BinaryReader(stream);
                readInfoFromFile(r);
                // Close the file.
                stream.Close();

                // Dispose the container.
                container.Dispose();

                return true;
            }
            catch (Exception)
            {
                if (stream != null)
                    stream.Close();
                if (container != null && !container.IsDisposed)
                    container.Dispose();

                return false;
            }
        }



        /// <summary>
        /// Only queues the save; nothing is written until Update runs with a connected device.
        /// </summary>
        public static void SaveGame()
        {
            _saveRequest = true;
            _trySignIn = false;
        }

        public static void OpenGame(PlayerIndex player)
        {
            _playerIndexRequest = player;
            _openRequest = true;
            _trySignIn = false;
        }

        

        public static void Update()
        {
            // Open or save a game.
            if (_openRequest || _saveRequest)
            {
                // Only allow save when the guide is not on the screen and the result is null.
                // There could already be an asnyc operation in progress on this device.
                if (!Guide.IsVisible && _result == null)
                {

                    // Start the device selector.
                    if (_device == null || !_device.IsConnected)
                    {
                        // With a signed-in player the selector starts; otherwise sign-in is shown
                        // once, and on the next pass with still no player both requests are
                        // cancelled.
                        if (Gamer.SignedInGamers[_playerIndexRequest] != null)
                            _result = Guide.BeginShowStorageDeviceSelector(_playerIndexRequest, null, null);
                        else if (!_trySignIn)
                        {
                            _trySignIn = true;
                            Guide.ShowSignIn(1, false);
                        }
                        else
                        {
                            _saveRequest = false;
                            _openRequest = false;
                        }
                    }
                }
            }

            // If there is an async result, check if it's completed.
            if (_result != null && _result.IsCompleted)
            {
                // Open a game, or save a new one.
                if (_openRequest || _saveRequest)
                {
                    // Cleared first so a cancelled selector or a failed operation leaves Opened
                    // false.
                    _opened = false;
                    // Get the device.
                    _device = Guide.EndShowStorageDeviceSelector(_result);
                    // Clamp the async result.
                    _result = null;

                    // Perorm a save operation.
                    if (_device != null && _device.IsConnected)
                    {
                        // When both requests are pending, the save runs before the open, so the
                        // open reads back what was just written.
                        if (_saveRequest)
                        {
                            if (doSaveGame(_device))
                            {
                                _saveRequest = false;
                                _opened = true;
                            }
                            // This device isn't working, so set it to null and try again.
                            else
                            {
                                // Both request flags are cleared below regardless, so a retry
                                // needs a new SaveGame or OpenGame call; only the device lookup
                                // starts over.
                                _device = null;
                            }
                        }

                        // Perform an open game.
                        if (_openRequest)
                        {
                            if (doOpenGame(_device))
                            {
                                _openRequest = false;

                                _opened = true;
                            }
                            // This device isn't working, so set it to null and try again.
                            else
                            {
                                _device = null;
                            }
                        }
                    }
                    // Also reached when the selector returned no device, for example when it was
                    // cancelled, which drops the request.
                    _openRequest = false;
                    _saveRequest = false;
                }
            }
            // Perform a device opperation that is queued.
            else if (_device != null && _device.IsConnected)
            {
                // Runs synchronously with the cached device. The save's result is ignored here,
                // and only an open updates Opened.
                if (_openRequest || _saveRequest)
                {
                    if (_saveRequest)
                    {
                        doSaveGame(_device);
                        _saveRequest = false;
                    }

                    if (_openRequest)
                    {
                        _opened = doOpenGame(_device);
                        _openRequest = false;
                    }
                    _saveRequest = false;
                    _openRequest = false;
                }
            }
        }
    }
}
