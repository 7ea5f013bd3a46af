using System;
using ProjectMercury;

namespace XnaAnimationCreator
{
    /// <summary>
    /// Map for the first level: loads its tile map, places the soccer-ball character at its start
    /// point and switches to platformer physics once the map starts.
    /// </summary>
    public class MapMAPA1 : XNAMap
    {
        public MapMAPA1(Microsoft.Xna.Framework.Game game) : base(game, @"Imagenes\")
        {
            // The map file has to be opened before any character is created, because characters
            // are built against this map and added to its character table.
            this.OpenMap(@"Maps\MAPA1.galveviaMap");
            // Scum is the physics mode while the map is being built; OnStartMap swaps it for the
            // platformer mode, so characters are not run by the platformer physics during setup.
            this.ModoDeFisica = XNAMap.ModoDeFisicaEnum.Scum;

            Character mainCharacter;
            // The name given here must match the key used by GetCharacterPrincipal and the name
            // checks in the Character handlers; the one-argument CrearCharacter would instead
            // produce SOCCER_1, SOCCER_2 and so on.
            mainCharacter = this.CrearCharacter("SOCCER", "SOCCER_1");
            // Start position in map pixels; if these values move outside the map area, the
            // character starts off the level.
            mainCharacter.PositionX = 404;
            mainCharacter.PositionY = 2326;
            mainCharacter.HeightPos = MapaFlag.EnumHeightPos.Low;
        }

        //Obten el personaje principal del mapa
        public override Character GetCharacterPrincipal()
        {
            // Throws KeyNotFoundException if no character named SOCCER_1 was added, for example if
            // the constructor's CrearCharacter call is changed to another name or class.
            return this.Characters["SOCCER_1"];
        }

        public override void OnStartMap()
        {
            try
            {
                // Physics mode switches here rather than in the constructor, so the platformer
                // behaviour begins only when the map is actually started.
                this.ModoDeFisica = XNAMap.ModoDeFisicaEnum.PlataformerSinMotorTileGrid;
            }
            catch (Exception e)
            {
                XnaGeneral.DisplayError(e.Message);
            }
        }

        //Esta funcion es llamada cada vez que se genera un mensaje al mapa
        public override void OnMessage(object sender, string msg, double[] numParams, string[] strParams)
        {
            // Normalises the message to upper case without surrounding spaces, so any later
            // comparisons should be written in upper case; as it stands the result is not used.
            msg = msg.ToUpper().Trim();
        }

        //Esta funcion es llamada cada vez que el cuadro es actualizado
        public override void OnEachFrame(Microsoft.Xna.Framework.GameTime gameTime)
        {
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
            // Flag names are normalised so that later comparisons ignore case and padding; this
            // line sits outside the try, so a null FlagName would throw to the caller instead of
            // being displayed.
            string flagName = flag.FlagName.Trim().ToUpper();
            try
            {
            }
            catch (Exception e)
            {
                XnaGeneral.DisplayError(e.Message);
            }
        }

        //Esta funcion se invoca cuando un jugador hable con la bandera
        public override void FlagOnTalk(MapaFlag flag, Character Chr, int time)
        {
            string flagName = flag.FlagName.Trim().ToUpper();
            try
            {
            }
            catch (Exception e)
            {
                XnaGeneral.DisplayError(e.Message);
            }
        }

        //Esta funcion se invoca cuando un jugador realice un Accion con la bandera
        public override void FlagOnAction(MapaFlag flag, Character Chr, int time)
        {
            string flagName = flag.FlagName.Trim().ToUpper();
            try
            {
            }
            catch (Exception e)
            {
                XnaGeneral.DisplayError(e.Message);
            }
        }

        //Esta funcion se invoca cuando el jugador use un item en la bandera
        public override void FlagOnUseItem(MapaFlag flag, Character Chr, InventoryItem item, int time)
        {
            string flagName = flag.FlagName.Trim().ToUpper();
            try
            {
            }
            catch (Exception e)
            {
                XnaGeneral.DisplayError(e.Message);
            }
        }

        //Esta funcion se invoca cuando un jugador realice un Look en la bandera
        public override void FlagOnLook(MapaFlag flag, Character Chr, int time)
        {
            string flagName = flag.FlagName.Trim().ToUpper();
            try
            {
            }
            catch (Exception e)
            {
                XnaGeneral.DisplayError(e.Message);
            }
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
            try
            {
                // Only SOCCER_1 gets past this check; handlers for any other character return
                // here.
                if (me.Nombre != "SOCCER_1")
                {
                    return;
                }
            }
            catch (Exception e)
            {
                XnaGeneral.DisplayError(e.Message);
            }
        }

        //Esta funcion se invoca cuando un jugador realice una acción con el personaje
        public override void CharacterOnAction(Character me, Character Chr, int time)
        {
            try
            {
                if (me.Nombre != "SOCCER_1")
                {
                    return;
                }
            }
            catch (Exception e)
            {
                XnaGeneral.DisplayError(e.Message);
            }
        }

        //Esta funcion se invoca cuando el jugador use un item en el personaje
        public override void CharacterOnUseItem(Character me, Character Chr, InventoryItem item, int time)
        {
            try
            {
                if (me.Nombre != "SOCCER_1")
                {
                    return;
                }
            }
            catch (Exception e)
            {
                XnaGeneral.DisplayError(e.Message);
            }
        }

        //Esta funcion se invoca cuando un jugador realice un Look un personaje
        public override void CharacterOnLook(Character me, Character Chr, int time)
        {
            try
            {
                if (me.Nombre != "SOCCER_1")
                {
                    return;
                }
            }
            catch (Exception e)
            {
                XnaGeneral.DisplayError(e.Message);
            }
        }

        /// <summary>
        /// Factory for the character classes this map knows about. The name is trimmed and
        /// upper-cased, and an unknown class returns null without adding anything.
        /// </summary>
        public override Character CrearCharacter(string Clase, string Nombre)
        {
            Character chr = null;
            Nombre = Nombre.Trim().ToUpper();
            Character parentCharacter = null;
            switch (Clase.ToUpper().Trim())
            {
                // This placeholder case matches no real class; it only keeps the switch non-empty.
                case "$%^#": // comentario para VS2010
                    break;
                case "SOCCER":
                    chr = new ChrSOCCER((Game1)this.ThisGame, this, parentCharacter);
                    chr.Nombre = Nombre;
                    break;
                case "VOLLEY":
                    chr = new ChrVOLLEY((Game1)this.ThisGame, this, parentCharacter);
                    chr.Nombre = Nombre;
                    break;
                case "BASKET":
                    chr = new ChrBASKET((Game1)this.ThisGame, this, parentCharacter);
                    chr.Nombre = Nombre;
                    break;
            }
            if (chr != null) this.AgregarCharacter(chr);
            return chr;
        }

        /// <summary>
        /// Same as the two-argument factory, but the parent is passed to the constructor; unlike
        /// the no-name overloads, ParentCharacter is not set again afterwards.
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
                    chr.Nombre = Nombre;
                    break;
                case "VOLLEY":
                    chr = new ChrVOLLEY((Game1)this.ThisGame, this, parentCharacter);
                    chr.Nombre = Nombre;
                    break;
                case "BASKET":
                    chr = new ChrBASKET((Game1)this.ThisGame, this, parentCharacter);
                    chr.Nombre = Nombre;
                    break;
            }
            if (chr != null) this.AgregarCharacter(chr);
            return chr;
        }

