using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using System;
using System.Collections.Generic;
using System.Linq;

namespace XnaAnimationCreator
{
    public class XnaSecuenciaPlayer
    {
        #region Sistema De Eventos
        public delegate void FrameReachedDelegate(string AnimationName, string FrameReached,int KeyFrameNumber);
        public event FrameReachedDelegate FrameReached;
        public event FrameReachedDelegate LastFrameReached;
        public event FrameReachedDelegate CurrentSecHasChanged;
        #endregion

        #region Propiedades

        private GalveviaCollection<LineException> _lineExceptions = new GalveviaCollection<LineException>();
        private Point m_LastDrawPosition = new Point(0, 0);
        private Point m_RefPoint = new Point(0, 0);
        private Point m_Position = new Point(0, 0);
        private KeyFrameClass m_startTransitionFrame=new KeyFrameClass();
        private KeyFrameClass m_endTransitionFrame = new KeyFrameClass();
        private string _lineaBarra = "";
        public float Zoom
        {
            get;
            set;
        }
        public float CharacterScale { get; set; }
        public Point ScreenCenter
        {
            get
            {
                return XnaDisplay.ScreenCenter;
            }
        }
        public GalveviaCollection<LineException> LineExceptions
        {
            get
            {
                return _lineExceptions;
            }
        }
        public double AngleOffset { get; set; }
        public bool IsInTransition
        {
            get
            {
                return m_isInTransition;
            }
            set
            {
                m_isInTransition = value;
            }
        }
    public KeyFrameClass Frame
    {
      get;set;
    }
        public string LineaBarra
        {
            get
            {
                return _lineaBarra;
            }

            set
            {
                _lineaBarra = value;
            }
        }

        public Character ParentCharacter
        {
            get
            {
                return _parentCharacter;
            }

            set
            {
                _parentCharacter = value;
            }
        }

        private Character _parentCharacter;

        public bool Stopped
        {
            get
            {
                return _stopped;
            }

            set
            {
                _stopped = value;
            }
        }

        private bool _stopped = false;

        /// <summary>
        /// Ahora no guarda directamente los hitpoints sino que los obtiene de la secuencia, esto es para que por ejemplo no haya problemas a la hora
        /// de copiar un chararter.
        /// </summary>
        private ListaDeHitPoints HitPointsSecActual
        {
            get
            {
                return m_Secuencia.m_CuadrosAnimacion[CurrentKeyFrameNumber].Hitpoints;
            }
        }
        public ListaDeHitPoints HitPoints
        {
            get;
            set;
        }
        public Point Scroll
        {
            get;
            set;
        }
        public PaletaDeSpritesClass Paleta
        {
            get;
            set;
        }
        public string NombreDeSecActual
        {
            get
            {
                if (m_Secuencia != null)
                {
                    return m_Secuencia.NombreDeEstaSecuenciaDeAnimacion;
                }
                else 
                {
                    return "";
                }
            }
            set
            {
                _stopped = false;
                // Changing the sequence does not reset the frame counter; the current frame number
                // is kept and applied to the new sequence.
                m_Secuencia = m_CharacterInfo[value];
                if (this.CurrentSecHasChanged != null)
                {

                    KeyFrameClass keyFrame = GetCurrentKeyFrame();
                    this.CurrentSecHasChanged(m_Secuencia.NombreDeEstaSecuenciaDeAnimacion, keyFrame.KeyFrameLabel, 0);

                }
            }
        }
        public SecuenciaDeAnimacion Secuencia
        {
            get
            {
                return m_Secuencia;
            }
            set
            {
                // Unlike NombreDeSecActual, assigning a sequence restarts at frame 0 and raises no
                // event.
                m_Secuencia = value;
                m_currentFrame = 0;
                GetCurrentFrame();
            }
        }
        public float CurrentFrameNumber
        {
            get
            {
                return m_currentFrame;
            }
            set
            {
                m_currentFrame = value;
            }
        }
        public string CurrentFrameLabel
        {
            get
            {
                if (m_Secuencia != null)
                {
                    return m_Secuencia.GetKeyFrameOfFrameNumber((int)m_currentFrame).KeyFrameLabel;
                }
                else
                {
                    return "";
                }
            }
        }
        public int CurrentKeyFrameNumber
        {
            get
            {
                if (m_Secuencia != null)
                {
                    return m_Secuencia.GetKeyFrameNumOfFrameNumber((int)m_currentFrame);
                }
                else
                {
                    return 0;
                }
            }
        }
        public Point ReferencePoint
        {
            get { return m_RefPoint; }
        }
        public double ReferenceAngle
        {
          get{ return m_refAngle;}
        }
        public bool InvertirHorizontal
        {
            get;
            set;
        }
        public Point Position
        {
            get
            {
                return m_Position;
            }
            set
            {
                m_Position = value;
            }
        }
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
        /// <summary>
        /// Rebuilds the public HitPoints from the list refreshed by DrawFrameRegDoll, shifted by
        /// how far Position has moved since the last draw. It does nothing when HitPoints is null.
        /// </summary>
        public ListaDeHitPoints RecalcularHitpoints()
        {
            if (HitPoints != null)
            {
              HitPoints.HitPoints.Clear();
              //Buscamos la distancia entre el lugar en el que estamos dibujando y la ubicaion del personaje
              int DifX = Position.X - m_LastDrawPosition.X;
              int DifY = Position.Y - m_LastDrawPosition.Y;


              foreach (HitPoint hp in m_HitPoints.HitPoints.Values)
              {
                  HitPoint NewHitPoint = hp.GetCopy();
                  NewHitPoint.Move(new Point(NewHitPoint.Inicio.X + DifX, NewHitPoint.Inicio.Y + DifY));
                  HitPoints.HitPoints.Add(NewHitPoint.Name, NewHitPoint);
              }



            }

            return HitPoints;
        }
        public bool MovePosInSameDeltaThatRefPoint
        {
            get;
            set;
        }
        public bool Loop
        {
            get;
            set;
        }
        Dictionary<string, Linea> m_Lineas = new Dictionary<string, Linea>(StringComparer.OrdinalIgnoreCase);
        #endregion

