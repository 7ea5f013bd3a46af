/*
 * Runs the point-and-click interface over the loaded map: a verb orb with take, look, talk and bag
 * buttons, an inventory ring, drag-and-drop item combining, the hover label and the reply list of
 * branching dialogue. All state is static and shared. Update reads the mouse each frame, flips the
 * selection, cursor and drag fields, and sends clicks to Juego.Get.MapaCargado. Draw and
 * DrawInventario render from those fields, and DrawInventario also starts drags and records the
 * drop target that the next Update uses. LoadContent must run before Draw, and CargarDialogo hands
 * input to the DialogoPlayerClass events until FinDelDialogo clears dialogue mode.
 */
namespace XnaAnimationCreator
{
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;
    using Microsoft.Xna.Framework.Input;
    using System;
    using System.Collections.Generic;
    using System.Runtime.CompilerServices;

    /// <summary>
    /// Static, so there is one interface state for the whole program, and every method reads and
    /// writes the same fields.
    /// </summary>
    public static class MirrorDustInventario
    {
        private static GalveviaCollection<InventoryItem> _items = null;
        private static Texture2D _imgNewOrb;
        private static Texture2D _patoTex;
        private static Texture2D _piedraTex;
        private static Texture2D _imgCursorArrow;
        private static Texture2D _imgCursorHand;
        private static Texture2D _imgCursorEye;
        private static Texture2D _imgHandOrb;
        private static Texture2D _imgEyeOrb;
        private static Texture2D _imgMouthOrb;
        private static Texture2D _imgBagOrb;
        private static Texture2D _imgHandOrbSel;
        private static Texture2D _imgEyeOrbSel;
        private static Texture2D _imgMouthOrbSel;
        private static Texture2D _imgBagOrbSel;
        private static Texture2D _mainCircleImg;
        private static Texture2D _imgCircInv;
        private static Texture2D _imgCircInvSel;
        private static Texture2D _imgCursorMouth;
        private static SpriteFont _font;
        private static SpriteFont _font2;
        /// <summary>
        /// Only gates the drawing in Draw. Update reads input whether or not it is set.
        /// </summary>
        private static bool _muestraMenu = false;
        /// <summary>
        /// Toggles the inventory ring on its own. Unlike the three verb flags below, it never
        /// changes _cursor or the other selections.
        /// </summary>
        private static bool _bagSelected = false;
        /// <summary>
        /// The hand, eyes and mouth flags are kept mutually exclusive: each branch in Update that
        /// sets one clears the other two.
        /// </summary>
        private static bool _handSelected = false;
        private static bool _eyesSelected = false;
        private static bool _mouthSelected = false;
        /// <summary>
        /// The active verb. It starts as hidden, which matches no case in Update's click switch or
        /// Draw's cursor switch, so map clicks do nothing and no cursor is drawn until MostrarMenu
        /// or a verb button sets it.
        /// </summary>
        private static CursorTypeEnum _cursor = CursorTypeEnum.hidden;
        /// <summary>
        /// Snapshot taken at the start of Update. Draw and DrawInventario read this same value, so
        /// drawing and hover tests use the position from the latest Update.
        /// </summary>
        private static MouseState _mouse;
        /// <summary>
        /// Top-left of the orb image. Every button hit centre in Update and every icon position in
        /// Draw is an offset from it, so moving the orb only needs this value changed.
        /// </summary>
        private static Vector2 _ref = new Vector2(543f, 0f);
        /// <summary>
        /// Position of the action label. The object label is drawn 35 px below it.
        /// </summary>
        private static Vector2 _fpos = new Vector2(750f, 100f);
        private static string _textoAccion = "";
        private static string _textoObjeto = "Hombre Deformado";

