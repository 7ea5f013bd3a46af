/*
 * Represents a hit point as a segment from inicio to fin. Fin is the point tested for collisions,
 * and Diameter gives its size. The segment is kept both as Cartesian points and in polar form
 * (distancia, angulo): the Inicio and Fin setters derive the polar form, while the Angulo and
 * Distancia setters rebuild fin from it. The angle is tied to a linked line through OffSetAngulo,
 * so Move translates the point with the line's start and SeguirCambioDeAnguloDeLineaQueLinkea
 * rotates it with the line. Copies and a key=value text block between HITPOINT tags carry the
 * whole state.
 */
using System;
using System.IO;

using Microsoft.Xna.Framework;

namespace XnaAnimationCreator
{
    /// <summary>
    /// Este puede ser un punto como una circunferencia que sirve para un choque con alguien.
    /// Todas las lineas de las imagenes deberian tener un hitpoint guardado. a lo que puede escribirse al principio del
    /// nombre de la misma y que el juego sea el que se encargue de conseguirlo. Pero luego cuando estemos en los eventos
    /// de las keyframes, se podrán crear hitpoints que dependan de estos hitpoints asi dependiendo de un hitpoint en particular
    /// por ejemplo el de la mano derecha de un sprite podremos aumentar que se produzca un evento o no, cuando haya colisión
    /// </summary>
    public class HitPoint
    {
        /// <summary>
        /// Linea que le sirve de ayuda
        /// </summary>
        Point inicio, fin;
        /// <summary>
        /// distancia del punto fin con el inicio.
        /// </summary>
        double distancia, angulo;

        /// <summary>
        /// Summed with the other point's value in HayUnaColission, and halved with a floor of 6 in
        /// DoesPointCollide.
        /// </summary>
        public double Diameter { get; set; }

        public string Name { get; set; }
        public string NombreLineaQueLinkea { get; set; }
        /// <summary>
        /// Last angle received for the linked line; the setters keep Angulo equal to this value
        /// minus OffSetAngulo.
        /// </summary>
        double m_AnguloDeLineaQueLinkea;

        /// <summary>
        /// Only stored, copied and serialized in this class.
        /// </summary>
        public double ZOrder { get; set; }
        public double OffSetAngulo { get; set; }

        /// <summary>
        /// Setting it recomputes OffSetAngulo so that Angulo keeps its current value; for example,
        /// with Angulo 1.0 and a new value of 1.5, the offset becomes 0.5.
        /// </summary>
        public double AnguloDeLineaQueLinkea
        {
            get { return m_AnguloDeLineaQueLinkea; }
            set
            {
                m_AnguloDeLineaQueLinkea = value;

                // Para mantener el angulo que tenemos... cambiamos el offset.
                OffSetAngulo = m_AnguloDeLineaQueLinkea - this.Angulo;
                // Reassigning the unchanged angle still runs the Angulo setter, which rebuilds fin
                // from inicio and distancia.
                this.Angulo = m_AnguloDeLineaQueLinkea - OffSetAngulo;
            }
        }