        #region Variables datamember privadas
        SecuenciaDeAnimacion m_Secuencia;
        CharacterInfoClass m_CharacterInfo;
        Dictionary<int, int> m_VecesDeEjecucionDeCuadro = new Dictionary<int, int>();
        PaletaDeSpritesClass m_Paleta;

        //Variables para hacer transiciones
        float m_currentFrame;
        double m_refAngle;
        bool m_InvertirH=false;
        KeyFrameClass m_LastKeyFrame;
        bool m_isInTransition=false;
        float m_currentTransitionFrame;
        float m_totalTransitionFrame;

        Game m_game;
        ListaDeHitPoints m_HitPoints = new ListaDeHitPoints();



        #endregion


        public XnaSecuenciaPlayer(Game game, string SpriteFolder, string ArchivoDeSecuencias, string PrimeraSecuenciaACargar)
        {
            m_game = game;
            Loop = true;
            Paleta = new PaletaDeSpritesClass();
            // The palette is reassigned below from the loaded character info; this first one only
            // supplies textures for loading.
            Paleta.Imagenes = ListaDeTexturas.Instance(game, SpriteFolder);
            m_CharacterInfo = XnaGeneral.AbrirObtenerCharacter(SpriteFolder, Paleta, ArchivoDeSecuencias);
            m_Lineas = new Dictionary<string, Linea>(StringComparer.OrdinalIgnoreCase);
            Frame = new KeyFrameClass();

            AngleOffset = 0;
            m_Secuencia = m_CharacterInfo[PrimeraSecuenciaACargar];
            // GoToFrameNumber needs m_Secuencia set first; it also fills Frame from the
            // precalculated frames.
            GoToFrameNumber(0);

            Frame = m_Secuencia.m_CuadrosAnimacion[0].GetCopy();
            Scroll = new Point(0, 0);
            Paleta = m_CharacterInfo.Paleta;
            if (m_Secuencia.m_CuadrosAnimacion.Count > 0)
            {
                Frame = m_Secuencia.m_CuadrosAnimacion[0].GetCopy();
            }
            MovePosInSameDeltaThatRefPoint = false;
            HitPoints = new ListaDeHitPoints();
            // Assigns Zoom to itself, so it stays at the float default of 0 until a caller sets
            // it.
            this.Zoom = Zoom;
            CharacterScale = 1;
        }
        public void GetCurrentFrame()
        {
            if (!_stopped)
            {
                Point RefPoint = ReferencePoint;
                if (!m_isInTransition)
                {
                    // Resets to the first precalculated frame instead of indexing past the array,
                    // which can happen when GoToFrameNumber was given TotalFrames.
                    if (m_currentFrame >= m_Secuencia._cuadrosPreCalculados.Length)
                    {
                        m_currentFrame = 0;
                    }


                    Frame.CopyFrom(m_Secuencia._cuadrosPreCalculados[(int)m_currentFrame]);

                    RefPoint = Frame.NewPosReferencePoint;
                    m_refAngle = Frame.ReferencePointAngle;
                    m_InvertirH = Frame.InvertidoHorizontal;
                    // Rotation is skipped when the total angle is zero, so an unrotated pose is a
                    // plain copy of the precalculated frame.
                    if (m_refAngle + AngleOffset != 0)
                    {
                        Frame.RotarKeyFrame(m_refAngle + AngleOffset);
                        Frame.CalculateBoundBox();
                    }
                  

                }
                else
                {
                    
                    // The blend is only computed here; m_refAngle is passed by ref so the
                    // interpolated angle is used for rotation, and link points are recalculated
                    // because the parts move relative to each other.
                    m_Secuencia.GetFrameTransition(m_startTransitionFrame, m_endTransitionFrame, Frame, m_currentTransitionFrame, m_totalTransitionFrame, ref RefPoint, ref m_refAngle, out m_InvertirH);
                    if (m_refAngle + AngleOffset != 0)
                    {
                        Frame.RotarKeyFrame(m_refAngle + AngleOffset);
                    }
                    Frame.CalcularLinkPoints();
                    Frame.CalculateBoundBox();


                }
                //Aplicamos las excepciones
                Frame.ApplyLineExceptions(_lineExceptions);
                //calculamos la ubicacion que debe ir el cuadro.
                if (MovePosInSameDeltaThatRefPoint)
                {
                    // When enabled, the character's position moves by the same amount the
                    // reference point moved since the last frame, so root motion authored in the
                    // animation carries the character across the world.
                    m_Position.X += RefPoint.X - m_RefPoint.X;
                    m_Position.Y += RefPoint.Y - m_RefPoint.Y;
                }
                // Stored after the delta is applied; the next call measures its movement against
                // this value.
                m_RefPoint = RefPoint;
                //Nos asedguramos de obtener el angulo correcto
                m_refAngle = Frame.ReferencePointAngle;
            }
        }
     
