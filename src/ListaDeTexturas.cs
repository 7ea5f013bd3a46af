/*
 * Caches textures loaded through the game's content manager, keyed by name without regard to case,
 * each wrapped in a Textura that carries its ZOrder. Instance hands out one shared cache, though
 * the public constructor can also build separate ones. CargarTextura loads a name once, and
 * GetTextura returns it afterwards or null.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Media;
namespace XnaAnimationCreator
{
    public class ListaDeTexturas
    {
        private Game m_Game;
        private string m_sSpriteFolder;
        private static ListaDeTexturas _texturas;
        /// <summary>
        /// Only the first call's game and folder are used; later calls return the existing cache
        /// and ignore their arguments.
        /// </summary>
        public static ListaDeTexturas Instance(Game game, string SpriteFolder)
        {
            if(_texturas==null)
            {
                _texturas = new ListaDeTexturas(game, SpriteFolder);
            }
            return _texturas;
        }
        
        public Game ThisGame
        {
            set { m_Game = value; }
            get { return m_Game; }
        }
        
        /// <summary>
        /// OrdinalIgnoreCase makes "Fondo" and "FONDO" the same entry.
        /// </summary>
        private Dictionary<string, Textura> m_ListaTexturas = new Dictionary<string, Textura>(StringComparer.OrdinalIgnoreCase);

        
        public ListaDeTexturas(Game game, string SpriteFolder)
        {
            m_Game = game;
            m_sSpriteFolder = SpriteFolder;
        }
        
        /// <summary>
        /// Returns -1 without loading when the name is already cached, so the ZOrder of that later
        /// call is ignored; otherwise it loads the asset and returns 1. The asset path is the
        /// folder prefix followed by the name, so "Imagenes\\" and "fondo" give "Imagenes\\fondo".
        /// When no game was supplied, it falls back to XnaGeneral.ThisGame.
        /// </summary>
        public int CargarTextura(string Nombretextura,float ZOrder)
        {
            if (m_Game == null)
                m_Game = XnaGeneral.ThisGame;
            if (m_ListaTexturas.ContainsKey(Nombretextura))
                return -1;
            m_ListaTexturas.Add(Nombretextura,
                new Textura(m_Game.Content.Load<Texture2D>(m_sSpriteFolder + Nombretextura), Nombretextura,ZOrder));
            return 1;
        }
        
        public Textura GetTextura(string nombretextura)
        {
            if (m_ListaTexturas.ContainsKey(nombretextura))
                return m_ListaTexturas[nombretextura];
            return null;
        }
        
        public void ClearList()
        {
            m_ListaTexturas.Clear();
        }
        
        /// <summary>
        /// Only affects textures loaded after the change; entries already cached keep the path they
        /// were loaded from.
        /// </summary>
        public void SetSpriteFolder(string spriteFolder)
        {
            m_sSpriteFolder = spriteFolder;
        }

    }
}
