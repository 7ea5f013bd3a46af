/*
 * Holds a dialog: a name, a list of character names, a list of script lines, and an index from
 * label names to the line each sits on. It reads and writes a sectioned text format in which
 * header lines switch between properties, characters and scripts, and it offers line editing and
 * label renaming for the script. Labels is rebuilt whenever Scripts is replaced, set or loaded,
 * but the line-editing methods leave it unchanged, so it goes stale after those edits until
 * RecalcularLabels runs again.
 */
using System;
using System.IO;
using System.Collections.Generic;

namespace XnaAnimationCreator
{
    public class DialogoClass
    {
        /// <summary>
        /// Assigning a new list rebuilds Labels; the getter returns the live list, so editing
        /// through it does not.
        /// </summary>
        public List<string> Scripts { 
            get{return m_Lineas;}
            set{m_Lineas=value;RecalcularLabels();}}

        public List<string> Personajes { get; set; }
        /// <summary>
        /// Maps an upper-cased label name to the zero-based index of the line that declares it.
        /// </summary>
        public Dictionary<string, int> Labels { get; set; }

        public String Nombre { get; set; }

        private List<String> m_Lineas = new List<String>();

        /// <summary>
        /// Section of the file the reader is in; Ninguno holds until the first header.
        /// </summary>
        public enum FileReadingState { Ninguno, Propiedades, Personajes, Scripts };
        public DialogoClass()
        {
            Personajes = new List<string>();
            Labels = new Dictionary<string, int>();
            Nombre = "";
        }

        /// <summary>
        /// The first declaration of a name wins; later duplicates are reported through DisplayError
        /// and skipped.
        /// </summary>
        public void RecalcularLabels()
        {
            Labels.Clear();

            //busco en el dialogo los @LABEL
            for (int i = 0; i < Scripts.Count; i++)
            {
                // The match is a substring test in any case, so any line containing @LABEL
                // anywhere is treated as a declaration.
                if (Scripts[i].ToUpper().Contains("@LABEL"))
                {
                    // The name is the second word, so "@label start" gives START; splitting on
                    // single spaces means two spaces after the keyword leave an empty word, which
                    // counts as a missing name.
                    string[] datos=Scripts[i].ToUpper().Trim().Split(new char[] { ' ' });
                    if (datos.Length > 1)
                    {
                        if (datos[1] != "")
                        {
                            if (!Labels.ContainsKey(datos[1]))
                                Labels.Add(datos[1], i);
                            else
                                XnaGeneral.DisplayError("El label '" + datos[1] + "' en la linea " + i + " ya fue definido anteriormente");
                        }
                        else
                            XnaGeneral.DisplayError("Error en linea " + i + ", cada ves que utiliza un comando @Label debe suministrar el nombre del label, y este debe ser unico");
                    }
                    else
                        XnaGeneral.DisplayError("Error en linea " + i + ", cada ves que utiliza un comando @Label debe suministrar el nombre del label, y este debe ser unico");

                }
            }
        }

        /// <summary>
        /// Copies the array into the existing list instead of replacing it, then rebuilds the
        /// labels.
        /// </summary>
        public void SetLineas(string[] lineas)
        {
            m_Lineas.Clear();
            foreach (string linea in lineas)
            {
                m_Lineas.Add(linea);
            }

            RecalcularLabels();
        }

        /// <summary>
        /// Writes a version line, then the properties header and name, then the characters and
        /// scripts sections only when they are not empty; the headers written here are the exact
        /// strings CargarDialogo matches.
        /// </summary>
        public void GuardarDialogo(String FileName)
        {
            System.IO.TextWriter tr = null;
            tr = new StreamWriter(FileName, false);
            tr.WriteLine("#GALVEVIA GAME DIALOG VER 1.0.0");
            tr.WriteLine("#JPCDIALOGO_PROPIEDADES");
            tr.WriteLine("NOMBRE=" + Nombre);

            //guardo la lista de personajes
            if (Personajes.Count > 0)
            {
                tr.WriteLine("#LISTA_DE_PERSONAJES");
                foreach (string personaje in this.Personajes)
                {
                    tr.WriteLine("NOMBRE=" + personaje);
                    // Each character is written as a NOMBRE= line followed by an ADD line, which
                    // the reader accepts and ignores.
                    tr.WriteLine("ADD");
                }
            }

            //guardo los scripts
            if (Scripts.Count > 0)
            {
                tr.WriteLine("#JPCDIALOG_SCRIPTS");
                foreach (string linea in this.Scripts)
                {
                    // Script lines are trimmed on save, so any leading indentation is lost.
                    tr.WriteLine(linea.Trim());
                }
            }

            tr.Close();
        }

