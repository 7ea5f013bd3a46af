/*
 * Linea models an editable 2D segment between two integer points. It keeps a cached length and
 * angle that the Inicio, Fin, Distancia and Angulo setters hold in step with the endpoints, so the
 * segment can be driven either by its points or in polar form from its start. It also carries
 * display state for a sprite or animation, which is looked up by name in a shared palette on every
 * access, plus a link to another line by name and id and a reference point used to rotate, mirror
 * and translate lines as a group. It writes itself as key=value lines between <LINEA> markers and
 * reads the same keys back. Static helpers compute angles in [0, 2π) from +X toward +Y,
 * point-to-segment distances, and segment-segment and segment-circle intersections, which
 * DoesIntersectPiso and DoesPointIntersectsLine build on.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using System.Globalization;
using System.IO;
using Microsoft.Xna.Framework.Graphics;


namespace XnaAnimationCreator
{
    /// <summary>
    /// Only the setters keep distancia and angulo consistent with inicio and fin; Move, CopyFrom,
    /// RecalcularPuntos and ReadInfoFromFile write the point fields directly, so each of them must
    /// leave the cache valid in its own way.
    /// </summary>
    public class Linea
    {
        /// <summary>
        /// Selects which lookup works: Sprite returns non-null only for Sprite, Animacion and a
        /// non-zero CurrentFrame only for SpriteAnim.
        /// </summary>
        public enum TipoDeContenido
        {
            Ninguno,
            Sprite,
            SpriteAnim,
        }
        private static int s_cantElementos = 0;

        /// <summary>
        /// Matched case-insensitively by Is; ReadInfoFromFile stores it upper-cased and trimmed.
        /// </summary>
        public string nombreDeEstaLinea="";
        /// <summary>
        /// ReadInfoFromFile stores this upper-cased and trimmed, and only when the line has an '='.
        /// </summary>
        public string nombreLineaQueLinkea = "";

        /// <summary>
        /// Written directly by Move and RecalcularPuntos without touching distancia or angulo,
        /// because those two keep length and angle unchanged by construction.
        /// </summary>
        private Point inicio = new Point(0, 0);
        private Point fin = new Point(0, 0);

        /// <summary>
        /// Cached length in pixels and angle in radians from inicio to fin; the Distancia and
        /// Angulo setters move fin to match while inicio stays fixed.
        /// </summary>
        private double distancia = 0;
        private double angulo = 0;

        public bool estaLinkeado = false; //esta linkeado al final de al menos otra linea
        public bool procesado = false; 
        /// <summary>
        /// Serialized under the key "LinkeadoAlInicio", so WriteInfoInFile and ReadInfoFromFile
        /// must keep that spelling in step.
        /// </summary>
        public bool linkeadoAInicio = false;
        

        /// <summary>
        /// The Sprite setter resets these the first time a sprite is assigned: Y becomes half the
        /// sprite height and the angle becomes 0.
        /// </summary>
        public Point imagenOffsetXY = new Point(0, 0);
        public double imagenOffsetAngulo = 0;

        /// <summary>
        /// An empty name means no sprite has been assigned yet; the Sprite setter checks this to
        /// decide whether to also fit the offsets and length to the sprite.
        /// </summary>
        string m_nombreDeSpriteCargada="";
        public bool tieneImagenAsignada = false;
        public bool longitudLockeada = false;

        public string pathToImagen = "";



        /// <summary>
        /// Backing value for CurrentFrame; its getter ignores it unless the content is SpriteAnim.
        /// </summary>
        double m_currentFrame = 0;
        bool _usarAnguloDelPadre = true;
        bool _drawInAdditive = false;


     
        public int _id = -1; //Id unico de cada linea
        public int _idLineaQLinkea = -1; //Es el id de la linea a la que esta conectada, si es -1 es que no esta conectada.

        /// <summary>
        /// Serialized and copied, but not read by any of the geometry here.
        /// </summary>
        public double zOrder = 0;
        /// <summary>
        /// Pivot used by getRotatedPointFromRef; RefPointPosChanged translates the line by however
        /// far this point moves.
        /// </summary>
        public Point referencePoint = new Point(0, 0);

        /// <summary>
        /// Case-insensitive compare, so a mixed-case query still finds a name that ReadInfoFromFile
        /// stored upper-cased.
        /// </summary>
        public bool Is(string name)
        {
            return string.Compare(name, nombreDeEstaLinea, true)==0;
        }

        bool _active = true;
        bool _atenuacionInversa = false;
        public bool Active 
        {
            get { return _active; }
            set { _active = value; }
        }
        public string NombreDeSpriteCargada 
        {
            get { return m_nombreDeSpriteCargada; }
            set { m_nombreDeSpriteCargada = value; }
        } 

        /// <summary>
        /// Used as the lookup key in the palette; the constructor sets it to "" so it is never null
        /// on a new line.
        /// </summary>
        public string NombreDeAnimacionCargada { get; set; }

        public double ScaleXImagen { get; set; }
        public double ScaleYImagen { get; set; }

        /// <summary>
        /// Reads 0 whenever the content is not SpriteAnim, so WriteInfoInFile saves 0 for sprite or
        /// empty lines.
        /// </summary>
        public double CurrentFrame 
        {
            get
            {
                if (Contenido == TipoDeContenido.SpriteAnim) 
                { 
                    return m_currentFrame; 
                }
                else
                {
                    return 0;
                }
            } 
            set 
            {
                // The assignment only takes effect when the content is SpriteAnim and the palette
                // resolves an animation; otherwise it is ignored, so the constructor's
                // CurrentFrame = 0 does nothing, and copies must set Contenido and PaletaSprites
                // first.
                if (Contenido == TipoDeContenido.SpriteAnim && Animacion != null)
                {
                    if (Animacion != null)
                    {
                        // The stored value is what the animation reports after GotoFrameNumber, so
                        // it can differ from the value passed in, depending on how SpriteAnim
                        // handles that number.
                        Animacion.GotoFrameNumber(value);
                        m_currentFrame = Animacion.CurrentFrame;
                    }
                    else
                    {
                        m_currentFrame=value;
                    }
                }
            }
        }
        /// <summary>
        /// The constructor starts this at 1.
        /// </summary>
        public double AnimPlaySpeed { get; set; }
        public bool AnimLoopPlay { get; set; }
        
        public bool InvertirContenidoH { get; set; }




        public bool UsarAnguloDelPadre 
        {
            get { return _usarAnguloDelPadre; }
            set { _usarAnguloDelPadre = value; }
        }


        public bool DrawInAdditive 
        {
            get { return _drawInAdditive; }
            set { _drawInAdditive = value; }
        }

        /// <summary>
        /// Values below 1 are raised to 1, for example 0.5 is stored as 1, so readers can rely on a
        /// minimum of 1; the default is also 1.
        /// </summary>
        public double Atenuacion 
        {
            get 
            {
                return _atenuacion;
            }
            set
            {
                if(value<1)
                {
                    value = 1;
                }
                _atenuacion = value;
            }
        }

        public bool AtenuacionInversa 
        {
            get { return _atenuacionInversa; }
            set { _atenuacionInversa = value; }
        }

        public TipoDeContenido Contenido { get; set; }
        /// <summary>
        /// Shared reference, not owned: GetCopy and CopyFrom hand the same palette to the other
        /// line.
        /// </summary>
        public PaletaDeSpritesClass PaletaSprites { get; set; }
        /// <summary>
        /// Resolved by name on every read, so renaming or removing the sprite in the palette
        /// changes what this returns; null without a palette or when the content is not Sprite.
        /// </summary>
        public SpriteClass Sprite 
        { 
            get
            {
              if (PaletaSprites != null && Contenido == TipoDeContenido.Sprite)
              {
                  return PaletaSprites.BuscarSpritePorNombre(m_nombreDeSpriteCargada);
              }
              else
              {
                  return null;
              }
            }
            set
            {
                // A null assignment is ignored and leaves the current content, name and geometry
                // as they are.
                if (value != null)
                {
                    // First assignment only: the image is centred vertically on the line and the
                    // line is stretched to the sprite width. A 64x32 sprite gives offset (0,16)
                    // and Distancia 64, which moves fin 64 pixels along the current angle.
                    if (m_nombreDeSpriteCargada == "")
                    {
                        imagenOffsetXY = new Point(0, value.SourceRect.Height / 2);
                        imagenOffsetAngulo = 0;
                        this.Distancia = value.SourceRect.Width;
                    }

                    // Later assignments only swap the name and keep the geometry and offsets.
                    m_nombreDeSpriteCargada = value.NombreDeSprite;
                    this.Contenido = TipoDeContenido.Sprite;
                }
            }
        }

        /// <summary>
        /// Resolved by name on each read like Sprite; null without a palette or when the content is
        /// not SpriteAnim.
        /// </summary>
        public SpriteAnim Animacion
        {
            get 
            {
                if (PaletaSprites != null && Contenido == TipoDeContenido.SpriteAnim)
                {
                    return PaletaSprites.BuscarSpriteAnimPorNombre(NombreDeAnimacionCargada);
                }
                else
                {
                    return null;
                }
            }
            set 
            {
                 // Unlike the Sprite setter, this changes no geometry or offsets, and a null value
                 // is ignored.
                 if (value != null)
                {
                    this.NombreDeAnimacionCargada = value.NombreDeAnimacion;
                    this.Contenido = TipoDeContenido.SpriteAnim;
                }
            }
        }
        /// <summary>
        /// Stored without clamping.
        /// </summary>
        public double Opacity { 
            get
            {
                return m_opacity;
            }
            set
            {
                m_opacity = value;
            }
        }
        /// <summary>
        /// Setting the start recomputes length and angle from the new start to the unchanged end,
        /// so the line pivots and stretches rather than moving as a whole; use Move for that.
        /// </summary>
        public Point Inicio 
        { 
            get
            {
                return inicio;
            }
            set
            {
                inicio = value;
                distancia = GetDistance();
                angulo = GetAngleRadians();
            }
        }

        /// <summary>
        /// Translates the whole segment so its start lands on P, shifting fin by the same delta.
        /// Length and angle do not change, so the cache is left untouched. Example: inicio (10,10),
        /// fin (30,10), P (15,20) gives fin (35,20).
        /// </summary>
        public void Move(Point P)
        {
            fin.X += P.X - inicio.X;
            fin.Y += P.Y - inicio.Y;
            inicio = P;
        }

        /// <summary>
        /// Integer division truncates, so (0,0)-(5,3) gives (2,1).
        /// </summary>
        public Point GetMiddlePoint()
        {
            return new Point((fin.X - inicio.X) / 2 + inicio.X, (fin.Y - inicio.Y) / 2 + inicio.Y);
        }

        /// <summary>
        /// Setting the end recomputes length and angle from the fixed start.
        /// </summary>
        public Point Fin 
        {
            get
            {
                return fin;
            }
            set
            {
                fin = value;
                distancia = GetDistance();
                angulo = GetAngleRadians();
            }
        }


        /// <summary>
        /// Keeps inicio and angulo and moves fin. Because fin is truncated to whole pixels,
        /// GetDistance can later differ slightly from the value stored here.
        /// </summary>
        public double Distancia 
        { 
            get
            {
                return distancia;
            }
            set
            {
                distancia = value;
                this.RecalcularPuntos();
            }
        }

        /// <summary>
        /// In radians; rotates fin around inicio at the cached length.
        /// </summary>
        public double Angulo 
        { 
            get
            {
                return angulo;
            }
            set
            {
                angulo = value;
                this.RecalcularPuntos();
            }
        }
        /// <summary>
        /// Degree view of the same angle: setting 90 stores π/2 and rotates fin to straight +Y from
        /// inicio.
        /// </summary>
        public double AnguloGrad
        {
            get
            {
                return (angulo * 180 / Math.PI);
            }
            set
            {
                angulo = (value * Math.PI / 180);
                this.RecalcularPuntos();
            }
        }


        /// <summary>
        /// Keys compare ignoring case. GetCopy, CopyFrom and the file format leave this dictionary
        /// out, so a copy made by GetCopy starts empty.
        /// </summary>
        public Dictionary<string, HitPoint> HitPoints = new Dictionary<string, HitPoint>(StringComparer.OrdinalIgnoreCase);
        double m_opacity = 1;
        double _atenuacion = 1;

        /// <summary>
        /// Derives the cached distance and angle from the two points; the CurrentFrame assignment
        /// below has no effect because the content is still Ninguno.
        /// </summary>
        public Linea(Point P1, Point P2)
        {
            this.inicio = P1;
            this.fin = P2;
            this.distancia = 0;
            this.angulo = 0;
            this.estaLinkeado = false;
            this.distancia = GetDistance();
            this.angulo = GetAngleRadians();
            m_opacity = 1;
            NombreDeAnimacionCargada = "";
            m_nombreDeSpriteCargada = "";
            Contenido = TipoDeContenido.Ninguno;
            PaletaSprites = null;
            imagenOffsetXY = new Point(0, 0);
            ScaleXImagen = 1;
            ScaleYImagen = 1;
            CurrentFrame = 0;
            AnimLoopPlay = false;
            AnimPlaySpeed = 1;
            InvertirContenidoH = false;
        }

        /// <summary>
        /// Only refreshed by ActualizarBoundBox; the BoundBox property returns whatever that last
        /// computed.
        /// </summary>
        Rectangle _boundBox = new Rectangle();

        /// <summary>
        /// Euclidean length of the actual endpoints, which after truncation in RecalcularPuntos can
        /// differ slightly from the cached distancia.
        /// </summary>
        public double GetDistance()
        {
            return Math.Sqrt(Math.Pow(Convert.ToDouble(inicio.X - fin.X), 2) + Math.Pow(Convert.ToDouble(inicio.Y - fin.Y), 2));
        }
        public static double GetDistance(Point P1, Point P2)
        {
            return Math.Sqrt(Math.Pow(Convert.ToDouble(P1.X - P2.X), 2) + Math.Pow(Convert.ToDouble(P1.Y - P2.Y), 2));
        }
        public static double GetDistance(Vector2 V1, Vector2 V2)
        {
            return Math.Sqrt(Math.Pow(Convert.ToDouble(V1.X - V2.X), 2) + Math.Pow(Convert.ToDouble(V1.Y - V2.Y), 2));
        }
        /// <summary>
        /// Returns the angle from inicio to fin in [0, 2π). Atan of the slope only covers (-π/2,
        /// π/2), so the branches add π for ends left of the start and 2π for ends up and to the
        /// right. Vertical segments are handled first to avoid dividing by zero, and coincident
        /// points give 0. Example: inicio (0,0), fin (-1,-1): atan(1) = π/4, and fin is left of the
        /// start, so the result is 5π/4.
        /// </summary>
        public double GetAngleRadians()
        {
            double Angulo;

            // Vertical: 3π/2 when the end has the smaller Y, π/2 when it has the larger Y, and 0
            // when both points coincide.
            if (inicio.X == fin.X)
            {
                if (inicio.Y > fin.Y)
                {
                    Angulo = Math.PI * 3 / 2;
                }
                else
                    if (inicio.Y < fin.Y)
                    {
                        Angulo = Math.PI / 2;
                    }
                    else
                    {
                        Angulo = 0;
                    }
            }
            else
            {

                Angulo = Math.Atan(((Convert.ToDouble(fin.Y) - Convert.ToDouble(inicio.Y)) / (Convert.ToDouble(fin.X) - Convert.ToDouble(inicio.X))));
                if (fin.X < inicio.X)
                {
                    if (fin.Y > inicio.Y)
                    {
                        Angulo = Math.PI + Angulo;
                    }
                    else if (fin.Y < inicio.Y)
                    {
                        Angulo = Angulo + Math.PI;
                    }
                    else
                    {
                        Angulo = Math.PI;
                    }
                }
                else if (fin.Y > inicio.Y)
                {
                    Angulo = Angulo;
                }
                else if (fin.Y < inicio.Y)
                {
                    // An end with a smaller Y to the right gives a negative atan; adding 2π keeps
                    // the result non-negative, for example -π/4 becomes 7π/4.
                    Angulo = Math.PI * 2 + Angulo;
                }
                else
                {
                    Angulo = 0;
                }
            }

            return Angulo;
        }
        /// <summary>
        /// Polar to Cartesian from inicio, truncated toward zero by the int cast. Angle π/4 and
        /// distance 10 from (0,0) give 7.07, so fin becomes (7,7). The cached values are not
        /// rederived from the rounded point.
        /// </summary>
        public void RecalcularPuntos()
        {
            this.fin.X = (int)((Math.Cos(angulo) * distancia) + inicio.X);
            this.fin.Y = (int)((Math.Sin(angulo) * distancia) + inicio.Y);
        }
      
        /// <summary>
        /// Builds the copy through properties, and the order matters. Inicio and Fin recompute the
        /// cache, Angulo and Distancia then restore the source's exact cached values, and
        /// PaletaSprites and Contenido are set before CurrentFrame so the frame can be applied
        /// through the animation.
        /// </summary>
        public Linea GetCopy()
        {
            Linea copy = new Linea(this.inicio, this.fin);
            copy.nombreDeEstaLinea=this.nombreDeEstaLinea;
            copy.nombreLineaQueLinkea=this.nombreLineaQueLinkea;
            copy.procesado = this.procesado;
            copy.linkeadoAInicio = this.linkeadoAInicio;
            copy.estaLinkeado = this.estaLinkeado;

            copy.Inicio = new Point(this.inicio.X, this.inicio.Y);
            copy.Fin = new Point(this.fin.X, this.fin.Y);
            // Reapplying the cached angle and then the length makes the copy's cache equal the
            // source's even when fin was rounded; fin is recomputed from them each time.
            copy.Angulo = this.Angulo;
            copy.Distancia = this.Distancia;
            copy.imagenOffsetXY = new Point(this.imagenOffsetXY.X, this.imagenOffsetXY.Y);
            copy.imagenOffsetAngulo = this.imagenOffsetAngulo;
            copy.NombreDeSpriteCargada = this.NombreDeSpriteCargada;
            copy.pathToImagen = this.pathToImagen;
            copy.tieneImagenAsignada = this.tieneImagenAsignada;
            copy.longitudLockeada = this.longitudLockeada;
            copy.zOrder = this.zOrder;
            copy.referencePoint = this.referencePoint;
            copy.Opacity = this.Opacity;
            // The palette is shared, not duplicated.
            copy.PaletaSprites = this.PaletaSprites;
            copy.NombreDeSpriteCargada = this.NombreDeSpriteCargada;
            copy.NombreDeAnimacionCargada = this.NombreDeAnimacionCargada;
            copy.Contenido = this.Contenido;
            // Must follow Contenido and PaletaSprites, otherwise the CurrentFrame setter ignores
            // the value.
            copy.CurrentFrame = this.m_currentFrame;
            copy.ScaleXImagen = this.ScaleXImagen;
            copy.ScaleYImagen = this.ScaleYImagen;
            copy.AnimPlaySpeed = this.AnimPlaySpeed;
            copy.AnimLoopPlay = this.AnimLoopPlay;
            copy.InvertirContenidoH = this.InvertirContenidoH;

            copy.UsarAnguloDelPadre = this.UsarAnguloDelPadre;
            copy.DrawInAdditive = this.DrawInAdditive;
           

            copy._id = this._id;
            copy._idLineaQLinkea = this._idLineaQLinkea;
            copy._active=this._active;
            copy.AtenuacionInversa = this.AtenuacionInversa;
            // Goes through the clamping setter; the source value is already at least 1.
            copy.Atenuacion = this.Atenuacion;

            return copy;
        }

        /// <summary>
        /// Overwrites this line with the source's state, including _id and link ids, so afterward
        /// two objects carry the same identity. Geometry fields are copied directly, so the cache
        /// is taken verbatim rather than recomputed. Contenido and PaletaSprites are set before
        /// CurrentFrame for the same reason as in GetCopy. HitPoints and _boundBox keep their
        /// current values.
        /// </summary>
        public void CopyFrom(Linea source)
        {
            this.nombreDeEstaLinea = source.nombreDeEstaLinea;
            this.nombreLineaQueLinkea = source.nombreLineaQueLinkea;
            this.procesado = source.procesado;
            this.linkeadoAInicio = source.linkeadoAInicio;
            this.estaLinkeado = source.estaLinkeado;

            this.inicio = source.inicio;
            this.fin = source.fin;
            this.angulo = source.angulo;
            this.distancia = source.distancia;
            this.imagenOffsetXY = source.imagenOffsetXY;
            this.imagenOffsetAngulo = source.imagenOffsetAngulo;
            this.NombreDeSpriteCargada = source.NombreDeSpriteCargada;
            this.pathToImagen = source.pathToImagen;
            this.tieneImagenAsignada = source.tieneImagenAsignada;
            this.longitudLockeada = source.longitudLockeada;
            this.zOrder = source.zOrder;
            this.referencePoint = source.referencePoint;
            this.Opacity = source.Opacity;
            this.PaletaSprites = source.PaletaSprites;
            this.NombreDeSpriteCargada = source.NombreDeSpriteCargada;
            this.NombreDeAnimacionCargada = source.NombreDeAnimacionCargada;
            this.Contenido = source.Contenido;
            // Only applied when the source's animation resolves through the palette copied just
            // above.
            this.CurrentFrame = source.m_currentFrame;
            this.ScaleXImagen = source.ScaleXImagen;
            this.ScaleYImagen = source.ScaleYImagen;
            this.AnimPlaySpeed = source.AnimPlaySpeed;
            this.AnimLoopPlay = source.AnimLoopPlay;
            this.InvertirContenidoH = source.InvertirContenidoH;

            this.UsarAnguloDelPadre = source.UsarAnguloDelPadre;
            this.DrawInAdditive = source.DrawInAdditive;

            this.Atenuacion = source.Atenuacion;
            this.AtenuacionInversa = source.AtenuacionInversa;

            this._id = source._id;
            this._idLineaQLinkea = source._idLineaQLinkea;
            this._active = source._active;
        }

        /// <summary>
        /// Computes, without changing this line, where its endpoints land when rotated by PAngulo
        /// radians about referencePoint and then carried along as the reference moves to
        /// NewRefPoint, optionally mirrored left-right around it. The results are returned through
        /// Pinicio and Pfin.
        /// </summary>
        public void getRotatedPointFromRef(double PAngulo, Point NewRefPoint, ref Point Pinicio, ref Point Pfin, bool InvertirH, bool InvertirV)
        {
            double DistanciaPinicio1;
            double AnguloPinicio1;
            double DistanciaPfin1;
            double AnguloPfin1;


            // A zero angle skips the polar round trip, so the points are copied exactly instead of
            // being truncated.
            if (PAngulo != 0)
            {

                // Each endpoint becomes a distance and angle relative to the pivot; the rotation
                // is then just an added angle.
                DistanciaPinicio1 = GetDistance(referencePoint, inicio);
                AnguloPinicio1 = GetAngleRadians(referencePoint, inicio);
                DistanciaPfin1 = GetDistance(referencePoint, fin);
                AnguloPfin1 = GetAngleRadians(referencePoint, fin);


                AnguloPinicio1 = AnguloPinicio1 + PAngulo;
                AnguloPfin1 = AnguloPfin1 + PAngulo;



                // Converting back truncates to whole pixels, so repeated rotations can drift by a
                // pixel.
                CalcularPuntosEnBaseAAnguloYDistancia(AnguloPinicio1, DistanciaPinicio1, referencePoint, ref Pinicio);
                CalcularPuntosEnBaseAAnguloYDistancia(AnguloPfin1, DistanciaPfin1, referencePoint, ref Pfin);
            }
            else
            {
                Pinicio = new Point(this.inicio.X, this.inicio.Y);
                Pfin = new Point(this.fin.X, this.fin.Y);
            }

            // Offset from the old pivot to the new one, applied to the points after rotation.
            int DesvioX = NewRefPoint.X - referencePoint.X;
            int DesvioY = NewRefPoint.Y - referencePoint.Y;


            // Mirroring reflects X about the old pivot and places it relative to the new one:
            // pivot X 100, new pivot X 200 and point X 110 give 190.
            if (InvertirH == true)
            {
                Pinicio.X = (referencePoint.X - Pinicio.X)+NewRefPoint.X;
                Pfin.X = (referencePoint.X - Pfin.X) + NewRefPoint.X;
            }
            else
            {
                Pinicio.X = Pinicio.X+DesvioX;
                Pfin.X = Pfin.X + DesvioX; 
            }

            // Y is only translated, whatever the mirror flags.
            Pinicio.Y = Pinicio.Y+DesvioY;
            Pfin.Y = Pfin.Y+DesvioY;
        }

        /// <summary>
        /// The delta is taken before referencePoint is updated, so each call moves the line by the
        /// pivot's change since the previous call. Move keeps length and angle unchanged.
        /// </summary>
        public void RefPointPosChanged(Point refPoint)
        {
            int DesplazamientoX = refPoint.X - this.referencePoint.X;
            int DesplazamientoY = refPoint.Y - this.referencePoint.Y;


            Point NewPoint = new Point(this.inicio.X + DesplazamientoX, this.inicio.Y + DesplazamientoY);
            this.Move(NewPoint);
            this.referencePoint = refPoint;
        }

        /// <summary>
        /// Writes one key=value line per field between &lt;LINEA&gt; and &lt;/LINEA&gt;. Booleans
        /// and the enum are written by name (True, False, Sprite), which the parsers in
        /// ReadInfoFromFile accept. Any new field needs a matching case there.
        /// </summary>
        public void WriteInfoInFile(StreamWriter w)
        {
            w.WriteLine("<LINEA>");
            w.WriteLine("InicioX=" + Inicio.X);
            w.WriteLine("InicioY=" + Inicio.Y);
            w.WriteLine("FinX=" + Fin.X);
            w.WriteLine("FinY=" + Fin.Y);
            w.WriteLine("Angulo=" + Angulo);
            w.WriteLine("Distancia=" + Distancia);
            w.WriteLine("EstaLinkeado=" + estaLinkeado);
            w.WriteLine("LinkeadoAlInicio=" + linkeadoAInicio);
            w.WriteLine("NombreLineaQueLinkea=" + nombreLineaQueLinkea);
            w.WriteLine("nombreDeEstaLinea=" + nombreDeEstaLinea);

            w.WriteLine("tieneImagenAsignada=" + tieneImagenAsignada);
            w.WriteLine("longitudLockeada=" + longitudLockeada);

            w.WriteLine("imagenOffsetX=" + imagenOffsetXY.X);
            w.WriteLine("imagenOffsetY=" + imagenOffsetXY.Y);
            w.WriteLine("imagenOffsetAngulo=" + imagenOffsetAngulo);

            w.WriteLine("PathToImagen="+ pathToImagen);

            w.WriteLine("zOrder=" + zOrder);
            w.WriteLine("ReferencePointX=" + referencePoint.X);
            w.WriteLine("ReferencePointY=" + referencePoint.Y);

            // Written as the enum name, which the Contenido case in ReadInfoFromFile matches
            // exactly and case-sensitively.
            w.WriteLine("Contenido=" + Contenido); 
            w.WriteLine("NombreDeSpriteCargada=" + NombreDeSpriteCargada); 
            w.WriteLine("NombreDeAnimacionCargada=" + NombreDeAnimacionCargada);

            w.WriteLine("ScaleXImagen=" + ScaleXImagen);
            w.WriteLine("ScaleYImagen=" + ScaleYImagen);
            w.WriteLine("InvertirContenidoH=" + InvertirContenidoH);

            w.WriteLine("Opacity=" + Opacity);
            // Goes through the getter, so 0 is saved unless the content is SpriteAnim.
            w.WriteLine("CurrentFrame=" + CurrentFrame);
            w.WriteLine("AnimLoopPlay=" + AnimLoopPlay);
            w.WriteLine("AnimPlaySpeed=" + AnimPlaySpeed);
            w.WriteLine("UsarAnguloDelPadre=" + UsarAnguloDelPadre);
            w.WriteLine("DrawInAdditive=" + DrawInAdditive);
            w.WriteLine("Atenuacion=" + Atenuacion);
            w.WriteLine("AtenuacionInversa=" + AtenuacionInversa);

            w.WriteLine("</LINEA>");
       
        }

        /// <summary>
        /// Reads lines until one that trims and upper-cases to &lt;/LINEA&gt;, or until the stream
        /// ends. Each line is split on '=', its first part lower-cased is the key, and unknown
        /// keys, including the opening &lt;LINEA&gt;, are skipped. Only s[1] is used, so text after
        /// a second '=' is not read. Keys without a length check throw when their line has no '=',
        /// and parse errors throw FormatException, leaving the line partly loaded.
        /// </summary>
        public void ReadInfoFromFile(StreamReader r)
        {
            char[] C={'='};
            string[] s;
            string line="";
            do
            {
             // Running out of input returns quietly with whatever fields were already read.
             if(r.EndOfStream)
                 return;
            
             line = r.ReadLine();
             s = line.Split(C);
             if (s.Length == 0) { s = new string[1]; s[0] = ""; }
             switch (s[0].ToLower() )
             {
                 case "iniciox":
                     // Endpoints go straight into the fields without refreshing the cache. The
                     // Angulo and Distancia lines that follow in the written order each call
                     // RecalcularPuntos, so the final fin is inicio plus the saved angle and
                     // distance, not the saved FinX/FinY.
                     inicio.X = int.Parse(s[1]);
                         break;
                 case "inicioy":
                     inicio.Y = int.Parse(s[1], Culture.Get);
                         break;

                 case "finx":
                     fin.X = int.Parse(s[1], Culture.Get);
                         break;
                 case "finy":
                     fin.Y = int.Parse(s[1], Culture.Get);
                         break;
                 case "angulo":
                     Angulo = double.Parse(s[1], Culture.Get);
                         break;
                 case "distancia":
                     Distancia = double.Parse(s[1], Culture.Get);
                         break;
                 case "estalinkeado":
                         estaLinkeado = bool.Parse(s[1]);
                         break;
                 case "linkeadoalinicio":
                         linkeadoAInicio = bool.Parse(s[1]);
                         break;
                 case "nombrelineaquelinkea":
                         // The length check skips a key written without '=', keeping the previous
                         // name.
                         if (s.Length > 1)
                         {
                             nombreLineaQueLinkea = s[1].ToUpper().Trim();
                         }
                         break;
                 case "nombredeestalinea":
                         nombreDeEstaLinea = s[1].ToUpper().Trim();
                         break;

                 case "tieneimagenasignada":
                         tieneImagenAsignada = bool.Parse(s[1]);
                         break;
                 case "longitudlockeada":
                         longitudLockeada = bool.Parse(s[1]);
                         break;
                 case "imagenoffsetx":
                         imagenOffsetXY.X = int.Parse(s[1], Culture.Get);
                         break;
                 case "imagenoffsety":
                         imagenOffsetXY.Y = int.Parse(s[1], Culture.Get);
                         break;
                 case "imagenoffsetangulo":
                         imagenOffsetAngulo = Double.Parse(s[1], Culture.Get);
                         break;
                 case "pathtoimagen":
                         if (s.Length > 1)
                         {
                             pathToImagen = s[1];
                         }
                         break;
                 case "referencepointx":
                         referencePoint.X = int.Parse(s[1], Culture.Get);
                         break;
                 case "referencepointy":
                         referencePoint.Y = int.Parse(s[1], Culture.Get);
                         break;
                 
                 // Exact, case-sensitive match on the enum name; any other text leaves Contenido
                 // unchanged.
                 case "contenido":
                         switch (s[1])
                         {
                             case "Ninguno":
                                 Contenido = TipoDeContenido.Ninguno;
                                 break;
                             case "Sprite":
                                 Contenido = TipoDeContenido.Sprite;
                                 break;
                             case "SpriteAnim":
                                 Contenido = TipoDeContenido.SpriteAnim;
                                 break;
                             default:
                                 break;
                         }
                        break;
                 case "nombredespritecargada":
                         if(s.Length>1)
                         {
                             NombreDeSpriteCargada = s[1].ToUpper().Trim();
                         }
                        break;
                 case "nombredeanimacioncargada":
                         if (s.Length > 1)
                         {
                             NombreDeAnimacionCargada = s[1].ToUpper().Trim();
                         }
                        break;
                 case "scaleximagen":
                        ScaleXImagen = Double.Parse(s[1], Culture.Get);
                        break;
                 case "scaleyimagen":
                        ScaleYImagen = Double.Parse(s[1], Culture.Get);
                        break;
                 case "invertircontenidoh":
                        InvertirContenidoH = bool.Parse(s[1]);
                        break;
                 case "opacity":
                        Opacity = Double.Parse(s[1], Culture.Get);
                        break;
                case "zorder":
                        zOrder = Double.Parse(s[1], Culture.Get);
                        break;

                 case "currentframe":
                        // Only sticks if Contenido has already been read as SpriteAnim and this
                        // instance already has a palette that resolves the animation, because
                        // ReadInfoFromFile never sets PaletaSprites.
                        CurrentFrame = Double.Parse(s[1], Culture.Get);
                        break;
                 case "animloopplay":
                        AnimLoopPlay = bool.Parse(s[1]);
                        break;
                 case "animplayspeed":
                        AnimPlaySpeed = Double.Parse(s[1] , Culture.Get);
                        break;
                 case "usarangulodelpadre":
                        UsarAnguloDelPadre = bool.Parse(s[1]);
                        break;
                 case "drawinadditive":
                        DrawInAdditive = bool.Parse(s[1]);
                        break;
                 case "atenuacion":
                        // Passes through the setter, so stored values below 1 load as 1.
                        Atenuacion = double.Parse(s[1]);
                        break;
                 case "atenuacioninversa":
                        AtenuacionInversa = bool.Parse(s[1]);
                        break;

             }



            } while (line.Trim().ToUpper() != "</LINEA>");
        }
      
        /// <summary>
        /// Same quadrant logic as the instance GetAngleRadians, measured from P1 to P2. Example:
        /// (0,0) to (0,-5) is vertical with P1 below in Y, giving 3π/2.
        /// </summary>
        public static double GetAngleRadians(Point P1, Point P2)
        {
            double Angulo;

            if (P1.X == P2.X)
            {
                if (P1.Y > P2.Y)
                {
                    Angulo = Math.PI * 3 / 2;
                }
                else
                    if (P1.Y < P2.Y)
                    {
                        Angulo = Math.PI / 2;
                    }
                    else
                    {
                        Angulo = 0;
                    }
            }
            else
            {

                Angulo = Math.Atan(((Convert.ToDouble(P2.Y) - Convert.ToDouble(P1.Y)) / (Convert.ToDouble(P2.X) - Convert.ToDouble(P1.X))));
                if (P2.X < P1.X)
                {
                    if (P2.Y > P1.Y)
                    {
                        Angulo = Math.PI + Angulo;
                    }
                    else if (P2.Y < P1.Y)
                    {
                        Angulo = Angulo + Math.PI;
                    }
                    else
                    {
                        Angulo = Math.PI;
                    }
                }
                else if (P2.Y > P1.Y)
                {
                    Angulo = Angulo;
                }
                else if (P2.Y < P1.Y)
                {
                    Angulo = Math.PI * 2 + Angulo;
                }
                else
                {
                    Angulo = 0;
                }
            }

            return Angulo;

        }

        /// <summary>
        /// Same as the Point overload, but the vertical test is an exact float equality, so nearly
        /// vertical vectors go through the atan path.
        /// </summary>
        public static double GetAngleRadians(Vector2 V1, Vector2 V2)
        {
            double Angulo;

            if (V1.X == V2.X)
            {
                if (V1.Y > V2.Y)
                {
                    Angulo = Math.PI * 3 / 2;
                }
                else
                    if (V1.Y < V2.Y)
                    {
                        Angulo = Math.PI / 2;
                    }
                    else
                    {
                        Angulo = 0;
                    }
            }
            else
            {

                Angulo = Math.Atan(((Convert.ToDouble(V2.Y) - Convert.ToDouble(V1.Y)) / (Convert.ToDouble(V2.X) - Convert.ToDouble(V1.X))));
                if (V2.X < V1.X)
                {
                    if (V2.Y > V1.Y)
                    {
                        Angulo = Math.PI + Angulo;
                    }
                    else if (V2.Y < V1.Y)
                    {
                        Angulo = Angulo + Math.PI;
                    }
                    else
                    {
                        Angulo = Math.PI;
                    }
                }
                else if (V2.Y > V1.Y)
                {
                    Angulo = Angulo;
                }
                else if (V2.Y < V1.Y)
                {
                    Angulo = Math.PI * 2 + Angulo;
                }
                else
                {
                    Angulo = 0;
                }
            }

            return Angulo;

        }


        /// <summary>
        /// Same angle as GetAngleRadians, converted to degrees in [0, 360). Example: (0,0) to
        /// (-3,0) gives π, returned as 180.
        /// </summary>
        public static double GetAngleGrad(Point P1, Point P2)
        {
            double Angulo;

            if (P1.X == P2.X)
            {
                if (P1.Y > P2.Y)
                {
                    Angulo = Math.PI * 3 / 2;
                }
                else
                    if (P1.Y < P2.Y)
                    {
                        Angulo = Math.PI / 2;
                    }
                    else
                    {
                        Angulo = 0;
                    }
            }
            else
            {

                Angulo = Math.Atan(((Convert.ToDouble(P2.Y) - Convert.ToDouble(P1.Y)) / (Convert.ToDouble(P2.X) - Convert.ToDouble(P1.X))));
                if (P2.X < P1.X)
                {
                    if (P2.Y > P1.Y)
                    {
                        Angulo = Math.PI + Angulo;
                    }
                    else if (P2.Y < P1.Y)
                    {
                        Angulo = Angulo + Math.PI;
                    }
                    else
                    {
                        Angulo = Math.PI;
                    }
                }
                else if (P2.Y > P1.Y)
                {
                    Angulo = Angulo;
                }
                else if (P2.Y < P1.Y)
                {
                    Angulo = Math.PI * 2 + Angulo;
                }
                else
                {
                    Angulo = 0;
                }
            }

            return Angulo * 180 / Math.PI;

        }
        /// <summary>
        /// Vector2 version of GetAngleGrad, with the same exact float equality test for vertical.
        /// </summary>
        public static double GetAngleGrad(Vector2 V1, Vector2 V2)
        {
            double Angulo;

            if (V1.X == V2.X)
            {
                if (V1.Y > V2.Y)
                {
                    Angulo = Math.PI * 3 / 2;
                }
                else
                    if (V1.Y < V2.Y)
                    {
                        Angulo = Math.PI / 2;
                    }
                    else
                    {
                        Angulo = 0;
                    }
            }
            else
            {

                Angulo = Math.Atan(((Convert.ToDouble(V2.Y) - Convert.ToDouble(V1.Y)) / (Convert.ToDouble(V2.X) - Convert.ToDouble(V1.X))));
                if (V2.X < V1.X)
                {
                    if (V2.Y > V1.Y)
                    {
                        Angulo = Math.PI + Angulo;
                    }
                    else if (V2.Y < V1.Y)
                    {
                        Angulo = Angulo + Math.PI;
                    }
                    else
                    {
                        Angulo = Math.PI;
                    }
                }
                else if (V2.Y > V1.Y)
                {
                    Angulo = Angulo;
                }
                else if (V2.Y < V1.Y)
                {
                    Angulo = Math.PI * 2 + Angulo;
                }
                else
                {
                    Angulo = 0;
                }
            }

            return Angulo * 180 / Math.PI;

        }
      
        /// <summary>
        /// Only reassigns the pivot and does not move any line, unlike MoveWithReferencePoint,
        /// which translates each line by the pivot's displacement.
        /// </summary>
        public static void NewReferencePointPosition(Point newRefPos, List<Linea> lineas)
        {
            foreach (Linea ls in lineas)
            {
                ls.referencePoint = newRefPos;
            }
        }

        /// <summary>
        /// Writes only through fin, leaving inicio untouched; coordinates are truncated toward
        /// zero.
        /// </summary>
        public static void CalcularPuntosEnBaseAAnguloYDistancia(double angulo, double distancia, Point inicio, ref Point fin)
        {
            fin.X = (int)((Math.Cos(angulo) * distancia) + inicio.X);
            fin.Y = (int)((Math.Sin(angulo) * distancia) + inicio.Y);
       
        }

        /// <summary>
        /// Each line moves by its own pivot's delta, so lines that had different reference points
        /// before the call end up sharing newRefPos.
        /// </summary>
        public static void MoveWithReferencePoint(Point newRefPos, List<Linea>lineas)
        {
            foreach(Linea ls in lineas)
            {
                ls.RefPointPosChanged(newRefPos);
            }
        }

        /// <summary>
        /// Each element is copied with GetCopy, so geometry and names are independent but the
        /// palette is shared, and _id and _idLineaQLinkea are kept, so links between copies still
        /// resolve by id.
        /// </summary>
        public static List<Linea> CopiarListaDeLineas(List<Linea> LineasACopiar)
        {
            List<Linea> listaCopia = new List<Linea>();

            foreach (Linea li in LineasACopiar)
            {
                listaCopia.Add(li.GetCopy());
            }

            return listaCopia;
        }

        /// <summary>
        /// Axis-aligned segments return the distance to the infinite line, not clamped to the ends.
        /// For sloped segments, a point inside the perpendicular channel gets its distance to the
        /// infinite line, and one outside gets its distance to the nearer endpoint. Example:
        /// segment (0,0)-(10,10) and point (0,10) give P = -1 and O = 0, so the result is 10/√2 ≈
        /// 7.07.
        /// </summary>
        public static double GetDistanceFromPointToLine(Point punto, Point lineaP1,Point lineaP2)
        {
            if (lineaP1.X == lineaP2.X) // Linea Vertical
            {
                return Convert.ToDouble(Math.Abs(punto.X-lineaP2.X));
            }
            else
            {
                if (lineaP1.Y == lineaP2.Y) // Linea Horizontal
                {
                    return Convert.ToDouble(Math.Abs(punto.Y - lineaP2.Y));
                }

                if (Linea.DoesPointIsInsideLinePerpendicularChannel(punto, lineaP1, lineaP2))
                {
                    // Writes the line as P·x + y + O = 0 with P the negated slope, so the standard
                    // |Ax+By+C|/√(A²+B²) formula applies with B = 1.
                    double P = -1 * ((lineaP2.Y - lineaP1.Y) / (double)(lineaP2.X - lineaP1.X));
                    double K = 1;
                    double O = (lineaP1.X * -P - lineaP1.Y);

                    return Math.Abs((P * punto.X + K * punto.Y + O) / Math.Sqrt(P * P + K * K));
                }
                else
                {
                    // The endpoint is chosen by Manhattan distance and then measured with
                    // Euclidean distance.
                    if (Math.Abs(punto.X - lineaP1.X) +Math.Abs(punto.Y - lineaP1.Y) <= Math.Abs(punto.X - lineaP2.X) + Math.Abs(punto.Y - lineaP2.Y))
                    {
                        return Linea.GetDistance(punto, lineaP1);
                    }
                    else
                    {
                        return Linea.GetDistance(punto, lineaP2);
                    }
                }
            }
        }

        /// <summary>
        /// Builds the line perpendicular to l1-l2 through the endpoint with the smaller X (flag
        /// true) or the larger X (flag false), and returns true when p.X is less than the X that
        /// perpendicular has at p.Y. Example: l1 (0,0), l2 (10,10) and flag true give x = -y; for p
        /// (-5,1) that X is -1 &gt; -5, so the result is true.
        /// </summary>
        public static bool DoesPointIsLeftToPerpendicularLine(Point p, Point l1, Point l2, bool PerpendicularPasaPorPuntoMasIzquierdo)
        {
            if (l1.X == l2.X)// Linea perpendicular Horizontal
            {//Linea vertical
                if (p.X <= l1.X)
                    return true;

                return false;
            }

            if (l1.Y == l2.Y)// Linea perpendicular vertical
            {//Linea horizontal
                // Horizontal segments always return false here.
                return false;
            }

            double a = (l2.Y - l1.Y) / (double)(l2.X - l1.X);
            // Perpendicular slope: a slope of 2 becomes -0.5.
            a = -1 / a;

            Point throughPoint;

            if (l1.X <= l2.X)
            {
                if (PerpendicularPasaPorPuntoMasIzquierdo)
                {
                    throughPoint = l1;
                }
                else
                {
                    throughPoint = l2;
                }

            }
            else
            {
                if (PerpendicularPasaPorPuntoMasIzquierdo)
                {
                    throughPoint = l2;
                }
                else
                {
                    throughPoint = l1;
                }
            }


            double c = throughPoint.Y - (a * throughPoint.X);

            if (((p.Y - c) / a) > p.X)
            {
                return true;
            }
            return false;

        }

        /// <summary>
        /// a is the perpendicular slope (-1/slope). throughPoint is the endpoint the perpendicular passes
        /// through, chosen by Y order and the flag. Horizontal segments compare Y directly, and
        /// vertical ones always return false.
        /// </summary>
        public static bool DoesPointIsOverToPerpendicularLine(Point p, Point l1, Point l2, bool PerpendicularPasaPorPuntoMasAlto)
        {
            // Horizontal segment: true when p.Y is at or beyond the segment's Y in the increasing
            // direction.
            if (l1.Y == l2.Y)// Linea perpendicular vertical
            {//Linea horizontal
                if (p.Y >= l1.Y)
                    return true;

                return false;
            }

            if (l1.X == l2.X)// Linea perpendicular Horizontal
            {//Linea vertical
                return false;
            }

            double a = (l2.Y - l1.Y) / (double)(l2.X - l1.X);
            a = -1 / a;

            Point throughPoint;

            if (l1.Y <= l2.Y)
            {
                if (PerpendicularPasaPorPuntoMasAlto)
                {
                    throughPoint = l1;
                }
                else
                {
                    throughPoint = l2;
                }
            }
            else
            {
                if (PerpendicularPasaPorPuntoMasAlto)
                {
                    throughPoint = l2;
                }
                else
                {
                    throughPoint = l1;
                }
            }

            double c = throughPoint.Y - (a * throughPoint.X);

            // True when p.Y is at most the perpendicular's Y at p.X. Example: perpendicular y = -x
            // + 20 and p (5,10): 15 ≥ 10, so the result is true.
            if ((a * p.X + c) >= p.Y)
            {
                return true;
            }

            return false;

        }

        /// <summary>
        /// Same test as DoesPointIsLeftToPerpendicularLine, but against the line through l1 and l2
        /// itself: true when p.X is less than the line's X at p.Y. Example: l1 (0,0), l2 (10,10)
        /// and p (2,5) give 5 &gt; 2, so the result is true.
        /// </summary>
        public static bool DoesPointIsLeftToLineFunction(Point p, Point l1, Point l2)
        {
            if (l1.X == l2.X)// Linea perpendicular Horizontal
            {//Linea vertical
                if (p.X <= l1.X)
                    return true;

                return false;
            }

            if (l1.Y == l2.Y)// Linea perpendicular vertical
            {//Linea horizontal
                return false;
            }

            double a = (l2.Y - l1.Y) / (double)(l2.X - l1.X);

            double c = l1.Y - (a * l1.X);

            if ((p.Y - c) / a > p.X)
            {
                return true;
            }
            return false;

        }

        /// <summary>
        /// True when the line through l1 and l2 has a Y at p.X that is at least p.Y; horizontal
        /// segments compare p.Y ≥ l1.Y, and vertical ones always return false.
        /// </summary>
        public static bool DoesPointIsOverToLineFunction(Point p, Point l1, Point l2)
        {
            if (l1.Y == l2.Y)// Linea perpendicular vertical
            {//Linea horizontal
                if (p.Y >= l1.Y)
                    return true;

                return false;
            }

            if (l1.X == l2.X)// Linea perpendicular Horizontal
            {//Linea vertical
                return false;
            }

            double a = (l2.Y - l1.Y) / (double)(l2.X - l1.X);

            double c = l1.Y - (a * l1.X);

            if ((a * p.X + c) >= p.Y)
            {
                return true;
            }

            return false;

        }


        /// <summary>
        /// True when p lies in the band between the two perpendiculars through the segment's ends,
        /// boundaries included, which is where the perpendicular foot falls on the segment.
        /// Axis-aligned segments just test the coordinate range along the segment.
        /// </summary>
        public static bool DoesPointIsInsideLinePerpendicularChannel(Point p, Point l1, Point l2)
        {
            int Top;
            int Bot;
            int Right;
            int Left;

            // Left, Right, Top and Bot are only used by the two axis-aligned cases below.
            if (l1.X >= l2.X)
            {
                Left = l2.X; Right = l1.X;
            }
            else
            {
                Left = l1.X; Right = l2.X;
            }

            if (l1.Y >= l2.Y)
            {
                Top = l2.Y; Bot = l1.Y;
            }
            else
            {
                Top = l1.Y; Bot = l2.Y;
            }


            if (l1.X == l2.X)
            {
                if (p.Y >= Top && p.Y <= Bot)
                {
                    return true;
                }
                return false;
            }
            if (l1.Y == l2.Y)
            {
                if (p.X >= Left && p.X <= Right)
                    return true;

                return false;
            }

            // Uses the perpendiculars through the smaller-Y and larger-Y ends: p must be past the
            // first and not past the second. For (0,0)-(10,10) these are y = -x and y = -x + 20,
            // and p (0,10) sits between them.
            if ((DoesPointIsOverToPerpendicularLine(p, l1, l2, true) == false
                && DoesPointIsOverToPerpendicularLine(p, l1, l2, false) == true))
            {

                return true;
            }

            return false;
        }

        /// <summary>
        /// A cheap bounding-box test widened by margen on every side runs first, then the exact
        /// distance must be within margen. Example: segment (0,0)-(10,0), margin 3 and point (5,2):
        /// the box is [-3,13] by [-3,3], the distance is 2, so the result is true.
        /// </summary>
        public static bool DoesPointIntersectsLine(Point punto, Point Pinicio, Point Pfin, int margen)
        {
            int left = -1;
            int right = -1;
            int bot = -1;
            int top = -1;

            if (Pinicio.X < Pfin.X)
            {
                left = Pinicio.X - margen;
                right = Pfin.X + margen;
            }
            else
            {
                left = Pfin.X - margen;
                right = Pinicio.X + margen;
            }

            if (Pinicio.Y < Pfin.Y)
            {
                top = Pinicio.Y - margen;
                bot = Pfin.Y + margen;
            }
            else
            {
                top = Pfin.Y - margen;
                bot = Pinicio.Y + margen;
            }


            if (punto.X >= left && punto.X <= right)
            {
                if (punto.Y >= top && punto.Y <= bot)
                {
                    double dist = Linea.GetDistanceFromPointToLine(punto, Pinicio, Pfin);
                    if (dist <= margen)
                    {
                        return true;
                    }   
                }
            }

            return false;
        }

        /// <summary>
        /// On every false path X and Y are either still 0 or hold a candidate that failed the range
        /// checks. p1, p2, q1 and q2 are struct copies, so the adjustments below never reach the
        /// caller's points.
        /// </summary>
        public static bool DoesLinesIntersectAndReturnIntersection(Point p1, Point p2, Point q1, Point q2, out double X, out double Y)
        {
            X = 0;
            Y = 0;

            // Two vertical segments in different columns cannot meet; in the same column the
            // method continues to the general checks.
            if (p1.X == p2.X && q1.X == q2.X)
            {
                if (p1.X != q1.X)
                    return false;
            }

            // Two horizontal segments on the same row meet where their X ranges overlap.
            if (p1.Y == p2.Y && q1.Y == q2.Y)
            {
                if (p1.Y != q1.Y)
                    return false;
                // X is the larger of the two left ends, and the ranges overlap when it does not
                // pass the smaller right end: [0,5] and [3,8] give X = 3 and 3 ≤ 5, so the result
                // is true.
                X = Math.Max(Math.Min(p1.X, p2.X), Math.Min(q1.X, q2.X));
                Y = p1.Y;
                return X <= Math.Min(Math.Max(p1.X, p2.X), Math.Max(q1.X, q2.X));
            }

            

            if (q1.Y == q2.Y) //Esta linea es horizontal, la terminamos un punto mas lejos para pder hacer  el rect
            {
                q2.Y = q2.Y + 1;
            }

            if (p1.Y == p2.Y) //Esta linea es horizontal, la terminamos un punto mas lejos para pder hacer  el rect
            {
                p2.Y = p2.Y + 1;
            }

            

            Point TopLeft1 = new Point(0,0);
            Point TopLeft2 = new Point(0, 0);
            Point BotRight1 = new Point(0, 0);
            Point BotRight2 = new Point(0, 0);


            if (p1.X <= p2.X)
            {
                TopLeft1.X = p1.X;
                BotRight1.X = p2.X;
            }
            else 
            {
                TopLeft1.X = p2.X;
                BotRight1.X = p1.X;
            }


            if (p1.Y <= p2.Y)
            {
                TopLeft1.Y = p1.Y;
                BotRight1.Y = p2.Y;
            }
            else
            {
                TopLeft1.Y = p2.Y;
                BotRight1.Y = p1.Y;
            }

            if (q1.X <= q2.X)
            {
                TopLeft2.X = q1.X;
                BotRight2.X = q2.X;
            }
            else
            {
                TopLeft2.X = q2.X;
                BotRight2.X = q1.X;
            }


            if (q1.Y <= q2.Y)
            {
                TopLeft2.Y = q1.Y;
                BotRight2.Y = q2.Y;
            }
            else
            {
                TopLeft2.Y = q2.Y;
                BotRight2.Y = q1.Y;
            }

            // Axis-aligned boxes of both segments; if they are disjoint, the segments cannot
            // cross, which rules out most pairs before any slope math.
            Rectangle Rect1 = new Rectangle(TopLeft1.X, TopLeft1.Y, BotRight1.X-TopLeft1.X, BotRight1.Y-TopLeft1.Y);
            Rectangle Rect2 = new Rectangle(TopLeft2.X, TopLeft2.Y, BotRight2.X - TopLeft2.X, BotRight2.Y - TopLeft2.Y);

            if (Rect1.Intersects(Rect2) == false)
                return false;


            //Descartadas las lineas qe se cruzan sin pasar por sus areas de rectangulo,
            //procedemos a verificar las que ingresan en alguna esquina del area del rect
            //y si no cumplen tampoco para dentro del channel de la linea perpendicular
            if (p1.X == p2.X && q1.Y == q2.Y)//la primera es vertica, la segunda horizontal
            {// p1 es vertical, q1 es horizontal
                X = p1.X;
                Y = q1.Y;
                if (X <= TopLeft2.X && X >= BotRight2.X && Y >= TopLeft1.Y && Y <= BotRight1.Y)
                {
                    return true;
                }
                else
                    return false;
            }

            if (p1.Y == p2.Y && q1.X == q2.X)//la primera es horizontal, la segunda vertical
            {// p1 es horizontal, q1 es vertical
                X = p1.X;
                Y = q1.Y;
                if (Y >= TopLeft2.Y && Y <= BotRight2.Y && X >= TopLeft1.X && X <= BotRight1.X)
                {
                    return true;
                }
                else
                    return false;
            }

            double a1, c1;
            double a2, c2;

            // A vertical segment makes GetLineFunction return false with a and c left at 0, which
            // is why the vertical cases are resolved before the general formula.
            GetLineFunction(p1, p2, out a1, out c1);
            GetLineFunction(q1, q2, out a2, out c2);

            //si a hay alguna linea que es vertical
            if (p1.X == p2.X)
            {
                X = p1.X;
                Y = a2 * X + c2;
                if (Y >= TopLeft1.Y && Y <= BotRight1.Y && X >= TopLeft2.X && X <= BotRight2.X)
                {
                    return true;
                }
                else
                    return false;



            }
            if (q1.X == q2.X)
            {
                X = q1.X;
                Y = a1 * X + c1;

                if (Y >= TopLeft2.Y && Y <= BotRight2.Y && X >= TopLeft1.X && X <= BotRight1.X)
                {
                    return true;
                }
                else
                    return false;
            }



            // Solves a1·x + c1 = a2·x + c2. Parallel sloped segments give an infinite or NaN X,
            // the range checks below fail, and the result is false.
            X = (c2 - c1) / (a1 - a2);
            Y = X * a1 + c1;

            // The crossing must lie inside the first segment's X range and the second segment's Y
            // range.
            if (Y >= TopLeft2.Y && Y <= BotRight2.Y && X >= TopLeft1.X && X <= BotRight1.X)
            {
                return true;
            }
                return false;

        }

        /// <summary>
        /// Slope-intercept form y = a·x + c. Example: (0,1) to (2,5) gives a = 2 and c = 1. Returns
        /// false with a = c = 0 for vertical segments, which have no such form.
        /// </summary>
        public static bool GetLineFunction(Point p1, Point p2, out double a, out double c)
        {
            a = 0;
            c = 0;

            if (p1.X == p2.X)
            {
                return false;
            }

            if (p1.Y == p2.Y)
            {
                a = 0;
                c = p1.Y;
                return true;
            }
            else
            {
                a = ((double)(p2.Y - p1.Y)) / ((double)(p2.X - p1.X));
                c = p1.Y - (p1.X * a);
                return true;
            }
        }

        /// <summary>
        /// Substitutes the parametric point l1 + t·(l2 - l1) into |point - C|² = radio² and solves
        /// a·t² + b·t + c = 0. p1 and p2 receive the points at the two roots, but only the root t
        /// from +√det decides the result, which is true when it lies in [0,1]. On the det &lt; 0
        /// path the outputs hold the shifted direction and offset, not points.
        /// </summary>
        public static bool DoesLineIntersectCircle(Vector2 l1, Vector2 l2, Vector2 C, float radio, out Vector2 p1, out Vector2 p2)
        {
            //le restamos l1 a l2, en el caso de que l2 no pertenezca al origen
            p2 = new Vector2(l2.X - l1.X, l2.Y - l1.Y);

            //le restamos C a l1, para llevar el centro del circulo al origen
            p1 = new Vector2(l1.X - C.X, l1.Y - C.Y);


            float a = p2.X * p2.X + p2.Y * p2.Y;
            float b = 2 * (p1.X * p2.X + p1.Y * p2.Y);
            float c = (p1.X * p1.X + p1.Y * p1.Y) - (radio * radio);
            // Negative means the infinite line misses the circle. Example: l1 (-2,0), l2 (2,0),
            // centre at the origin, radius 1: a = 16, b = -16, c = 3 and det = 64, so t = 0.75 and
            // t2 = 0.25, giving the points (1,0) and (-1,0).
            float det = b * b - 4 * a * c;

            if (det < 0)//no hubo colision
            {
                return false;
            }

            det = (float)Math.Sqrt(det);

            // When l1 equals l2, a and b are 0 and det is 0, so t is NaN and the range check
            // returns false.
            float t = (-b + det) / (2 * a);
            float t2 = (-b - det) / (2 * a);

            //ajustamos para los puntos que dimos de mas en el primer paso
            p1 = p2 * t + l1;
            p2 = p2 * t2 + l1;

             if (t >= 0 && t <= 1)
                {
                 return true;
                }
             else
                 return false;

        }

        /// <summary>
        /// Squared length, for distance comparisons that do not need the square root.
        /// </summary>
        public static float CuadraticDistance(Vector2 v1, Vector2 v2)
        {
            float Dx = v2.X - v1.X;
            float Dy = v2.Y - v1.Y;

            return (Dx * Dx) + (Dy * Dy);
        }

        /// <summary>
        /// Returns the box from the last ActualizarBoundBox call, which is stale if the endpoints
        /// moved since then.
        /// </summary>
        public Rectangle BoundBox 
        { 
            get
            {
                return _boundBox; 
            }
        }

        /// <summary>
        /// Smallest rectangle covering both endpoints; an axis-aligned segment gets zero width or
        /// height.
        /// </summary>
        public void ActualizarBoundBox()
        {
            if (inicio.X > fin.X)
            {
                _boundBox.X = fin.X;
            }
            else
            {
                _boundBox.X = inicio.X;
            }

            if (inicio.Y > fin.Y)
            {
                _boundBox.Y = fin.Y;
            }
            else
            {
                _boundBox.Y = inicio.Y;
            }



            _boundBox.Height = Math.Abs(inicio.Y - fin.Y);
            _boundBox.Width = Math.Abs(inicio.X - fin.X);
        }

        /// <summary>
        /// Refreshes the box first so the broad test uses the current endpoints, then confirms with
        /// the exact segment test. IntersectPoint is (0,0) on false, and on true it holds the
        /// crossing truncated to whole pixels.
        /// </summary>
        public bool DoesIntersectPiso(Piso.Segmento s, out Point IntersectPoint)
        {
            IntersectPoint = new Point();
            ActualizarBoundBox();

             {
                 // Broad test: if the two boxes are disjoint, the segments cannot cross, so the
                 // line-equation work is skipped.
                 if (_boundBox.Intersects(s.BoundBox) == true)
                 {
                     double X;
                     double Y;
                     if (DoesLinesIntersectAndReturnIntersection(inicio, fin, s.P1, s.P2, out X, out Y) == false)
                         return false;
              
                         IntersectPoint.X = (int)X;
                         IntersectPoint.Y = (int)Y;

                         return true;
  

                     }
                 
               }

            return false;
        }
    }


     
}