        /// <summary>
        /// Previous frame's mouse state. Update needs it to detect the press edge.
        /// </summary>
        private static MouseState _mouseLastState;
        /// <summary>
        /// Set by DrawInventario when the left button is held over a slot with the hand verb.
        /// Update clears it on the first frame the button is up.
        /// </summary>
        private static InventoryItem _draggingInventory = null;
        /// <summary>
        /// Reset at the start of every DrawInventario pass and set while the dragged item hovers
        /// another slot. On release, Update chooses between combining items and using the item on
        /// the map.
        /// </summary>
        private static InventoryItem _itemEstaSobre = null;
        private static DialogoPlayerClass _dialogoPlayer = new DialogoPlayerClass();
        /// <summary>
        /// True from CargarDialogo until FinDelDialogo. While it is set, Update ignores verbs and
        /// map clicks, and Draw hides the orb.
        /// </summary>
        private static bool _modoDialogo = false;
        private static bool _haciendoPreguntas = false;
        private static List<string> _preguntas = null;
        /// <summary>
        /// Top-left of the first reply row, with _sepPreguntas as the row height. Row i spans Y
        /// from 600 + 30i up to, but not including, 630 + 30i. Example: mouse Y 645 falls in row 1
        /// (630..659). Update and Draw use the same test, so the highlighted row is the one a click
        /// picks.
        /// </summary>
        private static Point _refPreguntas = new Point(200, 600);
        private static int _sepPreguntas = 30;
        /// <summary>
        /// Name of the character whose dialogue line is on screen. Empty means no line is pending.
        /// onTextTimeExpired clears it, and HacerPreguntas waits for it to be empty.
        /// </summary>
        private static string _ultChrEnHablar = "";

        public static XNAJuego XnaJuego { get; set; }

        /// <summary>
        /// Wires the four dialogue events once, before the class is first used. _dialogoPlayer is a
        /// single static instance, so these handlers stay attached for the life of the program.
        /// </summary>
        static MirrorDustInventario()
        {
            _dialogoPlayer.ActualizarDialogo += new DialogoPlayerClass.ActualizarDialogoDelegate(_dialogoPlayer_ActualizarDialogo);
            _dialogoPlayer.HacerPreguntas += new DialogoPlayerClass.HacerPreguntasDelegate(_dialogoPlayer_HacerPreguntas);
            _dialogoPlayer.FinDelDialogo += new EventHandler(_dialogoPlayer_FinDelDialogo);
            _dialogoPlayer.CallTrigger += new DialogoPlayerClass.CallTriggerDelegate(_dialogoPlayer_CallTrigger);
        }

        /// <summary>
        /// Passes dialogue triggers to the loaded map trimmed and upper-cased, so " open " arrives
        /// as "OPEN".
        /// </summary>
        private static void _dialogoPlayer_CallTrigger(string dialogFrom, string trigger)
        {
            Juego.Get.MapaCargado.OnDialogCommand(dialogFrom, trigger.Trim().ToUpper());
        }

        /// <summary>
        /// Leaves dialogue mode. From the next Update, verb and map input is handled again.
        /// </summary>
        private static void _dialogoPlayer_FinDelDialogo(object sender, EventArgs e)
        {
            _modoDialogo = false;
        }

        /// <summary>
        /// Opens the reply list only when no character line is pending. Otherwise this call changes
        /// nothing.
        /// </summary>
        private static void _dialogoPlayer_HacerPreguntas(List<string> Preguntas, List<string> PregCommands)
        {
            if (_ultChrEnHablar == "")
            {
                _preguntas = Preguntas;
                _haciendoPreguntas = true;
            }
        }

