/*
 * Runs a level in which one or two ball characters roll from the INICIO flag toward the FIN flag.
 * The constructor builds the map and its three ball characters. OnLoad picks which balls take part
 * from the players' choices in XNAJuego, and NextAttempt puts them back at a spawn point for each
 * attempt. The spawn is the INICIO flag, or the practice marker that _currentCheck selects.
 * OnEachFrame hands every frame to UpdateLevel, which handles the pause and trial menus, practice
 * markers, finishing and medals, and respawns. BeforeDrawMap computes XnaGeneral.Edge, which
 * Game1.Draw passes to its reflect effect.
 */
#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using XnaAnimationCreator;
using ProjectMercury;
using ProjectMercury.Emitters;
#endregion
namespace XnaAnimationCreator
{
    public class MapLONGRUN : XNAMap
    {
        /// <summary>
        /// True only when both BP1 and BP2 name a ball. It selects the two-ball logic in
        /// NextAttempt, the finish medals and the marker controls.
        /// </summary>
        bool _2Player;
        /// <summary>
        /// In one-player mode this holds the lone ball, even when that ball was chosen through BP2.
        /// </summary>
        Character _ball1;
        Character _ball2;
        Character _soc;
        Character _vol;
        Character _bas;
        int OffScreenX = 500;
        

        /// <summary>
        /// Set when finishing turns on a medal flag that was still off. On leaving the finish
        /// screen it picks MEDALSROOM instead of MAINMENU.
        /// </summary>
        bool _medalUnlocked;



        XNAJuego _juego;
        ControlBallAi _c1;
        ControlBallAi _c2;

        PlayerIndex _onPlayer;

        Point[] _checks = new Point[300];

        /// <summary>
        /// Index into Markers of the spawn point that NextAttempt uses. -1 means the INICIO flag,
        /// so the valid range is -1 to Markers.Count - 1.
        /// </summary>
        int _currentCheck = -1;

        string _nameP1 = "P1";
        string _nameP2 = "P2";
        /// <summary>
        /// Raised in trial mode when a player tries to place a sixth marker. While set, UpdateLevel
        /// keeps the game paused and shows the 5FLAGS purchase prompt.
        /// </summary>
        bool _showFlags = false;

        MapElement _e;

