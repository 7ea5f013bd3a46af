/*
 * Describes a named point on a map with a radius, collision flag, allowed interactions, a text for
 * each interaction and five attached scripts. Position is the single stored point; PositionX,
 * PositionY, GetPos and RealPosToInteract all derive from it. ReadInfoFromFile fills an instance
 * from NAME=value lines of a text reader until a line reading ADD. Each <SCRIPT> line hands the
 * reader to the next script in a fixed order.
 */
using System;
using Microsoft.Xna.Framework;
using System.IO;

namespace XnaAnimationCreator
{
    public class MapaFlag
    {
        public String FlagName { get; set; }
        public Microsoft.Xna.Framework.Point Position { get; set; }

        public Microsoft.Xna.Framework.Point GetPos(int x, int y)
        {
            // Returns the position offset by (x, y): a flag at (100, 50) with (10, -5) gives (110,
            // 45).
            return new Microsoft.Xna.Framework.Point(PositionX + x, PositionY + y);
        }

        public int PositionX
        {
            get
            {
                return Position.X;
            }
            set
            {
                // Point is a struct and Position a property, so one coordinate can't be assigned
                // in place; the setter builds a new Point that keeps the other coordinate.
                Position = new Microsoft.Xna.Framework.Point(value, Position.Y);
            }
        }

        public int PositionY
        {
            get
            {
                return Position.Y;
            }
            set
            {
                Position = new Microsoft.Xna.Framework.Point(Position.X, value);
            }
        }

        public double Radio { get; set; }
        public bool Collision { get; set; }

        public MapaFlag()
        {
            FlagName = "";
            Position = new Microsoft.Xna.Framework.Point(0, 0);
            Collision = false;
            Radio = 20;

            // Creates all five script holders, which ReadInfoFromFile needs when it meets <SCRIPT>
            // lines.
            ScriptOnCollision = new ScriptInfoClass();
            ScriptOnAction = new ScriptInfoClass();
            ScriptOnLook = new ScriptInfoClass();
            ScriptOnTalk = new ScriptInfoClass();
            ScriptOnUseItem = new ScriptInfoClass();
        }

        /// <summary>
        /// Constructor para scripts
        /// </summary>
        public MapaFlag(string nombre, Point position, double radio)
        {
            // This constructor leaves the five script properties null, so a <SCRIPT> line in
            // ReadInfoFromFile needs scripts assigned first; Collision stays false.
            Position = position;
            FlagName = nombre;
            Radio = radio;
        }

        public ScriptInfoClass ScriptOnCollision { get; set; }
        public ScriptInfoClass ScriptOnTalk { get; set; }
        public ScriptInfoClass ScriptOnUseItem { get; set; }
        public ScriptInfoClass ScriptOnLook { get; set; }
        public ScriptInfoClass ScriptOnAction { get; set; }
        
        private bool _canBeLook = true;
        public bool CanBeLook
        {
            get { return _canBeLook; }
            set { _canBeLook = value; }
        }

        private bool _canBeAction = true;
        public bool CanBeAction
        {
            get { return _canBeAction; }
            set { _canBeAction = value; }
        }

        private bool _canBeTalk = true;
        public bool CanBeTalk
        {
            get { return _canBeTalk; }
            set { _canBeTalk = value; }
        }

        private bool _canBeTaken = false;
        public bool CanBeTaken
        {
            get { return _canBeTaken; }
            set { _canBeTaken = value; }
        }

        private string _nameItemToAdd = "";
        public string NameItemToAdd
        {
            get { return _nameItemToAdd; }
            // Stored uppercased and trimmed, so " key " becomes "KEY"; a null value throws here.
            set { _nameItemToAdd = value.ToUpper().Trim(); }
        }

        private string _nameMapElementToHide = "";
        public string NameMapElementToHide
        {
            get { return _nameMapElementToHide; }
            set { _nameMapElementToHide = value.ToUpper().Trim(); }
        }

        private bool _visible = false;
        public bool Visible
        {
            get { return _visible; }
            set { _visible = value; }
        }

        private Point _relPosToInteract = new Point(0, 0);
        public Point RelPosToInteract
        {
            get { return _relPosToInteract; }
            set { _relPosToInteract = value; }
        }

        public Point RealPosToInteract
        {
            // Absolute interaction point, the position plus the relative offset: position (100,
            // 200) with offset (-10, 5) gives (90, 205).
            get { return new Point(PositionX + RelPosToInteract.X, PositionY + RelPosToInteract.Y); }
        }

        private bool _interactLookingLeft = true;
        public bool InteractLookingLeft
        {
            get { return _interactLookingLeft; }
            set { _interactLookingLeft = value; }
        }

        string _whatToSayWhenLook = "";
        public string WhatToSayWhenLook
        {
            get { return _whatToSayWhenLook; }
            set { _whatToSayWhenLook = value; }
        }

        public string WhatToSayWhenTake
        {
            get { return _whatToSayWhenTake; }
            set { _whatToSayWhenTake = value; }
        }

        string _whatToSayWhenAction = "";
        public string WhatToSayWhenAction
        {
            get { return _whatToSayWhenAction; }
            set { _whatToSayWhenAction = value; }
        }

        string _whatToSayWhenTalk = "";
        /// <summary>
        /// Unlike the other texts, this field starts null rather than empty until it is set or
        /// read.
        /// </summary>
        string _whatToSayWhenTake;

        public string WhatToSayWhenTalk
        {
            get { return _whatToSayWhenTalk; }
            set { _whatToSayWhenTalk = value; }
        }

