/*
 * Holds one loaded texture together with its lookup name and a ZOrder value; ListaDeTexturas
 * creates these when it loads a texture.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Media;
using System.Xml.Serialization;

namespace XnaAnimationCreator
{
    public class Textura
    {
        
        public Texture2D Textura2D { get; set; }
        
        public string Nombre { get; set; }
        
        public float ZOrder { get; set; }

        
        public Textura(Texture2D textura, string Nombre, float zOrder)
        {
            this.Textura2D = textura;
            this.ZOrder = zOrder;
            this.Nombre = Nombre;
        }

        
        /// <summary>
        /// Empty instance: no texture, an empty name and a ZOrder of 0.5f, presumably so the type
        /// can be built before its properties are set.
        /// </summary>
        public Textura()
        {
            this.Textura2D = null;
            this.ZOrder = 0.5f;
            this.Nombre = "";
        }
    }
}
