/*
 * Drives the running game through GameHost to check start-up: the main menu loads with every map
 * and ball available, a missing map file stops map construction with the reader's message, and the
 * menu music plays. SoundManager's pause and resume act only on cues in the matching state.
 */
using System;
using System.IO;
using XnaAnimationCreator;
using Xunit;

namespace XnaAnimationCreator.Tests
{
    /// <summary>
    /// Sharing the Game collection stops xUnit from running these tests in parallel with other
    /// tests that use the same game.
    /// </summary>
    [Collection("Game")]
    public class StartTests
    {
        [Fact]
        public void TheGameStartsOnTheMainMenuWithEveryMapAndBallLoaded()
        {
            GameHost.Frames(1);

            Assert.IsType<MapMAINMENU>(Juego.Get.MapaCargado);
            foreach (string map in new[] { "MAPA3", "MENUSELECTBALL1", "MAPA4", "MEDALSROOM", "LONGRUN", "2PLAYERMODE",
                "CONTROLSMENU", "CREDITSMENU", "BEATMENU", "MAPA3TRIAL" })
                Assert.NotNull(XnaGeneral.GetMap(map));
            foreach (string level in new[] { "MAPA3", "MAPA4", "LONGRUN", "MAPA3TRIAL" })
                foreach (string ball in new[] { "SOCCER_1", "BASKET_1", "VOLLEY_1" })
                    Assert.NotNull(XnaGeneral.GetMap(level).Char(ball));
        }

        [Fact]
        public void AMapWhoseFileIsMissingStopsWithTheReadersMessage()
        {
            string file = Path.Combine(AppContext.BaseDirectory, "Maps", "CREDITSMENU.galveviaMap");
            GameHost.Frames(1);
            File.Move(file, file + ".away");
            try
            {
                Exception e = Assert.Throws<Exception>(() => new MapCREDITSMENU(GameHost.Game));
                // The expected message names the relative path, so Path.Combine keeps the
                // separator the same as the platform's.
                Assert.Equal("El mapa " + Path.Combine("Maps", "CREDITSMENU.galveviaMap") + " no existe", e.Message);
            }
            finally
            {
                // Restoring the file in finally keeps the map in place for later tests even when
                // an assertion fails.
                File.Move(file + ".away", file);
            }
        }

        [Fact]
        public void TheMenuMusicPlaysOnTheMainMenu()
        {
            GameHost.Do(() => Juego.Get.LoadMap("MAINMENU"));
            GameHost.Frames(1);

            Assert.True(SoundManager.Instance.IsPlaying("presentacion"));
        }

        [Fact]
        public void SoundManagerPausesOnlyAPlayingCueAndResumesOnlyAPausedOne()
        {
            SoundManager sound = SoundManager.Instance;
            GameHost.Do(() =>
            {
                sound.StopAll();
                // Pausing and then resuming a cue that was never played must leave it stopped.
                sound.Pause("nivel1");
                sound.Resume("nivel1");
                Assert.False(sound.IsPlaying("nivel1"));

                sound.Play("nivel1");
                sound.Pause("nivel1");
                Assert.False(sound.IsPlaying("nivel1"));
                sound.Resume("nivel1");
                Assert.True(sound.IsPlaying("nivel1"));

                sound.Play("practica");
                sound.StopAll();
                Assert.False(sound.IsPlaying("nivel1") || sound.IsPlaying("practica"));
                // After StopAll, Resume cannot bring a stopped cue back.
                sound.Resume("practica");
                Assert.False(sound.IsPlaying("practica"));
            });
        }
    }
}