        public bool Is(string name)
        {
            // Case-insensitive comparison; following string.Compare, two nulls count as equal.
            return string.Compare(name, Name, true) == 0;
        }
        private bool _active = true;
        public bool Active
        {
            get{ return _active; }
            set { _active = value; }
        }
        /// <summary>
        /// Distancia and angulo must be computed from P1 and P2 before the linked angle is set,
        /// because that setter derives the offset from angulo and rebuilds fin through
        /// RecalcularPuntos, with its int truncation.
        /// </summary>
        public HitPoint(string nombre, Point P1, Point P2, string NombreLineaQLinquea,
            double AnguloLineaQueLinkea, double Diametro)
        {
            inicio = P1; fin = P2; distancia = 0; angulo = 0;
            Name = nombre;
            NombreLineaQueLinkea = NombreLineaQLinquea;
            distancia = GetDistance();
            angulo = GetAngleRadians();
            this.AnguloDeLineaQueLinkea = AnguloLineaQueLinkea;
            this.Diameter = Diametro;
        }
        public Point Inicio
        {
            get { return inicio; }
            // Moving only the start changes both length and direction, so both are recomputed, and
            // the offset is reset to keep the linked angle fixed.
            set 
            {
                inicio = value;
                distancia = GetDistance();
                angulo = GetAngleRadians();
                // Al cambiar el inicio, cambiamos el offset también
                this.OffSetAngulo = m_AnguloDeLineaQueLinkea - this.Angulo;
            }
        }
        /// <summary>
        /// Translates the whole segment by the same delta as inicio; for example, inicio (2,3) and
        /// fin (5,3) moved to (10,10) give fin (13,10). A translation keeps length and angle, so
        /// they are not recomputed.
        /// </summary>
        public void Move(Point P)
        {
            fin.X += P.X - inicio.X;
            fin.Y += P.Y - inicio.Y;
            inicio = P;
        }
        public Point Fin
        {
            get { return fin; }
            // Same recomputation as the Inicio setter, applied from the end point.
            set 
            {
                fin = value;
                distancia = GetDistance();
                angulo = GetAngleRadians();
                this.OffSetAngulo = m_AnguloDeLineaQueLinkea - this.Angulo;
            }
        }
        public double Distancia
        {
            get { return distancia; }
            // Stretches or shrinks the segment along the current angle by moving fin; the angle
            // and offset stay the same.
            set 
            {
                distancia = value;
                RecalcularPuntos();
            }
        }
        public double Angulo
        {
            get { return angulo; }
            // Rotates fin around inicio, then resets the offset against the stored linked angle.
            set 
            { 
                angulo = value;
                RecalcularPuntos();
                this.OffSetAngulo = m_AnguloDeLineaQueLinkea - this.Angulo;
            }
        }
        /// <summary>
        /// Collision and click tests use this end point, not inicio.
        /// </summary>
        public Point Position { get { return fin; } }

        /// <summary>
        /// Chequea si hay alguna colission con otro hitpoint
        /// </summary>
        public bool HayUnaColission(HitPoint hitPoint) 
        {
            // Calcula la distancia
            double distancia = GetDistance(hitPoint.Fin, this.Fin);

            // Si la distancia es menor que la suma de los diametros,
            // es porque hubo una colisión
            if (distancia < hitPoint.Diameter + this.Diameter)
                return true;
            else
                return false;
        }
        
