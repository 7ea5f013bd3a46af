/*
 * Runs a menu map that is left by pressing B on any of pads P1 to P4, which loads MAINMENU. Each
 * frame OnEachFrame calls UpdateMenu, which reads the four pads into locals and tests them;
 * OnStartMap puts the scroll at the origin and GetCharacterPrincipal returns null. The
 * CrearCharacter overloads turn SOCCER, VOLLEY or BASKET into a new character and name it from the
 * argument or as CLASS_n with the lowest free n. They register it through AgregarCharacter, and an
 * unknown class returns null without registering anything.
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
    public class MapCREDITSMENU : XNAMap
    {
        #region Constructors and Destructors

        /// <summary>
        /// Layout comes from CREDITSMENU.galveviaMap. Image paths resolve under "Imagenes\".
        /// </summary>
        public MapCREDITSMENU(Microsoft.Xna.Framework.Game game)
            : base(game, @"Imagenes\")
        {
            OpenMap(@"Maps\CREDITSMENU.galveviaMap");
            ModoDeFisica = ModoDeFisicaEnum.Scum;
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Returns null: no character is reported as principal for this map.
        /// </summary>
        public override Character GetCharacterPrincipal()
        {
            return null;
        }

        public override void OnStartMap()
        {
            // The view starts at (0,0) on every start of the map.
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
        /// Trims and upper-cases both strings, so "Basket" builds ChrBASKET named in upper case. A
        /// null argument throws NullReferenceException. The name is not checked against Characters,
        /// and the character is built with no parent.
        /// </summary>
        public override Character CrearCharacter(string Clase, string Nombre)
        {
            Character chr = null;
            Nombre = Nombre.Trim().ToUpper();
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
            // Only a recognised class reaches AgregarCharacter; otherwise null goes back to the
            // caller.
            if (chr != null)
            {
                AgregarCharacter(chr);
            }
            return chr;
        }

        /// <summary>
        /// The caller's parent is handed to the constructor only; ParentCharacter is not set again
        /// in this overload.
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
        /// Names the character after its class with the lowest free suffix. For example, "volley"
        /// with "VOLLEY_1" already a key of Characters becomes "VOLLEY_2", while an empty map gives
        /// "VOLLEY_1".
        /// </summary>
        public override Character CrearCharacter(string Clase)
        {
            Character chr = null;
            string nombre = Clase.Trim().ToUpper() + "_";
            int i = 1;
            // Stops at the first number not in use, so a gap such as a missing "VOLLEY_1" is
            // reused before higher numbers.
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
        /// A generated CLASS_n name combined with the caller's parent.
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
                // The parent is set on the property as well as passed to the constructor, and this
                // happens before registration.
                chr.ParentCharacter = parentCharacter;
                AgregarCharacter(chr);
            }
            return chr;
        }

        public void UpdateMenu(GameTime gameTime)
        {
            // The four pads are read once into locals, and the test below works only on those.
            XNAInput.PadInfo P1 = XNAInput.P1, P2 = XNAInput.P2, P3 = XNAInput.P3, P4 = XNAInput.P4;

            // B on any pad counts, with no preference between players.
            if (P1.B || P2.B || P3.B || P4.B)
            {
                Juego.Get.LoadMap("MAINMENU");
            }
        }

        #endregion
    }
}
