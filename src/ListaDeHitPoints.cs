using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using System.IO;

namespace XnaAnimationCreator
{
    /// <summary>
    /// Lista de hitpoints.
    /// </summary>
    public class ListaDeHitPoints
    {
        public Dictionary<string, HitPoint> HitPoints
        {
            get { return m_HitPoints; }
        }
        /// <summary>
        /// Names are compared ignoring case, matching HitPoint.Is and the upper-casing done on
        /// load.
        /// </summary>
        Dictionary<string, HitPoint> m_HitPoints = new Dictionary<string,HitPoint>(StringComparer.OrdinalIgnoreCase);

        public void RecalcularHitPoints(Dictionary<string, Linea> lineas)
        {
            foreach (HitPoint h in HitPoints.Values)
            {
                // Inactive points and points whose line is absent keep their last position.
                if (h.Active && lineas.Keys.Contains(h.NombreLineaQueLinkea))
                {
                    Linea l = lineas[h.NombreLineaQueLinkea];
                
                    // los movemos para el nuevo inicio.
                    h.Move(l.Inicio);

                    //calculamos la diferencia de angulo.
                    h.SeguirCambioDeAnguloDeLineaQueLinkea(l.Angulo);
                }
            }
        }

        /// <summary>
        /// Actualizar el offset de angulo para todos los hitpoints que dependen de una linea origen.
        /// </summary>
        /// <param name="l"></param>
        public void ActualizarOffsetAngulo(Linea l)
        {
            // This comparison is case-sensitive, unlike the dictionary keys.
            var query = from h in m_HitPoints.Values where h.NombreLineaQueLinkea == l.nombreDeEstaLinea select h;
            foreach (HitPoint h in query)
            {
                h.AnguloDeLineaQueLinkea = l.Angulo;
            }
        }
        /// <summary>
        /// Cambiar el angulo offset de los que no necesitan ser reajustados. O sea que puedan girar solos.
        /// </summary>
        /// <param name="l"></param>
        public void SeguirCambioDeAnguloDeLineaQueLinkea(Linea l)
        {
            var query = from h in m_HitPoints.Values where h.NombreLineaQueLinkea == l.nombreDeEstaLinea select h;
            foreach (HitPoint h in query)
            {
                h.SeguirCambioDeAnguloDeLineaQueLinkea(l.Angulo);
            }
        }

        /// <summary>
        /// Agregar una lista existente a esta lista.
        /// </summary>
        /// <param name="list"></param>
        public void AgregarLista(ListaDeHitPoints list)
        {
            foreach (HitPoint h in list.HitPoints.Values)
            {
                // A point with an existing name replaces the old one; the instance is shared, not
                // copied.
                if (m_HitPoints.Keys.Contains(h.Name))
                    m_HitPoints[h.Name] = h;
                else
                    m_HitPoints.Add(h.Name, h);
            }
        }

        /// <summary>
        /// Mover los hitpoints de una linea.
        /// </summary>
        /// <param name="l"></param>
        /// <param name="inicio"></param>
        public void MoverInicio(Linea l, Point inicio)
        {
            var query = from h in m_HitPoints.Values where h.NombreLineaQueLinkea == l.nombreDeEstaLinea select h;
            foreach (HitPoint h in query)
            {
                h.Move(inicio);
            }
        }
        /// <summary>
        /// Cambiar el inicio de una linea, pero punto a punto donde lo cambiamos es distinto a donde lo movemos del 
        /// lugar. Esto es para mantener el angulo.
        /// </summary>
        /// <param name="l"></param>
        /// <param name="inicio"></param>
        public void CambiarInicio(Linea l, Point inicio)
        {
            var query = from h in m_HitPoints.Values where h.NombreLineaQueLinkea == l.nombreDeEstaLinea select h;
            foreach (HitPoint h in query)
            {
                // corregir off set del angulo y eso.


                // cambiamos el inicio y al hacer esto se recalcula el Offset de angulo.
                h.Inicio = inicio;

                //Ahora si reajustamos el offset de angulo
                h.OffSetAngulo = l.imagenOffsetAngulo - h.Angulo;
            }
        }
        /// <summary>
        /// Llevar el inicio de los hitpoints de una linea al inicio de la misma.
        /// </summary>
        /// <param name="l"></param>
        public void CambiarDistanciaDesdeInicio(Linea l)
        {
            var query = from h in m_HitPoints.Values where h.NombreLineaQueLinkea == l.nombreDeEstaLinea select h;
            foreach (HitPoint h in query)
            {
                h.Inicio = l.Inicio;
            }
        }

        /// <summary>
        /// Obtener una lista de hitpoints de una linea.
        /// </summary>
        /// <param name="l"></param>
        /// <returns></returns>
        public ListaDeHitPoints ObtenerListadeHitPointsDeUnaLinea(Linea l)
        {
            ListaDeHitPoints ret = new ListaDeHitPoints();
            var query = from h in m_HitPoints.Values where h.NombreLineaQueLinkea == l.nombreDeEstaLinea select h;
            foreach (HitPoint h in query)
            {
                // Add throws on a duplicate name, which cannot happen because the source keys are
                // unique.
                ret.HitPoints.Add(h.Name, h.GetCopy());
            }
            return ret;
        }

