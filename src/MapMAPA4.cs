/*
 * Runs a level in which one or two ball characters travel from the INICIO flag toward the FIN
 * flag. OnLoad picks which of the three ball characters built by the constructor take part, based
 * on each player's ball choice in Juego. It attaches AI controllers and calls NextAttempt to place
 * the balls. OnEachFrame then calls UpdateLevel every frame, which handles the pause, trial and
 * finish screens, the score, checkpoint markers and respawns. The fields _currentCheck and Markers
 * are shared by UpdateLevel and NextAttempt; a non-empty Markers list switches the music, HUD
 * hints and medal choice to their practice variants.
 */
using System;
using System.Linq;
using ProjectMercury;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using XnaAnimationCreator;

namespace XnaAnimationCreator
{
    /// <summary>
    /// All three ball characters exist for the whole life of the map object, and only the chosen
    /// ones are set Active for a session. _ball1 and _ball2 point at those same objects rather than
    /// at separate copies.
    /// </summary>
    public class MapMAPA4 : XNAMap    
    {
        // Loaded when the map is loaded for gameplay (after load)
        // Call base method at the end

        int OffScreenX = 500;
 
        /// <summary>
        /// Set to true only when both BP1 and BP2 hold a ball choice; it decides whether _ball2 is
        /// used at all.
        /// </summary>
        bool _2Player = false;

        /// <summary>
        /// Always the only ball in single player, even when it was chosen by player 2 because
        /// player 1 chose none.
        /// </summary>
        Character _ball1;
        /// <summary>
        /// Stays null outside two-player mode, so the checks shared by both modes test _ball2 !=
        /// null first.
        /// </summary>
        Character _ball2;

        /// <summary>
        /// These fields are filled in OnLoad by looking up the names SOCCER_1, VOLLEY_1 and
        /// BASKET_1 that the constructor gives these characters.
        /// </summary>
        Character _soc;
        Character _vol;
        Character _bas;

        Point[] _checks = new Point[300];
        /// <summary>
        /// Set to true only when a finish grants a medal that was not already held; it decides
        /// whether leaving the finish screen opens MEDALSROOM or MAINMENU.
        /// </summary>
        bool _medalUnlocked = false;
        /// <summary>
        /// A value of -1 means respawn at the INICIO flag; any other value is an index into
        /// Markers. The step buttons in UpdateLevel keep it within -1 to Markers.Count - 1.
        /// </summary>
        int _currentCheck = -1;
        /// <summary>
        /// Cached Juego.Get, which holds the ball choices, the cooperative flag, the scores and the
        /// attempt counter.
        /// </summary>
        XNAJuego _juego;
        
        /// <summary>
        /// The second constructor argument is the player slot (1 or 2) whose choice selected the
        /// ball, not the field's own number.
        /// </summary>
        ControlBallAi _c1;
        ControlBallAi _c2;
        
        PlayerIndex _onPlayer;

        /// <summary>
        /// Default labels, replaced in OnLoad by the gamertag of the signed-in gamer for each
        /// virtual pad when one exists.
        /// </summary>
        string _nameP1 = "P1";
        string _nameP2 = "P2";

        /// <summary>
        /// Set when trial mode has already placed five markers and another one is requested. While
        /// it is true, UpdateLevel shows the 5FLAGS screen and keeps the characters paused until B
        /// or Start is pressed.
        /// </summary>
        bool _showFlags = false;

        MapElement _e;

