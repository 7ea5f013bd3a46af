/*
 * Holds one character's animation data: an id, a class string, a sprite palette and its animation
 * sequences, keyed by name without regard to case. It saves and loads them as a line-based text
 * block between <CHARACTER> and </CHARACTER>, where each sequence writes and reads its own nested
 * section on the same stream. Abrir reads a file and then PrecalcularFrames stores a computed
 * keyframe for every frame index. AsignarIdALineas numbers named lines from one name list shared
 * by all sequences.
 */
using System.Collections.Generic;
using System.IO;

namespace XnaAnimationCreator
{
    public class CharacterInfoClass
    {
        int m_id;
        public int Id
        {
            get { return m_id; }
            set { m_id = value; }
        }

        string m_claseDeCharacter = "";
        public string ClaseDeCharacter
        {
            get { return m_claseDeCharacter; }
            set { m_claseDeCharacter = value; }
        }

        PaletaDeSpritesClass m_paleta;
        public PaletaDeSpritesClass Paleta
        {
            get { return m_paleta; }
            set { m_paleta = value; }
        }

        /// <summary>
        /// Names differing only in case count as one sequence; Add rejects the second, while
        /// ReadInfoFromFile calls Dictionary.Add directly, which throws ArgumentException on such a
        /// repeat.
        /// </summary>
        Dictionary<string, SecuenciaDeAnimacion> m_secuencias = new Dictionary<string, SecuenciaDeAnimacion>( System.StringComparer.OrdinalIgnoreCase );
        public Dictionary<string, SecuenciaDeAnimacion> Secuencias
        {
            get { return m_secuencias; }
            set { m_secuencias = value; }
        }

        public string SpriteFolder { get; set; }

        /// <summary>
        /// Line names in first-seen order; a name's index is its id. Names are only appended, so
        /// ids stay the same across repeated calls.
        /// </summary>
        List<string> _nombresDeLineas = new List<string>();


        /// <summary>
        /// Returns null for an unknown name; the setter only replaces an existing sequence and
        /// ignores a new name, so new sequences go through Add.
        /// </summary>
        public SecuenciaDeAnimacion this[string Name]
        {
            get
            {
                if ( m_secuencias.ContainsKey( Name ) )
                {
                    return m_secuencias[Name];
                }
                return null;
            }
            set
            {
                if ( m_secuencias.ContainsKey( Name ) )
                {
                    m_secuencias[Name] = value;
                }
            }
        }

        #region Constructores
        public CharacterInfoClass()
        {
            SpriteFolder = "";
        }
        public CharacterInfoClass( string spritefolder )
        {
            SpriteFolder = spritefolder;
        }
        #endregion

        #region Cosas de añadir

        /// <summary>
        /// Returns false and leaves the dictionary unchanged when the name, compared without case,
        /// is already used.
        /// </summary>
        public bool Add( SecuenciaDeAnimacion secuencia )
        {
            if ( m_secuencias.ContainsKey( secuencia.NombreDeEstaSecuenciaDeAnimacion ) )
            {
                return false;
            }
            m_secuencias.Add( secuencia.NombreDeEstaSecuenciaDeAnimacion, secuencia );
            return true;
        }
        #endregion

        #region Para dar Id a las lineas

        /// <summary>
        /// Appends an unseen name and returns its position, e.g. "A" gives 0, then "B" gives 1,
        /// then "A" again gives 0.
        /// </summary>
        public int ObtenerIdDeLinea( string nombre )
        {
            if ( !_nombresDeLineas.Contains( nombre ) )
            {
                _nombresDeLineas.Add( nombre );
            }
            return _nombresDeLineas.IndexOf( nombre );
        }

        /// <summary>
        /// Lines with the same name get the same id in every sequence and keyframe; a linked
        /// target's name gets an id here even before any line with that name is visited.
        /// </summary>
        public void AsignarIdALineas()
        {
            // recorrer todas las lineas y asignar sus id
            foreach ( var secuencia in m_secuencias.Values )
            {
                foreach ( var keyframe in secuencia.m_CuadrosAnimacion )
                {
                    foreach ( var linea in keyframe.m_Lineas.Values )
                    {
                        linea._id = ObtenerIdDeLinea( linea.nombreDeEstaLinea );

                        if ( linea.estaLinkeado && linea.nombreLineaQueLinkea != "" )
                        {
                            linea._idLineaQLinkea = ObtenerIdDeLinea( linea.nombreLineaQueLinkea );
                        }
                    }
                    keyframe.OrganizarLineasEnArray(); // de una vez que calculo el id organizo en un array
                }
            }
        }
        #endregion