        /// <summary>
        /// Clears all data, then reads line by line; a line equal to a section header switches
        /// section, and lines before any header, such as the version line, are ignored.
        /// </summary>
        public void CargarDialogo(String FileName)
        {
            //inicializo todos los datos en blanco
            Nombre = "";
            Scripts.Clear();
            Personajes.Clear();
            Labels.Clear();


            System.IO.TextReader tr = null;
            FileReadingState fileState = FileReadingState.Ninguno;
            string lineaActual = "";
            tr = new StreamReader(FileName);

            // Closed even when a malformed line makes parsing throw.
            using (tr)
            while ((lineaActual = tr.ReadLine()) != null)
            {
                // Only the first '=' separates key and value; anything after a second '=' is
                // dropped.
                string[] data = lineaActual.Split(new char[] { '=' });
                data[0] = data[0].Trim().ToLower();
                if (data.Length > 1)
                    data[1] = data[1].Trim().ToUpper();

                // Headers are matched against the raw line, so extra spaces or a different case
                // make the line ordinary content.
                switch (lineaActual)
                {
                    case "#JPCDIALOGO_PROPIEDADES":
                        {
                            fileState = FileReadingState.Propiedades;
                            break;
                        }
                    case "#LISTA_DE_PERSONAJES":
                        {
                            fileState = FileReadingState.Personajes;
                            break;
                        }
                    case "#JPCDIALOG_SCRIPTS":
                        {
                            fileState = FileReadingState.Scripts;
                            // continue keeps the scripts header from being stored as the first
                            // script line; the other two headers reach their own section, where
                            // their key matches nothing.
                            continue;
                        }
                }


                switch (fileState)
                {   //----------------------------------
                    case FileReadingState.Propiedades:
                        {  //----------------------------------
                            switch (data[0])
                            {
                                case "nombre":
                                    {
                                        Nombre = data[1].ToUpper();
                                        break;
                                    }
                            }
                            break;
                        }
                    //----------------------------------
                    case FileReadingState.Personajes:
                        {  //----------------------------------
                            switch (data[0])
                            {
                                case "nombre":
                                    {
                                        Personajes.Add(data[1].ToUpper());
                                        break;
                                    }
                                case "add":
                                    {
                                        //no hago nada importante
                                        break;
                                    }
                            }
                            break;
                        }
                    //----------------------------------
                    case FileReadingState.Scripts:
                        {  //----------------------------------
                            // Script lines are stored exactly as read, not upper-cased, until
                            // another section header appears.
                            Scripts.Add(lineaActual);
                            break;
                        }
                }//----------------------------------
            }

            // Labels were cleared above, so a file with no script lines leaves them empty.
            if (Scripts.Count > 0)
                RecalcularLabels();

            tr.Close();
        }
        
        /// <summary>
        /// Overwrites length lines from startPos with lines. Extra old lines are removed at the
        /// fixed index startPos+lines.Count, and extra new lines are inserted after the ones
        /// already written.
        /// </summary>
        public void ReplaceLines(int startPos, int length, List<string> lines)
        {
            // For startPos 2, length 3 and two new lines, i=0 and 1 overwrite indexes 2 and 3, and
            // i=2 removes index 4, the old third line. For length 1 and three new lines, i=0
            // overwrites index 2, and i=1 and 2 insert at 3 and 4.
            for (int i = 0; i < length || i < lines.Count; i++)
            {
                if (i < lines.Count && i < length)
                    Scripts[startPos + i] = lines[i];
                else if(i>=lines.Count)
                    Scripts.RemoveAt(startPos + lines.Count);
                else if(i>=length)
                    Scripts.Insert(startPos+i,lines[i]);
            }
        }

        public void InsertLines(int startPos, List<string> lines)
        {
            // Inserting in reverse at one index leaves the lines in their given order, starting at
            // startPos.
            for (int i = lines.Count-1; i >= 0; i--)
            {
                Scripts.Insert(startPos, lines[i]);
            }
        }

        public void AddLinesToTheEnd(List<string> lines)
        {
            for (int i = 0; i < lines.Count; i++)
            {
                Scripts.Add(lines[i]);
            }
        }


        public void RemoveLines(int startPos, int length)
        {
            // Removes at the same index each time and stops when startPos reaches the end of the
            // list, so a length that is too large removes only the lines that exist.
            for (int i = 0; i < length && (Scripts.Count-startPos>0); i++)
            {
                Scripts.RemoveAt(startPos);
            }
        }

        public string ReplaceLabel(string oldLabel, string newLabel)
        {
            oldLabel = oldLabel.ToUpper().Trim();
            newLabel = newLabel.ToUpper().Trim();

            if (oldLabel == newLabel)
                return "El Label que Que esta intentando cambiar es el mismo";

            if (newLabel != "")
            {
                for (int i = 0; i < Scripts.Count; i++)
                {
                    // This is a substring test on every label line, so a name that appears
                    // anywhere inside another label's line counts as taken.
                    if (Scripts[i].ToUpper().Contains("@LABEL") && Scripts[i].ToUpper().Contains(newLabel))
                        return "El nombre de label '" + newLabel + "' ya existe, por favor elija otro";
                }
            }

            for (int i = 0; i < Scripts.Count; i++)
            {
                // Only the line whose whole name is oldLabel matches, and only that name is
                // replaced, so the keyword and other labels' names are left alone.
                if (Scripts[i].ToUpper().Contains("@LABEL") && Scripts[i].ToUpper().Replace("@LABEL", "").Trim() == oldLabel)
                {
                    if (newLabel == "")
                        Scripts[i] = "";

                    // The matching line is rewritten in upper case.
                    Scripts[i] = Scripts[i].ToUpper().Replace("@LABEL " + oldLabel, "@LABEL " + newLabel);
                }

                // A @GOTO line is retargeted only when its whole argument equals oldLabel; it is
                // also upper-cased and trimmed.
                if (Scripts[i].ToUpper().Contains("@GOTO") && Scripts[i].ToUpper().Replace("@GOTO", "").Trim() == oldLabel
                     && newLabel !="")
                {
                    Scripts[i] = Scripts[i].ToUpper().Replace("@GOTO " + oldLabel, "@GOTO " + newLabel).Trim();
                }
            }
            return "";
        }

        /// <summary>
        /// Uses the same substring test as ReplaceLabel's duplicate check, without a guard for an
        /// empty name, so an empty name matches any label line.
        /// </summary>
        public bool ContainsLabel(string newLabel)
        {
            newLabel = newLabel.ToUpper().Trim();
            for (int i = 0; i < Scripts.Count; i++)
            {
                if (Scripts[i].ToUpper().Contains("@LABEL") && Scripts[i].ToUpper().Contains(newLabel))
                    return true;
            }
            return false;
        }
    }
}