        /// <summary>
        /// Resets every per-session field, so nothing left from an earlier load of this map object
        /// carries over, then picks and places the balls. base.OnLoad is called last.
        /// </summary>
        public override void OnLoad()
        {
            GC.Collect();
            _currentCheck = -1;
            Markers.Clear();
            // The camera target is cleared here and set again by NextAttempt once the balls are
            // placed.
            ScrollManager.Character = null;
            _showFlags = false;
            _ball1 = null;
            _ball2 = null;
            PauseCharacters = false;

            // nivel2 is the track for runs without markers; UpdateLevel swaps it for practica as
            // soon as a marker exists.
            SoundManager.Instance.StopAll();
            SoundManager.Instance.Play("nivel2");

            if (Microsoft.Xna.Framework.GamerServices.Guide.IsTrialMode)
            {
                // Mostrar elemento: linea de trial
                Element("TRIALLINE").Visible = true;

            }
            else
            {
                // Ocultar elemento: linea de trial
                Element("TRIALLINE").Visible = false;
            }

            _juego = Juego.Get;

            // All three balls are deactivated first, so only the ones chosen below move or count
            // as alive.
            _soc = Char("SOCCER_1");
            _bas = Char("BASKET_1");
            _vol = Char("VOLLEY_1");


            _soc.Active = false;
            _bas.Active = false;
            _vol.Active = false;

            _juego.ResetScores();

            _medalUnlocked = false;
            _nameP1 = "P1";
            _nameP2 = "P2";
            Hud.MostrarAttempt = true;
            
            // Two-player mode needs both slots to hold a choice. For example, BP1 = Soccer and BP2
            // = Basket gives _ball1 = _soc and _ball2 = _bas. If both slots choose the same ball,
            // both fields refer to the same Character.
            if (_juego.BP1 != BallEnum.None && _juego.BP2 != BallEnum.None)
            {
                _2Player = true;
                // Two-player mode keeps zoom 1, while single player sets 1.3 on every frame in
                // UpdateLevel.
                Zoom = 1;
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

                _c1 = new ControlBallAi(_ball1, 1);
                _c2 = new ControlBallAi(_ball2, 2);
                _ball1.AI = _c1;
                _ball2.AI = _c2;

                // Both balls start on INICIO; NextAttempt sets the position again, using a
                // checkpoint if one is selected.
                _ball1.Position = Flag("INICIO").Position;
                _ball2.Position = Flag("INICIO").Position;
            }
            else
            {
                // Single player uses the one slot that chose a ball, and the controller gets that
                // slot number: 1 if player 1 chose, otherwise 2.
                _2Player = false;
                // is P1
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

                // The controller built in either branch above is attached here, once, for the
                // single ball.
                _ball1.AI = _c1;
                _ball1.Position = Flag("INICIO").Position;
            }


            // The second ball starts idle and grounded. It is released by the distance check in
            // UpdateLevel.
            if (_2Player)
            {
                _ball2.NombreSecuenciaActual = "QUIETO";
                _ball2.Floating = false;
            }

            // Gamertags are read through the pad-to-player mapping in XNAInput, so the names
            // follow the virtual pads and not fixed controller numbers.
            if (Gamer.SignedInGamers[XNAInput.PIndexOfVP1] != null)
            {
                _nameP1 = Gamer.SignedInGamers[XNAInput.PIndexOfVP1].Gamertag;
            }
            if (Gamer.SignedInGamers[XNAInput.PIndexOfVP2] != null)
            {
                _nameP2 = Gamer.SignedInGamers[XNAInput.PIndexOfVP2].Gamertag;
            }

            // Starts at 0 because the NextAttempt call below increments it, so the first run shows
            // as attempt 1.
            _juego.Attempt = 0;

            NextAttempt();

            
            
            base.OnLoad();
        }