        /// <summary>
        /// Keeps the offset, stores the new line angle and rotates to match; for example, offset
        /// 0.5 and line angle 2.0 give Angulo 1.5. The Angulo setter then recomputes the offset,
        /// which comes out at the same 0.5.
        /// </summary>
        public void SeguirCambioDeAnguloDeLineaQueLinkea(double angulo)
        {
            this.m_AnguloDeLineaQueLinkea = angulo;
            this.Angulo = m_AnguloDeLineaQueLinkea - OffSetAngulo;
        }
        public double GetDistance()
        {
            // Euclidean length of this point's own segment.
            return Math.Sqrt(Math.Pow(inicio.X - fin.X, 2) + Math.Pow(inicio.Y - fin.Y, 2));
        }
        static public double GetDistance(Point P1, Point P2)
        {
            return Math.Sqrt(Math.Pow(P1.X - P2.X, 2) + Math.Pow(P1.Y - P2.Y, 2));
        }
        public void RecalcularPuntos()
        {
            // Polar to Cartesian from inicio; the cast truncates toward zero, so inicio (10,10),
            // angulo 0 and distancia 5.9 give fin (15,10).
            fin.X = (int)(Math.Cos(angulo)*distancia + inicio.X);
            fin.Y = (int)(Math.Sin(angulo) * distancia + inicio.Y);
        }
        /// <summary>
        /// Returns the angle of inicio to fin in [0, 2π), measured from +X toward +Y. Vertical
        /// segments are handled separately to avoid dividing by zero: a larger fin Y gives π/2, a
        /// smaller one gives 3π/2, and the same point gives 0.
        /// </summary>
        public double GetAngleRadians()
        {
            double returnValue;

            if (inicio.X == fin.X)  
            {
                if (inicio.Y > fin.Y)  returnValue = (3 * Math.PI / 2.0);
                else if (inicio.Y < fin.Y)  returnValue = (Math.PI / 2.0);
                else returnValue = 0;
            }
            else  
            {
                // Atan yields a value in (-π/2, π/2); the branches below move it into the right
                // quadrant.
                returnValue = Math.Atan((double)(fin.Y - inicio.Y) / (double)(fin.X - inicio.X));

                // Left half-plane: adding π maps the value into (π/2, 3π/2); for example, inicio
                // (0,0) and fin (-1,-1) give atan(1) = π/4, so the result is 5π/4.
                if (fin.X < inicio.X)  
                {
                    if (fin.Y > inicio.Y) returnValue = Math.PI + returnValue;
                    else if (fin.Y < inicio.Y) returnValue = returnValue + Math.PI;
                    else returnValue = Math.PI;
                }
                else 
                {
                    // Right half-plane: a smaller fin Y gives a negative atan, which is shifted by
                    // 2π into (3π/2, 2π).
                    if (fin.Y > inicio.Y) returnValue = returnValue;
                    else if (fin.Y < inicio.Y) returnValue = 2*Math.PI + returnValue;
                    else returnValue = 0;

                }
            }

            return returnValue;
        }
        /// <summary>
        /// Same computation as the instance overload, with P1 as the start and P2 as the end.
        /// </summary>
        static public double GetAngleRadians(Point P1, Point P2)
        {
            double returnValue;

            if (P1.X == P2.X)  
            {
                if (P1.Y > P2.Y) returnValue = (3 * Math.PI / 2.0);
                else if (P1.Y < P2.Y) returnValue = (Math.PI / 2.0);
                else returnValue = 0;
            }
            else  
            {
                returnValue = Math.Atan((double)(P2.Y - P1.Y) / (double)(P2.X - P1.X));

                if (P2.X < P1.X)  
                {
                    if (P2.Y > P1.Y) returnValue = Math.PI + returnValue;
                    else if (P2.Y < P1.Y) returnValue = returnValue + Math.PI;
                    else returnValue = Math.PI;
                }
                else 
                {
                    if (P2.Y > P1.Y) returnValue = returnValue;
                    else if (P2.Y < P1.Y) returnValue = 2*Math.PI + returnValue;
                    else returnValue = 0;

                }
            }

            return returnValue;
        }
        public HitPoint GetCopy()
        {
            // The constructor receives angulo + OffSetAngulo, which is the source's linked angle.
            // The initializer then runs setters in order: Inicio and Fin recompute the polar form,
            // Angulo and Distancia rebuild fin, and OffSetAngulo is assigned last so the source
            // offset wins. Active is not assigned, so the copy starts at its default of true.
            return new HitPoint(this.Name, inicio, fin, NombreLineaQueLinkea, angulo+ OffSetAngulo, Diameter)
            {
                Name = Name,
                NombreLineaQueLinkea = NombreLineaQueLinkea,
                Inicio = new Point(inicio.X, inicio.Y), Fin = new Point(fin.X, fin.Y),
                Angulo = Angulo, Distancia = Distancia,
                OffSetAngulo = OffSetAngulo, Diameter = Diameter,
                ZOrder = ZOrder
            };
        }

        /// <summary>
        /// Assigns fields directly and bypasses the setters, so nothing is recomputed and fin,
        /// angle, offset and Active match the source exactly.
        /// </summary>
        public void CopyFrom(HitPoint h)
        {
            Name = h.Name;
            NombreLineaQueLinkea = h.NombreLineaQueLinkea;
            inicio.X= h.inicio.X;
            inicio.Y = h.inicio.Y;
            fin.X = h.fin.X;
            fin.Y = h.fin.Y;
            angulo = h.angulo;
            distancia = h.distancia;
            m_AnguloDeLineaQueLinkea = h.m_AnguloDeLineaQueLinkea;
            OffSetAngulo = h.OffSetAngulo;
            Diameter = h.Diameter;
            ZOrder = h.ZOrder;
            Active = h.Active;
        }

        #region static

        /// <summary>
        /// Comprueba si el punto esta entre los rectangulos que forman los 2 puntos
        /// </summary>
        /// <param name="point">Punto</param>
        /// <param name="P1">Uno de los extremos.</param>
        /// <param name="P2">El extremo opuesto.</param>
        /// <returns></returns>
        static public bool DoesPointIntersectRectangle(Point point, Point P1, Point P2)
        {
            // Corners are sorted into min and max per axis, so P1 and P2 may be any opposite
            // corners, and the test includes the edges; for example, P1 (5,0), P2 (0,5) and point
            // (5,5) give true.
            int YMenor, XMenor;
            int YMayor, XMayor;

            if (P1.X >= P2.X)
            {
                XMenor = P2.X;
                XMayor = P1.X;
            }
            else
            {
                XMenor = P1.X;
                XMayor = P2.X;
            }

            if (P1.Y >= P2.Y)
            {
                YMenor = P2.Y;
                YMayor = P1.Y;
            }
            else
            {
                YMenor = P1.Y;
                YMayor = P2.Y;
            }

            if (point.X >= XMenor && point.X <= XMayor && point.Y >= YMenor && point.Y <= YMayor)
                return true;
            else
                return false;
        }
        public bool DoesPointCollide(Point punto)
        {
            // The hit radius is half of the larger of 6 and Diameter, so it is never under 3;
            // Diameter 4 gives radius 3, Diameter 10 gives 5.
            double anchoPunto = 6;
            if (Diameter > anchoPunto)
                anchoPunto = Diameter;
            if (Linea.GetDistance(punto, fin) <= anchoPunto / 2)
                return true;
            else
                return false;
        }
        #endregion static