        /// <summary>
        /// Builds a unique name from the class: with SOCCER_1 and SOCCER_2 already present,
        /// "soccer" becomes SOCCER_3. The name is chosen before the class is checked, so an unknown
        /// class still returns null.
        /// </summary>
        public override Character CrearCharacter(string Clase)
        {
            Character chr = null;
            // The name prefix is trimmed and upper-cased like the switch key, so " Soccer" and
            // "SOCCER" share the same numbering.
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
                    chr.Nombre = Nombre;
                    break;
                case "VOLLEY":
                    chr = new ChrVOLLEY((Game1)this.ThisGame, this, parentCharacter);
                    chr.Nombre = Nombre;
                    break;
                case "BASKET":
                    chr = new ChrBASKET((Game1)this.ThisGame, this, parentCharacter);
                    chr.Nombre = Nombre;
                    break;
            }
            if (chr != null) this.AgregarCharacter(chr);
            return chr;
        }

        public override Character CrearCharacter(string Clase, Character parentCharacter)
        {
            Character chr = null;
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
                    chr.Nombre = Nombre;
                    break;
                case "VOLLEY":
                    chr = new ChrVOLLEY((Game1)this.ThisGame, this, parentCharacter);
                    chr.Nombre = Nombre;
                    break;
                case "BASKET":
                    chr = new ChrBASKET((Game1)this.ThisGame, this, parentCharacter);
                    chr.Nombre = Nombre;
                    break;
            }
            // The parent is given to the constructor and also set again on the property before the
            // character is added.
            if (chr != null) { chr.ParentCharacter = parentCharacter; this.AgregarCharacter(chr); }
            return chr;
        }
    }
}
