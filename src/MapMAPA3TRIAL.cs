/*
 * Runs a side-scrolling level in which one or two of the three ball characters placed by the
 * constructor roll from the INICIO flag toward FIN, each score being the horizontal distance from
 * INICIO. OnLoad picks the balls from _juego.BP1 and BP2, attaches a ControlBallAi to each and
 * calls NextAttempt, so it must run before OnEachFrame forwards frames to UpdateLevel. UpdateLevel
 * then draws the HUD and drives the pause, trial and finish panels, respawns inactive balls
 * through NextAttempt and moves the camera. The Markers list and _currentCheck together pick the
 * respawn point, and a non-empty Markers list is what puts the level in practice mode.
 * PauseCharacters is shared by every panel and decides whether the level music is paused.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace XnaAnimationCreator
{
    public class MapMAPA3TRIAL:XNAMap
    {
        #region Constructor

        #region private
        /// <summary>
        /// True only when both BP1 and BP2 are set in OnLoad; this selects the two-ball branches in
        /// NextAttempt and UpdateLevel.
        /// </summary>
        bool _2Player;
        /// <summary>
        /// These point at the same objects as _soc, _vol or _bas, chosen in OnLoad. _ball2 stays
        /// null in single-player, so every use of it outside two-player code checks for null first.
        /// </summary>
        private Character _ball1, _ball2;
        private Character _soc, _vol, _bas;        
        /// <summary>
        /// Set when a finish sets a medal flag that was false before. It then sends the player to
        /// MEDALSROOM rather than MAINMENU.
        /// </summary>
        private bool _medalUnlocked;
        private XNAJuego _juego;
        private ControlBallAi _c1, _c2;
        /// <summary>
        /// Raised when a trial player tries to place a sixth marker. While it is true, UpdateLevel
        /// shows the 5FLAGS panel and skips the trial-line, finish and pause handling.
        /// </summary>
        private bool _showFlags;
        /// <summary>
        /// Holds FINISH or FINISH_PRACTICE, depending on whether markers existed when FIN was
        /// reached.
        /// </summary>
        private MapElement _finishElement;
        private int OffScreenX = 500;
        private Microsoft.Xna.Framework.Point[] _checks = new Microsoft.Xna.Framework.Point[300];
        /// <summary>
        /// Index into Markers of the selected respawn point. A value of -1 makes NextAttempt use
        /// the INICIO flag. It is kept between -1 and Markers.Count - 1 by the button handling in
        /// UpdateLevel.
        /// </summary>
        private int _currentCheck = -1;
        /// <summary>
        /// Default labels for the HUD. OnLoad replaces them with gamertags of signed-in gamers.
        /// </summary>
        private string _nameP1 = "P1";
        private string _nameP2 = "P2";
        #endregion

        /// <summary>
        /// Loads the map file and creates the three ball characters at fixed tile positions.
        /// OnStartMap later assigns a different ModoDeFisica value.
        /// </summary>
        public MapMAPA3TRIAL(Game game)
            : base(game, "Imagenes\\")
        {

            OpenMap("Maps\\MAPA3TRIAL.galveviaMap");
            ModoDeFisica = ModoDeFisicaEnum.Scum;

            Character c;
            // The names given here (SOCCER_1, BASKET_1, VOLLEY_1) are the ones OnLoad looks up
            // with Char(...), so the two must stay in step.
            c = CrearCharacter("SOCCER", "SOCCER_1");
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



        #endregion

        #region Functions


        /// <summary>
        /// No single main character; the camera is driven by UpdateLevel instead.
        /// </summary>
        public override Character GetCharacterPrincipal()
        {
            return null;
        }

        #region Events
        public override void OnStartMap()
        {
            ModoDeFisica = ModoDeFisicaEnum.PlataformerSinMotorTileGrid;
            // Sets the fondo7 image as the map background.
            SetBackGroundImage("fondo7", new Microsoft.Xna.Framework.Point(0, 0), -0.2, 0, true, true);
            MarkerSpriteName = "FLAG"; 
        }

        public override void OnMessage(object sender, string msg, double[] numParams, string[] strParams)
        {
            msg = msg.ToUpper().Trim();
            
        }

        public override void OnEachFrame(GameTime gameTime)
        {
            // All per-frame game logic lives in UpdateLevel.
            UpdateLevel(gameTime);
        }

        public override void OnDialogCommand(string dialogFrom, string cmd)
        {
            
        }

        public override void OnClock(Clock clock)
        {
           
        }

        #endregion
        #region MapaEvents
        #region MapaFlags
        public override void FlagCollision(MapaFlag flag, Character Chr)
        {
            // Trimming and upper-casing lets the case labels match however the flag name is
            // spelled in the map file. The element switches further down compare ele.Nombre as it
            // is, so those matches are exact.
            string flagName = flag.FlagName.Trim().ToUpper();
            switch (flagName)
            {
                case "INICIO":
                    break;
                case "BOTTOM":
                    break;
                case "FIN":
                    break;
                case "INICIOX":
                    break;
                case "TRIALFLAG":
                    break;
            }
        }

        public override void FlagOnTalk(MapaFlag flag, Character Chr, int time)
        {
            string flagName = flag.FlagName.Trim().ToUpper();
            switch (flagName)
            {
                case "INICIO":
                    break;
                case "BOTTOM":
                    break;
                case "FIN":
                    break;
                case "INICIOX":
                    break;
                case "TRIALFLAG":
                    break;
            }
        }

        public override void FlagOnAction(MapaFlag flag, Character Chr, int time)
        {
            string flagName = flag.FlagName.Trim().ToUpper();
            switch (flagName)
            {
                case "INICIO":
                    break;
                case "BOTTOM":
                    break;
                case "FIN":
                    break;
                case "INICIOX":
                    break;
                case "TRIALFLAG":
                    break;
            }
        }

        public override void FlagOnUseItem(MapaFlag flag, Character Chr, InventoryItem item, int time)
        {
            string flagName = flag.FlagName.Trim().ToUpper();
            switch (flagName)
            {
                case "INICIO":
                    break;
                case "BOTTOM":
                    break;
                case "FIN":
                    break;
                case "INICIOX":
                    break;
                case "TRIALFLAG":
                    break;
            }

        }

        public override void FlagOnLook(MapaFlag flag, Character Chr, int time)
        {
            string flagName = flag.FlagName.Trim().ToUpper();
            switch (flagName)
            {
                case "INICIO":
                    break;
                case "BOTTOM":
                    break;
                case "FIN":
                    break;
                case "INICIOX":
                    break;
                case "TRIALFLAG":
                    break;
            }

        }
        #endregion


        public override void ElementOnTalk(MapElement ele, Character Chr, int time)
        {
            // Unlike the flag handlers, ele.Nombre is not normalised here, so a case label only
            // matches a name with the same letters and case.
            switch (ele.Nombre)
            {
                case "MENU":
                    break;
                case "MENU_TRIAL":
                    break;
                case "5FLAGS":
                    break;
                case "FINISH_PRACTICE":
                    break;
                case "FINISH":
                    break;
                case "MEDAL_UNLOCKED":
                    break;
                case "TRIALLINE":
                    break;
                case "REACHTRIALLINE":
                    break;
            }

        }

        public override void ElementOnAction(MapElement ele, Character Chr, int time)
        {
            switch (ele.Nombre)
            {
                case "MENU":
                    break;
                case "MENU_TRIAL":
                    break;
                case "5FLAGS":
                    break;
                case "FINISH_PRACTICE":
                    break;
                case "FINISH":
                    break;
                case "MEDAL_UNLOCKED":
                    break;
                case "TRIALLINE":
                    break;
                case "REACHTRIALLINE":
                    break;
            }


            
        }

        public override void ElementOnLook(MapElement ele, Character Chr, int time)
        {
            switch (ele.Nombre)
            {
                case "MENU":
                    break;
                case "MENU_TRIAL":
                    break;
                case "5FLAGS":
                    break;
                case "FINISH_PRACTICE":
                    break;
                case "FINISH":
                    break;
                case "MEDAL_UNLOCKED":
                    break;
                case "TRIALLINE":
                    break;
                case "REACHTRIALLINE":
                    break;
            }
        }

        public override void ElementOnUseItem(MapElement ele, Character Chr, InventoryItem item, int time)
        {
            switch (ele.Nombre)
            {
                case "MENU":
                    break;
                case "MENU_TRIAL":
                    break;
                case "5FLAGS":
                    break;
                case "FINISH_PRACTICE":
                    break;
                case "FINISH":
                    break;
                case "MEDAL_UNLOCKED":
                    break;
                case "TRIALLINE":
                    break;
                case "REACHTRIALLINE":
                    break;
            }

        }
        #endregion
        #region MapaCharacters

        #region CharacterEvents

        public override void CharacterOnTalk(Character me, Character Chr, int time)
        {

            // These names match the ones set in the constructor by CrearCharacter, which
            // upper-cases them.
            switch (me.Nombre)
            {
                case "SOCCER_1":
                    break;
                case "BASKET_1":
                    break;
                case "VOLLEY_1":
                    break;
            }
        }

        public override void CharacterOnAction(Character me, Character Chr, int time)
        {
            switch (me.Nombre)
            {
                case "SOCCER_1":
                    break;
                case "BASKET_1":
                    break;
                case "VOLLEY_1":
                    break;
            }
        }

        public override void CharacterOnUseItem(Character me, Character Chr, InventoryItem item, int time)
        {
            switch (me.Nombre)
            {
                case "SOCCER_1":
                    break;
                case "BASKET_1":
                    break;
                case "VOLLEY_1":
                    break;
            }
        }

        public override void CharacterOnLook(Character me, Character Chr, int time)
        {
            switch (me.Nombre)
            {
                case "SOCCER_1":
                    break;
                case "BASKET_1":
                    break;
                case "VOLLEY_1":
                    break;
            }
        }
        #endregion

        #region CreaCharacter
        /// <summary>
        /// Builds a ball character for a class name (case and surrounding spaces ignored) under the
        /// given name, and registers it with AgregarCharacter. The "$%^#" label and any unknown
        /// class leave res null, so nothing is registered and null is returned. parentCharacter is
        /// a null local here, so the character is built without a parent.
        /// </summary>
        public override Character CrearCharacter(string Clase, string Nombre)
        {
            Character res = null;
            Nombre = Nombre.Trim().ToUpper();
            Character parentCharacter = null;
            switch (Clase.ToUpper().Trim())
            {
                case "$%^#":
                    break;
                case "SOCCER":
                    // The cast to Game1 throws if ThisGame is some other game type.
                    res = (new ChrSOCCER((Game1)ThisGame, this, parentCharacter));
                    res.Nombre = Nombre;
                    break;
                case "VOLLEY":
                    res = (new ChrVOLLEY((Game1)ThisGame, this, parentCharacter));
                    res.Nombre = Nombre;
                    break;
                case "BASKET":
                    res = (new ChrBASKET((Game1)ThisGame, this, parentCharacter));
                    res.Nombre = Nombre;
                    break;

            }

            if (res != null) AgregarCharacter(res);

            return res;
        }

        /// <summary>
        /// Same mapping as the two-argument overload, except that the caller's parentCharacter is
        /// passed to the character's constructor.
        /// </summary>
        public override Character CrearCharacter(string Clase, string Nombre, Character parentCharacter)
        {
            Character res = null;
            Nombre = Nombre.Trim().ToUpper();
            switch (Clase.ToUpper().Trim())
            {
                case "$%^#":
                    break;



                case "SOCCER":
                    res = (new ChrSOCCER((Game1)ThisGame, this, parentCharacter));
                    res.Nombre = Nombre;
                    break;
                case "VOLLEY":
                    res = (new ChrVOLLEY((Game1)ThisGame, this, parentCharacter));
                    res.Nombre = Nombre;
                    break;
                case "BASKET":
                    res = (new ChrBASKET((Game1)ThisGame, this, parentCharacter));
                    res.Nombre = Nombre;
                    break;

            }

            if (res != null) AgregarCharacter(res);

            return res;
        }

        /// <summary>
        /// Generates a unique name CLASS_n, using the smallest n of 1 or more that is not yet a key
        /// in Characters. For example, when SOCCER_1 exists from the constructor,
        /// CrearCharacter("soccer") produces SOCCER_2.
        /// </summary>
        public override Character CrearCharacter(string Clase)
        {
            Character res = null;
            // The name is built before the class switch, so an unknown class still takes part in
            // the naming loop but ends up returning null.
            string Nombre = Clase.Trim().ToUpper() + "_";
            int i = 1;
            Character parentCharacter = null;
            while (Characters.ContainsKey(Nombre + i))
            {
                i++;
            }
            Nombre = Nombre + i;
            switch (Clase.ToUpper().Trim())
            {
                case "$%^#":
                    break;


                case "SOCCER":
                    res = (new ChrSOCCER((Game1)ThisGame, this, parentCharacter));
                    res.Nombre = Nombre;
                    break;
                case "VOLLEY":
                    res = (new ChrVOLLEY((Game1)ThisGame, this, parentCharacter));
                    res.Nombre = Nombre;
                    break;
                case "BASKET":
                    res = (new ChrBASKET((Game1)ThisGame, this, parentCharacter));
                    res.Nombre = Nombre;
                    break;

            }

            if (res != null) AgregarCharacter(res);

            return res;
        }

        /// <summary>
        /// Same naming scheme as the one-argument overload. The parent is passed to the constructor
        /// and is also assigned to ParentCharacter after the switch.
        /// </summary>
        public override Character CrearCharacter(string Clase, Character parentCharacter)
        {
            Character res = null;
            string Nombre = Clase.Trim().ToUpper() + "_";
            int i = 1;
            while (Characters.ContainsKey(Nombre + i))
            {
                i++;
            }
            Nombre = Nombre + i;
            switch (Clase.ToUpper().Trim())
            {
                case "$%^#":
                    break;


                case "SOCCER":
                    res = (new ChrSOCCER((Game1)ThisGame, this, parentCharacter));
                    res.Nombre = Nombre;
                    break;
                case "VOLLEY":
                    res = (new ChrVOLLEY((Game1)ThisGame, this, parentCharacter));
                    res.Nombre = Nombre;
                    break;
                case "BASKET":
                    res = (new ChrBASKET((Game1)ThisGame, this, parentCharacter));
                    res.Nombre = Nombre;
                    break;

            }
            if (res != null) res.ParentCharacter = parentCharacter;
            if (res != null) AgregarCharacter(res);

            return res;
        }


        #endregion


        #endregion
        #endregion
        

        #region Custom
        /// <summary>
        /// Resets every piece of per-run state before choosing balls, so reloading the map starts a
        /// clean run. base.OnLoad is called only at the end, after the balls are placed.
        /// </summary>
        public override void OnLoad()
        {
            GC.Collect();
            PauseCharacters = false;
            _currentCheck = -1;
            Markers.Clear();
            // Clearing the scroll target leaves camera control to UpdateLevel, which sets Scroll
            // directly each frame.
            ScrollManager.Character = null;
            _showFlags = false;
            _ball1 = null;
            _ball2 = null;

            // The trial line is only a visual guide; the actual stop is tested against the
            // TRIALFLAG position in UpdateLevel.
            if (Guide.IsTrialMode)
            {
                Element("TRIALLINE").Visible = true;
            }
            else
            {
                Element("TRIALLINE").Visible = false;
            }
            _juego = Juego.Get;
            
            // Char lookups depend on the names created in the constructor. All three balls start
            // inactive, and only the selected ones are switched on below.
            _soc = Char("SOCCER_1");
            _bas = Char("BASKET_1");
            _vol = Char("VOLLEY_1");
            _soc.Active = false;
            _bas.Active = false;
            _vol.Active = false;
            _juego.ResetScores();
            _medalUnlocked = false;
            SoundManager.Instance.StopAll();
            SoundManager.Instance.Play("nivel1");

            _nameP1 = "P1";
            _nameP2 = "P2";

            // Two-player needs both selections. Otherwise whichever single selection exists
            // becomes _ball1.
            if (_juego.BP1 != BallEnum.None && _juego.BP2 != BallEnum.None)
            {
                _2Player = true;
                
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
                // The second ControlBallAi argument is 1 for the BP1 ball and 2 for the BP2 ball.
                _c1 = new ControlBallAi(_ball1, 1);
                _c2 = new ControlBallAi(_ball2, 2);
                _ball1.AI = _c1;
                _ball2.AI = _c2;
                 // Both balls begin on the INICIO flag. NextAttempt later places them again at the
                 // respawn point.
                 _ball1.Position = Flag("INICIO").Position;
                 _ball2.Position = Flag("INICIO").Position;


            }
            else
            {
                // In single-player the chosen ball always lives in _ball1, even when it was picked
                // through BP2. Only the ControlBallAi index (1 or 2) records which selection it
                // came from.
                _2Player = false;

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
            // Ball 2 waits in place at the start and only starts rolling once ball 1 is far enough
            // ahead (see UpdateLevel).
            if (_2Player)
            {
                _ball2.NombreSecuenciaActual = "QUIETO";
                _ball2.Floating = false;
            }

            // A gamertag replaces the default name only if a gamer is signed in at that player
            // index.
            if (Gamer.SignedInGamers[XNAInput.PIndexOfVP1] != null)
            {
                _nameP1 = Gamer.SignedInGamers[XNAInput.PIndexOfVP1].Gamertag;
            }
            if (Gamer.SignedInGamers[XNAInput.PIndexOfVP2] != null)
            {
                _nameP2 = Gamer.SignedInGamers[XNAInput.PIndexOfVP2].Gamertag;                
            }

            // Starting from 0 means the NextAttempt call just below shows the first try as Attempt
            // 1.
            _juego.Attempt = 0;
            NextAttempt();
            base.OnLoad();
        }

        /// <summary>
        /// Puts the balls at the respawn point, resets their animations and counts one more
        /// attempt. UpdateLevel calls it when the balls are out, when cooperative play loses a
        /// ball, and when practice mode is left.
        /// </summary>
        private void NextAttempt()
        {
            // Leaving practice mode brings back the level music; while markers exist, UpdateLevel
            // keeps the practice track playing instead.
            if (Markers.Count == 0)
            {
                SoundManager.Instance.StopAll();
                SoundManager.Instance.Play("nivel1");
            }
            // Respawns at INICIO unless a marker is selected. For example, with three markers and
            // _currentCheck = 1, both balls reappear at Markers[1].Punto.
            Microsoft.Xna.Framework.Point p = Flag("INICIO").Position;
            if (_currentCheck > -1)
            {
                p = Markers[_currentCheck].Punto;
            }
            // In two-player both balls share the spawn point. Ball 2 is put into QUIETO with zero
            // direction, so it waits until UpdateLevel releases it, while ball 1 starts in
            // GIRANDO.
            if (_2Player)
            {
                _ball1.Active = true;
                _ball2.Active = true;
                _ball2.Position = p;
                _ball1.Position = p;
                _ball2.GotoAnim("QUIETO", "START");
                _ball2.DireccionX = 0;
                _ball2.DireccionY = 0;
                _ball2.floating = false;
                _ball1.GotoAnim("GIRANDO", "START");
                _ball1.Floating = false;
                _ball2.Floating = false;
            }
            else
            {
                _ball1.Active = true;
                _ball1.GotoAnim("GIRANDO", "START");
                _ball1.Position = p;
                _ball1.floating = false;
            }
            _juego.Attempt++;
        }

        /// <summary>
        /// Runs once per frame. In order it keeps the music right, updates scores and HUD, handles
        /// whichever panel is active (5FLAGS, trial line, finish or pause menu), draws the second
        /// player's HUD, then either respawns the balls or moves the camera and handles marker
        /// input. Several panel branches load another map and return at once, skipping everything
        /// after them for that frame.
        /// </summary>
        public void UpdateLevel(GameTime gameTime)
        {
            
            // While markers exist, the practice track is restarted on any frame it is not playing.
            // This is why NextAttempt only restores nivel1 once the markers are gone.
            if (Markers.Count>0 && !SoundManager.Instance.IsPlaying("practica"))
            {
                SoundManager.Instance.StopAll();
                SoundManager.Instance.Play("practica");
            }


            // The frame is skipped only when both balls are null. A null _ball1 with a non-null
            // _ball2 would still reach _ball1.Position below.
            if (_ball1 == null && _ball2 == null) return;
            // The scroll target is cleared every frame so nothing else moves the camera; Scroll is
            // assigned further down instead.
            ScrollManager.Character = null;
            // Score is the horizontal distance from INICIO. For example, a ball at X = 1450 with
            // INICIO at X = 250 scores 1200.
            Juego.Get.ScoreP1 = _ball1.Position.X - Flag("INICIO").Position.X;
            // Scores are shown only outside practice mode. In practice mode the player sees how to
            // leave instead.
            if (Markers.Count == 0)
            {
                DrawText("p1", _nameP1, 1000, 40, 0.1, Color.Yellow);
                DrawText("scorep1", "Score: " + Juego.Get.ScoreP1, 1000, 70, 0.1, Color.Yellow);
                DrawText("maxscorep1", "Max: " + Juego.Get.MaxScoreP1, 1000, 100, 0.1, Color.Yellow);
                DrawText("avgp1", "AVG: " + Juego.Get.AvgP1(), 1000, 130, 0.1, Color.Yellow);
            }
            else
            {
                DrawText("pressback", "Press BACK to leave", 750, 40, 0.1, Color.Yellow);
                DrawText("practice", "Practice Mode", 750, 70, 0.1, Color.Yellow, "TAHOMA");
                // BACK leaves practice mode. Clearing the markers and resetting _currentCheck to
                // -1 makes NextAttempt respawn at INICIO and bring back the level music. The press
                // is ignored while a panel has the game paused.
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


            // The 5FLAGS panel keeps the game paused and follows the camera. B from either pad
            // starts a purchase and goes to MAINMENU, and Start closes the panel and resumes play.
            if (_showFlags)
            {
                PauseCharacters = true;
                MapElement e = Element("5FLAGS");
                e.Visible = true;
                e.PositionX = Scroll.X + 400;
                e.PositionY = Scroll.Y + 200;
                if (XNAInput.VP1.B || XNAInput.VP2.B)
                {
                    // When both pads press B in the same frame, player one is recorded as the
                    // buyer.
                    if (XNAInput.VP1.B)
                    {
                        Juego.Get.BuyingPlayer = XNAInput.PIndexOfVP1;
                    }
                    else
                    {
                        Juego.Get.BuyingPlayer = XNAInput.PIndexOfVP2;
                    }
                    Juego.Get.BuyGame = true;
                    Element("5FLAGS").Visible = false;
                    Juego.Get.LoadMap("MAINMENU"); ;
                    return;
                }
                if (XNAInput.VP1.Start || XNAInput.VP2.Start)
                {
                    e.Visible = false;
                    _showFlags = false;
                    PauseCharacters = false;
                    return;
                }


            }
            else
            {
                // In trial mode, either ball passing the TRIALFLAG X position pauses the game and
                // shows REACHTRIALLINE. Because the position check repeats every frame, the panel
                // stays up until B (buy) or Y (main menu) is pressed.
                bool reachedTrialLine = false;
                if (Guide.IsTrialMode)
                {
                    if (_ball1.PositionX >= Flag("TRIALFLAG").PositionX || (_ball2 != null && _ball2.PositionX >= Flag("TRIALFLAG").PositionX))
                    {
                        reachedTrialLine = true;
                        PauseCharacters = true;
                        MapElement e = Element("REACHTRIALLINE");
                        e.Visible = true;
                        e.Position=new Microsoft.Xna.Framework.Point(Scroll.X + 300, Scroll.Y + 100);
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
                            e.Visible = false;
                            Juego.Get.LoadMap("MAINMENU");
                           
                            return;
                        }
                        if (XNAInput.VP1.Y || XNAInput.VP2.Y)
                        {
                            e.Visible = false;
                            Juego.Get.LoadMap("MAINMENU");
                            return;
                        }
                    }
                }

                // Once the trial line is reached, the finish check and the pause menu are both
                // skipped for that frame.
                if (!reachedTrialLine)
                {
                    // Either ball reaching the FIN X position ends the run. This branch runs again
                    // every frame while a ball is past FIN, so the medal flags are set again, but
                    // _medalUnlocked only turns true on the frame a flag was still false.
                    if (_ball1.PositionX >= Flag("FIN").PositionX || (_ball2 != null && _ball2.PositionX >= Flag("FIN").PositionX))
                    {
                        PauseCharacters = true;
                        // A finish with markers placed sets the practice medal for the current
                        // mode (Medal1S1 single, Medal1S2 two-player). A finish without markers
                        // sets Medal1G2 only if two balls are active, otherwise Medal1G1.
                        if (Markers.Count > 0)
                        {
                            _finishElement = Element("FINISH_PRACTICE");
                            if (!_2Player)
                            {
                                if (!Medals.Medal1S1)
                                {
                                    _medalUnlocked = true;
                                }
                                Medals.Medal1S1 = true;
                            }
                            else
                            {
                                if (!Medals.Medal1S2)
                                {
                                    _medalUnlocked = true;
                                }
                                Medals.Medal1S2 = true;
                            }

                        }
                        else
                        {
                            _finishElement = Element("FINISH");
                            if (_ball1.Active && _ball2 != null && _ball2.Active)
                            {
                                if (!Medals.Medal1G2)
                                {
                                    _medalUnlocked = true;
                                }
                                Medals.Medal1G2 = true;
                            }
                            else
                            {
                                if (!Medals.Medal1G1)
                                {
                                    _medalUnlocked = true;
                                }
                                Medals.Medal1G1 = true;
                            }
                        }
                        _finishElement.Visible = true;
                        _finishElement.PositionX = Scroll.X + 200;
                        _finishElement.PositionY = Scroll.Y + 50;
                        // Any face button, Start or Back on either pad closes the finish panel. It
                        // saves the medals and goes to MEDALSROOM if a medal was newly set,
                        // otherwise to MAINMENU.
                        if (XNAInput.VP1.A || XNAInput.VP1.B || XNAInput.VP1.Y || XNAInput.VP1.X || XNAInput.VP1.Start || XNAInput.VP1.Back || XNAInput.VP2.A || XNAInput.VP2.B || XNAInput.VP2.Y || XNAInput.VP2.X || XNAInput.VP2.Start || XNAInput.VP2.Back)
                        {
                            _finishElement.Visible = false;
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
                        // Start toggles the pause menu. While the system Guide is visible the
                        // first test fails, so every such frame takes the pause branch and the
                        // game stays paused behind the Guide.
                        if (XNAInput.VP1.Start || XNAInput.VP2.Start || Guide.IsVisible)
                        {

                            if (PauseCharacters && !Guide.IsVisible)
                            {
                                PauseCharacters = false;
                                if (Guide.IsTrialMode)
                                {
                                    Element("MENU_TRIAL").Visible = false;
                                }
                                else
                                {
                                    Element("MENU").Visible = false;
                                }
                            }
                            else
                            {
                                PauseCharacters = true;
                                MapElement e;
                                // Trial mode uses the MENU_TRIAL panel and the full game uses
                                // MENU. Both are placed relative to the current scroll so they
                                // stay on screen.
                                if(Guide.IsTrialMode){
                                    e=Element("MENU_TRIAL");
                                }else{
                                    e=Element("MENU");
                                }

                                    e.Visible = true;
                                    e.PositionX = Scroll.X + 350;
                                    e.PositionY = Scroll.Y + 220;
                                
                                
                            }
                            
                        }
                        // Menu choices while paused. In trial mode B starts a purchase and Y quits
                        // to MAINMENU. In the full game B quits, and the frame then continues
                        // after LoadMap because there is no return.
                        if (PauseCharacters)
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
                                    Element("MENU_TRIAL").Visible = false;
                                    Juego.Get.LoadMap("MAINMENU");
                                    return;
                                }
                                if (XNAInput.VP1.Y || XNAInput.VP2.Y)
                                {
                                    Element("MENU").Visible = false;
                                    Element("MENU_TRIAL").Visible = false;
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
                                    Element("MENU").Visible = false;
                                    Element("MENU_TRIAL").Visible = false;
                                    Markers.Clear();
                                    PauseCharacters = false;
                                    Juego.Get.LoadMap("MAINMENU");
                                }
                            }
                        }
                    }
                }
            }

            // The second HUD column appears only in two-player and outside practice. The score
            // uses the same distance-from-INICIO formula as player one.
            if(_ball2!=null && Markers.Count==0)
            {
                Juego.Get.ScoreP2 = _ball2.Position.X - Flag("INICIO").Position.X;
                DrawText("p2", _nameP2, 750, 40, 0.1, Color.Pink);
                DrawText("scorep2", "Score: " + Juego.Get.ScoreP2, 750, 70, 0.1, Color.LightPink);
                DrawText("maxscorep2", "Max  : " + Juego.Get.MaxScoreP2, 750, 100, 0.1, Color.LightPink);
                DrawText("avgp2", "AVG  : " + Juego.Get.AvgP2(), 750, 130, 0.1, Color.LightPink);
            }

            

            DrawText("attempt", "Attempt: " + Juego.Get.Attempt, 500, 70, 0.1, Color.Red);

            // A new attempt begins only when every existing ball is inactive. Cooperative
            // two-player also respawns when just one ball is inactive, further down.
            if (!_ball1.Active && (_ball2 == null || !_ball2.Active))
            {
                NextAttempt();
            }
            else
            {
                // Ball 2 is released once ball 1 is more than 300 units ahead. For example, with
                // ball 1 at X = 820 and ball 2 at X = 500 the gap is 320, so ball 2 switches to
                // GIRANDO.
                if (_ball1.Active && _ball2 != null && _ball2.Active && _ball2.NombreSecuenciaActual == "QUIETO" && _ball1.Position.X - _ball2.Position.X > 300)
                {
                    _ball2.NombreSecuenciaActual = "GIRANDO";
                }

                if (!_2Player)
                {
                    // The camera keeps the ball 300 units from the left edge, with a fixed
                    // vertical scroll of -200.
                    Scroll = new Microsoft.Xna.Framework.Point(_ball1.Position.X - 300, -200);
                    // Attack places a marker at the ball's position with its current direction,
                    // truncated to int, and selects it. In trial mode a sixth marker is refused
                    // and the 5FLAGS panel is shown instead.
                    if (_ball1.KeyAttack)
                    {
                        if (Guide.IsTrialMode && Markers.Count == 5)
                        {
                            _showFlags = true;
                        }
                        else
                        {
                            Markers.Add(new Marker(_ball1.Position, new Microsoft.Xna.Framework.Point((int)_ball1.DireccionX, (int)_ball1.DireccionY)));
                            _currentCheck = Markers.Count - 1;
                        }
                    }
                    // Button 1 steps the selection back toward INICIO. From 0 it drops to -1, and
                    // at -1 it stays at -1.
                    if (_ball1.KeyButton1)
                    {
                        if (_currentCheck > -1) _currentCheck--;
                        else _currentCheck = -1;
                    }
                    // Button 2 steps forward but is capped at the newest marker. With 3 markers, a
                    // selection of 2 stays at 2, and with no markers the value becomes -1.
                    if (_ball1.KeyButton2)
                    {
                        if (_currentCheck < Markers.Count - 1) _currentCheck++;
                        else _currentCheck = Markers.Count - 1;
                    }

                }
                else
                {

                    // In cooperative play losing either ball restarts the attempt for both.
                    // NextAttempt places both balls back at the same point.
                    if (_juego.ModoCooperativo)
                    {
                        if (!_ball1.Active || !_ball2.Active)
                        {
                            NextAttempt();
                            
                        }
                    }
                    // Only cooperative two-player places markers. Both balls add to the same list,
                    // either player can move the shared selection, and the trial cap of five
                    // applies to the total.
                    if (_juego.ModoCooperativo)
                    {
                        if (_ball1.KeyAttack)
                        {
                            if (Guide.IsTrialMode && Markers.Count == 5)
                            {
                                
                                _showFlags = true;
                                PauseCharacters = true;
                            }
                            else
                            {
                                Markers.Add(new Marker(_ball1.Position, new Microsoft.Xna.Framework.Point((int)_ball1.DireccionX, (int)_ball1.DireccionY)));
                                _currentCheck = Markers.Count - 1;
                            }
                        }
                        if (_ball1.KeyButton1 || _ball2.KeyButton1)
                        {
                            if (_currentCheck > -1) _currentCheck--;
                            else _currentCheck = -1;
                        }
                        if (_ball1.KeyButton2 || _ball2.KeyButton2)
                        {
                            if (_currentCheck < Markers.Count - 1) _currentCheck++;
                            else _currentCheck = Markers.Count - 1;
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
                                Markers.Add(new Marker(_ball2.Position, new Microsoft.Xna.Framework.Point((int)_ball2.DireccionX, (int)_ball2.DireccionY)));
                                _currentCheck = Markers.Count - 1;
                            }
                        }
                    }

                    // && binds tighter than ||, so the camera follows ball 1 (500 units from the
                    // left edge) when it is active and in GIRANDO, or when ball 2 is inactive.
                    // Otherwise it follows ball 2, 200 units from the left edge.
                    if (_ball1.Active && _ball1.NombreSecuenciaActual == "GIRANDO" || (!_ball2.Active))
                    {
                        Scroll = new Microsoft.Xna.Framework.Point(_ball1.Position.X - 500, -200);
                    }
                    else
                    {
                        Scroll = new Microsoft.Xna.Framework.Point(_ball2.Position.X - 200, -200);
                    }

                }
            }
            // Outside practice mode the level track is paused while any panel holds
            // PauseCharacters and resumed once play continues. In practice mode the practice track
            // is left playing.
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
        }

       
        #endregion


    }
}
