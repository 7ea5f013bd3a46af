using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;

namespace XnaAnimationCreator
{
    /// <summary>
    /// Mapa Principal
    /// </summary>
    public class MapBEATMENU : XNAMap
    {
        #region Constructor
        /// <summary>
        /// Mapa Principal
        /// </summary>
        ///<param name="game">Instancia XNA</param>
        public MapBEATMENU(Microsoft.Xna.Framework.Game game) : base(game, "Imagenes\\")
        {
            //Cargamos el mapa
            this.OpenMap("Maps\\BEATMENU.galveviaMap");
            // The physics mode is set after the map file is opened, as the last step of
            // construction.
            this.ModoDeFisica = ModoDeFisicaEnum.Scum;
        }
        #endregion

        #region Manejo de Eventos
        /// <summary>
        /// Evento para solicitar el Personaje principal
        /// </summary>
        public override Character GetCharacterPrincipal()
        {
            //No hay Principal
            return null;
        }

        /// <summary>
        /// Evento de Inicialización del mapa
        /// </summary>
        public override void OnStartMap()
        {
            // Keeps the view at the origin, so the fixed menu layout is shown from its top-left
            // corner whenever the map starts.
            Scroll = new Point(0, 0);
        }

        /// <summary>
        /// Evento del manejador de Mensajes
        /// </summary>
        /// <param name="sender">Objeto que envia</param>
        /// <param name="msg">Mensaje</param>
        /// <param name="numParams">Parametros numericos</param>
        /// <param name="strParams">Parametros de cadena</param>
        public override void OnMessage(object sender, String msg, double[] numParams, string[] strParams)
        {
            //normalizamos
            msg = msg.ToUpper().Trim();
        }

        /// <summary>
        /// Evento en cada frame
        /// </summary>
        public override void OnEachFrame(Microsoft.Xna.Framework.GameTime gameTime)
        {
            // All per-frame work for this screen is the menu input check.
            this.UpdateMenu(gameTime);
        }

        #endregion

        #region Manejo de Eventos en elementos del Mapa (Flags, Character, etc)

        /// <summary>
        /// Evento de Respuesta a un comando de un diálogo generado por MapDialog.ShowDialog
        /// </summary>
        /// <param name="dialogFrom">Quien envia el comando, se retorna la misma variable pasada en ShowDialog</param>
        /// <param name="cmd">Comando dejado por el evento durante el Show</param>
        public override void OnDialogCommand(String dialogFrom, String cmd)
        {
        }

        #region Manejo de Eventos de Reloj

        /// <summary>
        /// Evento que se dispara según la frecuencia deseada
        /// </summary>
        public override void OnClock(Clock clock)
        {
        }

        #endregion

        #region Manejo de Eventos en mapa

        /// <summary>
        /// Evento colisión del personaje con un Flag
        /// </summary>
        /// <param name="flag">Flag colisionado</param>
        public override void FlagCollision(MapaFlag flag, Character Chr)
        {
            //normalizamos el nombre
            String FlagName = flag.FlagName.Trim().ToUpper();
        }

        /// <summary>
        /// Evento hablar al flag
        /// </summary>
        /// <param name="flag">Flag al cual se le habla</param>
        public override void FlagOnTalk(MapaFlag flag, Character Chr, int time)
        {
            //normalizamos el nombre
            String FlagName = flag.FlagName.Trim().ToUpper();
        }


        /// <summary>
        /// Evento presionar accion en Flag
        /// </summary>
        /// <param name="flag">Flag al cual se le presiona el boton de accion</param>
        public override void FlagOnAction(MapaFlag flag, Character Chr, int time)
        {
            //normalizamos el nombre
            String FlagName = flag.FlagName.Trim().ToUpper();
        }

        /// <summary>
        /// Evento de uso de inventario item en Flag
        /// </summary>
        /// <param name="flag">Flag al cual se le utiliza el item</param>
        /// <param name="item">Item utilizado</param>
        public override void FlagOnUseItem(MapaFlag flag, Character Chr, InventoryItem item, int time)
        {
            //normalizamos el nombre
            String FlagName = flag.FlagName.Trim().ToUpper();
        }

        /// <summary>
        /// Evento de mirar Flag
        /// </summary>
        /// <param name="flag">Flag al cual se le mira</param>
        public override void FlagOnLook(MapaFlag flag, Character Chr, int time)
        {
            //normalizamos el nombre
            String FlagName = flag.FlagName.Trim().ToUpper();
        }

        /// <summary>
        /// Evento hablar al Elemento
        /// </summary>
        /// <param name="ele">Elemento al cual se le habla</param>
        public override void ElementOnTalk(MapElement ele, Character Chr, int time)
        {
        }