        /// <summary>
        /// Escribe la informacion en el archivo dado
        /// </summary>
        public void WriteInfoInFile( StreamWriter w )
        {
            w.WriteLine( "<CHARACTER>" );

            w.WriteLine( "ClaseDeCharacter=" + m_claseDeCharacter );
            w.WriteLine( "Id=" + m_id );
            // Paleta is written before the sequences because ReadInfoFromFile gives each sequence
            // the palette read so far; when null no line is written, and a later read then leaves
            // its palette unchanged.
            if ( m_paleta != null )
            {
                w.WriteLine( "Paleta=" + m_paleta.PaletaFileName );
            }

            foreach ( var secuencia in m_secuencias.Values )
            {
                secuencia.WriteInfoInFile( w );
            }

            w.WriteLine( "</CHARACTER>" );
        }

        public void Guardar( string FileName )
        {
            StreamWriter w = new StreamWriter( FileName );

            WriteInfoInFile( w );

            w.Close();
        }

        public string Abrir( string FileName )
        {
            // Backslashes become the platform separator so paths written with Windows separators
            // also open elsewhere.
            FileName = FileName.Replace( '\\', Path.DirectorySeparatorChar );
            StreamReader r = null;
            // A missing file returns a message instead of throwing; an empty string means success.
            if ( File.Exists( FileName ) )
                r = new StreamReader( FileName );
            else
                return "Archivo no se pudo abrir";

            using ( r )
                ReadInfoFromFile( r );

            PrecalcularFrames();

            return "";
        }

        public void PrecalcularFrames()
        {
            foreach ( var secuencia in m_secuencias.Values )
            {
                var tframes = secuencia.TotalFrames;

                // One entry per frame index, 0 to TotalFrames - 1.
                secuencia._cuadrosPreCalculados = new KeyFrameClass[ tframes ];

                for ( int i = 0; i < tframes; i++ )
                {
                    // Fresh reference values each iteration, so what is stored comes from GetFrame
                    // for this index alone and does not carry over from the previous frame.
                    var refPoint = new Microsoft.Xna.Framework.Point( 0, 0 );
                    double refAngle = 0;

                    bool invertidoHorizontal = false;
                    var keyframe = secuencia.GetFrame( i, ref refPoint, ref refAngle, out invertidoHorizontal );

                    secuencia._cuadrosPreCalculados[ i ] = keyframe;
                    // GetFrame's reference values and flip are copied onto the keyframe, then its
                    // link points, bounds and hitpoints are computed.
                    keyframe.ReferencePointAngle = refAngle;
                    keyframe.NewPosReferencePoint = refPoint;
                    keyframe.InvertidoHorizontal = invertidoHorizontal;

                    keyframe.CalcularLinkPoints();
                    keyframe.CalcularBoundCircleRadius();
                    keyframe.CalculateBoundBox();

                    keyframe.RecalcularHitpoints( false );
                }
            }
        }

        /// <summary>
        /// Lee la informacion desde el archivo dado
        /// </summary>
        /// <param name="r"> stream de lectura de archivo</param>
        public void ReadInfoFromFile( StreamReader r )
        {
            char[] keyChars = new char[] { '=' };
            string[] splitLine;
            string readline = "";

            // Reading replaces the sequences; id, class and palette change only when their keys
            // appear.
            m_secuencias.Clear();

            do // mientras que no lleguemos al final de esta seccion (final del character)
            {
                // A stream ending before </CHARACTER> returns quietly with what was read so far.
                if ( r.EndOfStream )
                {
                    return;
                }

                readline = r.ReadLine();
                // Splits on every '=', so the value is only the text up to a second '=', e.g.
                // "Paleta=a=b" yields "a". Lines matching no key, <CHARACTER> included, are
                // ignored.
                splitLine = readline.Split( keyChars );

                // Para que splitLine se pueda evaluar con el switch mas abajo y no se produzca nullreferenceexc.
                if ( splitLine.Length == 0 )
                {
                    splitLine = new string[ 1 ];
                    splitLine[ 0 ] = "";
                }

                switch ( splitLine[ 0 ].ToLower() )
                {
                    case "clasedecharacter":
                        if ( splitLine.Length > 1 ) m_claseDeCharacter = splitLine[ 1 ].Trim().ToUpper();
                        break;
                    case "id":
                        // int.Parse throws FormatException on non-numeric text.
                        m_id = int.Parse( splitLine[ 1 ], Culture.Get );
                        break;
                    case "paleta":
                        if ( splitLine.Length > 1 )
                            m_paleta = XnaGeneral.AbrirObtenerPaleta( splitLine[ 1 ], SpriteFolder );
                        else
                            m_paleta = null;
                        break;
                    // The sequence reads its own section from the same reader, and this loop
                    // resumes after it.
                    case "<secuenciadeanimacion>":
                        var seq = new SecuenciaDeAnimacion();
                        seq.PaletaDeSprites = m_paleta;
                        seq.ReadInfoFromFile( r );
                        m_secuencias.Add( seq.NombreDeEstaSecuenciaDeAnimacion, seq );
                        break;
                }
            } while ( readline.Trim().ToUpper() != "</CHARACTER>" );
        }
    }
}
