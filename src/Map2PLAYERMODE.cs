/*
 * Drives a menu map where a press on either virtual pad picks cooperative or competitive play,
 * then loads whatever map is already held in Juego.Get.SelectedMap. The engine's per-frame
 * OnEachFrame hands off to UpdateMenu, and that is the only handler here that reacts to input. The
 * map reports no principal character, ScrollManager.Character is cleared both at load and on every
 * frame, and OnStartMap pins the view at the origin. The four CrearCharacter overloads turn
 * SOCCER, VOLLEY or BASKET into a new character and register it with AgregarCharacter, either
 * under a given name or under a generated CLASS_n name.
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
    public class Map2PLAYERMODE : XNAMap
    {
        #region Constructors and Destructors

        /// <summary>
        /// Layout comes from 2PLAYERMODE.galveviaMap. Image paths resolve under "Imagenes\".
        /// </summary>
        public Map2PLAYERMODE(Microsoft.Xna.Framework.Game game)
            : base(game, @"Imagenes\")
        {
            OpenMap(@"Maps\2PLAYERMODE.galveviaMap");
            ModoDeFisica = ModoDeFisicaEnum.Scum;
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Returns null, so no character is reported as the one this map is built around.
        /// </summary>
        public override Character GetCharacterPrincipal()
        {
            return null;
        }

        public override void OnStartMap()
        {
            // Puts the view at (0,0) every time the map starts, whatever scroll was set before.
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
        /// Class and name are trimmed and upper-cased, so " soccer " selects ChrSOCCER and "Ball"
        /// is stored as "BALL"; a null argument throws NullReferenceException at Trim or ToUpper.
        /// Any other class leaves chr null, so nothing is registered and null is returned. The
        /// given name is not probed against Characters the way the generated names are.
        /// </summary>
        public override Character CrearCharacter(string Clase, string Nombre)
        {
            Character chr = null;
            Nombre = Nombre.Trim().ToUpper();
            // Always null here, so the character is built with no parent.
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
            // This guard is what lets an unknown class return null without calling
            // AgregarCharacter.
            if (chr != null)
            {
                AgregarCharacter(chr);
            }
            return chr;
        }

        /// <summary>
        /// Same class mapping as the two-string overload, but the caller's parent goes to the
        /// constructor; ParentCharacter is not assigned again afterwards.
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
        /// The name is the upper-cased class, then "_", then the lowest number from 1 that is not
        /// yet a key of Characters. For example, with "SOCCER_1" and "SOCCER_2" present, "soccer"
        /// yields "SOCCER_3"; with only "SOCCER_2" present it yields "SOCCER_1", because the probe
        /// stops at the first gap.
        /// </summary>
        public override Character CrearCharacter(string Clase)
        {
            Character chr = null;
            string nombre = Clase.Trim().ToUpper() + "_";
            int i = 1;
            // The number is worked out before the class is checked, and it is dropped when the
            // class turns out to be unknown.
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
        /// Combines the generated CLASS_n name with a parent supplied by the caller.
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
                // The parent is passed to the constructor and also set on the property, both
                // before the character is registered.
                chr.ParentCharacter = parentCharacter;
                AgregarCharacter(chr);
            }
            return chr;
        }

        /// <summary>
        /// ScrollManager is cleared before base.OnLoad runs, and UpdateMenu clears it again on
        /// every frame, so no character stays attached while this map is active.
        /// </summary>
        public override void OnLoad()
        {
            ScrollManager.Character = null;
            base.OnLoad();
        }

        /// <summary>
        /// Polled every frame. Both branches set ModoCooperativo before they call LoadMap, and they
        /// share the same trial-map swap.
        /// </summary>
        public void UpdateMenu(GameTime gameTime)
        {
            ScrollManager.Character = null;

            if (XNAInput.VP1.B || XNAInput.VP2.B)
            {
                Juego.Get.ModoCooperativo = true;
                // Guide.IsTrialMode is false in a purchased game, so a stored "MAPA3TRIAL" is
                // rewritten to "MAPA3" and stays that way in SelectedMap. In trial mode the trial
                // map loads unchanged.
                if (Juego.Get.SelectedMap == "MAPA3TRIAL" && !Guide.IsTrialMode)
                {
                    Juego.Get.SelectedMap = "MAPA3";
                }
                Juego.Get.LoadMap(Juego.Get.SelectedMap);
            }
            // Y picks competitive mode. If B and Y are both down on the same frame, B wins.
            else if (XNAInput.VP1.Y || XNAInput.VP2.Y)
            {
                Juego.Get.ModoCooperativo = false;
                if (Juego.Get.SelectedMap == "MAPA3TRIAL" && !Guide.IsTrialMode)
                {
                    Juego.Get.SelectedMap = "MAPA3";
                }
                Juego.Get.LoadMap(Juego.Get.SelectedMap);
            }
        }

        #endregion
    }
}
