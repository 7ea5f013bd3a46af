/*
 * Gathers runtime helpers for an XNA map view. Marker pairs a position with a direction. XNAHud
 * draws over an XNAMap, pulling sprites and textures from the map's PaletaSprites: a fading
 * attempt counter, a press-back prompt and a centred overlay sprite. Clock is a named wall-clock
 * timer whose Update raises OnClock once per elapsed interval and flags itself ShouldBeDeleted
 * after a set number of ticks, so a GalveviaCollection can drop it with Compact.
 * ScrollManagerClass turns one or two Character positions, or a pan target, into a scroll point
 * and zoom each Update and pushes them into the characters and the map.
 */
using System;
using System.IO;

namespace XnaAnimationCreator
{
    public class Marker
    {
        //================================================
        //VARIABLES PUBLICAS
        //================================================
        public Microsoft.Xna.Framework.Point Punto; //POSICION
        public Microsoft.Xna.Framework.Point Direccion; //DIRECCION HACIA DONDE TIRAR
        //================================================
        //DECLARACIONES
        //================================================
        public Marker()
        {
            Punto = new Microsoft.Xna.Framework.Point(0, 0);
            Direccion = new Microsoft.Xna.Framework.Point(0, 0);
        }
        /// <summary>
        /// Point is a struct, so each Marker holds its own copies of the values passed in.
        /// </summary>
        public Marker(Microsoft.Xna.Framework.Point punto, Microsoft.Xna.Framework.Point direccion)
        {
            Punto = punto; Direccion = direccion;
        }
    }

    //Ittended purpouse: To be drawed over a XNAMap object. It will have its own sprite
    public class XNAHud
    {
        //=============================================
        //PRIVATE MEMBERS
        //=============================================
        private XNAMap _map = null;
        /// <summary>
        /// Whether the attempt counter is drawn; Draw clears it once the fade is over.
        /// </summary>
        private bool _mostrarAttempt = false;
        private int _attempt = 0;
        /// <summary>
        /// Game-time seconds of the last MostrarAttempt assignment; Draw measures the fade from it.
        /// </summary>
        private double _lastShowAttempt = 0;
        private bool _mostrarLeavePractice = false;
        private SpriteClass _sprite = null;
        /// <summary>
        /// Top-left position that centres _sprite on screen, set by SetSprite.
        /// </summary>
        private Microsoft.Xna.Framework.Vector2 _drawPos = new Microsoft.Xna.Framework.Vector2(0,0);
        //=============================================
        //PROPERTIES
        //=============================================
        public XNAMap Map { get { return _map; } set{ _map = value; } }
        public int Attempt { get { return _attempt; } set { _attempt = value; } }
        public bool MostrarAttempt 
        { 
          get { return _mostrarAttempt; } 
          set { 
            _mostrarAttempt = value; 
            // Any assignment, true or false, restarts the fade clock, but only while
            // XnaGeneral.GameTime is set; otherwise the old timestamp stays.
            if (XnaGeneral.GameTime != null)
                _lastShowAttempt = XnaGeneral.GameTime.TotalGameTime.TotalSeconds;
          } 
        }
        public bool MostrarLeavePractice { get { return _mostrarLeavePractice; } set { _mostrarLeavePractice = value; } }
        public SpriteClass Sprite { get { return _sprite; } }
        //=============================================
        //CONSTRUCTOR
        //=============================================
        public XNAHud(XNAMap map) { _map = map; }

        public void SetSprite(string spriteName)
        {
            // Needs Map set. For a 1280x720 screen and a 200x100 source rect the sprite is placed
            // at (540, 310); if the lookup gives null, _sprite is null and the old position stays,
            // so nothing is drawn.
            _sprite = _map.PaletaSprites.Sprites[spriteName];
            if (_sprite != null)
            {
                _drawPos = new Microsoft.Xna.Framework.Vector2((XnaDisplay.ScreenWidth - _sprite.SourceRect.Width) / 2f, (XnaDisplay.ScreenHeight - _sprite.SourceRect.Height) / 2f);
            }
        }

