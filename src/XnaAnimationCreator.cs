/*
 * Stores a skeletal animation as an ordered list of keyframes, each holding named lines, and
 * blends consecutive keyframes into intermediate poses. Adding, inserting, copying or removing
 * keyframes recomputes each keyframe's start frame as a running sum of FramesEntreKeyFrames, and
 * every lookup by frame number relies on those starts. GetFrame finds the segment holding a
 * fractional frame, takes a copy of its first keyframe and moves each line's values toward the
 * same-named line of the next keyframe, also blending the reference point and its angle. The
 * sequence is saved and loaded as key=value text lines inside tag blocks, with nested script and
 * keyframe blocks. Two small helper classes follow: an image entry whose load method only checks
 * that the file exists, and a name-keyed image list that raises an event for new names.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using System.Linq;

using System.IO;

namespace XnaAnimationCreator
{
    /// <summary>
    /// Esta clase es la que se guarda en las secuencias de animacion, contiene la 
    /// informacion necesaria de un esqueleto para poder "volverlo a animar".
    /// </summary>
	public class SecuenciaDeAnimacion
    {
		/// <summary>
		/// Base skeleton keyed by line name. InsertarSecuenciaAntes and
		/// PegarEsqueletoOriginalEnSecuencia use it as a template, and CambiarNombreDeLinea re-keys
		/// it. It is not assigned in this class, so it must be set before CantidadDeLineas or those
		/// methods are used.
		/// </summary>
		public Dictionary<string, Linea> m_LineasPrincipal;
		public KeyFrameClass[] _cuadrosPreCalculados;
		/// <summary>
		/// Keyframes in playback order; a keyframe's position in this list is its keyframe number.
		/// Each NumeroFrameEmpieza is only valid as of the last call to PutFramesEntreSecuencia or
		/// RefrescarCuadrosEntreSecuencia.
		/// </summary>
		public List<KeyFrameClass> m_CuadrosAnimacion = new List<KeyFrameClass>();

        public ListaDeHitPoints m_HitPoints;
        /// <summary>
        /// Position given to the first keyframe added to an empty list, and to the template
        /// keyframes built from the base skeleton.
        /// </summary>
        public Point ReferencePoint;
        /// <summary>
        /// ReadInfoFromFile stores this name trimmed and upper-cased.
        /// </summary>
        public string NombreDeEstaSecuenciaDeAnimacion = "";
        public PaletaDeSpritesClass PaletaDeSprites { get; set; }

        bool _crearEsqueletoDeFisica;
        public bool CrearEsqueletoDeFisica
        {
            set { _crearEsqueletoDeFisica = value; }
            get { return _crearEsqueletoDeFisica; }
        }

		/// <summary>
		/// Sum of FramesEntreKeyFrames over all keyframes, including the last one. GetFrame and
		/// GetNextFrame use it as the length of the animation.
		/// </summary>
		int m_CantTotFrames;
		int m_totalCuadros;

        #region GETTERS Y SETTERS!

        /// <summary>
        /// Obtiene la cantidad de keyframes que contiene esta secuencia de animacion.
        /// </summary>
		public int TotalKeyFrames
        {
			get
            {
				return m_CuadrosAnimacion.Count;
			}
		}

        /// <summary>
        /// Obtiene la cantidad de frames que contiene esta secuencia de animacion.
        /// En este caso, con los frames en los key frames.
        /// </summary>
        public int TotalFrames
        {
            get
            {
                // Reflects the last recomputation of start frames, not a live count.
                return m_CantTotFrames;
            }
        }

        /// <summary>
        /// Obtiene la cantidad de lineas que contiene el esqueleto original de esta aanim.
        /// </summary>
        public int CantidadDeLineas
        {
            get
            {
                return m_LineasPrincipal.Count;
            }
        }

        /// <summary>
        /// Este componente almacena un script de codigo C# que se usa para ejecutar
        /// todos los cuadros.
        /// </summary>
        public ScriptInfoClass ScriptOnEveryFrameOfSecDeAnim { get; set; }

        /// <summary>
        /// Este componente almacena un script de codigo C# que se usa para ejecutar
        /// al entrar a esta secuencia de animacion
        /// </summary>
        public ScriptInfoClass ScriptOnEnterSecDeAnim { get; set; }

        /// <summary>
        /// Este componente almacena un script de codigo C# que se usa para ejecutar
        /// al salir de esta secuencia de animacion
        /// </summary>
        public ScriptInfoClass ScriptOnExitSecDeAnim { get; set; }

        #endregion

        /// <summary>
        /// Creates one script per execution kind, so each script slot is non-null even when the
        /// file being read has no script block. LineasSeleccionadas and m_LineasPrincipal are left
        /// null.
        /// </summary>
        public SecuenciaDeAnimacion()
        {
            ScriptOnEveryFrameOfSecDeAnim = new ScriptInfoClass(ScriptInfoClass.EjecucionEnum.OnEveryFrame);
            ScriptOnEnterSecDeAnim        = new ScriptInfoClass(ScriptInfoClass.EjecucionEnum.OnEnter);
            ScriptOnExitSecDeAnim         = new ScriptInfoClass(ScriptInfoClass.EjecucionEnum.OnExit);

            // Editor view state starts at fixed defaults. ScrollVars and Zoom are persisted by
            // WriteInfoInFile; LineaEnEdicion and CurrentKeyFrameNumber are not.
            this.ScrollVars         = new Point(200, 180);
            this.LineaEnEdicion     = null;
            this.CurrentKeyFrameNumber = 0;
            this.Zoom               = 100;
            this.PaletaDeSprites    = null;
		}

		public KeyFrameClass this[int index]
        {
			get
            {
				return m_CuadrosAnimacion[index];
			}
		}

        /// <summary>
        /// Obtiene la cantidad total de keyframes que posee esta secuencia de animacion.
        /// </summary>
		public int Count
        {
			get
            {
				return m_CuadrosAnimacion.Count;
			}
		}

        public int GetIndexOf(KeyFrameClass keyFrame)
        {
            // Returns -1 when the keyframe is not in the list.
            return m_CuadrosAnimacion.IndexOf(keyFrame);
        }
        
        /// <summary>
        /// Agrega un keyframe a esta secuencia de animacion.
        /// </summary>
        /// <returns>Indice del keyframe agregado</returns>
        public int AgregarKeyFrame(KeyFrameClass frame)
        {
            // The list stores the result of frame.GetCopy(), not the argument itself.
            KeyFrameClass k = frame.GetCopy();
            // The first keyframe starts at the sequence ReferencePoint with angle 0. Each later
            // keyframe inherits the reference position and angle of the current last keyframe, so
            // it starts where the animation left off.
            if (m_CuadrosAnimacion.Count == 0)
            {
                k.NewPosReferencePoint = new Point(ReferencePoint.X, ReferencePoint.Y);
                k.ReferencePointAngle = 0f;
            }
            else
            {
                k.NewPosReferencePoint = m_CuadrosAnimacion[m_CuadrosAnimacion.Count - 1].NewPosReferencePoint;
                k.ReferencePointAngle = m_CuadrosAnimacion[m_CuadrosAnimacion.Count - 1].ReferencePointAngle;
            }
            // Unlike AgregarSecuencia, this path also gives the new keyframe the sequence's sprite
            // palette.
            k.PaletaDeSprites = this.PaletaDeSprites;
            m_CuadrosAnimacion.Add(k);

            // Gives the new keyframe a span of 1 and recomputes every start. For example, with
            // spans 5 and 3 already present, the new keyframe starts at frame 8 and the total
            // becomes 9.
            PutFramesEntreSecuencia(m_CuadrosAnimacion.Count - 1, 1);
            return m_CuadrosAnimacion.Count - 1;
        }


        /// <summary>
        /// Agrega un keyframe a esta secuencia de animacion.
        /// </summary>
        /// <param name="Lineas">Diccionario que contiene las lineas a agregar al keyframe</param>
        /// <returns>Indice del keyframe agregado</returns>
        public int AgregarSecuencia(Dictionary<string, Linea> Lineas)
        {
            // Each line is stored under its own nombreDeEstaLinea, not under the key it had in the
            // argument dictionary.
            KeyFrameClass k = new KeyFrameClass();

            foreach (Linea line in Lineas.Values)
            {
                k.m_Lineas.Add(line.nombreDeEstaLinea, line.GetCopy());
            }

            if (m_CuadrosAnimacion.Count == 0)
            {
                k.NewPosReferencePoint = new Point(ReferencePoint.X, ReferencePoint.Y);
                k.ReferencePointAngle = 0f;
            }
            else
            {
                k.NewPosReferencePoint = m_CuadrosAnimacion[m_CuadrosAnimacion.Count - 1].NewPosReferencePoint;
                k.ReferencePointAngle = m_CuadrosAnimacion[m_CuadrosAnimacion.Count - 1].ReferencePointAngle;
            }
            m_CuadrosAnimacion.Add(k);

            PutFramesEntreSecuencia(m_CuadrosAnimacion.Count - 1, 1);
            return m_CuadrosAnimacion.Count - 1;
        }


        /// <summary>
        /// Obtiene un keyframe de este secuencia de animacion.
        /// </summary>
        /// <param name="nSec">Indice del keyframe a obtener</param>
        /// <returns>Keyframe con indice nSec</returns>
        public KeyFrameClass ObtenerSecuencia(int nSec)
        {
            return m_CuadrosAnimacion[nSec];
        }

        /// <summary>
        /// Obtiene una copia de un keyframe de esta secuancia, pasandole una posicion al ReferencePoint.
        /// </summary>
        /// <param name="nSec">Indice del keyframe a usar</param>
        /// <param name="ReferencePoint">Nueva posicion del ReferencePoint</param>
        public Dictionary<string, Linea> ObtenerSecuencia_RefRecalculada(int nSec, Point ReferencePoint)
        {
            // Runs on the stored keyframe itself, not on a copy, before its lines are read.
            m_CuadrosAnimacion[nSec].CalcularLinkPoints();

            // The result is keyed case-insensitively. Each new Linea carries only the rotated
            // start and end points and the name; its other properties come from the Linea
            // constructor.
            Dictionary<string, Linea> Lineas = new Dictionary<string, Linea>(StringComparer.OrdinalIgnoreCase);
            foreach (Linea li in m_CuadrosAnimacion[nSec].m_Lineas.Values)
            {
                Point inicio = new Point(0, 0);
                Point final  = new Point(0, 0);

                // Endpoints are rotated by the keyframe's own ReferencePointAngle around the
                // supplied point, not around the sequence ReferencePoint.
                li.getRotatedPointFromRef(m_CuadrosAnimacion[nSec].ReferencePointAngle, ReferencePoint, ref inicio, ref final, false, false);

                Linea li2 = new Linea(inicio, final);
                li2.nombreDeEstaLinea = li.nombreDeEstaLinea;

                Lineas.Add(li.nombreDeEstaLinea, li2);
            }
            return Lineas;
        }


        /// <summary>
        /// Settear la cantidad de frames entre los keyframes que empiezan en la secuencia SecInd
        /// </summary>
        /// <param name="SecInd">Keyframe a settear</param>
        /// <param name="iFrames">Cantidad de frames que lo separan del siguiente keyframe</param>
        public void PutFramesEntreSecuencia(int SecInd, int iFrames)
        {
            int nFrames = 0;

            // Only SecInd's span changes, but the starts of all keyframes after it shift. The loop
            // below therefore rebuilds every start from zero, the same way
            // RefrescarCuadrosEntreSecuencia does.
            m_CuadrosAnimacion[SecInd].FramesEntreKeyFrames = iFrames;

            foreach (KeyFrameClass keyFrame in m_CuadrosAnimacion)
            {
                keyFrame.NumeroFrameEmpieza = nFrames;
                nFrames += keyFrame.FramesEntreKeyFrames;
            }
            m_CantTotFrames = nFrames;
        }


        /// <summary>
        /// Obtener la cantidad de frames entre los keyframes que empiezan de la secuencia SecInd
        /// </summary>
        /// <param name="SecInd">Secuencia a consultar</param>
        /// <returns>Cantidad de frames entre secuencia</returns>
        public int GetFramesEntreSecuencia(int SecInd)
        {
			return m_CuadrosAnimacion[SecInd].FramesEntreKeyFrames;
		}


        /// <summary>
        /// Esta demas, me la olvide de utilizar pero no la borro.
        /// </summary>
        public Dictionary<string, Linea> GetCopyLineasPrincipal()
        {
            // Returns a new, empty, case-insensitive dictionary; nothing from m_LineasPrincipal is
            // added to it.
            Dictionary<string, Linea> Lineas = new Dictionary<string, Linea>(StringComparer.OrdinalIgnoreCase);

            return Lineas;
        }


        /// <summary>
        /// Funcion util para la atenuacion cuadratica de las secuencias de animacion.
        /// </summary>
        private double CuadraticProgress(double progress, double pow, bool inverse)
        {
            // First clamps progress to [0,1]. The non-inverse form eases in and the inverse form
            // eases out. With progress 0.5 and pow 2, this returns 0.25, or 0.75 when inverse.
            if (progress > 1f)
            {
                progress = 1;
            }
            if (progress < 0f)
            {
                progress = 0;
            }

            if (inverse)
            {
                return 1 - Math.Pow(1 - progress, pow);
            }
            else
            {
                return Math.Pow(progress, pow);
            }
        }


        /// <summary>
        /// Gives the pose at a fractional frame. It returns null when there are fewer than two
        /// keyframes or when dFrame is past the total. RefPoint and anguloRefPoint are updated in
        /// place, and InvertH tells the caller to mirror the pose.
        /// </summary>
        public KeyFrameClass GetFrame(double dFrame, ref Point RefPoint, ref double anguloRefPoint, out bool InvertH)
        {
            double dFrac = 0f;
            int cont = 0;
            InvertH = false;

            if (m_CuadrosAnimacion.Count < 2)
                return null;

            if (dFrame > m_CantTotFrames)
                return null;

            // Finds the keyframe whose half-open range [start, start+span) holds dFrame. When no
            // range among the first Count-1 keyframes matches, the loop ends with cont equal to
            // Count-1.
            for (cont = 0; cont < m_CuadrosAnimacion.Count - 1; cont++)
            {
                if ((dFrame >= m_CuadrosAnimacion[cont].NumeroFrameEmpieza) &&
                     dFrame < m_CuadrosAnimacion[cont].NumeroFrameEmpieza + m_CuadrosAnimacion[cont].FramesEntreKeyFrames)
                {
                    break;
                }
            }

            // Clamps so that a next keyframe always exists at cont+1. A frame inside the last
            // keyframe's span, or a negative frame, therefore falls into the final segment.
            if (cont >= m_CuadrosAnimacion.Count - 2) cont = m_CuadrosAnimacion.Count - 2;
            if (cont < 0) cont = 0;

            // Blending below changes the lines of this returned copy in place.
            KeyFrameClass cuadroActual = m_CuadrosAnimacion[cont].GetCopy();
            // An abrupt jump returns the segment's first keyframe unblended. Only the angle is
            // set: RefPoint keeps the caller's value, InvertH stays false, and link points and
            // hitpoints are not recomputed.
            if (cuadroActual.SaltoBruscoEntreCuadros)
            {
                anguloRefPoint = cuadroActual.ReferencePointAngle;
                return cuadroActual;
            }

            // This is the progress within the segment. For example, a segment starting at frame 10
            // with 4 frames gives dFrame 12 a dFrac of 0.5. The division assumes
            // FramesEntreKeyFrames is not zero. Frames in the last keyframe's span hold its pose
            // instead of running past it.
            dFrac = (dFrame - m_CuadrosAnimacion[cont].NumeroFrameEmpieza) / m_CuadrosAnimacion[cont].FramesEntreKeyFrames;
            if (dFrac > 1) dFrac = 1;
            double newFrac = 0;
            // Each line eases on its own. An Atenuacion of exactly 1 means linear, and any other
            // value passes dFrac through CuadraticProgress as an exponent.
            foreach (Linea li in cuadroActual.m_Lineas.Values)
            {
                if (li.Atenuacion == 1)
                    newFrac = dFrac;
                else
                    newFrac = CuadraticProgress(dFrac, li.Atenuacion, li.AtenuacionInversa);
                
                // A line with no same-named line in the next keyframe keeps the values of the
                // current keyframe.
                if (m_CuadrosAnimacion[cont + 1].m_Lineas.ContainsKey(li.nombreDeEstaLinea))
                {
                    Linea other = m_CuadrosAnimacion[cont + 1].m_Lineas[li.nombreDeEstaLinea];

                    // Each value moves by newFrac of the gap. For example, angle 10 toward 30 at
                    // newFrac 0.25 gives 15.
                    li.Angulo += newFrac * (other.Angulo - li.Angulo);
                    li.Distancia += newFrac * (other.Distancia - li.Distancia);
                    li.ScaleXImagen += newFrac * (other.ScaleXImagen - li.ScaleXImagen);
                    li.ScaleYImagen += newFrac * (other.ScaleYImagen - li.ScaleYImagen);
                    li.Opacity += newFrac * (other.Opacity - li.Opacity);
                    li.zOrder += newFrac * (other.zOrder - li.zOrder);

                    // Image offsets and the line's referencePoint are blended only when both
                    // keyframes show the same sprite, or the same sprite animation. Otherwise they
                    // keep the current keyframe's values. The int casts truncate toward zero.
                    if (((li.Contenido == other.Contenido) && (li.Contenido == Linea.TipoDeContenido.Sprite) && (li.NombreDeSpriteCargada == other.NombreDeSpriteCargada)) ||
                        ((li.Contenido == other.Contenido) && (li.Contenido == Linea.TipoDeContenido.SpriteAnim) && (li.NombreDeAnimacionCargada == other.NombreDeAnimacionCargada)))
                    {
						li.imagenOffsetAngulo += newFrac * (other.imagenOffsetAngulo - li.imagenOffsetAngulo);
						li.imagenOffsetXY.X   = (int)(li.imagenOffsetXY.X + newFrac * (other.imagenOffsetXY.X - li.imagenOffsetXY.X));
						li.imagenOffsetXY.Y   = (int)(li.imagenOffsetXY.Y + newFrac * (other.imagenOffsetXY.Y - li.imagenOffsetXY.Y));
						li.referencePoint.X   = (int)(li.referencePoint.X + newFrac * (other.referencePoint.X - li.referencePoint.X));
						li.referencePoint.Y   = (int)(li.referencePoint.Y + newFrac * (other.referencePoint.Y - li.referencePoint.Y));

                        if (li.Contenido == Linea.TipoDeContenido.SpriteAnim)
                        {
                            if (!li.AnimLoopPlay)
                            {
                                // A non-looping animation has its frame index interpolated between
                                // the two keyframes, like the other values.
                                li.CurrentFrame += (newFrac * (other.CurrentFrame - li.CurrentFrame));
                            }
                            else
                            {
                                // For a looping animation, this walks back over the directly
                                // preceding keyframes in which this line plays the same animation
                                // with looping on, to find where the continuous run began.
                                int iCurrentCuadro = cont;
                                int CuadrosAnt = 0;
                                bool bSeguirBuscando = false;

                                do
                                {
                                    bSeguirBuscando = false;
                                    if (iCurrentCuadro > 0)
                                    {
                                        if (m_CuadrosAnimacion[iCurrentCuadro - 1].m_Lineas.ContainsKey(li.nombreDeEstaLinea))
                                        {
                                            if (m_CuadrosAnimacion[iCurrentCuadro - 1].m_Lineas[li.nombreDeEstaLinea].Contenido == Linea.TipoDeContenido.SpriteAnim)
                                            {
                                                if (m_CuadrosAnimacion[iCurrentCuadro - 1].m_Lineas[li.nombreDeEstaLinea].NombreDeAnimacionCargada == li.NombreDeAnimacionCargada)
                                                {
                                                    if (m_CuadrosAnimacion[iCurrentCuadro - 1].m_Lineas[li.nombreDeEstaLinea].AnimLoopPlay)
                                                    {
                                                        iCurrentCuadro--;
                                                        bSeguirBuscando = true;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                } while (bSeguirBuscando);
                                
                                // Adds up the spans of all keyframes before the run, which gives
                                // the frame at which the run started.
                                for (; iCurrentCuadro > 0; iCurrentCuadro--)
                                {
                                    CuadrosAnt += m_CuadrosAnimacion[iCurrentCuadro - 1].FramesEntreKeyFrames;
                                }

                                // Playback time since the run began is scaled by AnimPlaySpeed and
                                // wrapped. For example, with the run at frame 6, dFrame 10, speed
                                // 0.5, starting frame 3 and 8 animation frames: (int)(4*0.5)=2,
                                // 2+3=5, 5%8=5.
                                li.CurrentFrame = ((int)((dFrame - CuadrosAnt) * li.AnimPlaySpeed) + li.CurrentFrame) % (int)li.Animacion.TotalFrames;
                            }
                        }
                    }

                    // Only lines with estaLinkeado false have their start position blended here.
                    if (!li.estaLinkeado)
						li.Move(new Point((int)(li.Inicio.X + newFrac * (other.Inicio.X - li.Inicio.X)), (int)(li.Inicio.Y + newFrac * (other.Inicio.Y - li.Inicio.Y))));
                }
            }

            if (cont >= m_CuadrosAnimacion.Count - 1)
            {
                RefPoint.X = m_CuadrosAnimacion[cont].NewPosReferencePoint.X;
                RefPoint.Y = m_CuadrosAnimacion[cont].NewPosReferencePoint.Y;
                anguloRefPoint = m_CuadrosAnimacion[cont].ReferencePointAngle;
            }
            else
            {
                // Convert.ToInt32 rounds to the nearest integer with ties to even, so a step of
                // 5*0.5=2.5 adds 2. The line offsets above truncate instead. newFrac is the value
                // left by the last line in the loop, or 0 when the keyframe has no lines.
                RefPoint.X = m_CuadrosAnimacion[cont].NewPosReferencePoint.X + Convert.ToInt32((m_CuadrosAnimacion[cont + 1].NewPosReferencePoint.X - m_CuadrosAnimacion[cont].NewPosReferencePoint.X) * newFrac);
                RefPoint.Y = m_CuadrosAnimacion[cont].NewPosReferencePoint.Y + Convert.ToInt32((m_CuadrosAnimacion[cont + 1].NewPosReferencePoint.Y - m_CuadrosAnimacion[cont].NewPosReferencePoint.Y) * newFrac);
                anguloRefPoint = m_CuadrosAnimacion[cont].ReferencePointAngle + (m_CuadrosAnimacion[cont + 1].ReferencePointAngle - m_CuadrosAnimacion[cont].ReferencePointAngle) * newFrac;
            }

            // Mirroring comes from the segment's first keyframe and is not blended.
            InvertH = m_CuadrosAnimacion[cont].InvertidoHorizontal;
            // Link points are recomputed from the blended lines first, and hitpoints after that.
            cuadroActual.CalcularLinkPoints();
            cuadroActual.RecalcularHitpoints(false);
            return cuadroActual;
        }


        /// <summary>
        /// Se usa en la secuencia de titulo solamente!
        /// </summary>
        public bool GetFrameTransition(KeyFrameClass startFrame, KeyFrameClass endFrame, KeyFrameClass outFrame, float currentFrame, float totalFrames, ref Point RefPoint, ref double anguloRefPoint, out bool InvertH)
        {
            // Blends two given keyframes into outFrame, which the caller supplies, linearly by
            // currentFrame/totalFrames with no per-line easing. outFrame is overwritten with
            // startFrame even when the method then returns false.
            outFrame.CopyFrom(startFrame);

            // This refers to outFrame's own dictionary, so the changes below land in outFrame.
            Dictionary<string, Linea> Lineas = outFrame.m_Lineas;

            double dFrac = 0;
            // cont stays 0. The looping-animation walk-back below finds no earlier keyframe,
            // CuadrosAnt stays 0, and the loop frame is computed from currentFrame directly.
            int cont = 0;
            InvertH = false;

            // Returns false before RefPoint, anguloRefPoint or any line is blended.
            if (currentFrame > totalFrames)
                return false;

            dFrac = currentFrame / totalFrames;

            foreach (Linea li in Lineas.Values)
            {
                // Lines missing from endFrame keep the values of startFrame.
                if (endFrame.m_Lineas.ContainsKey(li.nombreDeEstaLinea))
                {
                    Linea other = endFrame.m_Lineas[li.nombreDeEstaLinea];

                    li.Angulo += dFrac * (other.Angulo - li.Angulo);
                    li.Distancia += dFrac * (other.Distancia - li.Distancia);
                    li.ScaleXImagen += dFrac * (other.ScaleXImagen - li.ScaleXImagen);
                    li.ScaleYImagen += dFrac * (other.ScaleYImagen - li.ScaleYImagen);
                    li.Opacity += (dFrac * (other.Opacity - li.Opacity));
                    li.zOrder += dFrac * (other.zOrder - li.zOrder);

                    // Same rule as in GetFrame: offsets and referencePoint are blended only when
                    // both frames show the same sprite or the same animation.
                    if (((li.Contenido == other.Contenido) && (li.Contenido == Linea.TipoDeContenido.Sprite) && (li.NombreDeSpriteCargada == other.NombreDeSpriteCargada)) ||
                        ((li.Contenido == other.Contenido) && (li.Contenido == Linea.TipoDeContenido.SpriteAnim) && (li.NombreDeAnimacionCargada == other.NombreDeAnimacionCargada)))
                    {
                        li.imagenOffsetAngulo += dFrac * (other.imagenOffsetAngulo - li.imagenOffsetAngulo);
                        li.imagenOffsetXY.X = (int)(li.imagenOffsetXY.X + dFrac * (other.imagenOffsetXY.X - li.imagenOffsetXY.X));
                        li.imagenOffsetXY.Y = (int)(li.imagenOffsetXY.Y + dFrac * (other.imagenOffsetXY.Y - li.imagenOffsetXY.Y));
                        li.referencePoint.X = (int)(li.referencePoint.X + dFrac * (other.referencePoint.X - li.referencePoint.X));
                        li.referencePoint.Y = (int)(li.referencePoint.Y + dFrac * (other.referencePoint.Y - li.referencePoint.Y));

                        if (li.Contenido == Linea.TipoDeContenido.SpriteAnim)
                        {
                            if (!li.AnimLoopPlay)
                            {
                                li.CurrentFrame += dFrac * (other.CurrentFrame - li.CurrentFrame);
                            }
                            else
                            {
                                int iCurrentCuadro = cont;
                                int CuadrosAnt = 0;
                                bool bSeguirBuscando = false;

                                do
                                {
                                    bSeguirBuscando = false;
                                    if (iCurrentCuadro > 0)
                                    {
                                        if (m_CuadrosAnimacion[iCurrentCuadro - 1].m_Lineas.ContainsKey(li.nombreDeEstaLinea))
                                        {
                                            if (m_CuadrosAnimacion[iCurrentCuadro - 1].m_Lineas[li.nombreDeEstaLinea].Contenido == Linea.TipoDeContenido.SpriteAnim)
                                            {
                                                if (m_CuadrosAnimacion[iCurrentCuadro - 1].m_Lineas[li.nombreDeEstaLinea].NombreDeAnimacionCargada == li.NombreDeAnimacionCargada)
                                                {
                                                    if (m_CuadrosAnimacion[iCurrentCuadro - 1].m_Lineas[li.nombreDeEstaLinea].AnimLoopPlay)
                                                    {
                                                        iCurrentCuadro--;
                                                        bSeguirBuscando = true;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                } while (bSeguirBuscando);

                                for (; iCurrentCuadro > 0; iCurrentCuadro--)
                                {
                                    CuadrosAnt += m_CuadrosAnimacion[iCurrentCuadro - 1].FramesEntreKeyFrames;
                                }

                                li.CurrentFrame = ((int)((currentFrame - CuadrosAnt) * li.AnimPlaySpeed) + li.CurrentFrame) % (int)li.Animacion.TotalFrames;
                            }
                        }
                    }

                    if (!li.estaLinkeado)
                        li.Move(new Point((int)(li.Inicio.X + dFrac * (other.Inicio.X - li.Inicio.X)), (int)(li.Inicio.Y + dFrac * (other.Inicio.Y - li.Inicio.Y))));
                }
            }

            // Because cont is 0, this branch is taken only when the sequence has at most one
            // keyframe. RefPoint then takes startFrame's position unblended.
            if (cont >= m_CuadrosAnimacion.Count - 1)
            {
                RefPoint.X = startFrame.NewPosReferencePoint.X;
                RefPoint.Y = startFrame.NewPosReferencePoint.Y;
                anguloRefPoint = startFrame.ReferencePointAngle;
            }
            else
            {
                RefPoint.X = startFrame.NewPosReferencePoint.X + Convert.ToInt32((endFrame.NewPosReferencePoint.X - startFrame.NewPosReferencePoint.X) * dFrac);
                RefPoint.Y = startFrame.NewPosReferencePoint.Y + Convert.ToInt32((endFrame.NewPosReferencePoint.Y - startFrame.NewPosReferencePoint.Y) * dFrac);
                anguloRefPoint = startFrame.ReferencePointAngle + (endFrame.ReferencePointAngle - startFrame.ReferencePointAngle) * dFrac;
            }

            // Mirroring comes from startFrame.
            InvertH = startFrame.InvertidoHorizontal;
            return true;
        }


        /// <summary>
        /// Funcion que actualiza el nombre de una linea que pertenece o no a un esqueleto
        /// principal.
        /// </summary>
        /// <param name="ViejoNombre">Viejo nombre de la linea</param>
        /// <param name="NuevoNombre">Nuevo nombre de la linea</param>
		public void CambiarNombreDeLinea(string ViejoNombre, string NuevoNombre)
        {
            // Link references in the base skeleton are repointed first, matched
            // case-insensitively. After that the base entry is re-keyed, and each keyframe renames
            // its own copy.
            foreach (Linea line in m_LineasPrincipal.Values)
            {
                if (string.Compare(line.nombreLineaQueLinkea, ViejoNombre, true) == 0)
                    line.nombreLineaQueLinkea = NuevoNombre;
            }

            // Throws if ViejoNombre is not in the base skeleton. If NuevoNombre already names
            // another line, Add throws after the old entry has been removed.
            Linea LineaCopy = m_LineasPrincipal[ViejoNombre];
            m_LineasPrincipal.Remove(ViejoNombre);

            LineaCopy.nombreDeEstaLinea = NuevoNombre;
            
            m_LineasPrincipal.Add(NuevoNombre, LineaCopy);

            foreach (KeyFrameClass kc in m_CuadrosAnimacion)
            {
				kc.CambiarNombreLinea(ViejoNombre, NuevoNombre);
            }
		}


        /// <summary>
        /// Funcion para actualizar el offsetXY y offsetAngulo que utiliza una linea
        /// para dibujarse a si misma.
        /// </summary>
        /// <param name="ViejoNombre">Viejo nombre de la linea</param>
        /// <param name="NewOffsetXY">Nuevo offsetXY</param>
        /// <param name="NewOffsetAngulo">Nuevo angulo de offset</param>
		public void ActualizarOffsetInfoEnLineas(string ViejoNombre, Point NewOffsetXY, double NewOffsetAngulo)
        {
            // Throws if the name is absent from the base skeleton. Otherwise the base skeleton is
            // updated first, then every keyframe.
            m_LineasPrincipal[ViejoNombre].imagenOffsetAngulo = NewOffsetAngulo;
            m_LineasPrincipal[ViejoNombre].imagenOffsetXY = NewOffsetXY;

            foreach (KeyFrameClass kc in m_CuadrosAnimacion)
            {
                kc.ActualizarOffsetInfoEnLineas(ViejoNombre, NewOffsetXY, NewOffsetAngulo);
            }
        }


        /// <summary>
        /// Cuando se editan las posiciones de las lineas de un keyframe y se crea un
        /// cuadro con las diferencias de posicion de las mismas, se debe refrescar
        /// con esta funcion para que se actualice la info del nuevo keyframe.
        /// </summary>
		public void RefrescarCuadrosEntreSecuencia()
        {
			// Start frames are a running sum of spans. Spans 4, 2 and 3 give starts 0, 4 and 6 and
			// a total of 9. An empty list gives a total of 0.
			int iNum = 0;

			foreach (KeyFrameClass keyFrame in m_CuadrosAnimacion)
            {
				keyFrame.NumeroFrameEmpieza = iNum;
				iNum += keyFrame.FramesEntreKeyFrames;
			}
			
            m_CantTotFrames = iNum;
		}


        /// <summary>
        /// Inserta una secuencia antes de la secuencia iSecNum.
        /// </summary>
        /// <param name="iSecNum">Keyframe  antes del cual se agregara la secuencia nueva</param>
        public void InsertarSecuenciaAntes(int iSecNum, bool bUsarLineaPrincipalComoRelleno)
        {
            KeyFrameClass nFrame;

            // With the flag set, a template keyframe is built on the base skeleton with span 1,
            // the sequence ReferencePoint and angle 0, and is inserted through GetCopy. The
            // template does not get the sprite palette.
            if (bUsarLineaPrincipalComoRelleno)
            {
                nFrame = new KeyFrameClass();
                nFrame.m_Lineas = m_LineasPrincipal;
                nFrame.FramesEntreKeyFrames = 1;

                nFrame.NewPosReferencePoint = new Point(this.ReferencePoint.X, ReferencePoint.Y);
                nFrame.ReferencePointAngle = 0f;

                m_CuadrosAnimacion.Insert(iSecNum, nFrame.GetCopy());
            }
            else
            {
                // Without the flag, the keyframe currently at iSecNum is duplicated in front of
                // itself. iSecNum must therefore name an existing keyframe, while the flagged path
                // also accepts iSecNum equal to Count.
                m_CuadrosAnimacion.Insert(iSecNum, m_CuadrosAnimacion[iSecNum].GetCopy());
            }

            this.RefrescarCuadrosEntreSecuencia();
        }


        /// <summary>
        /// Copia la informacion de una secuencia a otra.
        /// </summary>
        /// <param name="iSecOrigen">Indice de la secuencia a copiar</param>
        /// <param name="iSecDestino">Indice de la secuencia de destino</param>
        public void CopiarDeUnaSecuenciaAOtra(int iSecOrigen, int iSecDestino)
        {
            // Starts are recomputed because the copied span may differ from the span it replaces.
            m_CuadrosAnimacion[iSecDestino] = m_CuadrosAnimacion[iSecOrigen].GetCopy();
            this.RefrescarCuadrosEntreSecuencia();
        }


        /// <summary>
        /// Pose el esqueleto principal sobre una secuencia de animacion.
        /// </summary>
        /// <param name="iSecDest">Indice de la secuencia en la que se pondra el esqueleto.</param>
        public void PegarEsqueletoOriginalEnSecuencia(int iSecDest)
        {
            KeyFrameClass nFrame;

            nFrame = new KeyFrameClass();
            // The template is built on the base skeleton with the sequence ReferencePoint and
            // angle 0. Its span is whatever a new KeyFrameClass holds. Unlike
            // CopiarDeUnaSecuenciaAOtra, this method does not call RefrescarCuadrosEntreSecuencia.
            nFrame.m_Lineas = m_LineasPrincipal;

            nFrame.NewPosReferencePoint = this.ReferencePoint;
            nFrame.ReferencePointAngle = 0f;

            m_CuadrosAnimacion[iSecDest] = nFrame.GetCopy();
        }


        /// <summary>
        /// Borra la secuencia iSecId
        /// </summary>
        /// <param name="iSecId">Indice del keyframe a borrar</param>
        public void BorrarSecuencia(int iSecId)
        {
            // Throws for an index outside the list. Later keyframes shift down by one, and their
            // starts are recomputed.
            m_CuadrosAnimacion.RemoveAt(iSecId);
            this.RefrescarCuadrosEntreSecuencia();
        }


        /// <summary>
        /// Funcion util para el juego.
        /// Caluca el proximo frame a mostrar, dependiendo de iCurFrame.
        /// </summary>
        /// <param name="iCurFrame">Frame actual</param>
        /// <returns>Proximo frame</returns>
        public int GetNextFrame(int iCurFrame)
        {
            // Recomputes starts first, so the total is current. The frame then advances by one and
            // wraps: with a total of 9, frame 8 returns 0. With a total of 0, every input returns
            // 0.
            this.RefrescarCuadrosEntreSecuencia();

            iCurFrame++;

            if (iCurFrame >= m_CantTotFrames)
            {
                iCurFrame = 0;
            }
            return iCurFrame;
        }


        /// <summary>
        /// Obtiene el primer keyframe que componene esta secuencia de animacion.
        /// </summary>
        /// <returns>Primer keyframe de esta aanim.</returns>
        public KeyFrameClass GetFirstKeyFrameOfSecuencia()
        {
            // Throws when the sequence has no keyframes.
            return m_CuadrosAnimacion[0];
        }


        /// <summary>
        /// Obtiene el frame donde se encuentra en label
        /// </summary>
        /// <param name="label">Label buscado</param>
        /// <returns>Indice del frame donde esta el label</returns>
        public int GetFrameNumberOfLabel(string label)
        {
            // Matches labels case-insensitively and returns the start frame of the first match,
            // not its keyframe index. Returns -1 when nothing matches.
            foreach (KeyFrameClass key in m_CuadrosAnimacion)
            {
                if (string.Compare(key.KeyFrameLabel, label, true) == 0)
                {
                    return key.NumeroFrameEmpieza;
                }
            }

            return -1;
        }


        /// <summary>
        /// Uses the same search as GetFrame but without its clamp. Any frame outside the first
        /// Count-1 ranges, whether negative, inside the last span or past the end, gives the last
        /// keyframe. For example, with starts 0, 4, 6 and spans 4, 2, 3, frame 5 gives keyframe 1
        /// and frames 7 and 20 give keyframe 2. An empty list throws.
        /// </summary>
        public KeyFrameClass GetKeyFrameOfFrameNumber(int frame)
        {
            int cont = 0;

            for (cont = 0; cont < m_CuadrosAnimacion.Count - 1; cont++)
            {
                if ((frame >= m_CuadrosAnimacion[cont].NumeroFrameEmpieza) &&
                     frame < m_CuadrosAnimacion[cont].NumeroFrameEmpieza + m_CuadrosAnimacion[cont].FramesEntreKeyFrames)
                {
                    break;
                }
            }

            return m_CuadrosAnimacion[cont];
        }

        /// <summary>
        /// Obtiene el numero de keyframe que contiene al frame solicitado, Overload con el numero del key frame.
        /// </summary>
        public KeyFrameClass GetKeyFrameOfFrameNumber(int frame, out int keyFrame)
        {
            int cont = 0;

            for (cont = 0; cont < m_CuadrosAnimacion.Count - 1; cont++)
            {
                if ((frame >= m_CuadrosAnimacion[cont].NumeroFrameEmpieza) &&
                     frame < m_CuadrosAnimacion[cont].NumeroFrameEmpieza + m_CuadrosAnimacion[cont].FramesEntreKeyFrames)
                {
                    break;
                }
            }

            // The index reported here is the same cont used for the lookup, so it always matches
            // the returned keyframe.
            keyFrame = cont;
            return m_CuadrosAnimacion[cont];
        }


        /// <summary>
        /// Obtiene el numero del keyframe que contiene al frame solicitado.
        /// </summary>
        /// <param name="frame">Frame solicitado</param>
        public int GetKeyFrameNumOfFrameNumber(int frame)
        {
            // Uses the same search as GetKeyFrameOfFrameNumber but does no list access, so an
            // empty list returns 0 instead of throwing.
            int cont = 0;
            for (cont = 0; cont < m_CuadrosAnimacion.Count - 1; cont++)
            {
                if ((frame >= m_CuadrosAnimacion[cont].NumeroFrameEmpieza) &&
                     frame < m_CuadrosAnimacion[cont].NumeroFrameEmpieza + m_CuadrosAnimacion[cont].FramesEntreKeyFrames)
                {
                    break;
                }
            }
            return cont;
        }




        /// <summary>
        /// Editor view and selection state. Only ScrollVars and Zoom go into the file.
        /// </summary>
        public Point ScrollVars { get; set; }
        public List<Linea> LineasSeleccionadas { get; set; }
        public Linea LineaEnEdicion { get; set; }
        public int CurrentKeyFrameNumber { get; set; }
        public double Zoom { get; set; }

        /// <summary>
        /// Writes an opening tag and key=value lines, then the script blocks in the order OnEnter,
        /// OnEveryFrame, OnExit, then one block per keyframe, then the closing tag.
        /// ReadInfoFromFile has no case for TotalSecuencias, so that line is skipped on reading.
        /// </summary>
        public void WriteInfoInFile(StreamWriter w)
        {
            w.WriteLine("<SECUENCIADEANIMACION>");
            // The name is written as is. The reader keeps only the text between the first and
            // second '=', so anything after a second '=' is lost.
            w.WriteLine("NombreDeEstaSecuenciaDeAnimacion=" + this.NombreDeEstaSecuenciaDeAnimacion);
            w.WriteLine("m_CantTotFrames=" + this.m_CantTotFrames);
            w.WriteLine("m_totalCuadros=" + this.m_totalCuadros);
            w.WriteLine("TotalSecuencias=" + this.TotalKeyFrames);
            w.WriteLine("ScrollVarsX=" + this.ScrollVars.X);
            w.WriteLine("ScrollVarsY=" + this.ScrollVars.Y);
            // Zoom is formatted with the same culture that ReadInfoFromFile uses to parse it.
            w.WriteLine("Zoom=" + this.Zoom.ToString(Culture.Get));
            // bool.ToString writes True or False, which bool.Parse accepts on reading.
            w.WriteLine("CrearEsqueletoDeFisica=" + this.CrearEsqueletoDeFisica);
            
            this.ScriptOnEnterSecDeAnim.WriteInfoInFile(w);
            this.ScriptOnEveryFrameOfSecDeAnim.WriteInfoInFile(w);
            this.ScriptOnExitSecDeAnim.WriteInfoInFile(w);

            foreach (KeyFrameClass kc in m_CuadrosAnimacion)
            {
                kc.WriteInfoInFile(w);
            }

            w.WriteLine("</SECUENCIADEANIMACION>");
        }

        /// <summary>
        /// Clears the keyframes and then reads lines until the closing tag (trimmed,
        /// case-insensitive) or the end of the stream. Nested script and keyframe readers consume
        /// their own blocks from the same reader. PaletaDeSprites must be set before this call,
        /// because each keyframe receives it before reading.
        /// </summary>
        public void ReadInfoFromFile(StreamReader r)
        {
            char[] sep = { '=' };
            string[] valSep;
            string line = "";

            this.m_CuadrosAnimacion.Clear();

            do
            {
                if (r.EndOfStream)
                {
                    return;
                }

                line = r.ReadLine();
                valSep = line.Split(sep);

                if (valSep.Length == 0)
                {
                    valSep = new string[1];
                    valSep[0] = "";
                }

                // Only the text before the first '=' is compared, lowercased. Unknown keys are
                // ignored. The lines are not trimmed here, so a tag line with leading spaces does
                // not match.
                switch (valSep[0].ToLower())
                {
                    case "nombredeestasecuenciadeanimacion":
                        if (valSep.Length > 1)
                            NombreDeEstaSecuenciaDeAnimacion = valSep[1].Trim().ToUpper();
						break;
                    case "m_canttotframes" :
						// Every case except the name indexes valSep[1], so a key line without '='
						// throws, as does an unparsable number. After any keyframe is read, this
						// stored total is replaced by the recomputed one.
						m_CantTotFrames = int.Parse(valSep[1], Culture.Get);
						break;
                    case "m_totalcuadros":
						m_totalCuadros = int.Parse(valSep[1], Culture.Get);
						break;
                    case "scrollvarsx":
                        this.ScrollVars = new Point(int.Parse(valSep[1], Culture.Get), this.ScrollVars.Y);                    
                        break;
                    case "scrollvarsy":
                        this.ScrollVars = new Point(this.ScrollVars.X, int.Parse(valSep[1], Culture.Get));
                        break;
                    case "zoom":
                        this.Zoom = double.Parse(valSep[1], Culture.Get);
                        break;
                    case "crearesqueletodefisica":
                        this.CrearEsqueletoDeFisica = bool.Parse(valSep[1]);
                        break;
                    case "<script>":
                        {
                            ScriptInfoClass script = new ScriptInfoClass();
                            script.ReadInfoFromFile(r);
                            // The script's own execution kind chooses its slot. A kind not listed
                            // here is dropped, and the slot keeps its previous script.
                            switch (script.Ejecucion)
                            {
                                case ScriptInfoClass.EjecucionEnum.OnEnter:
                                    this.ScriptOnEnterSecDeAnim = script;
                                    break;

                                case ScriptInfoClass.EjecucionEnum.OnEveryFrame:
                                    this.ScriptOnEveryFrameOfSecDeAnim = script;
                                    break;

                                case ScriptInfoClass.EjecucionEnum.OnExit:
                                    this.ScriptOnExitSecDeAnim = script;
                                    break;
                            }
                        }
                        break;

                    case "<keyframe>":
						KeyFrameClass kCur = new KeyFrameClass();
                        // The palette is assigned before ReadInfoFromFile runs on the keyframe.
                        kCur.PaletaDeSprites = this.PaletaDeSprites;
						kCur.ReadInfoFromFile(r);
						m_CuadrosAnimacion.Add(kCur);
                        // Start frames are recomputed after each keyframe, so the totals stay
                        // current as keyframes are appended.
                        this.RefrescarCuadrosEntreSecuencia();
						break;
                }
            } while (String.Compare(line.Trim(), "</SECUENCIADEANIMACION>", true) != 0);
        }
    }

    /// <summary>
    /// Esta clase se usa en XnaAnimCreator, es aparte del esqueleto principal de una secuencia de animacion.
    /// Se usa para almacenar un keyframe en el control CtlSkeletorLineas
    /// </summary>
    public class Esqueleto 
    {
        /// <summary>
        /// m_lineas starts null; the constructor does not create it.
        /// </summary>
        public List<Linea> m_lineas;
        public Point m_ReferencePoint = new Point(0, 0);

        public Esqueleto()
        {

        }
    }



    /// <summary>
    /// Pairs a lookup name with a file path.
    /// </summary>
    public class Imagen
    {
        public string NombreImagen = "";
        public string PathToImagen = "";

        public Imagen()
        {
            NombreImagen = "";
            PathToImagen = "";
        }

        /// <summary>
        /// PathToImagen keeps its field initializer value.
        /// </summary>
        public Imagen(string Nombre)
        {
            NombreImagen = Nombre;
        }

        /// <summary>
        /// Loads nothing; it only checks existence. It returns true when the full path exists, or
        /// when the bare file name exists relative to the current working directory. It returns
        /// false otherwise, or when either check throws.
        /// </summary>
        public bool CargarImagenDesdeFile()
        {
            try
            {
                if (!File.Exists(this.PathToImagen))
                {
                    if (!File.Exists(Path.GetFileName(this.PathToImagen)))
                        return false;
                }
            }
            catch (Exception)
            {
                return false;
            }

            return true;
        }
    }


    public class ListaDeImagenes
    {
        /// <summary>
        /// Keys compare case-insensitively, so names that differ only in case count as the same
        /// image.
        /// </summary>
        public Dictionary<string, Imagen> m_ListaDeImagenes = new Dictionary<string, Imagen>(StringComparer.OrdinalIgnoreCase);

        public ListaDeImagenes()
        {

        } 

        /// <summary>
        /// Scans the keys for a case-insensitive match of equal length, then reads the dictionary
        /// by the given name. It returns null when there is no match. A null Nombre throws once at
        /// least one key exists.
        /// </summary>
        public Imagen BuscarImagenPorNombre(string Nombre)
        {
            IEnumerable<string> query;
            
            query = this.m_ListaDeImagenes.Keys.Where(clave => ((clave.Length == Nombre.Length) && StringComparer.OrdinalIgnoreCase.Equals(clave, Nombre)));
            
            if (query.Count() >= 1)
                return m_ListaDeImagenes[Nombre];
            else
                return null;
        }

        public void AgregarImagen(Imagen img)
        {
            // A name already present, in any casing, is replaced without raising ImagenAgregada.
            // The stored key keeps its original casing.
            if (m_ListaDeImagenes.ContainsKey(img.NombreImagen))
            {
                m_ListaDeImagenes[img.NombreImagen] = img;
                return;
            }

            m_ListaDeImagenes.Add(img.NombreImagen, img);

            // The event fires only for names that were not already in the list, after the image
            // has been added.
            if(ImagenAgregada != null)
                ImagenAgregada(this, img);
        }

        public void BorrarImagenPorNombre(string Nombre)
        {            
            // Does nothing when the name is absent.
            this.m_ListaDeImagenes.Remove(Nombre);
        }

        public delegate void ImagenAgregadaDelegate(object sender, Imagen i);
        /// <summary>
        /// Raised by AgregarImagen only for new names, not when an existing entry is replaced.
        /// </summary>
        public event ImagenAgregadaDelegate ImagenAgregada;
    }
}