        /// <summary>
        /// Evento presionar accion en Elemento
        /// </summary>
        /// <param name="ele">Elemento al cual se le presiona el boton de accion</param>
        public override void ElementOnAction(MapElement ele, Character Chr, int time)
        {
        }

        /// <summary>
        /// Evento de mirar Elemento
        /// </summary>
        /// <param name="ele">Elemento al cual se le mira</param>
        public override void ElementOnLook(MapElement ele, Character Chr, int time)
        {
        }

        /// <summary>
        /// Evento de uso de inventario item en Elemento
        /// </summary>
        /// <param name="ele">Elemento al cual se le utiliza el item</param>
        /// <param name="item">Item utilizado</param>
        public override void ElementOnUseItem(MapElement ele, Character Chr, InventoryItem item, int time)
        {
        }

        /// <summary>
        /// Evento hablar al Character
        /// </summary>
        /// <param name="me">Character al cual se le habla</param>
        public override void CharacterOnTalk(Character me, Character Chr, int time)
        {
        }

        /// <summary>
        /// Evento presionar accion en Character
        /// </summary>
        /// <param name="me">Character al cual se le presiona el boton de accion</param>
        public override void CharacterOnAction(Character me, Character Chr, int time)
        {
        }

        /// <summary>
        /// Evento de uso de inventario item en Character
        /// </summary>
        /// <param name="me">Character al cual se le utiliza el item</param>
        /// <param name="item">Item utilizado</param>
        public override void CharacterOnUseItem(Character me, Character Chr, InventoryItem item, int time)
        {
        }


        /// <summary>
        /// Evento de mirar Character
        /// </summary>
        /// <param name="me">Character al cual se le mira</param>
        public override void CharacterOnLook(Character me, Character Chr, int time)
        {
        }

        #endregion

        #region Funciones de apoyo

        /// <summary>
        /// Funcion Crear (Spawn) un personaje
        /// </summary>
        /// <param name="Clase">Clase del personaje</param>
        /// <param name="Nombre">Nombre</param>
        public override Character CrearCharacter(String Clase, String Nombre)
        {
            // The name is stored trimmed and upper-cased, so callers looking a player up by name
            // must use that form. No check for an existing name is made here, unlike the
            // auto-named overloads.
            Character cNew = null;
            Nombre = Nombre.Trim().ToUpper();
            // Players created by this overload have no parent. The constructors receive null.
            Character parentCharacter = null;
            // The kind is matched after ToUpper and Trim, so " soccer " selects ChrSOCCER. Any
            // text other than SOCCER, VOLLEY or BASKET leaves cNew null. Nothing is added to the
            // map then, and the caller gets null. A null Clase or Nombre throws on Trim before
            // anything is created.
            switch (Clase.ToUpper().Trim()) {
                // This label only breaks and creates nothing, so it gives the same null result as
                // an unknown kind.
                case "$%^#":
                    break;
                case "SOCCER":
                    cNew = new ChrSOCCER((Game1)ThisGame, this, parentCharacter);
                    cNew.Nombre = Nombre;
                    break;
                case "VOLLEY":
                    cNew = new ChrVOLLEY((Game1)ThisGame, this, parentCharacter);
                    cNew.Nombre = Nombre;
                    break;
                case "BASKET":
                    cNew = new ChrBASKET((Game1)ThisGame, this, parentCharacter);
                    cNew.Nombre = Nombre;
                    break;
            }
            // Only a created player is registered with the map, so an unmatched kind leaves
            // Characters unchanged.
            if (cNew != null)
                this.AgregarCharacter(cNew);
            // Returns the registered player, or null when the kind matched nothing.
            return cNew;
        }

        /// <summary>
        /// Funcion Crear (Spawn) un personaje de un padre
        /// </summary>
        /// <param name="Clase">Clase del personaje</param>
        /// <param name="Nombre">Nombre</param>
        /// <param name="parentCharacter">Personaje Padre</param>
        public override Character CrearCharacter(String Clase, String Nombre, Character parentCharacter)
        {
            Character cNew = null;
            Nombre = Nombre.Trim().ToUpper();
            // Kind matching here is the same as in the two-argument overload. The given parent
            // goes to the constructor, and a null parent is passed through unchanged.
            switch (Clase.ToUpper().Trim()) {
                case "$%^#":
                    break;
                case "SOCCER":
                    cNew = new ChrSOCCER((Game1)ThisGame, this, parentCharacter);
                    cNew.Nombre = Nombre;
                    break;
                case "VOLLEY":
                    cNew = new ChrVOLLEY((Game1)ThisGame, this, parentCharacter);
                    cNew.Nombre = Nombre;
                    break;
                case "BASKET":
                    cNew = new ChrBASKET((Game1)ThisGame, this, parentCharacter);
                    cNew.Nombre = Nombre;
                    break;
            }
            if (cNew != null)
                this.AgregarCharacter(cNew);
            return cNew;
        }