        /// <summary>
        /// Removes only the overlay; the attempt and press-back flags stay as they are.
        /// </summary>
        public void Clear() { _sprite = null; }
        public void Draw(Microsoft.Xna.Framework.Graphics.SpriteBatch spriteBatch)
        {
            //ACA VA TODO LO RELATIVO AL DRAWING DE Attempt.
            double alpha = 1.0;
            // Fade timing from the last MostrarAttempt set: full alpha up to 2 s, then a linear
            // drop, so 2.5 s gives alpha 0.5, and after 3 s the flag goes off. Draw reads
            // XnaGeneral.GameTime without a null check, so it must be set first.
            if (XnaGeneral.GameTime.TotalGameTime.TotalSeconds - _lastShowAttempt > 3.0)
            {
                // Sets the field, not the property, so the timestamp is not renewed.
                _mostrarAttempt = false; //Esto es un failsafe
            }
            else if (XnaGeneral.GameTime.TotalGameTime.TotalSeconds - _lastShowAttempt > 2.0)
            {
                alpha = 1.0 - ((XnaGeneral.GameTime.TotalGameTime.TotalSeconds - _lastShowAttempt) - 2.0);
            }

            // The counter and prompt need the map's palette; the overlay below does not check for
            // it.
            if (_map != null && _map.PaletaSprites != null)
            {
                if (_mostrarAttempt)
                {
                    // Sprite and image are looked up by name each frame. The label is drawn at
                    // (100, 100) and the Attempt number at (260, 95) in the ARIAL font, both with
                    // the fade alpha.
                    SpriteClass attempt = _map.PaletaSprites.Sprites["ATTEMPT"];
                    Textura tex = _map.PaletaSprites.Imagenes.GetTextura(attempt.NombreDeImagen);
                    if (tex != null)
                    {
                        spriteBatch.Draw(tex.Textura2D, new Microsoft.Xna.Framework.Vector2(100, 100), attempt.SourceRect, new Microsoft.Xna.Framework.Color(new Microsoft.Xna.Framework.Vector4(255, 255, 255, (float)alpha)));
                        spriteBatch.DrawString(XnaGeneral.Fonts["ARIAL"], _attempt.ToString(),
                            new Microsoft.Xna.Framework.Vector2(260, 95), new Microsoft.Xna.Framework.Color(new Microsoft.Xna.Framework.Vector4(255, 255, 255, (float)alpha)));
                    }
                }
                if (_mostrarLeavePractice)
                {
                    SpriteClass press = _map.PaletaSprites.Sprites["PRESS_BACK"];
                    Textura textura = _map.PaletaSprites.Imagenes.GetTextura(press.NombreDeImagen);
                    if (textura != null)
                    {
                        // The prompt sits at a fixed (899, 100) and does not fade.
                        spriteBatch.Draw(textura.Textura2D, new Microsoft.Xna.Framework.Vector2(899, 100), press.SourceRect, new Microsoft.Xna.Framework.Color(new Microsoft.Xna.Framework.Vector3(255, 255, 255)));
                    }
                }
            }

            if (_sprite != null)
            {
                // Uses _map without a null check; SetSprite already required it to find _sprite.
                Textura tex = _map.PaletaSprites.Imagenes.GetTextura(_sprite.NombreDeImagen);
                if (tex != null)
                {
                    spriteBatch.Draw(tex.Textura2D,
                        _drawPos,
                        _sprite.SourceRect, 
                        new Microsoft.Xna.Framework.Color(new Microsoft.Xna.Framework.Vector3(255,255,255)));
                }
            }
        }
    }

