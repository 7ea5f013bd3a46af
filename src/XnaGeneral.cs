/*
 * Process-wide state and lazy caches for the game. Characters, palettes, dialogues and maps are
 * each loaded on first request and then served from a dictionary whose keys ignore case, so later
 * requests get the same object. The static constructor creates the font dictionary before any
 * member is used. OpenInventoryItemsFile loads both inventory collections from one file and then
 * preloads each palette the items name.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;



namespace XnaAnimationCreator
{
    public static class XnaGeneral
    {
        /// <summary>
        /// Para activar o desactivar globalmente la AI en los enemigos
        /// </summary>
        private static bool _AIActivada =true ;
        public static bool AIActivada
        {
            get { return XnaGeneral._AIActivada; }
            set { XnaGeneral._AIActivada = value; }
        }

        public static float Edge = 1f;
        /// <summary>
        /// EL Game1
        /// </summary>
        public static Game1 ThisGame { get; set; }

        /// <summary>
        /// GameTime para efectos
        /// </summary>
        public static GameTime GameTime { get; set; }

        public static Dictionary<string, SpriteFont> Fonts { get; set; }

        /// <summary>
        /// Muestra un error en la consola
        /// </summary>
        /// <param name="msg">mensaje de error</param>
        public static void DisplayError(string msg)
        {
            // With no game assigned, the message is dropped.
            if (ThisGame != null)
                ThisGame.DisplayError(msg);
        }

        /// <summary>
        /// Retorna un los sonidos de XNA
        /// </summary>
        public static SoundManager Sound { get; set; }

        /// <summary>
        /// Caches keyed by name, ignoring case.
        /// </summary>
        private static Dictionary<string, DialogoClass> _dialogos = new Dictionary<string, DialogoClass>(StringComparer.OrdinalIgnoreCase);
        private static Dictionary<string, XNAMap> _mapas = new Dictionary<string, XNAMap>(StringComparer.OrdinalIgnoreCase);

        static private Dictionary<string, CharacterInfoClass> _characters = new Dictionary<string, CharacterInfoClass>(StringComparer.OrdinalIgnoreCase);
        private static GalveviaCollection<InventoryItem> _inventoryItems = new GalveviaCollection<InventoryItem>();
        public static GalveviaCollection<InventoryItem> InventoryItems { get { return _inventoryItems; } }

        private static GalveviaCollection<InventoryMescla> _inventoryMescla = new GalveviaCollection<InventoryMescla>();
        public static GalveviaCollection<InventoryMescla> InventoryMescla { get { return _inventoryMescla; } }

        static XnaGeneral()
        {
            Fonts = new Dictionary<string, SpriteFont>(StringComparer.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Cached by sequence file name; on a hit, the folder and palette arguments are ignored.
        /// </summary>
        public static CharacterInfoClass AbrirObtenerCharacter(string spriteFolder, PaletaDeSpritesClass Paleta, string archivoDeSecuencias)
        {
            if (_characters.ContainsKey(archivoDeSecuencias))
                return _characters[archivoDeSecuencias];
            CharacterInfoClass sp = new CharacterInfoClass();
            sp.SpriteFolder = spriteFolder;
            sp.Paleta = Paleta;
            sp.Abrir(archivoDeSecuencias);
            _characters.Add(archivoDeSecuencias, sp);
            return sp;
        }
        private static Dictionary<string, PaletaDeSpritesClass> _paletas = new Dictionary<string, PaletaDeSpritesClass>(StringComparer.OrdinalIgnoreCase);
        public static Dictionary<string, PaletaDeSpritesClass> Paletas { get { return XnaGeneral._paletas; } }


        public static PaletaDeSpritesClass AbrirObtenerPaleta(string filename, string spritefolder)
        {
            // The cache key is the bare name without extension, while loading uses the name
            // without its directory, so files of the same name in different folders share one
            // entry. A path ending in a separator yields an empty name and returns null.
            string key = System.IO.Path.GetFileNameWithoutExtension(filename);
            filename = System.IO.Path.GetFileName(filename);
            if (filename == "")
                return null;

            if (_paletas.ContainsKey(key))
                return _paletas[key];
            PaletaDeSpritesClass pal = new PaletaDeSpritesClass();
            pal.PaletaFileName = filename;
            pal.CargarPaletaDeSprites(filename, spritefolder);
            Paletas.Add(key, pal);
            return pal;
        }



        public static DialogoClass AbrirObtenerDialogo(string nombreDialogo)
        {
            if (_dialogos.ContainsKey(nombreDialogo))
                return _dialogos[nombreDialogo];
            DialogoClass dialogo = new DialogoClass();
            // Dialogues load from the Dialogos folder, with the .jpdialog extension added to the
            // name.
            dialogo.CargarDialogo(@"Dialogos\" + nombreDialogo + ".jpdialog");
            _dialogos.Add(nombreDialogo, dialogo);
            return dialogo;
        }

        public static XNAMap GetMap(string nombre)
        {
            if (_mapas.ContainsKey(nombre))
                return _mapas[nombre];
            // An unknown name is built by Juego.Get.CreateMap and then cached.
            _mapas.Add(nombre, Juego.Get .CreateMap(nombre));
            return _mapas[nombre];
        }

        


        /// <summary>
        /// Abre un archivo de items de inventario y lo asigna a la lista InventoryItmes
        /// </summary>
        public static void OpenInventoryItemsFile(string filename)
        {
            System.IO.StreamReader pr = new System.IO.StreamReader(filename);
            try
            {
                // Both sections are read from the same reader, so the INVENTORYITEMSCOLLECTION
                // section must come before the INVENTORYMESCLACOLLECTION section in the file.
                _inventoryItems.ReadInfoFromFile(pr, "INVENTORYITEMSCOLLECTION"); 
                _inventoryMescla.ReadInfoFromFile(pr, "INVENTORYMESCLACOLLECTION");
            }
            finally
            {
                // The reader is closed even when reading fails.
                pr.Close();
            }

            foreach (InventoryItem ii in _inventoryItems)
            {
                // Each item with a palette name gets that palette preloaded from Imagenes, with
                // the .jppal extension added.
                if (ii.Paleta != "")
                    AbrirObtenerPaleta(ii.Paleta + ".jppal", @"Imagenes\");
            }
        }

        

       
    }
}
