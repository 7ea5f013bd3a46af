/*
 * Holds one animation key frame as a set of named lines plus hit points, scripts and timing
 * values, and keeps a bounding box and a bounding circle derived from those lines. Lines live in
 * m_Lineas keyed by name, ignoring case. A line may link to a parent line by name, and
 * CalcularLinkPoints walks those chains so each child is moved onto its parent's start or end
 * point. Bound box, bound circle and hit points are cached values that change only when
 * CalculateBoundBox, CalcularBoundCircleRadius or RecalcularHitpoints is called after the lines
 * change. WriteInfoInFile and ReadInfoFromFile store the frame as key=value text ending in a
 * </KEYFRAME> line, and hand nested blocks to the scripts, the lines and the hit point list.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using System.IO;

namespace XnaAnimationCreator
{

    public class KeyFrameClass
    {
        public int FramesEntreKeyFrames { get; set; }
        public int NumeroFrameEmpieza { get; set; }
        /// <summary>
        /// Read back from two separate entries, X and Y; each one rebuilds the point and keeps the
        /// other coordinate.
        /// </summary>
        public Point NewPosReferencePoint { get; set; }
        public ScriptInfoClass ScriptOnEnterKeyframe { get; set; }
        public ScriptInfoClass ScriptOnEachFrameOfKeyframe { get; set; }
        public ScriptInfoClass ScriptOnExitKeyFrame { get; set; }
        public string Script4 { get; set; }
        public double ReferencePointAngle { get; set; }
        public bool InvertidoHorizontal { get; set; }
        public string KeyFrameLabel { get; set; }
        public string GotoKeyFrameLabel { get; set; }
        public int GotoKeyframeVeces { get; set; }
        public PaletaDeSpritesClass PaletaDeSprites { get; set; }
        /// <summary>
        /// Lines whose name contains "#I_" use this palette instead of PaletaDeSprites, both when
        /// they are read from a file and in RotarKeyFrame.
        /// </summary>
        public PaletaDeSpritesClass PaletaDeSpritesImportada { get; set; }
        public bool SaltoBruscoEntreCuadros { get; set; }

        /// <summary>
        /// Radius around the local origin; only CalcularBoundCircleRadius computes it, while
        /// GetCopy and CopyFrom carry it over.
        /// </summary>
        private double _boundCircle;
        /// <summary>
        /// Moving the frame shifts the cached box by the same delta, so the box stays in world
        /// coordinates without a recalculation; for example, moving Position from (0,0) to (5,-2)
        /// moves a box at X=10,Y=10 to X=15,Y=8.
        /// </summary>
        public Point Position
        {
            get { return _position; }
            set
            {
                m_boundBox.X += (value.X - _position.X);
                m_boundBox.Y += (value.Y - _position.Y);
                _position = value;
            }
        }

        public double BoundCircle
        {
            get
            {
                return _boundCircle;
            }
        }

        /// <summary>
        /// Returns the last value computed by CalculateBoundBox, shifted by any later Position
        /// changes; it is not recomputed from the lines here.
        /// </summary>
        public Rectangle BoundBox
        {
            get
            {
                return m_boundBox;
            }
        }
        /// <summary>
        /// With invertido set, the box is mirrored horizontally around Position.X: a box at X=110
        /// with Width 20 and Position.X 100 gives 100-110+100-20 = 70, so the span 110..130 becomes
        /// 70..90. Rectangle is a struct, so the cached box itself is left unchanged.
        /// </summary>
        public Rectangle GetBoundBox(bool invertido)
        {
            Rectangle boundBox = m_boundBox;
            if (invertido) boundBox.X = Position.X - m_boundBox.X + Position.X - boundBox.Width;
            return boundBox;
        }

        /// <summary>
        /// Main store of lines, keyed by each line's nombreDeEstaLinea with a case-insensitive
        /// comparer; links between lines are names that must be keys here.
        /// </summary>
        public Dictionary<string, Linea> m_Lineas = new Dictionary<string, Linea>(System.StringComparer.OrdinalIgnoreCase); //* <<lista de lineas
        /// <summary>
        /// Kept in world coordinates: CalculateBoundBox adds _position, and the Position setter
        /// shifts it.
        /// </summary>
        private Rectangle m_boundBox = new Rectangle();
        private Point _position = new Point(0, 0);
        /// <summary>
        /// Fixed 200 slots indexed by each line's _id, filled by OrganizarLineasEnArray.
        /// </summary>
        private Linea[] m_aLineas = new Linea[200];

        /// <summary>
        /// Starts with no lines, no palette and empty labels, and sets up one script per execution
        /// kind plus an empty hit point list, so these members are set before any read or copy
        /// touches them.
        /// </summary>
        public KeyFrameClass()
        {
            InvertidoHorizontal = false;
            GotoKeyFrameLabel = "";
            KeyFrameLabel = "";
            GotoKeyframeVeces = 0;
            ScriptOnEnterKeyframe = new ScriptInfoClass(ScriptInfoClass.EjecucionEnum.OnEnter);
            ScriptOnEachFrameOfKeyframe = new ScriptInfoClass(ScriptInfoClass.EjecucionEnum.OnEveryFrame);
            ScriptOnExitKeyFrame = new ScriptInfoClass(ScriptInfoClass.EjecucionEnum.OnExit);
            Hitpoints = new ListaDeHitPoints();
            PaletaDeSprites = null;
        }

        //*----------------------------------------------------------------------
        #region Metodos para lineas
        public void ChangeLinesRefPointPos(Point refPoint)
        {
            // Only assigns the field on each line; unlike MoveWithReferencePoint, it does not call
            // RefPointPosChanged.
            foreach (Linea l in m_Lineas.Values)
            {
                l.referencePoint = refPoint;
            }
        }

        //*----------------------------------------------------------------------
        public void OrganizarLineasEnArray()
        {
            // Each line's _id must lie in 0..199, or the indexing throws IndexOutOfRangeException.
            foreach (Linea l in m_Lineas.Values)
            {
                m_aLineas[l._id] = l;
            }
            // Empty slots get inactive zero-length lines, so any slot can be indexed without a
            // null check.
            for (int i = 0; i < m_aLineas.Length; i++)
            {
                if (m_aLineas[i] == null)
                {
                    m_aLineas[i] = new Linea(new Point(0, 0), new Point(0, 0));
                    m_aLineas[i].Active = false;
                }
            }
        }//*endfunction

        //*----------------------------------------------------------------------
        public void CalcularLinkPoints()
        {//*ESTA FUNCION ACTUALIZA LOS PUNTOS DE LAS LINEAS CON QUE SE LINKEAN LAS LINEAS
            // Unlinked lines are marked done on the first pass; procesado tells a child whether
            // its parent already sits in its final place.
            foreach (Linea l in m_Lineas.Values)
                l.procesado = false;
            bool quedanPendientes;
            // Repeats until every line whose parent is itself linked has waited for that parent.
            // Example chain: A unlinked, B links A, C links B. If C is visited before B in a pass,
            // C is left pending, B is moved onto A, and the next pass moves C onto B's updated
            // point.
            do
            {
                quedanPendientes = false;
                foreach (Linea l in m_Lineas.Values)
                {
                    if (l.estaLinkeado == false)
                    {
                        l.procesado = true;
                        continue;
                    }
                    // A parent name that is not a key in m_Lineas throws KeyNotFoundException
                    // here.
                    if (m_Lineas[l.nombreLineaQueLinkea].estaLinkeado == true)
                    {
                        if (m_Lineas[l.nombreLineaQueLinkea].procesado == true || l.nombreLineaQueLinkea == l.nombreDeEstaLinea)
                        {
                            // A line linked to itself has its link cleared instead of being moved.
                            if (l.nombreLineaQueLinkea == l.nombreDeEstaLinea)
                            {
                                l.estaLinkeado = false;
                                l.nombreLineaQueLinkea = "";
                            }
                            else
                            {
                                // linkeadoAInicio picks which end of the parent the child attaches
                                // to; the parent's angle is copied only when UsarAnguloDelPadre is
                                // set.
                                if (l.linkeadoAInicio == true)
                                    l.Move(m_Lineas[l.nombreLineaQueLinkea].Inicio);
                                else
                                    l.Move(m_Lineas[l.nombreLineaQueLinkea].Fin);
                                if (l.UsarAnguloDelPadre == true)
                                {
                                    l.Angulo = m_Lineas[l.nombreLineaQueLinkea].Angulo;
                                }
                            }
                            l.procesado = true;
                        }
                        else
                        {
                            quedanPendientes = true;
                        }
                    }
                    else
                    {
                        // The parent is a chain root whose points are already final, so the child
                        // can be placed at once without waiting for another pass.
                        if (l.linkeadoAInicio == true)
                            l.Move(m_Lineas[l.nombreLineaQueLinkea].Inicio);
                        else
                            l.Move(m_Lineas[l.nombreLineaQueLinkea].Fin);

                        if (l.UsarAnguloDelPadre == true)
                        {
                            l.Angulo = m_Lineas[l.nombreLineaQueLinkea].Angulo;
                        }
                        l.procesado = true;
                    }
                }//*endfor
            } while (quedanPendientes);
        }//* endfunction

        //*----------------------------------------------------------------------
        public void BorrarLinea(Linea linea)
        {//*AL BORRAR UNA LINEA EN CADENA DE LINKEADO, LAS LINEAS LINKEADAS PIERDEN EL LINK, SE VUELVEN INDEPENDIENTES
            /* OTRA OPCION PODRIA BE RESCATAR EL LINKEADO DE LA LINEA BORRADA, PERO ME PARECE QUE ES MUCHO QUILOMBO 
             * Y EN GENERAL ES MEJOR TENERLO PORQUE PUEDE SALIRME UN INDEPENDIENTE Y NO EN CADENA, Y POR ESO TENDRIA QUE 
             * BORRAR TODA LA CADENA DE LINEAS LINKEADAS*/
            var result = m_Lineas.Values.Where(l => l.nombreLineaQueLinkea == linea.nombreDeEstaLinea);//*busco las que linkean a la linea que voy a borrar
            // Dependents become independent lines; their own children keep their links to them.
            foreach (Linea l in result)//*si hay, marco esta linkeada en false y limpio el nombre de lo q linkea
            {
                l.estaLinkeado = false;
                l.nombreLineaQueLinkea = "";
            }
            // Removal comes after the loop because the Where query is lazy over m_Lineas.Values,
            // and changing the dictionary while it is being enumerated throws
            // InvalidOperationException.
            m_Lineas.Remove(linea.nombreDeEstaLinea);
        }
        /// <summary>
        /// Same as the Linea overload but keyed by name; a name with no line still clears matching
        /// links, and Remove then simply returns false.
        /// </summary>
        public void BorrarLinea(string NombreLinea)
        {
            var result = m_Lineas.Values.Where(l => l.nombreLineaQueLinkea == NombreLinea);//*busco las que linkean a la linea que voy a borrar
            foreach (Linea l in result)//*si hay, marco esta linkeada en false y limpio el nombre de lo q linkea
            {
                l.estaLinkeado = false;
                l.nombreLineaQueLinkea = "";
            }
            m_Lineas.Remove(NombreLinea);
        }
        //*----------------------------------------------------------------------
        public void MoveWithReferencePoint(Point newRefPos)
        {
            // Each line handles the new reference position through its own RefPointPosChanged.
            foreach (Linea l in this.m_Lineas.Values)
            {
                l.RefPointPosChanged(newRefPos);
            }
        }
        //*----------------------------------------------------------------------
        public void AddLinea(Linea linea)
        {
            // The line takes this frame's current palette; Dictionary.Add throws ArgumentException
            // if the name, compared ignoring case, is already present.
            linea.PaletaSprites = PaletaDeSprites;
            m_Lineas.Add(linea.nombreDeEstaLinea, linea);
        }
        //*----------------------------------------------------------------------
        public void DeactivateAllLines()
        {
            // Lines stay in m_Lineas; only their Active flag changes, which CopyFrom relies on to
            // hide lines the source frame lacks.
            foreach (Linea l in m_Lineas.Values)
            {
                l.Active = false;
            }
        }
        //*----------------------------------------------------------------------
        public KeyFrameClass GetCopy()
        {
            // Lines go through AddLinea, so each copy gets newKeyFrame's palette, which is why
            // PaletaDeSprites is assigned first.
            KeyFrameClass newKeyFrame = new KeyFrameClass();
            newKeyFrame.PaletaDeSprites = this.PaletaDeSprites;
            foreach (Linea l in m_Lineas.Values)
            {
                newKeyFrame.AddLinea(l.GetCopy());
            }
            newKeyFrame.NewPosReferencePoint = this.NewPosReferencePoint;
            newKeyFrame.NumeroFrameEmpieza = this.NumeroFrameEmpieza;
            newKeyFrame.ReferencePointAngle = this.ReferencePointAngle;
            newKeyFrame.FramesEntreKeyFrames = this.FramesEntreKeyFrames;
            newKeyFrame.SaltoBruscoEntreCuadros = this.SaltoBruscoEntreCuadros;
            newKeyFrame.PaletaDeSpritesImportada = this.PaletaDeSpritesImportada;
            newKeyFrame.Hitpoints = this.Hitpoints.GetCopy();
            // Position must be set before m_boundBox: the setter shifts whatever box is present,
            // so setting it afterwards would move the copied box a second time.
            newKeyFrame.Position = this.Position;
            newKeyFrame.m_boundBox = this.m_boundBox;
            newKeyFrame._boundCircle = this._boundCircle;

            return newKeyFrame;
        }//*end
        //*----------------------------------------------------------------------
        public void CopyFrom(KeyFrameClass k)
        {
            // Lines present here but absent from k remain in the dictionary, left inactive by this
            // call.
            this.DeactivateAllLines();
            this.PaletaDeSprites = k.PaletaDeSprites;
            foreach (Linea l in k.m_Lineas.Values)
            {
                // Lines with the same name are updated in place, so outside references to those
                // Linea objects still point at live lines; new names are added as copies.
                if (this.m_Lineas.ContainsKey(l.nombreDeEstaLinea))
                {
                    m_Lineas[l.nombreDeEstaLinea].CopyFrom(l);
                }
                else
                {
                    this.AddLinea(l.GetCopy());
                }
            }

            this.NewPosReferencePoint = k.NewPosReferencePoint;
            this.NumeroFrameEmpieza = k.NumeroFrameEmpieza;
            this.ReferencePointAngle = k.ReferencePointAngle;
            this.FramesEntreKeyFrames = k.FramesEntreKeyFrames;
            this.SaltoBruscoEntreCuadros = k.SaltoBruscoEntreCuadros;
            this.PaletaDeSpritesImportada = k.PaletaDeSpritesImportada;
            // Same order as in GetCopy: the Position setter shifts the old box, and the assignment
            // below then replaces it with k's box.
            this.Position = k.Position;
            this._boundCircle = k._boundCircle;
            this.m_boundBox = k.m_boundBox;
            // Copies into the existing list instead of replacing the reference.
            this.Hitpoints.CopyFrom(k.Hitpoints);

        }
        //*----------------------------------------------------------------------
        public bool CambiarNombreLinea(string viejoNombre, string nuevoNombre)
        {//*falla si en nuevoNombre ya hay una linea con ese nombre
            // Renaming to the same string counts as success with no change; a name already used by
            // another line gives false, and nothing is modified.
            if (viejoNombre == nuevoNombre)
                return true;//*no tiene sentido cambiar por la misma cosa, retorno true y no hago nada
            if (m_Lineas.ContainsKey(nuevoNombre))
                return false;//*fallo, ya hay una linea con ese nombre
            //*recorro todas las lineas buscando las que usen el viejo nombre para cambiarlo por el nuevo, esto para que no pierdan el
            //*linkeo si es que lo tienen
            foreach (Linea l in m_Lineas.Values)
            {
                // Children are repointed first, so no link refers to the old name after the
                // rename.
                if (l.nombreLineaQueLinkea == viejoNombre)
                {
                    l.nombreLineaQueLinkea = nuevoNombre;
                }
            }
            Linea linea = m_Lineas[viejoNombre];
            // The key has to be replaced by a remove and an add, because changing
            // nombreDeEstaLinea does not change the dictionary key.
            m_Lineas.Remove(viejoNombre);
            linea.nombreDeEstaLinea = nuevoNombre;
            m_Lineas.Add(nuevoNombre, linea);
            return true;
        }

        //*----------------------------------------------------------------------
        public void ActualizarOffsetInfoEnLineas(string ViejoNombre, Point NewOffsetXY, double NewOffsetAngulo)
        {
            // A name with no matching line is ignored silently.
            if (m_Lineas.ContainsKey(ViejoNombre))
            {
                m_Lineas[ViejoNombre].imagenOffsetAngulo = NewOffsetAngulo;
                m_Lineas[ViejoNombre].imagenOffsetXY = NewOffsetXY;
            }
        }
        //*----------------------------------------------------------------------
        public bool SePuedenLinkearLineas(string nomLinALink, string nomLinQueLink)
        {//* si nomLinALink es igual a nomLinQueLink hay error
            //* si nomLinQueLInk ya linkea, de ser asi me fijo si nomLinALink es la linea linkeada, de ser asi hay error
            //* tambien me fijo que nomLinQueLink no este ya usando nomLinALink de ser asi hay error
            if (string.Compare(nomLinALink, nomLinQueLink, true) == 0)
                return false;
            // Walks up from nomLinQueLink through each parent: reaching an unlinked line gives
            // true, and meeting nomLinALink as a parent gives false. With C linking B and B
            // linking A, the call ("A","C") visits C, then B, and returns false at B; the call
            // ("X","C") ends at A and returns true.
            bool dejarDeBuscar = false;
            string lineaQueMeFijo = nomLinQueLink;
            while (dejarDeBuscar == false)
            {
                if (m_Lineas[lineaQueMeFijo].estaLinkeado == false)
                    return true;
                if (m_Lineas[lineaQueMeFijo].nombreLineaQueLinkea == nomLinALink)
                    return false;
                else
                {
                    lineaQueMeFijo = m_Lineas[lineaQueMeFijo].nombreLineaQueLinkea;
                }
            }
            return true;
        }
        //*-------------------------------------------
        public List<Linea> SeleccionarEnCadena(string nomLinea)
        {
            // Returns the named line first, then each ancestor in order up to the unlinked root;
            // for C linking B linking A, asking for C yields C, B, A.
            List<Linea> lineasEncadenadas = new List<Linea>();
            lineasEncadenadas.Add(m_Lineas[nomLinea]);
            string LineaAMirar = nomLinea;
            while (m_Lineas[LineaAMirar].estaLinkeado == true)
            {
                LineaAMirar = m_Lineas[LineaAMirar].nombreLineaQueLinkea;
                lineasEncadenadas.Add(m_Lineas[LineaAMirar]);
            }
            return lineasEncadenadas;
        }
        #endregion
        //*----------------------------------------------------------------------
        #region Metodos deHitPoints
        public ListaDeHitPoints Hitpoints { get; set; }
        //*----------------------------------------------------------------------
        public void RotarKeyFrame(double angleRad)
        {
            // For each line, the rotated start and end come back through the ref arguments, are
            // turned into offsets from the line's referencePoint, and overwrite Inicio and Fin.
            Point ptoInicial = new Point(0, 0);
            Point ptoFinal = new Point(0, 0);
            bool invertido = false;
            foreach (Linea l in m_Lineas.Values)
            {
                bool localinvert = invertido;
                if (l.InvertirContenidoH) localinvert = !invertido;
                if (localinvert) ptoInicial = l.Inicio;
                ptoFinal = l.Fin;
                l.getRotatedPointFromRef(angleRad, l.referencePoint, ref ptoInicial, ref ptoFinal, invertido, false);
                ptoInicial.X -= l.referencePoint.X;
                ptoInicial.Y -= l.referencePoint.Y;
                ptoFinal.X -= l.referencePoint.X;
                ptoFinal.Y -= l.referencePoint.Y;
                l.Inicio = ptoInicial;
                l.Fin = ptoFinal;
                // Same palette rule as ReadInfoFromFile: a name containing "#I_" uses the imported
                // palette.
                if (l.nombreDeEstaLinea.Contains("#I_"))
                    l.PaletaSprites = this.PaletaDeSpritesImportada;
            }
        }
        //*----------------------------------------------------------------------
        public void RecalcularHitpoints(bool invertir)
        {
            // Hit points are rebuilt from the current lines first; then each one's Inicio is
            // treated as an offset from Position.
            Hitpoints.RecalcularHitPoints(m_Lineas);
            foreach (HitPoint hit in Hitpoints.HitPoints.Values)
            {
                // When inverted, Fin.X is mirrored around Inicio.X and the X offset is negated.
                // With Inicio (10,5), Fin (14,5) and Position (100,50), the uninverted case passes
                // (110,55) to Move, and the inverted case sets Fin to (6,5) and passes (90,55).
                if (!invertir)
                {
                    hit.Move(new Point(Position.X + hit.Inicio.X, Position.Y + hit.Inicio.Y));
                }
                else
                {
                    hit.Fin = new Point((hit.Inicio.X - hit.Fin.X + hit.Inicio.X), hit.Fin.Y);
                    hit.Move(new Point(Position.X - hit.Inicio.X, Position.Y + hit.Inicio.Y));

                }
            }
        }
        #endregion
        //*----------------------------------------------------------------------
        #region Metodos para persistencia
        public void WriteInfoInFile(StreamWriter w)
        {
            // Each value is a key=value line; the reader splits on '=', so a value containing '='
            // is read back only up to that character.
            w.WriteLine("<KEYFRAME>");
            w.WriteLine("KeyFrameLabel=" + KeyFrameLabel);
            w.WriteLine("FramesEntreKeyFrames=" + FramesEntreKeyFrames);
            w.WriteLine("NumeroFrameEmpieza=" + NumeroFrameEmpieza);
            w.WriteLine("NewPosReferencePointY=" + NewPosReferencePoint.Y);
            w.WriteLine("NewPosReferencePointX=" + NewPosReferencePoint.X);
            // Formatted with Culture.Get, the same culture the reader parses with, so the decimal
            // separator survives the round trip.
            w.WriteLine("ReferencePointAngle=" + this.ReferencePointAngle.ToString(Culture.Get));

            w.WriteLine("ScriptOnEnterKeyframe=\"" + ScriptOnEnterKeyframe + "\"");
            w.WriteLine("ScriptOnEachFrameOfKeyframe=\"" + ScriptOnEachFrameOfKeyframe + "\"");

            w.WriteLine("InvertidoHorizontal=" + InvertidoHorizontal);
            w.WriteLine("KeyFrameLabel=" + this.KeyFrameLabel);
            w.WriteLine("GotoKeyFrameLabel=" + GotoKeyFrameLabel);
            w.WriteLine("GotoKeyframeVeces=" + GotoKeyframeVeces);
            w.WriteLine("SaltoBruscoEntreCuadros=" + SaltoBruscoEntreCuadros);
            // Written before the lines, so the reader has the imported palette when it reaches them.
            if (PaletaDeSpritesImportada != null)
                w.WriteLine("PaletaDeSpritesImportada=" + PaletaDeSpritesImportada.PaletaFileName);
            // The reader rebuilds scripts from blocks that start with a <script> line and assigns
            // each one by its Ejecucion value.
            this.ScriptOnEnterKeyframe.WriteInfoInFile(w);
            this.ScriptOnEachFrameOfKeyframe.WriteInfoInFile(w);
            this.ScriptOnExitKeyFrame.WriteInfoInFile(w);
            // Lines are written in dictionary order; on reading, names containing "#I_" get the
            // imported palette written above.
            foreach (Linea l in this.m_Lineas.Values)
            {
                l.WriteInfoInFile(w);
            }
            this.Hitpoints.WriteInfoInFile(w);
            w.WriteLine("</KEYFRAME>");
        }
        //*----------------------------------------------------------------------
        public void ReadInfoFromFile(StreamReader r)
        {
            char[] splitter = new char[] { '=' };
            string[] pedacitos;
            string str = "";
            // Clearing first makes a read replace the current lines and hit points instead of
            // merging with them.
            this.m_Lineas.Clear();
            this.Hitpoints.HitPoints.Clear();
            do
            {
                // Running out of input returns quietly with whatever has been read so far.
                if (r.EndOfStream)
                {
                    return;
                }
                str = r.ReadLine();
                // Only the piece after the first '=' is used, so "key=b=c" yields the value "b".
                pedacitos = str.Split(splitter);
                if (pedacitos.Length == 0)
                {
                    pedacitos = new string[1];
                    pedacitos[0] = "";
                }
                // Keys compare ignoring case; unknown keys fall to default and are skipped.
                switch (pedacitos[0].ToLower())
                {
                    case "keyframelabel":
                        if (pedacitos.Length > 1)
                            this.KeyFrameLabel = pedacitos[1].Trim().ToUpper();
                        break;
                    case "framesentrekeyframes":
                        // A numeric key with no '=' part throws IndexOutOfRangeException, and a
                        // bad number throws FormatException; neither is caught here.
                        this.FramesEntreKeyFrames = int.Parse(pedacitos[1], Culture.Get);
                        break;
                    case "numeroframeempieza":
                        this.NumeroFrameEmpieza = int.Parse(pedacitos[1], Culture.Get);
                        break;
                    case "newposreferencepointy":
                        this.NewPosReferencePoint = new Point(this.NewPosReferencePoint.X, int.Parse(pedacitos[1], Culture.Get));
                        break;
                    case "newposreferencepointx":
                        this.NewPosReferencePoint = new Point(int.Parse(pedacitos[1], Culture.Get), this.NewPosReferencePoint.Y);
                        break;
                    case "referencepointangle":
                        this.ReferencePointAngle = double.Parse(pedacitos[1], Culture.Get);
                        break;
                    case "invertidohorizontal":
                        this.InvertidoHorizontal = bool.Parse(pedacitos[1]);
                        break;
                    case "gotokeyframelabel":
                        if (pedacitos.Length > 1)
                            this.GotoKeyFrameLabel = pedacitos[1].ToUpper().Trim();
                        break;
                    case "gotokeyframeveces":
                        this.GotoKeyframeVeces = int.Parse(pedacitos[1],Culture.Get);
                        break;
                    case "saltobruscoentrecuadros":
                        this.SaltoBruscoEntreCuadros = bool.Parse(pedacitos[1]);
                        break;
                    case "paletadespritesimportada":
                        // Must come before any <linea> block, since lines pick up this palette as
                        // they are read.
                        this.PaletaDeSpritesImportada= XnaGeneral.AbrirObtenerPaleta(pedacitos[1], "IMAGENES\\");
                        break;
                    case "<script>":
                        // The nested reader continues on the same stream; the block's Ejecucion
                        // value decides which of the three script slots it replaces, and any other
                        // value discards it.
                        ScriptInfoClass scriptInfo = new ScriptInfoClass();
                        scriptInfo.ReadInfoFromFile(r);
                        switch (scriptInfo.Ejecucion)
                        {
                            case ScriptInfoClass.EjecucionEnum.OnEnter:
                                ScriptOnEnterKeyframe = scriptInfo;
                                break;
                            case ScriptInfoClass.EjecucionEnum.OnEveryFrame:
                                ScriptOnEachFrameOfKeyframe = scriptInfo;
                                break;
                            case ScriptInfoClass.EjecucionEnum.OnExit:
                                ScriptOnExitKeyFrame = scriptInfo;
                                break;
                            default:
                                {
                                    break;
                                }
                        }
                        break;
                    case "<linea>":
                        Linea l = new Linea(new Point(0, 0), new Point(0, 0));
                        // The default palette is set before the read, then replaced by the
                        // imported palette when the name contains "#I_".
                        l.PaletaSprites = this.PaletaDeSprites;
                        l.ReadInfoFromFile(r);
                        if (l.nombreDeEstaLinea.Contains("#I_"))
                            l.PaletaSprites = this.PaletaDeSpritesImportada;
                        // A duplicate name, compared ignoring case, throws ArgumentException.
                        this.m_Lineas.Add(l.nombreDeEstaLinea, l);

                        break;
                    case "<listadehitpoints>":
                        ListaDeHitPoints ls = new ListaDeHitPoints();
                        ls.ReadInfoFromFile(r);
                        // The list object is replaced here, unlike CopyFrom, which copies into the
                        // existing one.
                        this.Hitpoints = ls;
                        break;
                    default:
                        {
                            break;
                        }
                }//*endswitch
            } while (str.Trim().ToUpper() != "</KEYFRAME>");



        }//*endfunction
        #endregion
        //*----------------------------------------------------------------------
        #region EXCEPTIONS
        public void ApplyLineExceptions(GalveviaCollection<LineException> excepciones)
        {
            // Only exceptions whose Name matches a line, ignoring case, apply, and only their
            // non-null fields do: CurrentFrame and Opacity replace the line's values, while
            // PlusAngle adds to the angle. Applying the same exception twice therefore adds the
            // angle twice: 0.5 plus 0.25 twice gives 1.0.
            foreach(LineException exc in excepciones)
                {
                if (m_Lineas.ContainsKey(exc.Name))
                    {
                    Linea line = m_Lineas[exc.Name];
                    if (exc.CurrentFrame != null)
                    {
                        line.CurrentFrame = exc.CurrentFrame.Value;
                    }
                    if (exc.Opacity != null)
                    {
                        line.Opacity = exc.Opacity.Value;
                    }
                    if (exc.PlusAngle != null)
                    {
                        line.Angulo += exc.PlusAngle.Value;
                    }
                    if(exc.NombreSprite!=null)
                        line.Sprite = line.PaletaSprites.Sprites[exc.NombreSprite];
                }
            }
        }

        #endregion
        //* ----------------------------------------------------------------------
        #region HIT BOUND BOX
        public void CalculateBoundBox()
        {
            // Starts from the extreme int values, so the first endpoint seen sets both bounds.
            int minX = int.MaxValue;
            int minY = int.MaxValue;
            int maxX = int.MinValue;
            int maxY = int.MinValue;

            foreach (Linea l in m_Lineas.Values)
            {
                if (l.Inicio.X < minX) minX = l.Inicio.X;
                if (l.Inicio.X > maxX) maxX = l.Inicio.X;

                if (l.Fin.X < minX) minX = l.Fin.X;
                if (l.Fin.X > maxX) maxX = l.Fin.X;

                if (l.Inicio.Y < minY) minY = l.Inicio.Y;
                if (l.Inicio.Y > maxY) maxY = l.Inicio.Y;

                if (l.Fin.Y < minY) minY = l.Fin.Y;
                if (l.Fin.Y > maxY) maxY = l.Fin.Y;

            }
            // The box is built from all Inicio and Fin points in line coordinates, then moved by
            // _position; a line from (-5,0) to (5,10) with position (100,50) gives X=95, Y=50,
            // Width=10, Height=10.
            m_boundBox.X = minX;
            m_boundBox.Y = minY;
            m_boundBox.Width = maxX - minX;
            m_boundBox.Height = maxY - minY;

            // Uses _position directly; later Position changes shift the box through the setter.
            m_boundBox.X += _position.X;
            m_boundBox.Y += _position.Y;
        }
        /// <summary>
        /// Este metodo retorna true o falso si la animacion es visible en la pantalla o si pasa al lado de esta. 
        /// Esto te sirve para activar o desactivar la animacion
        /// </summary>
        public bool IsInsideScreen(Point Scroll, double Zoom)
        {
            // Works on a copy of the cached box, so the result reflects only the last
            // CalculateBoundBox. The box is shifted by Scroll and scaled around
            // XnaDisplay.ScreenCenter: with X=500, Scroll.X=100, a center X of 400 and Zoom 2, X
            // becomes (400-400)*2+400=400, and a Width of 50 becomes 100.
            Rectangle MyBoundsRect = this.m_boundBox;
            MyBoundsRect.X -= Scroll.X;
            MyBoundsRect.Y -= Scroll.Y;
            MyBoundsRect.X = (int)((MyBoundsRect.X - XnaDisplay.ScreenCenter.X) * Zoom) + XnaDisplay.ScreenCenter.X;
            MyBoundsRect.Y = (int)((MyBoundsRect.Y - XnaDisplay.ScreenCenter.Y) * Zoom) + XnaDisplay.ScreenCenter.Y;
            // The int casts truncate toward zero, so a scaled box can lose up to a pixel in each
            // measure.
            MyBoundsRect.Width = (int)(MyBoundsRect.Width * Zoom);
            MyBoundsRect.Height = (int)(MyBoundsRect.Height * Zoom);
            return MyBoundsRect.Intersects(XnaDisplay.ScreenBoundBox);
        }

        public void CalcularBoundCircleRadius()
        {
            // Only Inicio points count, measured from the frame's local origin; an Inicio of (3,4)
            // gives radius 5, and no lines give 0.
            double maxR = 0;
            double vertexR;
            foreach (Linea l in m_Lineas.Values)
            {
                vertexR = l.Inicio.X * l.Inicio.X + l.Inicio.Y * l.Inicio.Y;
                if (vertexR > maxR) maxR = vertexR;
            }
            this._boundCircle = System.Math.Sqrt(maxR);
        }
        #endregion

    }//*endclass
}