    /// <summary>
    /// Implements IGalveviaObject so clocks fit in a GalveviaCollection; its serialization members
    /// write and read nothing.
    /// </summary>
    public class Clock : IGalveviaObject
    {
        //================================================
        //VARIABLES PRIVADAS
        //================================================
        private string _name = "";
        /// <summary>
        /// Wall-clock time from DateTime.Now, not game time, so ticks keep coming while game time
        /// stands still.
        /// </summary>
        private DateTime _startTime;
        /// <summary>
        /// Interval in seconds between ticks.
        /// </summary>
        private double _interval;
        /// <summary>
        /// Tick count at which the clock flags itself for deletion; zero or less, as with -1, means
        /// never.
        /// </summary>
        private int _timesBeforeDestroy = -1;
        private int _count = 0;
        private bool _enabled = false;
        private bool _shouldBeDeleted = false;
        //================================================
        //PUBLIC EVENTS
        //================================================
        public delegate void OnClockDelegate(Clock clock);
        public event OnClockDelegate OnClock;
        //================================================
        //PUBLIC PROPERTIES
        //================================================
        public int TimesBeforeDestroy { get { return _timesBeforeDestroy; } set { _timesBeforeDestroy = value; } }
        public int Count { get { return _count; } set { _count = value; } }
        public bool Enabled { get { return _enabled; } set { _enabled = value; } }
        //================================================
        //DECLARACIONES
        //================================================
        public Clock()
        {
            // Only reports an error. The fields keep their defaults, so _interval is 0 and, once
            // enabled, the clock would fire on every Update.
            XnaGeneral.DisplayError("Esta intendo clear un Clock sin  paramaetros");
        }
        public Clock(string name, double interval, bool enabled, int timesBeforeDestroy)
        {
            // The first tick comes one interval after construction, not at once.
            _startTime = DateTime.Now;
            _name = name;
            _interval = interval;
            _timesBeforeDestroy = timesBeforeDestroy;
            _enabled = enabled;
        }
        public Clock(string name, double interval, bool enabled)
        {
            _startTime = DateTime.Now;
            _name = name;
            _interval = interval;
            _timesBeforeDestroy = -1;
            _enabled = enabled;
        }
        /// <summary>
        /// Obtiene verdadero o falso si el nombre del clock que se le pasa es el mismo nombre de el clock actual
        /// Debe usarse en reemplazo de "if (clock.Name == "Nombre")" o "if (String.Compare(clock.Name, "Nombre") == 0)"
        /// </summary>
        /// <param name="clockName"></param>
        /// <returns></returns>
        public bool Is(string clockName)
        {
            // Case-insensitive, unlike the == tests it stands in for.
            return (String.Compare(clockName, this.Name, true) == 0);
        }
        //================================================
        //UPDATE
        //================================================
        public void Update()
        {
            // At most one tick per call, and the start is reset to the current time rather than
            // advanced by one interval, so lateness adds up. With a 1 s interval and calls every
            // 0.4 s, ticks land at 1.2 s, 2.4 s and so on.
            if (_enabled)
            {
                //Si la diferencia entre la _startTime es mayor al intervalo...
                if ((DateTime.Now - _startTime).TotalSeconds >= _interval)
                {
                    //Aumenta el conter.
                    _count++;
                    //Triuggea el evento OnClock
                    if (OnClock != null)
                    {
                        // Handlers run before the deletion check, so they see the new Count and
                        // may change TimesBeforeDestroy or Enabled for this tick.
                        OnClock(this);
                    }
                    //Si esta seteado que debe ser destruido y llego a la cuenta, se marca para borrar
                    if (_timesBeforeDestroy > 0 && _count == _timesBeforeDestroy)
                    {
                        // Only flags the clock; it keeps ticking while enabled until its owner
                        // removes it, for example through GalveviaCollection.Compact. The test is
                        // ==, so it matches only on that exact tick.
                        _shouldBeDeleted = true;
                    }

                    _startTime = DateTime.Now;
                }
            }
        }
        //================================================
        //PROPERTIES
        //================================================
        public string Name { get { return _name; } }
        public bool ShouldBeDeleted { get { return _shouldBeDeleted; } set { _shouldBeDeleted = value; } }
        //================================================
        //SERIALIZATION
        //================================================
        public void WriteInfoInFile(TextWriter w) { }
        public void ReadInfoFromFile(System.IO.TextReader r) { }
        /// <summary>
        /// WriteInfoInFile writes nothing, so a saved collection of clocks holds only its header
        /// lines.
        /// </summary>
        public string FileTag { get { return ""; } }
    }