        /// <summary>
        /// Obtener una copia de esta lista de hitpoints.
        /// </summary>
        /// <returns></returns>
        public ListaDeHitPoints GetCopy() 
        {
            ListaDeHitPoints ret = new ListaDeHitPoints();

            foreach (HitPoint h in m_HitPoints.Values)
                ret.m_HitPoints.Add(h.Name, h.GetCopy());

            return ret;
        }
        public void CopyFrom(ListaDeHitPoints lista)
        {
            // para activar el que debia estar activado de la lista nuevo debemos desactivar
            // todos los que hay en esta lista.
            foreach (HitPoint h in m_HitPoints.Values)
            {
                h.Active = false;
            }

            foreach (HitPoint h in lista.m_HitPoints.Values)
            {
                if (!m_HitPoints.ContainsKey(h.Name))
                    m_HitPoints.Add(h.Name, h.GetCopy());
                else
                    m_HitPoints[h.Name].CopyFrom(h);
            }
        }
        /// <summary>
        /// Seleccionar un hitpoint dándole click y obtener su info.
        /// </summary>
        /// <param name="linea"></param>
        /// <param name="position"></param>
        /// <returns></returns>
        public HitPoint SeleccionarHitpointPorPos(Linea linea, Point position)
        {
            string nombreLinea = "";
            if (linea != null)
                nombreLinea = linea.nombreDeEstaLinea;

            foreach (HitPoint h in m_HitPoints.Values)
            {
                // todos si linea es null.
                if (nombreLinea == h.NombreLineaQueLinkea || linea == null)
                    if (Linea.GetDistance(position, h.Fin) <= h.Diameter / 2 ||
                        Linea.GetDistance(position, h.Fin) <= 3 /*nunca menos de 3 por las dudas*/ )
                        return h;
            }
            return null;
        }
        public string SeleccionarHitpointNombrePorPos(Linea linea, Point position)
        {
            string nombreLinea = "";
            if (linea != null)
                nombreLinea = linea.nombreDeEstaLinea;

            foreach (HitPoint h in m_HitPoints.Values)
            {
                // todos si linea es null.
                if (nombreLinea == h.NombreLineaQueLinkea || linea == null)
                    if (Linea.GetDistance(position, h.Fin) <= h.Diameter / 2 ||
                        Linea.GetDistance(position, h.Fin) <= 3 /*nunca menos de 3 por las dudas*/)
                        return h.Name;
            }
            return "";
        }
        /// <summary>
        /// Cambiar el offsetAngle de todos los hitpoints que dependen de una linea (aunque sea indirectamente)
        /// </summary>
        /// <param name="linea"></param>
        /// <param name="Angle"></param>
        public void ChangeOffsetAngle(Linea linea, double Angle)
        {
            string nombreLinea = "";
            if (linea != null)
                nombreLinea = linea.nombreDeEstaLinea;
            foreach (HitPoint h in m_HitPoints.Values)
            {
                // todos si linea es null.
                if (nombreLinea == h.NombreLineaQueLinkea || linea == null)
                    h.OffSetAngulo = Angle;
            }
        }

        public string CambiarNombreAHitpoint(string viejoNom, string nuevoNom)
        {
            // Returns an error text for the user; an empty string means success.
            if (nuevoNom == "")
                return "El nombre del Hitpoint no puede estar vacio";

            if (viejoNom == nuevoNom)
                return "";

            // An unknown old name makes the lookup below throw.
            if (!HitPoints.ContainsKey(nuevoNom))
            {
                // cambiar el nombre. es válido.
                var h = HitPoints[viejoNom];
                HitPoints.Remove(viejoNom);
                h.Name = nuevoNom;
                HitPoints.Add(nuevoNom, h);
                return "";
            }
            else
                return "El nombre de ese hipoint ya existe en este KeyFrame, elija otro";
        }

        public void WriteInfoInFile(StreamWriter w)
        {
            w.WriteLine("<LISTADEHITPOINTS>");
            foreach(HitPoint h in m_HitPoints.Values)
            {
                h.WriteInfoInFile(w);
            }
            w.WriteLine("</LISTADEHITPOINTS>");
        }
        public void ReadInfoFromFile(StreamReader r)
        {
            char[] c = { '=' };
            string[] stokens;
            string line = "";
            // Clears first, so a read stopped by end of stream leaves only the points read so far.
            m_HitPoints.Clear();
            do
            {
                if (r.EndOfStream)
                    return;
                line = r.ReadLine();

                stokens = line.Split(c);
                if (stokens.Length == 0)
                {
                    stokens = new string[1];
                    stokens[0] = "";
                }
                switch (stokens[0].ToLower())
                {
                    case "<hitpoint>":
                        // Placeholder values; ReadInfoFromFile overwrites them, and Add throws on
                        // a duplicate name in the file.
                        HitPoint h = new HitPoint("1", new Point(0,0), new Point(0,0), "",0d,0d);
                        h.ReadInfoFromFile(r);
                        HitPoints.Add(h.Name, h);
                        break;
                }
            } while (line.Trim().ToUpper() != "</LISTADEHITPOINTS>");
        }
    }
}