        /// <summary>
        /// Looks the speaker up on the loaded map by name, remembers it as the current speaker, and
        /// draws the lines at its talk position with duration argument 5 under the "DIALOG" tag.
        /// onTextTimeExpired is passed as the callback for when the text runs out. An empty line
        /// list changes nothing, so the previous speaker name is kept.
        /// </summary>
        private static void _dialogoPlayer_ActualizarDialogo(int numPersonaje, string NombrePersonaje, List<string> Lineas)
        {
            if (Lineas.Count > 0)
            {
                Character personaje = Juego.Get.MapaCargado.Char(NombrePersonaje);
                _ultChrEnHablar = NombrePersonaje;
                Juego.Get.MapaCargado.DrawText(personaje.Nombre, Lineas, (double)personaje.AbsoluteTalkPosition.X, (double)personaje.AbsoluteTalkPosition.Y, 5d, personaje.TalkColor, "DIALOG", onTextTimeExpired);
            }
        }

        /// <summary>
        /// Callback from the map's text timer. Only in dialogue mode does it clear the pending
        /// speaker and advance the dialogue. Outside dialogue mode the expiry does nothing here.
        /// </summary>
        private static void onTextTimeExpired(string nombre)
        {
            if (_modoDialogo)
            {
                _ultChrEnHablar = "";
                _dialogoPlayer.IrAProximaLinea(false);
            }
        }

        public static GalveviaCollection<InventoryItem> Items
        {
            get
            {
                return _items;
            }
        }

        /// <summary>
        /// Draw uses these textures and fonts without checks, so this must run before the first
        /// Draw. Paths are relative to the game's content root.
        /// </summary>
        public static void LoadContent(Microsoft.Xna.Framework.Game game)
        {
            _mainCircleImg = game.Content.Load<Texture2D>(@"Interface\orb");
            _patoTex = game.Content.Load<Texture2D>(@"Interface\pato");
            _piedraTex = game.Content.Load<Texture2D>(@"Interface\piedra");
            _imgCursorArrow = game.Content.Load<Texture2D>(@"Interface\cursorArrow");
            _imgCursorEye = game.Content.Load<Texture2D>(@"Interface\look-cursor");
            _imgCursorHand = game.Content.Load<Texture2D>(@"Interface\take-cursor");
            _font = game.Content.Load<SpriteFont>(@"Fonts\distress");
            _font2 = game.Content.Load<SpriteFont>(@"Fonts\distress2");
            _imgBagOrb = game.Content.Load<Texture2D>(@"Interface\icon-bag");
            _imgBagOrbSel = game.Content.Load<Texture2D>(@"Interface\icon-bag-selected");
            _imgCursorMouth = game.Content.Load<Texture2D>(@"Interface\talk-cursor");
            _imgEyeOrb = game.Content.Load<Texture2D>(@"Interface\icon-look");
            _imgHandOrb = game.Content.Load<Texture2D>(@"Interface\icon-take");
            _imgMouthOrb = game.Content.Load<Texture2D>(@"Interface\icon-talk");
            _imgEyeOrbSel = game.Content.Load<Texture2D>(@"Interface\icon-look-selected");
            _imgHandOrbSel = game.Content.Load<Texture2D>(@"Interface\icon-take-selected");
            _imgMouthOrbSel = game.Content.Load<Texture2D>(@"Interface\icon-talk-selected");
            _imgCircInv = game.Content.Load<Texture2D>(@"Interface\circulo-inventario");
            _imgCircInvSel = game.Content.Load<Texture2D>(@"Interface\circulo-inventario-sel");
        }

        /// <summary>
        /// Shows the orb and selects the walk cursor, so map clicks start moving the main
        /// character.
        /// </summary>
        public static void MostrarMenu()
        {
            _muestraMenu = true;
            _cursor = CursorTypeEnum.arrow;
        }

