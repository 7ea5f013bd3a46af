/*
 * Runs a menu map that waits for B on any of the four pads P1 to P4 and then loads MAINMENU.
 * OnEachFrame passes each frame to UpdateMenu, the only handler here that reads input; OnStartMap
 * sets the scroll to the origin and GetCharacterPrincipal reports no character. The four
 * CrearCharacter overloads map SOCCER, VOLLEY or BASKET to a new character. Each names it from the
 * argument or as CLASS_n with the lowest free n, sets ParentCharacter explicitly, and registers it
 * with AgregarCharacter. An unknown class gives null and registers nothing.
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
    public class MapCONTROLSMENU : XNAMap
    {
        #region Constructors and Destructors

        /// <summary>
        /// Layout comes from CONTROLSMENU.galveviaMap. Image paths resolve under "Imagenes\".
        /// </summary>
        public MapCONTROLSMENU(Microsoft.Xna.Framework.Game game)
            : base(game, @"Imagenes\")
        {
            OpenMap(@"Maps\CONTROLSMENU.galveviaMap");
            ModoDeFisica = ModoDeFisicaEnum.Scum;
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// No principal character is reported for this map.
        /// </summary>
        public override Character GetCharacterPrincipal()
        {
            return null;
        }

        public override void OnStartMap()
        {
            // Resets the view to the origin each time the map starts.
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
        /// Class and name are trimmed and upper-cased before use, so "Volley" and " VOLLEY" both
        /// pick ChrVOLLEY and the name is stored in upper case. A null argument throws
        /// NullReferenceException. The name is used as given, with no probe of Characters.
        /// </summary>
        public override Character CrearCharacter(string Clase, string Nombre)
        {
            Character chr = null;
            Nombre = Nombre.Trim().ToUpper();
            // Null parent for this overload; the same null is written to ParentCharacter before
            // registration.
            Character parentCharacter = null;
            switch (Clase.ToUpper().Trim())
            {
                case ("SOCCER"):
                    chr = new ChrSOCCER((Game1)this.ThisGame, this, parentCharacter);
                    if (chr != null)
                    {
                        chr.Nombre = Nombre;
                    }
                    break;
                case ("VOLLEY"):
                    chr = new ChrVOLLEY((Game1)this.ThisGame, this, parentCharacter);
                    if (chr != null)
                    {
                        chr.Nombre = Nombre;
                    }
                    break;
                case ("BASKET"):
                    chr = new ChrBASKET((Game1)this.ThisGame, this, parentCharacter);
                    if (chr != null)
                    {
                        chr.Nombre = Nombre;
                    }
                    break;
            }
            // Registration happens only for a recognised class, and only after the name and parent
            // are set.
            if (chr != null)
            {
                chr.ParentCharacter = null;
                AgregarCharacter(chr);
            }
            return chr;
        }

        /// <summary>
        /// Like the two-string overload, but the caller's parent reaches both the constructor and
        /// ParentCharacter before AgregarCharacter runs.
        /// </summary>
        public override Character CrearCharacter(string Clase, string Nombre, Character parentCharacter)
        {
            Character chr = null;
            Nombre = Nombre.Trim().ToUpper();
            switch (Clase.ToUpper().Trim())
            {
                case ("SOCCER"):
                    chr = new ChrSOCCER((Game1)this.ThisGame, this, parentCharacter);
                    if (chr != null)
                    {
                        chr.Nombre = Nombre;
                    }
                    break;
                case ("VOLLEY"):
                    chr = new ChrVOLLEY((Game1)this.ThisGame, this, parentCharacter);
                    if (chr != null)
                    {
                        chr.Nombre = Nombre;
                    }
                    break;
                case ("BASKET"):
                    chr = new ChrBASKET((Game1)this.ThisGame, this, parentCharacter);
                    if (chr != null)
                    {
                        chr.Nombre = Nombre;
                    }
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
        /// The name is built from the class. For example, "basket" gives the prefix "BASKET_", and
        /// i climbs from 1 until "BASKET_" + i is not a key of Characters. With "BASKET_1" taken
        /// and "BASKET_2" free, the result is "BASKET_2".
        /// </summary>
        public override Character CrearCharacter(string Clase)
        {
            Character chr = null;
            string nombre = Clase.Trim().ToUpper() + "_";
            int i = 1;
            // i only grows, so the loop ends at the first free number and higher numbers are never
            // examined.
            while (this.Characters.ContainsKey(nombre + i))
            {
                i++;
            }
            // The number is fixed before the class is checked, and it goes unused if the class is
            // unknown.
            nombre = nombre + i;
            Character parentCharacter = null;
            switch (Clase.ToUpper().Trim())
            {
                case ("SOCCER"):
                    chr = new ChrSOCCER((Game1)this.ThisGame, this, parentCharacter);
                    if (chr != null)
                    {
                        chr.Nombre = nombre;
                    }
                    break;
                case ("VOLLEY"):
                    chr = new ChrVOLLEY((Game1)this.ThisGame, this, parentCharacter);
                    if (chr != null)
                    {
                        chr.Nombre = nombre;
                    }
                    break;
                case ("BASKET"):
                    chr = new ChrBASKET((Game1)this.ThisGame, this, parentCharacter);
                    if (chr != null)
                    {
                        chr.Nombre = nombre;
                    }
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
        /// A generated CLASS_n name plus a caller-given parent, which is passed to the constructor
        /// and also set on ParentCharacter.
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
                    if (chr != null)
                    {
                        chr.Nombre = nombre;
                    }
                    break;
                case ("VOLLEY"):
                    chr = new ChrVOLLEY((Game1)this.ThisGame, this, parentCharacter);
                    if (chr != null)
                    {
                        chr.Nombre = nombre;
                    }
                    break;
                case ("BASKET"):
                    chr = new ChrBASKET((Game1)this.ThisGame, this, parentCharacter);
                    if (chr != null)
                    {
                        chr.Nombre = nombre;
                    }
                    break;
            }
            if (chr != null)
            {
                // The parent is set before AgregarCharacter, so it is already in place when the
                // character is registered.
                chr.ParentCharacter = parentCharacter;
                AgregarCharacter(chr);
            }
            return chr;
        }

        /// <summary>
        /// Checked once per frame. B on any of the four pads returns to MAINMENU; no other button
        /// is read, so everything else leaves this map where it is.
        /// </summary>
        public void UpdateMenu(GameTime gameTime)
        {
            if (XNAInput.P1.B || XNAInput.P2.B || XNAInput.P3.B || XNAInput.P4.B)
            {
                Juego.Get.LoadMap("MAINMENU");
            }
            
        }

        #endregion
    }
}
