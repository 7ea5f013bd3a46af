/*
 * Plays levels from start to finish. Enter loads the ball-select map, chooses balls with pad
 * presses and checks that the chosen level got loaded; then each test advances frames with Until
 * or RunTo and checks positions, the HUD sprite, music and medals. Every step goes through
 * GameHost, so the game runs only while a test presses a button or asks for frames, and the same
 * game and its static state (Juego.Get, SoundManager.Instance, Medals) serve every test. Tests
 * needing full-game behaviour set Guide.SimulateTrialMode false and restore it in finally, since
 * the others assume trial.
 */
using System;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using XnaAnimationCreator;
using Xunit;

namespace XnaAnimationCreator.Tests
{
    /// <summary>The level jobs, played through the ball-select screen and the stand-in pads.</summary>
    [Collection("Game")]
    public class LevelTests
    {
        /// <summary>
        /// Tests compare the ball's X after a restart, and its Y after a jump, against this point.
        /// </summary>
        static readonly Point Inicio = new Point(128, 47);

        /// <summary>Pad one picks a ball and starts; with a mode (B coop, Y competitive) pad two takes the basket.</summary>
        static XNAMap Enter(string level, Buttons ball, Buttons mode = 0)
        {
            // SelectedMap is set before the select map loads, on the game thread, between frames.
            GameHost.Do(() => { Juego.Get.SelectedMap = level; Juego.Get.LoadMap("MENUSELECTBALL1"); });
            GameHost.Press(PlayerIndex.One, ball);
            // With a mode, pad two first presses X to join; after Start it chooses cooperative (B)
            // or competitive (Y). The default 0 means a single player.
            if (mode != 0)
                GameHost.Press(PlayerIndex.Two, Buttons.X);
            GameHost.Press(PlayerIndex.One, Buttons.Start);
            if (mode != 0)
                GameHost.Press(PlayerIndex.Two, mode);
            // GetMap is expected to return the very map object that is loaded, which is why later
            // calls to GetMap on that level see the same state.
            Assert.Same(XnaGeneral.GetMap(level), Juego.Get.MapaCargado);
            return Juego.Get.MapaCargado;
        }

        /// <summary>
        /// The condition is checked before each frame, so if it already holds, no frame runs. With
        /// the default cap it fails once 400 frames pass without the condition becoming true.
        /// </summary>
        static void Until(Func<bool> done, int cap = 400)
        {
            for (int i = 0; !done(); i++)
            {
                Assert.True(i < cap, "not reached in " + cap + " frames");
                GameHost.Frames(1);
            }
        }

        /// <summary>Jumps the gap (x 640) and the PELIGRO tile (x 1088) on the way to x.</summary>
        static void RunTo(Character ball, PlayerIndex pad, int x)
        {
            // A takeoff point is used only if the ball is still before it and the target lies
            // beyond it; A is pressed once there, 40 before the gap and 48 before the PELIGRO
            // tile.
            foreach (int takeOff in new[] { 600, 1040 })
                if (ball.PositionX < takeOff && takeOff < x)
                {
                    Until(() => ball.PositionX >= takeOff);
                    GameHost.Press(pad, Buttons.A);
                }
            Until(() => ball.PositionX >= x);
        }

        static TileGrid.Tile Floor(XNAMap map, int column)
        {
            // Only the first grid is used: its tile at the given column in row 1. A map with no
            // grids throws.
            foreach (TileGrid grid in map.TileGrids)
                return grid.TileMap[column, 1];
            throw new InvalidOperationException();
        }