        /// <summary>
        /// Outside dialogue, checks run in this order: a drag release, then the right button, then
        /// a fresh left click. The hover label is refreshed every frame. In dialogue, a click
        /// either picks a reply or skips the current line.
        /// </summary>
        public static void Update(GameTime gameTime)
        {
            float rowTop;
            _mouse = Mouse.GetState();
            // True only on the frame the left button goes from released to pressed, so holding the
            // button does not repeat an action.
            bool justClicked = (_mouse.LeftButton == ButtonState.Pressed) && (_mouseLastState.LeftButton == ButtonState.Released);
            if (!_modoDialogo)
            {
                // A drop is handled on the first frame the button is up with a drag in progress,
                // and it takes precedence over the right button and clicks that frame.
                if ((_mouse.LeftButton == ButtonState.Released) && (_draggingInventory != null))
                {
                    Character charPrincipal;
                    if (_itemEstaSobre != null)
                    {
                        string nombre1 = _draggingInventory.Name;
                        string nombre2 = _itemEstaSobre.Name;
                        string nombreMescla = "";
                        // Orders the two names with string.Compare so the key does not depend on
                        // which item was dragged. Dragging "B" onto "A" and "A" onto "B" both give
                        // "A+B".
                        if (string.Compare(nombre1, nombre2) < 0)
                        {
                            nombreMescla = nombre1 + "+" + nombre2;
                        }
                        else
                        {
                            nombreMescla = nombre2 + "+" + nombre1;
                        }
                        charPrincipal = Juego.Get.MapaCargado.GetCharacterPrincipal();
                        // A matching recipe may consume either input, and it always adds its
                        // output item. The spoken text is optional.
                        if (XnaGeneral.InventoryMescla.Exist(nombreMescla))
                        {
                            InventoryMescla inv = XnaGeneral.InventoryMescla[nombreMescla];
                            if (inv.Item1SePierde)
                            {
                                charPrincipal.RemoveItem(inv.NombreItem1);
                            }
                            if (inv.Item2SePierde)
                            {
                                charPrincipal.RemoveItem(inv.NombreItem2);
                            }
                            charPrincipal.AddItem(inv.NombreItemOut);
                            if (inv.TextoADecir != "")
                            {
                                charPrincipal.Say(inv.TextoADecir, 5.0);
                            }
                        }
                        else
                        {
                            charPrincipal.Say("Eso no tiene Sentindo!", 5.0);
                        }
                    }
                    else
                    {
                        // Dropped away from any other slot, so the item is used on whatever the
                        // map finds under the pointer.
                        Juego.Get.MapaCargado.InterfaceInteractionAtPoint(new Point(_mouse.X, _mouse.Y), XNAMap.TipoDeInteraccionEnum.UseItem, _draggingInventory);
                    }
                    // Cleared after either outcome, so the next left press can start a new drag.
                    _draggingInventory = null;
                }
                else if (_mouse.RightButton == ButtonState.Pressed)
                {
                    // Right button returns to the walk verb. The bag selection is left as it is.
                    _cursor = CursorTypeEnum.arrow;
                    _textoAccion = "Caminar";
                    _eyesSelected = false;
                    _mouthSelected = false;
                    _handSelected = false;
                }
                else if (justClicked)
                {
                    // Hand button hit test: centre at _ref + (98, 54), which is (641, 54) with
                    // _ref at (543, 0), and radius under 30 px. Buttons are tested in the order
                    // hand, eyes, mouth, bag, and the first hit wins.
                    if (Linea.GetDistance(new Point(((int)_ref.X) + 98, ((int)_ref.Y) + 54), new Point(_mouse.X, _mouse.Y)) < 30.0)
                    {
                        // Clicking the verb that is already selected deselects it and falls back
                        // to the walk arrow.
                        if (!_handSelected)
                        {
                            _cursor = CursorTypeEnum.hand;
                            _textoAccion = "Agarrar";
                            _eyesSelected = false;
                            _mouthSelected = false;
                            _handSelected = true;
                        }
                        else
                        {
                            _handSelected = false;
                            _cursor = CursorTypeEnum.arrow;
                        }
                    }
                    else if (Linea.GetDistance(new Point(((int)_ref.X) + 142, ((int)_ref.Y) + 89), new Point(_mouse.X, _mouse.Y)) < 30.0)
                    {
                        // Eyes button, centred at _ref + (142, 89). It selects the look verb or
                        // toggles back to walking.
                        if (!_eyesSelected)
                        {
                            _cursor = CursorTypeEnum.eyes;
                            _textoAccion = "Mirar";
                            _handSelected = false;
                            _mouthSelected = false;
                            _eyesSelected = true;
                        }
                        else
                        {
                            _eyesSelected = false;
                            _cursor = CursorTypeEnum.arrow;
                        }
                    }
                    else if (Linea.GetDistance(new Point(((int)_ref.X) + 100, ((int)_ref.Y) + 134), new Point(_mouse.X, _mouse.Y)) < 30.0)
                    {
                        // Mouth button, centred at _ref + (100, 134). It selects the talk verb or
                        // toggles back to walking.
                        if (!_mouthSelected)
                        {
                            _cursor = CursorTypeEnum.mouth;
                            _textoAccion = "Hablar con";
                            _eyesSelected = false;
                            _handSelected = false;
                            _mouthSelected = true;
                        }
                        else
                        {
                            _cursor = CursorTypeEnum.arrow;
                            _mouthSelected = false;
                        }
                    }
                    else if (Linea.GetDistance(new Point(((int)_ref.X) + 54, ((int)_ref.Y) + 97), new Point(_mouse.X, _mouse.Y)) < 30.0)
                    {
                        // Bag button, centred at _ref + (54, 97). It only shows or hides the
                        // inventory ring. The action label is set only when the ring opens.
                        if (!_bagSelected)
                        {
                            _textoAccion = "Balija";
                            _bagSelected = true;
                        }
                        else
                        {
                            _bagSelected = false;
                        }
                    }
                    else
                    {
                        // A click away from the orb buttons applies the current verb. The arrow
                        // converts the screen point to a map point and walks the main character
                        // there. The other verbs ask the map for an interaction at the pointer,
                        // with no item.
                        XNAMap mapaCargado = Juego.Get.MapaCargado;
                        switch (_cursor)
                        {
                            case CursorTypeEnum.arrow:
                                mapaCargado.GetCharacterPrincipal().IrAPunto(mapaCargado.GetMapPointAtScreenPoint(new Point(_mouse.X, _mouse.Y)));
                                break;

                            case CursorTypeEnum.eyes:
                                mapaCargado.InterfaceInteractionAtPoint(new Point(_mouse.X, _mouse.Y), XNAMap.TipoDeInteraccionEnum.Look, null);
                                break;

                            case CursorTypeEnum.hand:
                                mapaCargado.InterfaceInteractionAtPoint(new Point(_mouse.X, _mouse.Y), XNAMap.TipoDeInteraccionEnum.Action, null);
                                break;

                            case CursorTypeEnum.mouth:
                                mapaCargado.InterfaceInteractionAtPoint(new Point(_mouse.X, _mouse.Y), XNAMap.TipoDeInteraccionEnum.Talk, null);
                                break;

                            default:
                                break;
                        }
                    }
                }
                // Hover label priority: a character first, then a visible flag, then a visible
                // element. When none is found the label is emptied, and Draw skips it. While the
                // inventory is open, DrawInventario may still overwrite this label with a slot's
                // item name.
                Character characterAtScreenPoint = Juego.Get.MapaCargado.GetCharacterAtScreenPoint(new Point(_mouse.X, _mouse.Y));
                if (characterAtScreenPoint != null)
                {
                    if (characterAtScreenPoint.Description != "")
                    {
                        _textoObjeto = characterAtScreenPoint.Description;
                    }
                    else
                    {
                        _textoObjeto = characterAtScreenPoint.Nombre;
                    }
                }
                else
                {
                    MapElement el = Juego.Get.MapaCargado.GetElementAtScreenPoint(new Point(_mouse.X, _mouse.Y));
                    MapaFlag flag = Juego.Get.MapaCargado.GetFlagAtScreenPoint(new Point(_mouse.X, _mouse.Y));
                    // The flag is checked before the element, so a visible flag wins where both
                    // sit under the pointer. A blank flag text falls back to the flag name.
                    if ((flag != null) && flag.Visible)
                    {
                        if (flag.TextoAMostrar.Trim() == "")
                        {
                            _textoObjeto = flag.FlagName;
                        }
                        else
                        {
                            _textoObjeto = flag.TextoAMostrar;
                        }
                    }
                    else if ((el != null) && el.Visible)
                    {
                        if (el.DisplayText != "")
                        {
                            _textoObjeto = el.DisplayText;
                        }
                        else
                        {
                            _textoObjeto = el.Nombre;
                        }
                    }
                    else
                    {
                        _textoObjeto = "";
                    }
                }
            }
            else if (_haciendoPreguntas)
            {
                if (justClicked)
                {
                    // Maps the click's Y to a reply row. Clicks outside every row are ignored.
                    // Reply numbers are passed 1-based.
                    for (int i = 0; i < _preguntas.Count; i++)
                    {
                        rowTop = _refPreguntas.Y + (i * _sepPreguntas);
                        if ((_mouse.Y >= rowTop) && (_mouse.Y < (rowTop + _sepPreguntas)))
                        {
                            // Cleared first, so a reply list the next node asks for stays open.
                            _haciendoPreguntas = false;
                            _dialogoPlayer.EligioRespuestaNumero(i + 1);
                            _dialogoPlayer.IrAProximaLinea(false);
                            break;
                        }
                    }
                }
            }
            else if (justClicked)
            {
                // Dialogue with no reply list open: a click removes the current speaker's text
                // early.
                Juego.Get.MapaCargado.RemoveText(_ultChrEnHablar);
            }
            // Stored last so the next frame's justClicked compares against this frame.
            _mouseLastState = _mouse;
        }

