/*
 * Keeps a sprite palette: named sprites and animations in case-insensitive dictionaries, the
 * textures they draw from, and a list of category names. Editing methods add, rename and delete
 * entries and report problems as message strings, with an empty string meaning success.
 * CargarPaletaDeSprites rebuilds everything from a text file of key=value lines grouped into
 * sections by header lines. Sprites are built up field by field and committed on an add line.
 * Animations pull named sprites from the dictionary as it stands, so each referenced sprite must
 * appear earlier in the file.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace XnaAnimationCreator
{
    public class PaletaDeSpritesClass
    {
        /// <summary>
        /// The loader's current section; it starts at None, where no key is acted on, so lines
        /// before the first header are skipped.
        /// </summary>
        private enum FileReadingState { Imagenes, Sprites, SpriteAnims, Categorias, None};

        //lista todos los Sprites
        public Dictionary<String, SpriteClass> Sprites { get; set; }

        //Lista todas las Texturas diferentes
        public ListaDeTexturas Imagenes { get; set; }

        //Nombre para guardarla/cargarla
        public String PaletaFileName { get; set; }

        /// <summary>
        /// A plain list, so Contains and Remove match case exactly, unlike the sprite and animation
        /// dictionaries.
        /// </summary>
        public List<string> Categorias{get;set;}

        public Dictionary<String, SpriteAnim> Animaciones { get; set; }
        
        public PaletaDeSpritesClass()
        {
            Imagenes = new ListaDeTexturas(null,"");
            // OrdinalIgnoreCase makes "Hero" and "HERO" the same key in both dictionaries.
            Sprites = new Dictionary<string, SpriteClass>(StringComparer.OrdinalIgnoreCase);
            Categorias = new List<string>();
            Animaciones = new Dictionary<string, SpriteAnim>(StringComparer.OrdinalIgnoreCase);
            PaletaFileName = "";
        }

        /// <summary>
        /// Returns an empty string on success, otherwise a message; the name check comes first so
        /// Add cannot throw, and the sprite is re-keyed by removing its old entry before adding the
        /// new one.
        /// </summary>
        public String CambiarNombreDeSprite(SpriteClass s, String NuevoNombre)
        {
            if (s == null) return "Error, No hay ningun Sprite e edicion";
            if (Sprites.ContainsKey(NuevoNombre)) return "El nombre que desea cambiar ya existe, por favor elija otro!";
            Sprites.Remove(s.NombreDeSprite);
            s.NombreDeSprite = NuevoNombre;
            Sprites.Add(s.NombreDeSprite, s);
            return "";
        }

        /// <summary>
        /// Sprites whose category equals the name, ignoring case, get an empty category, but the
        /// list entry is removed only on an exact match, and nothing changes if it is absent.
        /// </summary>
        public void BorrarCategoria(string NombreDeCategoria)
        {
            if (Categorias.Contains(NombreDeCategoria))
            {
                foreach (var item in Sprites.Values)
                {
                    if (String.Compare(item.Categoria, NombreDeCategoria, true) == 0) item.Categoria = "";
                }
                Categorias.Remove(NombreDeCategoria);
            }
        }

        /// <summary>
        /// Returns false and leaves the palette unchanged when the name is taken; the loader
        /// ignores this result, so the first sprite with a given name is the one kept.
        /// </summary>
        public Boolean AgregarSprite(SpriteClass sprite)
        {
            if (Sprites.ContainsKey(sprite.NombreDeSprite)) return false;
            Sprites.Add(sprite.NombreDeSprite, sprite);
            return true;
        }

        public Boolean AgregarAnimacion(SpriteAnim a)
        {
            if (Animaciones.ContainsKey(a.NombreDeAnimacion)) return false;
            Animaciones.Add(a.NombreDeAnimacion, a);
            return true;
        }

        /// <summary>
        /// On a taken name, returns a message and changes nothing; otherwise it re-keys the
        /// animation and returns an empty string.
        /// </summary>
        public string CambiarNombreDeAnimacion(SpriteAnim a, string nuevoNombre)
        {
            if (Animaciones.ContainsKey(nuevoNombre)) return "El nombre '" + nuevoNombre + "' ya existe, por favor elija otro";
            Animaciones.Remove(a.NombreDeAnimacion);
            a.NombreDeAnimacion = nuevoNombre;
            Animaciones.Add(nuevoNombre, a);
            return "";
        }

        /// <summary>
        /// Refuses to delete a sprite that an animation still uses, matching sprite names while
        /// ignoring case; each such animation is listed once, quoted and comma-separated, e.g.
        /// "WALK","RUN".
        /// </summary>
        public String BorrarSprite(String NombreDeSprite)
        {
            String Retorno="";

            if (Sprites.ContainsKey(NombreDeSprite))
            {
                //busca si el sprite esta en uso en alguna animacion
                foreach (var item in Animaciones.Values)
                {
                    var listasprites = item.GetCopyOfSpriteList();
                    foreach (var sprite in listasprites)
                    {
                        if (String.Compare(sprite.NombreDeSprite, NombreDeSprite, true) == 0)
                        {
                            if (Retorno != "") Retorno += ",";
                            Retorno+="\""+item.NombreDeAnimacion+"\"";
                            break;
                        }
                    }
                }

                if (Retorno.Length > 0) return "No se puede borrar la el sprite " + '"' + NombreDeSprite + '"' + " por que las siguientes animaciones dependen de ella " + Retorno;
                Sprites.Remove(NombreDeSprite);
            }
            // Also returns an empty string when no sprite has that name.
            return "";
        }

        /// <summary>
        /// Always returns an empty string, whether or not the name existed.
        /// </summary>
        public String BorrarAnimation(String NombreDeAnimacion)
        {
            if (Animaciones.ContainsKey(NombreDeAnimacion))
            {
                Animaciones.Remove(NombreDeAnimacion);
            }
            return "";
           
        }


        /// <summary>
        /// Looks for the file in three places, in order: PALETAS plus the file name, the path as
        /// given, then the bare file name in the working directory.
        /// </summary>
        public void CargarPaletaDeSprites(String FileName, String spriteFolder )
        {
            Boolean FileExist = false;
            // Backslashes are swapped for the platform separator, so the PALETAS lookup also works
            // where the separator is '/'.
            string rutaEnPaletas = (@"PALETAS\" + System.IO.Path.GetFileName(FileName)).Replace('\\', Path.DirectorySeparatorChar);
            if (System.IO.File.Exists(rutaEnPaletas))
            {
                // PaletaFileName records whichever path was found, and FileName is pointed at it
                // for the reader.
                PaletaFileName = rutaEnPaletas;
                FileName = PaletaFileName;
                FileExist = true;
            }
            else  if (System.IO.File.Exists(FileName))
            {
                PaletaFileName = FileName;
                FileExist = true;
            }
            else if (System.IO.File.Exists(Path.GetFileName(FileName)))
            {
                PaletaFileName = Path.GetFileName(FileName);
                FileName = PaletaFileName;
                FileExist = true;
            }

            if (FileExist)
            {
                // Existing contents are cleared only once a file is found; if none is found, the
                // method throws at the end and the palette keeps its old data.
                Animaciones.Clear();
                Sprites.Clear();
                Imagenes.ClearList();
                Categorias.Clear();
                // s and sAnim gather fields over several lines and go into the dictionaries only
                // when an add line arrives.
                SpriteClass s = new SpriteClass();
                s.PaletaDeSprites = this;
                SpriteAnim sAnim = new SpriteAnim();
                TextReader r=null;
                FileReadingState State= FileReadingState.None;
                String line = "";
                r = new StreamReader(FileName);
                // The using block closes the reader even when a Parse call below throws partway
                // through the file.
                using (r)
                while ((line = r.ReadLine()) != null)
                {
                    // Key and value come from the first two '=' pieces: "sourceX = 10" gives key
                    // "sourcex" and value "10"; values are upper-cased, so names and categories
                    // load in capitals.
                    var splited = line.Split('=');

                    splited[0] = splited[0].Trim().ToLower();

                    if (splited.Length > 1) splited[1] = splited[1].Trim().ToUpper();


                    // Headers are matched against the raw line, so they need exact case and no
                    // surrounding spaces; the header line then reaches the section switch below,
                    // but its key matches no case.
                    switch (line)
                    {
                        case "#LISTA_DE_CATEGORIAS":
                            State = FileReadingState.Categorias; break;
                        case "#LISTA_DE_IMAGENES":
                            State = FileReadingState.Imagenes; break;
                        case "#LISTA_DE_SPRITES":
                            State = FileReadingState.Sprites; break;
                        case "#LISTA_DE_ANIMACIONES":
                            State = FileReadingState.SpriteAnims; break;
                    }

                    switch (State)
                    {
                        case FileReadingState.Categorias:
                            switch (splited[0])
                            {
                                case "nombre":
                                    // Empty names and exact duplicates are skipped.
                                    if (!Categorias.Contains(splited[1]) && splited[1]!="") Categorias.Add(splited[1]);
                                    break;
                            }
                            break;
                        case FileReadingState.Imagenes:
                            switch (splited[0])
                            {
                                case "nombre":
                                    // The sprite folder is set again before every texture load.
                                    Imagenes.SetSpriteFolder( spriteFolder);
                                    Imagenes.CargarTextura(splited[1].Trim(), 0f);
                                    break;
                            }
                            break;
                        case FileReadingState.Sprites:
                            switch (splited[0])
                            {
                                case "nombredesprite":
                                    s.NombreDeSprite = splited[1];
                                    break;

                                case "nombredeimagen":
                                    s.NombreDeImagen = splited[1];
                                    break;

                                case "categoria":
                                    s.Categoria = splited[1];
                                    if (!Categorias.Contains(splited[1]) && splited[1] != "") Categorias.Add(splited[1]);
                                    break;

                                case "sourcex":
                                    // Each coordinate line rebuilds SourceRect and keeps the other
                                    // three values, so the four lines may come in any order;
                                    // Int32.Parse throws on text that is not an integer.
                                    s.SourceRect= new Rectangle(Int32.Parse(splited[1]),s.SourceRect.Y,s.SourceRect.Width,s.SourceRect.Height);
                                    break;

                                case "sourcey":
                                    s.SourceRect = new Rectangle(s.SourceRect.X, Int32.Parse(splited[1]), s.SourceRect.Width, s.SourceRect.Height);
                                    break;

                                case "sourcewidth":
                                    s.SourceRect = new Rectangle(s.SourceRect.X, s.SourceRect.Y, Int32.Parse(splited[1]), s.SourceRect.Height);
                                    break;

                                case "sourceheight":
                                    s.SourceRect = new Rectangle(s.SourceRect.X, s.SourceRect.Y, s.SourceRect.Width, Int32.Parse(splited[1]));
                                    break;

                                case "add":
                                    // A fresh sprite with its palette back-reference replaces s
                                    // whether or not the add succeeded.
                                    AgregarSprite(s);
                                    s = new SpriteClass();
                                    s.PaletaDeSprites = this;
                                    break;


                            }
                            break;
                        case FileReadingState.SpriteAnims:
                            switch (splited[0])
                            {
                                case "nombredeanimacion":
                                    sAnim.NombreDeAnimacion = splited[1];
                                    // s is cleared so a sprite pending from the sprites section is
                                    // never added as a keyframe.
                                    s=null;
                                    break;

                                case "categoria":
                                    sAnim.Categoria = splited[1];
                                    if (!Categorias.Contains(splited[1]) && splited[1] != "") Categorias.Add(splited[1]);
                                    break;

                                case "nombredesprite":
                                    
                                    // The sprite must already be in Sprites from earlier lines,
                                    // because the indexer throws KeyNotFoundException otherwise;
                                    // the keyframe is the GetCopy result, not the palette entry.
                                    s = Sprites[splited[1]].GetCopy();

                                    break;

                                case "scalex":
                                    // Double.Parse uses the current culture, so the decimal
                                    // separator in the file must match it.
                                    s.ScaleX = Double.Parse(splited[1]);
                                    break;

                                case "scaley":
                                    s.ScaleY = Double.Parse(splited[1]);
                                    break;

                                case "anglegra":
                                    s.AngleGra = Double.Parse(splited[1]); break;

                                 case "howmanyframestothenext":
                                    s.HowManyFramesToTheNext = Double.Parse(splited[1]); break;

                                // Appends the pending keyframe, if any, and clears it; a keyframe
                                // is kept only if this line follows it.
                                case "@new_element":
                                    if (s != null)
                                    {
                                        sAnim.AddSpriteToEnd(s);
                                    }
                                    s=null;
                                    break;

                                // A keyframe still pending here is not appended, and an animation
                                // whose name is taken is dropped; either way a fresh SpriteAnim
                                // starts.
                                case "add":
                                    AgregarAnimacion(sAnim);
                                    sAnim = new SpriteAnim();
                                    break;


                            }
                            break;
                    }
                }
            }
            else throw new Exception("No se pudo encontrar el archivo de la paleta");
        }

        /// <summary>
        /// Returns null when no sprite has the name, compared ignoring case.
        /// </summary>
        public SpriteClass BuscarSpritePorNombre(String NombreDeSprite)
        {
            SpriteClass s = null;
            if (Sprites.ContainsKey(NombreDeSprite)) s = Sprites[NombreDeSprite];
            return s;
        }

        public SpriteAnim BuscarSpriteAnimPorNombre(String NombreDeAnimacion)
        {
            SpriteAnim anim = null;
            if (Animaciones.ContainsKey(NombreDeAnimacion)) anim = Animaciones[NombreDeAnimacion];
            return anim;
        }



        /// <summary>
        /// Empties all four collections but keeps PaletaFileName.
        /// </summary>
        public void Clear()
        {
            Imagenes.ClearList();
            Categorias.Clear();
            Sprites.Clear();
            Animaciones.Clear();
        }



    }
}
