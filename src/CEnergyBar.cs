/*
 * Draws an energy bar by reusing a Character's animation as a gauge. Each Draw call pins CharBarra
 * at Position with no scroll, selects the sequence and the LineaMovil line on its player, and
 * jumps to a frame derived from Energy before drawing. CharBarra must be assigned before Draw is
 * called.
 */
using ProjectMercury;
using ProjectMercury.Renderers;
using ProjectMercury.Emitters;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace XnaAnimationCreator
{
    public class CEnergyBar
    {
        
        private string _secuencia = "";
        public string Secuencia
        {
            get { return _secuencia; }
            set { _secuencia = value; }
        }
        
        /// <summary>
        /// Starts at 100, which maps to frame 0 in Draw.
        /// </summary>
        private double _energy = 100;
        public double Energy
        {
            get { return _energy; }
            set { _energy = value; }
        }
        
        public Point Position = new Point();
        
        private Character _charBarra;
        
        public Character CharBarra
        {
            get { return _charBarra; }
            set { _charBarra = value; }
        }
        
        private string _lineaMovil = "";
        
        public string LineaMovil
        {
            get { return _lineaMovil; }
            set { _lineaMovil = value; }
        }

        
        public void Draw(SpriteBatch spriteBatch)
        {
            CharBarra.Scroll = new Point(0, 0);
            CharBarra.Position = Position;
            CharBarra.SecuenciaPlayer.NombreDeSecActual = _secuencia;
            CharBarra.SecuenciaPlayer.LineaBarra = LineaMovil;
            // The frame counts down as energy rises, and the cast truncates toward zero. For
            // example, Energy 100 gives frame 0, and Energy 37.8 becomes 37, giving frame 63.
            CharBarra.SecuenciaPlayer.GoToFrameNumber(100-(int)Energy);
            CharBarra.Draw(spriteBatch);
        }
    }

}
