/*
 * Checks how medal flags are written to and read back from the twelve-byte save file, through the
 * storage that GameHost.UseTestStorage sets up. OpenGame and SaveGame are each followed by
 * Medals.Update before anything is asserted. The medal flags and Opened are static, so each test
 * sets the ones it depends on first.
 */
using System;
using System.IO;
using Microsoft.Xna.Framework;
using XnaAnimationCreator;
using Xunit;

namespace XnaAnimationCreator.Tests
{
    [Collection("Game")]
    public class MedalsTests
    {
        /// <summary>
        /// The file socce.sav, in a StorageDemo folder under local application data, which the
        /// tests read, overwrite and delete directly.
        /// </summary>
        internal static string SaveFile
        {
            get
            {
                return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                    "StorageDemo", "socce.sav");
            }
        }

        static void SetAll(bool value)
        {
            // Assigns all twelve flags, grouped by medal number.
            Medals.Medal1S1 = Medals.Medal1G1 = Medals.Medal1S2 = Medals.Medal1G2 = value;
            Medals.Medal2S1 = Medals.Medal2G1 = Medals.Medal2S2 = Medals.Medal2G2 = value;
            Medals.Medal3S1 = Medals.Medal3G1 = Medals.Medal3S2 = Medals.Medal3G2 = value;
        }

        [Fact]
        public void OpeningWithNoSaveFileCreatesItFromTheCurrentFlags()
        {
            GameHost.UseTestStorage();
            // Removing any earlier file makes OpenGame start with no save file present.
            if (File.Exists(SaveFile))
                File.Delete(SaveFile);
            SetAll(false);
            Medals.Medal2G1 = true;
            Medals.Opened = false;

            Medals.OpenGame(PlayerIndex.One);
            Medals.Update();

            Assert.True(Medals.Opened);
            // One byte per flag, and only index 5 is set, which is Medal2G1's byte. Opened turning
            // true shows that a missing file still ends in an open state.
            Assert.Equal(new byte[] { 0, 0, 0, 0, 0, 1, 0, 0, 0, 0, 0, 0 }, File.ReadAllBytes(SaveFile));
        }

        [Fact]
        public void SavedMedalsAreReadBackByTheNextOpen()
        {
            GameHost.UseTestStorage();
            Medals.OpenGame(PlayerIndex.One);
            Medals.Update();
            SetAll(false);
            Medals.Medal1G1 = true;
            Medals.Medal3S2 = true;
            Medals.SaveGame();
            Medals.Update();
            Assert.Equal(12, File.ReadAllBytes(SaveFile).Length);

            // Setting every flag first means any flag that reads false after the reopen can only
            // have come from the file. Opening for player two reads the same path.
            SetAll(true);
            Medals.OpenGame(PlayerIndex.Two);
            Medals.Update();

            Assert.True(Medals.Medal1G1 && Medals.Medal3S2);
            Assert.False(Medals.Medal1S1 || Medals.Medal2G2 || Medals.Medal3G2);
        }

        [Fact]
        public void AShortSaveFileOnTheRememberedDeviceLeavesMedalsUnopened()
        {
            GameHost.UseTestStorage();
            Medals.OpenGame(PlayerIndex.One);
            Medals.Update();
            // Three bytes, fewer than the twelve a full save has, written over the file that the
            // previous open found.
            File.WriteAllBytes(SaveFile, new byte[] { 1, 0, 1 });
            Medals.Opened = false;

            Medals.OpenGame(PlayerIndex.One);
            Medals.Update();
            Assert.False(Medals.Opened);
            // Deleted so the short file does not reach later tests.
            File.Delete(SaveFile);
        }
    }
}