        [Fact]
        public void TheBallRollsByItselfJumpsWhileAIsHeldAndColoursTheFloorItTouches()
        {
            XNAMap map = Enter("MAPA4", Buttons.Y);
            Character ball = map.Char("VOLLEY_1");
            // Setting layer 1 before the ball arrives lets the test see it turn to 2 once the ball
            // has touched it.
            GameHost.Do(() => { TileGrid.Tile t = Floor(map, 5); t.SelectedLayer = 1; t.Update(); });
            double x = ball.PositionX, scroll = map.Scroll.X;

            Until(() => ball.PositionX > 5 * 64 + 16);
            // The camera is expected to have moved within 6 of how far the ball moved.
            Assert.InRange(map.Scroll.X - scroll - (ball.PositionX - x), -6, 6);
            Assert.Equal(2, Floor(map, 5).SelectedLayer);
            // Hold runs 3 frames per call, so A is down for 6 frames and then up for 3 before the
            // height check.
            GameHost.Hold(PlayerIndex.One, Buttons.A, true);
            GameHost.Frames(3);
            GameHost.Hold(PlayerIndex.One, Buttons.A, false);
            Assert.True(ball.PositionY < Inicio.Y - 30);
        }

        [Fact]
        public void AFallPlaysDieThenTheBallRestartsAtInicioAndTheAttemptCounterShowsTwo()
        {
            XNAMap map = Enter("MAPA4", Buttons.Y);
            Character ball = map.Char("VOLLEY_1");

            // DIE is expected below the BOTTOM flag while Attempt is still 1; GIRANDO then marks
            // the restart near Inicio.
            Until(() => ball.NombreSecuenciaActual == "DIE");
            Assert.True(ball.PositionY > map.Flag("BOTTOM").PositionY && Juego.Get.Attempt == 1);
            Until(() => ball.NombreSecuenciaActual == "GIRANDO");
            Assert.InRange(ball.PositionX - Inicio.X, 0, 6);
            // One more frame is needed before the HUD shows the new attempt.
            GameHost.Frames(1);
            Assert.True(map.Hud.MostrarAttempt);
            Assert.Equal(2, map.Hud.Attempt);
        }

        [Fact]
        public void InTrialTheTrialLinePausesVolleyYGoesToTheMenuAndBStartsThePurchase()
        {
            // Each button gets its own run of the level, since both leave it for the main menu.
            foreach (Buttons button in new[] { Buttons.Y, Buttons.B })
            {
                XNAMap map = Enter("MAPA4", Buttons.Y);
                Character ball = map.Char("VOLLEY_1");
                RunTo(ball, PlayerIndex.One, map.Flag("TRIALFLAG").PositionX);
                double x = ball.PositionX;
                // Five frames with no change in X show that the characters are paused.
                GameHost.Frames(5);
                Assert.Equal("REACHTRIALLINE", map.Hud.Sprite.NombreDeSprite);
                Assert.True(map.PauseCharacters && ball.PositionX == x);

                GameHost.Press(PlayerIndex.One, button);
                Assert.IsType<MapMAINMENU>(Juego.Get.MapaCargado);
            }
            // The stand-in profile is not on Live, so the purchase ends on the menu's NEEDXBOXLIVE prompt.
            Assert.True(Juego.Get.MapaCargado.Element("NEEDXBOXLIVE").Visible);
            GameHost.Press(PlayerIndex.One, Buttons.Start);
        }

