/*
 * Static record of the screen size and a camera-style offset, backed by the game's
 * GraphicsDeviceManager once one is assigned. Until then, sizes fall back to 800 by 600 and the
 * centre to (400, 300). UpdateGraphicsInfo copies the viewport size into the cached centre and
 * bounds; it runs when the manager is assigned and after a resolution change. ScreenWidth and
 * ScreenHeight come from that cache, while Width and Height read the viewport directly.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace XnaAnimationCreator
{
    //Clase que maneja la pantalla
    //CUIDADO, NO CREAR INSTANCIAS!!!, UTILIZAR SOLAMENTE SUS METODOS ESTATICOS
    public class XnaDisplay
    {
        public static int OffsetX { get; set; }
        public static int OffsetY { get; set; }

        /// <summary>
        /// Set once through Graphics; later assignments are ignored.
        /// </summary>
        private static GraphicsDeviceManager _graphics = null;
        private static Point _realScreenCenter = new Point(400, 300);
        private static Rectangle _screenBoundBox = new Rectangle(0, 0, 800, 600);
        public static Rectangle ScreenBoundBox { get { return _screenBoundBox; } }

        public static bool IsFullScreen
        {
            // Reports windowed until a manager is assigned; the setter applies changes only when
            // the value actually differs.
            get { if(_graphics == null) return false; return _graphics.IsFullScreen; }
            set
            {
                if (_graphics != null)
                {
                    if (_graphics.IsFullScreen != value)
                    {
                        _graphics.IsFullScreen = value;
                        _graphics.ApplyChanges();

                    }
                }
            }
        }


        static XnaDisplay() { OffsetX = 0; OffsetY = 0; }

        public static Point ScreenCenter
        {
            get 
            {
                // Centre shifted by the offsets; with the default cache and OffsetX 50, this gives
                // (450, 300).
                return new Point(_realScreenCenter.X + OffsetX, _realScreenCenter.Y + OffsetY); 
            }
        }

        public static int Height
        {
            get 
            {
                if (_graphics != null && _graphics.GraphicsDevice != null)
                    return _graphics.GraphicsDevice.Viewport.Height;
                else
                    return 600;
            }
        }

        public static int Width
        {
            get 
            {
                if (_graphics != null && _graphics.GraphicsDevice != null)
                    return _graphics.GraphicsDevice.Viewport.Width;
                else
                    return 800;
                
            }
        }

        public static void ChangeResolution(int width, int height)
        {
            if (_graphics != null)
            {
                //des que cambia la resolucion actualizo las variables de la pantalla 
                _graphics.PreferredBackBufferWidth = width;
                _graphics.PreferredBackBufferHeight = height;
                _graphics.ApplyChanges();
                // The cache is refreshed after ApplyChanges so the centre and bounds match the new
                // viewport.
                UpdateGraphicsInfo();


            }

        }

        public static void UpdateGraphicsInfo()
        {
            if (_graphics != null)
            {
                if (_graphics.GraphicsDevice != null)
                {
                    _realScreenCenter.X = _graphics.GraphicsDevice.Viewport.Width / 2;
                    _realScreenCenter.Y = _graphics.GraphicsDevice.Viewport.Height / 2;
                    _screenBoundBox.Width = _graphics.GraphicsDevice.Viewport.Width;
                    _screenBoundBox.Height = _graphics.GraphicsDevice.Viewport.Height;
                }
            }
        }

        public static int ScreenWidth
        {
            // Twice the cached half-width, so a viewport 801 wide reports 800.
            get { return _realScreenCenter.X * 2; }
        }

        public static int ScreenHeight
        {
            get { return _realScreenCenter.Y * 2; }
        }

        public static GraphicsDeviceManager Graphics
        {
            get { return _graphics; }
            set
            {
                // UpdateGraphicsInfo runs on every assignment, even an ignored one, and re-reads
                // the viewport of the manager already held.
                if (_graphics == null) _graphics = value;
                UpdateGraphicsInfo();
            }
        }
    }
}
