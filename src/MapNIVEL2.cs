using System;
using ProjectMercury;

namespace XnaAnimationCreator
{
    /// <summary>
    /// Map for the second level. It has the same setup as the first level with its own map file and
    /// start point, but its factory only knows the SOCCER class.
    /// </summary>
    public class MapNIVEL2 : XNAMap
    {
        public MapNIVEL2(Microsoft.Xna.Framework.Game game) : base(game, @"Imagenes\")
        {
            // The map must be opened before the character is created, because CrearCharacter adds
            // the character to this map's table.
            this.OpenMap(@"Maps\NIVEL2.galveviaMap");
            this.ModoDeFisica = XNAMap.ModoDeFisicaEnum.Scum;

            Character mainCharacter;
            mainCharacter = this.CrearCharacter("SOCCER", "SOCCER_1");
            // Start position in map pixels for this level, using the same Low height layer as the
            // first level.
            mainCharacter.PositionX = 397;
            mainCharacter.PositionY = 2432;
            mainCharacter.HeightPos = MapaFlag.EnumHeightPos.Low;
        }

        //Obten el personaje principal del mapa
        public override Character GetCharacterPrincipal()
        {
            // Throws if SOCCER_1 is missing; the constructor must keep creating it under exactly
            // this name.
            return this.Characters["SOCCER_1"];
}

        public override void OnStartMap()
        {
            try
            {
                // Platformer physics starts only when the map starts, replacing the Scum mode set
                // during construction.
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

        public override Character CrearCharacter(string Clase, string Nombre)
        {
            Character chr = null;
            Nombre = Nombre.Trim().ToUpper();
            Character parentCharacter = null;
            // Only SOCCER is accepted on this map; VOLLEY or BASKET return null, so any caller
            // must handle null.
            switch (Clase.ToUpper().Trim())
            {
                case "$%^#": // comentario para VS2010
                    break;
                case "SOCCER":
                    chr = new ChrSOCCER((Game1)this.ThisGame, this, parentCharacter);
                    chr.Nombre = Nombre;
                    break;
            }
            if (chr != null) this.AgregarCharacter(chr);
            return chr;
        }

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
            }
            if (chr != null) this.AgregarCharacter(chr);
            return chr;
        }

        /// <summary>
        /// Picks the first free suffix starting at 1: with an empty table the name is SOCCER_1.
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
            }
            // The parent is given to the constructor and then set again on ParentCharacter before
            // the character is added.
            if (chr != null) { chr.ParentCharacter = parentCharacter; this.AgregarCharacter(chr); }
            return chr;
        }
    }
}