        [Fact]
        public void PracticeFlagsBecomeTheRespawnPointLbRbStepBackAndForthBackClearsAndASixthIsRefusedInTrial()
        {
            XNAMap map = Enter("MAPA4", Buttons.Y);
            Character ball = map.Char("VOLLEY_1");
            // A respawn counts only when the attempt number matches and the ball is rolling again.
            Func<int, bool> respawned = n => Juego.Get.Attempt == n && ball.NombreSecuenciaActual == "GIRANDO";
            // The 20 frames move the ball away from the start, so the flag lies somewhere other
            // than Inicio.
            GameHost.Frames(20);

            // B places a flag at the ball and is expected to switch the music to "practica".
            GameHost.Press(PlayerIndex.One, Buttons.B);
            Assert.Single(map.Markers);
            int flagX = map.Markers[0].Punto.X;
            Assert.True(SoundManager.Instance.IsPlaying("practica"));
            Until(() => respawned(2));
            Assert.InRange(ball.PositionX - flagX, 0, 6);
            // LB is expected to move the respawn point back to Inicio, and RB forward to the flag
            // again.
            GameHost.Press(PlayerIndex.One, Buttons.LeftShoulder);
            Until(() => respawned(3));
            Assert.InRange(ball.PositionX - Inicio.X, 0, 6);
            GameHost.Press(PlayerIndex.One, Buttons.RightShoulder);
            Until(() => respawned(4));
            Assert.InRange(ball.PositionX - flagX, 0, 6);

            // Back clears every flag and brings back "nivel2"; the ball is expected within 30 of
            // the start.
            GameHost.Press(PlayerIndex.One, Buttons.Back);
            Assert.Empty(map.Markers);
            Assert.True(SoundManager.Instance.IsPlaying("nivel2") && !SoundManager.Instance.IsPlaying("practica"));
            Assert.InRange(ball.PositionX - Inicio.X, 0, 30);

            // Six Y presses leave five flags: the sixth is refused in trial, which pauses the game
            // behind the 5FLAGS sprite until Start.
            for (int i = 0; i < 6; i++)
                GameHost.Press(PlayerIndex.One, Buttons.Y);
            Assert.Equal(5, map.Markers.Count);
            Assert.True(map.PauseCharacters);
            Assert.Equal("5FLAGS", map.Hud.Sprite.NombreDeSprite);
            GameHost.Press(PlayerIndex.One, Buttons.Start);
            Assert.False(map.PauseCharacters);
        }

        [Fact]
        public void ALimitedScrollWithOnlyTheSecondBallLeavesTheScrollAsItWas()
        {
            GameHost.Do(() =>
            {
                Character ball = XnaGeneral.GetMap("MAPA4").Char("BASKET_1");
                // Only Character2 is set. Active is forced on for this one Update and restored
                // afterwards, because the map is shared with the other tests.
                var scroll = new ScrollManagerClass(XnaGeneral.GetMap("MAPA4"), null, 1f);
                scroll.SetLimits(Point.Zero, new Point(2000, 1000));
                scroll.Character2 = ball;
                bool active = ball.Active;
                ball.Active = true;
                scroll.Update();
                ball.Active = active;
                Assert.Equal(Vector2.Zero, scroll.CurrentScroll);
            });
        }

        [Fact]
        public void PausingBasketballStopsTheBallAndItsMusicStartResumesAndBLeavesForTheMenu()
        {
            // Purchased mode is used here, so the trial line cannot stop the run.
            Guide.SimulateTrialMode = false;
            try
            {
                XNAMap map = Enter("LONGRUN", Buttons.X);
                Character ball = map.Char("BASKET_1");

                // Start pauses the game: the MENU sprite shows, X stays the same over five frames,
                // and neither level's music plays.
                GameHost.Press(PlayerIndex.One, Buttons.Start);
                double x = ball.PositionX;
                GameHost.Frames(5);
                Assert.Equal("MENU", map.Hud.Sprite.NombreDeSprite);
                Assert.Equal(x, ball.PositionX);
                Assert.False(SoundManager.Instance.IsPlaying("nivel1") || SoundManager.Instance.IsPlaying("nivel2"));

                GameHost.Press(PlayerIndex.One, Buttons.Start);
                Assert.Null(map.Hud.Sprite);
                Assert.True(ball.PositionX > x && SoundManager.Instance.IsPlaying("nivel2"));

                // The game is paused again so that B can leave for the main menu.
                GameHost.Press(PlayerIndex.One, Buttons.Start);
                GameHost.Press(PlayerIndex.One, Buttons.B);
                Assert.IsType<MapMAINMENU>(Juego.Get.MapaCargado);
            }
            finally
            {
                Guide.SimulateTrialMode = true;
            }
        }

