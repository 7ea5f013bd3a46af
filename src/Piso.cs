using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace XnaAnimationCreator
{
    public class Piso
    {
        #region Enums
        public enum TraspasableHorizontalmente
        {
            NoTraspasable,
            DeIzquierdaADerecha,
            DeDerechaAIzquierda,
            EnAmbasDirecciones
        }

        public enum TraspasableVerticalmente
        {
            NoTraspasable,
            DeArrivaHaciaAvajo,
            DeAbajoHaciaArriva,
            EnAmbasDirecciones
        }
        #endregion

        #region Attributes
        string m_CapaAsociada = "";
        List<Segmento> m_segmentos = new List<Segmento>();
        #endregion

        #region Constructors
        public Piso()
        {
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Names are compared ignoring case, so "Seg1" and "SEG1" count as the same segment.
        /// </summary>
        public bool ExisteNombre(string nombre)
        {
            foreach (Segmento seg in Segmentos)
            {
                if (string.Compare(nombre, seg.Name, true) == 0)
                    return true;
            }

            return false;
        }

        public Segmento GetSegmentoByName(string nombre)
        {
            foreach (Segmento seg in Segmentos)
            {
                if (string.Compare(nombre, seg.Name, true) == 0)
                    return seg;
            }

            return null;
        }

        /// <summary>
        /// Aplica el valor de IsPath al segmento y a los siguientes que estan linkeados a el
        /// </summary>
        public void ApplyPath(Segmento seg, bool value)
        {
            seg.IsPath = value;

            // A segment that is not in this floor's list has only its own flag changed; no
            // following segments are touched.
            int index = Segmentos.IndexOf(seg);
            if (index >= 0)
            {
                // Walks forward while each segment is linked to the one before it and stops at the
                // first unlinked one. With A, B(linked), C(linked), D(unlinked), setting A changes
                // A, B and C.
                for (index++; index < Segmentos.Count && Segmentos[index].LinkeadoAlAnterior; index++)
                    Segmentos[index].IsPath = value;
            }
        }

        /// <summary>
        /// Devuelve el segmento con ese nombre y los siguientes linkeados que forman parte del camino
        /// </summary>
        public List<Segmento> GetPath(string nombre)
        {
            List<Segmento> path = new List<Segmento>();
            bool encontrado = false;

            foreach (Segmento seg in Segmentos)
            {
                if (string.Compare(seg.Name, nombre, true) == 0)
                {
                    // If more than one segment has the name, every matching segment is added and
                    // the walk goes on from the last match.
                    path.Add(seg);
                    encontrado = true;
                }
                else if (encontrado)
                {
                    // The path ends at the first segment that is either unlinked or not marked
                    // IsPath, even if later segments are linked.
                    if (!seg.LinkeadoAlAnterior || !seg.IsPath)
                        break;

                    path.Add(seg);
                }
            }

            return path;
        }

        public Segmento CrearSegmentoPegadoAlAnterior(Point P, TraspasableHorizontalmente flagHorizontal, TraspasableVerticalmente flagVertical)
        {
            // Needs at least one segment to attach to; with an empty list nothing is added and
            // null is returned.
            if (m_segmentos.Count > 0)
            {
                Segmento anterior = m_segmentos[m_segmentos.Count - 1];
                Segmento seg = new Segmento();
                seg.LinkeadoAlAnterior = true;
                // Starts where the last segment ends, so the chain has no gaps even if the last
                // segment was created individually.
                seg.P1 = anterior.P2;
                seg.P2 = P;
                seg.FlagHorizontal = flagHorizontal;
                seg.FlagVertical = flagVertical;
                Segmentos.Add(seg);
                return seg;
            }

            return null;
        }

        public Segmento CrearSegmentoIndividual(Point P1, Point P2, TraspasableHorizontalmente flagHorizontal, TraspasableVerticalmente flagVertical)
        {
            Segmento seg = new Segmento();
            seg.P1 = P1;
            seg.P2 = P2;
            seg.LinkeadoAlAnterior = false;
            seg.FlagHorizontal = flagHorizontal;
            seg.FlagVertical = flagVertical;
            Segmentos.Add(seg);
            return seg;
        }

        /// <summary>
        /// Returns the first segment in list order within the distance, not the closest one; null
        /// if none is close enough.
        /// </summary>
        public Segmento GetSegmentoForPosition(Point Punto, double DistanciaMinima)
        {
            foreach (Segmento seg in m_segmentos)
            {
                if (Linea.GetDistanceFromPointToLine(Punto, seg.P1, seg.P2) <= DistanciaMinima)
                    return seg;
            }

            return null;
        }

        #endregion

        #region Getters and Setters
        public string CapaAsociada
        {
            get { return m_CapaAsociada; }
            set { m_CapaAsociada = value; }
        }

        public List<Segmento> Segmentos
        {
            get { return m_segmentos; }
        }
        #endregion

        #region Segmento Class
        /// <summary>
        /// BoundBox, A, C and Perpendicular are not kept in step with P1 and P2;
        /// ActualizarBoundBoxAndLineInfo must be called after the endpoints change.
        /// </summary>
        public class Segmento
        {
            #region Attributes

            Rectangle _boundBox = new Rectangle();
            double _a;
            double _c;
            bool _perpendicular;
            string _name = "";
            bool _enabled = true;
            bool _isPath;
            #endregion

            #region Getters and Setters
            /// <summary>
            /// La caja para verificar colisiones optimisadas
            /// </summary>
            public Rectangle BoundBox
            {
                get { return _boundBox; }
            }
            /// <summary>
            /// Pendiente de la linea
            /// </summary>
            public double A
            {
                get { return _a; }
            }

            public double C
            {
                get { return _c; }
            }

            /// <summary>
            /// Si el segmento es perpediculiar al plano (Ej: Vertical)
            /// </summary>
            public bool Perpendicular
            {
                get { return _perpendicular; }
                set { _perpendicular = value; }
            }
            public string Name
            {
                get { return _name; }
                set { _name = value; }

            }
            /// <summary>
            /// Active el segmento o no
            /// </summary>
            public bool Enabled
            {
                get { return _enabled; }
                set { _enabled = value; }
            }
            /// <summary>
            /// Verdadero Indica si el segmento forma parte de un "Camino", sino forma uin obstaculo para pasar.
            /// </summary>
            public bool IsPath
            {
                get { return _isPath; }
                set { _isPath = value; }
            }
            /// <summary>
            /// Punto Inicial
            /// </summary>
            public Point P1 { get; set; }
            // <summary>
            /// Punto Final
            /// </summary>
            public Point P2 { get; set; }

            /// <summary>
            /// Pone si el segmento es traspasable o no. Y de que direccion lo es
            /// </summary>
            public TraspasableVerticalmente FlagVertical { get; set; }
            /// <summary>
            /// Pone si el segmento es traspasable o no. Y de que direccion lo es
            /// </summary>
            public TraspasableHorizontalmente FlagHorizontal { get; set; }

            /// <summary>
            /// Indica si el segundo extremo del segmento es el que se uso para definirlo como pendiente inicial para el proximo
            /// por defecto es falso, y cuando se agrega el segmento al poner ADD indica si se linkea al anterior
            /// </summary>
            public bool LinkeadoAlAnterior { get; set; }
            #endregion


            #region Constructors
            /// <summary>
            /// Both endpoints start at the origin and the segment blocks crossing in both axes
            /// until its flags are set.
            /// </summary>
            public Segmento()
            {
                P1 = new Point(0, 0);
                P2 = new Point(0, 0);
                FlagHorizontal = TraspasableHorizontalmente.NoTraspasable;
                FlagVertical = TraspasableVerticalmente.NoTraspasable;
                LinkeadoAlAnterior = false;
            }

            #endregion

            #region Public Methods

            public void ActualizarBoundBoxAndLineInfo()
            {
                //Actualizamos la Caja (para verificaciones optimisadas)
                //Setear la posicion: 

                if (P1.X > P2.X)
                    _boundBox.X = P2.X;
                else
                    _boundBox.X = P1.X;

                // The box is the smallest rectangle with both endpoints on its edges. For
                // P1=(10,40) and P2=(30,20) it is X=10, Y=20, Width=20, Height=20.
                if (P1.Y > P2.Y)
                    _boundBox.Y = P2.Y;
                else
                    _boundBox.Y = P1.Y;

                //Setear el ancho y alto
                _boundBox.Height = Math.Abs(P1.Y - P2.Y);
                _boundBox.Width = Math.Abs(P1.X - P2.X);

                // For a vertical segment the slope is undefined, so A and C keep whatever values
                // they had before. Perpendicular is set back to false once it is no longer vertical.
                if (P1.X == P2.X)
                {
                    _perpendicular = true;
                    return;
                }
                else
                {
                    _perpendicular = false;
                    Linea.GetLineFunction(P1, P2, out _a, out _c);
                }
            }


            #endregion

        }

        #endregion
    }
}