        /// <summary>
        /// Funcion Crear (Spawn) un personaje con nombre autogenerado
        /// </summary>
        /// <param name="Clase">Clase del personaje</param>
        public override Character CrearCharacter(String Clase)
        {
            Character cNew = null;
            // Builds an auto name from the trimmed, upper-cased kind plus the first free number.
            // For example, "soccer" gives "SOCCER_1", or "SOCCER_3" if "SOCCER_1" and "SOCCER_2"
            // are already keys in Characters. The name is worked out before the kind is checked,
            // so an unknown kind still runs the search and then returns null.
            String nombre = Clase.Trim().ToUpper() + "_";
            //Obtenemos Nombre
            int i = 1;
            while (this.Characters.ContainsKey(nombre + i)) i++;
            // The chosen number is appended once, after the search has stopped on a free key.
            nombre = nombre + i;
            // No parent for this overload. The constructors receive null, as in
            // CrearCharacter(Clase, Nombre).
            Character parentCharacter = null;
            switch (Clase.ToUpper().Trim()) {
                case "$%^#":
                    break;
                case "SOCCER":
                    cNew = new ChrSOCCER((Game1)ThisGame, this, parentCharacter);
                    cNew.Nombre = nombre;
                    break;
                case "VOLLEY":
                    cNew = new ChrVOLLEY((Game1)ThisGame, this, parentCharacter);
                    cNew.Nombre = nombre;
                    break;
                case "BASKET":
                    cNew = new ChrBASKET((Game1)ThisGame, this, parentCharacter);
                    cNew.Nombre = nombre;
                    break;
            }
            if (cNew != null)
                this.AgregarCharacter(cNew);
            return cNew;
        }

        /// <summary>
        /// Funcion Crear (Spawn) un personaje de un padre con nombre auto generado
        /// </summary>
        /// <param name="Clase">Clase del personaje</param>
        /// <param name="parentCharacter">Personaje Padre</param>
        public override Character CrearCharacter(String Clase, Character parentCharacter)
        {
            Character cNew = null;
            // Same auto-naming as the one-argument overload. The number is the lowest n from 1
            // upward with no Characters key of kind + "_" + n. Gaps are reused, so after
            // "VOLLEY_1" is removed the next volley player is "VOLLEY_1" again.
            String nombre = Clase.Trim().ToUpper()+"_";
            //Obtenemos Nombre
            int i = 1;
            while (this.Characters.ContainsKey(nombre + i)) i++;
            nombre = nombre + i;
            switch (Clase.ToUpper().Trim()) {
                case "$%^#":
                    break;
                case "SOCCER":
                    cNew = new ChrSOCCER((Game1)ThisGame, this, parentCharacter);
                    cNew.Nombre = nombre;
                    break;
                case "VOLLEY":
                    cNew = new ChrVOLLEY((Game1)ThisGame, this, parentCharacter);
                    cNew.Nombre = nombre;
                    break;
                case "BASKET":
                    cNew = new ChrBASKET((Game1)ThisGame, this, parentCharacter);
                    cNew.Nombre = nombre;
                    break;
            }
            // In this overload, the parent is passed to the constructor and ParentCharacter is
            // also assigned before the player is added to the map.
            if (cNew != null)
                cNew.ParentCharacter = parentCharacter;
            if (cNew != null)
                this.AgregarCharacter(cNew);
            return cNew;
        }

        #endregion


        #endregion

        #region MAIN MENU

        /// <summary>
        /// Called from OnEachFrame, so the back check runs once per frame. A B press on any of the
        /// four pads is enough. Nothing here waits for the button to be released, so LoadMap is
        /// called again on every frame that this map keeps updating while B is held.
        /// </summary>
        public void UpdateMenu(GameTime gameTime)
        {
            XNAInput.PadInfo pI1 = XNAInput.P1;
            XNAInput.PadInfo pI2 = XNAInput.P2;
            XNAInput.PadInfo pI3 = XNAInput.P3;
            XNAInput.PadInfo pI4 = XNAInput.P4;
            if (pI1.B || pI2.B || pI3.B || pI4.B)
            {
                // Returns to the main menu by the map name "MAINMENU".
                Juego.Get.LoadMap("MAINMENU");
            }
        }

        #endregion
    }
}