        /// <summary>
        /// Draws the main character's inventory as slots on a 100 px grid, with rows stepped by
        /// half a cell. It also handles hover, the start of a drag and looking at items, so it has
        /// to run each frame for dragging to work. Indices 0-2 give (column, row) (0,0), (1,-0.5),
        /// (2,-1). Indices 3-6 give column 0-3 with rows 1, 0.5, 0, -0.5. Indices 7-10 give column
        /// 1-4 with rows 1.5, 1, 0.5, 0. Example: index 4 with start (100, 200) is centred at (200,
        /// 250).
        /// </summary>
        public static void DrawInventario(SpriteBatch spriteBatch, Vector2 start)
        {
            int column = 0;
            float row = 0f;
            int columnSpacing = 100;
            int rowSpacing = 100;
            int index = 0;
            GalveviaCollection<InventoryItem> inventoryItems = Juego.Get.MapaCargado.GetCharacterPrincipal().InventoryItems;
            // Cleared on every pass so an item hovered in an earlier frame is never treated as the
            // drop target.
            _itemEstaSobre = null;
            foreach (InventoryItem item in inventoryItems)
            {
                if ((index >= 0) && (index <= 2))
                {
                    column = index;
                    row = -index * 0.5f;
                }
                if ((index >= 3) && (index <= 6))
                {
                    column = index - 3;
                    row = (2 - column) * 0.5f;
                }
                if ((index >= 7) && (index <= 10))
                {
                    column = index - 6;
                    row = (4 - column) * 0.5f;
                }
                PaletaDeSpritesClass paleta = XnaGeneral.Paletas[item.Paleta];
                SpriteClass spritePorNombre = paleta.Sprites[item.NombreSprite];
                // A slot counts as hovered within 40 px of its centre. The ring images are centred
                // there by subtracting half the texture size.
                if (Linea.GetDistance(new Point((int)(start.X + (column * columnSpacing)), (int)(start.Y + (row * rowSpacing))), new Point(_mouse.X, _mouse.Y)) <= 40.0)
                {
                    spriteBatch.Draw(_imgCircInvSel, new Vector2((start.X + (column * columnSpacing)) - (_imgCircInvSel.Width / 2), (start.Y + (row * rowSpacing)) - (_imgCircInvSel.Height / 2)), Color.White);
                    _textoObjeto = item.Name;
                    // Uses the held button rather than the press edge. With the hand verb, the
                    // first slot pressed becomes the dragged item.
                    if (((_mouse.LeftButton == ButtonState.Pressed) && (_draggingInventory == null)) && (_cursor == CursorTypeEnum.hand))
                    {
                        _draggingInventory = item;
                    }
                    if ((_draggingInventory != null) && (_draggingInventory != item))
                    {
                        _itemEstaSobre = item;
                    }
                    // With the look verb, holding the button over a slot that has text makes the
                    // main character say it.
                    if (((_cursor == CursorTypeEnum.eyes) && (item.TextoADecir != "")) && (_mouse.LeftButton == ButtonState.Pressed))
                    {
                        Juego.Get.MapaCargado.GetCharacterPrincipal().Say(item.TextoADecir, 5.0);
                    }
                }
                else
                {
                    spriteBatch.Draw(_imgCircInv, new Vector2((start.X + (column * columnSpacing)) - (_imgCircInv.Width / 2), (start.Y + (row * rowSpacing)) - (_imgCircInv.Height / 2)), Color.White);
                }
                // The dragged item is left out of its slot. Draw renders it next to the pointer
                // instead.
                if (_draggingInventory != item)
                {
                    spritePorNombre.Draw(spriteBatch, new Vector2(start.X + (column * columnSpacing), start.Y + (row * rowSpacing)), true, Color.White);
                }
                index++;
            }
        }