        /// <summary>
        /// Respawns the balls at the selected checkpoint or at INICIO, points the camera at them
        /// and counts one attempt. It is called from OnLoad and from UpdateLevel when no ball is
        /// active, when one ball is lost in cooperative mode, or when Back leaves practice.
        /// </summary>
        void NextAttempt()
        {
            Hud.MostrarAttempt = true;

            // The nivel2 track restarts only for runs without markers; while markers exist,
            // UpdateLevel keeps practica playing instead.
            if (Markers.Count == 0)
            {
                SoundManager.Instance.StopAll();
                SoundManager.Instance.Play("nivel2");
            }

            // For example, with four markers and _currentCheck = 2, both balls respawn at
            // Markers[2].Punto; with _currentCheck = -1 they respawn at INICIO.
            Point newInit = Flag("INICIO").Position;
            if (_currentCheck > -1)
            {
                newInit = Markers[_currentCheck].Punto;
            }

            if (_2Player)
            {
                _ball1.Active = true;
                _ball2.Active = true;
                _ball2.Position = newInit;
                _ball1.Position = newInit;

                _ball2.GotoAnim("QUIETO", "START");
                
                // Zeroing ball 2's direction clears any motion left from the failed attempt, so it
                // waits at the respawn point until UpdateLevel releases it.
                _ball2.DireccionX = 0;
                _ball2.DireccionY = 0;
                _ball2.floating = false;

                _ball1.GotoAnim("GIRANDO", "START");

                _ball1.Floating = false;
                _ball2.Floating = false;
                
                // The camera tracks both balls in two-player mode.
                ScrollManager.Character = _ball1;
                ScrollManager.Character2 = _ball2;
            }
            else
            {
                _ball1.Active = true;
                _ball1.GotoAnim("GIRANDO", "START");
                _ball1.Position = newInit;
                _ball1.floating = false;
                
                ScrollManager.Character = _ball1;

                // In single player the view is also snapped vertically onto the ball, so a respawn
                // far from the last view does not scroll in from off-screen.
                ScrollManager.CenterInCharacterY();
            }

            // UpdateLevel copies this counter to the HUD on every frame.
            _juego.Attempt++;
        }

