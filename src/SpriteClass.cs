using System;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace XnaAnimationCreator
{
    /// <summary>
    /// A rectangle cut from a named texture inside a sprite palette.
    /// </summary>
    public class SpriteClass
    {
        private string m_nombreDeImagen = "";
        private string m_nombreDeSprite = "";
        private string m_label = "";

        private string m_categoria = "";
        public PaletaDeSpritesClass PaletaDeSprites { get; set; }


        /// <summary>
        /// devuelve un objeto SpriteClass con los mismos valores pero apuntando a un objeto nuevo
        /// </summary>
        public SpriteClass GetCopy()
        {
            // The palette is shared, not copied.
            SpriteClass s = new SpriteClass();
            s.NombreDeImagen = m_nombreDeImagen;
            s.NombreDeSprite = NombreDeSprite;
            s.PathToImagen   = PathToImagen;
            s.SourceRect = SourceRect;
            s.KeyFrameLabel = KeyFrameLabel;
            s.AngleRad = m_angleRad;
            s.ScaleX = ScaleX;
            s.ScaleY = ScaleY;
            s.Opacity = Opacity;
            s.HowManyFramesToTheNext = HowManyFramesToTheNext;
            s.Categoria = m_categoria;
            s.OffsetPosition = OffsetPosition;
            s.PaletaDeSprites = PaletaDeSprites;
            return s;
        }

        public SpriteClass()
        {
            m_nombreDeImagen = "";
            m_nombreDeSprite = "";
            PathToImagen     = "";
            m_label = "";
            m_angleRad = 0.0;
            ScaleX = 1;
            ScaleY = 1;
            Opacity = 1;
            m_angleRad = 0;
            HowManyFramesToTheNext = 1;
            SourceRect = new Rectangle(0, 0, 0, 0);
            OffsetPosition = new Point(0,0);
            PaletaDeSprites = null;
        }




        /// <summary>
        /// dibuja el sprite usando la posicion minima como posicion
        /// </summary>
        public void Draw(SpriteBatch spriteBatch, Vector2 position, bool centered, Color color)
        {
            if (PaletaDeSprites == null)
                throw new Exception("no se pudede dibujar el esprite por que no se encontro la paleta de esprites");
            if (centered)
            {
                // Integer division: a width of 15 shifts the position by 7.
                position.X -= SourceRect.Width / 2;
                position.Y -= SourceRect.Height / 2;
            }
            // Only the position, source rectangle and tint are used for drawing.
            spriteBatch.Draw(PaletaDeSprites.Imagenes.GetTextura(NombreDeImagen).Textura2D, position, SourceRect, color);
        }
        
        /// <summary>
        /// Realiza el testeo del hit, si esta por encima del spriteClass devuelve true
        /// </summary>
        /// <param name="hitPos">el punto en relacion con el cero del origen de la imagen de este sprite</param>
        public bool HitTest(Vector2 hitPos)
        {
            if (PaletaDeSprites == null)
                return false;
            // hitPos is relative to the rectangle's top-left corner. Points outside it return
            // false without reading the texture.
            if (hitPos.X < 0 || hitPos.Y < 0 || hitPos.X >= SourceRect.Width || hitPos.Y >= SourceRect.Height)
                return false;
            // Converts to texture coordinates. A SourceRect at (32,64) with a hit at (5,3) reads
            // pixel (37,67).
            hitPos.X += SourceRect.X;
            hitPos.Y += SourceRect.Y;
            Color[] pixel = new Color[1];
            // Reads a single pixel from mip level 0. The int cast truncates, which is safe here
            // because both coordinates are already non-negative.
            PaletaDeSprites.Imagenes.GetTextura(m_nombreDeImagen).Textura2D.GetData<Color>(0, new Rectangle((int)hitPos.X, (int)hitPos.Y, 1, 1),pixel, 0, 1);
            // Any alpha above zero counts as a hit, even a nearly transparent one.
            if (pixel[0].A != 0)
                return true;
            return false;
        }
        /// <summary>
        /// angulo en grados que gira el sprite. Gira a partir del centro
        /// </summary>
        public double AngleGra
        {
            // Example: PI/2 radians gives 90 degrees, and setting 180 stores PI.
            get { return m_angleRad * 180.0 / Math.PI; }
            set { m_angleRad = value * Math.PI / 180.0; }
        }

        private double m_angleRad;
        /// <summary>
        /// angulo en radianes que gira el sprite. Gira a partir del centro
        /// </summary>
        public double AngleRad{ get { return m_angleRad;} set{m_angleRad=value;}}

        /// <summary>
        /// escala en x
        /// </summary>
        public double ScaleX{ get; set; }
        /// <summary>
        /// escala en y
        /// </summary>
        public double ScaleY{ get; set; }

        /// <summary>
        /// el nombre de la textura
        /// </summary>
        public string NombreDeImagen { get { return m_nombreDeImagen; } set { m_nombreDeImagen = value; } }

        public string Categoria { get { return m_categoria; } set { m_categoria = value; } }

        public string PathToImagen { get; set; }

        /// <summary>
        /// Rectangulo que representa la region de texturar que se debe mostrar
        /// </summary>
        public Rectangle SourceRect { get; set; }
       
        /// <summary>
        /// nombre del sprite
        /// </summary>
        public string NombreDeSprite { get { return m_nombreDeSprite; } set { m_nombreDeSprite = value; } }
        
        /// <summary>
        /// Transparencia
        /// </summary>
        public double Opacity { get; set; }
        
        /// <summary>
        /// busqueda rapida del Keyframe
        /// </summary>
        public string KeyFrameLabel { get { return m_label; } set { m_label = value; } }

        /// <summary>
        /// desplazamiento en la posicion del rectangulo en base al ponter
        /// </summary>
        public Point OffsetPosition { get; set; }

        /// <summary>
        /// cuadros para llegar al proximo sprite de esta datos
        /// </summary>
        public double HowManyFramesToTheNext { get; set; }
    }
}
