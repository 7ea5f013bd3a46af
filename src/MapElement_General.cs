/*
 * Holds an element's drawable content and placement, and the logic that uses them. A sprite or
 * sprite animation is resolved by name from the assigned palette, and position, scale, flip,
 * rotation, opacity and Z order describe how it sits on the map. Attached behaviors are driven
 * through Update. Static helpers compute a bounding box for a list of elements, optionally rotated
 * about a center and scaled, and HitTest checks a point against one element. ReadInfoFromFile
 * fills the element from KEY=value text lines, so PaletaDeSprites must be assigned first for
 * sprite and animation names to resolve.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using System.IO;

namespace XnaAnimationCreator
{
    public partial class MapElement
    {
        #region TipoContenidoEnum
        /// <summary>
        /// Chooses whether m_sprite or m_SpriteAnim drives Width, Height and HitTest. Sprite is 0
        /// and AnimacionSprite is 1, which is the integer read under TIPODECONTENIDO.
        /// </summary>
        public enum TipoDeContenidoEnum
        {
            Sprite,
            AnimacionSprite
        }
        #endregion

        #region Attributes
        /// <summary>
        /// Attached behaviors, holding at most one instance per runtime type (see AddBehavior).
        /// </summary>
        List<Behavior> _behaviors = new List<Behavior>();
        double _animSpeed = 1;
        bool _play = true;
        bool _animVisibleWhenStop = true;
        double _animFrame = 0;
        /// <summary>
        /// The ZOrder setter keeps this within 0 to 1; it starts halfway.
        /// </summary>
        double m_ZOrder = 0.5;
        bool _stopInTheLastFrame = false;
        /// <summary>
        /// Set only by the NombreSprite setter, through a palette lookup.
        /// </summary>
        SpriteClass m_sprite;
        /// <summary>
        /// Set only by the NombreDeAnimacion setter, through a palette lookup.
        /// </summary>
        SpriteAnim m_SpriteAnim;

        string m_Capa = "";
        Point m_Position = new Point(0, 0);

        /// <remarks>Si valor es false los elementos se dibujan con alpha, sino se dibujan con batch add.</remarks>
        bool _drawInAdditive = false;
        bool _interactLookingLeft = false;
        /// <summary>
        /// Offset from Position to the interaction point; RealPosToInteract adds the two.
        /// </summary>
        Point _relPosToInteract=new Point(0,0);

        string _displayText = "";
        #endregion

        #region Public Methods
        /// <summary>
        /// A behavior whose runtime type is already attached is silently ignored, so at most one
        /// behavior of each type is kept.
        /// </summary>
        public void AddBehavior(Behavior behavior)
        {
            foreach (Behavior b in _behaviors)
            {
                if (b.GetType() == behavior.GetType())
                    return;
            }

            // The back references are set before the behavior is stored, so it can reach its
            // element and map from its first Update.
            behavior.Element = this;
            behavior.Map = _ownerMap;

            _behaviors.Add(behavior);
        }

        public void ClearBehaviors()
        {
            _behaviors.Clear();
        }

        /// <summary>
        /// Only takes the behavior out of the list; the Element and Map it was given stay set on
        /// it.
        /// </summary>
        public void RemoveBehavior(Behavior behavior)
        {
            _behaviors.Remove(behavior);
        }

        public int CountBehaviors
        {
            get { return _behaviors.Count; }
        }

        /// <summary>
        /// Only the first attached behavior, at index 0, is updated. With no behaviors nothing
        /// happens.
        /// </summary>
        public void Update(GameTime gameTime)
        {
            if (_behaviors.Count > 0)
                _behaviors[0].Update(gameTime);
        }

        #endregion

        #region Getters and Setters

        /// <summary>
        /// Must be assigned before NombreSprite or NombreDeAnimacion is set; otherwise those
        /// setters cannot look anything up.
        /// </summary>
        public PaletaDeSpritesClass PaletaDeSprites
        {
            get;
            set;
        }

        /// <summary>
        /// The constructor does not set this, so it starts as Sprite, the enum's zero value, until
        /// a name setter or an explicit assignment changes it.
        /// </summary>
        public TipoDeContenidoEnum TipoDeContenido
        {
            get;
            set;
        }

        public double AnimSpeed
        {
            get { return _animSpeed; }
            set { _animSpeed = value; }
        }

        public double AnimFrame
        {
            get { return _animFrame; }
            set { _animFrame = value; }
        }

        public bool PlayAnim
        {
            get { return _play; }
            set { _play = value; }
        }

        public bool StopAnimInTheLastFrame
        {
            get { return _stopInTheLastFrame; }
            set { _stopInTheLastFrame = value; }
        }

        public bool AnimVisibleWhenStop
        {
            get { return _animVisibleWhenStop; }
            set { _animVisibleWhenStop = value; }
        }

        /// <summary>
        /// Has an effect only for animation content. It forces the element visible and playing,
        /// then rewinds the animation, so SpriteAnimation must not be null here.
        /// </summary>
        public void RestartAnimAndPlay()
        {
            if (TipoDeContenido == TipoDeContenidoEnum.AnimacionSprite)
            {
                PlayAnim = true;
                Visible = true;
                SpriteAnimation.GotoFirst();
            }
        }

        /// <summary>
        /// ReadInfoFromFile stores this name upper-cased.
        /// </summary>
        public string Nombre
        {
            get;
            set;
        }

        public SpriteClass Sprite
        {
            get { return m_sprite; }
        }

        public SpriteAnim SpriteAnimation
        {
            get { return m_SpriteAnim; }
        }

        /// <remarks>En vez de usar esta propiedad es mejor usar un atributo interno del  EnvironmentMapper que refregue el m_sprite pasado como
        /// parametro en cada actualizacion de la informacion del MapElement</remarks>
        public string NombreSprite
        {
            get
            {
                // Returns an empty string when no sprite has been resolved.
                if (m_sprite != null)
                    return m_sprite.NombreDeSprite;

                return "";
            }
            set
            {
                // Whatever the lookup returns replaces m_sprite. The content type switches to
                // Sprite only when that result is not null, and m_SpriteAnim is left as it was.
                if (PaletaDeSprites != null) //Si no se asigno la paleta entonces nunca cuadrara el nombre con su sprite asociado
                    m_sprite = PaletaDeSprites.BuscarSpritePorNombre(value);

                if (m_sprite != null)
                    TipoDeContenido = TipoDeContenidoEnum.Sprite;
            }
        }

        /// <remarks>En vez de usar esta propiedad es mejor usar un atributo interno del  EnvironmentMapper que refregue el m_SpriteAnim pasado como
        /// parametro en cada actualizacion de la informacion del MapElement</remarks>
        public string NombreDeAnimacion
        {
            get
            {
                // Returns an empty string when no animation has been resolved.
                if (m_SpriteAnim != null)
                    return m_SpriteAnim.NombreDeAnimacion;

                return "";
            }
            set
            {
                // Whatever the lookup returns replaces m_SpriteAnim. The content type switches to
                // AnimacionSprite only when that result is not null, and m_sprite is left as it
                // was.
                if (PaletaDeSprites != null) //Si no se asigno la paleta entonces nunca cuadrara el nombre con su sprite anim asociado
                    m_SpriteAnim = PaletaDeSprites.BuscarSpriteAnimPorNombre(value);

                if (m_SpriteAnim != null)
                    TipoDeContenido = TipoDeContenidoEnum.AnimacionSprite;
            }
        }

        public string Capa
        {
            get { return m_Capa; }
            set { m_Capa = value; }
        }

        public double ZOrder
        {
            get { return m_ZOrder; }
            // Clamps the value to 0 to 1. For example, 1.7 is stored as 1.0 and -0.2 as 0.0.
            set { m_ZOrder = value; if (m_ZOrder > 1.0) m_ZOrder = 1.0; if (m_ZOrder < 0.0) m_ZOrder = 0.0; }
        }

        public double Opacity
        {
            get;
            set;
        }

        public Point Position
        {
            get { return m_Position; }
            set { m_Position = value; }
        }

        /// <summary>
        /// These setters change the X and Y fields of m_Position in place. That works because
        /// m_Position is a field; a Point obtained through the Position property would be a copy.
        /// </summary>
        public int PositionX
        {
            get { return m_Position.X; }
            set { m_Position.X = value; }
        }
        public int PositionY
        {
            get { return m_Position.Y; }
            set { m_Position.Y = value; }
        }

        public double AngleGrad
        {
            get;
            set;
        }

        /// <summary>
        /// A view of AngleGrad in radians; only degrees are stored. For example, an AngleGrad of 90
        /// reads as about 1.5708, and setting Math.PI stores 180.
        /// </summary>
        public double AngleRad
        {
            get { return AngleGrad * Math.PI / 180; }
            set { AngleGrad = value * 180 / Math.PI; }
        }

        public double ScaleX
        {
            get;
            set;
        }
        public double ScaleY
        {
            get;
            set;
        }

        /// <summary>
        /// The unscaled height of the current content: the sprite's SourceRect for Sprite,
        /// otherwise the animation's MaxRectangle. It is 0 when that content has not been resolved.
        /// Callers multiply by ScaleY themselves.
        /// </summary>
        public int Height
        {
            get
            {
                if (TipoDeContenido == TipoDeContenidoEnum.Sprite)
                {
                    if (m_sprite != null)
                        return m_sprite.SourceRect.Height;

                    return 0;
                }
                else
                {
                    if (m_SpriteAnim != null)
                        return m_SpriteAnim.MaxRectangle.Height;

                    return 0;
                }
            }
        }

        /// <summary>
        /// The unscaled width, chosen in the same way as Height. It is 0 when the content for the
        /// current type is missing, and callers multiply by ScaleX.
        /// </summary>
        public int Width
        {
            get
            {
                if (TipoDeContenido == TipoDeContenidoEnum.Sprite)
                {
                    if (m_sprite != null)
                        return m_sprite.SourceRect.Width;

                    return 0;
                }
                else
                {
                    if (m_SpriteAnim != null)
                        return m_SpriteAnim.MaxRectangle.Width;

                    return 0;
                }
            }
        }

        public bool Visible
        {
            get;
            set;
        }

        public bool FlipHorizontal
        {
            get; 
            set;
        }

        public bool InvertVertical
        {
            get;
            set;
        }

        /// <remarks>Si valor es false los elementos se dibujan con alpha, sino se dibujan con batch add.</remarks>
        public bool DrawInAdditive
        {
            get { return _drawInAdditive; }
            set { _drawInAdditive = value; }
        }
        #endregion

        /// <summary>
        /// Builds a new element on the same owner map, copying palette, content, geometry, layer,
        /// opacity and Z order. Members not assigned here, such as Nombre, Visible, Id, behaviors
        /// and interaction data, keep the constructor defaults.
        /// </summary>
        public MapElement GetCopy()
        {
            MapElement el = new MapElement(_ownerMap);

            // The palette is copied first so that the name setters below can resolve sprites and
            // animations.
            el.PaletaDeSprites = PaletaDeSprites;
            el.NombreSprite = NombreSprite;
            // The order here matters. Setting NombreSprite may switch the type to Sprite, this
            // line restores the source's type, and NombreDeAnimacion then switches to
            // AnimacionSprite only if it resolves an animation.
            el.TipoDeContenido = TipoDeContenido;
            el.NombreDeAnimacion = NombreDeAnimacion;

            el.Position = Position;
            el.ScaleX = ScaleX;
            el.ScaleY = ScaleY;
            el.FlipHorizontal = FlipHorizontal;
            el.AngleGrad = AngleGrad;
            el.InvertVertical = InvertVertical;
            el.Capa = Capa;

            el.Opacity = Opacity;
            el.ZOrder = ZOrder;

            return el;
        }


        /// <summary>
        /// Devuelve un rectangulo que envuelve todos los elementos pasados como parametro
        /// </summary>
        /// <param name="elements"></param>
        /// <returns></returns>
        public static Rectangle GetBigRectFromElements(List<MapElement> elements)
        {
            // An empty list returns Rectangle(0,0,0,0). Otherwise the first element overwrites
            // these zeros.
            int minX=0, maxX=0,minY=0,maxY=0;

            for (int x = 0; x < elements.Count; x++)
            {
                int x1, x2, y1, y2;

                MapElement el = elements[x];

                x1 = el.PositionX;
                y1 = el.PositionY;

                // Builds a line from the element's position to its scaled far corner, truncated to
                // int.
                Linea l=new Linea(el.Position, new Point((int)(el.PositionX+el.Width*el.ScaleX),(int)(el.PositionY+el.Height*el.ScaleY)));

                // Rotates that diagonal by the element's own angle. Only the position and this
                // rotated end point enter the box; the other two corners do not.
                l.AnguloGrad += el.AngleGrad;

                //Ojo con el: Linea.Fin (es una propiedad calculada en base a InicialPoint, EndPoint, AnguloGrad y Norma)
                x2 = l.Fin.X;
                y2 = l.Fin.Y;

                // The first element seeds the bounds, and later elements only widen them.
                if (x == 0)
                {
                    if (x1 < x2)
                    {
                        minX = x1;
                        maxX = x2;
                    }
                    else
                    {
                        minX = x2;
                        maxX = x1;
                    }

                    if (y1 < y2)
                    {
                        minY = y1;
                        maxY = y2;
                    }
                    else
                    {
                        minY = y2;
                        maxY = y1;
                    }
                }
                else
                {
                    //Calculamos los grados de libertad de x (para minX, maxX)
                    if (x1 < minX) minX = x1;
                    if (x1 > maxX) maxX = x1;

                    if (x2 < minX) minX = x2;
                    if (x2 > maxX) maxX = x2;

                    //Calculamos los grados de libertad de y (para minY, maxY)
                    if (y1 < minY) minY = y1;
                    if (y1 > maxY) maxY = y1;

                    if (y2 < minY) minY = y2;
                    if (y2 > maxY) maxY = y2;
                }
            }

            // For a single element at (10,20), 30 wide and 40 high, with scale 1 and no angle, the
            // corners are (10,20) and (40,60), giving Rectangle(10,20,30,40).
            return new Rectangle(minX,minY,maxX-minX,maxY-minY);
        }


        /// <summary>
        /// The box of all elements, corner and size both multiplied once by scale.
        /// </summary>
        public static Rectangle GetBigRectFromElements(List<MapElement> elements, double scale)
        {
            // Computes the same bounds as the unscaled overload and scales them only at the end.
            int minX = 0, maxX = 0, minY = 0, maxY = 0;

            for (int x = 0; x < elements.Count; x++)
            {
                int x1, x2, y1, y2;

                MapElement el = elements[x];

                x1 = el.PositionX;
                y1 = el.PositionY;

                Linea l = new Linea(el.Position, new Point((int)(el.PositionX + el.Width * el.ScaleX), (int)(el.PositionY + el.Height * el.ScaleY)));

                l.AnguloGrad += el.AngleGrad;

                //Ojo con el: Linea.Fin (es una propiedad calculada en base a InicialPoint, EndPoint, AnguloGrad y Norma)
                x2 = l.Fin.X;
                y2 = l.Fin.Y;

                if (x == 0)
                {
                    if (x1 < x2)
                    {
                        minX = x1;
                        maxX = x2;
                    }
                    else
                    {
                        minX = x2;
                        maxX = x1;
                    }

                    if (y1 < y2)
                    {
                        minY = y1;
                        maxY = y2;
                    }
                    else
                    {
                        minY = y2;
                        maxY = y1;
                    }
                }
                else
                {
                    //Calculamos los grados de libertad de x (para minX, maxX)
                    if (x1 < minX) minX = x1;
                    if (x1 > maxX) maxX = x1;

                    if (x2 < minX) minX = x2;
                    if (x2 > maxX) maxX = x2;

                    //Calculamos los grados de libertad de y (para minY, maxY)
                    if (y1 < minY) minY = y1;
                    if (y1 > maxY) maxY = y1;

                    if (y2 < minY) minY = y2;
                    if (y2 > maxY) maxY = y2;
                }
            }

            // Each value is truncated after scaling. With bounds (10,20,30,40) and a scale of 0.5
            // the result is (5,10,15,20).
            return new Rectangle((int)(minX * scale), (int)(minY * scale), (int)((maxX - minX) * scale), (int)((maxY - minY) * scale));
        }


        /// <summary>
        /// Computes the same per-element corners as the first overload, then rotates both about
        /// Center by minus AngleRad before taking the bounds. The result therefore bounds the
        /// elements as seen in a frame turned by AngleRad.
        /// </summary>
        public static Rectangle GetBigRectFromElements(List<MapElement> elements, Point Center,  double AngleRad)
        {
            int minX = 0, maxX = 0, minY = 0, maxY = 0;

            for (int x = 0; x < elements.Count; x++)
            {
                int x1, x2, y1, y2;

                MapElement el = elements[x];

                x1 = el.PositionX;
                y1 = el.PositionY;

                Linea l = new Linea(el.Position, new Point((int)(el.PositionX + el.Width * el.ScaleX), (int)(el.PositionY + el.Height * el.ScaleY)));

                l.AnguloGrad += el.AngleGrad;

                //Ojo con el: Linea.Fin (es una propiedad calculada en base a InicialPoint, EndPoint, AnguloGrad y Norma)
                x2 = l.Fin.X;
                y2 = l.Fin.Y;

                //Ahora todos estos x1,y1,x2,y2 los afectamos con el rotate 
                Linea l1 = new Linea(Center,new Point(x1, y1));
                // Subtracting from the line's angle turns the point around Center by -AngleRad
                // while keeping its distance from Center.
                l1.Angulo -= AngleRad;
                x1 = l1.Fin.X;
                y1 = l1.Fin.Y;

                Linea l2 = new Linea(Center, new Point(x2, y2));
                l2.Angulo -= AngleRad;
                x2 = l2.Fin.X;
                y2 = l2.Fin.Y;

                if (x == 0)
                {
                    if (x1 < x2)
                    {
                        minX = x1;
                        maxX = x2;
                    }
                    else
                    {
                        minX = x2;
                        maxX = x1;
                    }

                    if (y1 < y2)
                    {
                        minY = y1;
                        maxY = y2;
                    }
                    else
                    {
                        minY = y2;
                        maxY = y1;
                    }
                }
                else
                {
                    //Calculamos los grados de libertad de x (para minX, maxX)
                    if (x1 < minX) minX = x1;
                    if (x1 > maxX) maxX = x1;

                    if (x2 < minX) minX = x2;
                    if (x2 > maxX) maxX = x2;

                    //Calculamos los grados de libertad de y (para minY, maxY)
                    if (y1 < minY) minY = y1;
                    if (y1 > maxY) maxY = y1;

                    if (y2 < minY) minY = y2;
                    if (y2 > maxY) maxY = y2;
                }
            }

            return new Rectangle(minX, minY, maxX - minX, maxY - minY);
        }

        /// <summary>
        /// Like the rotated overload, but each rotated point is also pushed toward or away from
        /// Center by scale before the bounds are taken.
        /// </summary>
        public static Rectangle GetBigRectFromElements(List<MapElement> elements, Point Center, double AngleRad, double scale)
        {
            int minX = 0, maxX = 0, minY = 0, maxY = 0;

            for (int x = 0; x < elements.Count; x++)
            {
                int x1, x2, y1, y2;

                MapElement el = elements[x];

                x1 = el.PositionX;
                y1 = el.PositionY;

                Linea l = new Linea(el.Position, new Point((int)(el.PositionX + el.Width * el.ScaleX), (int)(el.PositionY + el.Height * el.ScaleY)));

                l.AnguloGrad += el.AngleGrad;

                //Ojo con el: Linea.Fin (es una propiedad calculada en base a InicialPoint, EndPoint, AnguloGrad y Norma)
                x2 = l.Fin.X;
                y2 = l.Fin.Y;

                //Ahora todos estos x1,y1,x2,y2 los afectamos con el rotate 
                Linea l1 = new Linea(Center, new Point(x1, y1));
                l1.Angulo -= AngleRad;
                x1 = l1.Fin.X;
                y1 = l1.Fin.Y;

                Linea l2 = new Linea(Center, new Point(x2, y2));
                l2.Angulo -= AngleRad;
                x2 = l2.Fin.X;
                y2 = l2.Fin.Y;

                //Afectamos todo el resultado por la escala dada
                x1 = (int)((x1 - Center.X) * scale + Center.X);
                x2 = (int)((x2 - Center.X) * scale + Center.X);
                y1 = (int)((y1 - Center.Y) * scale + Center.Y);
                y2 = (int)((y2 - Center.Y) * scale + Center.Y);

                if (x == 0)
                {
                    if (x1 < x2)
                    {
                        minX = x1;
                        maxX = x2;
                    }
                    else
                    {
                        minX = x2;
                        maxX = x1;
                    }

                    if (y1 < y2)
                    {
                        minY = y1;
                        maxY = y2;
                    }
                    else
                    {
                        minY = y2;
                        maxY = y1;
                    }
                }
                else
                {
                    //Calculamos los grados de libertad de x (para minX, maxX)
                    if (x1 < minX) minX = x1;
                    if (x1 > maxX) maxX = x1;

                    if (x2 < minX) minX = x2;
                    if (x2 > maxX) maxX = x2;

                    //Calculamos los grados de libertad de y (para minY, maxY)
                    if (y1 < minY) minY = y1;
                    if (y1 > maxY) maxY = y1;

                    if (y2 < minY) minY = y2;
                    if (y2 > maxY) maxY = y2;
                }
            }

            return new Rectangle(minX, minY, maxX - minX, maxY - minY);
        }

        /// <summary>
        /// First rejects points outside the element's scaled axis-aligned box, ignoring rotation
        /// and flip; points on the edges pass. Inside the box, a sprite decides with its own
        /// HitTest, an animation always counts as a hit, and missing content gives false.
        /// </summary>
        public bool HitTest(Vector2 hitPos)
        {
            if (hitPos.X < PositionX)
                return false;
            if (hitPos.Y < PositionY)
                return false;
            if (hitPos.X > (PositionX +(Width*ScaleX)))
                return false;
            if (hitPos.Y > (PositionY +(Height*ScaleY)))
                return false;

            //Quedó justo el caso de estar segun cuadrado envolvente                
            if (TipoDeContenido == TipoDeContenidoEnum.Sprite)
            {
                if (m_sprite != null)
                {
                    // Converts the point to the sprite's unscaled local space. For example, with a
                    // position of (100,50), a scale of 2 and a hit at (120,70), the sprite is
                    // asked about (10,10).
                    hitPos.Y -= PositionY;
                    hitPos.X -= PositionX;

                    hitPos.Y /= (float)ScaleY;
                    hitPos.X /= (float)ScaleX;

                    return m_sprite.HitTest(hitPos);
                }
            }
            else
            {
                if (m_SpriteAnim != null)
                {
                    //Por ahora la simplificacion te dice q si tocas el MaxRect ya es util (sino solo los
                    //spriteAnim que sean cuadrados )
                    return true;
                }
            }

            return false;
        }


        /// <summary>
        /// Reads KEY=value lines and assigns the matching properties until it reaches a line that
        /// reads ADD after trimming, in any case, or until the reader runs out. Unknown keys are
        /// ignored. A bad number or boolean value throws from Parse.
        /// </summary>
        public void ReadInfoFromFile(TextReader r)
        {
            string[] vars = { "=" };
            string s;
            string[] ss;
            bool entrando=false; //Debe ir a false, si writer lo modifica a true no efecto

            do
            {
                s = r.ReadLine();
                // End of input returns without an ADD line, keeping whatever was read so far.
                if (s == null)
                    return;
                // Only the text between the first and second equals sign is used as the value, so
                // in "A=b=c" the "=c" part is dropped.
                ss = s.Split(vars, StringSplitOptions.None);

                if (ss.Length == 0)
                    ss = new string[] {""};
                // Lines with no equals sign are skipped, except an exact "<SCRIPT>". A skipped
                // line still reaches the loop condition, which is how a plain ADD line ends the
                // read.
                if (ss.Length == 1)
                {
                    if (ss[0] != "<SCRIPT>")
                        continue;
                }

                // Once "<SCRIPT>" has been seen, every following line is ignored until ADD.
                if (entrando)
                    continue;

                // Keys are upper-cased but not trimmed, so "POSITIONX =5" matches no case.
                switch (ss[0].ToUpper())
                {

                    case "NOMBREIMAGEN":
                    case "NOMBRESPRITE":
                        // The palette must already be assigned, or the name is not resolved.
                        this.NombreSprite =  ss[1].Trim();
                        break;
                    case "NOMBREDEANIMACION":
                        this.NombreDeAnimacion = ss[1].Trim();
                        break;
                    case "NOMBREELEMENTO":
                        this.Nombre = ss[1].Trim().ToUpper();
                        break;
                    case "TIPODECONTENIDO":
                        // The integer is cast straight to the enum, 0 for Sprite and 1 for
                        // AnimacionSprite. A later NOMBRESPRITE or NOMBREDEANIMACION line can
                        // still change the type if its lookup succeeds.
                        this.TipoDeContenido = (TipoDeContenidoEnum)int.Parse(ss[1].Trim());
                        break;
                    case "POSITIONX":
                        // int.Parse accepts surrounding whitespace, so "POSITIONX= 12" gives 12.
                        this.PositionX = int.Parse(ss[1]);
                        break;
                    case "POSITIONY":
                        this.PositionY = int.Parse(ss[1]);
                        break;
                    case "SCALEX":
                        // double.Parse uses the current culture, so the decimal separator in the
                        // file must match it.
                        this.ScaleX = double.Parse(ss[1]);
                        break;
                    case "SCALEY":
                        this.ScaleY = double.Parse(ss[1]);
                        break;
                    case "ANGLEGRAD":
                        this.AngleGrad = double.Parse(ss[1]);
                        break;
                    case "OPACITY":
                        this.Opacity = double.Parse(ss[1]);
                        break;
                    case "ZORDER":
                        // Goes through the clamping setter, so out-of-range values become 0 or 1.
                        this.ZOrder =double.Parse(ss[1]);
                        break;
                    case "FLIPHORIZONTAL":
                        this.FlipHorizontal = bool.Parse(ss[1]);
                        break;
                    case "CAPAASIGNADA":
                        this.Capa = ss[1].Trim();
                        break;
                    case "ID":
                        Id = int.Parse(ss[1]);
                        break;
                    case "RELPOSTOINTERACTX":
                        // Replaces only X and keeps Y, so the X and Y lines can appear in either
                        // order.
                        RelPosToInteract = new Point(int.Parse(ss[1]),RelPosToInteract.Y);
                        break;
                    case "RELPOSTOINTERACTY":
                        RelPosToInteract = new Point(RelPosToInteract.X, int.Parse(ss[1]));
                        break;
                    case "VISIBLE":
                        Visible = bool.Parse(ss[1]);
                        break;
                    case "DISPLAYTEXT":
                        DisplayText = ss[1];
                        break;
                    case "INTERACTLOOKINGLEFT":
                        InteractLookingLeft = bool.Parse(ss[1]);
                        break;
                    case "HEIGHTPOS":
                        // Any value other than LOW, HIGH or MIDDLE leaves HeightPos unchanged.
                        switch (ss[1].ToUpper().Trim())
                        {
                            case "LOW":
                                HeightPos = MapaFlag.EnumHeightPos.Low;
                                break;
                            case "HIGH":
                                HeightPos = MapaFlag.EnumHeightPos.High;
                                break;
                            case "MIDDLE":
                                HeightPos = MapaFlag.EnumHeightPos.Middle;
                                break;
                        }
                        break;
                     case "ANIMSPEED":
                        AnimSpeed=double.Parse(ss[1]);
                        break;

                    case "DRAWINADDITIVE":
                        DrawInAdditive = bool.Parse(ss[1]);                        
                        break;

                     // Starts skipping every following line; see the check above the switch.
                     case "<SCRIPT>":
                        entrando = true;
                        break;
                }

            } while ((s.Trim().ToUpper()) != "ADD");
        }


        public Point RelPosToInteract
        {
            get { return _relPosToInteract; }
            set
            {
                _relPosToInteract = value;
            }
        }

        /// <summary>
        /// Absolute interaction point. For example, a position of (100,50) with an offset of
        /// (-20,0) gives (80,50).
        /// </summary>
        public Point RealPosToInteract
        {
            get
            {
                return new Point(PositionX + RelPosToInteract.X, PositionY + RelPosToInteract.Y);
            }
        }

        public MapaFlag.EnumHeightPos HeightPos
        {
            get;
            set;
        }

        public string DisplayText
        {
            get { return _displayText; }
            set { _displayText = value; }
        }

        public bool InteractLookingLeft
        {
            get { return _interactLookingLeft; }
            set { _interactLookingLeft = value; }
        }
    }
}
