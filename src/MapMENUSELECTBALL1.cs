/*
 * The ball-selection menu map, where two virtual players (VP1, VP2) each pick one of three balls
 * before play starts. OnEachFrame runs UpdateMenu every frame; it reads XNAInput, calls
 * ChangeSelBall to swap each player's sprite elements and store the choice in BP1 or BP2, and on
 * Start copies both choices to Juego.Get and loads the next map. OnLoad clears both choices and
 * both virtual-player assignments, so every visit starts with nothing selected. A FeatureLocked
 * state shows a HUD sprite and turns a B press into a purchase request before returning to
 * MAINMENU. The CrearCharacter overloads build ChrSOCCER, ChrVOLLEY or ChrBASKET from a class name
 * and register them on the map.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using System;
using ProjectMercury;

namespace XnaAnimationCreator
{
    public class MapMENUSELECTBALL1 : XNAMap
    {
        /// <summary>
        /// Picks which branch UpdateMenu runs each frame; in this class it is only assigned Normal,
        /// when the FeatureLocked screen is left.
        /// </summary>
        private MenuState _state;


        public MapMENUSELECTBALL1(Microsoft.Xna.Framework.Game game) : base(game, @"Imagenes\")
        {
            // Only the map file and the Scum physics mode are set up here; no character is
            // created, which is why GetCharacterPrincipal returns null.
            this.OpenMap(@"Maps\MENUSELECTBALL1.galveviaMap");
            this.ModoDeFisica = XNAMap.ModoDeFisicaEnum.Scum;
        }

        //Obten el personaje principal del mapa
        public override Character GetCharacterPrincipal()
        {
            return null;
        }

        public override void OnStartMap()
        {
            // Puts the view back at the map origin each time the map starts, whatever scroll an
            // earlier visit left.
            this.Scroll = new Point(0, 0);
        }

        //Esta funcion es llamada cada vez que se genera un mensaje al mapa
        public override void OnMessage(object sender, string msg, double[] numParams, string[] strParams)
        {
            msg = msg.ToUpper().Trim();
        }

        //Esta funcion es llamada cada vez que el cuadro es actualizado
        public override void OnEachFrame(GameTime gameTime)
        {
            // All menu input handling runs from here, once per frame.
            UpdateMenu(gameTime);
        }

        //Esta funcion es llamada cada vez que se ejecuta un comando al terminar un dialogo
        public override void OnDialogCommand(string dialogFrom, string cmd)
        {
        }

        //Esta funcion es llamada cada vez que el reloj es cambiado
        public override void OnClock(Clock clock)
        {
        }

        //Esta funcion se invoca cuando un jugador toca una bandera
        public override void FlagCollision(MapaFlag flag, Character Chr)
        {
            string flagName = flag.FlagName.Trim().ToUpper();
        }

        //Esta funcion se invoca cuando un jugador hable con la bandera
        public override void FlagOnTalk(MapaFlag flag, Character Chr, int time)
        {
            string flagName = flag.FlagName.Trim().ToUpper();
        }

        //Esta funcion se invoca cuando un jugador realice un Accion con la bandera
        public override void FlagOnAction(MapaFlag flag, Character Chr, int time)
        {
            string flagName = flag.FlagName.Trim().ToUpper();
        }

        //Esta funcion se invoca cuando el jugador use un item en la bandera
        public override void FlagOnUseItem(MapaFlag flag, Character Chr, InventoryItem item, int time)
        {
            string flagName = flag.FlagName.Trim().ToUpper();
        }

        //Esta funcion se invoca cuando un jugador realice un Look en la bandera
        public override void FlagOnLook(MapaFlag flag, Character Chr, int time)
        {
            string flagName = flag.FlagName.Trim().ToUpper();
        }

        //Esta funcion se invoca cuando un jugador habla un el elemento
        public override void ElementOnTalk(MapElement ele, Character Chr, int time)
        {
        }

        //Esta funcion se invoca cuando un jugador realiza una acciona de un elemento
        public override void ElementOnAction(MapElement ele, Character Chr, int time)
        {
        }

        //Esta funcion se invoca cuando el jugador use un item en el elemento
        public override void ElementOnUseItem(MapElement ele, Character Chr, InventoryItem item, int time)
        {
        }

        //Esta funcion se invoca cuando un jugador realice un Look un elemento
        public override void ElementOnLook(MapElement ele, Character Chr, int time)
        {
        }

        //Esta funcion se invoca cuando un jugador hable con un personaje
        public override void CharacterOnTalk(Character me, Character Chr, int time)
        {
        }

        //Esta funcion se invoca cuando un jugador realice una acción con el personaje
        public override void CharacterOnAction(Character me, Character Chr, int time)
        {
        }

        //Esta funcion se invoca cuando el jugador use un item en el personaje
        public override void CharacterOnUseItem(Character me, Character Chr, InventoryItem item, int time)
        {
        }

        //Esta funcion se invoca cuando un jugador realice un Look un personaje
        public override void CharacterOnLook(Character me, Character Chr, int time)
        {
        }

        /// <summary>
        /// Builds a character from a class name and an explicit name; the name is trimmed and
        /// upper-cased, so " soccer_1" is stored as SOCCER_1.
        /// </summary>
        public override Character CrearCharacter(string Clase, string Nombre)
        {
            Character chr = null;
            Nombre = Nombre.Trim().ToUpper();
            Character parentCharacter = null;
            // The class is matched case-insensitively after trimming; a class other than SOCCER,
            // VOLLEY or BASKET leaves chr null, so nothing is added and null is returned.
            switch (Clase.ToUpper().Trim())
            {
                case "$%^#": // comentario para VS2010
                    break;
                case "SOCCER":
                    chr = new ChrSOCCER((Game1)this.ThisGame, this, parentCharacter);
                    if (chr == null) break; chr.Nombre = Nombre;
                    break;
                case "VOLLEY":
                    chr = new ChrVOLLEY((Game1)this.ThisGame, this, parentCharacter);
                    if (chr == null) break; chr.Nombre = Nombre;
                    break;
                case "BASKET":
                    chr = new ChrBASKET((Game1)this.ThisGame, this, parentCharacter);
                    if (chr == null) break; chr.Nombre = Nombre;
                    break;
            }
            // This overload never takes a parent, so ParentCharacter is cleared before
            // AgregarCharacter registers the character.
            if (chr != null) { chr.ParentCharacter = null; this.AgregarCharacter(chr); }
            return chr;
        }

        /// <summary>
        /// Same as the two-argument overload, but the given parent goes both to the constructor and
        /// to ParentCharacter.
        /// </summary>
        public override Character CrearCharacter(string Clase, string Nombre, Character parentCharacter)
        {
            Character chr = null;
            Nombre = Nombre.Trim().ToUpper();
            switch (Clase.ToUpper().Trim())
            {
                case "$%^#": // comentario para VS2010
                    break;
                case "SOCCER":
                    chr = new ChrSOCCER((Game1)this.ThisGame, this, parentCharacter);
                    if (chr == null) break; chr.Nombre = Nombre;
                    break;
                case "VOLLEY":
                    chr = new ChrVOLLEY((Game1)this.ThisGame, this, parentCharacter);
                    if (chr == null) break; chr.Nombre = Nombre;
                    break;
                case "BASKET":
                    chr = new ChrBASKET((Game1)this.ThisGame, this, parentCharacter);
                    if (chr == null) break; chr.Nombre = Nombre;
                    break;
            }
            if (chr != null) { chr.ParentCharacter = parentCharacter; this.AgregarCharacter(chr); }
            return chr;
        }

        /// <summary>
        /// Generates a free name: the smallest x from 1 up whose CLASE_x is not a key in
        /// Characters; for "Volley" with VOLLEY_1 and VOLLEY_2 present the loop stops at x = 3,
        /// giving VOLLEY_3.
        /// </summary>
        public override Character CrearCharacter(string Clase)
        {
            Character chr = null;
            string Nombre = Clase.Trim().ToUpper() + "_";
            int x = 1;
            Character parentCharacter = null;
            while (this.Characters.ContainsKey(Nombre + x)) ++x;
            Nombre = Nombre + x;
            switch (Clase.ToUpper().Trim())
            {
                case "$%^#": // comentario para VS2010
                    break;
                case "SOCCER":
                    chr = new ChrSOCCER((Game1)this.ThisGame, this, parentCharacter);
                    if (chr == null) break; chr.Nombre = Nombre;
                    break;
                case "VOLLEY":
                    chr = new ChrVOLLEY((Game1)this.ThisGame, this, parentCharacter);
                    if (chr == null) break; chr.Nombre = Nombre;
                    break;
                case "BASKET":
                    chr = new ChrBASKET((Game1)this.ThisGame, this, parentCharacter);
                    if (chr == null) break; chr.Nombre = Nombre;
                    break;
            }
            if (chr != null) { chr.ParentCharacter = null; this.AgregarCharacter(chr); }
            return chr;
        }

        public override Character CrearCharacter(string Clase, Character parentCharacter)
        {
            Character chr = null;
            // Same free-name search as the one-argument overload, but the result is attached to
            // the given parent.
            string Nombre = Clase.Trim().ToUpper() + "_";
            int x = 1;
            while (this.Characters.ContainsKey(Nombre + x)) ++x;
            Nombre = Nombre + x;
            switch (Clase.ToUpper().Trim())
            {
                case "$%^#": // comentario para VS2010
                    break;
                case "SOCCER":
                    chr = new ChrSOCCER((Game1)this.ThisGame, this, parentCharacter);
                    if (chr == null) break; chr.Nombre = Nombre;
                    break;
                case "VOLLEY":
                    chr = new ChrVOLLEY((Game1)this.ThisGame, this, parentCharacter);
                    if (chr == null) break; chr.Nombre = Nombre;
                    break;
                case "BASKET":
                    chr = new ChrBASKET((Game1)this.ThisGame, this, parentCharacter);
                    if (chr == null) break; chr.Nombre = Nombre;
                    break;
            }
            if (chr != null) { chr.ParentCharacter = parentCharacter; this.AgregarCharacter(chr); }
            return chr;
        }
        
        //Menu variables
        public BallEnum BP1;
        /// <summary>
        /// The ball each virtual player has chosen, None when unchosen; written only through
        /// ChangeSelBall and OnLoad, and read by UpdateMenu to stop both players taking the same
        /// ball.
        /// </summary>
        public BallEnum BP2;
        /// <summary>
        /// When true and the Guide overlay is closed, UpdateMenu loads Juego.Get.SelectedMap;
        /// OnLoad sets it false.
        /// </summary>
        bool _signIn = false;

        public override void OnLoad()
        {
            // Runs on every load of the map, resetting all menu state so nothing carries over from
            // a previous visit.
            XnaGeneral.Edge = 1;
            _signIn = false;
            BP1 = BallEnum.None;
            BP2 = BallEnum.None;
            // ChangeSelBall also sets BP1/BP2, but these calls are what make only the PLAYER1 and
            // PLAYER2 placeholders visible again.
            ChangeSelBall(BallEnum.None, 1);
            ChangeSelBall(BallEnum.None, 2);
            // Clearing both assignments lets a B press on any physical pad leave for MAINMENU
            // until a virtual player is assigned again.
            XNAInput.VP1Assigned = false;
            XNAInput.VP2Assigned = false;
        }

        //Menu Functions
        public void UpdateMenu(GameTime gameTime)
        {
            switch (_state)
            {
                // Player 1 takes X for Basket, A for Soccer, Y for Volley, but only a ball player
                // 2 does not hold; if several are pressed in one frame the last applied wins (Y
                // over A over X).
                case MenuState.Normal:
                    // BALLOON SELECTION - PLAYER 1
                    if (XNAInput.VP1.X && BP2 != BallEnum.Basket) { ChangeSelBall(BallEnum.Basket, 1); }
					if (XNAInput.VP1.A && BP2 != BallEnum.Soccer) { ChangeSelBall(BallEnum.Soccer, 1); }
					if (XNAInput.VP1.Y && BP2 != BallEnum.Volley) { ChangeSelBall(BallEnum.Volley, 1); }
					
                    // Assignment is read before the VP1.B and VP2.B blocks clear it, so a B press
                    // that releases a player does not also leave the menu in that same frame.
                    bool anyVPAssigned = XNAInput.VP1Assigned || XNAInput.VP2Assigned;
                    if (!anyVPAssigned && (XNAInput.P1.B || XNAInput.P2.B || XNAInput.P3.B || XNAInput.P4.B))
                    {
                        Juego.Get.LoadMap("MAINMENU");
                    }
                    // B on a virtual pad drops that player's ball and its assignment.
                    if (XNAInput.VP1.B)
                    {
                        ChangeSelBall(BallEnum.None, 1);
                        XNAInput.VP1Assigned = false;
                    }
                    if (XNAInput.VP2.B)
                    {
                        ChangeSelBall(BallEnum.None, 2);
                        XNAInput.VP2Assigned = false;
                    }
					
                    // BALLOON SELECTION - PLAYER 2
                    if (XNAInput.VP2.X && BP1 != BallEnum.Basket) { ChangeSelBall(BallEnum.Basket, 2); }
                    // Player 2 is handled after player 1, so when both press A in one frame with
                    // nothing chosen, player 1 gets Soccer and player 2's check against BP1 fails,
                    // leaving player 2 unchanged.
                    if (XNAInput.VP2.A && BP1 != BallEnum.Soccer) { ChangeSelBall(BallEnum.Soccer, 2); }
					if (XNAInput.VP2.Y && BP1 != BallEnum.Volley) { ChangeSelBall(BallEnum.Volley, 2); }


                    // SIGN IN NEW PLAYER IF REQUIRED
					if (_signIn && !Guide.IsVisible)
                    {
						// Reached only while _signIn is true and the Guide overlay is not showing.
						Juego.Get.LoadMap(Juego.Get.SelectedMap);
					}
            		
                    // The PRESSSTART prompt is visible exactly while at least one player holds a
                    // ball.
                    if (BP1 != BallEnum.None || BP2 != BallEnum.None)
					{
						Element("PRESSSTART").Visible = true;
						// Start counts only from a player who has picked a ball; for example
						// VP2.Start while BP2 is None does nothing.
						if ((BP1 != BallEnum.None && XNAInput.VP1.Start) ||
							(BP2 != BallEnum.None && XNAInput.VP2.Start))
						{
							// The attempt counter restarts at 1 and both choices, including a
							// None, are handed to Juego.Get for the next map to read.
							Juego.Get.Attempt = 1;
							Juego.Get.BP1 = BP1;
							Juego.Get.BP2 = BP2;
							// Both balls chosen goes to 2PLAYERMODE; a single choice goes to the
							// selected map.
							if (BP1 != BallEnum.None && BP2 != BallEnum.None) Juego.Get.LoadMap("2PLAYERMODE");
							else
							{
								// When Guide.IsTrialMode is false, the MAPA3TRIAL selection is
								// replaced by MAPA3 before it is loaded.
								if (Juego.Get.SelectedMap == "MAPA3TRIAL" && !Guide.IsTrialMode) Juego.Get.SelectedMap = "MAPA3";
								Juego.Get.LoadMap(Juego.Get.SelectedMap);
							}
						}
					}
					else
					{
						Element("PRESSSTART").Visible = false;
					}
                    break;
                // The FEATURELOCKED sprite is set again each frame for as long as this state
                // lasts.
                case MenuState.FeatureLocked:
                    Hud.SetSprite("FEATURELOCKED");
                    bool buyRequested = false;
                    PlayerIndex buyingPlayer = PlayerIndex.One;
                    // These checks run in pad order and each overwrites buyingPlayer, so with
                    // several B presses the highest-numbered pad wins: P2 and P4 together give
                    // PlayerIndex.Four.
                    if (XNAInput.P1.B) { buyingPlayer = PlayerIndex.One; buyRequested = true; }
                    if (XNAInput.P2.B) { buyingPlayer = PlayerIndex.Two; buyRequested = true; }
                    if (XNAInput.P3.B) { buyingPlayer = PlayerIndex.Three; buyRequested = true; }
                    if (XNAInput.P4.B) { buyingPlayer = PlayerIndex.Four; buyRequested = true; }
                    // Start on any pad dismisses the locked screen and returns to selection
                    // without buying.
                    if (XNAInput.P1.Start || XNAInput.P2.Start || XNAInput.P3.Start || XNAInput.P4.Start)
                    {
                        _state = MenuState.Normal;
                        Hud.Clear();
                    }
                    // A buy request is handled after the Start check, so when Start and B come in
                    // the same frame the purchase path still runs.
                    if (buyRequested)
                    {
                        _state = MenuState.Normal;
                        Juego.Get.BuyingPlayer = buyingPlayer;
                        Juego.Get.BuyGame = true;
                        Hud.Clear();
                        Juego.Get.LoadMap("MAINMENU");
                    }
                    break;
            }
        }

        /// <summary>
        /// Shows exactly one of the four elements for that player (placeholder, basket, soccer or
        /// volley) and records the choice; any player number other than 1 or 2 changes nothing.
        /// </summary>
        private void ChangeSelBall(BallEnum newSelect, int player)
        {
            if (player == 1)
            {
                if (newSelect == BallEnum.None)
                {
                    Element("PLAYER1").Visible = true;
                    Element("BASKET1").Visible = false;
                    Element("SOCCER1").Visible = false;
                    Element("VOLLEY1").Visible = false;
                }
                if (newSelect == BallEnum.Basket)
                {
                    Element("PLAYER1").Visible = false;
                    Element("BASKET1").Visible = true;
                    Element("SOCCER1").Visible = false;
                    Element("VOLLEY1").Visible = false;
                }
                if (newSelect == BallEnum.Soccer)
                {
                    Element("PLAYER1").Visible = false;
                    Element("BASKET1").Visible = false;
                    Element("SOCCER1").Visible = true;
                    Element("VOLLEY1").Visible = false;
                }
                if (newSelect == BallEnum.Volley)
                {
                    Element("PLAYER1").Visible = false;
                    Element("BASKET1").Visible = false;
                    Element("SOCCER1").Visible = false;
                    Element("VOLLEY1").Visible = true;
                }
                // Stored even for a value other than the four handled above, in which case no
                // element visibility changes.
                this.BP1 = newSelect;
            }
            if (player == 2)
            {
                if (newSelect == BallEnum.None)
                {
                    Element("PLAYER2").Visible = true;
                    Element("BASKET2").Visible = false;
                    Element("SOCCER2").Visible = false;
                    Element("VOLLEY2").Visible = false;
                }
                if (newSelect == BallEnum.Basket)
                {
                    Element("PLAYER2").Visible = false;
                    Element("BASKET2").Visible = true;
                    Element("SOCCER2").Visible = false;
                    Element("VOLLEY2").Visible = false;
                }
                if (newSelect == BallEnum.Soccer)
                {
                    Element("PLAYER2").Visible = false;
                    Element("BASKET2").Visible = false;
                    Element("SOCCER2").Visible = true;
                    Element("VOLLEY2").Visible = false;
                }
                if (newSelect == BallEnum.Volley)
                {
                    Element("PLAYER2").Visible = false;
                    Element("BASKET2").Visible = false;
                    Element("SOCCER2").Visible = false;
                    Element("VOLLEY2").Visible = true;
                }
                this.BP2 = newSelect;
            }
        }
    }
}