        [Theory]
        [InlineData("MAPA3", Buttons.A, "SOCCER_1", false, "FINISH_EASY", "1G1", 1)]
        [InlineData("MAPA4", Buttons.Y, "VOLLEY_1", false, "FINISH_MEDIUM", "2G1", 5)]
        [InlineData("LONGRUN", Buttons.X, "BASKET_1", true, "FINISH_MEDIUM_PRACTICE", "3S1", 8)]
        public void ReachingFinShowsTheFinishAndANewMedalThatTheMedalsRoomShowsAndTheSaveKeeps(
            string level, Buttons pick, string name, bool flag, string finish, string medal, int saveIndex)
        {
            // Reflection reaches the static flag Medals.Medal plus the code, for example Medal1G1.
            // It is cleared first, so the assertion sees the value set during this run.
            var field = typeof(Medals).GetField("Medal" + medal);
            Guide.SimulateTrialMode = false;
            try
            {
                field.SetValue(null, false);
                XNAMap map = Enter(level, pick);
                if (flag)
                    GameHost.Press(PlayerIndex.One, Buttons.B);
                RunTo(map.Char(name), PlayerIndex.One, map.Flag("FIN").PositionX);
                GameHost.Frames(1);
                Assert.Equal(finish, map.Hud.Sprite.NombreDeSprite);
                Assert.True((bool)field.GetValue(null));

                GameHost.Press(PlayerIndex.One, Buttons.A);
                Assert.IsType<MapMEDALSROOM>(Juego.Get.MapaCargado);
                Assert.True(Juego.Get.MapaCargado.Element(medal).Visible);
                // The byte at saveIndex in the save file is expected to be 1 for this medal.
                Assert.Equal(1, File.ReadAllBytes(MedalsTests.SaveFile)[saveIndex]);
                // The flag is cleared again and reloaded from the save, which shows it came from
                // the file rather than memory.
                field.SetValue(null, false);
                Medals.OpenGame(PlayerIndex.One);
                Medals.Update();
                Assert.True((bool)field.GetValue(null));
            }
            finally
            {
                Guide.SimulateTrialMode = true;
            }
        }

        [Fact]
        public void CooperativeRestartsBothWhenEitherDiesCompetitiveWhenBothAreOutAndEndsForBothAtFin()
        {
            Guide.SimulateTrialMode = false;
            try
            {
                // Cooperative: when SOCCER_1 dies, BASKET_1 is still active far ahead. Both
                // restart, and the second is expected at Inicio.X standing QUIETO.
                XNAMap map = Enter("MAPA4", Buttons.A, Buttons.B);
                Character one = map.Char("SOCCER_1"), two = map.Char("BASKET_1");
                Until(() => one.NombreSecuenciaActual == "DIE");
                Assert.True(two.Active && two.PositionX > Inicio.X + 200);
                Until(() => Juego.Get.Attempt == 2);
                Assert.Equal(Inicio.X, two.PositionX);
                Assert.Equal("QUIETO", two.NombreSecuenciaActual);

                // Competitive: one ball going out does not raise Attempt while the other still
                // runs. Pad two then takes BASKET_1 to FIN, which pauses both and shows the
                // finish.
                map = Enter("MAPA4", Buttons.A, Buttons.Y);
                Until(() => !one.Active);
                GameHost.Frames(10);
                Assert.True(!one.Active && two.Active && Juego.Get.Attempt == 1);
                Until(() => Juego.Get.Attempt == 2);
                RunTo(two, PlayerIndex.Two, map.Flag("FIN").PositionX);
                GameHost.Frames(1);
                Assert.Equal("FINISH_MEDIUM", map.Hud.Sprite.NombreDeSprite);
                Assert.True(map.PauseCharacters);
                GameHost.Press(PlayerIndex.One, Buttons.A);
                Assert.IsNotType<MapMAPA4>(Juego.Get.MapaCargado);
            }
            finally
            {
                Guide.SimulateTrialMode = true;
            }
        }
    }
}
