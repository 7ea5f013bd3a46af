/*
 * Runs one ball-racing level for one or two players. The constructor loads the map and creates
 * three ball characters. OnLoad picks which of them play from the game's BP1/BP2 choices and gives
 * each a ControlBallAi. NextAttempt puts the active balls back at the start flag or at the
 * selected marker. Each frame OnEachFrame calls UpdateLevel, which takes the first matching case
 * among the trial marker-limit screen, the trial line, the finish and the pause menu; in normal
 * play it lets players drop and select markers, and any marker puts the level in practice mode.
 * Shared state (_ball1, _ball2, _currentCheck, _showFlags, PauseCharacters) is reset in OnLoad
 * before the first NextAttempt.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using ProjectMercury;
using ProjectMercury.Emitters;

namespace XnaAnimationCreator
{
    /// <summary>
    /// Level map that overrides the XNAMap hooks; only loading, per-frame update, pre-draw and
    /// character creation do work, and every interaction handler is empty.
    /// </summary>
    public class MapMAPA3 : XNAMap
    {
        /// <summary>
        /// True only when both BP1 and BP2 name a ball; NextAttempt and UpdateLevel read it to
        /// decide whether _ball2 is placed, followed and scored.
        /// </summary>
        bool _2Player;
        /// <summary>
        /// In one-player mode this holds whichever player's ball was chosen, even when only the
        /// second player picked one; null until OnLoad assigns it.
        /// </summary>
        private Character _ball1;
        /// <summary>
        /// Non-null only in two-player mode, which is why UpdateLevel tests it for null before most
        /// uses.
        /// </summary>
        private Character _ball2;
        /// <summary>
        /// All three balls are looked up by name in OnLoad and deactivated; only the chosen ones
        /// are switched back on.
        /// </summary>
        private Character _soc;
        private Character _vol;
        private Character _bas;
        /// <summary>
        /// Raised only when the finish screen grants a medal that was not already owned; it decides
        /// whether leaving opens MEDALSROOM or MAINMENU.
        /// </summary>
        bool _medalUnlocked;
        XNAJuego _juego;
        /// <summary>
        /// One controller per active ball, built with player number 1 or 2.
        /// </summary>
        ControlBallAi _c1;
        ControlBallAi _c2;
        PlayerIndex _onPlayer;

        Point[] _checks = new Point[300];
        /// <summary>
        /// Index into Markers of the restart point; -1 means the INICIO flag. The step buttons keep
        /// it within -1 to Markers.Count - 1.
        /// </summary>
        int _currentCheck = -1;
        int OffScreenX = 500;

        /// <summary>
        /// Default labels, replaced in OnLoad by the gamertag of any signed-in profile.
        /// </summary>
        string _nameP1 = "P1";
        string _nameP2 = "P2";

        /// <summary>
        /// Set when a trial player tries to drop a sixth marker; while true, UpdateLevel holds the
        /// balls paused on the 5FLAGS screen until B or Start is pressed.
        /// </summary>
        bool _showFlags;

        /// <summary>
        /// Loads the map file and creates the three balls at fixed positions; OnStartMap sets a
        /// different physics mode from the one set here.
        /// </summary>
        public MapMAPA3(Game game)
            : base(game, "Imagenes\\")
        {
            OpenMap("Maps\\MAPA3.galveviaMap");
            ModoDeFisica = XNAMap.ModoDeFisicaEnum.Scum;

            // Created through the CrearCharacter override below, which registers each ball under
            // its upper-cased name so OnLoad can find it with Char.
            Character chr = CrearCharacter("SOCCER", "SOCCER_1");
            chr.PositionX = 3;
            chr.PositionY = -50;
            chr.HeightPos = MapaFlag.EnumHeightPos.Low;

            chr = CrearCharacter("BASKET", "BASKET_1");
            chr.PositionX = 6;
            chr.PositionY = -47;
            chr.HeightPos = MapaFlag.EnumHeightPos.Low;

            chr = CrearCharacter("VOLLEY", "VOLLEY_1");
            chr.PositionX = -8;
            chr.PositionY = -55;
            chr.HeightPos = MapaFlag.EnumHeightPos.Low;
        }

        /// <summary>
        /// The map reports no main character; the balls are tracked in _ball1 and _ball2.
        /// </summary>
        public override Character GetCharacterPrincipal()
        {
            return null;
        }

        /// <summary>
        /// Switches physics to the tile-grid platformer mode and names FLAG as the marker sprite.
        /// </summary>
        public override void OnStartMap()
        {
            ModoDeFisica = XNAMap.ModoDeFisicaEnum.PlataformerSinMotorTileGrid;
            MarkerSpriteName = "FLAG";
        }

        /// <summary>
        /// Resets all per-run state so that a reload starts clean, then activates only the chosen
        /// balls. _ball1, and _ball2 in two-player mode, must be assigned before NextAttempt runs,
        /// because it places them and raises Attempt from 0 to 1.
        /// </summary>
        public override void OnLoad()
        {
            GC.Collect();
            _currentCheck = -1;
            Markers.Clear();
            ScrollManager.Character = null;
            _showFlags = false;
            // Both are nulled first, so UpdateLevel's early return applies until a ball is chosen
            // below.
            _ball1 = null;
            _ball2 = null;
            PauseCharacters = false;
            SoundManager.Instance.StopAll();
            // NextAttempt runs at the end of OnLoad with Markers empty, so it stops this track and
            // starts nivel1.
            SoundManager.Instance.Play("nivel2");

            // The trial line element is shown only in trial mode; UpdateLevel stops the run when
            // either ball passes the TRIALFLAG flag.
            if (Guide.IsTrialMode)
            {
                Element("TRIALLINE").Visible = true;
            }
            else
            {
                Element("TRIALLINE").Visible = false;
            }
            _juego = Juego.Get;
            _soc = Char("SOCCER_1");
            _bas = Char("BASKET_1");
            _vol = Char("VOLLEY_1");
            // Unchosen balls stay inactive for the whole level.
            _soc.Active = false;
            _bas.Active = false;
            _vol.Active = false;
            _juego.ResetScores();
            _medalUnlocked = false;
            _nameP1 = "P1";
            _nameP2 = "P2";
            Hud.MostrarAttempt = true;
            // Two-player mode only when neither player chose None. If both pick the same type,
            // _ball1 and _ball2 refer to one Character, and its AI ends up as _c2 because that
            // assignment comes second.
            if (_juego.BP1 != BallEnum.None && _juego.BP2 != BallEnum.None)
            {
                // ESTOY EN 2P
                _2Player = true;
                Zoom = 1.0f;
                PauseCharacters = false;

                switch (_juego.BP1)
                {
                    case BallEnum.Basket:
                        _ball1 = _bas;
                        break;
                    case BallEnum.Soccer:
                        _ball1 = _soc;
                        break;
                    case BallEnum.Volley:
                        _ball1 = _vol;
                        break;
                }
                switch (_juego.BP2)
                {
                    case BallEnum.Basket:
                        _ball2 = _bas;
                        break;
                    case BallEnum.Soccer:
                        _ball2 = _soc;
                        break;
                    case BallEnum.Volley:
                        _ball2 = _vol;
                        break;
                }
                _ball1.Active = true;
                _ball2.Active = true;
                // The number passed to each controller is the player it belongs to.
                _c1 = new ControlBallAi(_ball1, 1);
                _c2 = new ControlBallAi(_ball2, 2);
                _ball1.AI = _c1;
                _ball2.AI = _c2;
                _ball1.Position = Flag("INICIO").Position;
                _ball2.Position = Flag("INICIO").Position;
            }
            else
            {
                _2Player = false;

                // Single player: the chosen ball always goes in _ball1, while the 1 or 2 passed to
                // ControlBallAi records which player chose it.
                if (_juego.BP1 != BallEnum.None)
                {
                    switch (_juego.BP1)
                    {
                        case BallEnum.Basket:
                            _ball1 = _bas;
                            break;
                        case BallEnum.Soccer:
                            _ball1 = _soc;
                            break;
                        case BallEnum.Volley:
                            _ball1 = _vol;
                            break;
                    }
                    _c1 = new ControlBallAi(_ball1, 1);
                }
                else
                {
                    switch (_juego.BP2)
                    {
                        case BallEnum.Basket:
                            _ball1 = _bas;
                            break;
                        case BallEnum.Soccer:
                            _ball1 = _soc;
                            break;
                        case BallEnum.Volley:
                            _ball1 = _vol;
                            break;
                    }
                    _c1 = new ControlBallAi(_ball1, 2);
                }
                _ball1.Active = true;
                _ball1.AI = _c1;
                _ball1.Position = Flag("INICIO").Position;
            }
            // The second ball starts idle; UpdateLevel switches it to GIRANDO once the first ball
            // is more than 300 units ahead in X.
            if (_2Player)
            {
                _ball2.NombreSecuenciaActual = "QUIETO";
                _ball2.Floating = false;
            }

            // Slots with nobody signed in keep the default P1 and P2.
            if (Gamer.SignedInGamers[XNAInput.PIndexOfVP1] != null)
            {
                _nameP1 = Gamer.SignedInGamers[XNAInput.PIndexOfVP1].Gamertag;
            }

            if (Gamer.SignedInGamers[XNAInput.PIndexOfVP2] != null)
            {
                _nameP2 = Gamer.SignedInGamers[XNAInput.PIndexOfVP2].Gamertag;
            }

            // Zeroed here and incremented by NextAttempt, so the first run counts as attempt 1.
            _juego.Attempt = 0;
            NextAttempt();

            // The base load runs last, after the balls have been placed and the scroll target set.
            base.OnLoad();
        }

        /// <summary>
        /// Starts a run: it reactivates the balls, moves them to the restart point, restarts their
        /// animations, points the scroll at them and counts one more attempt. It is called from
        /// OnLoad, when all balls are inactive, in cooperative mode when either ball is inactive,
        /// and when Back leaves practice.
        /// </summary>
        void NextAttempt()
        {
            Hud.MostrarAttempt = true;

            // Level music is restarted only outside practice. While markers exist, UpdateLevel
            // keeps the "practica" track playing instead.
            if (Markers.Count == 0)
            {
                SoundManager.Instance.StopAll();
                SoundManager.Instance.Play("nivel1");
            }
            // The restart point is INICIO unless a marker is selected; for example, with three
            // markers and _currentCheck at 1, both balls reappear at Markers[1].Punto.
            Point Referencia = Flag("INICIO").Position;

            if (_currentCheck > -1)
            {
                Referencia = Markers[_currentCheck].Punto;
            }
            if (_2Player)
            {
                _ball1.Active = true;
                _ball2.Active = true;

                _ball2.Position = Referencia;
                _ball1.Position = Referencia;

                // The second ball restarts idle with zero direction and waits for UpdateLevel to
                // release it, while the first ball starts rolling (GIRANDO) at once.
                _ball2.GotoAnim("QUIETO", "START");
                _ball2.DireccionX = 0;
                _ball2.DireccionY = 0;
                _ball2.floating = false;

                _ball1.GotoAnim("GIRANDO", "START");
                _ball1.Floating = false;
                _ball2.Floating = false;

                // Both balls are given to the scroll manager so the camera tracks two characters.
                ScrollManager.Character = _ball1;
                ScrollManager.Character2 = _ball2;


            }
            else
            {
                _ball1.Active = true;
                _ball1.GotoAnim("GIRANDO", "START");
                _ball1.Position = Referencia;
                _ball1.floating = false;
                ScrollManager.Character = _ball1;
                // Only one-player mode recentres the view vertically on the ball.
                ScrollManager.CenterInCharacterY();
            }
            // UpdateLevel copies this to Hud.Attempt every frame.
            _juego.Attempt++;
        }

        /// <summary>
        /// The per-frame state machine. The first matching case among the marker-limit screen, the
        /// trial line, the finish and normal play handles input; several cases return right after
        /// loading another map. The code after them updates the attempt count, restarts when balls
        /// are out, handles marker input, and pauses or resumes level music.
        /// </summary>
        public void UpdateLevel(GameTime gameTime)
        {
            // Any marker means practice mode. The practica track is restarted only when it has
            // stopped, so it is not restarted on every frame.
            if (Markers.Count > 0)
            {
                if (!SoundManager.Instance.IsPlaying("practica"))
                {
                    SoundManager.Instance.StopAll();
                    SoundManager.Instance.Play("practica");
                }
            }

            #region IFS
            // Nothing to do before OnLoad has chosen a ball.
            if (_ball1 == null && _ball2 == null)
            {
                return;
            }

            // Cleared every frame; it is set again below only while at least one ball is still
            // active.
            ScrollManager.Character = null;

            // The score is the first ball's X distance from the start flag; for example, a start
            // at X 100 and the ball at X 850 give 750.
            Juego.Get.ScoreP1 = _ball1.Position.X - Flag("INICIO").Position.X;
            if (Markers.Count == 0)
            {
                Hud.MostrarLeavePractice = false;
            }
            else
            {
                Hud.MostrarLeavePractice = true;
                // Back leaves practice: markers are dropped, the selection returns to INICIO and a
                // new attempt starts there. The press is ignored while the characters are paused.
                if (XNAInput.VP1.Back || XNAInput.VP2.Back)
                {
                    if (!PauseCharacters)
                    {
                        Markers.Clear();
                        _currentCheck = -1;
                        NextAttempt();
                    }
                }
            }

            // This screen takes priority over every other case, and only Start clears it. B sends
            // to the main menu with BuyGame set for the player who pressed it; if both press B,
            // player one is used.
            if (_showFlags)
            {
                PauseCharacters = true;
                Hud.SetSprite("5FLAGS");

                if (XNAInput.VP1.B || XNAInput.VP2.B)
                {
                    if (XNAInput.VP1.B)
                    {
                        Juego.Get.BuyingPlayer = XNAInput.PIndexOfVP1;
                    }
                    else
                    {
                        Juego.Get.BuyingPlayer = XNAInput.PIndexOfVP2;
                    }
                    Juego.Get.BuyGame = true;

                    Hud.Clear();
                    Juego.Get.LoadMap("MAINMENU");
                    return;
                }
                else if (XNAInput.VP1.Start || XNAInput.VP2.Start)
                {
                    Hud.Clear();


                    _showFlags = false;
                    PauseCharacters = false;
                    return;
                }
            }
            else if (Guide.IsTrialMode && (_ball1.PositionX >= Flag("TRIALFLAG").PositionX ||
                _ball2 != null && _ball2.PositionX >= Flag("TRIALFLAG").PositionX))
            {
                // LLEGO A LA RAYA
                PauseCharacters = true;

                // Reached only in trial mode, once either ball reaches TRIALFLAG's X. The balls
                // stay paused on this screen until B (buy) or Y loads the main menu.
                Hud.SetSprite("REACHTRIALLINE");

                if (XNAInput.VP1.B || XNAInput.VP2.B)
                {
                    if (XNAInput.VP1.B)
                    {
                        Juego.Get.BuyingPlayer = XNAInput.PIndexOfVP1;
                    }
                    else
                    {
                        Juego.Get.BuyingPlayer = XNAInput.PIndexOfVP2;
                    }
                    Juego.Get.BuyGame = true;

                    Hud.Clear();
                    Juego.Get.LoadMap("MAINMENU");
                    return;
                }
                else if (XNAInput.VP1.Y || XNAInput.VP2.Y)
                {
                    // volver
                    Hud.Clear();
                    Juego.Get.LoadMap("MAINMENU");
                    return;
                }
            }
            else if (_ball1.PositionX >= Flag("FIN").PositionX || _ball2 != null && _ball2.PositionX >= Flag("FIN").PositionX)
            {
                // Either ball reaching FIN ends the level. With markers, a practice medal for one
                // or two players is granted. Without markers, the plain medal is granted, and the
                // two-player one only when both balls exist and are still active.
                PauseCharacters = true;
                if (Markers.Count > 0)
                {
                    Hud.SetSprite("FINISH_EASY_PRACTICE");
                    if (!_2Player)
                    {
                        // _medalUnlocked is raised only for a medal not owned before, so finishing
                        // again leads back to the main menu.
                        if (!Medals.Medal1S1) { _medalUnlocked = true; }
                        Medals.Medal1S1 = true;
                    }
                    else
                    {
                        if (!Medals.Medal1S2) { _medalUnlocked = true; }
                        Medals.Medal1S2 = true;
                    }
                }
                else
                {
                    Hud.SetSprite("FINISH_EASY");
                    if (_ball1.Active == false || _ball2 == null || _ball2.Active == false)
                    {
                        if (!Medals.Medal1G1) { _medalUnlocked = true; }
                        Medals.Medal1G1 = true;
                    }
                    else
                    {
                        if (!Medals.Medal1G2) { _medalUnlocked = true; }
                        Medals.Medal1G2 = true;
                    }
                }

                // Any face button, Start or Back on either pad leaves: markers are cleared and
                // medals saved before the next map is chosen.
                if (XNAInput.VP1.A || XNAInput.VP1.B || XNAInput.VP1.Y || XNAInput.VP1.X || XNAInput.VP1.Start || XNAInput.VP1.Back ||
                    XNAInput.VP2.A || XNAInput.VP2.B || XNAInput.VP2.Y || XNAInput.VP2.X || XNAInput.VP2.Start || XNAInput.VP2.Back)
                {
                    Hud.Clear();
                    PauseCharacters = false;
                    Markers.Clear();
                    Medals.SaveGame();

                    if (_medalUnlocked)
                    {
                        Juego.Get.LoadMap("MEDALSROOM");
                    }
                    else
                    {
                        Juego.Get.LoadMap("MAINMENU");
                    }
                }

            }
            else
            {

                // Start toggles the pause menu. An open Guide always forces pause on, because the
                // unpause path requires the Guide to be hidden.
                if (XNAInput.VP1.Start || XNAInput.VP2.Start || Guide.IsVisible)
                {
                    if (PauseCharacters && !Guide.IsVisible)
                    {
                        PauseCharacters = false;
                        Hud.Clear();

                    }
                    else
                    {
                        PauseCharacters = true;
                        if (Guide.IsTrialMode)
                        {
                            Hud.SetSprite("MENU_TRIAL");
                        }
                        else
                        {
                            Hud.SetSprite("MENU");
                        }
                    }
                }

                // Paused menu actions: in trial mode B buys and Y quits to the main menu; in the
                // full game B quits.
                if (PauseCharacters == true)
                {
                    if (Guide.IsTrialMode)
                    {
                        if (XNAInput.VP1.B || XNAInput.VP2.B)
                        {
                            if (XNAInput.VP1.B)
                            {
                                Juego.Get.BuyingPlayer = XNAInput.PIndexOfVP1;
                            }
                            else
                            {
                                Juego.Get.BuyingPlayer = XNAInput.PIndexOfVP2;
                            }
                            Juego.Get.BuyGame = true;

                            Hud.Clear();
                            Juego.Get.LoadMap("MAINMENU");
                            return;
                        }
                        else if (XNAInput.VP1.Y || XNAInput.VP2.Y)
                        {
                            Hud.Clear();
                            Markers.Clear();
                            PauseCharacters = false;
                            Juego.Get.LoadMap("MAINMENU");
                            return;
                        }
                    }
                    else
                    {
                        if (XNAInput.VP1.B || XNAInput.VP2.B)
                        {
                            Hud.Clear();
                            Markers.Clear();
                            PauseCharacters = false;
                            Juego.Get.LoadMap("MAINMENU");
                        }
                    }

                }
            }

            Hud.Attempt = Juego.Get.Attempt;

            // A new attempt starts once the only ball, or both balls, are inactive.
            if (_ball1.Active == false && (_ball2 == null || _ball2.Active == false))
            {
                NextAttempt();

            }
            else
            {
                // Releases the waiting second ball; for example, the first ball at X 1400 and the
                // second at 1050 differ by 350, which is over 300.
                if (_ball1.Active && _ball2 != null && _ball2.Active && _ball2.NombreSecuenciaActual == "QUIETO")
                {
                    if (_ball1.Position.X - _ball2.Position.X > 300)
                    {
                        _ball2.NombreSecuenciaActual = "GIRANDO";
                    }
                }



                // One-player mode follows ball 1 at zoom 1.3; two-player mode keeps the 1.0 set in
                // OnLoad.
                if (_2Player == false)
                {
                    ScrollManager.Character = _ball1;
                    Zoom = 1.3f;
                    // KeyAttack drops a marker at the ball's position, with its direction
                    // truncated to int, and selects it. In trial mode the drop after five markers
                    // is refused and the limit screen is raised instead.
                    if (_ball1.KeyAttack == true)
                    {
                        if (Guide.IsTrialMode == true && Markers.Count == 5)
                        {
                            _showFlags = true;
                        }
                        else
                        {
                            Markers.Add(new Marker(_ball1.Position, new Point((int)_ball1.DireccionX, (int)_ball1.DireccionY)));
                            _currentCheck = Markers.Count - 1;
                        }
                    }

                    // KeyButton1 steps the selection back, down to -1, which is the start flag.
                    if (_ball1.KeyButton1 == true)
                    {
                        if (_currentCheck > -1)
                        {
                            _currentCheck--;
                        }
                        else
                        {
                            _currentCheck = -1;
                        }
                    }

                    // KeyButton2 steps forward, capped at the last marker; with no markers it
                    // stays at -1.
                    if (_ball1.KeyButton2 == true)
                    {
                        if (_currentCheck < Markers.Count - 1)
                        {
                            _currentCheck++;
                        }
                        else
                        {
                            _currentCheck = Markers.Count - 1;
                        }
                    }

                }
                else
                {

                    // In cooperative mode, losing either ball restarts both. Outside cooperative
                    // mode, two players get no marker input at all.
                    if (_juego.ModoCooperativo)
                    {
                        if (_ball1.Active == false || _ball2.Active == false)
                        {
                            NextAttempt();
                        }
                    }
                    // Either player can step the selection, and each drop lands at the position of
                    // the ball whose KeyAttack fired. Unlike one-player mode, the trial limit
                    // pauses at once instead of on the next frame.
                    if (_juego.ModoCooperativo)
                    {
                        if (_ball1.KeyAttack == true)
                        {
                            if (Guide.IsTrialMode == true && Markers.Count == 5)
                            {
                                _showFlags = true;
                                PauseCharacters = true;
                            }
                            else
                            {
                                Markers.Add(new Marker(_ball1.Position, new Point((int)_ball1.DireccionX, (int)_ball1.DireccionY)));
                                _currentCheck = Markers.Count - 1;
                            }
                        }

                        if (_ball1.KeyButton1 == true || _ball2.KeyButton1 == true)
                        {
                            if (_currentCheck > -1)
                            {
                                _currentCheck--;
                            }
                            else
                            {
                                _currentCheck = -1;
                            }
                        }

                        if (_ball1.KeyButton2 == true || _ball2.KeyButton2 == true)
                        {
                            if (_currentCheck < Markers.Count - 1)
                            {
                                _currentCheck++;
                            }
                            else
                            {
                                _currentCheck = Markers.Count - 1;
                            }
                        }

                        if (_ball2.KeyAttack == true)
                        {
                            if (Guide.IsTrialMode == true && Markers.Count == 5)
                            {
                                _showFlags = true;
                                PauseCharacters = true;
                            }
                            else
                            {
                                Markers.Add(new Marker(_ball2.Position, new Point((int)_ball2.DireccionX, (int)_ball2.DireccionY)));
                                _currentCheck = Markers.Count - 1;
                            }
                        }
                    }
                    ScrollManager.Character = _ball1;
                    ScrollManager.Character2 = _ball2;
                }
            }

            // Outside practice, the level track follows the pause state; in practice the practica
            // track is left running.
            if (Markers.Count == 0)
            {
                if (PauseCharacters)
                {
                    SoundManager.Instance.Pause("nivel1");
                }
                else
                {
                    SoundManager.Instance.Resume("nivel1");
                }
            }

            #endregion


        }

        /// <summary>
        /// While running, it sets XnaGeneral.Edge to the screen fraction of a point 40 left of and
        /// 15 below the BOTTOM flag (+70 then -55 in Y), after converting through scroll and zoom.
        /// For example, a converted Y of 540 on a 720-high display gives 0.75. While paused, Edge
        /// is 1.
        /// </summary>
        public override void BeforeDrawMap(SpriteBatch spriteBatch)
        {
            if (PauseCharacters == false)
            {

                Point RelativeEnd = Flag("BOTTOM").Position;
                RelativeEnd.Y += 70;
                XnaGeneral.Edge = ConvertirCoordenadasVirtualesAReales(new Point(RelativeEnd.X - 40, RelativeEnd.Y - 55), ScreenCenter, Scroll, Zoom).Y / XnaDisplay.Height;
            }
            else
            {
                XnaGeneral.Edge = 1f;
            }
        }

        /// <summary>
        /// This map handles no messages, dialog commands, clock ticks or flag, element or character
        /// interactions.
        /// </summary>
        public override void OnMessage(object sender, string msg, double[] numParams, string[] strParams)
        {
        }

        /// <summary>
        /// All per-frame level logic lives in UpdateLevel.
        /// </summary>
        public override void OnEachFrame(GameTime gameTime)
        {
            UpdateLevel(gameTime);
        }

        public override void OnDialogCommand(string dialogFrom, string cmd)
        {
        }

        public override void OnClock(Clock clock)
        {
        }

        public override void FlagCollision(MapaFlag flag, Character Chr)
        {
        }

        public override void FlagOnTalk(MapaFlag flag, Character Chr, int time)
        {
        }

        public override void FlagOnAction(MapaFlag flag, Character Chr, int time)
        {
        }

        public override void FlagOnUseItem(MapaFlag flag, Character Chr, InventoryItem item, int time)
        {
        }

        public override void FlagOnLook(MapaFlag flag, Character Chr, int time)
        {
        }

        public override void ElementOnTalk(MapElement ele, Character Chr, int time)
        {
        }

        public override void ElementOnAction(MapElement ele, Character Chr, int time)
        {
        }

        public override void ElementOnLook(MapElement ele, Character Chr, int time)
        {
        }

        public override void ElementOnUseItem(MapElement ele, Character Chr, InventoryItem item, int time)
        {
        }

        public override void CharacterOnTalk(Character me, Character Chr, int time)
        {
        }

        public override void CharacterOnAction(Character me, Character Chr, int time)
        {
        }

        public override void CharacterOnUseItem(Character me, Character Chr, InventoryItem item, int time)
        {
        }

        public override void CharacterOnLook(Character me, Character Chr, int time)
        {
        }

        /// <summary>
        /// Class matching ignores case and surrounding spaces, and the name is stored trimmed and
        /// upper-cased, so " soccer_1 " becomes SOCCER_1. An unknown class returns null and
        /// registers nothing.
        /// </summary>
        public override Character CrearCharacter(string Clase, string Nombre)
        {
            Character chr = null;
            Nombre = Nombre.Trim().ToUpper();

            switch (Clase.ToUpper().Trim())
            {
                case "SOCCER":
                    // ThisGame must be a Game1, or the cast throws InvalidCastException.
                    chr = new ChrSOCCER((Game1)ThisGame, this, null);
                    break;
                case "VOLLEY":
                    chr = new ChrVOLLEY((Game1)ThisGame, this, null);
                    break;
                case "BASKET":
                    chr = new ChrBASKET((Game1)ThisGame, this, null);
                    break;
            }

            if (chr != null)
            {
                chr.Nombre = Nombre;
                chr.ParentCharacter = null;
                AgregarCharacter(chr);
            }
            return chr;
        }

        /// <summary>
        /// Same as the overload above, but the parent is passed both to the ball's constructor and
        /// to ParentCharacter.
        /// </summary>
        public override Character CrearCharacter(string Clase, string Nombre, Character parentCharacter)
        {
            Character chr = null;
            Nombre = Nombre.Trim().ToUpper();

            switch (Clase.ToUpper().Trim())
            {
                case "SOCCER":
                    chr = new ChrSOCCER((Game1)ThisGame, this, parentCharacter);
                    break;
                case "VOLLEY":
                    chr = new ChrVOLLEY((Game1)ThisGame, this, parentCharacter);
                    break;
                case "BASKET":
                    chr = new ChrBASKET((Game1)ThisGame, this, parentCharacter);
                    break;
            }

            if (chr != null)
            {
                chr.Nombre = Nombre;
                chr.ParentCharacter = parentCharacter;
                AgregarCharacter(chr);
            }
            return chr;
        }

        /// <summary>
        /// Picks the first free name CLASS_n starting at 1 by probing Characters. With SOCCER_1 and
        /// SOCCER_2 taken it picks SOCCER_3, and with only SOCCER_2 taken it reuses SOCCER_1. The
        /// name is computed even when the class turns out to be unknown.
        /// </summary>
        public override Character CrearCharacter(string Clase)
        {
            Character chr = null;
            string nombre = Clase.Trim().ToUpper() + "_";
            int numero = 1;
            while (Characters.ContainsKey(nombre + numero))
            {
                numero++;
            }
            nombre = nombre + numero;

            switch (Clase.ToUpper().Trim())
            {
                case "SOCCER":
                    chr = new ChrSOCCER((Game1)ThisGame, this, null);
                    break;
                case "VOLLEY":
                    chr = new ChrVOLLEY((Game1)ThisGame, this, null);
                    break;
                case "BASKET":
                    chr = new ChrBASKET((Game1)ThisGame, this, null);
                    break;
            }

            if (chr != null)
            {
                chr.Nombre = nombre;
                chr.ParentCharacter = null;
                AgregarCharacter(chr);
            }
            return chr;
        }

        /// <summary>
        /// Same naming as the overload above, with the parent passed to the constructor and stored
        /// on the new ball.
        /// </summary>
        public override Character CrearCharacter(string Clase, Character parentCharacter)
        {
            Character chr = null;
            string nombre = Clase.Trim().ToUpper() + "_";
            int numero = 1;
            while (Characters.ContainsKey(nombre + numero))
            {
                numero++;
            }
            nombre = nombre + numero;

            switch (Clase.ToUpper().Trim())
            {
                case "SOCCER":
                    chr = new ChrSOCCER((Game1)ThisGame, this, parentCharacter);
                    break;
                case "VOLLEY":
                    chr = new ChrVOLLEY((Game1)ThisGame, this, parentCharacter);
                    break;
                case "BASKET":
                    chr = new ChrBASKET((Game1)ThisGame, this, parentCharacter);
                    break;
            }

            if (chr != null)
            {
                chr.Nombre = nombre;
                chr.ParentCharacter = parentCharacter;
                AgregarCharacter(chr);
            }
            return chr;
        }
    }
}
