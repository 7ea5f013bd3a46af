/*
 * Runs the main menu as a small state machine driven once per frame. In the Menu state any of the
 * four pads moves a selector through eight rows, and a face button runs that row's action; the
 * other states show an overlay element and wait for input or for the system guide to close. Trial
 * limits send players into a purchase flow that needs a profile signed in to Xbox LIVE, shared
 * with the rest of the game through Juego.Get.BuyGame and BuyingPlayer. The CrearCharacter
 * overloads build SOCCER, VOLLEY or BASKET characters and register them on the map.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using System.Xml.Serialization;
using ProjectMercury;
using ProjectMercury.Renderers;
using ProjectMercury.Emitters;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace XnaAnimationCreator
{
    public class MapMAINMENU : XNAMap
    {
        /// <summary>
        /// Index of the highlighted row, kept within 0 to _max and used both for the selector's Y
        /// position and as the option number passed to SelectOption.
        /// </summary>
        private int _sel = 0;

        
        /// <summary>
        /// Menu takes navigation input. AboutToExit shows the buy-before-exit prompt. BuyingGame
        /// drives the guide's sign-in and marketplace screens. FeatureLocked shows the trial lock
        /// overlay. NeedXBOXLiveProfile shows the overlay asking for a LIVE profile.
        /// </summary>
        public enum StateEnum { Menu, AboutToExit,BuyingGame, FeatureLocked,NeedXBOXLiveProfile };

        
        private StateEnum _state = StateEnum.Menu;

        
        /// <summary>
        /// The pad that last confirmed or answered a prompt; it opens Medals and becomes the buying
        /// player.
        /// </summary>
        private PlayerIndex _lastPIndex = PlayerIndex.One;

        
        /// <summary>
        /// Selector Y coordinate for each row; the index equals the option number handled in
        /// SelectOption.
        /// </summary>
        private int[] _ycoord = { 162, 210, 252, 306, 357, 405,456,507 };

        
        /// <summary>
        /// Last valid index of _ycoord (eight entries, 0 to 7); the Up and Down wrap depends on the
        /// two agreeing.
        /// </summary>
        private int _max = 7;

        
        /// <summary>
        /// 0 means the sign-in pane has not yet been shown for the current purchase attempt; 1
        /// means it was shown and the menu is waiting for the guide to close.
        /// </summary>
        private int _tryBuy = 0;


        
        public override void OnLoad()
        {
            // Music is restarted only when the track is not already playing, so returning to this
            // map from a submenu keeps the track going.
            if (!SoundManager.Instance.IsPlaying("presentacion"))
            {
                SoundManager.Instance.StopAll();
                SoundManager.Instance.Play("presentacion");
            }
        }
        
        /// <summary>
        /// Textures for this map load from the "Imagenes\\" folder; the map file is opened before
        /// the physics mode is set.
        /// </summary>
        public MapMAINMENU(Microsoft.Xna.Framework.Game game)
            : base(game, "Imagenes\\")
        {
            //Cargar el mapa
            OpenMap("Maps\\MAINMENU.galveviaMap");
            ModoDeFisica = ModoDeFisicaEnum.Scum;
        }
        
        public override Character GetCharacterPrincipal()
        {
            // The menu has no player-controlled character.
            return null;
        }
        
        public override void OnStartMap() //Antes de cargar el mapa
        {
            Scroll = new Point(0, 0);
        }
        
        public override void OnMessage(
            Object sender,
            String msg, double[] numParams, string[] strParams)
        {
            // Normalized to trimmed upper case for comparison; no message is acted on here.
            msg = msg.ToUpper().Trim();
            #region Mensajes predefinidos

            #endregion
        }
        
        public override void OnEachFrame(GameTime gameTime)
        {
            UpdateMenu(gameTime);    
        }

        public override void OnDialogCommand(string dialogFrom, string cmd)
        {
        }
        
        /// <summary>
        /// Medals is updated every frame before any input is read, whatever the state.
        /// </summary>
        public void UpdateMenu(GameTime gameTime)
        { 
            Medals.Update();
            XNAInput.PadInfo p1, p2, p3, p4;
            p1 = XNAInput.P1;
            p2 = XNAInput.P2;
            p3 = XNAInput.P3;
            p4 = XNAInput.P4;
            XnaGeneral.Edge = 1.0f;

            // Checked before the switch, so any code that sets BuyGame, here or elsewhere in the
            // game, moves the menu into BuyingGame on the next frame. For example, the trial
            // branch of AboutToExit only sets the flag, and the state change happens here.
            if (Juego.Get.BuyGame)
                _state = StateEnum.BuyingGame;

            switch (_state)
            {
                case StateEnum.Menu:
                    // Up and Down are handled in separate checks, so holding both in one frame
                    // moves forward then back and leaves the selection where it was. From row 7,
                    // Down gives 8, which exceeds _max and wraps to 0, placing the selector at Y
                    // 162.
                    if (p1.Down || p2.Down || p3.Down || p4.Down)
                    {
                        _sel++;
                        if (_sel > _max)
                            _sel = 0;
                        this.Element("SELECTOR").PositionY = _ycoord[_sel];
                    }

                    if (p1.Up || p2.Up || p3.Up || p4.Up)
                    {
                        _sel--;
                        if (_sel < 0)
                            _sel = _max;
                        this.Element("SELECTOR").PositionY = _ycoord[_sel];
                    }

                    // Each pad is checked on its own, so if several pads press a face button in
                    // the same frame SelectOption runs once per pad, each time with that pad
                    // recorded in _lastPIndex.
                    if (p1.A || p1.B || p1.X || p1.Y)
                    {
                        _lastPIndex = PlayerIndex.One;
                        SelectOption(_sel);
                    }
                    if (p2.A || p2.B || p2.X || p2.Y)
                    {
                        _lastPIndex = PlayerIndex.Two;
                        SelectOption(_sel);
                    }
                    if (p3.A || p3.B || p3.X || p3.Y)
                    {
                        _lastPIndex = PlayerIndex.Three;
                        SelectOption(_sel);
                    }
                    if (p4.A || p4.B || p4.X || p4.Y)
                    {
                        _lastPIndex = PlayerIndex.Four;
                        SelectOption(_sel);
                    }
                    break;
                case StateEnum.AboutToExit:
                    // The left stick button quits outright from the exit prompt, whether or not in
                    // trial mode.
                    if (p1.LS || p2.LS || p3.LS || p4.LS)
                        Juego.Exit();

                    if (p1.A || p1.B || p1.X || p1.Y || p2.A || p2.B || p2.X || p2.Y || p3.A || p3.B || p3.X || p3.Y ||
                        p4.X || p4.Y || p4.A || p4.B)
                    {
                        // In trial mode a face button starts a purchase for the pad that opened
                        // the prompt; the BuyGame check at the top of the next frame switches the
                        // state. After a purchase the game is no longer in trial, so the same
                        // input simply returns to the menu.
                        if (Guide.IsTrialMode)
                        {
                            Juego.Get.BuyGame = true;
                            Juego.Get.BuyingPlayer = _lastPIndex;
                            this.Element("BUYBEFOREEXIT").Visible = false;
                        }
                        else
                        {
                            this.Element("BUYBEFOREEXIT").Visible = false;
                            _state = StateEnum.Menu;
                        }
                    }
                    break;
                case StateEnum.BuyingGame:
                    try
                    {
                        // Path one: the buying player's profile is already on LIVE, so the
                        // marketplace is shown as soon as the guide is free. All purchase flags
                        // are then cleared so the top-of-frame BuyGame check does not re-enter
                        // this state.
                        if (Gamer.SignedInGamers[Juego.Get.BuyingPlayer] != null && Gamer.SignedInGamers[Juego.Get.BuyingPlayer].IsSignedInToLive)
                        {                            
                                if (!Guide.IsVisible)
                                {
                                    //Mostrar mensaje solicitando comprar                                                                        
                                    Guide.ShowMarketplace(Juego.Get.BuyingPlayer);
                                    _state = StateEnum.Menu;
                                    Juego.Get.BuyGame = false;
                                    _tryBuy = 0;
                                }
                            
                        }
                        else 
                        {
                            // Path two, first frame: open a one-pane sign-in that also accepts
                            // offline profiles, then set _tryBuy so it is not reopened while the
                            // guide is up.
                            if (_tryBuy == 0)
                            {
                                if (!Guide.IsVisible && Juego.Get.BuyGame)
                                {
                                    //Give the players a chance to join or create a profile
                                    Guide.ShowSignIn(1, false);
                                    _tryBuy = 1;
                                }
                            }
                            else
                            {
                                // Once the guide closes, the attempt ends and returns to the menu.
                                // It is redirected to the LIVE-profile overlay only when a profile
                                // is signed in but not on LIVE; with no profile at all it just
                                // returns to Menu.
                                if (!Guide.IsVisible)
                                {
                                    _state = StateEnum.Menu;
                                    Juego.Get.BuyGame = false;
                                    _tryBuy = 0;
                                    if (Gamer.SignedInGamers[Juego.Get.BuyingPlayer] != null && !Gamer.SignedInGamers[Juego.Get.BuyingPlayer].IsSignedInToLive)
                                    {
                                        _state = StateEnum.NeedXBOXLiveProfile;
                                    }
                                }
                            }
                        }
                    }
                    catch
                    { }
                    break;
                case StateEnum.FeatureLocked:
                    if (p1.B || p2.B || p3.B || p4.B)
                    {
                            // When several pads press B together, the last check wins, so pads One
                            // and Three pressing at once record Three as the buyer.
                            if (p1.B) _lastPIndex = PlayerIndex.One;
                            if (p2.B) _lastPIndex = PlayerIndex.Two;
                            if (p3.B) _lastPIndex = PlayerIndex.Three;
                            if (p4.B) _lastPIndex = PlayerIndex.Four;
                            Juego.Get.BuyGame = true;
                            Juego.Get.BuyingPlayer = _lastPIndex;
                            this.Element("FEATURELOCKED").Visible = false;
                            _state = StateEnum.BuyingGame;
                            _tryBuy = 0;
                    }
                    // Start is checked after B, so pressing both in one frame leaves the state at
                    // Menu.
                    if (p1.Start || p2.Start || p3.Start || p4.Start)
                    {
                        this.Element("FEATURELOCKED").Visible = false;
                        _state = StateEnum.Menu;                     
                    }
                    break;
                case StateEnum.NeedXBOXLiveProfile:
                    // The overlay is made visible on every frame spent in this state, including
                    // the first frame after the BuyingGame branch switches here.
                    Element("NEEDXBOXLIVE").Visible = true;
                    if (p1.B) _lastPIndex = PlayerIndex.One;
                            if (p2.B) _lastPIndex = PlayerIndex.Two;
                            if (p3.B) _lastPIndex = PlayerIndex.Three;
                            if (p4.B) _lastPIndex = PlayerIndex.Four;

                    // B retries the purchase for the pressing pad, with _tryBuy reset so the
                    // sign-in pane can be shown again.
                    if (p1.B || p2.B || p3.B || p4.B)
                    {
                        Juego.Get.BuyGame = true;
                        if (p1.B) { Juego.Get.BuyingPlayer = _lastPIndex = PlayerIndex.One; }
                        if (p2.B) { Juego.Get.BuyingPlayer = _lastPIndex = PlayerIndex.Two; }
                        if (p3.B) { Juego.Get.BuyingPlayer = _lastPIndex = PlayerIndex.Three; }
                        if (p4.B) { Juego.Get.BuyingPlayer = _lastPIndex = PlayerIndex.Four; }
                        _state = StateEnum.BuyingGame;
                        _tryBuy = 0;
                        this.Element("NEEDXBOXLIVE").Visible = false;
                    }
                    if (p1.Start || p2.Start || p3.Start || p4.Start)
                    {
                        this.Element("NEEDXBOXLIVE").Visible = false;
                        _state = StateEnum.Menu;
                    }
                    break;
            }

        }
        
        public void SelectOption(int op)
        {
            // Options 0 and 2 are blocked in trial mode by the lock overlay, while option 1 is
            // not. Options 0, 1, 2 and 4 first require Medals to be opened for the confirming pad;
            // until then the call only opens it, and the player must confirm the row again. The
            // three sport rows share the MENUSELECTBALL1 map and differ only in the SelectedMap
            // stored for it to use.
            switch (op)
            {
                case 0://Soccer
                    if (Guide.IsTrialMode)
                    {                        
                            this.Element("FEATURELOCKED").Visible = true;
                            _state = StateEnum.FeatureLocked;
                        
                        break;
                    }
                    if (!Medals.Opened)
                    {
                        Medals.OpenGame(_lastPIndex);
                        break;
                    }
                    Juego.Get.SelectedMap = "MAPA3";
                    Juego.Get.LoadMap("MENUSELECTBALL1");
                    break;
                case 1://Volley
                    if (!Medals.Opened)
                    {
                        Medals.OpenGame(_lastPIndex);
                        break;
                    }
                    Juego.Get.SelectedMap = "MAPA4";                    
                    Juego.Get.LoadMap("MENUSELECTBALL1");
                    break;
                case 2://BASKETBALL
                    if (Guide.IsTrialMode)
                    {

                            this.Element("FEATURELOCKED").Visible = true;
                            _state = StateEnum.FeatureLocked;
                        
                        break;
                    }
                    if (!Medals.Opened)
                    {
                        Medals.OpenGame(_lastPIndex);
                        break;
                    }
                    Juego.Get.SelectedMap = "LONGRUN";
                    Juego.Get.LoadMap("MENUSELECTBALL1");
                    break;
                case 4://MEDALS
                    if (!Medals.Opened)
                    {
                        Medals.OpenGame(_lastPIndex);
                        break;
                    }
                    Juego.Get.LoadMap("MEDALSROOM");
                    break;
                case 3://CHALLENGE
                    Juego.Get.LoadMap("BEATMENU");
                    break;
                case 5://CONTROLS
                    Juego.Get.LoadMap("CONTROLSMENU");
                    break;
                case 6://CREDITS  
                    Juego.Get.LoadMap("CREDITSMENU");
                    break;
                case 7://EXIT
                    // In trial mode, exiting goes through the buy prompt handled by the
                    // AboutToExit state; otherwise the game exits at once.
                    if (Guide.IsTrialMode)
                    {
                        //Preguntar de nuevo si quiere comprar
                        //Ir al marketplace
                        this.Element("BUYBEFOREEXIT").Visible = true;
                        _state = StateEnum.AboutToExit;
                    }
                    else
                        Juego.Exit();
                    break;
            }
        }

        
        public override void OnClock(Clock clock)
        {
        }
        
        public override void FlagCollision(MapaFlag flag, Character Chr)
        { string FlagName = flag.FlagName.Trim().ToUpper(); }
        
        public override void FlagOnTalk(MapaFlag flag, Character Chr, int time)
        { string FlagName = flag.FlagName.Trim().ToUpper(); }
        
        public override void FlagOnAction(MapaFlag flag, Character Chr, int time)
        { string FlagName = flag.FlagName.Trim().ToUpper(); }
        
        public override void FlagOnUseItem(MapaFlag flag, Character Chr, InventoryItem item, int time)
        { string FlagName = flag.FlagName.Trim().ToUpper(); }
        
        public override void FlagOnLook(MapaFlag flag, Character Chr, int time)
        { string FlagName = flag.FlagName.Trim().ToUpper(); }
        
        public override void ElementOnTalk(MapElement ele, Character Chr, int time)
        {
            if (ele.Nombre == "SELECTOR") { }
            if (ele.Nombre == "BUYBEFOREEXIT") { }
            if (ele.Nombre == "FEATURELOCKED") { }
            if (ele.Nombre == "NEEDXBOXLIVE") { }
        }
        
        public override void ElementOnAction(MapElement ele, Character Chr, int time)
        {
            if (ele.Nombre == "SELECTOR") { }
            if (ele.Nombre == "BUYBEFOREEXIT") { }
            if (ele.Nombre == "FEATURELOCKED") { }
            if (ele.Nombre == "NEEDXBOXLIVE") { }
        }
        
        public override void ElementOnLook(MapElement ele, Character Chr, int time)
        {
            if (ele.Nombre == "SELECTOR") { }
            if (ele.Nombre == "BUYBEFOREEXIT") { }
            if (ele.Nombre == "FEATURELOCKED") { }
            if (ele.Nombre == "NEEDXBOXLIVE") { }
        }
        
        public override void ElementOnUseItem(MapElement ele, Character Chr, InventoryItem item, int time)
        {
            if (ele.Nombre == "SELECTOR") { }
            if (ele.Nombre == "BUYBEFOREEXIT") { }
            if (ele.Nombre == "FEATURELOCKED") { }
            if (ele.Nombre == "NEEDXBOXLIVE") { }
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
        
        public override Character CrearCharacter(string Clase, string Nombre)
        {
            // Matches Clase after trimming and upper-casing, so " soccer " selects SOCCER. An
            // unmatched class returns null and adds nothing to the map. The given name is stored
            // trimmed and upper-cased, and the character is added with no parent.
            Character chr = null;
            Nombre = Nombre.Trim().ToUpper();
            Character parentCharacter = null;
            switch (Clase.ToUpper().Trim())
            {
                case "$%^#": break;
                case "SOCCER":
                    chr = new ChrSOCCER((Game1)ThisGame, this, parentCharacter);
                    if (chr != null) { chr.Nombre = Nombre; }
                    break;
                case "VOLLEY":
                    chr = new ChrVOLLEY((Game1)ThisGame, this, parentCharacter);
                    if (chr != null) { chr.Nombre = Nombre; }
                    break;
                case "BASKET":                    
                        chr = new ChrBASKET((Game1)ThisGame, this, parentCharacter);
                    if (chr != null) { chr.Nombre = Nombre; }                    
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
        /// Same as the overload above, except that parentCharacter is passed to the constructor and
        /// also stored as ParentCharacter.
        /// </summary>
        public override Character CrearCharacter(string Clase, string Nombre, Character parentCharacter)
        {
            Character chr = null;
            Nombre = Nombre.Trim().ToUpper();
            switch (Clase.ToUpper().Trim())
            {
                case "$%^#": break;
                case "SOCCER":
                    chr = new ChrSOCCER((Game1)ThisGame, this, parentCharacter);
                    if (chr != null) { chr.Nombre = Nombre; }
                    break;
                case "VOLLEY":
                    chr = new ChrVOLLEY((Game1)ThisGame, this, parentCharacter);
                    if (chr != null) { chr.Nombre = Nombre; }
                    break;
                case "BASKET":                    
                        chr = new ChrBASKET((Game1)ThisGame, this, parentCharacter);
                    if (chr != null) { chr.Nombre = Nombre; }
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
        /// Builds a unique name of the form CLASS_n with the smallest free n from 1 upward. For
        /// example, "soccer" with SOCCER_1 and SOCCER_2 already present yields SOCCER_3. The name
        /// is worked out before the class is matched, so an unknown class still runs the search and
        /// then returns null.
        /// </summary>
        public override Character CrearCharacter(string Clase)
        {
            Character chr = null;

            string nombre = Clase.Trim().ToUpper() + "_";

            int i = 1;
            Character parentCharacter = null;
            while (Characters.ContainsKey(nombre + i)) { i++; }
            nombre = nombre + i;
            switch (Clase.ToUpper().Trim())
            {
                case "$%^#": break;
                case "SOCCER":
                    chr = new ChrSOCCER((Game1)ThisGame, this, parentCharacter);
                    if (chr != null) { chr.Nombre = nombre; }
                    break;
                case "VOLLEY":
                    chr = new ChrVOLLEY((Game1)ThisGame, this, parentCharacter);
                    if (chr != null) { chr.Nombre = nombre; }
                    break;
                case "BASKET":                    
                        chr = new ChrBASKET((Game1)ThisGame, this, parentCharacter);
                    if (chr != null) { chr.Nombre = nombre; }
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
        /// Same naming scheme as the parentless overload above, with parentCharacter passed to the
        /// constructor and stored as ParentCharacter.
        /// </summary>
        public override Character CrearCharacter(string Clase, Character parentCharacter)
        {
            Character chr = null;
            string nombre = Clase.Trim().ToUpper() + "_"; int i = 1;
            while (Characters.ContainsKey(nombre + i)) { i++; }
            nombre = nombre + i;
            switch (Clase.ToUpper().Trim())
            {
                case "$%^#": break;
                case "SOCCER":
                    chr = new ChrSOCCER((Game1)ThisGame, this, parentCharacter);
                    if (chr != null) { chr.Nombre = nombre; }
                    break;
                case "VOLLEY":
                    chr = new ChrVOLLEY((Game1)ThisGame, this, parentCharacter);
                    if (chr != null) { chr.Nombre = nombre; }
                    break;
                case "BASKET":                    
                        chr = new ChrBASKET((Game1)ThisGame, this, parentCharacter);
                    if (chr != null) { chr.Nombre = nombre; }
                        break;
            }
            if (chr != null)
            {
                chr.ParentCharacter = parentCharacter;
                this.AgregarCharacter(chr);

            }
            return chr;
        }

    }//end class MapMAINMENU
}
