/*
 * Runs a room that shows which of twelve medals are set and returns to MAINMENU when B or Back is
 * pressed on any of pads P1 to P4. OnLoad sets XnaGeneral.Edge and makes each medal element
 * visible only when the matching Medals flag is true. After that, OnEachFrame calls UpdateMenu,
 * which calls Medals.Update on every frame before it checks the pads. OnStartMap sets the scroll
 * to the origin and no principal character is reported. CrearCharacter builds SOCCER, VOLLEY or
 * BASKET characters and registers them through AgregarCharacter, returning null for any other
 * class.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using XnaAnimationCreator;

namespace XnaAnimationCreator
{
    public class MapMEDALSROOM : XNAMap
    {
        #region Constructors and Destructors

        /// <summary>
        /// Image paths resolve under "Imagenes\". The layout, including the twelve medal elements
        /// OnLoad looks up by name, comes from MEDALSROOM.galveviaMap.
        /// </summary>
        public MapMEDALSROOM(Microsoft.Xna.Framework.Game game)
            : base(game, @"Imagenes\")
        {
            OpenMap(@"Maps\MEDALSROOM.galveviaMap");
            ModoDeFisica = ModoDeFisicaEnum.Scum;
        }

        #endregion

        #region Public Enums

        public enum StateEnum
        {
            Menu,
            AboutToExit
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// No principal character is reported for this room.
        /// </summary>
        public override Character GetCharacterPrincipal()
        {
            return null;
        }

        public override void OnStartMap()
        {
            // Puts the view at the origin on every start.
            Scroll = new Point(0, 0);
        }

        #endregion

        #region Methods

        public override void OnMessage(object sender, string msg, double[] numParams, string[] strParams)
        {
            msg = msg.ToUpper().Trim();
        }

        public override void OnEachFrame(GameTime gameTime)
        {
            UpdateMenu(gameTime);
        }

        public override void OnDialogCommand(string dialogFrom, string cmd)
        {
        }

        public override void OnClock(Clock clock)
        {
        }

        public override void FlagCollision(MapaFlag flag, Character Chr)
        {
            string flagName = flag.FlagName.Trim().ToUpper();
        }

        public override void FlagOnTalk(MapaFlag flag, Character Chr, int time)
        {
            string flagName = flag.FlagName.Trim().ToUpper();
        }

        public override void FlagOnAction(MapaFlag flag, Character Chr, int time)
        {
            string flagName = flag.FlagName.Trim().ToUpper();
        }

        public override void FlagOnUseItem(MapaFlag flag, Character Chr, InventoryItem item, int time)
        {
            string flagName = flag.FlagName.Trim().ToUpper();
        }

        public override void FlagOnLook(MapaFlag flag, Character Chr, int time)
        {
            string flagName = flag.FlagName.Trim().ToUpper();
        }

        public override void ElementOnTalk(MapElement ele, Character Chr, int time)
        {

            bool Is1S1 = ele.Nombre == "1S1";
            bool Is1G1 = ele.Nombre == "1G1";
            bool Is1G2 = ele.Nombre == "1G2";
            bool Is1S2 = ele.Nombre == "1S2";
            bool Is2S1 = ele.Nombre == "2S1";
            bool Is2G1 = ele.Nombre == "2G1";
            bool Is2G2 = ele.Nombre == "2G2";
            bool Is2S2 = ele.Nombre == "2S2";
            bool Is3S1 = ele.Nombre == "3S1";
            bool Is3G1 = ele.Nombre == "3G1";
            bool Is3G2 = ele.Nombre == "3G2";
            bool Is3S2 = ele.Nombre == "3S2";
        }

        public override void ElementOnAction(MapElement ele, Character Chr, int time)
        {
            bool Is1S1 = ele.Nombre == "1S1";
            bool Is1G1 = ele.Nombre == "1G1";
            bool Is1G2 = ele.Nombre == "1G2";
            bool Is1S2 = ele.Nombre == "1S2";
            bool Is2S1 = ele.Nombre == "2S1";
            bool Is2G1 = ele.Nombre == "2G1";
            bool Is2G2 = ele.Nombre == "2G2";
            bool Is2S2 = ele.Nombre == "2S2";
            bool Is3S1 = ele.Nombre == "3S1";
            bool Is3G1 = ele.Nombre == "3G1";
            bool Is3G2 = ele.Nombre == "3G2";
            bool Is3S2 = ele.Nombre == "3S2";
        }

        public override void ElementOnLook(MapElement ele, Character Chr, int time)
        {
            bool Is1S1 = ele.Nombre == "1S1";
            bool Is1G1 = ele.Nombre == "1G1";
            bool Is1G2 = ele.Nombre == "1G2";
            bool Is1S2 = ele.Nombre == "1S2";
            bool Is2S1 = ele.Nombre == "2S1";
            bool Is2G1 = ele.Nombre == "2G1";
            bool Is2G2 = ele.Nombre == "2G2";
            bool Is2S2 = ele.Nombre == "2S2";
            bool Is3S1 = ele.Nombre == "3S1";
            bool Is3G1 = ele.Nombre == "3G1";
            bool Is3G2 = ele.Nombre == "3G2";
            bool Is3S2 = ele.Nombre == "3S2";
        }

        public override void ElementOnUseItem(MapElement ele, Character Chr, InventoryItem item, int time)
        {
            bool Is1S1 = ele.Nombre == "1S1";
            bool Is1G1 = ele.Nombre == "1G1";
            bool Is1G2 = ele.Nombre == "1G2";
            bool Is1S2 = ele.Nombre == "1S2";
            bool Is2S1 = ele.Nombre == "2S1";
            bool Is2G1 = ele.Nombre == "2G1";
            bool Is2G2 = ele.Nombre == "2G2";
            bool Is2S2 = ele.Nombre == "2S2";
            bool Is3S1 = ele.Nombre == "3S1";
            bool Is3G1 = ele.Nombre == "3G1";
            bool Is3G2 = ele.Nombre == "3G2";
            bool Is3S2 = ele.Nombre == "3S2";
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
        /// Class and name are trimmed and upper-cased, so " soccer " selects ChrSOCCER and the name
        /// is stored in upper case. A null argument throws NullReferenceException. The name is used
        /// without a Characters lookup.
        /// </summary>
        public override Character CrearCharacter(string Clase, string Nombre)
        {
            Character chr = null;
            Nombre = Nombre.Trim().ToUpper();
            // Always null, so the character has no parent.
            Character parentCharacter = null;
            switch (Clase.ToUpper().Trim())
            {
                case ("SOCCER"):
                    chr = new ChrSOCCER((Game1)this.ThisGame, this, parentCharacter);
                    chr.Nombre = Nombre;
                    break;
                case ("VOLLEY"):
                    chr = new ChrVOLLEY((Game1)this.ThisGame, this, parentCharacter);
                    chr.Nombre = Nombre;
                    break;
                case ("BASKET"):
                    chr = new ChrBASKET((Game1)this.ThisGame, this, parentCharacter);
                    chr.Nombre = Nombre;
                    break;
            }
            // Only a created character is registered; an unrecognised class ends with null and no
            // call to AgregarCharacter.
            if (chr != null)
            {
                AgregarCharacter(chr);
            }
            return chr;
        }

        /// <summary>
        /// The caller's parent goes only to the constructor; ParentCharacter is not reassigned
        /// here.
        /// </summary>
        public override Character CrearCharacter(string Clase, string Nombre, Character parentCharacter)
        {
            Character chr = null;
            Nombre = Nombre.Trim().ToUpper();
            switch (Clase.ToUpper().Trim())
            {
                case ("SOCCER"):
                    chr = new ChrSOCCER((Game1)this.ThisGame, this, parentCharacter);
                    chr.Nombre = Nombre;
                    break;
                case ("VOLLEY"):
                    chr = new ChrVOLLEY((Game1)this.ThisGame, this, parentCharacter);
                    chr.Nombre = Nombre;
                    break;
                case ("BASKET"):
                    chr = new ChrBASKET((Game1)this.ThisGame, this, parentCharacter);
                    chr.Nombre = Nombre;
                    break;
            }
            if (chr != null)
            {
                AgregarCharacter(chr);
            }
            return chr;
        }

        /// <summary>
        /// Generates CLASS_n with the lowest free n from 1. For example, with "BASKET_1" and
        /// "BASKET_3" in Characters, "basket" becomes "BASKET_2".
        /// </summary>
        public override Character CrearCharacter(string Clase)
        {
            Character chr = null;
            string nombre = Clase.Trim().ToUpper() + "_";
            int i = 1;
            // The probe ends at the first missing key, so gaps are filled before the count runs
            // past the highest existing number.
            while (this.Characters.ContainsKey(nombre + i))
            {
                i++;
            }
            nombre = nombre + i;
            Character parentCharacter = null;
            switch (Clase.ToUpper().Trim())
            {
                case ("SOCCER"):
                    chr = new ChrSOCCER((Game1)this.ThisGame, this, parentCharacter);
                    chr.Nombre = nombre;
                    break;
                case ("VOLLEY"):
                    chr = new ChrVOLLEY((Game1)this.ThisGame, this, parentCharacter);
                    chr.Nombre = nombre;
                    break;
                case ("BASKET"):
                    chr = new ChrBASKET((Game1)this.ThisGame, this, parentCharacter);
                    chr.Nombre = nombre;
                    break;
            }
            if (chr != null)
            {
                AgregarCharacter(chr);
            }
            return chr;
        }

        /// <summary>
        /// Generated CLASS_n name plus a caller-given parent.
        /// </summary>
        public override Character CrearCharacter(string Clase, Character parentCharacter)
        {
            Character chr = null;
            string nombre = Clase.Trim().ToUpper() + "_";
            int i = 1;
            while (this.Characters.ContainsKey(nombre + i))
            {
                i++;
            }
            nombre = nombre + i;
            switch (Clase.ToUpper().Trim())
            {
                case ("SOCCER"):
                    chr = new ChrSOCCER((Game1)this.ThisGame, this, parentCharacter);
                    chr.Nombre = nombre;
                    break;
                case ("VOLLEY"):
                    chr = new ChrVOLLEY((Game1)this.ThisGame, this, parentCharacter);
                    chr.Nombre = nombre;
                    break;
                case ("BASKET"):
                    chr = new ChrBASKET((Game1)this.ThisGame, this, parentCharacter);
                    chr.Nombre = nombre;
                    break;
            }
            if (chr != null)
            {
                // The parent is written to the property before AgregarCharacter, in addition to
                // being passed to the constructor.
                chr.ParentCharacter = parentCharacter;
                AgregarCharacter(chr);
            }
            return chr;
        }

        /// <summary>
        /// Sets the medal visibility once when the map loads, from the current Medals flags.
        /// </summary>
        public override void OnLoad()
        {
            // Set to 1f on every load of this room, replacing whatever value was there before.
            XnaGeneral.Edge = 1f;

            // Each string must match an element name in the MEDALSROOM layout exactly, because
            // Element looks it up by that name. The twelve assignments do not depend on each
            // other, so their order does not matter. Visibility is written only here, so a flag
            // that changes after load is not reflected until OnLoad runs again.
            this.Element("1G1").Visible = Medals.Medal1G1;
            this.Element("2G1").Visible = Medals.Medal2G1;
            this.Element("3G1").Visible = Medals.Medal3G1;
            this.Element("1G2").Visible = Medals.Medal1G2;
            this.Element("2G2").Visible = Medals.Medal2G2;
            this.Element("3G2").Visible = Medals.Medal3G2;
            this.Element("1S1").Visible = Medals.Medal1S1;
            this.Element("2S1").Visible = Medals.Medal2S1;
            this.Element("3S1").Visible = Medals.Medal3S1;
            this.Element("1S2").Visible = Medals.Medal1S2;
            this.Element("2S2").Visible = Medals.Medal2S2;
            this.Element("3S2").Visible = Medals.Medal3S2;
        }

        /// <summary>
        /// Polled every frame through OnEachFrame.
        /// </summary>
        public void UpdateMenu(GameTime gameTime)
        {
            XNAInput.PadInfo P1 = XNAInput.P1, P2 = XNAInput.P2, P3 = XNAInput.P3, P4 = XNAInput.P4;
            // Runs on every frame whether or not a button is down, and before the exit check, so
            // it also runs on the frame that calls LoadMap.
            Medals.Update();

            // Back and B act the same here, and any of the four pads counts, with no per-player
            // filter.
            if (P1.Back || P1.B || P2.Back || P2.B || P3.Back || P3.B || P4.Back || P4.B)
            {
                Juego.Get.LoadMap("MAINMENU");
            }
        }

        #endregion
    }
}