        /// <summary>
        /// Called on every frame by OnEachFrame. It handles the music, the score and leaving
        /// practice, then exactly one of three screens: the five-flag limit, the trial line, or
        /// finish and pause. After that it handles respawn, release and checkpoint input, then
        /// pauses or resumes the music. Branches that load another map return at once so that
        /// nothing else runs on that frame.
        /// </summary>
        public void UpdateLevel(GameTime gameTime)
        {
            // The IsPlaying check keeps practica from restarting on every frame while markers
            // exist.
            if (Markers.Count > 0 && !SoundManager.Instance.IsPlaying("practica"))
            {
                SoundManager.Instance.StopAll();
                SoundManager.Instance.Play("practica");
            }
            
            if (_ball1 == null && _ball2 == null)
                return;

            // The camera target is cleared and set again further down for each mode; on frames
            // that return early it stays null.
            ScrollManager.Character = null;

            // The score is the horizontal distance from the start flag. For example, a ball at X =
            // 1250 with INICIO at X = 250 scores 1000. Only ball 1 counts.
            Juego.Get.ScoreP1 = _ball1.Position.X - Flag("INICIO").Position.X;

            if (Markers.Count == 0)
            {
                Hud.MostrarLeavePractice = false;
            }
            else
            {
                Hud.MostrarLeavePractice = true;

                // Back clears every marker and respawns at INICIO. The PauseCharacters check stops
                // this from happening while a menu or the finish screen, which also read Back, is
                // showing.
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

            if (_showFlags)
            {
                PauseCharacters = true;
                Hud.SetSprite("5FLAGS");
                if (XNAInput.VP1.B || XNAInput.VP2.B)
                {
                    // If both pads press B on the same frame, player 1's pad becomes the buying
                    // player.
                    if (XNAInput.VP1.B)
                        Juego.Get.BuyingPlayer = XNAInput.PIndexOfVP1;
                    else
                        Juego.Get.BuyingPlayer = XNAInput.PIndexOfVP2;

                    Juego.Get.BuyGame = true;
                    Hud.Clear();
                    Juego.Get.LoadMap("MAINMENU");
                    return;
                }
                else if (XNAInput.VP1.Start || XNAInput.VP2.Start)
                {
                    Hud.Clear();
                    // The five markers stay in place, so the next marker request in trial mode
                    // shows this screen again.
                    _showFlags = false;
                    PauseCharacters = false;
                    return;
                }
            }
            else
            {
                bool trialLineReached = false;

                // check for trial flag
                if (Guide.IsTrialMode)
                {
                    // In trial mode, either ball at or past TRIALFLAG freezes play and shows the
                    // trial screen: B starts the purchase, and Y goes back to the main menu.
                    if (_ball1.PositionX >= Flag("TRIALFLAG").PositionX || (_ball2 != null && _ball2.PositionX >= Flag("TRIALFLAG").PositionX))
                    {
                        PauseCharacters = true;
                        Hud.SetSprite("REACHTRIALLINE");
                        if (XNAInput.VP1.B || XNAInput.VP2.B)
                        {
                            if (XNAInput.VP1.B)
                                Juego.Get.BuyingPlayer = XNAInput.PIndexOfVP1;
                            else
                                Juego.Get.BuyingPlayer = XNAInput.PIndexOfVP2;

                            Juego.Get.BuyGame = true;
                            Hud.Clear();
                            Juego.Get.LoadMap("MAINMENU");
                            return;
                        }
                        else if (XNAInput.VP1.Y || XNAInput.VP2.Y)
                        {
                            Hud.Clear();
                            Juego.Get.LoadMap("MAINMENU");
                            return;
                        }

                        // This stays true on every frame while a ball is past the line, which
                        // skips the finish and pause handling until the player picks B or Y.
                        trialLineReached = true;
                    }

                }

                if (!trialLineReached)
                {
                    // Either ball reaching FIN freezes both balls, which also blocks the Back
                    // reset above.
                    if (_ball1.PositionX >= Flag("FIN").PositionX || (_ball2 != null && _ball2.PositionX >= Flag("FIN").PositionX))
                    {
                        PauseCharacters = true;
                    }

                    if (_ball1.PositionX >= Flag("FIN").PositionX || (_ball2 != null && _ball2.PositionX >= Flag("FIN").PositionX))
                    {
                        // Runs with markers award the practice medals, chosen by player count (S1
                        // or S2). Runs without markers award G2 only if both balls are active at
                        // that moment, and G1 otherwise, which includes a two-player run with one
                        // ball lost. These lines run on every frame at the finish, but
                        // _medalUnlocked is only set when the medal was not already held.
                        if (Markers.Count > 0)
                        {
                            Hud.SetSprite("FINISH_MEDIUM_PRACTICE");
                            if (!_2Player)
                            {
                                if (!Medals.Medal2S1)
                                    _medalUnlocked = true;

                                Medals.Medal2S1 = true;
                            }
                            else
                            {
                                if (!Medals.Medal2S2)
                                    _medalUnlocked = true;

                                Medals.Medal2S2 = true;
                            }
                        }
                        else
                        {
                            Hud.SetSprite("FINISH_MEDIUM");
                            if (_ball1.Active && _ball2 != null && _ball2.Active)
                            {
                                if (!Medals.Medal2G2)
                                    _medalUnlocked = true;

                                Medals.Medal2G2 = true;
                            }
                            else
                            {
                                if (!Medals.Medal2G1)
                                    _medalUnlocked = true;

                                Medals.Medal2G1 = true;
                            }
                        }
                        // Any face, Start or Back button on either pad leaves the finish screen.
                        if (XNAInput.VP1.A || XNAInput.VP1.B || XNAInput.VP1.Y || XNAInput.VP1.X || XNAInput.VP1.Start || XNAInput.VP1.Back ||
                            XNAInput.VP2.A || XNAInput.VP2.B || XNAInput.VP2.Y || XNAInput.VP2.X || XNAInput.VP2.Start || XNAInput.VP2.Back)
                        {
                            Hud.Clear();
                            PauseCharacters = false;
                            Markers.Clear();
                            // The medals are saved before the map changes, so the flags set above
                            // are kept.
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
                        // Start toggles the pause menu. An open Guide always takes the else
                        // branch, so it pauses the game and can never unpause it. For example,
                        // pressing Start while paused with no Guide open clears the HUD and
                        // resumes play.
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

                        // While paused in trial mode, B starts the purchase and Y quits to the
                        // main menu. In the full version, B quits to the main menu, and the rest
                        // of the frame still runs after LoadMap because there is no return.
                        if (PauseCharacters)
                        {
                            if (Guide.IsTrialMode)
                            {
                                if (XNAInput.VP1.B || XNAInput.VP2.B)
                                {
                                    if (XNAInput.VP1.B)
                                        Juego.Get.BuyingPlayer = XNAInput.PIndexOfVP1;
                                    else
                                        Juego.Get.BuyingPlayer = XNAInput.PIndexOfVP2;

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
                            else if (XNAInput.VP1.B || XNAInput.VP2.B)
                            {
                                Hud.Clear();
                                Markers.Clear();
                                PauseCharacters = false;
                                Juego.Get.LoadMap("MAINMENU");
                            }
                        }
                    }
                }
            }

             Hud.Attempt = Juego.Get.Attempt;

            // A null _ball2 counts as inactive, so single player respawns as soon as ball 1 is
            // inactive, and two-player respawns only once both are.
            if (!_ball1.Active && (_ball2 == null || !_ball2.Active))
            {
                NextAttempt();
            }
            else
            {
                // Releases the waiting second ball once ball 1 is more than 300 units ahead. For
                // example, ball 1 at X = 900 and ball 2 at X = 550 gives 350, so ball 2 switches
                // to GIRANDO.
                if (_ball1.Active && _ball2 != null && _ball2.Active && _ball2.NombreSecuenciaActual == "QUIETO" && _ball1.Position.X - _ball2.Position.X > 300)
                {
                    _ball2.NombreSecuenciaActual = "GIRANDO";
                }

                if (!_2Player)
                {
                    ScrollManager.Character = _ball1;
                    Zoom = 1.3d;

                    // The attack key drops a marker at the ball's position with its direction cut
                    // to whole numbers, and that marker becomes the current checkpoint. In trial
                    // mode, a sixth marker is refused and the flags screen opens instead; that
                    // screen sets the pause on the next frame.
                    if (_ball1.KeyAttack)
                    {
                        if (Guide.IsTrialMode && Markers.Count == 5)
                        {
                            _showFlags = true;
                        }
                        else
                        {
                            Markers.Add(new Marker(_ball1.Position,
                                new Point((int)_ball1.DireccionX, (int)_ball1.DireccionY)));
                            _currentCheck = Markers.Count - 1;
                        }
                    }

                    // Steps the selected checkpoint back, down to -1 (INICIO). For example, 0 goes
                    // to -1, and -1 stays at -1.
                    if (_ball1.KeyButton1)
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

                    // Steps the selected checkpoint forward, up to the last marker. With no
                    // markers the cap is -1, so the selection stays on INICIO.
                    if (_ball1.KeyButton2)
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
                    // In cooperative mode, losing either ball respawns both. Outside cooperative
                    // mode, two-player play only respawns when both are gone, and has no marker
                    // input.
                    if (_juego.ModoCooperativo)
                    {
                        if (!_ball1.Active || !_ball2.Active)
                        {
                            NextAttempt();
                        }
                    }

                    if (_juego.ModoCooperativo)
                    {
                        // Either ball can drop a marker. If both do on the same frame, two markers
                        // are added and ball 2's becomes current. Either ball's step keys move the
                        // shared selection.
                        if (_ball1.KeyAttack)
                        {
                            if (Guide.IsTrialMode && Markers.Count == 5)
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
                        if (_ball1.KeyButton1 || _ball2.KeyButton1)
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
                        if (_ball1.KeyButton2 || _ball2.KeyButton2)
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

                        if (_ball2.KeyAttack)
                        {
                            if (Guide.IsTrialMode && Markers.Count == 5)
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

            // The nivel2 track follows the pause state only in runs without markers; practica is
            // left alone.
            if (Markers.Count == 0)
            {
                if (PauseCharacters)
                {
                    SoundManager.Instance.Pause("nivel2");
                }
                else
                {
                    SoundManager.Instance.Resume("nivel2");
                }
            }
        }

        /// <summary>
        /// Sets XnaGeneral.Edge from where the BOTTOM flag falls on screen. The point used lies 15
        /// units below the flag (+70 then -55) and 40 units to its left. It is converted to screen
        /// coordinates with the current center, scroll and zoom, and its Y is divided by the
        /// display height. While paused, the value is fixed at 1.
        /// </summary>
        public override void BeforeDrawMap(SpriteBatch spriteBatch)
        {
            if (!PauseCharacters)
            {
                Point p = Flag("BOTTOM").Position;
                p.Y += 70;

                XnaGeneral.Edge = XNAMap.ConvertirCoordenadasVirtualesAReales(new Point(p.X - 40, p.Y - 55), ScreenCenter, Scroll, Zoom).Y / XnaDisplay.Height;
            }
            else
            {
                XnaGeneral.Edge = 1f;
            }
        }

        /// <summary>
        /// Loads the map file and creates the three balls at fixed positions, using the names that
        /// OnLoad looks up. The physics mode set here is replaced by OnStartMap.
        /// </summary>
        public MapMAPA4(Game game) : base(game,"Imagenes\\")
        {
            // Load Map
            OpenMap(@"Maps\MAPA4.galveviaMap");
            ModoDeFisica = ModoDeFisicaEnum.Scum;

            Character c = CrearCharacter("SOCCER", "SOCCER_1");
            c.PositionX = 10;
            c.PositionY = 312;
            c.HeightPos = MapaFlag.EnumHeightPos.Low;
            c = CrearCharacter("BASKET", "BASKET_1");
            c.PositionX = 14;
            c.PositionY = 311;
            c.HeightPos = MapaFlag.EnumHeightPos.Low;

            c = CrearCharacter("VOLLEY", "VOLLEY_1");
            c.PositionX = 10;
            c.PositionY = 311;
            c.HeightPos = MapaFlag.EnumHeightPos.Low;
        }

        /// <summary>
        /// No single main character is reported; UpdateLevel sets the camera targets itself.
        /// </summary>
        public override Character GetCharacterPrincipal()
        {
            return null;
        }

        /// <summary>
        /// MarkerSpriteName selects the sprite used to draw each entry of Markers.
        /// </summary>
        public override void OnStartMap()
        {
            ModoDeFisica = ModoDeFisicaEnum.PlataformerSinMotorTileGrid;
            MarkerSpriteName = "FLAG";
        }

        /// <summary>
        /// Only the local copy of the message is normalized; no message changes any state.
        /// </summary>
        public override void OnMessage(object sender, string msg, double[] numParams, string[] strParams)
        {
            msg = msg.ToUpper().Trim();
        }

        /// <summary>
        /// The whole per-frame level logic lives in UpdateLevel.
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

        /// <summary>
        /// Every flag name returns without doing anything, and unlisted names fall through to the
        /// same result. Reaching FIN or TRIALFLAG is detected from positions in UpdateLevel, not
        /// through collisions.
        /// </summary>
        public override void FlagCollision(MapaFlag flag, Character Chr)
        {
            string flagName = flag.FlagName.Trim().ToUpper();
            if (flagName == "INICIO")
                return;
            if (flagName == "BOTTOM")
                return;
            if (flagName == "FIN")
                return;
            if (flagName == "INICIOX")
                return;
            if (flagName == "TRIALFLAG")
                return;
        }

        /// <summary>
        /// As in FlagCollision, talking at any flag has no effect.
        /// </summary>
        public override void FlagOnTalk(MapaFlag flag, Character Chr, int time)
        {
            string flagName = flag.FlagName.Trim().ToUpper();
            if (flagName == "INICIO")
                return;
            if (flagName == "BOTTOM")
                return;
            if (flagName == "FIN")
                return;
            if (flagName == "INICIOX")
                return;
            if (flagName == "TRIALFLAG")
                return;
        }

        /// <summary>
        /// Acting on any flag has no effect.
        /// </summary>
        public override void FlagOnAction(MapaFlag flag, Character Chr, int time)
        {
            string flagName = flag.FlagName.Trim().ToUpper();
            if (flagName == "INICIO")
                return;
            if (flagName == "BOTTOM")
                return;
            if (flagName == "FIN")
                return;
            if (flagName == "INICIOX")
                return;
            if (flagName == "TRIALFLAG")
                return;
        }

        /// <summary>
        /// Using an item on any flag has no effect.
        /// </summary>
        public override void FlagOnUseItem(MapaFlag flag, Character Chr, InventoryItem item, int time)
        {
            string flagName = flag.FlagName.Trim().ToUpper();
            if (flagName == "INICIO")
                return;
            if (flagName == "BOTTOM")
                return;
            if (flagName == "FIN")
                return;
            if (flagName == "INICIOX")
                return;
            if (flagName == "TRIALFLAG")
                return;
        }

        /// <summary>
        /// Looking at any flag has no effect.
        /// </summary>
        public override void FlagOnLook(MapaFlag flag, Character Chr, int time)
        {
            string flagName = flag.FlagName.Trim().ToUpper();
            if (flagName == "INICIO")
                return;
            if (flagName == "BOTTOM")
                return;
            if (flagName == "FIN")
                return;
            if (flagName == "INICIOX")
                return;
            if (flagName == "TRIALFLAG")
                return;
        }

        /// <summary>
        /// Element talk, action, look and item events have no effect for TRIALLINE or any other
        /// element.
        /// </summary>
        public override void ElementOnTalk(MapElement ele, Character Chr, int time)
        {
            if (ele.Nombre == "TRIALLINE")
                return;
        }

        public override void ElementOnAction(MapElement ele, Character Chr, int time)
        {
            if (ele.Nombre == "TRIALLINE")
                return;
        }

        public override void ElementOnLook(MapElement ele, Character Chr, int time)
        {
            if (ele.Nombre == "TRIALLINE")
                return;
        }

        public override void ElementOnUseItem(MapElement ele, Character Chr, InventoryItem item, int time)
        {
            if (ele.Nombre == "TRIALLINE")
                return;
        }

        /// <summary>
        /// Talk, action, use and look events on the three balls, or on any other character, have no
        /// effect.
        /// </summary>
        public override void CharacterOnTalk(Character me, Character Chr, int time)
        {
            if (me.Nombre == "SOCCER_1")
                return;
            if (me.Nombre == "BASKET_1")
                return;
            if (me.Nombre == "VOLLEY_1")
                return;
        }

        public override void CharacterOnAction(Character me, Character Chr, int time)
        {
            if (me.Nombre == "SOCCER_1")
                return;
            if (me.Nombre == "BASKET_1")
                return;
            if (me.Nombre == "VOLLEY_1")
                return;
        }

        public override void CharacterOnUseItem(Character me, Character Chr, InventoryItem item, int time)
        {
            if (me.Nombre == "SOCCER_1")
                return;
            if (me.Nombre == "BASKET_1")
                return;
            if (me.Nombre == "VOLLEY_1")
                return;
        }

        public override void CharacterOnLook(Character me, Character Chr, int time)
        {
            if (me.Nombre == "SOCCER_1")
                return;
            if (me.Nombre == "BASKET_1")
                return;
            if (me.Nombre == "VOLLEY_1")
                return;
        }

        /// <summary>
        /// The class name is matched after trimming and uppercasing, and the name is stored
        /// uppercase. An unknown class returns null and registers nothing. The constructor relies
        /// on this overload to create SOCCER_1, BASKET_1 and VOLLEY_1.
        /// </summary>
        public override Character CrearCharacter(string Clase, string Nombre)
        {

            Character chr = null;
            Nombre = Nombre.Trim().ToUpper();
            Character parentCharacter = null;

            switch (Clase.ToUpper().Trim())
            {
                case "$%^#":
                    break;
                case "SOCCER":
                    chr = new XnaAnimationCreator.ChrSOCCER((Game1)ThisGame, this, parentCharacter);
                    if (chr != null) chr.Nombre = Nombre;
                    break;
                case "VOLLEY":
                    chr = new XnaAnimationCreator.ChrVOLLEY((Game1)ThisGame, this, parentCharacter);
                    if (chr != null) chr.Nombre = Nombre;
                    break;
                case "BASKET":
                    chr = new XnaAnimationCreator.ChrBASKET((Game1)ThisGame, this, parentCharacter);
                    if (chr != null) chr.Nombre = Nombre;
                    break;

            }
            if (chr != null)
            {
                chr.ParentCharacter = null;
                AgregarCharacter(chr);
            }
            return chr;
        }


        /// <summary>
        /// Same as the overload above, except that the given parent is passed to the constructor
        /// and stored as ParentCharacter.
        /// </summary>
        public override Character CrearCharacter(string Clase, string Nombre, Character parentCharacter)
        {

            Character chr = null;
            Nombre = Nombre.Trim().ToUpper();
            switch (Clase.ToUpper().Trim())
            {
                case "$%^#":
                    break;
                case "SOCCER":
                    chr = new XnaAnimationCreator.ChrSOCCER((Game1)ThisGame, this, parentCharacter);
                    if (chr != null) chr.Nombre = Nombre;
                    break;
                case "VOLLEY":
                    chr = new XnaAnimationCreator.ChrVOLLEY((Game1)ThisGame, this, parentCharacter);
                    if (chr != null) chr.Nombre = Nombre;
                    break;
                case "BASKET":
                    chr = new XnaAnimationCreator.ChrBASKET((Game1)ThisGame, this, parentCharacter);
                    if (chr != null) chr.Nombre = Nombre;
                    break;
            }
            if (chr != null)
            {
                chr.ParentCharacter = parentCharacter;
                AgregarCharacter(chr);
            }
            return chr;
        }


        /// <summary>
        /// Builds a unique name from the class and the first free number. For example, "soccer"
        /// with SOCCER_1 and SOCCER_2 already registered gives SOCCER_3. The name is worked out
        /// even when the class is unknown and null is returned.
        /// </summary>
        public override Character CrearCharacter(string Clase)
        {

            Character chr = null;
            string nombre = Clase.Trim().ToUpper() + "_";
            int i = 1;
            Character parentCharacter = null;
            while (Characters.ContainsKey(nombre + i.ToString()))
            {
                i++;
            }
            nombre = nombre + i.ToString();

            switch (Clase.ToUpper().Trim())
            {
                case "$%^#":
                    break;
                case "SOCCER":
                    chr = new XnaAnimationCreator.ChrSOCCER((Game1)ThisGame, this, parentCharacter);
                    if (chr != null) chr.Nombre = nombre;
                    break;
                case "VOLLEY":
                    chr = new XnaAnimationCreator.ChrVOLLEY((Game1)ThisGame, this, parentCharacter);
                    if (chr != null) chr.Nombre = nombre;
                    break;
                case "BASKET":
                    chr = new XnaAnimationCreator.ChrBASKET((Game1)ThisGame, this, parentCharacter);
                    if (chr != null) chr.Nombre = nombre;
                    break;

            }
            if (chr != null)
            {
                chr.ParentCharacter = null;
                AgregarCharacter(chr);
            }
            return chr;
        }


        /// <summary>
        /// Same auto-naming as the overload above, but the created character keeps the given
        /// parent.
        /// </summary>
        public override Character CrearCharacter(string Clase, Character parentCharacter)
        {

            Character chr = null;
            string nombre = Clase.Trim().ToUpper() + "_";
            int i = 1;
            while (Characters.ContainsKey(nombre + i.ToString()))
            {
                i++;
            }
            nombre = nombre + i.ToString();

            switch (Clase.ToUpper().Trim())
            {
                case "$%^#":
                    break;
                case "SOCCER":
                    chr = new XnaAnimationCreator.ChrSOCCER((Game1)ThisGame, this, parentCharacter);
                    if (chr != null) chr.Nombre = nombre;
                    break;
                case "VOLLEY":
                    chr = new XnaAnimationCreator.ChrVOLLEY((Game1)ThisGame, this, parentCharacter);
                    if (chr != null) chr.Nombre = nombre;
                    break;
                case "BASKET":
                    chr = new XnaAnimationCreator.ChrBASKET((Game1)ThisGame, this, parentCharacter);
                    if (chr != null) chr.Nombre = nombre;
                    break;
            }
            if (chr != null)
            {
                chr.ParentCharacter = parentCharacter;
                AgregarCharacter(chr);
            }
            return chr;
        }
    }
}