        public enum EnumHeightPos
        { Low, Middle, High }

        EnumHeightPos _heightPos = EnumHeightPos.Low;
        public EnumHeightPos HeightPos
        {
            get { return _heightPos; }
            set { _heightPos = value; }
        }

        string _textoAMostrar = "";
        public string TextoAMostrar
        {
            get { return _textoAMostrar; }
            set { _textoAMostrar = value; }
        }

        public void ReadInfoFromFile(TextReader r)
        {
            // Counts <SCRIPT> lines seen so far, which picks the script that receives the next
            // one.
            int lectScript = 0;
            string[] atributos;
            
            char[] ch = { '=' };
            string s = "";

            do
            {
                // The input must reach the ADD line; at end of stream ReadLine returns null and
                // the Split call throws.
                s = r.ReadLine();
                // Only the piece after the first '=' is used, so any text after a second '=' is
                // dropped; keys match in any case but must have no spaces around them.
                atributos = s.Split(ch);

                if (atributos.Length == 0)
                {
                    atributos = new string[1];
                    atributos[0] = "";
                }

                // Lines without '=' are skipped unless they read exactly "<SCRIPT>" in upper case;
                // this also skips the closing ADD line, which ends the loop through the while
                // condition.
                if (atributos.Length == 1 && atributos[0] != "<SCRIPT>")
                {

                }
                else
                {
                    switch (atributos[0].ToUpper())
                    {
                        case "FLAGNAME":
                            FlagName = atributos[1].Trim();
                            break;
                        case "POSITIONX":
                            // Both points are rebuilt one coordinate at a time, so the X and Y
                            // lines may come in either order.
                            Position = new Point(int.Parse(atributos[1].Trim()), Position.Y);
                            break;
                        case "POSITIONY":
                            Position = new Point(Position.X, int.Parse(atributos[1].Trim()));
                            break;
                        case "RADIO":
                            // Radio is parsed with the current culture, so its decimal separator
                            // must match it; bool.Parse accepts True or False in any case.
                            Radio = double.Parse(atributos[1]);
                            break;
                        case "COLLISION":
                            Collision = bool.Parse(atributos[1]);
                            break;
                        case "CANBELOOK":
                            CanBeLook = bool.Parse(atributos[1]);
                            break;
                        case "CANBEACTION":
                            CanBeAction = bool.Parse(atributos[1]);
                            break;
                        case "CANBETALK":
                            CanBeTalk = bool.Parse(atributos[1]);
                            break;
                        case "CANBETAKEN":
                            CanBeTaken = bool.Parse(atributos[1]);
                            break;
                        case "NAMEITEMTOADD":
                            NameItemToAdd = atributos[1].Trim();
                            break;
                        case "NAMEMAPELEMENTTOHIDE":
                            NameMapElementToHide = atributos[1].Trim();
                            break;
                        case "VISIBLE":
                            Visible = bool.Parse(atributos[1]);
                            break;
                        case "RELPOSTOINTERACTX":
                            RelPosToInteract = new Point(int.Parse(atributos[1]), RelPosToInteract.Y);
                            break;
                        case "RELPOSTOINTERACTY":
                            RelPosToInteract = new Point(RelPosToInteract.X, int.Parse(atributos[1]));
                            break;
                        case "INTERACTLOOKINGLEFT":
                            InteractLookingLeft = bool.Parse(atributos[1]);
                            break;
                        case "WHATTOSAYWHENLOOK":
                            // These texts keep the value as written, spaces included, while names
                            // and numbers are trimmed or parsed.
                            WhatToSayWhenLook = atributos[1];
                            break;
                        case "WHATTOSAYWHENTAKE":
                            WhatToSayWhenTake = atributos[1];
                            break;
                        case "WHATTOSAYWHENACTION":
                            WhatToSayWhenAction = atributos[1];
                            break;
                        case "WHATTOSAYWHENTALK":
                            WhatToSayWhenTalk = atributos[1];
                            break;
                        case "TEXTOAMOSTRAR":
                            TextoAMostrar = atributos[1];
                            break;
                        case "HEIGHTPOS":
                            // An unrecognized height leaves HeightPos unchanged.
                            switch (atributos[1].ToUpper().Trim())
                            {
                                case "LOW":
                                    HeightPos = EnumHeightPos.Low;
                                    break;
                                case "HIGH":
                                    HeightPos = EnumHeightPos.High;
                                    break;
                                case "MIDDLE":
                                    HeightPos = EnumHeightPos.Middle;
                                    break;
                            }
                            break;
                        case "<SCRIPT>":
                            // Scripts are filled in order of appearance: Action, Collision, Look,
                            // Talk, then UseItem. Each call gets the same reader, so lines it
                            // reads are not seen by this loop, and a sixth or later <SCRIPT> only
                            // advances the counter.
                            switch (lectScript)
                            {
                                case 0:
                                    ScriptOnAction.ReadInfoFromFile(r);
                                    break;
                                case 1:
                                    ScriptOnCollision.ReadInfoFromFile(r);
                                    break;
                                case 2:
                                    ScriptOnLook.ReadInfoFromFile(r);
                                    break;
                                case 3:
                                    ScriptOnTalk.ReadInfoFromFile(r);
                                    break;
                                case 4:
                                    ScriptOnUseItem.ReadInfoFromFile(r);
                                    break;
                            }

                            lectScript++;
                            break;
                    }
                }
            } while (s.Trim().ToUpper() != "ADD");
        }


    }
}