    /// <summary>
    /// Keeps the camera as a scroll offset, where m_currentScroll plus ScreenCenter is the map
    /// point at the middle of the screen, together with the map zoom. Without limits it follows one
    /// active character or frames two; with limits set it runs pan-in and pan-out animations or
    /// tracks Character horizontally.
    /// </summary>
    public class ScrollManagerClass
    {
        //================================================
        //VARIABLES PRIVADAS
        //================================================
        private Character _character = null;
        private Character _character2 = null;
        private Microsoft.Xna.Framework.Vector2 m_currentScroll;
        private Microsoft.Xna.Framework.Point _topLeft = new Microsoft.Xna.Framework.Point(0, 0);
        private Microsoft.Xna.Framework.Point _bottomRight = new Microsoft.Xna.Framework.Point(0, 0);
        private Microsoft.Xna.Framework.Point _panPoint = new Microsoft.Xna.Framework.Point(0, 0);
        private Microsoft.Xna.Framework.Point _currentPoint = new Microsoft.Xna.Framework.Point(0, 0);
        private bool _enableLimit = false;
        private bool _panIn = false;    //SIGNIFICA QUE QUIERE ACERCARSE A UN PUNTO (EJ. PERSONAJE)
        private bool _panOut = false;   //SIGNIFICA QUE QUIERE ALEJARSE DEL PUNTO (EJ. DEL PERSONAJE)
        /// <summary>
        /// Zoom the current pan is heading for.
        /// </summary>
        private double _panTargetZoom = 0;
        /// <summary>
        /// Per-Update steps of a linear pan, fixed when PanIn is called.
        /// </summary>
        private double _panDx = 0;
        private double _panDy = 0;
        private double _panDz = 0;
        /// <summary>
        /// In a linear pan, the number of Updates the pan takes; otherwise the divisor of the
        /// remaining distance per Update.
        /// </summary>
        private double _panSpeed = .1;
        private bool _panLinear = true;
        //================================================
        //PROPERTIES
        //================================================
        public XNAMap Mapa { get; set; }
        public Character Character { get { return _character; } set { _character = value; } }
        public Character Character2 { get { return _character2; } set { _character2 = value; } }
        public Microsoft.Xna.Framework.Point ScreenCenter
        {
            get
            {
                return XnaDisplay.ScreenCenter;
            }
        }
        /// <summary>
        /// Sets only Y, putting Character's Y at the screen centre.
        /// </summary>
        public void CenterInCharacterY()
        {
            if (Character != null)
            {
                m_currentScroll.Y = (int)Character.PositionY - ScreenCenter.Y;
            }
        }
        public Microsoft.Xna.Framework.Vector2 CurrentScroll { get { return m_currentScroll; } set { m_currentScroll = value; } }
        public float ScrollSpeed { get; set; }
        /// <summary>
        /// Switches Update to the restricted path with pans; nothing here sets _enableLimit back to
        /// false.
        /// </summary>
        public void SetLimits(Microsoft.Xna.Framework.Point topLeft, Microsoft.Xna.Framework.Point bottomRight)
        {
            _topLeft = topLeft;
            _bottomRight = bottomRight;
            _enableLimit = true;
        }
        public int ScreenHeight { get { return XnaDisplay.Height; } }
        public int ScreenWidth { get { return XnaDisplay.Width; } }
        public double OffsetX { get { return XnaDisplay.OffsetX; } }
        public double OffsetY { get { return XnaDisplay.OffsetY; } }
        //--------------------
        public bool IsPanIn { get { return _panIn; } }