        /// <summary>
        /// The orb layer is drawn only when the menu is shown and no dialogue is running, in this
        /// order: inventory, labels, orb, verb icons, dragged item, cursor. The reply list is drawn
        /// separately and does not depend on _muestraMenu.
        /// </summary>
        public static void Draw(SpriteBatch spriteBatch)
        {
            float rowTop;
            if (_muestraMenu && !_modoDialogo)
            {
                if (_bagSelected)
                {
                    DrawInventario(spriteBatch, new Vector2(100f, 200f));
                }
                if (_textoAccion != "")
                {
                    spriteBatch.DrawString(_font, _textoAccion, _fpos, Color.LightBlue);
                }
                if (_textoObjeto != "")
                {
                    spriteBatch.DrawString(_font, _textoObjeto, new Vector2(_fpos.X, _fpos.Y + 35f), Color.Blue);
                }
                spriteBatch.Draw(_mainCircleImg, new Vector2(_ref.X, _ref.Y), Color.White);
                if (_bagSelected)
                {
                    spriteBatch.Draw(_imgBagOrbSel, new Vector2(_ref.X + 25f, _ref.Y + 70f), Color.White);
                }
                else
                {
                    spriteBatch.Draw(_imgBagOrb, new Vector2(_ref.X + 25f, _ref.Y + 70f), Color.White);
                }
                if (_handSelected)
                {
                    spriteBatch.Draw(_imgHandOrbSel, new Vector2(_ref.X + 75f, _ref.Y + 25f), Color.White);
                }
                else
                {
                    spriteBatch.Draw(_imgHandOrb, new Vector2(_ref.X + 75f, _ref.Y + 25f), Color.White);
                }
                if (_eyesSelected)
                {
                    spriteBatch.Draw(_imgEyeOrbSel, new Vector2(_ref.X + 120f, _ref.Y + 70f), Color.White);
                }
                else
                {
                    spriteBatch.Draw(_imgEyeOrb, new Vector2(_ref.X + 120f, _ref.Y + 70f), Color.White);
                }
                if (_mouthSelected)
                {
                    spriteBatch.Draw(_imgMouthOrbSel, new Vector2(_ref.X + 73f, _ref.Y + 115f), Color.White);
                }
                else
                {
                    spriteBatch.Draw(_imgMouthOrb, new Vector2(_ref.X + 73f, _ref.Y + 115f), Color.White);
                }
                if (_draggingInventory != null)
                {
                    PaletaDeSpritesClass paleta = XnaGeneral.Paletas[_draggingInventory.Paleta];
                    SpriteClass sprite = paleta.Sprites[_draggingInventory.NombreSprite];
                    // The dragged sprite sits 10 px right of and 10 px above the pointer.
                    sprite.Draw(spriteBatch, new Vector2((float)(_mouse.X + 10), (float)(_mouse.Y - 10)), true, Color.White);
                }
                // The arrow is drawn at the pointer itself. The other cursors are shifted left and
                // up by fixed pixel offsets. Hidden draws no cursor.
                switch (_cursor)
                {
                    case CursorTypeEnum.arrow:
                        spriteBatch.Draw(_imgCursorArrow, new Vector2((float)_mouse.X, (float)_mouse.Y), Color.White);
                        break;

                    case CursorTypeEnum.eyes:
                        spriteBatch.Draw(_imgCursorEye, new Vector2((float)(_mouse.X - 25), (float)(_mouse.Y - 15)), Color.White);
                        break;

                    case CursorTypeEnum.hand:
                        spriteBatch.Draw(_imgCursorHand, new Vector2((float)(_mouse.X - 25), (float)(_mouse.Y - 25)), Color.White);
                        break;

                    case CursorTypeEnum.mouth:
                        spriteBatch.Draw(_imgCursorMouth, new Vector2((float)(_mouse.X - 25), (float)(_mouse.Y - 15)), Color.White);
                        break;

                    default:
                        break;
                }
            }
            // The row under the pointer is drawn violet and the rest yellow, using the same row
            // test as Update. The arrow is drawn here because the orb layer, and its cursor, are
            // hidden during dialogue.
            if (_modoDialogo && _haciendoPreguntas)
            {
                SpriteFont font = XnaGeneral.Fonts["DIALOG"];
                for (int i = 0; i < _preguntas.Count; i++)
                {
                    rowTop = _refPreguntas.Y + (i * _sepPreguntas);
                    if ((_mouse.Y >= rowTop) && (_mouse.Y < (rowTop + _sepPreguntas)))
                    {
                        spriteBatch.DrawString(font, _preguntas[i], new Vector2((float)_refPreguntas.X, rowTop), Color.Violet);
                    }
                    else
                    {
                        spriteBatch.DrawString(font, _preguntas[i], new Vector2((float)_refPreguntas.X, rowTop), Color.Yellow);
                    }
                }
                spriteBatch.Draw(_imgCursorArrow, new Vector2((float)_mouse.X, (float)_mouse.Y), Color.White);
            }
        }

        /// <summary>
        /// Loads the named dialogue, restarts it, enters dialogue mode with no reply list open,
        /// then shows the first line. _modoDialogo is set before IrAProximaLinea, so a
        /// FinDelDialogo raised by that call is not overwritten afterwards.
        /// </summary>
        public static void CargarDialogo(string nombre)
        {
            DialogoClass dialogo = XnaGeneral.AbrirObtenerDialogo(nombre);
            _dialogoPlayer.Dialogo = dialogo;
            _dialogoPlayer.EmpesarDeNuevo();
            _modoDialogo = true;
            _haciendoPreguntas = false;
            _dialogoPlayer.IrAProximaLinea(false);
        }

        /// <summary>
        /// hidden is the first member, so it is the default value of the enum.
        /// </summary>
        public enum CursorTypeEnum
        {
            hidden,
            arrow,
            hand,
            eyes,
            mouth
        }
    }
}
