/*
 * Interprets a dialogue script held as a list of text lines, both to play it and to let an editor
 * step through it one statement at a time. A statement starts at a speaker line (@>), a @QUESTION
 * line or a @LABEL line, and the first speaker or question line after a label is absorbed into
 * that label's statement. GotoStatement turns a one-based statement number into the line range
 * [m_StartEditingPosition, Position). Most editing methods call it first, change Scripts, then
 * call IrAProximaLinea(true) to re-render from the statement start. During play, IrAProximaLinea
 * reads lines from Position, raising ActualizarDialogo for speech, HacerPreguntas for answer
 * blocks and CallTrigger for @OUT, until it reaches a boundary; EligioRespuestaNumero resumes play
 * after a question.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace XnaAnimationCreator
{
    public class DialogoPlayerClass
    {
        public enum DialogoState { LineaDeDialogo, CargandoPreguntas, EsperandoRespuesta, Nada }

        /// <summary>
        /// Receives the one-based speaker index, that speaker's name from Personajes and the text
        /// lines gathered for it.
        /// </summary>
        public delegate void ActualizarDialogoDelegate(int numPersonaje, string NombrePersonaje, List<string> Lineas);
        public delegate void HacerPreguntasDelegate(List<string> Preguntas, List<string> PregCommands);
        public delegate void CallTriggerDelegate(string dialogFrom, string trigger);

        /// <summary>
        /// Filled while a question block loads; EligioRespuestaNumero later reads it back by
        /// one-based answer number.
        /// </summary>
        private List<string> m_ComandosDePreguntas = new List<string>();
        private List<string> m_preguntas = new List<string>();
        private DialogoState m_state = DialogoState.Nada;

        public event EventHandler FinDelDialogo;

        private DialogoClass m_Dialogo;
        /// <summary>
        /// Setting a dialogue rebuilds its label table when the value is non-null and rewinds
        /// Position to the first line; m_curStatement and m_state are left as they were.
        /// </summary>
        public DialogoClass Dialogo { get { return m_Dialogo; } set { m_Dialogo = value; if (value != null) { m_Dialogo.RecalcularLabels(); } Position = 0; } }

        public event ActualizarDialogoDelegate ActualizarDialogo;
        public event HacerPreguntasDelegate HacerPreguntas;
        public event CallTriggerDelegate CallTrigger;

        /// <summary>
        /// One-based index into Personajes of the last speaker read; it is kept across calls so a
        /// later flush can still name the speaker.
        /// </summary>
        private int m_curPersonaje = 0;

        /// <summary>
        /// During play, the next script line to read; after GotoStatement, the first line of the
        /// statement that follows the current one, or Scripts.Count at the end.
        /// </summary>
        public int Position { get; set; }

        /// <summary>
        /// One-based number of the selected statement; it is 0 only after GotoStatement has seen an
        /// empty script.
        /// </summary>
        private int m_curStatement = 0;
        /// <summary>
        /// First line of the current statement; together with Position it bounds the line range
        /// that the editing methods read, replace or remove.
        /// </summary>
        private int m_StartEditingPosition = 0;



        /// <summary>
        /// Rewinds playback to the first line and drops any speech or question state; the selected
        /// statement number is kept.
        /// </summary>
        public void EmpesarDeNuevo()
        {
            Position = 0;
            m_state = DialogoState.Nada;
        }

        public string GetCurrentLineLabel()
        {
            GotoStatement(m_curStatement);

            for (int i = m_StartEditingPosition; i < Position; i++)
            {
                if (m_Dialogo.Scripts[i].ToUpper().Contains("@LABEL"))
                {
                    return m_Dialogo.Scripts[i].ToUpper().Replace("@LABEL", "").Trim();
                }
            }

            return "";
        }

        public string GetCurrentGotoLabel()
        {
            GotoStatement(m_curStatement);

            for (int i = m_StartEditingPosition; i < Position; i++)
            {
                if (m_Dialogo.Scripts[i].ToUpper().Contains("@QUESTION"))
                {
                    return "";
                }
                if (m_Dialogo.Scripts[i].ToUpper().Contains("@GOTO"))
                {
                    return m_Dialogo.Scripts[i].ToUpper().Replace("@GOTO", "").Trim();
                }
            }

            return "";
        }

        public string GetCurrentOutParameter()
        {
            GotoStatement(m_curStatement);

            for (int i = m_StartEditingPosition; i < Position; i++)
            {
                if (m_Dialogo.Scripts[i].ToUpper().Contains("@QUESTION"))
                {
                    return "";
                }
                if (m_Dialogo.Scripts[i].ToUpper().Contains("@OUT"))
                {
                    return m_Dialogo.Scripts[i].ToUpper().Replace("@OUT", "").Trim();
                }
            }

            return "";
        }

        public int GetTotalStatements()
        {
            int count = 0;
            // Set by a label line and cleared by the next speaker or question line, which then
            // adds no count of its own.
            bool isLabel = false;

            for (int i = 0; i < m_Dialogo.Scripts.Count; i++)
            {
                if (m_Dialogo.Scripts[i].Contains("@>"))
                {
                    if (!isLabel)
                    {
                        count++;
                    }
                    else
                    {
                        isLabel = false;
                    }
                    
                }
                if (m_Dialogo.Scripts[i].ToUpper().Contains("@QUESTION"))
                {
                    if (!isLabel)
                    {
                        count++;
                    }
                    else
                    {
                        isLabel = false;
                    }
                }
                if (m_Dialogo.Scripts[i].ToUpper().Contains("@LABEL"))
                {
                    // Every label counts, even one that directly follows another label.
                    count++; 
                    isLabel = true;
                }
            }

            return count;
        }

        /// <summary>
        /// Clamps the number to 1..total, then walks the lines counting statement starts. Each
        /// start moves the previous Position into m_StartEditingPosition and sets Position to its
        /// own line. The walk stops once the count passes the target, so [m_StartEditingPosition,
        /// Position) is the target statement.
        /// </summary>
        public void GotoStatement(int statement)
        {
            int TotalStatements = GetTotalStatements() ;
            if (statement >= TotalStatements)
            {
                statement = TotalStatements;
            }
            
            if (statement < 1)
            {
                statement = 1;
            }

            m_curStatement = 0;
            
            // An empty script leaves m_curStatement at 0 and Position untouched.
            if (m_Dialogo.Scripts.Count == 0)
            {
                return;
            }
            
            Position = 0;
            m_StartEditingPosition = 0;
            bool isLabel = false;

            int i = 0;
            for (i = 0; i < m_Dialogo.Scripts.Count && m_curStatement <= statement; i++)
            {
                if (m_Dialogo.Scripts[i].Contains("@>"))
                {
                    if (!isLabel)
                    {
                        m_curStatement++;
                        m_StartEditingPosition = Position;
                        Position = i;
                    }
                    else 
                    {
                        isLabel = false;
                    }
                }
                else if (m_Dialogo.Scripts[i].ToUpper().Contains("@QUESTION"))
                {
                    if (!isLabel)
                    {
                        m_curStatement++;
                        m_StartEditingPosition = Position;
                        Position = i;
                    }
                    else 
                    {
                        isLabel = false;
                    }
                }
                else if (m_Dialogo.Scripts[i].ToUpper().Contains("@LABEL"))
                {
                    m_curStatement++;
                    m_StartEditingPosition = Position;
                    Position = i;
                    isLabel = true;
                }
            }

            // Reaching the end means the target is the last statement, which runs to
            // Scripts.Count; for statement 2 in that example the range becomes [2, 5).
            if (i == m_Dialogo.Scripts.Count)
            {
                m_StartEditingPosition = Position;
                Position = i;
            }

            // Any partial speech or question state is dropped, and the clamped target becomes the
            // current statement.
            m_state = DialogoState.Nada;
            m_curStatement = statement;

            if (m_curStatement < 0)
            {
                m_curStatement = 0;
            }
            if (m_curStatement > TotalStatements+1)
            {
                m_curStatement = TotalStatements + 1;
            }
        }

        /// <summary>
        /// Steps forward; at the last statement, GotoStatement's clamp keeps the selection where it
        /// is.
        /// </summary>
        public void GoNextStatement()
        {
            GotoStatement(m_curStatement + 1);
        }

        /// <summary>
        /// Steps back; from statement 1 the clamp keeps the selection at 1.
        /// </summary>
        public void GoBackStatement()
        {
            GotoStatement(m_curStatement - 1);
        }

        public void GotoStatementLabel(string label)
        {
            int TotalStatements = GetTotalStatements();
            int lastStatement = TotalStatements - 1;

            
            m_curStatement = 0;
            
            if (m_Dialogo.Scripts.Count == 0)
            {
                return;
            }

            Position = 0;
            m_StartEditingPosition = 0;
            bool isLabel = false;

            // Without a match, the walk ends once the count passes total - 1 or at the end of the
            // script.
            for (int i = 0; i < m_Dialogo.Scripts.Count && m_curStatement <= lastStatement; i++)
            {
                if (m_Dialogo.Scripts[i].Contains("@>"))
                {
                    if (!isLabel)
                    {
                        m_curStatement++;
                        m_StartEditingPosition = Position;
                        Position = i;
                    }
                    else
                    {
                        isLabel = false;
                    }

                }
                if (m_Dialogo.Scripts[i].ToUpper().Contains("@QUESTION"))
                {
                    if (!isLabel)
                    {
                        m_curStatement++;
                        m_StartEditingPosition = Position;
                        Position = i;
                    }
                    else
                    {
                        isLabel = false;
                    }
                }
                if (m_Dialogo.Scripts[i].ToUpper().Contains("@LABEL"))
                {
                    m_curStatement++;
                    m_StartEditingPosition = Position;
                    Position = i;
                    isLabel = true;

                    // Tested only on label lines and only after the label has been counted, so at
                    // the break the count is that label's statement number.
                    if (m_Dialogo.Scripts[i].ToUpper().Contains(label.ToUpper().Trim()))
                    {
                        break;
                    }
                }
            }
          
            m_state = DialogoState.Nada;
            GotoStatement(m_curStatement);
        }

        public void IrAProximaLinea(bool ModoEdicion)
        {
            // hay que ver si estamos esperando una respuesta
            if (m_state == DialogoState.EsperandoRespuesta)
            {
                // Play mode re-shows the pending answers and returns, so nothing advances until
                // EligioRespuestaNumero is called; edit mode drops the wait and goes on.
                if (HacerPreguntas != null && !ModoEdicion)
                {
                    HacerPreguntas(m_preguntas, m_ComandosDePreguntas);
                }

                if (ModoEdicion)
                {
                    m_state = DialogoState.Nada;
                }
                else
                {
                    return;
                }
            }

            

            if (ModoEdicion)
            {
                Position = m_StartEditingPosition;
            }

            string scriptLine;
            string[] words;
            char[] space = { ' ' };
            int curQuestion = 0;

            // Marks where this call started; later checks compare against it to tell the
            // statement's own first line apart from the next statement.
            m_StartEditingPosition = Position;

            // Lines of the current speaker, passed to ActualizarDialogo when a command ends the
            // speech.
            List<string> Lineas = new List<string>();
            bool mustContinue = false;

            // Each pass handles one trimmed line. The tests run in this order, so a line is
            // handled by the first command it contains. A pass that leaves mustContinue false ends
            // the call with Position on the line that stopped it.
            do
            {
                scriptLine = Dialogo.Scripts[Position];
                scriptLine = scriptLine.Trim();
                mustContinue = false;

                if (scriptLine == "")
                {
                    mustContinue = true;
                    Position++;
                }
                else if (scriptLine.Contains("@>"))  // este caso indica un character speech
	            {
        		    // A new speaker line ends the current speech: the lines are flushed, and
        		    // Position stays on the @> line so the next call starts that speaker.
        		    if (m_state == DialogoState.LineaDeDialogo)
        		    {
		                // m_curPersonaje is one-based, so 0 means no speaker yet.
		                if (m_curPersonaje > 0 && ActualizarDialogo != null)
		                {
		                    ActualizarDialogo(m_curPersonaje, Dialogo.Personajes[m_curPersonaje - 1], Lineas);
		                }

		                m_state = DialogoState.Nada;
        		        
		                mustContinue = false;
       		        }
       		        else if (m_state == DialogoState.Nada)
       		        {
		                scriptLine = scriptLine.Replace("@>", "").Trim();

		                // The name is upper-cased before the lookup, so it matches only entries
		                // stored upper-case in Personajes. Example: "@> ana" with Personajes
		                // ["LUIS", "ANA"] sets m_curPersonaje to 2.
		                if (Dialogo.Personajes.Contains(scriptLine.ToUpper()))
		                {
		                    m_curPersonaje = Dialogo.Personajes.IndexOf(scriptLine.ToUpper()) + 1;
		                }
		                else
		                {
		                    XnaGeneral.DisplayError("Error en linea " + Position + " esta tratando de acceder al personaje '" + scriptLine + "' el cual no existe");
		                    return;
		                }

		                m_state = DialogoState.LineaDeDialogo;
		                Position++;
		                mustContinue = true;
		            }
		        }
                else if (scriptLine.ToUpper().Contains("@LABEL"))
                {
                    // In play mode labels are simply passed over. In edit mode only the label that
                    // starts this call is passed over; a later label ends the call as the next
                    // statement, flushing any speech first.
                    if (!ModoEdicion || Position == m_StartEditingPosition)
                    {
                        Position++;                        
                        mustContinue = true;
                    }
                    else if (m_curPersonaje > 0 && ActualizarDialogo != null && m_state==DialogoState.LineaDeDialogo)
                    {
                        ActualizarDialogo(m_curPersonaje, Dialogo.Personajes[m_curPersonaje - 1], Lineas);
                    }
                }
                else if (scriptLine.ToUpper().Contains("@GOTO"))
                {
                    // A @GOTO ends speech. In play mode the call stops on it, so the next call
                    // performs the jump; edit mode keeps reading and steps over the @GOTO on the
                    // next pass.
                    if (m_state == DialogoState.LineaDeDialogo)
                    {
                        if (m_curPersonaje > 0 && ActualizarDialogo != null)
                        {
                            ActualizarDialogo(m_curPersonaje, Dialogo.Personajes[m_curPersonaje - 1], Lineas);
                        }

                        m_state = DialogoState.Nada;

                        mustContinue = false;

                        if (ModoEdicion)
                        {
                            mustContinue = true;
                        }
                    }
                    else
                    {
                        // The label is the second space-separated word of the upper-cased line,
                        // and it is matched against the keys of Labels.
                        words = scriptLine.ToUpper().Split(space);
                        if (words.Length < 2)
                        {
                            XnaGeneral.DisplayError("Error en linea " + Position + ", el comando @Goto debe contener un label al cual saltar");
                            return;
                        }

                        if (Dialogo.Labels.ContainsKey(words[1]))
                        {
                            // si estamos cargando un question continuamos
                            if (m_state == DialogoState.CargandoPreguntas)
                            {
                                // curQuestion stays -1 until the block's first @? line.
                                if (curQuestion == -1)
                                {
                                    XnaGeneral.DisplayError("Error en linea " + Position + ", antes de poder agregar un caomado a una pregunta esta debe ser creada con el comando @?");
                                    return;
                                }

                                // Inside a question block the @GOTO is stored as a command of the
                                // latest answer rather than run, with commands joined by ';', for
                                // example "@GOTO FIN;@OUT ABRIR".
                                if (m_ComandosDePreguntas[curQuestion] != "")
                                {
                                    m_ComandosDePreguntas[curQuestion] += ";";
                                }

                                m_ComandosDePreguntas[curQuestion] += scriptLine;
                                
                                Position++;
                                mustContinue = true;
                            }
                            else
                            {
                                if (!ModoEdicion)
                                {
                                    // Play mode jumps to the label's line, which the next pass
                                    // then steps over as a label.
                                    Position = Dialogo.Labels[words[1]];
                                }
                                else
                                {
                                    Position++;
                                }

                                mustContinue = true;
                            }                            
                        }
                        else
                        {
                            XnaGeneral.DisplayError("Error en linea " + Position + ", el Label '" + words[1] + "' no se ha definido");
                            return;
                        }
                    }
       	        }
                else if (scriptLine.ToUpper().Contains("@OUT"))
                {
                    // Outside speech and question blocks the trigger fires at once, with the
                    // parameter upper-cased.
                    if (m_state == DialogoState.Nada)
                    {
                        if (CallTrigger != null)
                        {
                            CallTrigger(m_Dialogo.Nombre, scriptLine.ToUpper().Replace("@OUT", "").Trim());
                        }

                        Position++;
                        mustContinue = true;
                    }
                    else if (m_state == DialogoState.LineaDeDialogo)
		            {
        		        // Inside speech, @OUT ends it; Position stays on the @OUT line, so the
        		        // next call, now in Nada state, fires the trigger.
        		        if (m_curPersonaje > 0 && ActualizarDialogo != null)
		                {
		                    ActualizarDialogo(m_curPersonaje, Dialogo.Personajes[m_curPersonaje - 1], Lineas);
		                }

        		        m_state = DialogoState.Nada;
        		        mustContinue = false;
       		        }
                    else if (m_state == DialogoState.CargandoPreguntas)
                    {
                        if (curQuestion == -1)
                        {
                            XnaGeneral.DisplayError("Error en linea " + Position + ", antes de poder agregar un caomado a una pregunta esta debe ser creada con el comando @?");
                            return;
                        }

                        if (m_ComandosDePreguntas[curQuestion] != "")
                        {
                            m_ComandosDePreguntas[curQuestion] += ";";
                        }

                        m_ComandosDePreguntas[curQuestion] += scriptLine;

                        Position++;
                        mustContinue = true;
                    }
                }
                else if (scriptLine.ToUpper().Contains("@QUESTION"))
                {
                    
                    // @QUESTION ends any speech. In play mode the loop re-reads the same line in
                    // Nada state and starts the block within this call; edit mode stops so the
                    // block shows as its own statement.
                    if (m_state == DialogoState.LineaDeDialogo)
		            {
		                if (m_curPersonaje > 0 && ActualizarDialogo != null)
		                {
		                    ActualizarDialogo(m_curPersonaje, Dialogo.Personajes[m_curPersonaje - 1], Lineas);
		                }

        		        m_state = DialogoState.Nada;

			            if (!ModoEdicion)
			            {
				            mustContinue=true;
			            }
		            }
		            else
		            {
            			// In edit mode, a @QUESTION found later in the call starts the next
            			// statement, unless it directly follows a label, since that label and
            			// question form one statement.
            			if (ModoEdicion && Position > m_StartEditingPosition && !m_Dialogo.Scripts[Position - 1].ToUpper().Contains("@LABEL"))
            			{
			                break;
            			}

			            m_state = DialogoState.CargandoPreguntas;
                		m_preguntas.Clear();
                		Position++;
                		mustContinue = true;

		                // -1 means no answer has been read yet; each @? line raises it by one, so
		                // answers are numbered 0 to 3.
		                curQuestion = -1;
                		m_ComandosDePreguntas.Clear();

                		mustContinue = true;
		            }
                }
                else if (scriptLine.ToUpper().Contains("@ENDQUESTION")) 
                {
        		    // The answers are raised only when HacerPreguntas has a subscriber. The call
        		    // then stops in the waiting state, and later play-mode calls only repeat the
        		    // answers.
        		    if (m_state == DialogoState.CargandoPreguntas)
		            {
        		        if (HacerPreguntas != null)
		                {
		                    HacerPreguntas(m_preguntas, m_ComandosDePreguntas);
		                    m_state = DialogoState.EsperandoRespuesta;
		                    Position++;
		                    mustContinue = false;
		                }
		            }
		            else
		            {
        		        XnaGeneral.DisplayError("Error en linea " + Position + ", Comando @EndQuestion debe cerrar un blque antes declarado @Question");
		                return;
		            }
       	        }
                else if (scriptLine.Contains("@?"))
                {
                    // A fifth @? makes curQuestion 4 and aborts with an error, which limits a
                    // block to four answers.
                    curQuestion++;
                    if (curQuestion >= 4)
                    {
                        XnaGeneral.DisplayError("Error en linea " + Position + ", se esta intentando hacer mas de 4 preguntas");
                        return;
                    }

                    // Each answer gets an empty command slot, so the two lists stay index-aligned.
                    m_preguntas.Add(scriptLine.Replace("@?", "").Trim());
                    m_ComandosDePreguntas.Add("");

                    Position++;
                    mustContinue = true;
                }
                else if (m_state == DialogoState.CargandoPreguntas)
                {
                    if (curQuestion == -1)
                    {
                        XnaGeneral.DisplayError("Error en linea " + Position + ", lo primero que se debe ingresar despues de @Question debe ser una pregunta que empiese con ?");
                        return;
                    }

                    // Plain lines inside a block extend the latest answer's text, joined by a
                    // space.
                    m_preguntas[curQuestion] += " " + scriptLine;
                    Position++; 
                    mustContinue = true;
                }
                else if (m_state == DialogoState.LineaDeDialogo)
                {
                    // Plain lines inside speech are collected. In Nada state, a plain line matches
                    // no branch and ends the call without advancing.
                    Lineas.Add(scriptLine);

                    Position++;
                    mustContinue = true;
                }
            } while (mustContinue && Position < m_Dialogo.Scripts.Count);

            // At the end of the script, FinDelDialogo fires unless answers are pending. Playback
            // then rewinds, and the collected lines are flushed for the last speaker, whose index
            // is still known.
            if (Position >= m_Dialogo.Scripts.Count)
            {
                if (FinDelDialogo != null && m_state!=DialogoState.EsperandoRespuesta)
                {
                    FinDelDialogo.Invoke(this, new EventArgs());
                }

                EmpesarDeNuevo();

                if (m_curPersonaje > 0 && ActualizarDialogo != null)
                {
                    ActualizarDialogo(m_curPersonaje, Dialogo.Personajes[m_curPersonaje - 1], Lineas);
                }
            }
        }

        //-------------------------------------

        public void ReplaceCurrentLine(List<string> lines)
        {
            // Replaces the current statement's lines with the given ones and re-renders it; with
            // no dialogue set, it does nothing.
            if (m_Dialogo != null)
            {
                GotoStatement(m_curStatement);

                if (m_Dialogo.Scripts.Count == 0)
                {
                    m_StartEditingPosition = 0;
                    Position = 0;
                    InsertLinesInCurrentPosition(lines);
                    return;
                }

                GotoStatement(m_curStatement);

                if (Position == 0)
                {
                    EmpesarDeNuevo();
                }
                
                if (m_Dialogo.Scripts[m_StartEditingPosition].ToLower().Contains("@endquestion") && m_Dialogo.Scripts.Count > Position + 1)
                {
                    m_Dialogo.ReplaceLines(m_StartEditingPosition, (Position - m_StartEditingPosition) + 1, lines);
                }

                // When the line just before Position is a label, the count passed is one less, so
                // the replaced range stops short of that label line.
                if (m_Dialogo.Scripts[Position - 1].ToLower().Contains("@label"))
                {
                    m_Dialogo.ReplaceLines(m_StartEditingPosition, (Position - m_StartEditingPosition) - 1, lines);
                }
                else
                {
                    m_Dialogo.ReplaceLines(m_StartEditingPosition, Position - m_StartEditingPosition, lines);
                }

                // Re-renders from the statement's start in edit mode, so the new text is shown.
                Position = m_StartEditingPosition;
                IrAProximaLinea(true);
            }
        }

        /// <summary>
        /// Gives the current statement a label and returns "", or returns an error message when the
        /// name is already taken. An existing label on the statement's first line is renamed, or
        /// one on the line just before it when that index is at least 1. Otherwise a new label line
        /// is inserted at the statement's start. The name is stored trimmed and upper-cased.
        /// </summary>
        public string AddLabelToCurrentLine(string label)
        {
            GotoStatement(m_curStatement);
            if (m_Dialogo.ContainsLabel(label))
            {
                return "El Label '" + label + "ya existe, por favor elija otro";
            }

            if ( m_StartEditingPosition < m_Dialogo.Scripts.Count  && m_Dialogo.Scripts[m_StartEditingPosition].ToUpper().Contains("@LABEL") )
            {
                m_Dialogo.Scripts[m_StartEditingPosition ] = "@LABEL " + label.Trim().ToUpper();
            }
            else if (m_StartEditingPosition - 1 > 0 && m_StartEditingPosition - 1 < m_Dialogo.Scripts.Count && m_Dialogo.Scripts[m_StartEditingPosition - 1].ToUpper().Contains("@LABEL"))
            {
                m_Dialogo.Scripts[m_StartEditingPosition - 1] = "@LABEL " + label.Trim().ToUpper();
            }
            else
            {
                m_Dialogo.Scripts.Insert(m_StartEditingPosition, "@LABEL " + label.Trim().ToUpper()); 
            }

            return "";
        }

        /// <summary>
        /// Inserts the lines ahead of the current statement's first line, then re-renders from
        /// there, so the inserted lines are what gets shown.
        /// </summary>
        public void InsertLinesInCurrentPosition(List<string> lines)
        {
            GotoStatement(m_curStatement);
            
            m_Dialogo.InsertLines(m_StartEditingPosition, lines);
            Position = m_StartEditingPosition;

            IrAProximaLinea(true);
        }

        /// <summary>
        /// Appends the lines, moves to the last statement, and re-renders it.
        /// </summary>
        public void AddLineToTheEnd(List<string> lines)
        {
            m_Dialogo.AddLinesToTheEnd(lines);
            
            GotoStatement(GetTotalStatements()); 
            Position = m_StartEditingPosition;

            IrAProximaLinea(true);
        }

        /// <summary>
        /// GotoStatement clamps 0 up to 1, so this selects the first statement.
        /// </summary>
        public void PutStatementInZero()
        {
            GotoStatement(0);
        }

        public void IrACurrentStatementPosition()
        {
            GotoStatement(m_curStatement);
        }

        public void PutCurrentStatementInCurrentPreviewPosition()
        {
            int TotalStatements = GetTotalStatements();

            m_curStatement = 0;

            if (m_Dialogo.Scripts.Count == 0)
            {
                return;
            }

            bool isLabel=false;

            int i;
            for (i = 0; i < m_Dialogo.Scripts.Count && (i <= m_StartEditingPosition && m_curStatement <= TotalStatements); i++)
            {
                if (m_Dialogo.Scripts[i].Contains("@>"))
                {
                    if (!isLabel)
                    {
                        m_curStatement++;
                    }
                    else
                    {
                        isLabel = false;
                    }
                }
                else if (m_Dialogo.Scripts[i].ToUpper().Contains("@QUESTION"))
                {
                    if (!isLabel)
                    {
                        m_curStatement++;
                    }
                    else
                    {
                        isLabel = false;
                    }
                }
                else if (m_Dialogo.Scripts[i].ToUpper().Contains("@LABEL"))
                {
                    m_curStatement++;
                    isLabel = true;
                }
            }

            if (m_curStatement < 0)
            {
                m_curStatement = 0;
            }

            GotoStatement(m_curStatement);
        }

        /// <summary>
        /// Removes the current statement's lines, then reselects the same statement number, which
        /// now names the statement that followed, and re-renders it.
        /// </summary>
        public void RemoveCurrentLine()
        {
            
            GotoStatement(m_curStatement);

            if (m_Dialogo.Scripts.Count > 0)
            {
                m_Dialogo.RemoveLines(m_StartEditingPosition, Position - m_StartEditingPosition);
            }

            Position = m_StartEditingPosition;

            GotoStatement(m_curStatement);
            IrAProximaLinea(true);
        }

        /// <summary>
        /// Labels maps upper-cased names to line indices. The state is reset so no pending speech
        /// or question carries over, then reading starts at the label's line. An unknown label, or
        /// no dialogue, does nothing.
        /// </summary>
        public void IrALabel(string label, bool ModoEdicion)
        {
            if (m_Dialogo != null && m_Dialogo.Labels.ContainsKey(label.ToUpper()) )
            {
                Position = m_Dialogo.Labels[label.ToUpper()];
                m_StartEditingPosition = Position;

                m_state = DialogoState.Nada;
                IrAProximaLinea(ModoEdicion);
            }
        }

        public void EligioRespuestaNumero(int NumRespuesta)
        {
   
            if (NumRespuesta > m_ComandosDePreguntas.Count || NumRespuesta == 0)
            {
                XnaGeneral.DisplayError("Error se esta intentando elegir la respuesta numero " + NumRespuesta + " la cual no ha sido cargada");
                return;
            }

            string[] commands = m_ComandosDePreguntas[NumRespuesta - 1].ToUpper().Split(';');
            char[] space = { ' ' };

            m_state = DialogoState.Nada;
            // Position is already past the @EndQuestion line; a @Goto below overrides it, and the
            // commands after the first @Goto are skipped.

            foreach (string command in commands)
            {
                if (command.ToUpper().Contains("@GOTO"))
                {
                    string[] words = command.ToUpper().Split(space);
                    if (words.Length < 2)
                    {
                        XnaGeneral.DisplayError("Error en linea " + Position + ", el comando @Goto debe contener un label al cual saltar");
                        break;
                    }

                    if (Dialogo.Labels.ContainsKey(words[1]))
                    {
                        // Position moves to the label's line, and the next IrAProximaLinea
                        // continues play from there.
                        Position = Dialogo.Labels[words[1]];
                        break;
                    }
                    else
                    {
                        XnaGeneral.DisplayError("Error en linea " + Position + ", el Label '" + words[1] + "' no se ha definido");
                        break;
                    }

                }
                else if (command.ToUpper().Contains("@OUT") && CallTrigger != null)
                {
                    CallTrigger(m_Dialogo.Nombre , command.Replace("@OUT", "").Trim());
                }
            }
        }

    }
}
