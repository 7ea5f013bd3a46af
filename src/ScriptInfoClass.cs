/*
 * Stores a script as text lines plus when it runs: on enter, on every frame or on exit. Text joins
 * the lines with '\r' and its setter splits on '\r', while WriteInfoInFile and ReadInfoFromFile
 * move the script through a <SCRIPT> ... </SCRIPT> block of a text file. GetCopy builds a separate
 * script with the same timing and lines.
 */
using System.Collections.Generic;
using System.IO;

namespace XnaAnimationCreator
{
    public class ScriptInfoClass
    {
        #region Properties

        public List<string> ScriptLines { get; set; }
        public EjecucionEnum Ejecucion { get; set; }
        public string Text
        {
            get
            {
                // Every line, the last included, is followed by '\r', so ["a","b"] becomes
                // "a\rb\r"; setting that back passes ["a","b",""] to SetScriptLines.
                string tot = "";
                foreach ( var line in ScriptLines )
                {
                    tot += line;
                    tot += "\r";
                }
                return tot;
            }
            set { SetScriptLines( value.Split( '\r' ) ); }
        }
        #endregion


        public enum EjecucionEnum { OnEnter, OnEveryFrame, OnExit }


        #region Constructores

        public ScriptInfoClass()
        {
            ScriptLines = new List<string>();
            Ejecucion = EjecucionEnum.OnEnter;
        }
        public ScriptInfoClass(EjecucionEnum ejecucion)
        {
            ScriptLines = new List<string>();
            Ejecucion = ejecucion;
        }

        #endregion


        #region Metodos sobre la lista de lineas
        public void SetScriptLines( string[] array )
        {
            ScriptLines = GlobalFunctions.GetStringListFromArray( array );
        }
        public string[] GetScriptLinesArray()
        {
            return GlobalFunctions.GetStringArrayFromList( ScriptLines );
        }
        #endregion


        #region Guardar y abrir del archivo

        /// <summary>
        /// Escribe la informacion en el archivo dado
        /// </summary>
        public void WriteInfoInFile( StreamWriter w )
        {
            w.WriteLine( "<SCRIPT>" );
            // The enum is written by name, e.g. Ejecucion=OnEveryFrame, which the reader matches
            // without case.
            w.WriteLine( "Ejecucion=" + Ejecucion );
            // Lines after this marker are written verbatim, so they may contain '=' without being
            // read back as keys.
            w.WriteLine( "ScriptLines=" );
            foreach ( var line in ScriptLines )
            {
                w.WriteLine( line );
            }
            w.WriteLine( "</SCRIPT>" );
        }

        /// <summary>
        /// Lee la informacion desde el archivo dado
        /// </summary>
        /// <param name="r"> stream de lectura de archivo</param>
        public void ReadInfoFromFile( TextReader r )
        {
            // Expects a </SCRIPT> line before the stream ends, since ReadLine then returns null
            // and Split or Trim on it throws. An opening <SCRIPT> line matches no key and is
            // skipped.
            char[] keyChars = new char[] { '=' };
            string[] splitLine;
            string readline = "";

            // Set at the ScriptLines= line; from then on each line is script text, not a key.
            bool leyendoLineas = false;

            // Reading replaces the lines; Ejecucion changes only if an Ejecucion line is read.
            ScriptLines.Clear();

            do
            {
                readline = r.ReadLine();

                if ( !leyendoLineas )
                {
                    splitLine = readline.Split( keyChars );
                    // Para que splitLine se pueda evaluar con el switch mas abajo y no se produzca nullreferenceexc.
                    if ( splitLine.Length == 0 )
                    {
                        splitLine = new string[ 1 ];
                        splitLine[ 0 ] = "";
                    }

                    switch ( splitLine[ 0 ].ToLower() )
                    {
                        case "ejecucion":
                            if ( splitLine.Length > 1 )
                            {
                                // Compared lower-cased but not trimmed, so surrounding spaces or
                                // an unknown name leave Ejecucion unchanged.
                                switch ( splitLine[ 1 ].ToLower() )
                                {
                                    case "onenter":
                                        Ejecucion = EjecucionEnum.OnEnter;
                                        break;
                                    case "oneveryframe":
                                        Ejecucion = EjecucionEnum.OnEveryFrame;
                                        break;
                                    case "onexit":
                                        Ejecucion = EjecucionEnum.OnExit;
                                        break;
                                }
                            }
                            break;
                        case "scriptlines":
                            leyendoLineas = true;
                            break;
                    }
                }
                else
                {
                    // The closing tag is matched ignoring case and spaces, so a script line that
                    // is only </script> ends the block instead of being stored.
                    if ( readline.Trim().ToUpper() != "</SCRIPT>" )
                        ScriptLines.Add( readline );
                }
            } while ( readline.Trim().ToUpper() != "</SCRIPT>" );
        }
        #endregion

        public ScriptInfoClass GetCopy()
        {
            // Strings are immutable, so copying references yields a list that changes
            // independently of this one.
            var returnScript = new ScriptInfoClass( Ejecucion );
            foreach ( var line in ScriptLines )
            {
                returnScript.ScriptLines.Add( line );
            }
            return returnScript;
        }
    }
}