        //================================================
        //DECLARACIONES
        //================================================
        public ScrollManagerClass(XNAMap map, Character character, float scrollSpeed)
        {
            Mapa = map;
            Character = character;
            if (character != null)
            {
                // The starting scroll is the character position itself, without ScreenCenter
                // subtracted; no character gives the origin.
                m_currentScroll = new Microsoft.Xna.Framework.Vector2((float)Character.PositionX, (float)Character.PositionY);
            }
            else
            {
                m_currentScroll = new Microsoft.Xna.Framework.Vector2(0f, 0f);
            }
            ScrollSpeed = scrollSpeed;
        }
        //================================================
        //PAN IN/OUT
        //================================================
        public void PanIn(Microsoft.Xna.Framework.Point point, double TargetZoom, double speed, bool linear)
        {
            _panIn = true;
            _panTargetZoom = TargetZoom;
            _panSpeed = speed;
            _panLinear = linear;
            _panPoint = point;
            // Linear steps split the distance to the target over speed Updates. Scroll X 0,
            // ScreenCenter.X 640, point.X 1040 and speed 20 give dx 20, and zoom 1.0 to 2.0 gives
            // dz 0.05. Mapa must be set.
            if (linear)
            {
                _panDx = (point.X - (m_currentScroll.X + ScreenCenter.X)) / speed;
                _panDy = (point.Y - (m_currentScroll.Y + ScreenCenter.Y)) / speed;
                _panDz = (_panTargetZoom - Mapa.Zoom) / speed;
            }
        }
        public void PanOut(double TargetZoom, double speed)
        {
            // Clears any pan-in, so Update eases back toward Character.
            _panIn = false;
            _panOut = true;
            _panTargetZoom = TargetZoom;
            _panSpeed = speed;
        }
        //================================================
        //UPDATE
        //================================================
        public void Update()
        {
            // Does nothing when neither player is active, or when limits are enabled and there is
            // no first player: the limited path below follows only Character.
            if (Character == null || !Character.Active)
            {
                if (Character2 == null || !Character2.Active || (_enableLimit && Character == null))
                {
                    return;
                }
            }

            if (_enableLimit == false)
            {
                // Two active players: X follows Character alone, while Y and zoom follow the pair.
                if (_character2!=null && _character2.Active && _character!=null && _character.Active)
                {
                    if (Mapa.Zoom > 1.0)
                        Mapa.Zoom = 1.0;
                    // The +200 puts the character 200 pixels left of screen centre.
                    m_currentScroll.X = (int)Character.PositionX - ScreenCenter.X + 200;
                    if (Character.Position.Y < Character2.Position.Y)
                    {
                        // Both branches give the midpoint of the two Y values, placed at screen
                        // centre.
                        m_currentScroll.Y = (Character2.Position.Y - Character.Position.Y)/2 + Character.Position.Y - XnaDisplay.ScreenCenter.Y;
                    }
                    else
                    {
                        m_currentScroll.Y = (Character.Position.Y-Character2.Position.Y)/2 + Character2.Position.Y - XnaDisplay.ScreenCenter.Y;
                    }
                    // Zoom drops by 1 per 4000 pixels of vertical gap, so a gap of 1000 gives zoom
                    // 0.75.
                    double zoom = System.Math.Abs((double)Character.Position.Y-Character2.Position.Y)/4000.0;
                    Mapa.Zoom = 1.0 - zoom;

                    // The same scroll goes to both characters and the map.
                    Character.Scroll = new Microsoft.Xna.Framework.Point((int)m_currentScroll.X, (int)m_currentScroll.Y);
                    Character2.Scroll = Character.Scroll;
                    Mapa.Scroll = Character.Scroll;
                }
                else
                {
                    // One player: zoom eases up by 0.01 per Update until it is at least 1.3, about
                    // 30 Updates from 1.0.
                    if (Mapa.Zoom < 1.3)
                        Mapa.Zoom += 0.01;
                    Character followed;
                    // Prefer Character; the early return ensures Character2 is active whenever
                    // Character is not.
                    if (_character != null && _character.Active)
                        followed = _character;
                    else
                        followed = _character2;
                        
                    m_currentScroll.X = (int)followed.PositionX - ScreenCenter.X + 200;
                    // Vertical dead zone: the followed Y is kept between scroll Y + 200 and scroll
                    // Y + 450. With scroll Y 0 and Y 500, 750 > 700, so scroll Y becomes 50.
                    if (followed.Position.Y - 200 < m_currentScroll.Y)
                        m_currentScroll.Y = followed.Position.Y - 200;
                    if (followed.Position.Y + 250 > m_currentScroll.Y + 700.0f)
                        m_currentScroll.Y = followed.Position.Y - 450;

                    followed.Scroll = new Microsoft.Xna.Framework.Point((int)m_currentScroll.X, (int)m_currentScroll.Y);
                    Mapa.Scroll = followed.Scroll;
                }
            }
            else //SCROLL RESTRINGIDO A LOS LIMITES DE LA PANTALLA
            {
                // This path reads Character; the early return stops it only when Character is
                // null, so an inactive Character is still used.
                if (_panIn)
                {
                    //ANIMACION LINEAL
                    //==============================================================
                    if (_panLinear)
                    {
                        //Si el zoom se encuentra lejos de su objetivo entonces
                        //Continua con el PAN IN
                        if (System.Math.Abs(Mapa.Zoom - _panTargetZoom) > System.Math.Abs(_panDz * 2))
                        {
                            m_currentScroll.X += (float)_panDx;
                            m_currentScroll.Y += (float)_panDy;
                            Mapa.Zoom += _panDz;
                        }
                    }
                    //==============================================================
                    else
                    {
                        // Eased pan: each Update covers 1/_panSpeed of what remains, so speed 10
                        // with 400 pixels left moves 40. It stops within 0.1 of the target zoom
                        // with _panIn still true.
                        if (System.Math.Abs(Mapa.Zoom - _panTargetZoom) > 0.1)
                        {
                            float dx = (float)((_panPoint.X - (m_currentScroll.X + ScreenCenter.X)) / _panSpeed);
                            float dy = (float)((_panPoint.Y - (m_currentScroll.Y + ScreenCenter.Y)) / _panSpeed);
                            double dz = ((_panTargetZoom - Mapa.Zoom) / _panSpeed);

                            m_currentScroll.X += dx;
                            m_currentScroll.Y += dy;
                            Mapa.Zoom += dz;
                        }
                    }
                }
                else if (_panOut)
                {
                    // Eases back toward Character's position and the target zoom the same way,
                    // then clears _panOut once within 0.1.
                    if (System.Math.Abs(Mapa.Zoom - _panTargetZoom) > 0.1)
                    {
                        float dx = (float)((Character.PositionX - (m_currentScroll.X + ScreenCenter.X)) / _panSpeed);
                        float dy = (float)((Character.PositionY - (m_currentScroll.Y + ScreenCenter.Y)) / _panSpeed);
                        double dz = ((_panTargetZoom - Mapa.Zoom) / _panSpeed);

                        m_currentScroll.X += dx;
                        m_currentScroll.Y += dy;
                        Mapa.Zoom += dz;
                    }
                    else
                    {
                        _panOut = false;
                    }
                }
                else //SIN PAN
                {
                    // No pan: only X follows Character; Y keeps its last value, such as one set by
                    // CenterInCharacterY or a pan.
                    m_currentScroll.X = (int)Character.PositionX - ScreenCenter.X;
                }
                // Character and map receive the truncated scroll on every restricted frame, pans
                // included.
                Character.Scroll = new Microsoft.Xna.Framework.Point((int)m_currentScroll.X, (int)m_currentScroll.Y);
                Mapa.Scroll = Character.Scroll;
            }
        }
    }
}