        public Linea GetLinea(string nombre)
        {
            if (Frame == null)
            {
                return null;
            }
            if (Frame.m_Lineas.ContainsKey(nombre))
            {
                return Frame.m_Lineas[nombre];
            }
            return null;
        }

        public bool DrawFrame(SpriteBatch spriteBatch, double Parallax,bool debug, Character chr)
        {
            m_refAngle = 0;
            if (Frame == null)
            {
                return false;
            }
            Frame.Position = Position;
            // m_refAngle was just set to zero, so this test depends only on visibility; off-screen
            // frames return true (not a failure) but skip drawing and leave m_LastDrawPosition
            // unchanged.
            if (m_refAngle == 0 && !Frame.IsInsideScreen(Scroll, Zoom))
            {
                m_refAngle = m_refAngle - AngleOffset;
                return true;
            }
            m_LastDrawPosition = Position;
            Point Start = new Point(0, 0);
            Point End = new Point(0, 0);
            bool IsFlipped = false;
            SpriteEffects Efecto = new SpriteEffects();
            // The flip is the exclusive-or of the player's mirror flag and the frame's own mirror
            // flag, so a frame authored mirrored shows unmirrored when the player is also
            // mirrored.
            if ((InvertirHorizontal && !m_InvertirH) || (!InvertirHorizontal && m_InvertirH))
            {
                IsFlipped = true;
            }

            // Parts are drawn from highest zOrder to lowest, and inactive parts are dropped.
            IEnumerable<Linea> Lineas = Frame.m_Lineas.Values.OrderByDescending(lin => lin.zOrder).Where(lin => lin.Active);
            bool DrawingInAdditive = false;


            foreach (Linea Ln in Lineas)
            {
                // The grabbed character is drawn just before the part it follows, so it is layered
                // at that part's depth within this character.
                if (chr.GrabbedCharacter != null &&
                    Ln.Is(chr.GrabLineToFollow))
                {
                    chr.GrabbedCharacter.Draw(spriteBatch);                    
                }
                if (Ln.Contenido != Linea.TipoDeContenido.Ninguno)
                {
                    //aca dibujamos todas las imagenes
                    //aca primero le pedimos las esquinas rotadas de la imagen, además le mandamos el point de referencia, para que las rota respecto a este giro(point)
                    //esto sirve para que el personaje gire en base a un ejes diferente a 0,0 y no se salga de la posicion en la que estaba(point)
                    bool invertir = IsFlipped;
                    if (Ln.InvertirContenidoH)
                    {
                        invertir = !IsFlipped;
                    }
                    {
                        // Start keeps its value from the previous part when this one is not
                        // inverted; it is then overwritten by getRotatedPointFromRef through ref.
                        if (invertir)
                        {
                            Start = Ln.Inicio;
                        }
                        End = Ln.Fin;
                        Ln.getRotatedPointFromRef(m_refAngle, Ln.referencePoint, ref Start, ref End, IsFlipped,false);
                        int ImageOffset = 0;
                        //cambiamos el sentido del pivote de la linea respecto al punto de refenrecnia, ahora en vez de iniciar en 0,0 se toma en cuenta la posicion del BP para no
                        //comer demasiados ciclos de procesador
                        Start.X -= Ln.referencePoint.X;
                        Start.Y -= Ln.referencePoint.Y;
                        End.X -= Ln.referencePoint.X;
                        End.Y -= Ln.referencePoint.Y;


                        SpriteClass Sprite = null;
                        Texture2D Textura=null;
                        if (Ln.nombreDeEstaLinea.Contains("#I_"))//#I_ indica que la imagen es interna de la secuencia no forma parte de la paleta indexada
                        {
                            Ln.PaletaSprites = Frame.PaletaDeSpritesImportada;
                        }
                        if (Ln.Contenido == Linea.TipoDeContenido.Sprite)
                        {
                            Sprite = Ln.Sprite;
                        }
                        else if (Ln.Contenido == Linea.TipoDeContenido.SpriteAnim)
                        {
                            Sprite = Ln.Animacion.GetKeyFrameNumber((int)Ln.CurrentFrame);
                        }

                        if (Ln.Contenido != Linea.TipoDeContenido.Ninguno)
                        {
                            if (Ln.nombreDeEstaLinea.Contains("#I_"))
                            {
                                Textura =Frame.PaletaDeSpritesImportada.Imagenes.GetTextura(Sprite.NombreDeImagen).Textura2D;
                            }
                            else
                            {
                                Textura = Paleta.Imagenes.GetTextura(Sprite.NombreDeImagen).Textura2D;
                            }
                            
                        }
                        
                        //obtenemos el angulo total sumando el de la linea mas el del punto de referencia
                        float TotalAngulo = (float)(Ln.Angulo - Ln.imagenOffsetAngulo + m_refAngle);

                        //se acomoda el angulo si la imagen esta o no esta invertida
                        if (Textura != null)
                        {
                            if (IsFlipped)
                            {
                                // Mirroring reverses the rotation direction; for example 0.5
                                // radians becomes 2π − 0.5. The origin is also measured from the
                                // opposite edge of the source rectangle.
                                TotalAngulo = (float)(2 * Math.PI) - TotalAngulo;
                                ImageOffset = Sprite.SourceRect.Width - Ln.imagenOffsetXY.X;
                            }
                            else
                            {
                                ImageOffset = Ln.imagenOffsetXY.X;
                            }
                            if (invertir)
                            {
                                Efecto = SpriteEffects.FlipHorizontally;
                            }
                            else
                            {
                                Efecto = SpriteEffects.None;
                            }

                            // Switching blend mode needs a new batch. The batch is only restarted
                            // when the mode actually changes, so consecutive additive parts share
                            // one batch.
                            if (Ln.DrawInAdditive)
                            {
                                if (!DrawingInAdditive)
                                {
                                    spriteBatch.End();
                                    spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.Additive);
                                    DrawingInAdditive = true;
                                }
                            }
                            if (Ln.DrawInAdditive == false)
                            {
                                if (DrawingInAdditive)
                                {
                                    spriteBatch.End();
                                    spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);
                                    DrawingInAdditive = false;
                                }
                            }

                         Vector2 VirtualPoint = XNAMap.ConvertirCoordenadasVirtualesAReales(new Vector2(Start.X*CharacterScale + Position.X, Start.Y*CharacterScale + Position.Y), ScreenCenter, Scroll, Zoom*Parallax);
                            Microsoft.Xna.Framework.Rectangle Rec = Sprite.SourceRect;
                            // For the part named by LineaBarra, the sprite width shrinks with the
                            // frame counter during the first 100 frames: at frame 25 a 200 px wide
                            // sprite is drawn 150 px wide.
                            if (m_currentFrame <= 100 && String.Compare(Ln.nombreDeEstaLinea, LineaBarra, true) == 0)
                            {
                                Rec.Width = (int)(Rec.Width * (100.0f - m_currentFrame) / 100.0f);
                            }
                            // The tint comes from the character and the alpha from the part's
                            // opacity; the scale combines character scale, zoom and the part's own
                            // scale.
                            spriteBatch.Draw(Textura, new Vector2(VirtualPoint.X, VirtualPoint.Y),
                                                  Rec,
                                                  new Color(new Vector4((float)chr.TintRed, (float)chr.TintGreen, (float)chr.TintBlue, (float)Ln.Opacity)), TotalAngulo, new Vector2(ImageOffset, Ln.imagenOffsetXY.Y),
                            new Vector2((float)( CharacterScale*Zoom * Ln.ScaleXImagen), (float)(CharacterScale*Zoom * Ln.ScaleYImagen)), Efecto, (float)Ln.zOrder);
                         }
                    }
                }
            }