        /// <summary>
        /// Emits one key=value per line between the tags; numbers are concatenated with
        /// current-culture formatting, and ReadInfoFromFile matches the same keys.
        /// </summary>
        public void WriteInfoInFile(StreamWriter w)
        {
            w.WriteLine("<HITPOINT>");
            w.WriteLine("InicioX=" + Inicio.X);
            w.WriteLine("InicioY=" + Inicio.Y);
            w.WriteLine("FinX=" + Fin.X);
            w.WriteLine("FinY=" + Fin.Y);
            w.WriteLine("Angulo=" + Angulo);
            w.WriteLine("Distancia=" + Distancia);
            w.WriteLine("NombreLineaQueLinkea=" + NombreLineaQueLinkea);
            w.WriteLine("NombreDeHitPoint=" + Name);
            w.WriteLine("OffSetAngulo=" + OffSetAngulo);
            w.WriteLine("DiametroHitPoint=" + Diameter);
            w.WriteLine("AnguloDeLineaQueLinkea=" + AnguloDeLineaQueLinkea);
            w.WriteLine("ZOrder=" + ZOrder);
            w.WriteLine("</HITPOINT>");
        }
        public void ReadInfoFromFile(StreamReader r)
        {
            // Reads lines until the closing tag or the end of the stream. Keys match
            // case-insensitively, unmatched lines (including the opening tag) are ignored, and
            // only the text between the first and second '=' is used as the value.
            char[] c = { '='};
            string[] stokens;
            string line = "";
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
                    // atributos.
                    case "iniciox":
                        // Assigned straight to the field, so the polar form is not recomputed
                        // here.
                        inicio.X = int.Parse(stokens[1],XnaAnimationCreator.Culture.Get);
                        break;
                    case "inicioy":
                        inicio.Y = int.Parse(stokens[1], XnaAnimationCreator.Culture.Get);
                        break;
                    case "finx":
                        fin.X = int.Parse(stokens[1], XnaAnimationCreator.Culture.Get);
                        break;
                    case "finy":
                        fin.Y = int.Parse(stokens[1], XnaAnimationCreator.Culture.Get);
                        break;
                    case "angulo":
                        // Goes through the setter, which rebuilds fin from inicio and the
                        // distancia held at that moment, and resets the offset.
                        Angulo = double.Parse(stokens[1]);
                        break;
                    case "distancia":
                        // Stored without moving fin.
                        distancia = double.Parse(stokens[1]);
                        break;
                    case "nombrelineaquelinkea":
                        // An empty value after '=' still passes this check and gives an empty
                        // name; names read back are uppercased and trimmed.
                        if(stokens.Length > 1 )
                            NombreLineaQueLinkea = stokens[1].ToUpper().Trim();
                        break;
                    case "nombredehitpoint":
                        Name = stokens[1].ToUpper().Trim();
                        break;
                    case "offsetangulo":
                        OffSetAngulo = double.Parse(stokens[1], XnaAnimationCreator.Culture.Get);
                        break;
                    case "diametrohitpoint":
                        Diameter = double.Parse(stokens[1], XnaAnimationCreator.Culture.Get);
                        break;
                    case "angulodelineaquelinkea":
                        // In the written order this line comes after Distancia, so the setter
                        // rebuilds fin from the read distancia, and OffSetAngulo ends as this
                        // value minus Angulo.
                        this.AnguloDeLineaQueLinkea = double.Parse(stokens[1], XnaAnimationCreator.Culture.Get);
                        break;
                    // Both keys fill ZOrder.
                    case "imagenoffsety":
                    case "zorder":
                        ZOrder = double.Parse(stokens[1], XnaAnimationCreator.Culture.Get);
                        break;
                }
            } while (line.Trim().ToUpper() != "</HITPOINT>");
        }
    }
}
