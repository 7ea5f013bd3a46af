/*
 * Drives the menu maps with simulated gamepad presses and checks which map is loaded and which
 * elements are shown. Each test reloads MAINMENU and walks the selector to an entry by pressing
 * down until its Y matches the table. It then presses buttons on pad one or two and reads the
 * current map back from Juego.Get. Trial mode is simulated throughout, except in one test that
 * turns it off and restores it in a finally block. Medals.Opened decides whether the first press
 * on some entries opens storage or acts at once, so tests set it before pressing.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using XnaAnimationCreator;
using Xunit;

namespace XnaAnimationCreator.Tests
{
    [Collection("Game")]
    public class MenuTests
    {
        /// <summary>
        /// Selector Y for each of the eight main menu entries, top to bottom. Index 0 is soccer and
        /// index 7 is exit.
        /// </summary>
        static readonly int[] SelectorY = { 162, 210, 252, 306, 357, 405, 456, 507 };

        /// <summary>
        /// Read afresh on each use, because a press can swap the loaded map.
        /// </summary>
        static XNAMap Map { get { return Juego.Get.MapaCargado; } }

        /// <summary>Loads the main menu and moves its selector to the entry with pad one's D-pad.</summary>
        static MapMAINMENU MenuAt(int entry)
        {
            GameHost.Do(() => Juego.Get.LoadMap("MAINMENU"));
            MapMAINMENU menu = (MapMAINMENU)Map;
            // Each down press moves the selector one entry, as the first test checks going from
            // 162 to 210.
            while (menu.Element("SELECTOR").PositionY != SelectorY[entry])
                GameHost.Press(PlayerIndex.One, Buttons.DPadDown);
            return menu;
        }

        static MapMENUSELECTBALL1 BallSelect()
        {
            // With storage already marked open, the first A on entry 1 goes straight to ball
            // select instead of opening storage.
            Medals.Opened = true;
            MenuAt(1);
            GameHost.Press(PlayerIndex.One, Buttons.A);
            return Assert.IsType<MapMENUSELECTBALL1>(Map);
        }

        [Fact]
        public void PadOneDownMovesTheSelectorAndUpFromSoccerWrapsToExit()
        {
            MapMAINMENU menu = MenuAt(0);

            GameHost.Press(PlayerIndex.One, Buttons.DPadDown);
            Assert.Equal(210, menu.Element("SELECTOR").PositionY);
            GameHost.Press(PlayerIndex.One, Buttons.DPadUp);
            // From 210, the first up returns to 162 and the second wraps round to exit at 507.
            GameHost.Press(PlayerIndex.One, Buttons.DPadUp);
            Assert.Equal(507, menu.Element("SELECTOR").PositionY);
        }

        [Fact]
        public void ChallengeControlsAndCreditsShowAndBReturnsToTheMenu()
        {
            foreach (var (entry, screen) in new[] { (3, typeof(MapBEATMENU)), (5, typeof(MapCONTROLSMENU)), (6, typeof(MapCREDITSMENU)) })
            {
                MenuAt(entry);
                // Pad two drives the menu as well as pad one; Y opens each of these three screens.
                GameHost.Press(PlayerIndex.Two, Buttons.Y);
                Assert.IsType(screen, Map);
                GameHost.Press(PlayerIndex.Two, Buttons.B);
                Assert.IsType<MapMAINMENU>(Map);
            }
        }

        [Fact]
        public void TheFirstPressOnMedalsOpensStorageAndTheNextShowsEachMedalAsItsFlag()
        {
            MenuAt(4);
            Medals.Opened = false;
            // With storage not yet open, the first X only opens it and the main menu stays.
            GameHost.Press(PlayerIndex.One, Buttons.X);
            Assert.IsType<MapMAINMENU>(Map);
            Assert.True(Medals.Opened);

            // Six flags on and six off, mixed within every medal number, so a room that showed all
            // of them or none would fail.
            Medals.Medal1S1 = Medals.Medal1G2 = Medals.Medal2G1 = Medals.Medal2S2 = Medals.Medal3S1 = Medals.Medal3G2 = true;
            Medals.Medal1G1 = Medals.Medal1S2 = Medals.Medal2S1 = Medals.Medal2G2 = Medals.Medal3G1 = Medals.Medal3S2 = false;
            GameHost.Press(PlayerIndex.One, Buttons.X);
            MapMEDALSROOM room = Assert.IsType<MapMEDALSROOM>(Map);
            foreach (string medal in new[] { "1S1", "1G2", "2G1", "2S2", "3S1", "3G2" })
                Assert.True(room.Element(medal).Visible, medal);
            foreach (string medal in new[] { "1G1", "1S2", "2S1", "2G2", "3G1", "3S2" })
                Assert.False(room.Element(medal).Visible, medal);

            GameHost.Press(PlayerIndex.Two, Buttons.Back);
            Assert.IsType<MapMAINMENU>(Map);
        }

        [Fact]
        public void BallSelectGivesEachPlayerAFreeBallAndBClearsOrGoesBack()
        {
            MenuAt(1);
            Medals.Opened = false;
            GameHost.Press(PlayerIndex.One, Buttons.A);
            Assert.IsType<MapMAINMENU>(Map);
            // As with medals, the first A only opened storage. The second enters ball select with
            // MAPA4 chosen.
            GameHost.Press(PlayerIndex.One, Buttons.A);
            MapMENUSELECTBALL1 select = Assert.IsType<MapMENUSELECTBALL1>(Map);
            Assert.Equal("MAPA4", Juego.Get.SelectedMap);
            Assert.False(select.Element("PRESSSTART").Visible);

            GameHost.Press(PlayerIndex.One, Buttons.A);
            // Player two's A asks for the soccer ball that player one already holds, so BP2 stays
            // None.
            GameHost.Press(PlayerIndex.Two, Buttons.A);
            Assert.Equal(BallEnum.Soccer, select.BP1);
            Assert.Equal(BallEnum.None, select.BP2);
            GameHost.Press(PlayerIndex.Two, Buttons.X);
            // Player one already has a ball, so its X changes nothing, while player two's X gets
            // basketball.
            GameHost.Press(PlayerIndex.One, Buttons.X);
            Assert.Equal(BallEnum.Soccer, select.BP1);
            Assert.Equal(BallEnum.Basket, select.BP2);
            Assert.True(select.Element("SOCCER1").Visible && select.Element("BASKET2").Visible && select.Element("PRESSSTART").Visible);

            // B from player one clears soccer and shows the PLAYER1 prompt again.
            GameHost.Press(PlayerIndex.One, Buttons.B);
            Assert.Equal(BallEnum.None, select.BP1);
            Assert.True(select.Element("PLAYER1").Visible);
            // Player two's first B clears basketball and stays on this screen. The second, with no
            // ball left, returns to the main menu.
            GameHost.Press(PlayerIndex.Two, Buttons.B);
            Assert.IsType<MapMENUSELECTBALL1>(Map);
            GameHost.Press(PlayerIndex.Two, Buttons.B);
            Assert.IsType<MapMAINMENU>(Map);

            select = BallSelect();
            GameHost.Press(PlayerIndex.Two, Buttons.Y);
            GameHost.Press(PlayerIndex.Two, Buttons.Start);
            Assert.IsType<MapMAPA4>(Map);
            // Only player two chose a ball, yet the game's BP1 holds volleyball, so a lone ball
            // ends up stored as the first ball.
            Assert.Equal(BallEnum.Volley, Juego.Get.BP1);
        }

        [Fact]
        public void WithTwoBallsStartOffersBCooperativeAndYCompetitive()
        {
            foreach (bool cooperative in new[] { true, false })
            {
                BallSelect();
                GameHost.Press(PlayerIndex.One, Buttons.A);
                GameHost.Press(PlayerIndex.Two, Buttons.X);
                // With both balls chosen, Start opens the two-player mode screen instead of the
                // level. There, B picks cooperative and Y picks competitive.
                GameHost.Press(PlayerIndex.One, Buttons.Start);
                Assert.IsType<Map2PLAYERMODE>(Map);
                GameHost.Press(PlayerIndex.Two, cooperative ? Buttons.B : Buttons.Y);
                Assert.IsType<MapMAPA4>(Map);
                Assert.Equal(cooperative, Juego.Get.ModoCooperativo);
            }
        }

        [Fact]
        public void InTrialSoccerAndBasketballAreLockedAndBuyingEndsAtNeedXboxLive()
        {
            MapMAINMENU menu = MenuAt(0);
            // In trial mode soccer is locked: A shows the locked notice and Start dismisses it.
            GameHost.Press(PlayerIndex.One, Buttons.A);
            Assert.True(menu.Element("FEATURELOCKED").Visible);
            GameHost.Press(PlayerIndex.One, Buttons.Start);
            Assert.False(menu.Element("FEATURELOCKED").Visible);

            MenuAt(2);
            GameHost.Press(PlayerIndex.Two, Buttons.X);
            Assert.True(menu.Element("FEATURELOCKED").Visible);
            // B on the locked notice asks to buy: the notice closes, the Xbox Live notice shows,
            // and the buyer is pad two, which pressed B.
            GameHost.Press(PlayerIndex.Two, Buttons.B);
            Assert.False(menu.Element("FEATURELOCKED").Visible);
            Assert.True(menu.Element("NEEDXBOXLIVE").Visible);
            Assert.Equal(PlayerIndex.Two, Juego.Get.BuyingPlayer);

            // A later B from pad one makes pad one the buyer while the notice stays up.
            GameHost.Press(PlayerIndex.One, Buttons.B);
            Assert.Equal(PlayerIndex.One, Juego.Get.BuyingPlayer);
            Assert.True(menu.Element("NEEDXBOXLIVE").Visible);
            GameHost.Press(PlayerIndex.One, Buttons.Start);
            Assert.False(menu.Element("NEEDXBOXLIVE").Visible);
            // Start closes the notice without buying, and the main menu stays loaded.
            Assert.False(Juego.Get.BuyGame);
            Assert.IsType<MapMAINMENU>(Map);
        }

        [Fact]
        public void InTrialExitAsksToBuyFirstAndLBExits()
        {
            MapMAINMENU menu = MenuAt(7);
            // In trial, choosing exit first asks to buy. LB from pad one then quits, which shows
            // as one more in GameHost.Exits.
            GameHost.Press(PlayerIndex.Two, Buttons.A);
            Assert.True(menu.Element("BUYBEFOREEXIT").Visible);
            int exits = GameHost.Exits;
            GameHost.Press(PlayerIndex.One, Buttons.LeftShoulder);
            Assert.Equal(exits + 1, GameHost.Exits);

            // Y on the exit prompt starts a purchase. The buyer is pad two, which opened the
            // prompt, not pad one, which pressed Y.
            GameHost.Press(PlayerIndex.One, Buttons.Y);
            Assert.False(menu.Element("BUYBEFOREEXIT").Visible);
            Assert.True(menu.Element("NEEDXBOXLIVE").Visible);
            Assert.Equal(PlayerIndex.Two, Juego.Get.BuyingPlayer);
            GameHost.Press(PlayerIndex.One, Buttons.Start);
            Assert.False(menu.Element("NEEDXBOXLIVE").Visible);
        }

        [Fact]
        public void WithThePurchaseExitQuitsAtOnceAndSoccerAndBasketballOpen()
        {
            Medals.Opened = true;
            // Turns trial mode off; the finally block sets it back so other tests keep seeing
            // trial.
            Guide.SimulateTrialMode = false;
            try
            {
                MapMAINMENU menu = MenuAt(7);
                int exits = GameHost.Exits;
                // Without trial, the exit entry quits at once on B and the buy prompt never shows.
                GameHost.Press(PlayerIndex.One, Buttons.B);
                Assert.Equal(exits + 1, GameHost.Exits);
                Assert.False(menu.Element("BUYBEFOREEXIT").Visible);

                // Once unlocked, entry 0 selects MAPA3 and entry 2 selects LONGRUN before ball
                // select opens.
                foreach (var (entry, level) in new[] { (0, "MAPA3"), (2, "LONGRUN") })
                {
                    MenuAt(entry);
                    GameHost.Press(PlayerIndex.One, Buttons.A);
                    Assert.IsType<MapMENUSELECTBALL1>(Map);
                    Assert.Equal(level, Juego.Get.SelectedMap);
                }
            }
            finally
            {
                Guide.SimulateTrialMode = true;
            }
        }

        [Fact]
        public void AnErrorStopsTheGameUntilBackAndAnEmptyOneIsIgnored()
        {
            MapMAINMENU menu = MenuAt(0);
            // An error with text stops menu input until pad two presses Back.
            GameHost.Do(() => GameHost.Game.DisplayError("boom"));
            GameHost.Press(PlayerIndex.One, Buttons.DPadDown);
            Assert.Equal(162, menu.Element("SELECTOR").PositionY);
            GameHost.Press(PlayerIndex.Two, Buttons.Back);
            GameHost.Press(PlayerIndex.One, Buttons.DPadDown);
            Assert.Equal(210, menu.Element("SELECTOR").PositionY);

            // An empty message is ignored, so the next press moves the selector on to 252.
            GameHost.Do(() => GameHost.Game.DisplayError(""));
            GameHost.Press(PlayerIndex.One, Buttons.DPadDown);
            Assert.Equal(252, menu.Element("SELECTOR").PositionY);
        }
    }
}