            // The batch is always left in alpha blend mode, which is what the caller expects to
            // continue drawing with.
            if (DrawingInAdditive)
            {
                spriteBatch.End();
                spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);
            }

            // DrawFrame begins by zeroing m_refAngle, so after this line it holds −AngleOffset
            // rather than the angle from GetCurrentFrame.
            m_refAngle = m_refAngle - AngleOffset;
            return true;
        }

        public bool DrawFrameRegDoll(SpriteBatch spriteBatch, double Parallax)
        {
            // The offset is added for drawing and removed again at the end of the method, leaving
            // m_refAngle unchanged overall.
            m_refAngle = m_refAngle + AngleOffset;
            if (Frame == null)
            {
                return false;
            }
            m_LastDrawPosition = Position;
            Point Start = new Point(0, 0);
            Point End = new Point(0, 0);
            bool IsFlipped = false;
            SpriteEffects Efecto = new SpriteEffects();

            if ((InvertirHorizontal && !m_InvertirH) || (!InvertirHorizontal && m_InvertirH))
            {
                Efecto = SpriteEffects.FlipHorizontally;
                IsFlipped = true;
            }

            Dictionary<string, Linea> nuevasLineas = new Dictionary<string, Linea>(StringComparer.OrdinalIgnoreCase);
            IEnumerable<Linea> Lineas = Frame.m_Lineas.Values.OrderByDescending(lin => lin.zOrder);
            foreach (Linea Ln in Lineas)
            {
                if (Ln.Contenido != Linea.TipoDeContenido.Ninguno)
                {
                    //aca dibujamos todas las imagenes
                    //aca primero le pedimos las esquinas rotadas de la imagen, además le mandamos el point de referencia, para que las rota respecto a este giro(point)
                    //esto sirve para que el personaje gire en base a un ejes diferente a 0,0 y no se salga de la posicion en la que estaba(point)
                    Start = Ln.Inicio;
                    End = Ln.Fin;
                    Ln.getRotatedPointFromRef(m_refAngle, Ln.referencePoint, ref Start, ref End, IsFlipped, false);
                    int ImageOffset = 0;
                    //cambiamos el sentido del pivote de la linea respecto al punto de refenrecnia, ahora en vez de iniciar en 0,0 se toma en cuenta la posicion del BP para no
                    //comer demasiados ciclos de procesador
                    Start.X -= Ln.referencePoint.X;
                    Start.Y -= Ln.referencePoint.Y;
                    End.X -= Ln.referencePoint.X;
                    End.Y -= Ln.referencePoint.Y;



                    // A copy of each part in world coordinates is collected so the hit areas can
                    // be rebuilt from the positions that were just drawn.
                    Linea NuevaLinea=new Linea(new Point(Start.X + Position.X, Start.Y + Position.Y),new Point(End.X + Position.X, End.Y + Position.Y));
                    NuevaLinea.nombreDeEstaLinea = Ln.nombreDeEstaLinea;
                    nuevasLineas.Add(NuevaLinea.nombreDeEstaLinea, NuevaLinea);
                    
       

                    SpriteClass Sprite = null;
                    Texture2D Textura = null;
                    if (Ln.Contenido == Linea.TipoDeContenido.Sprite)
                    {
                        Sprite = Ln.Sprite;
                    }
                    else if (Ln.Contenido == Linea.TipoDeContenido.SpriteAnim)
                    {
                        Sprite = Ln.Animacion.GetKeyFrameNumber((int)Ln.CurrentFrame);
                    }
                    Textura = Paleta.Imagenes.GetTextura(Sprite.NombreDeImagen).Textura2D;
                    //obtenemos el angulo total sumando el de la linea mas el del punto de referencia
                    float TotalAngulo = (float)(Ln.Angulo - Ln.imagenOffsetAngulo + m_refAngle);

                    //se acomoda el angulo si la imagen esta o no esta invertida
                    if (IsFlipped)
                    {
                        TotalAngulo = (float)(2 * Math.PI) - TotalAngulo;
                        ImageOffset = Sprite.SourceRect.Width - Ln.imagenOffsetXY.X;
                    }
                    else
                    {
                        ImageOffset = Ln.imagenOffsetXY.X;
                    }
                    if (Textura != null)
                    {
                        
                        // Only when zoom, scale and parallax are all 1 is the cheaper direct
                        // screen conversion (position minus scroll) used.
                        if ((Zoom * CharacterScale) != 1 || Parallax != 1)
                        {
                            Vector2 VirtualPoint = XNAMap.ConvertirCoordenadasVirtualesAReales(new Vector2(Start.X*CharacterScale + Position.X, Start.Y*CharacterScale + Position.Y), ScreenCenter, Scroll, Zoom * Parallax);

                            spriteBatch.Draw(Textura, new Vector2(VirtualPoint.X, VirtualPoint.Y),
                                                      Sprite.SourceRect,
                                                      new Color(new Vector4(255, 255, 255, (float)Ln.Opacity)), TotalAngulo, new Vector2(ImageOffset, Ln.imagenOffsetXY.Y),
                                          Zoom*CharacterScale, Efecto, (float)Ln.zOrder);
                        }
                        else
                        {
                            spriteBatch.Draw(Textura, new Vector2((float)(Start.X + Position.X-Scroll.X), (float)(Start.Y + Position.Y-Scroll.Y)),
                                                      Sprite.SourceRect,
                                                      new Color(new Vector4(255, 255, 255, (float)Ln.Opacity)), TotalAngulo, new Vector2(ImageOffset, Ln.imagenOffsetXY.Y),
                                          1f, Efecto, (float)Ln.zOrder);
                        }
                        
                        
                    }
                }
            }
            // The hit areas are taken from the current key frame each draw and refitted to the
            // drawn parts; RecalcularHitpoints later moves them by how far the character has moved
            // since this draw.
            m_HitPoints = this.HitPointsSecActual.GetCopy();
            m_HitPoints.RecalcularHitPoints(nuevasLineas);
            m_refAngle = m_refAngle - AngleOffset;
            return true;
        }
        /// <summary>
        /// Returns the key frame before the one containing the current frame, or null at the first
        /// key frame.
        /// </summary>
        public KeyFrameClass GetKeyFrameBeforeCurrent()
        {
            int frameNum;
            m_Secuencia.GetKeyFrameOfFrameNumber((int)m_currentFrame, out frameNum);
            if (frameNum >= 1)
            {
                return m_Secuencia.m_CuadrosAnimacion[frameNum - 1];
            }
            else
            {
                return null;
            }
        }
        public KeyFrameClass GetCurrentKeyFrame()
        {
            int frameNum;
            return m_Secuencia.GetKeyFrameOfFrameNumber((int)m_currentFrame, out frameNum);
        }
        /// <summary>
        /// Advances one whole frame, wraps or clamps at the end, raises FrameReached when a new key
        /// frame starts, and optionally follows the key frame's goto.
        /// </summary>
        public void GoToNextFrame(bool ejecutarGotos)
        {

            //Aumentamos el parámetro que indica el cuadro que se está visualizando.
            m_currentFrame++;

            //El chequeo se está realizando luego de aumentar la variable para que cuando el personaje
            //vuelva a estar en estado 0 comience a continuación del cuadro 0 y no en 1
            if (m_currentFrame >= m_Secuencia.TotalFrames)
            {
                //avisar a los que corresponda que se ah enviado el evento de ultimo cuadro
                if (this.LastFrameReached != null)
                {
                    this.LastFrameReached(m_Secuencia.NombreDeEstaSecuenciaDeAnimacion, m_Secuencia[m_Secuencia.TotalKeyFrames - 1].KeyFrameLabel, m_Secuencia.TotalKeyFrames - 1);
                }
                if (Loop)
                {


                    m_currentFrame = 0;
                    //Reiniciamos el diccionario de veces de ejecucion para que este listo para reiniciar el parpadeo de los cuadros.
                    m_VecesDeEjecucionDeCuadro.Clear();

                }
                else
                {
                    // Non-looping sequences hold the last frame.
                    m_currentFrame = m_Secuencia.TotalFrames - 1;
                }
            }
            

            //Obtenemos el cuadro de animacion de control para buscar los Gotos
            int indice;

            KeyFrameClass keyFrame = m_Secuencia.GetKeyFrameOfFrameNumber((int)m_currentFrame, out indice);
            if (keyFrame != m_LastKeyFrame)
            {
                if (this.FrameReached != null)
                {
                    this.FrameReached(m_Secuencia.NombreDeEstaSecuenciaDeAnimacion, keyFrame.KeyFrameLabel, indice);
                }
            }
            m_LastKeyFrame = keyFrame;
            m_InvertirH=keyFrame.InvertidoHorizontal;


           
            if (ejecutarGotos)
            {
                int numero = 0;

                //Buscamos los goto en el cuadro
                if (keyFrame.GotoKeyFrameLabel.Length > 0 && keyFrame.GotoKeyframeVeces != 0)
                {
                    if (keyFrame.GotoKeyframeVeces < 0)
                    {
                        //loop infinito
                        numero = m_Secuencia.GetFrameNumberOfLabel(keyFrame.GotoKeyFrameLabel);
                        // A label that is not found gives a negative number, and the jump is
                        // skipped.
                        if (numero >= 0)
                        {
                            m_currentFrame = numero;
                        }
                    }
                    else if (m_VecesDeEjecucionDeCuadro.ContainsKey(indice))
                    {
                        //Si el cuadro ya existe en el diccionario de ejecuciones controlamos las veces que se ejecutó
                        //y realizamos el goto si todavia no llegamos al número de veces
                        if (m_VecesDeEjecucionDeCuadro[indice] < keyFrame.GotoKeyframeVeces)
                        {
                            numero = m_Secuencia.GetFrameNumberOfLabel(keyFrame.GotoKeyFrameLabel);
                            m_VecesDeEjecucionDeCuadro[indice] += 1;
                            if (numero >= 0)
                            {
                                m_currentFrame = numero;
                            }
                        }
                    }
                    else
                    {
                        //si el cuadro no existe en el diccionario de ejecuciones, lo agregamos
                        m_VecesDeEjecucionDeCuadro.Add(indice, 1);
                        numero = m_Secuencia.GetFrameNumberOfLabel(keyFrame.GotoKeyFrameLabel);
                        if (numero >= 0)
                        {
                            m_currentFrame = numero;
                        }

                    }
                }
            }
            GetCurrentFrame();
        }
        /// <summary>
        /// Advances by a fractional speed, so several calls can stay on the same frame; during a
        /// transition it advances the blend instead of the sequence. Gotos are never followed here.
        /// </summary>
        public void GoToNextFrame(bool ejecutarGotos, float MotionSpeed)
        {
            //Aumentamos el parámetro que indica el cuadro que se está visualizando.
            if (m_isInTransition == false)
            {
                if (!_stopped)
                {
                    m_currentFrame += MotionSpeed;
                }
                //El chequeo se está realizando luego de aumentar la variable para que cuando el personaje
                //vuelva a estar en estado 0 comience a continuación del cuadro 0 y no en 1
                if (m_currentFrame >= m_Secuencia.TotalFrames)
                {
                    //avisar a los que corresponda que se ah enviado el evento de ultimo cuadro
                    if (this.LastFrameReached != null)
                    {
                        this.LastFrameReached(m_Secuencia.NombreDeEstaSecuenciaDeAnimacion, m_Secuencia[m_Secuencia.TotalKeyFrames-1].KeyFrameLabel, m_Secuencia.TotalKeyFrames-1);
                    }
                    if (Loop)
                    {

                        m_currentFrame = 0;
                        //Reiniciamos el diccionario de veces de ejecucion para que este listo para reiniciar el parpadeo de los cuadros.
                       
                        m_VecesDeEjecucionDeCuadro.Clear();

                    }
                    else
                    {
                        m_currentFrame = m_Secuencia.TotalFrames - 1;
                    }
                }

                int indice;

                KeyFrameClass keyFrame = m_Secuencia.GetKeyFrameOfFrameNumber((int)m_currentFrame, out indice);
                GetCurrentFrame();

                // While stopped, FrameReached fires on every call even though the frame does not
                // change.
                if (keyFrame != m_LastKeyFrame || _stopped)
                {
                    if (this.FrameReached != null)
                    {
                        this.FrameReached(m_Secuencia.NombreDeEstaSecuenciaDeAnimacion, keyFrame.KeyFrameLabel, indice);
                    }
                }
                m_LastKeyFrame = keyFrame;
                m_InvertirH = keyFrame.InvertidoHorizontal;


            }
            else
            {
                m_currentTransitionFrame += MotionSpeed;
                // When the blend ends, playback resumes at the destination frame chosen when the
                // transition started, and FrameReached reports it.
                if (m_currentTransitionFrame >= m_totalTransitionFrame)
                {
                    m_isInTransition = false;
                    //envia el evento de que se llego al cuadro correcto
                    int indice;
                    KeyFrameClass keyFrame = m_Secuencia.GetKeyFrameOfFrameNumber((int)m_currentFrame, out indice);
                    if (this.FrameReached != null)
                    {
                        this.FrameReached(m_Secuencia.NombreDeEstaSecuenciaDeAnimacion, keyFrame.KeyFrameLabel, indice);
                    }
                }
                GetCurrentFrame();
            }
                        
        }
        public void GoToBeforeFrame()
        {

            //Disminuimos el parámetro que indica el cuadro que se está visualizando.
            m_currentFrame--;

            if (m_currentFrame < 0)
            {
                if (Loop)
                {
                    // Wrapping backwards lands on the last frame.
                    m_currentFrame = m_Secuencia.TotalFrames - 1;
                }
                else
                {
                    m_currentFrame = 0;
                }
            }
            GetCurrentFrame();
        }
        public void GoToFrameNumber(int num)
        {
            _stopped = false;
            m_currentFrame = num;
            
                // Values equal to TotalFrames are kept and later shown as frame 0 by
                // GetCurrentFrame; for example 25 in a 10-frame sequence becomes 5.
                while (m_currentFrame > m_Secuencia.TotalFrames)
                {
                    m_currentFrame -= m_Secuencia.TotalFrames;
                }
            
            if (m_currentFrame < 0)
            {
                m_currentFrame = 0;
            }
            GetCurrentFrame();
        }
        public void GoToKeyFrameLabel(string label)
        {
            _stopped = false;
            int num = m_Secuencia.GetFrameNumberOfLabel(label);
            if (num > -1)
            {
                m_currentFrame = num;
            }
            GetCurrentFrame();
        }
        public void ReStart()
        {
            m_currentFrame = 0;
            m_VecesDeEjecucionDeCuadro.Clear();
            GetCurrentFrame();
        }
        /// <param name="TotalTransitionFrames">numero de cuadros que demora la transicion en completarse</param>
        /// <param name="DestinationAnim">nombre de la secuencia a la que apuntara el player una vez que llegue al fin de la transicion</param>
        /// <param name="DestinationFrameLabel">label de cuadro de la secusnciadestination</param>
        public void StartTransitionFromCurrentFrame(float TotalTransitionFrames, string DestinationAnim, string DestinationFrameLabel)
        {
            // A transition that is already running is never restarted; the request is ignored.
            if (IsInTransition)
            {
                //ya se estaba haciendo una sencuencia
                return;
            }
            _stopped = false;
            // The start pose must be copied before changing sequence, because changing the
            // sequence overwrites Frame.
            m_startTransitionFrame.CopyFrom(Frame);
            m_totalTransitionFrame = TotalTransitionFrames;
            m_currentTransitionFrame = 0;
            // Setting the name switches sequence and raises CurrentSecHasChanged before the
            // destination frame is set.
            NombreDeSecActual = DestinationAnim;            
            //cargamos el frame final
            GoToKeyFrameLabel(DestinationFrameLabel);
            // The destination is the key frame itself, not the rotated working Frame.
            m_endTransitionFrame.CopyFrom(GetCurrentKeyFrame());
            m_isInTransition = true;
            GetCurrentFrame();
        }
        public void StartTransitionFromCurrentFrame(float TotalTransitionFrames, string DestinationAnim, int DestinationNumber)
        {
            if (IsInTransition)
            {
                //ya se estaba haciendo una sencuencia
                return;
            }
            _stopped = false;
            m_startTransitionFrame.CopyFrom(Frame);
            m_totalTransitionFrame = TotalTransitionFrames;
            m_currentTransitionFrame = 0;
            NombreDeSecActual = DestinationAnim;
            //cargamos el frame final
            GoToFrameNumber(DestinationNumber);
            // The destination is the unrotated frame; the blend applies the angle once.
            m_endTransitionFrame.CopyFrom(m_Secuencia._cuadrosPreCalculados[(int)m_currentFrame]);
            m_isInTransition = true;
            GetCurrentFrame();
        }
        public void StartTransitionFromCurrentFrame(float TotalTransitionFrames, string DestinationFrameLabel)
        {
            if (IsInTransition)
            {
                //ya se estaba haciendo una sencuencia
                return;
            }
            _stopped = false;
            // The flag is set before jumping, so the GetCurrentFrame calls made by the jump blend
            // from the start frame instead of copying the destination frame.
            m_isInTransition = true;
            //halllamos el frame inicial 
            m_startTransitionFrame.CopyFrom(Frame);
            m_totalTransitionFrame = TotalTransitionFrames;
            m_currentTransitionFrame = 0;
            //cargamos el frame final
            GoToKeyFrameLabel(DestinationFrameLabel);
            m_endTransitionFrame.CopyFrom(GetCurrentKeyFrame());
            m_isInTransition = true;
            GetCurrentFrame();
        }
    }
}