        /// <summary>
        /// Resets all per-run state, because the same map object can be loaded again after a return
        /// to the menu.
        /// </summary>
        public override void OnLoad()
        {
            GC.Collect();
            _currentCheck = -1;
            Markers.Clear();


            // Clearing both ball fields and the scroll target stops a previous run's characters
            // from being followed before the new selection is made.
            ScrollManager.Character = null;
            _showFlags = false;
            _ball1 = null;
            _ball2 = null;
            PauseCharacters = false;

            SoundManager.Instance.StopAll();
            SoundManager.Instance.Play("nivel2");

            

            // The TRIALLINE element is shown only in trial mode.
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
            // All three balls start inactive, so only the ones chosen below take part or get drawn
            // as active.
            _soc.Active = false;
            _bas.Active = false;
            _vol.Active = false;

            _juego.ResetScores();
            _medalUnlocked = false;

            _nameP1 = "P1";
            _nameP2 = "P2";

            Hud.MostrarAttempt = true;

            // Two-player mode needs a ball for both players; any other case falls through to the
            // single-ball branch.
            if (_juego.BP1 != BallEnum.None && _juego.BP2 != BallEnum.None)
            {
                _2Player = true;

                this.Zoom = 1.0f;
                this.PauseCharacters = false;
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
                // The second argument is 1 for the ball picked through BP1 and 2 for the one
                // picked through BP2. The single-ball branch keeps that pairing.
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


                // When BP1 is None, the lone ball comes from BP2's choice but is still stored in
                // _ball1, so the rest of the level only has to handle _ball1.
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
            if (_2Player)
            {
                // Ball 2 begins standing still. UpdateLevel sets it rolling only once ball 1 is
                // more than 300 units ahead.
                _ball2.NombreSecuenciaActual = "QUIETO";

                _ball2.Floating = false;
            }

            // Replaces the default P1/P2 names with the gamertag of whoever is signed in on each
            // virtual player's index.
            if (Gamer.SignedInGamers[XNAInput.PIndexOfVP1] != null)
            {
                _nameP1 = Gamer.SignedInGamers[XNAInput.PIndexOfVP1].Gamertag;

            }

            if (Gamer.SignedInGamers[XNAInput.PIndexOfVP2] != null)
            {
                _nameP2 = Gamer.SignedInGamers[XNAInput.PIndexOfVP2].Gamertag;

            }

            // Attempt is zeroed first because NextAttempt increments it, so the first run shows
            // attempt 1.
            _juego.Attempt = 0;
            this.NextAttempt();
            base.OnLoad();
        }
        /// <summary>
        /// Places the active balls at the current spawn point and restarts their animations, then
        /// counts one more attempt. It is called from OnLoad, when every ball is inactive, when a
        /// cooperative ball falls, and on leaving practice.
        /// </summary>
        private void NextAttempt()
        {


            Hud.MostrarAttempt = true;
            // The base level music plays only when no practice markers are set. While markers
            // exist, UpdateLevel plays the "practica" track instead.
            if (Markers.Count == 0)
            {
                SoundManager.Instance.StopAll();
                SoundManager.Instance.Play("nivel2");
            }

            // The spawn defaults to INICIO. A selected marker overrides it, so practice runs
            // resume from a placed flag.
            Point pos = Flag("INICIO").Position;

            if (_currentCheck > -1)
            {

                pos = Markers[_currentCheck].Punto;
            }

            // Ball 1 starts rolling (GIRANDO) while ball 2 is held still (QUIETO) with zero
            // direction. That gives ball 1 the lead that UpdateLevel waits for before releasing
            // ball 2.
            if (_2Player)
            {
                _ball1.Active = true;
                _ball2.Active = true;
                _ball2.Position = pos;
                _ball1.Position = pos;
                _ball2.GotoAnim("QUIETO", "START");

                _ball2.DireccionX = 0;
                _ball2.DireccionY = 0;
                _ball2.floating = false;
                _ball1.GotoAnim("GIRANDO", "START");

                _ball1.Floating = false;
                _ball2.Floating = false;
                // Both balls become scroll targets, so the camera can keep both in view.
                ScrollManager.Character = _ball1;
                ScrollManager.Character2 = _ball2;
            }
            else
            {
                _ball1.Active = true;
                _ball1.GotoAnim("GIRANDO", "START");
                _ball1.Position = pos;
                _ball1.floating = false;
                ScrollManager.Character = _ball1;
                // With one ball, the camera is recentred on it vertically, since the respawn can
                // be far from the last view.
                ScrollManager.CenterInCharacterY();
            }

            _juego.Attempt++;

        }

        /// <summary>
        /// Runs once a frame. It handles practice music, then exactly one of three states (the
        /// trial purchase prompt, the finish, or normal play with its pause menu). After that come
        /// respawns and marker controls, and finally pausing or resuming the level music.
        /// </summary>
        public void UpdateLevel(GameTime gameTime)
        {
            // While any marker exists, the practice track replaces the level track. It is
            // restarted only if it is not already playing, so it does not restart every frame.
            if (Markers.Count > 0)
            {
                if (!SoundManager.Instance.IsPlaying("practica"))
                {
                    SoundManager.Instance.StopAll();
                    SoundManager.Instance.Play("practica");
                }
            }


            // Returns before any ball is read, which covers frames when no ball has been assigned.
            if (_ball1 == null && _ball2 == null)
            {
                return;
            }

            // The scroll target is cleared here and assigned again further down in the same frame.
            // A frame that returns early from a menu is left with no scroll target.
            ScrollManager.Character = null;
            // The score is the horizontal distance ball 1 has travelled from the start. For
            // example, ball 1 at X 1500 with INICIO at 200 gives a score of 1300.
            Juego.Get.ScoreP1 = _ball1.Position.X - Flag("INICIO").Position.X;

            if (Markers.Count == 0)
            {
                Hud.MostrarLeavePractice = false;
            }
            else
            {
                Hud.MostrarLeavePractice = true;
                // Back ends practice. It clears every marker, resets the spawn to INICIO and
                // restarts at once. It is ignored while paused, so Back in a menu does not wipe
                // the markers.
                if (XNAInput.VP1.Back || XNAInput.VP2.Back)
                {
                    if (!PauseCharacters)
                    {
                        Markers.Clear();
                        _currentCheck = -1;
                        this.NextAttempt();
                    }                    
                }
            }

            // The purchase prompt keeps the game paused. B records which player's index pressed it
            // (VP1 wins if both did) and returns to the main menu with BuyGame set. Start
            // dismisses the prompt.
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
            else if (_ball1.PositionX >= Flag("FIN").PositionX ||
                (_ball2 != null && _ball2.PositionX >= Flag("FIN").PositionX))
            {
                // Reaching FIN pauses the balls. Every following frame stays in this branch until
                // a button is pressed, and the medal flags are set again each of those frames.
                PauseCharacters = true;
                // A finish with markers placed counts as practice and earns the practice medals. A
                // finish without markers earns the others.
                if (Markers.Count > 0)
                {
                    Hud.SetSprite("FINISH_MEDIUM_PRACTICE");

                    if (!_2Player)
                    {
                        if (!Medals.Medal3S1)
                        {
                            _medalUnlocked = true;
                            
                        }
                        Medals.Medal3S1 = true;
                    }
                    else
                    {
                        if (!Medals.Medal3S2)
                        {
                            _medalUnlocked = true;
                        }
                        Medals.Medal3S2 = true;
                    }
                }
                else
                {
                    Hud.SetSprite("FINISH_MEDIUM");

                    // Without markers, the one-ball medal applies if only one ball exists or
                    // either ball is inactive at the finish. The two-ball medal needs both balls
                    // active.
                    if (_ball1.Active == false || _ball2 == null || _ball2.Active == false)
                    {
                        if (!Medals.Medal3G1)
                        {
                            _medalUnlocked = true;
                        }
                        Medals.Medal3G1 = true;
                    }
                    else
                    {
                        if (!Medals.Medal3G2)
                        {
                            _medalUnlocked = true;
                        }
                        Medals.Medal3G2 = true;
                    }
                }
                // Any face, Start or Back button on either virtual pad leaves the finish screen.
                // It clears the markers and saves the medals before loading the next map.
                if (XNAInput.VP1.A || XNAInput.VP1.B || XNAInput.VP1.Y || XNAInput.VP1.X || XNAInput.VP1.Start || XNAInput.VP1.Back ||
                   XNAInput.VP2.A || XNAInput.VP2.B || XNAInput.VP2.Y || XNAInput.VP2.X || XNAInput.VP2.Start || XNAInput.VP2.Back)
                {
                    Hud.Clear();
                    PauseCharacters = false;
                    this.Markers.Clear();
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
                // Start toggles the pause menu. When the guide overlay is visible the else path
                // always runs, which forces a pause instead of toggling.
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

                        // Trial mode shows a menu variant with a purchase option, which the block
                        // below handles.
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

                if (PauseCharacters)
                {
                    if (Guide.IsTrialMode)
                    {
                        // In the trial menu, B starts a purchase for the pressing player and Y
                        // quits to the main menu. Both return at once so no more of this frame
                        // runs on the old map.
                        if ((XNAInput.VP1.B) || (XNAInput.VP2.B))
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
                        else if ((XNAInput.VP1.Y) || (XNAInput.VP2.Y))
                        {
                            Hud.Clear();
                            this.Markers.Clear();
                            this.PauseCharacters = false;
                            Juego.Get.LoadMap("MAINMENU");
                            return;
                        }

                    }
                    else if ((XNAInput.VP1.B) || (XNAInput.VP2.B))
                    {
                        Hud.Clear();
                        this.Markers.Clear();
                        this.PauseCharacters = false;
                        Juego.Get.LoadMap("MAINMENU");
                    }
                    
                }
            }
            Hud.Attempt = Juego.Get.Attempt;
            // When every ball in play is inactive, a new attempt starts from the current spawn
            // point. With one ball, _ball2 is null and only ball 1 counts.
            if (_ball1.Active == false && (_ball2 == null || _ball2.Active == false))
            {
                this.NextAttempt();
            }
            else
            {

                // For example, with ball 1 at X 900 and ball 2 at X 550 the gap is 350, so ball 2
                // switches from QUIETO to GIRANDO. Both balls must be active.
                if (_ball1.Active == true && _ball2 != null && _ball2.Active == true && _ball2.NombreSecuenciaActual == "QUIETO" && _ball1.Position.X - _ball2.Position.X > 300)
                {
                    _ball2.NombreSecuenciaActual = "GIRANDO";

                }



                if (!_2Player)
                {
                    ScrollManager.Character = _ball1;
                    // The single-ball view uses a 1.3 zoom, set again every frame. Two-player mode
                    // keeps the 1.0 set in OnLoad.
                    this.Zoom = 1.3;
                    // Attack drops a marker at the ball's position, holding its direction, and
                    // selects it as the spawn. In trial mode a sixth marker is refused and the
                    // purchase prompt is raised instead.
                    if (_ball1.KeyAttack)
                    {
                        if (Guide.IsTrialMode && Markers.Count == 5)
                        {
                            _showFlags = true;
                        }
                        else
                        {
                            Markers.Add(new Marker(_ball1.Position, new Point((int)_ball1.DireccionX, (int)_ball1.DireccionY)));

                            _currentCheck = Markers.Count - 1;
                        }
                    }
                    // Button 1 steps the spawn back one marker, down to -1 (INICIO). For example,
                    // with 3 markers and _currentCheck at 2, three presses give 1, 0, then -1, and
                    // further presses keep -1.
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
                    // Button 2 steps forward and clamps at the last marker. With no markers,
                    // Markers.Count - 1 is -1, so the spawn stays at INICIO.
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
                    // In cooperative mode one fallen ball restarts both. Outside it, the check
                    // above waits until both balls are inactive.
                    if (_juego.ModoCooperativo)
                    {
                        if (_ball1.Active == false || _ball2.Active == false)
                        {
                            this.NextAttempt();
                        }


                    }



                    // Marker placement and selection apply only in cooperative two-player mode.
                    // Either ball can drop a marker, and either can step the selection.
                    if (_juego.ModoCooperativo)
                    {
                        if (_ball1.KeyAttack)
                        {
                            if (Guide.IsTrialMode && Markers.Count == 5)
                            {
                                _showFlags = true;
                                 this.PauseCharacters = true;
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
                                this.PauseCharacters = true;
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

            // The level track is paused or resumed only when there are no markers, since the
            // practice track is playing otherwise.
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
        /// XnaGeneral.Edge becomes the on-screen height of a point near the BOTTOM flag, as a
        /// fraction of the display height. For example, a converted Y of 540 on a 720-pixel display
        /// gives 0.75.
        /// </summary>
        public override void BeforeDrawMap(SpriteBatch spriteBatch)
        {
            if (!PauseCharacters)
            {
                Point p = Flag("BOTTOM").Position;

                // The +70 here and the -55 below move the point a net 15 units below the flag and
                // 40 units to its left before the conversion to screen coordinates.
                p.Y += 70;
                
                XnaGeneral.Edge = ConvertirCoordenadasVirtualesAReales(new Point(p.X-40, p.Y-55), 
                    this.ScreenCenter,this.Scroll,this.Zoom).Y / XnaDisplay.Height;


            }
            else
            {
                // While paused, Edge is held at 1, the full display height, instead of following
                // the flag.
                XnaGeneral.Edge = 1;
            }





        }




        /// <summary>
        /// Loads the map file and creates the soccer, basket and volley balls at fixed positions
        /// left of the origin. OnLoad later moves the chosen balls to INICIO. OnStartMap assigns a
        /// different physics mode from the one set here.
        /// </summary>
        public MapLONGRUN(Microsoft.Xna.Framework.Game game)
            : base(game, @"Imagenes\")
        {

            this.OpenMap("Maps\\LONGRUN.galveviaMap");

            this.ModoDeFisica = XNAMap.ModoDeFisicaEnum.Scum;

            Character c = null;
            c = this.CrearCharacter("SOCCER", "SOCCER_1");
            c.PositionX = -402;
            c.PositionY = 121;
            c.HeightPos = MapaFlag.EnumHeightPos.Low;


             c = this.CrearCharacter("BASKET", "BASKET_1");
             c.PositionX = -399;
             c.PositionY = 121;
             c.HeightPos = MapaFlag.EnumHeightPos.Low;

             c = this.CrearCharacter("VOLLEY", "VOLLEY_1");
             c.PositionX = -399;
             c.PositionY = 122;            
             c.HeightPos = MapaFlag.EnumHeightPos.Low;
                
        }

        /// <summary>
        /// Always returns SOCCER_1, whichever balls the players chose.
        /// </summary>
        public override Character GetCharacterPrincipal()
        {
            return this.Characters["SOCCER_1"];
        }

        public override void OnStartMap()
        {
            this.ModoDeFisica = XNAMap.ModoDeFisicaEnum.PlataformerSinMotorTileGrid;
            this.MarkerSpriteName = "FLAG";
        }



        public override void OnMessage(object sender, string msg, double[] numParams, string[] strParams)
        {
            msg = msg.ToUpper().Trim();
        }

        /// <summary>
        /// The only link from the map's per-frame callback to the level logic.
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
            string name = flag.FlagName.Trim().ToUpper();
            if (name == "INICIO")
            {
            }
            if (name == "BOTTOM")
            {
            }
            if (name == "FIN")
            {
            }

            if (name == "INICIOX")
            {
            }

            if (name == "TRIALFLAG")
            {
            }



        }
        public override void FlagOnTalk(MapaFlag flag, Character Chr, int time)
        {
            string name = flag.FlagName.Trim().ToUpper();
            if (name == "INICIO")
            {
            }
            if (name == "BOTTOM")
            {
            }
            if (name == "FIN")
            {
            }

            if (name == "INICIOX")
            {
            }

            if (name == "TRIALFLAG")
            {
            }



        }
        public override void FlagOnAction(MapaFlag flag, Character Chr, int time)
        {
            string name = flag.FlagName.Trim().ToUpper();
            if (name == "INICIO")
            {
            }
            if (name == "BOTTOM")
            {
            }
            if (name == "FIN")
            {
            }

            if (name == "INICIOX")
            {
            }

            if (name == "TRIALFLAG")
            {
            }



        }
        public override void FlagOnUseItem(MapaFlag flag, Character Chr, InventoryItem item, int time)
        {
            string name = flag.FlagName.Trim().ToUpper();
            if (name == "INICIO")
            {
            }
            if (name == "BOTTOM")
            {
            }
            if (name == "FIN")
            {
            }

            if (name == "INICIOX")
            {
            }

            if (name == "TRIALFLAG")
            {
            }
        }
        public override void FlagOnLook(MapaFlag flag, Character Chr, int time)
        {
            string name = flag.FlagName.Trim().ToUpper();
            if (name == "INICIO")
            {
            }
            if (name == "BOTTOM")
            {
            }
            if (name == "FIN")
            {
            }

            if (name == "INICIOX")
            {
            }

            if (name == "TRIALFLAG")
            {
            }



        }
        public override void ElementOnTalk(MapElement ele, Character Chr, int time)
        {
            if (ele.Nombre == "TRIALLINE")
            {
            }
        }
        public override void ElementOnAction(MapElement ele, Character Chr, int time)
        {
            if (ele.Nombre == "TRIALLINE")
            {
            }
        }
        public override void ElementOnLook(MapElement ele, Character Chr, int time)
        {
            if (ele.Nombre == "TRIALLINE")
            {
            }
        }
        public override void ElementOnUseItem(MapElement ele, Character Chr, InventoryItem item, int time)
        {
            if (ele.Nombre == "TRIALLINE")
            {
            }
        }
        public override void CharacterOnTalk(Character me, Character Chr, int time)
        {
            if (me.Nombre == "SOCCER_1")
            {
            }

            if (me.Nombre == "BASKET_1")
            {
            }

            if (me.Nombre == "VOLLEY_1")
            {
            }
        }
        public override void CharacterOnAction(Character me, Character Chr, int time)
        {
            if (me.Nombre == "SOCCER_1")
            {
            }

            if (me.Nombre == "BASKET_1")
            {
            }

            if (me.Nombre == "VOLLEY_1")
            {
            }
        }
        public override void CharacterOnUseItem(Character me, Character Chr, InventoryItem item, int time)
        {
            if (me.Nombre == "SOCCER_1")
            {
            }

            if (me.Nombre == "BASKET_1")
            {
            }

            if (me.Nombre == "VOLLEY_1")
            {
            }
        }
        public override void CharacterOnLook(Character me, Character Chr, int time)
        {
            if (me.Nombre == "SOCCER_1")
            {
            }

            if (me.Nombre == "BASKET_1")
            {
            }

            if (me.Nombre == "VOLLEY_1")
            {
            }
        }

        /// <summary>
        /// Maps a class name, matched case-insensitively with spaces trimmed, to the matching ball
        /// type and registers it under the uppercased name. This lets lookups such as
        /// Char("SOCCER_1") find it. An unrecognised class returns null and registers nothing.
        /// </summary>
        public override Character CrearCharacter(string Clase, string Nombre)
        {

            Character chr = null;
            Nombre = Nombre.Trim().ToUpper();
            Character parentChr = null;

            switch (Clase.ToUpper().Trim())
            {
                case "$%^#":
                    break;

                case "SOCCER":
                    chr = new ChrSOCCER((Game1)ThisGame, this, parentChr);

                    if (chr != null)
                    {
                        chr.Nombre = Nombre;
                    }
                    break;
                case "VOLLEY":
                    chr = new ChrVOLLEY((Game1)ThisGame, this, parentChr);

                    if (chr != null)
                    {
                        chr.Nombre = Nombre;
                    }
                    break;

                case "BASKET":
                    chr = new ChrBASKET((Game1)ThisGame, this, parentChr);

                    if (chr != null)
                    {
                        chr.Nombre = Nombre;
                    }
                    break;

            }
            if (chr != null)
            {
                chr.ParentCharacter = null;
                this.AgregarCharacter(chr);
            }

            return chr;
        }

        /// <summary>
        /// Same as the two-argument version, except the parent is passed to the ball's constructor
        /// and kept in ParentCharacter.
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
                    chr = new ChrSOCCER((Game1)ThisGame, this, parentCharacter);

                    if (chr != null)
                    {
                        chr.Nombre = Nombre;
                    }
                    break;
                case "VOLLEY":
                    chr = new ChrVOLLEY((Game1)ThisGame, this, parentCharacter);

                    if (chr != null)
                    {
                        chr.Nombre = Nombre;
                    }
                    break;

                case "BASKET":
                    chr = new ChrBASKET((Game1)ThisGame, this, parentCharacter);

                    if (chr != null)
                    {
                        chr.Nombre = Nombre;
                    }
                    break;
            }
            if (chr != null)
            {
                chr.ParentCharacter = parentCharacter;
                this.AgregarCharacter(chr);
            }

            return chr;
        }

        /// <summary>
        /// Generates a free name by counting up from suffix 1 and stopping at the first name not in
        /// Characters. For example, with SOCCER_1 and SOCCER_2 present the new ball is SOCCER_3,
        /// and with only SOCCER_2 present it is SOCCER_1.
        /// </summary>
        public override Character CrearCharacter(string Clase)
        {
            Character chr = null;
            string nombre = Clase.Trim().ToUpper() + "_";
            int i = 1;

            Character parentChr = null;
            for (; this.Characters.ContainsKey(nombre + i.ToString()); i++)
            { }
            nombre = nombre + i.ToString();
            switch (Clase.ToUpper().Trim())
            {
                case "$%^#":
                    break;


                case "SOCCER":
                    chr = new ChrSOCCER((Game1)ThisGame, this, parentChr);

                    if (chr != null)
                    {
                        chr.Nombre = nombre;
                    }
                    break;

                case "VOLLEY":
                    chr = new ChrVOLLEY((Game1)ThisGame, this, parentChr);

                    if (chr != null)
                    {
                        chr.Nombre = nombre;
                    }
                    break;

                case "BASKET":
                    chr = new ChrBASKET((Game1)ThisGame, this, parentChr);

                    if (chr != null)
                    {
                        chr.Nombre = nombre;
                    }
                    break;
            }
            if (chr != null)
            {
                chr.ParentCharacter = null;
                this.AgregarCharacter(chr);
            }

            return chr;
        }
        /// <summary>
        /// Combines the automatic naming of the one-argument version with the parent handling of
        /// the three-argument one.
        /// </summary>
        public override Character CrearCharacter(string Clase, Character parentCharacter)
        {
            Character chr = null;
            string nombre = Clase.Trim().ToUpper() + "_";
            int i = 1;

            for (; this.Characters.ContainsKey(nombre + i.ToString()); i++)
            { }
            nombre = nombre + i.ToString();
            switch (Clase.ToUpper().Trim())
            {
                case "$%^#":
                    break;

                case "SOCCER":
                    chr = new ChrSOCCER((Game1)ThisGame, this, parentCharacter);

                    if (chr != null)
                    {
                        chr.Nombre = nombre;
                    }
                    break;

                case "VOLLEY":
                    chr = new ChrVOLLEY((Game1)ThisGame, this, parentCharacter);

                    if (chr != null)
                    {
                        chr.Nombre = nombre;
                    }
                    break;

                case "BASKET":
                    chr = new ChrBASKET((Game1)ThisGame, this, parentCharacter);

                    if (chr != null)
                    {
                        chr.Nombre = nombre;
                    }
                    break;
            }

            if (chr != null)
            {
                chr.ParentCharacter = parentCharacter;
                this.AgregarCharacter(chr);
            }

            return chr;
        }
    }
}
