using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using XnaAnimationCreator;

namespace XnaAnimationCreator
{
    public class Character
    {
        public delegate void CharacterDieDelegate(Character chr);

        /// <summary>
        /// Raised by Kill, with this character as the argument, after _isDead has been set, so
        /// handlers already see IsDead as true.
        /// </summary>
        public event CharacterDieDelegate MeDieEvent;

        /// <summary>
        /// Kept within 0 to 100 by the setter: assigning 120 stores 100 and assigning -5 stores 0,
        /// so callers can add or subtract damage without clamping it themselves.
        /// </summary>
        private double _energy = 100;
        public double Energy
        {
            get { return _energy; }
            set 
            {
                if (value < 0) value = 0;
                if (value > 100) value = 100;
                _energy = value;
            }
        }

        #region propiedades para los tintes
        private double _tintRed = 1.0;
        public double TintRed
        {
            get { return _tintRed;}
            set { _tintRed = value;}
        }

        private double _tintGreen = 1.0;
        public double TintGreen
        {
            get { return _tintGreen;} 
            set { _tintGreen = value;}
        }

        private double _tintBlue = 1.0;
        public double TintBlue
        {
            get { return _tintBlue;}
            set { _tintBlue = value;}
        }

        /// <summary>
        /// True when at least one attack in _attacks is both active and flagged HitAll; an empty
        /// attack collection gives false.
        /// </summary>
        public bool HitAll
        {
            get
            {
                foreach (AttackInfoClass info in _attacks)
                    if (info.Active && info.HitAll)
                        return true;
                return false;
            }
        }
        #endregion

        /// <summary>
        /// When true, DoInput leaves KeyLeft, KeyRight, KeyUp and KeyDown false while still reading
        /// the jump, attack and button keys.
        /// </summary>
        private bool _isMovedByMouse = false;
        public bool IsMovedByMouse
        {
            get { return _isMovedByMouse; }
            set { _isMovedByMouse = value; }
        }
        /// <summary>
        /// Case-insensitive equality through string.Compare with ignoreCase set; two nulls compare
        /// equal, while a null and any non-null string do not.
        /// </summary>
        public bool Compare(string a, string b)
        {
            return string.Compare(a, b, true) == 0;
        }

        private bool _startDie = false;
        public bool StartDie
        {
            get { return _startDie; }
            set { _startDie = value; }
        }

        /// <summary>
        /// Holds the result of the last CrearRuta call made by IrAPunto or a ComeAnd method;
        /// NextMoveFollowPath clears it on arrival, and GotoMapFlag clears it when the character is
        /// teleported.
        /// </summary>
        private bool _isFollowingPath = false;
        public bool IsFollowingPath
        {
            get { return _isFollowingPath; }
            set { _isFollowingPath = value; }
        }

        private bool _active = true;
        public bool Active
        {
            get { return _active; }
            set { _active = value; }
        }

        /// <summary>
        /// Created by the Mapa setter only when the map has a MapGrid; while it is null, IrAPunto
        /// and every ComeAnd method return false and NextMoveFollowPath does nothing.
        /// </summary>
        private BusquedaCamino _pathFinder = null;

        #region consequencia de las interacciones
        /// <summary>
        /// The pending action that DoFinishPathInteraction and DoInteraction dispatch on; go means
        /// plain movement with nothing to do on arrival, and neither method has a case for it.
        /// </summary>
        public enum AccionEnum
        {
            goAndLook,
            goAndAction,
            goAndTalk,
            goAndUseItem,
            go
        }
        /// <summary>
        /// Starts as go and returns to go after DoInteraction finishes, so a stale action cannot
        /// fire twice.
        /// </summary>
        private AccionEnum _accionActual = AccionEnum.go;

        public enum TipoObjetoAInteractuarEnum
        {
            character,
            flag,
            ninguno,
            element
        }
        /// <summary>
        /// Tells DoFinishPathInteraction and DoInteraction how to cast _objetoAAccionar; ninguno
        /// means no target, and the casts there assume the two fields were set together by the same
        /// ComeAnd call.
        /// </summary>
        private TipoObjetoAInteractuarEnum _tipoDeObjetoAInteractuar = TipoObjetoAInteractuarEnum.ninguno;
        private object _objetoAAccionar = null;
        /// <summary>
        /// Set only by the ComeAndUseItem overloads and passed along by DoInteraction for
        /// goAndUseItem; DoInteraction does not clear it, unlike the other pending fields.
        /// </summary>
        private InventoryItem _inventarioAEntregar = null;

        private CEnergyBar _energyBar = null;
        public CEnergyBar EnergyBar
        {
            get { return _energyBar; }
            set { _energyBar = value; }
        }
        /// <summary>
        /// Twelve optional animation names, one for each pairing of action (action, talk, use item,
        /// look) and target height (Low, Middle, High). DoFinishPathInteraction plays the matching
        /// one on arrival, and an empty name makes it call DoInteraction at once instead.
        /// </summary>
        private string _animWhenActionLow = "";
        public string AnimWhenActionLow
        {
            get { return _animWhenActionLow; }
            set { _animWhenActionLow = value; }
        }

        private string _animWhenActionMiddle = "";
        public string AnimWhenActionMiddle
        {
            get { return _animWhenActionMiddle; }
            set { _animWhenActionMiddle = value; }
        }

        private string _animWhenActionHigh = "";
        public string AnimWhenActionHigh
        {
            get { return _animWhenActionHigh; }
            set { _animWhenActionHigh = value; }
        }
        ////////YO hable ->->->-
        private string _animWhenTalkLow = "";
        public string AnimWhenTalkLow
        {
            get { return _animWhenTalkLow; }
            set { _animWhenTalkLow = value; }
        }

        private string _animWhenTalkMiddle = "";
        public string AnimWhenTalkMiddle
        {
            get { return _animWhenTalkMiddle; }
            set { _animWhenTalkMiddle = value; }
        }

        private string _animWhenTalkHigh = "";
        public string AnimWhenTalkHigh
        {
            get { return _animWhenTalkHigh; }
            set { _animWhenTalkHigh = value; }
        }
        ////////YO use Item->->->-
        private string _animWhenUseItemLow = "";
        public string AnimWhenUseItemLow
        {
            get { return _animWhenUseItemLow; }
            set { _animWhenUseItemLow = value; }
        }

        private string _animWhenUseItemMiddle = "";
        public string AnimWhenUseItemMiddle
        {
            get { return _animWhenUseItemMiddle; }
            set { _animWhenUseItemMiddle = value; }
        }

        private string _animWhenUseItemHigh = "";
        public string AnimWhenUseItemHigh
        {
            get { return _animWhenUseItemHigh; }
            set { _animWhenUseItemHigh = value; }
        }
        ////////YO Look my -->-->-
        private string _animWhenLookLow = "";
        public string AnimWhenLookLow
        {
            get { return _animWhenLookLow; }
            set { _animWhenLookLow = value; }
        }

        private string _animWhenLookMiddle = "";
        public string AnimWhenLookMiddle
        {
            get { return _animWhenLookMiddle; }
            set { _animWhenLookMiddle = value; }
        }

        private string _animWhenLookHigh = "";
        public string AnimWhenLookHigh
        {
            get { return _animWhenLookHigh; }
            set { _animWhenLookHigh = value; }
        }
        #endregion

        /// <summary>
        /// Tests the point against AbsoluteBoundBox. The right edge is excluded (X &lt; X + Width)
        /// while the bottom edge is included (Y &lt;= Y + Height), so for a box at Y 100 with
        /// height 50, a point at Y 150 counts as inside.
        /// </summary>
        public bool DoesPointIntersectBoundBox(Point point)
        {
            var box = AbsoluteBoundBox;
            return point.X >= box.X &&
                    point.Y >= box.Y &&
                     point.X < box.X + box.Width &&
                      point.Y <= box.Y + box.Height;
        }

        #region Posiciones relativas para que escnea
        private Point _relTalkPosition = new Point(0,0);
        public Point RelTalkPosition
        {
            get { return _relTalkPosition; }
            set { _relTalkPosition = value; }
        }

        public Point AbsoluteTalkPosition
        {
            get 
            {
                // The relative offset is added to the map position first, and the sum is converted
                // to screen coordinates only when a map is set, because DrawText in Say expects
                // screen coordinates.
                Point p = new Point(_relTalkPosition.X+Position.X,_relTalkPosition.Y+Position.Y);

                if (m_Mapa != null)
                    p = m_Mapa.GetScreenPointAtMapPoint(p);

                return p;
            }
        }

        private Point _relInteractionPoint = new Point(0, 0);
        public Point RelInteractionPoint
        {
            get { return _relInteractionPoint;}
            set { _relInteractionPoint = value; }
        }

        /// <summary>
        /// Stays in map coordinates with no screen conversion, because the ComeAnd overloads that
        /// take a Character use it as a path-finder goal.
        /// </summary>
        public Point AbsoluteInteractionPoint
        {
            get    {return new Point(_relInteractionPoint.X + Position.X,_relInteractionPoint.Y + Position.Y);        }
        }

        private Rectangle _relBoundBox = new Rectangle(0,0,0,0);
        public Rectangle RelativeBoundBox
        {
            get { return _relBoundBox;}
            set { _relBoundBox = value; }
        }

        public Rectangle AbsoluteBoundBox
        {
            get
            {
                // The offsets and size are scaled by CharacterScale * Zoom and then moved to
                // Position. Example: relative box (-10, -40, 20, 40), scale 1.5 and position (100,
                // 200) give (85, 140, 30, 60). Each product is truncated toward zero by the int
                // cast.
                double escala = CharacterScale * Zoom;
                return new Rectangle(
                    ((int)(_relBoundBox.X * escala) + Position.X),
                    ((int)(_relBoundBox.Y * escala) + Position.Y),
                    (int)(_relBoundBox.Width * escala),
                    (int)(_relBoundBox.Height * escala)); 
            }
        }

        #endregion

        private Character _parentCharacter = null;

        public Character ParentCharacter
        {
            get { return _parentCharacter; }
            set { _parentCharacter = value; }
        }


        /// <summary>
        /// Delegates to the map with this character as the parent; when no map is set it reports
        /// the error and returns null, so callers must check the result.
        /// </summary>
        public Character CrearCharacter(String clase)
        {
            if(Mapa != null)
            {
                return Mapa.CrearCharacter(clase,this);
            }

            XnaGeneral.DisplayError("Se esta intentando crear un character " +
                "del tipo " + clase + " en " + this.Nombre + " y el mapa esta en nulo");
            return null;
        }

        public Character CrearCharacter(String clase,String nombre)
        {
            if (Mapa != null)
            {
                return Mapa.CrearCharacter(clase,nombre,this);
            }

            XnaGeneral.DisplayError("Se esta intentando crear un character " +
                "del tipo " + clase + " en " + this.Nombre + " y el mapa esta en nulo");
            return null;
        }

        /// <summary>
        /// Triggers the particle effect at the named hitpoint's Position, reading HitPoints so the
        /// positions are current; when the hitpoint is not in the current frame, nothing happens
        /// and no error is shown.
        /// </summary>
        public void CrearParticula(String nombreParticula, String nombreHitpoint,double ZOrder)
        {
            if(this.HitPoints.HitPoints.ContainsKey(nombreHitpoint))
            {
                Point p = this.HitPoints.HitPoints[nombreHitpoint].Position;
                Particles.Trigger(nombreParticula, p.X, p.Y, ZOrder);
            }
        }
        /// <summary>
        /// Used when another character targets this one: its DoFinishPathInteraction reads this
        /// value to pick the Low, Middle or High animation. The constructor sets it to Middle.
        /// </summary>
        public MapaFlag.EnumHeightPos HeightPos { get; set; }

        /// <summary>
        /// Read by a character that arrives to interact with this one, which copies it into its own
        /// FaceLeft; the constructor sets it to true.
        /// </summary>
        public bool InteractLookingLeft { get; set; }

        private string _description = "";
        public string Description
        {
            get { return _description;}
            set { _description = value; }
        }

        private Microsoft.Xna.Framework.Color _talkColor = Color.Blue;
        public Color TalkColor
        {
            get { return _talkColor; }
            set { _talkColor = value; }
        }

        /// <summary>
        /// Shows the text at AbsoluteTalkPosition in TalkColor for the given number of seconds,
        /// keyed by the character's name; nothing is shown while no map is set.
        /// </summary>
        public void Say(string text,double seconds)
        {
            if(m_Mapa != null)
            {
                m_Mapa.DrawText(
                    this.m_nombre,
                    text,
                    AbsoluteTalkPosition.X,
                    AbsoluteTalkPosition.Y,
                    seconds,
                    _talkColor,"DIALOG");
            }

        }
        public void Say(string text)
        {
            // Display time grows with text length: 2 seconds plus a quarter second per character,
            // so a 10-character line stays for 4.5 seconds. An empty string shows nothing at all.
            double cant = 2;
            if (text.Length > 0)
            {
                cant += (text.Length / 4.0);
                Say(text,cant);
            }
        }

        public String ClassName
        {
            get { return m_className; }
        }

        protected string m_className = "";
        protected string m_nombre = "";
        public String Nombre
        {
            get { return m_nombre; }
            set { m_nombre = value; }
        }

        /// <summary>
        /// Reads and writes the player's sequence name directly, so unlike NombreSecuenciaActual it
        /// does not deactivate attacks when the name changes; without a player the getter gives an
        /// empty string and the setter does nothing.
        /// </summary>
        public String AnimationName
        {
            get
            {
                if (m_SecPlayer != null)
                    return m_SecPlayer.NombreDeSecActual;
                else
                    return "";
            }

            set
            {
                if (m_SecPlayer != null)
                    m_SecPlayer.NombreDeSecActual = value;
                else
                    return;
            }
        }

        /// <summary>
        /// Angles in degrees that GetTipoPiso and the slope handling in VerifyCollisionMasmasNuevo
        /// use to sort floors: up to AnguloNormal counts as flat, from there up to AnguloSubida
        /// counts as a walkable slope.
        /// </summary>
        private double _anguloNormal = 30.0;
        public double AnguloNormal
        {
            get { return _anguloNormal;}
            set { _anguloNormal = value;}
        }

        private double _anguloSubida = 47.0;
        public double AnguloSubida
        {
            get { return _anguloSubida; }
            set { _anguloSubida = value; }
        }

        private EnumTipoPiso _tipoPiso;
        public EnumTipoPiso TipoPiso
        {
            get { return _tipoPiso; }
            set { _tipoPiso = value; }
        }
        public double AngleToNextMapPoint
        {
            get { return _angleToNextMapPoint; }
        }

        public double DistanceToNextPathPoint
        {
            get { return _distanceToNextPathPoint; }
        }
        /// <summary>
        /// Runs when a followed path ends. For a flag, element or character target it turns to face
        /// the way the target asks, then chooses the animation for the pending action and the
        /// target's height. If that name is empty it calls DoInteraction right away; otherwise it
        /// only starts the animation and leaves the pending state in place for a later
        /// DoInteraction.
        /// </summary>
        private void DoFinishPathInteraction()
        {
            MapaFlag flag;
            MapElement element;
            Character character;

            if (_tipoDeObjetoAInteractuar == TipoObjetoAInteractuarEnum.flag)
            {
                flag = (MapaFlag)_objetoAAccionar;
                this.FaceLeft = flag.InteractLookingLeft;
                switch (_accionActual)
                {
                    case AccionEnum.goAndAction:
                        switch (flag.HeightPos)
                        {
                            case MapaFlag.EnumHeightPos.Low:
                                if (!string.IsNullOrEmpty(_animWhenActionLow))
                                {
                                    // The frame is reset before the sequence name is assigned,
                                    // because the NombreSecuenciaActual setter ignores a name
                                    // equal to the current one; without this line, repeating the
                                    // same animation would resume mid-sequence.
                                    m_SecPlayer.GoToFrameNumber(0);
                                    NombreSecuenciaActual = _animWhenActionLow;
                                }
                                else
                                    DoInteraction();
                                break;
                            case MapaFlag.EnumHeightPos.Middle:
                                if (!string.IsNullOrEmpty(_animWhenActionMiddle))
                                {
                                    m_SecPlayer.GoToFrameNumber(0);
                                    NombreSecuenciaActual = _animWhenActionMiddle;
                                }
                                else
                                    DoInteraction();
                                break;
                            case MapaFlag.EnumHeightPos.High:
                                if (!string.IsNullOrEmpty(_animWhenActionHigh))
                                {
                                    m_SecPlayer.GoToFrameNumber(0);
                                    NombreSecuenciaActual = _animWhenActionHigh;
                                }
                                else
                                    DoInteraction();
                                break;
                        }
                        break;
                    case AccionEnum.goAndLook:
                        switch (flag.HeightPos)
                        {
                            case MapaFlag.EnumHeightPos.Low:
                                if (!string.IsNullOrEmpty(_animWhenLookLow))
                                {
                                    m_SecPlayer.GoToFrameNumber(0);
                                    NombreSecuenciaActual = _animWhenLookLow;
                                }
                                else
                                    DoInteraction();
                                break;
                            case MapaFlag.EnumHeightPos.Middle:
                                if (!string.IsNullOrEmpty(_animWhenLookMiddle))
                                {
                                    m_SecPlayer.GoToFrameNumber(0);
                                    NombreSecuenciaActual = _animWhenLookMiddle;
                                }
                                else
                                    DoInteraction();
                                break;
                            case MapaFlag.EnumHeightPos.High:
                                if (!string.IsNullOrEmpty(_animWhenLookHigh))
                                {
                                    m_SecPlayer.GoToFrameNumber(0);
                                    NombreSecuenciaActual = _animWhenLookHigh;
                                }
                                else
                                    DoInteraction();
                                break;
                        }
                        break;
                    case AccionEnum.goAndTalk:
                        switch (flag.HeightPos)
                        {
                            case MapaFlag.EnumHeightPos.Low:
                                if (!string.IsNullOrEmpty(_animWhenTalkLow))
                                {
                                    m_SecPlayer.GoToFrameNumber(0);
                                    NombreSecuenciaActual = _animWhenTalkLow;
                                }
                                else
                                    DoInteraction();
                                break;
                            case MapaFlag.EnumHeightPos.Middle:
                                if (!string.IsNullOrEmpty(_animWhenTalkMiddle))
                                {
                                    m_SecPlayer.GoToFrameNumber(0);
                                    NombreSecuenciaActual = _animWhenTalkMiddle;
                                }
                                else
                                    DoInteraction();
                                break;
                            case MapaFlag.EnumHeightPos.High:
                                if (!string.IsNullOrEmpty(_animWhenTalkHigh))
                                {
                                    m_SecPlayer.GoToFrameNumber(0);
                                    NombreSecuenciaActual = _animWhenTalkHigh;
                                }
                                else
                                    DoInteraction();
                                break;
                        }
                        break;
                    case AccionEnum.goAndUseItem:
                        switch (flag.HeightPos)
                        {
                            case MapaFlag.EnumHeightPos.Low:
                                if (!string.IsNullOrEmpty(_animWhenUseItemLow))
                                {
                                    m_SecPlayer.GoToFrameNumber(0);
                                    NombreSecuenciaActual = _animWhenUseItemLow;
                                }
                                else
                                    DoInteraction();
                                break;
                            case MapaFlag.EnumHeightPos.Middle:
                                if (!string.IsNullOrEmpty(_animWhenUseItemMiddle))
                                {
                                    m_SecPlayer.GoToFrameNumber(0);
                                    NombreSecuenciaActual = _animWhenUseItemMiddle;
                                }
                                else
                                    DoInteraction();
                                break;
                            case MapaFlag.EnumHeightPos.High:
                                if (!string.IsNullOrEmpty(_animWhenUseItemHigh))
                                {
                                    m_SecPlayer.GoToFrameNumber(0);
                                    NombreSecuenciaActual = _animWhenUseItemHigh;
                                }
                                else
                                    DoInteraction();
                                break;
                        }
                        break;

                }
            }
            // The three target blocks are independent if statements, so exactly one of them runs,
            // the one matching _tipoDeObjetoAInteractuar; ninguno skips all three.
            if (_tipoDeObjetoAInteractuar == TipoObjetoAInteractuarEnum.character)
            {
                character = (Character)_objetoAAccionar;
                this.FaceLeft = character.InteractLookingLeft;
                switch (_accionActual)
                {
                    case AccionEnum.goAndAction:
                        switch (character.HeightPos)
                        {
                            case MapaFlag.EnumHeightPos.Low:
                                if (!string.IsNullOrEmpty(_animWhenActionLow))
                                {
                                    m_SecPlayer.GoToFrameNumber(0);
                                    NombreSecuenciaActual = _animWhenActionLow;
                                }
                                else
                                    DoInteraction();
                                break;
                            case MapaFlag.EnumHeightPos.Middle:
                                if (!string.IsNullOrEmpty(_animWhenActionMiddle))
                                {
                                    m_SecPlayer.GoToFrameNumber(0);
                                    NombreSecuenciaActual = _animWhenActionMiddle;
                                }
                                else
                                    DoInteraction();
                                break;
                            case MapaFlag.EnumHeightPos.High:
                                if (!string.IsNullOrEmpty(_animWhenActionHigh))
                                {
                                    m_SecPlayer.GoToFrameNumber(0);
                                    NombreSecuenciaActual = _animWhenActionHigh;
                                }
                                else
                                    DoInteraction();
                                break;
                        }
                        break;
                    case AccionEnum.goAndLook:
                        switch (character.HeightPos)
                        {
                            case MapaFlag.EnumHeightPos.Low:
                                if (!string.IsNullOrEmpty(_animWhenLookLow))
                                {
                                    m_SecPlayer.GoToFrameNumber(0);
                                    NombreSecuenciaActual = _animWhenLookLow;
                                }
                                else
                                    DoInteraction();
                                break;
                            case MapaFlag.EnumHeightPos.Middle:
                                if (!string.IsNullOrEmpty(_animWhenLookMiddle))
                                {
                                    m_SecPlayer.GoToFrameNumber(0);
                                    NombreSecuenciaActual = _animWhenLookMiddle;
                                }
                                else
                                    DoInteraction();
                                break;
                            case MapaFlag.EnumHeightPos.High:
                                if (!string.IsNullOrEmpty(_animWhenLookHigh))
                                {
                                    m_SecPlayer.GoToFrameNumber(0);
                                    NombreSecuenciaActual = _animWhenLookHigh;
                                }
                                else
                                    DoInteraction();
                                break;
                        }
                        break;
                    case AccionEnum.goAndTalk:
                        switch (character.HeightPos)
                        {
                            case MapaFlag.EnumHeightPos.Low:
                                if (!string.IsNullOrEmpty(_animWhenTalkLow))
                                {
                                    m_SecPlayer.GoToFrameNumber(0);
                                    NombreSecuenciaActual = _animWhenTalkLow;
                                }
                                else
                                    DoInteraction();
                                break;
                            case MapaFlag.EnumHeightPos.Middle:
                                if (!string.IsNullOrEmpty(_animWhenTalkMiddle))
                                {
                                    m_SecPlayer.GoToFrameNumber(0);
                                    NombreSecuenciaActual = _animWhenTalkMiddle;
                                }
                                else
                                    DoInteraction();
                                break;
                            case MapaFlag.EnumHeightPos.High:
                                if (!string.IsNullOrEmpty(_animWhenTalkHigh))
                                {
                                    m_SecPlayer.GoToFrameNumber(0);
                                    NombreSecuenciaActual = _animWhenTalkHigh;
                                }
                                else
                                    DoInteraction();
                                break;
                        }
                        break;
                    case AccionEnum.goAndUseItem:
                        switch (character.HeightPos)
                        {
                            case MapaFlag.EnumHeightPos.Low:
                                if (!string.IsNullOrEmpty(_animWhenUseItemLow))
                                {
                                    m_SecPlayer.GoToFrameNumber(0);
                                    NombreSecuenciaActual = _animWhenUseItemLow;
                                }
                                else
                                    DoInteraction();
                                break;
                            case MapaFlag.EnumHeightPos.Middle:
                                if (!string.IsNullOrEmpty(_animWhenUseItemMiddle))
                                {
                                    m_SecPlayer.GoToFrameNumber(0);
                                    NombreSecuenciaActual = _animWhenUseItemMiddle;
                                }
                                else
                                    DoInteraction();
                                break;
                            case MapaFlag.EnumHeightPos.High:
                                if (!string.IsNullOrEmpty(_animWhenUseItemHigh))
                                {
                                    m_SecPlayer.GoToFrameNumber(0);
                                    NombreSecuenciaActual = _animWhenUseItemHigh;
                                }
                                else
                                    DoInteraction();
                                break;
                        }
                        break;

                }
            }
            if (_tipoDeObjetoAInteractuar == TipoObjetoAInteractuarEnum.element)
            {
                element = (MapElement)_objetoAAccionar;
                this.FaceLeft = element.InteractLookingLeft;
                switch (_accionActual)
                {
                    case AccionEnum.goAndAction:
                        switch (element.HeightPos)
                        {
                            case MapaFlag.EnumHeightPos.Low:
                                if (!string.IsNullOrEmpty(_animWhenActionLow))
                                {
                                    m_SecPlayer.GoToFrameNumber(0);
                                    NombreSecuenciaActual = _animWhenActionLow;
                                }
                                else
                                    DoInteraction();
                                break;
                            case MapaFlag.EnumHeightPos.Middle:
                                if (!string.IsNullOrEmpty(_animWhenActionMiddle))
                                {
                                    m_SecPlayer.GoToFrameNumber(0);
                                    NombreSecuenciaActual = _animWhenActionMiddle;
                                }
                                else
                                    DoInteraction();
                                break;
                            case MapaFlag.EnumHeightPos.High:
                                if (!string.IsNullOrEmpty(_animWhenActionHigh))
                                {
                                    m_SecPlayer.GoToFrameNumber(0);
                                    NombreSecuenciaActual = _animWhenActionHigh;
                                }
                                else
                                    DoInteraction();
                                break;
                        }
                        break;
                    case AccionEnum.goAndLook:
                        switch (element.HeightPos)
                        {
                            case MapaFlag.EnumHeightPos.Low:
                                if (!string.IsNullOrEmpty(_animWhenLookLow))
                                {
                                    m_SecPlayer.GoToFrameNumber(0);
                                    NombreSecuenciaActual = _animWhenLookLow;
                                }
                                else
                                    DoInteraction();
                                break;
                            case MapaFlag.EnumHeightPos.Middle:
                                if (!string.IsNullOrEmpty(_animWhenLookMiddle))
                                {
                                    m_SecPlayer.GoToFrameNumber(0);
                                    NombreSecuenciaActual = _animWhenLookMiddle;
                                }
                                else
                                    DoInteraction();
                                break;
                            case MapaFlag.EnumHeightPos.High:
                                if (!string.IsNullOrEmpty(_animWhenLookHigh))
                                {
                                    m_SecPlayer.GoToFrameNumber(0);
                                    NombreSecuenciaActual = _animWhenLookHigh;
                                }
                                else
                                    DoInteraction();
                                break;
                        }
                        break;
                    case AccionEnum.goAndTalk:
                        switch (element.HeightPos)
                        {
                            case MapaFlag.EnumHeightPos.Low:
                                if (!string.IsNullOrEmpty(_animWhenTalkLow))
                                {
                                    m_SecPlayer.GoToFrameNumber(0);
                                    NombreSecuenciaActual = _animWhenTalkLow;
                                }
                                else
                                    DoInteraction();
                                break;
                            case MapaFlag.EnumHeightPos.Middle:
                                if (!string.IsNullOrEmpty(_animWhenTalkMiddle))
                                {
                                    m_SecPlayer.GoToFrameNumber(0);
                                    NombreSecuenciaActual = _animWhenTalkMiddle;
                                }
                                else
                                    DoInteraction();
                                break;
                            case MapaFlag.EnumHeightPos.High:
                                if (!string.IsNullOrEmpty(_animWhenTalkHigh))
                                {
                                    m_SecPlayer.GoToFrameNumber(0);
                                    NombreSecuenciaActual = _animWhenTalkHigh;
                                }
                                else
                                    DoInteraction();
                                break;
                        }
                        break;
                    case AccionEnum.goAndUseItem:
                        switch (element.HeightPos)
                        {
                            case MapaFlag.EnumHeightPos.Low:
                                if (!string.IsNullOrEmpty(_animWhenUseItemLow))
                                {
                                    m_SecPlayer.GoToFrameNumber(0);
                                    NombreSecuenciaActual = _animWhenUseItemLow;
                                }
                                else
                                    DoInteraction();
                                break;
                            case MapaFlag.EnumHeightPos.Middle:
                                if (!string.IsNullOrEmpty(_animWhenUseItemMiddle))
                                {
                                    m_SecPlayer.GoToFrameNumber(0);
                                    NombreSecuenciaActual = _animWhenUseItemMiddle;
                                }
                                else
                                    DoInteraction();
                                break;
                            case MapaFlag.EnumHeightPos.High:
                                if (!string.IsNullOrEmpty(_animWhenUseItemHigh))
                                {
                                    m_SecPlayer.GoToFrameNumber(0);
                                    NombreSecuenciaActual = _animWhenUseItemHigh;
                                }
                                else
                                    DoInteraction();
                                break;
                        }
                        break;

                }
            }
        }
        /// <summary>
        /// Reports the pending action to the loaded map through Juego.Get.MapaCargado rather than
        /// this.Mapa, passing the target, this character and, for goAndUseItem, the item to hand
        /// over. It then clears the action, target type and target, so calling it again does
        /// nothing until a new ComeAnd call.
        /// </summary>
        public void DoInteraction()
        {
            MapaFlag flag;
            Character chr;
            MapElement element;
            if (_tipoDeObjetoAInteractuar == TipoObjetoAInteractuarEnum.flag)
            {
                flag = (MapaFlag)_objetoAAccionar;
                switch (_accionActual)
                {
                    case AccionEnum.goAndAction:
                        Juego.Get.MapaCargado.FlagOnAction(flag, this, 2);
                        break;
                    case AccionEnum.goAndLook:
                        Juego.Get.MapaCargado.FlagOnLook(flag, this, 2);
                        break;
                    case AccionEnum.goAndTalk:
                        Juego.Get.MapaCargado.FlagOnTalk(flag, this, 2);
                        break;
                    case AccionEnum.goAndUseItem:
                        Juego.Get.MapaCargado.FlagOnUseItem(flag, this, _inventarioAEntregar, 2);
                        break;
                }
            }
            if (_tipoDeObjetoAInteractuar == TipoObjetoAInteractuarEnum.character)
            {
                chr = (Character)_objetoAAccionar;
                switch (_accionActual)
                {
                    case AccionEnum.goAndAction:
                        Juego.Get.MapaCargado.CharacterOnAction(chr, this, 2);
                        break;
                    case AccionEnum.goAndLook:
                        Juego.Get.MapaCargado.CharacterOnLook(chr, this, 2);
                        break;
                    case AccionEnum.goAndTalk:
                        Juego.Get.MapaCargado.CharacterOnTalk(chr, this, 2);
                        break;
                    case AccionEnum.goAndUseItem:
                        Juego.Get.MapaCargado.CharacterOnUseItem(chr, this, _inventarioAEntregar, 2);
                        break;
                }
            }

            if (_tipoDeObjetoAInteractuar == TipoObjetoAInteractuarEnum.element)
            {
                element = (MapElement)_objetoAAccionar;
                switch (_accionActual)
                {
                    case AccionEnum.goAndAction:
                        Juego.Get.MapaCargado.ElementOnAction(element, this, 2);
                        break;
                    case AccionEnum.goAndLook:
                        Juego.Get.MapaCargado.ElementOnLook(element, this, 2);
                        break;
                    case AccionEnum.goAndTalk:
                        Juego.Get.MapaCargado.ElementOnTalk(element, this, 2);
                        break;
                    case AccionEnum.goAndUseItem:
                        Juego.Get.MapaCargado.ElementOnUseItem(element, this, _inventarioAEntregar, 2);
                        break;
                }
            }

            // These resets run for every target type, including ninguno, which makes DoInteraction
            // safe to call with no pending action.
            _accionActual = AccionEnum.go;
            _tipoDeObjetoAInteractuar = TipoObjetoAInteractuarEnum.ninguno;
            _objetoAAccionar = null;
        }

        private bool _isDead = false;
        /// <summary>
        /// Marks the character dead and notifies MeDieEvent subscribers; it does not set Active to
        /// false, so Update and Draw keep running.
        /// </summary>
        public virtual void Kill()
        {
            _isDead = true;
            if (MeDieEvent != null)
                MeDieEvent(this);
        }

        public GalveviaCollection<LineException> LineExceptions
        {
            get
            {
                if (m_SecPlayer != null)
                    return m_SecPlayer.LineExceptions;
                return null;
            }
        }

        private CAI _ai = null;
        public CAI AI
        {
            get { return _ai; }
            // The setter also points the AI back at this character so that it can drive it; while
            // _ai is set, Update calls _ai.Update instead of DoInput.
            set
            {
                _ai = value;
                _ai.Character = this;
            }
        }

        public bool IsDead
        {
            get { return _isDead; }
        }
        /// <summary>
        /// Called once per update in Scum mode. It asks the path finder for the distance and angle
        /// to the next route point and stores them; on the last step it scales the current velocity
        /// so its length is a tenth of the remaining distance (40 px left gives 4 px per update).
        /// When the finder reports no further step while following, the character snaps to the
        /// route end and finishes the interaction.
        /// </summary>
        public void NextMoveFollowPath()
        {
            double angle, distance;
            if (_pathFinder != null)
            {
                // The path-finder call comes first in the condition, so it runs on every update
                // even when _isFollowingPath is false; in that case control reaches the else
                // branch, which only zeroes the motion.
                if (_pathFinder.GetDirAndAngleOfComando(this.Position, 5.0
                    , out angle, out distance) && _isFollowingPath)
                {
                    _distanceToNextPathPoint = distance;
                    _angleToNextMapPoint = angle;
                    _isFollowingPath = true;
                    if (_pathFinder.IsLastStep())
                    {
                        DirectionDistance = _distanceToNextPathPoint / 10.0;
                        return;
                    }
                }
                else
                {
                    if (_isFollowingPath)
                    {
                        // Snapping to End before DoFinishPathInteraction makes the arrival
                        // position exact whatever rounding happened on the way, and the
                        // interaction animation starts from that point.
                        this.Position = _pathFinder.End;
                        DoFinishPathInteraction();
                    }
                    _isFollowingPath = false;
                    _distanceToNextPathPoint = 0;
                    DirectionDistance = 0;
                }
            }
        }

        /// <summary>
        /// Plain walking: any pending interaction is discarded first, so arriving at the goal
        /// triggers nothing. The return value is also stored in _isFollowingPath, so a failed route
        /// leaves the character idle.
        /// </summary>
        public bool IrAPunto(Point goal)
        {
            if (_pathFinder != null)
            {
                _accionActual = AccionEnum.go;
                _tipoDeObjetoAInteractuar = TipoObjetoAInteractuarEnum.ninguno;
                _objetoAAccionar = null;
                return _isFollowingPath = _pathFinder.CrearRuta(Position, goal);
            }
            else return false;
        }

        /// <summary>
        /// Each ComeAnd overload follows the same pattern: it stores the action, target type and
        /// target, then routes to the flag's or element's RealPosToInteract. If CrearRuta fails,
        /// the pending fields stay set, but with _isFollowingPath false the arrival code never
        /// runs.
        /// </summary>
        public bool ComeAndLook(MapaFlag flag)
        {
            if (_pathFinder != null)
            {
                _accionActual = AccionEnum.goAndLook;
                _tipoDeObjetoAInteractuar = TipoObjetoAInteractuarEnum.flag;
                _objetoAAccionar = flag;
                return _isFollowingPath = _pathFinder.CrearRuta(Position, flag.RealPosToInteract);
            }
            else return false;
        }

        public bool ComeAndAction(MapaFlag flag)
        {
            if (_pathFinder != null)
            {
                _accionActual = AccionEnum.goAndAction;
                _tipoDeObjetoAInteractuar = TipoObjetoAInteractuarEnum.flag;
                _objetoAAccionar = flag;
                return _isFollowingPath = _pathFinder.CrearRuta(Position, flag.RealPosToInteract);
            }
            else return false;
        }

        public bool ComeAndTalk(MapaFlag flag)
        {
            if (_pathFinder != null)
            {
                _accionActual = AccionEnum.goAndTalk;
                _tipoDeObjetoAInteractuar = TipoObjetoAInteractuarEnum.flag;
                _objetoAAccionar = flag;
                return _isFollowingPath = _pathFinder.CrearRuta(Position, flag.RealPosToInteract);
            }
            else return false;
        }

        /// <summary>
        /// Like the other ComeAnd overloads, but it also stores the item, which DoInteraction later
        /// hands to the map's FlagOnUseItem.
        /// </summary>
        public bool ComeAndUseItem(MapaFlag flag, InventoryItem inv)
        {
            if (_pathFinder != null)
            {
                _accionActual = AccionEnum.goAndUseItem;
                _tipoDeObjetoAInteractuar = TipoObjetoAInteractuarEnum.flag;
                _objetoAAccionar = flag;
                _inventarioAEntregar = inv;
                return _isFollowingPath = _pathFinder.CrearRuta(Position, flag.RealPosToInteract);
            }
            else return false;
        }

        public bool ComeAndAction(MapElement ele)
        {
            if (_pathFinder != null)
            {
                _accionActual = AccionEnum.goAndAction;
                _tipoDeObjetoAInteractuar = TipoObjetoAInteractuarEnum.element;
                _objetoAAccionar = ele;
                return _isFollowingPath = _pathFinder.CrearRuta(Position, ele.RealPosToInteract);
            }
            else return false;
        }

        public bool ComeAndLook(MapElement ele)
        {
            if (_pathFinder != null)
            {
                _accionActual = AccionEnum.goAndLook;
                _tipoDeObjetoAInteractuar = TipoObjetoAInteractuarEnum.element;
                _objetoAAccionar = ele;
                return _isFollowingPath = _pathFinder.CrearRuta(Position, ele.RealPosToInteract);
            }
            else return false;
        }

        public bool ComeAndTalk(MapElement ele)
        {
            if (_pathFinder != null)
            {
                _accionActual = AccionEnum.goAndTalk;
                _tipoDeObjetoAInteractuar = TipoObjetoAInteractuarEnum.element;
                _objetoAAccionar = ele;
                return _isFollowingPath = _pathFinder.CrearRuta(Position, ele.RealPosToInteract);
            }
            else return false;
        }

        public bool ComeAndUseItem(MapElement ele, InventoryItem inv)
        {
            if (_pathFinder != null)
            {
                _accionActual = AccionEnum.goAndUseItem;
                _tipoDeObjetoAInteractuar = TipoObjetoAInteractuarEnum.element;
                _objetoAAccionar = ele;
                _inventarioAEntregar = inv;
                return _isFollowingPath = _pathFinder.CrearRuta(Position, ele.RealPosToInteract);
            }
            else return false;
        }

        /// <summary>
        /// Overloads for a Character target route to the target's AbsoluteInteractionPoint, taken
        /// from the target's position at the time of the call, so a target that moves afterwards is
        /// not tracked.
        /// </summary>
        public bool ComeAndLook(Character chr)
        {
            if (_pathFinder != null)
            {
                _accionActual = AccionEnum.goAndLook;
                _tipoDeObjetoAInteractuar = TipoObjetoAInteractuarEnum.character;
                _objetoAAccionar = chr;
                return _isFollowingPath = _pathFinder.CrearRuta(Position, chr.AbsoluteInteractionPoint);
            }
            else return false;
        }

        public bool ComeAndAction(Character chr)
        {
            if (_pathFinder != null)
            {
                _accionActual = AccionEnum.goAndAction;
                _tipoDeObjetoAInteractuar = TipoObjetoAInteractuarEnum.character;
                _objetoAAccionar = chr;
                return _isFollowingPath = _pathFinder.CrearRuta(Position, chr.AbsoluteInteractionPoint);
            }
            else return false;
        }

        public bool ComeAndTalk(Character chr)
        {
            if (_pathFinder != null)
            {
                _accionActual = AccionEnum.goAndTalk;
                _tipoDeObjetoAInteractuar = TipoObjetoAInteractuarEnum.character;
                _objetoAAccionar = chr;
                return _isFollowingPath = _pathFinder.CrearRuta(Position, chr.AbsoluteInteractionPoint);
            }
            else return false;
        }

        public bool ComeAndUseItem(Character chr, InventoryItem inv)
        {
            if (_pathFinder != null)
            {
                _accionActual = AccionEnum.goAndUseItem;
                _tipoDeObjetoAInteractuar = TipoObjetoAInteractuarEnum.character;
                _objetoAAccionar = chr;
                _inventarioAEntregar = inv;
                return _isFollowingPath = _pathFinder.CrearRuta(Position, chr.AbsoluteInteractionPoint);
            }
            else return false;
        }

        /// <summary>
        /// Written by NextMoveFollowPath while a route is followed; the distance is reset to 0 when
        /// following stops, while the angle keeps its last value.
        /// </summary>
        private double _distanceToNextPathPoint = 0;
        private double _angleToNextMapPoint = 0;
        /// <summary>
        /// Multiplier on animation speed in Update and on the speed cap in Walk; Run overwrites it
        /// from the current horizontal speed.
        /// </summary>
        public double PlayerMotionSpeed {get;set;}

        public GameManagerClass GameManager { get; set; }

        public KeyboardAssignationClass KeyboardAssignation { get; set; }

        protected bool m_CollisionHappened = false;

        public bool HittingSomeone { get; set; }

        /// <summary>
        /// DireccionX and DireccionY are the velocity in pixels per update, stored as floats in
        /// m_direccion; positive Y points down, because gravity is added to it and PositionY grows
        /// by it.
        /// </summary>
        public double DireccionX
        {
            get { return m_direccion.X; }
            set { m_direccion.X = (float)value; }
        }

        public double DireccionY
        {
            get { return m_direccion.Y; }
            set { m_direccion.Y = (float)value; }
        }

        public double ZOrder { get; set; }

        private Vector2 m_direccion = new Vector2(0, 0);

        // aqui el player lo lee el archivo del character y se lo apasa a SecuenciaPlayer
        protected XnaSecuenciaPlayer m_SecPlayer = null;
        public XnaSecuenciaPlayer SecuenciaPlayer
        {
            get
            {
                return m_SecPlayer;
            }
        }

        /// <summary>
        /// Attacks are deactivated whenever the sequence changes through NombreSecuenciaActual or
        /// the animation-changing Transition overloads.
        /// </summary>
        private AttackCollection _attacks = new AttackCollection();
        
        public enum CharState
        {
            OnAir,
            OnGround
        }

        /// <summary>
        /// Written by the collision passes. IsOnAir and IsOnGround below do not read it, and the
        /// two can disagree.
        /// </summary>
        public CharState State { get; set; }

        public bool IsOnAir
        {
            // Derived from AtachToLedge, not from State. VerifyCollisionWithMapPlataformer can set
            // State to OnAir while keeping AtachToLedge true when the floor is 2 to 50 px below,
            // so IsOnAir is false there.
            get { return !AtachToLedge; }
        }

        public bool IsOnGround
        {
            get { return AtachToLedge; }
        }


        public double Parallax { get; set; }

        public bool floating = false;
        public bool Floating
        {
            get { return floating; }
            set { floating = value; }
        }

        public bool CanHitPlayers { get; set; }

        public bool CanHitEnemies { get; set; }

        public float Speed = 200f;

        private bool _invencible = false;
        public bool Invencible
        {
            get { return _invencible; }
            set { _invencible = value; }
        }

        bool m_LockearSecuencia = false;
        protected bool CharFileFacingLeft = false;
        

        /// <summary>
        /// True when the displayed facing differs from the way the sprite file is drawn, which
        /// means frame lines and hitpoints must be mirrored about PositionX.
        /// </summary>
        public bool Invertido
        {
            get { return !(CharFileFacingLeft == FaceLeft); }
        }

        public bool Attacking
        {
            get
            {
                return _attacks.Attacking();
            }
        }

        public AttackCollection Attacks
        {
            get { return _attacks; }
        }

        public List<BeingHitInfoClass> BeingHits { get; set; }

        /// <summary>
        /// Edge flags (KeyJump and the like) are true only on the update a key goes down; the Hold
        /// flags stay true while it is held. Both sets are cleared and rebuilt each update by
        /// DoInput, or cleared before the AI runs.
        /// </summary>
        public bool KeyLeft = false;
        public bool KeyRight = false;
        public bool KeyUp = false;
        public bool KeyDown = false;
        public bool KeyJump = false;
        public bool KeyAttack = false;
        public bool KeySecondary = false;
        public bool KeyButton1 = false;
        public bool KeyButton2 = false;
        public bool KeyButton3 = false;
        public bool KeyJumpHold = false;
        public bool KeyAttackHold = false;
        public bool KeySecondaryHold = false;
        public bool KeyButton1Hold = false;
        public bool KeyButton2Hold = false;
        public bool KeyButton3Hold = false;
        public bool IsAPlayer { get; set; }

		public PressedKeys pressedKey;
        public PressedKeys PressedKey;
        /// <summary>
        /// Previous input states used by DoInput for edge detection; they are updated only when
        /// DoInput runs, so they go stale while an AI drives the character.
        /// </summary>
        KeyboardState m_previoKeyboardState;
        GamePadState m_previoGamePadState;
        CharState StateAnterior { get; set; }
        

        public bool _FacingRight
        {
            get { return m_face == CharDir.Right; }
        }

        public bool _FacingLeft
        {
            get { return m_face == CharDir.Left; }
        }

        public enum CharDir
        {
            Left,
            Right
        }

        public CharDir Face
        {
            get
            {
                return m_face;
            }
            set
            {
                // The sprite is flipped when the requested facing differs from the file's facing.
                // Example: a file drawn facing left with Face set to Right sets InvertirHorizontal
                // to true. The setter dereferences m_SecPlayer without a null check.
                m_face = value;
                if (m_face == CharDir.Right)
                {
                    m_SecPlayer.InvertirHorizontal = CharFileFacingLeft;
                }
                if (m_face == CharDir.Left)
                {
                    m_SecPlayer.InvertirHorizontal = !CharFileFacingLeft;
                }
            }
        }

        public bool FaceLeft
        {
            get
            {
                return Face == CharDir.Left;
            }
            set
            {
                if (value)
                    Face = CharDir.Left;
                else
                    Face = CharDir.Right;
            }
        }

        public bool FaceRight
        {
            get
            {
                return Face == CharDir.Right;
            }
            set
            {
                if (!value)
                    Face = CharDir.Left;
                else
                    Face = CharDir.Right;
            }
        }


        CharDir m_face = CharDir.Right;

        public int FrameNumber
        {
            get
            {
                // The player's frame number is truncated to an int, so a fractional frame 3.7
                // reads as 3.
                return (int)m_SecPlayer.CurrentFrameNumber;
            }
            set
            {
                m_SecPlayer.GoToFrameNumber(value);
            }
        }

        /// <summary>
        /// The default animation names and frame labels for these slots are assigned in the
        /// constructor.
        /// </summary>
        public AnimationsNameAndFrame AnimQuieto { get; set; }


        public AnimationsNameAndFrame AnimSaltando { get; set; }


        public AnimationsNameAndFrame AnimCaminando { get; set; }


        public AnimationsNameAndFrame AnimCallendo { get; set; }


        public AnimationsNameAndFrame AnimAtaque1 { get; set; }


        public AnimationsNameAndFrame AnimAtaque2 { get; set; }


        public AnimationsNameAndFrame AnimAgachado { get; set; }


        public AnimationsNameAndFrame CurrentAnim { get; set; }
        public AnimationsNameAndFrame LastAnim { get; set; }



        /// <summary>
        /// Polar view of the velocity in degrees. Setting it keeps the current length and changes
        /// only the direction, so on a stopped character (length 0) setting an angle leaves both
        /// components at 0.
        /// </summary>
        public double DirectionAngleGra
        {
            get
            {
                return Linea.GetAngleGrad(new Vector2(0, 0), new Vector2((float)DireccionX, (float)DireccionY));
            }
            set
            {
                double dist = DirectionDistance;
                value = (value * Math.PI) / 180;

                DireccionX = Math.Cos(value) * dist;
                DireccionY = Math.Sin(value) * dist;
            }
        }

        /// <summary>
        /// Setting the length keeps the current direction; cos and sin are applied to the new
        /// length, so 10 at an angle of 0 gives (10, 0).
        /// </summary>
        public double DirectionDistance
        {
            get
            {
                return Linea.GetDistance(new Vector2(0, 0), new Vector2((float)DireccionX, (float)DireccionY));
            }
            set
            {
                double angle = Linea.GetAngleRadians(new Vector2(0, 0), new Vector2((float)DireccionX, (float)DireccionY));

                DireccionX = Math.Cos(angle) * value;
                DireccionY = Math.Sin(angle) * value;
            }
        }

        public Point GetPos(int x, int y)
        {
            return new Point(Position.X + x, Position.Y + y);
        }

        /// <summary>
        /// _VecPos mirrors the position as floats, so Scum mode can build up sub-pixel movement
        /// that the player's integer position would lose; _VecLastPos holds its value from the
        /// start of the previous update.
        /// </summary>
        private Vector2 _VecLastPos = new Vector2();
        private Vector2 _VecPos = new Vector2();
        /// <summary>
        /// Filled by Update in TileGridCollision mode before moving; VerifyCollisionWithTileGrids
        /// resets a blocked axis to it.
        /// </summary>
        private Point _positionBeforeMove;

        public Point Position
        {
            get
            {
                return m_SecPlayer.Position;
            }
            set
            {
                // Writing through the player and then refreshing _VecPos keeps the two in step;
                // code that writes to m_SecPlayer directly must update _VecPos itself.
                m_SecPlayer.Position = value;
                _VecPos = new Vector2(Position.X, Position.Y);
            }
        }

        public double PositionX
        {
            get
            {
                return m_SecPlayer.PositionX;
            }
            set
            {
                // The player gets the truncated integer while _VecPos keeps the fraction:
                // assigning 10.7 stores 10 in the player and 10.7 in _VecPos.
                m_SecPlayer.PositionX = (int)value;
                _VecPos.X = (float)value;
            }
        }

        public double PositionY
        {
            get
            {
                return m_SecPlayer.PositionY;
            }
            set
            {
                m_SecPlayer.PositionY = (int)value;
                _VecPos.Y = (float)value;

            }
        }

        public Point Scroll
        {
            get
            {
                return m_SecPlayer.Scroll;
            }
            set
            {
                m_SecPlayer.Scroll = value;
            }
        }

        public double Zoom
        {
            get
            {
                // Without a player the getter returns 1 and the setter does nothing, which keeps
                // AbsoluteBoundBox usable before the player exists.
                if (m_SecPlayer != null)
                    return m_SecPlayer.Zoom;
                else
                    return 1;
            }
            set
            {
                if (m_SecPlayer != null)
                    m_SecPlayer.Zoom = (float)value;
            }
        }

        int _team = 0;
        public int Team
        {
            get { return _team; }
            set { _team = value; }
        }

        /// <summary>
        /// Multiplied with Zoom for AbsoluteBoundBox and copied into the player by Draw;
        /// CalcularPerspectiva overwrites it.
        /// </summary>
        double _characterScale = 1.0;
        public double CharacterScale
        {
            get { return _characterScale; }
            set { _characterScale = value; }
        }

        protected Game m_game = null;
        protected GameTime _gameTime = new GameTime();
        public Point ScreenCenter
        {
            get
            {
                return XnaDisplay.ScreenCenter;
            }
        }

        public double Gravity { get; set; }

        public double WalkAcceleration { get; set; }

        public double WalkMaxSpeed { get; set; }

        public double RunAcceleration { get; set; }

        public double RunMaxSpeed { get; set; }

        public double Friction { get; set; }

        public double AirFriction { get; set; }

        public double JumpDistanceToGroundOffset { get; set; }

        public double AngleOffset
        {
            get
            {
                return m_SecPlayer.AngleOffset;
            }
            set
            {
                m_SecPlayer.AngleOffset = value;
            }
        }

        /// <summary>
        /// Degree view of the radian AngleOffset: 90 stores about 1.5708 and reading back gives 90.
        /// </summary>
        public double AngleOffsetGrad
        {
            get
            {
                return AngleOffset * 180.0 / Math.PI;
            }
            set
            {
                AngleOffset = value * Math.PI / 180.0;
            }
        }

        public bool PlataformerCollision
        {
            get
            {
                // Reports true with no map; the setter only writes when a map exists, so the
                // constructor's assignment of true has no effect before Mapa is set.
                return Mapa == null || Mapa.PlataformerCollision;
            }
            set
            {
                if (Mapa != null)
                    Mapa.PlataformerCollision = value;
            }
        }

        public XnaSecuenciaPlayer AnimPlayer
        {
            get
            {
                return m_SecPlayer;

            }
        }

        public void GotoFrameLabel(string label)
        {
            m_SecPlayer.GoToKeyFrameLabel(label);
        }

        // con esto podemos ir a un frame de otra secuencia
        public void GotoAnim(string anim, string label)
        {
            // The sequence is switched first so that the label is looked up in the new animation;
            // the setter also deactivates attacks if the name changed.
            NombreSecuenciaActual = anim;
            m_SecPlayer.GoToKeyFrameLabel(label);
        }
        
        // esta anim se va a correr sobre esta secuencia
        public void GotoFrameNumber(int number)
        {
            m_SecPlayer.GoToFrameNumber(number);
        }

        public String NombreSecuenciaActual
        {
            get
            {
                return m_SecPlayer.NombreDeSecActual;
            }
            set
            {
                // Assigning the name that is already playing does nothing, so the animation does
                // not restart; callers that need a restart reset the frame themselves first, as
                // DoFinishPathInteraction does.
                if(m_SecPlayer.NombreDeSecActual != value)
                {
                    Attacks.DeactivateAll();
                    m_SecPlayer.NombreDeSecActual = value;
                }
            }
        }

        public void Stop()
        {
            // Stop and Play only toggle the player's Stopped flag and do nothing when there is no
            // player.
            if (m_SecPlayer != null)
            {
                m_SecPlayer.Stopped = true;
            }
        }

        public void Play()
        {
            if (m_SecPlayer != null)
            {
                m_SecPlayer.Stopped = false;
            }
        }

        /// <summary>
        /// Cache flag for HitPoints; Update clears it at its start and again after advancing the
        /// frame, because both moves can change hitpoint positions.
        /// </summary>
        bool _hitPointsRecalculados = false;

        // los hitpoints,outpoints inpoints aqui se calculan cuando se accede
        //por eso evita recalcularlos si ya no se modifico la secuencia , para optimizar
        public ListaDeHitPoints HitPoints
        {
            get
            {
                // The first read after the flag is cleared moves the frame to Position and
                // recomputes the hitpoints with the current mirroring; later reads in the same
                // update return the same list without more work.
                if (!_hitPointsRecalculados)
                {
                    m_SecPlayer.Frame.Position = Position;
                    m_SecPlayer.Frame.RecalcularHitpoints(Invertido);
                    _hitPointsRecalculados = true;
                }
                return m_SecPlayer.Frame.Hitpoints;
            }
        }

        /// <summary>
        /// At most one character is held at a time. Update moves it along GrabLineToFollow each
        /// tick while it is set.
        /// </summary>
        Character _grabbedCharacter = null;
        public Character GrabbedCharacter
        {
            get { return _grabbedCharacter; }
            set { _grabbedCharacter = value; }
        }

        public void ReleaseGrabbed(string message)
        {
            // The held character's Grabbed flag is cleared before YouAreReleased is called, so an
            // override already sees itself as free; the reference is dropped last.
            if (GrabbedCharacter != null)
            {
                GrabbedCharacter.Grabbed = false;
                GrabbedCharacter.YouAreReleased(message);
                GrabbedCharacter = null;
            }
        }

        public virtual void YouAreReleased(string message)
        { 
        }

        public void PlaySound(string cueName)
        {
            SoundManager.Instance.Play(cueName);
        }

        public bool GrabbingSomeone
        {
            get { return GrabbedCharacter != null; }
        }

        ///////////////////////////////
        bool _grabbed = false;
        public bool Grabbed
        {
            get { return _grabbed; }
            set { _grabbed = value; }
        }

        string _grabLineToFollow = "";
        public string GrabLineToFollow
        {
            get { return _grabLineToFollow; }
            set { _grabLineToFollow = value; }
        }

        /// <summary>
        /// Takes hold of chr only when nothing is held yet, marks it as grabbed, and returns
        /// whether it succeeded; a second grab returns false and keeps the first target.
        /// </summary>
        public virtual bool YouGrabedMe(Character chr,string atackName)
        {
            if (GrabbedCharacter == null)
            {
                _grabbedCharacter = chr;
                chr.Grabbed = true;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Means standing on or close to a floor: SetJump requires it, the collision passes set or
        /// clear it, and Impulse clears it on any vertical push.
        /// </summary>
        public bool AtachToLedge { get; set; }

        /// <summary>
        /// Names of hitpoints that VerifyCollisionWithMapPlataformer reads for each side it tests;
        /// the constructor fills all of them except HitpointNamesCanBeGrabed with empty lists.
        /// </summary>
        public List<string> HitpointNamesLanding { get; set; }
        public List<string> HitpointNamesHittingUp { get; set; }
        public List<string> HitpointNamesGoingLeft { get; set; }
        public List<string> HitpointNamesGoingRight { get; set; }
        public List<string> HitpointNamesCanBeGrabed { get; set; }

        ///////////////////////////////////////////////
        GalveviaStringList _limitMap = new GalveviaStringList();
        /// <summary>
        /// Name lists that select frame lines or hitpoints for each test: LimitMap lines are tested
        /// against the map in the V6 passes, LimitDown points act as feet, LimitUp points as the
        /// head, and LimitFront and LimitBack are chosen by facing for walls.
        /// </summary>
        public GalveviaStringList LimitMap
        {
            get { return _limitMap; }
            set { _limitMap = value; }
        }
        GalveviaStringList _limitDown = new GalveviaStringList();
        public GalveviaStringList LimitDown
        {
            get { return _limitDown; }
            set { _limitDown = value; }
        }
        GalveviaStringList _limitFront = new GalveviaStringList();
        public GalveviaStringList LimitFront
        {
            get { return _limitFront; }
            set { _limitFront = value; }
        }
        GalveviaStringList _limitBack = new GalveviaStringList();
        public GalveviaStringList LimitBack
        {
            get { return _limitBack; }
            set { _limitBack = value; }
        }
        GalveviaStringList _limitUp = new GalveviaStringList();
        public GalveviaStringList LimitUp
        {
            get { return _limitUp; }
            set { _limitUp = value; }
        }

        List<Linea> _auxDistToGround = new List<Linea>();

        ////////////////////////////////////////////
        public GrabInfoClass GrabInfo { get; set; }

        protected Microsoft.Xna.Framework.Point m_lastPosition = new Point(0, 0);
        private XNAMap m_Mapa = null;
        public XNAMap Mapa
        {
            get
            {
                return m_Mapa;
            }
            set
            {
                m_Mapa = value;
                // Changing the map replaces the path finder, so a route in progress is lost; a map
                // without a MapGrid disables path finding.
                if (m_Mapa != null && m_Mapa.MapGrid != null)
                    _pathFinder = m_Mapa.BusquedaDeCaminoFactory();
                else
                    _pathFinder = null;
            }
        }

        /// <summary>
        /// Returns null when no map is set or the hitpoint is not in the current frame, without
        /// showing an error in those cases; a created character is placed at the hitpoint's Fin
        /// point.
        /// </summary>
        public Character CrearCharacterAtHitpoint(String clase,String hitpointName)
        {
            Character chr = null;
            if(m_Mapa != null)
            {
                if(HitPoints.HitPoints.ContainsKey(hitpointName))
                {
                    chr = m_Mapa.CrearCharacter(clase,this);
                    if(chr == null)
                    {
                        XnaGeneral.DisplayError("No se pudo crear la clase de character '" + clase + "'");
                        return chr;
                    }

                    chr.Position = HitPoints.HitPoints[hitpointName].Fin;
                }
            }

            return chr;
        }

        public void ApplyImpulse(Vector2 Impulse)
        {
        }

        /// <summary>
        /// The sequence player is created before any property that forwards to it, such as
        /// Position, Zoom or Face, because those setters dereference m_SecPlayer.
        /// </summary>
        public Character(Game game, string className, string spriteFolder, string XmlAnimFile, string firstAnim, bool CharFacingLeft, Character parent)
        {
            m_game = game;
            m_className = className;
            GameManager = new GameManagerClass();
            GameManager.MotionSpeed = 1f;
            _parentCharacter = parent;
            // A child character joins its parent's team, which matters for any code that compares
            // Team values.
            if (_parentCharacter != null)
                Team = _parentCharacter.Team;

            m_SecPlayer = new XnaSecuenciaPlayer(game, spriteFolder, XmlAnimFile, firstAnim);
            // The handler attached here has an empty body, so sequence changes trigger nothing in
            // this class.
            m_SecPlayer.CurrentSecHasChanged += new XnaSecuenciaPlayer.FrameReachedDelegate(m_SecPlayer_CurrentSecHasChanged);
            m_SecPlayer.ParentCharacter = this;

            HitpointNamesLanding = new List<string>();
            HitpointNamesHittingUp = new List<string>();
            HitpointNamesGoingLeft = new List<string>();
            HitpointNamesGoingRight = new List<string>();

            CharFileFacingLeft = CharFacingLeft;
            Floating = false;
            State = CharState.OnAir;
            Position = new Point(0, 0);
            Gravity = 0.5;
            WalkAcceleration = 1;
            WalkMaxSpeed = 5;
            Friction = 0.6f;
            AirFriction = 0.1f;
            RunAcceleration = 0.6f;
            RunMaxSpeed = 10;
            CharacterScale = 1;
            Zoom = 1;
            PlayerMotionSpeed = 1;
            ZOrder = 0.9;
            JumpDistanceToGroundOffset = 10;
            Parallax = 1;

            AnimQuieto = new AnimationsNameAndFrame("quieto", "");
            AnimCaminando = new AnimationsNameAndFrame("caminando", "");
            AnimSaltando = new AnimationsNameAndFrame("saltando", "start");
            AnimCallendo = new AnimationsNameAndFrame("saltando", "POR_CAER");
            AnimAtaque1 = new AnimationsNameAndFrame("pedo", "");
            AnimAtaque2 = new AnimationsNameAndFrame("punch", "");
            CurrentAnim = AnimQuieto;

            CanHitPlayers = true;
            CanHitEnemies = true;
            IsAPlayer = true;
            BeingHits = new List<BeingHitInfoClass>();
            PlataformerCollision = true;
            KeyboardAssignation = new KeyboardAssignationClass();
            AtachToLedge = false;
            GrabInfo = new GrabInfoClass();
            HeightPos = MapaFlag.EnumHeightPos.Middle;
            InteractLookingLeft = true;
        }

        private void m_SecPlayer_CurrentSecHasChanged(string AnimationName, string FrameReached, int KeyFrameNumber)
        {
        }

        /// <summary>
        /// Pulls horizontal speed toward zero by Friction times timeSpeed on the ground, or by
        /// AirFriction in the air, and clamps at zero so that friction never reverses the motion.
        /// Example: 0.4 with Friction 0.6 would become -0.2, which is clamped to 0, so the second
        /// check does not run in the same call.
        /// </summary>
        private void AplicarFriccion(float timeSpeed)
        {
            if (State == CharState.OnGround)
            {
                if (DireccionX > 0)
                {
                    DireccionX -= (float)Friction * timeSpeed;
                    if (DireccionX < 0)
                        DireccionX = 0;
                }
                if (DireccionX < 0)
                {
                    DireccionX += (float)Friction * timeSpeed;
                    if (DireccionX > 0)
                        DireccionX = 0;
                }
            }
            else if (State == CharState.OnAir)
            {
                if (DireccionX > 0)
                {
                    DireccionX -= (float)AirFriction * timeSpeed;
                    if (DireccionX < 0)
                        DireccionX = 0;
                }
                if (DireccionX < 0)
                {
                    DireccionX += (float)AirFriction * timeSpeed;
                    if (DireccionX > 0)
                        DireccionX = 0;
                }
            }
        }

        /// <summary>
        /// Scales the character by its height between two map flags. A line runs from (distance
        /// between flags, scaleAtTop) to (0, 100), and the character's offset above the bottom flag
        /// is read on it as a percentage. Example: flags at Y 500 and 300 with scaleAtTop 50 give m
        /// -0.25 and n 100; a character at Y 400 (offset 100) gets scale 0.75. A map with no flags
        /// returns 1 and leaves CharacterScale alone.
        /// </summary>
        public double CalcularPerspectiva(string flagBottom, string flagTop, double scaleAtTop)
        {
            if (Mapa.MapFlags.Count == 0)
                return 1;

            int distancia = Mapa.MapFlags[flagBottom].PositionY - Mapa.MapFlags[flagTop].PositionY;
            double m, n;
            if (Linea.GetLineFunction(new Point(distancia, (int)scaleAtTop), new Point(0, 100), out m, out n))
            {
                int y = Mapa.MapFlags[flagBottom].PositionY - Position.Y;
                double escala = (m * y + n) / 100.0;
                CharacterScale = escala;
                return escala;
            }
            return CharacterScale;
        }

        /// <summary>
        /// Order matters. Physics runs first with the velocity left by the previous update, then
        /// input or AI sets new intent, and last the animation advances, so the hitpoints and lines
        /// the AI reads still come from the previous frame.
        /// </summary>
        public virtual void Update(GameTime gameTime)
        {
            if (!Active)
                return;

            _hitPointsRecalculados = false;
            // timeSpeed and GameManager.MotionSpeed are the same value, so the frame speed below
            // is MotionSpeed squared times PlayerMotionSpeed: 0.5 and 1.5 give 0.375.
            float timeSpeed = GameManager.MotionSpeed;
            _gameTime = gameTime;
            // _VecPos still holds last tick's result here, so _VecLastPos becomes the position
            // from before this update's movement.
            _VecLastPos = _VecPos;

            if (m_Mapa != null)
            {
                switch (m_Mapa.ModoDeFisica)
                {
                    case XNAMap.ModoDeFisicaEnum.Box2D:
                    case XNAMap.ModoDeFisicaEnum.Box2DScum:
                        // The Box2D modes do no movement or collision here; they only reset the
                        // collision flag for this tick.
                        m_CollisionHappened = false;
                        break;
                    case XNAMap.ModoDeFisicaEnum.PlataformerSinMotor:
                        // In the platformer modes gravity is added before the collision pass, so
                        // it takes effect on this tick's move; floating characters keep their
                        // vertical speed.
                        if (!floating)
                            DireccionY += (float)Gravity * timeSpeed;
                        VerifyCollisionV6(timeSpeed);
                        AplicarFriccion(timeSpeed);
                        break;
                    case XNAMap.ModoDeFisicaEnum.PlataformerSinMotorTileGrid:
                        if (!floating)
                            DireccionY += (float)Gravity * timeSpeed;
                        VerifyCollisionV6WithTileGrid(timeSpeed);
                        AplicarFriccion(timeSpeed);
                        break;
                    case XNAMap.ModoDeFisicaEnum.TileGridCollision:
                        // The position is saved before moving so that VerifyCollisionWithTileGrids
                        // can reset a blocked axis to it; here gravity is added after the move and
                        // only affects the next tick.
                        _positionBeforeMove.X = (int)PositionX;
                        _positionBeforeMove.Y = (int)PositionY;
                        PositionX += DireccionX * GameManager.MotionSpeed;
                        PositionY += DireccionY * GameManager.MotionSpeed;
                        if (!floating)
                            DireccionY += (float)Gravity * GameManager.MotionSpeed;
                        VerifyCollisionWithTileGrids();
                        AplicarFriccion(timeSpeed);
                        break;
                    case XNAMap.ModoDeFisicaEnum.Scum:
                        NextMoveFollowPath();
                        // Movement is added to the float _VecPos and truncated copies are written
                        // straight to the player, so fractional steps (0.4 px per tick reaches 1
                        // px after three ticks) are kept instead of being lost to rounding.
                        _VecPos.X += (float)(DireccionX * GameManager.MotionSpeed);
                        _VecPos.Y += (float)(DireccionY * GameManager.MotionSpeed);
                        m_SecPlayer.PositionX = (int)_VecPos.X;
                        m_SecPlayer.PositionY = (int)_VecPos.Y;
                        break;
                }
            }

            if (_ai == null)
            {
                DoInput();
            }
            else
            {
                if (Keyboard.GetState().IsKeyDown(Keys.Q))
                    Kill();
                // Controls are cleared before the AI runs, so it starts from no keys pressed and
                // sets only the ones it wants this tick.
                ClearControls();
                _ai.Update(gameTime);
            }

            float frameSpeed = GameManager.MotionSpeed * (float)PlayerMotionSpeed * timeSpeed;
            m_SecPlayer.GoToNextFrame(true, frameSpeed);
            // The frame has just changed, so the hitpoint cache must be rebuilt on its next read.
            _hitPointsRecalculados = false;

            // The grabbed character follows the start of the named line of the current frame. X is
            // mirrored with facing, and the grabbed character faces the other way and takes the
            // line's angle, negated.
            if (GrabbingSomeone && m_SecPlayer.Frame.m_Lineas.ContainsKey(GrabLineToFollow))
            {
                Linea linea = m_SecPlayer.Frame.m_Lineas[GrabLineToFollow];
                int signo = 1;
                if (Invertido)
                    signo = -1;
                // Example: at Position (100, 50) with the line starting at (20, -30) and Invertido
                // true, the held character is placed at (80, 20).
                GrabbedCharacter.Position = new Point(Position.X + signo * linea.Inicio.X, linea.Inicio.Y + Position.Y);
                GrabbedCharacter.FaceLeft = !FaceLeft;
                GrabbedCharacter.AngleOffset = -linea.Angulo;
            }
        }

        /// <summary>
        /// The position and scale are copied into the player right before drawing, so values set
        /// since Update are drawn; the flag passed along is true only for the exact class name
        /// CHRCITIZEN.
        /// </summary>
        public void Draw(SpriteBatch spriteBatch)
        {
            if (!Active)
                return;

            m_SecPlayer.PositionX = (int)PositionX;
            m_SecPlayer.PositionY = (int)PositionY;
            m_SecPlayer.CharacterScale = (float)CharacterScale;
            bool esCiudadano = ClassName == "CHRCITIZEN";
            m_SecPlayer.DrawFrame(spriteBatch, Parallax, esCiudadano, this);
        }

        public virtual void SendMessage(Character sender, string message, int iParam, string sParam)
        {
        }

        /// <summary>
        /// Teleports to the named flag and stops path following, but leaves any pending interaction
        /// stored; an unknown flag name or a missing map does nothing.
        /// </summary>
        public void GotoMapFlag(string FlagName)
        {
            if (m_Mapa != null && m_Mapa.MapFlags.ContainsKey(FlagName))
            {
                _isFollowingPath = false;
                Position = m_Mapa.MapFlags[FlagName].Position;
            }
        }

        /// <summary>
        /// Works only while AtachToLedge is set; a positive Speed becomes an upward velocity
        /// because negative Y points up.
        /// </summary>
        public void SetJump(int Speed)
        {
            if (AtachToLedge)
            {
                DireccionY = -Speed;
                State = CharState.OnAir;
                AtachToLedge = false;
            }
        }

        /// <summary>
        /// Moves the character left by distance when it is not Invertido and right when it is, so
        /// the step follows the sprite file's own left side whatever the facing.
        /// </summary>
        public void Slide(int distance)
        {
            if (CharFileFacingLeft)
            {
                if (Face == CharDir.Right)
                    PositionX += distance;
                else
                    PositionX -= distance;
                return;
            }
            if (Face == CharDir.Right)
                PositionX -= distance;
            else
                PositionX += distance;
        }

        /// <summary>
        /// With considerFace, direction.X is read in the sprite file's frame: it is added when not
        /// Invertido and subtracted when Invertido. Example: a file drawn facing right, now facing
        /// left, given (5, -3) gets DireccionX reduced by 5 and DireccionY reduced by 3, and it
        /// leaves the ledge.
        /// </summary>
        public void Impulse(Vector2 direction, bool considerFace)
        {
            if (direction.Y != 0)
                AtachToLedge = false;

            DireccionY += direction.Y;
            if (considerFace)
            {
                if (!CharFileFacingLeft)
                {
                    if (Face == CharDir.Right)
                        DireccionX += direction.X;
                    else
                        DireccionX -= direction.X;
                }
                else
                {
                    if (Face == CharDir.Right)
                        DireccionX -= direction.X;
                    else
                        DireccionX += direction.X;
                }
                return;
            }
            DireccionX += direction.X;
        }

        /// <summary>
        /// Unlike the Vector2 overload, this one checks only Face and ignores the file's facing: a
        /// positive dirX pushes right when facing right and left when facing left.
        /// </summary>
        public void Impulse(double dirX, double dirY, bool considerFace)
        {
            if (dirY != 0)
                AtachToLedge = false;

            Vector2 direction = new Vector2((float)dirX, (float)dirY);
            DireccionY += direction.Y;
            if (considerFace)
            {
                if (Face == CharDir.Right)
                    DireccionX += direction.X;
                else
                    DireccionX -= direction.X;
                return;
            }
            DireccionX += direction.X;
        }

        public void FlameInHitpoint(string hitPointName, float angle, float distance, float size, float duration)
        {
        }

        public void MuzzleFlashInHitpoint(string hitPointName, Vector2 trajectory, int repeatTimes)
        {
        }

        public void BloodInHitpoint(string hitPointName, Vector2 trajectory, float size, int repeatTimes)
        {
        }

        private void ClearControls()
        {
            KeyLeft = false;
            KeyRight = false;
            KeyJump = false;
            KeyAttack = false;
            KeySecondary = false;
            KeyUp = false;
            KeyDown = false;
            KeyButton1 = false;
            KeyButton2 = false;
            KeyButton3 = false;
            KeyJumpHold = false;
            KeyAttackHold = false;
            KeySecondaryHold = false;
            KeyButton1Hold = false;
            KeyButton2Hold = false;
            KeyButton3Hold = false;
        }

        /// <summary>
        /// Both keyboard and the first gamepad feed each flag. Directions use the D-pad or a
        /// thumbstick past 0.2; edge flags compare with the previous frame's state, so holding jump
        /// gives KeyJump on one tick only while KeyJumpHold stays true.
        /// </summary>
        public void DoInput()
        {
            KeyboardState keyboard = Keyboard.GetState();
            GamePadState gamePad = GamePad.GetState(PlayerIndex.One);
            ClearControls();

            // Directional input is skipped for mouse-driven characters, whose movement comes from
            // the path finder.
            if (!IsMovedByMouse)
            {
                if (keyboard.IsKeyDown(KeyboardAssignation.Left) || gamePad.DPad.Left == ButtonState.Pressed
                    || gamePad.ThumbSticks.Left.X < -0.2)
                    KeyLeft = true;

                if (keyboard.IsKeyDown(KeyboardAssignation.Right) || gamePad.DPad.Right == ButtonState.Pressed
                    || gamePad.ThumbSticks.Left.X > 0.2)
                    KeyRight = true;

                if (keyboard.IsKeyDown(KeyboardAssignation.Down) || gamePad.DPad.Down == ButtonState.Pressed
                    || gamePad.ThumbSticks.Left.Y < -0.2)
                    KeyDown = true;

                if (keyboard.IsKeyDown(KeyboardAssignation.Up) || gamePad.DPad.Up == ButtonState.Pressed
                    || gamePad.ThumbSticks.Left.Y > 0.2)
                    KeyUp = true;
            }

            if ((keyboard.IsKeyDown(KeyboardAssignation.Jump) && m_previoKeyboardState.IsKeyUp(KeyboardAssignation.Jump))
                || (gamePad.Buttons.A == ButtonState.Pressed && m_previoGamePadState.Buttons.A == ButtonState.Released))
                KeyJump = true;

            if ((keyboard.IsKeyDown(KeyboardAssignation.Attack) && m_previoKeyboardState.IsKeyUp(KeyboardAssignation.Attack))
                || (gamePad.Buttons.X == ButtonState.Pressed && m_previoGamePadState.Buttons.X == ButtonState.Released))
                KeyAttack = true;

            if ((keyboard.IsKeyDown(KeyboardAssignation.Secondary) && m_previoKeyboardState.IsKeyUp(KeyboardAssignation.Secondary))
                || (gamePad.Buttons.LeftShoulder == ButtonState.Pressed && m_previoGamePadState.Buttons.LeftShoulder == ButtonState.Released))
                KeySecondary = true;

            if ((keyboard.IsKeyDown(KeyboardAssignation.Button1) && m_previoKeyboardState.IsKeyUp(KeyboardAssignation.Button1))
                || (gamePad.Buttons.B == ButtonState.Pressed && m_previoGamePadState.Buttons.B == ButtonState.Released))
                KeyButton1 = true;

            if ((keyboard.IsKeyDown(KeyboardAssignation.Button2) && m_previoKeyboardState.IsKeyUp(KeyboardAssignation.Button2))
                || (gamePad.Buttons.Y == ButtonState.Pressed && m_previoGamePadState.Buttons.Y == ButtonState.Released))
                KeyButton2 = true;

            if ((keyboard.IsKeyDown(KeyboardAssignation.Button3) && m_previoKeyboardState.IsKeyUp(KeyboardAssignation.Button3))
                || (gamePad.Buttons.RightShoulder == ButtonState.Pressed && m_previoGamePadState.Buttons.RightShoulder == ButtonState.Released))
                KeyButton3 = true;

            if (keyboard.IsKeyDown(KeyboardAssignation.Jump) || gamePad.Buttons.A == ButtonState.Pressed)
                KeyJumpHold = true;

            if (keyboard.IsKeyDown(KeyboardAssignation.Attack) || gamePad.Buttons.X == ButtonState.Pressed)
                KeyAttackHold = true;

            if (keyboard.IsKeyDown(KeyboardAssignation.Secondary) || gamePad.Buttons.LeftShoulder == ButtonState.Pressed)
                KeySecondaryHold = true;

            if (keyboard.IsKeyDown(KeyboardAssignation.Button1) || gamePad.Buttons.B == ButtonState.Pressed)
                KeyButton1Hold = true;

            if (keyboard.IsKeyDown(KeyboardAssignation.Button2) || gamePad.Buttons.Y == ButtonState.Pressed)
                KeyButton2Hold = true;

            if (keyboard.IsKeyDown(KeyboardAssignation.Button3) || gamePad.Buttons.RightShoulder == ButtonState.Pressed)
                KeyButton3Hold = true;

            // The states are stored last so that every comparison above used the previous tick's
            // values.
            m_previoKeyboardState = keyboard;
            m_previoGamePadState = gamePad;
        }

        public Linea GetLinea(string linea)
        {
            if (m_SecPlayer != null)
                return m_SecPlayer.GetLinea(linea);
            return null;
        }

        /// <summary>
        /// Gives the smallest gap between the floor and the ends of the frame's lines, in pixels.
        /// It returns 0 when no LimitDown line is in the current frame; once one is, both ends of
        /// every frame line are tested.
        /// </summary>
        public int DistanceToGround()
        {
            int distancia = int.MaxValue;
            List<Linea> lineasAbajo = new List<Linea>();
            foreach (string nombre in LimitDown)
            {
                if (m_SecPlayer.Frame.m_Lineas.ContainsKey(nombre))
                    lineasAbajo.Add(m_SecPlayer.Frame.m_Lineas[nombre]);
            }
            if (lineasAbajo.Count == 0)
                return 0;

            int nivelAbajo, nivelArriba;
            bool hayAbajo, hayArriba;
            Piso.Segmento segAbajo, segArriba;
            foreach (Linea linea in m_SecPlayer.Frame.m_Lineas.Values)
            {
                Point fin = linea.Fin;
                Point inicio = linea.Inicio;
                if (Invertido)
                {
                    // Line points are local to the character; when mirrored, X is reflected around
                    // Position.X, so a local 20 at position 100 becomes 80 instead of 120.
                    fin.X = Position.X - fin.X;
                    inicio.X = Position.X - inicio.X;
                }
                else
                {
                    fin.X = Position.X + fin.X;
                    inicio.X = Position.X + inicio.X;
                }
                // Points are raised by 5 px before the map query, which makes the reported gap
                // about 5 px larger than the true gap from each point.
                fin.Y += Position.Y - 5;
                inicio.Y += Position.Y - 5;

                Mapa.FindBottomAndTopLevel(fin, out nivelAbajo, out segAbajo, out hayAbajo, out nivelArriba, out segArriba, out hayArriba);
                // Example: a floor found at 320 under a point at 300 gives 20; the smallest such
                // value wins. When no floor is found under any point, int.MaxValue is returned.
                if (hayAbajo && distancia > nivelAbajo - fin.Y)
                    distancia = nivelAbajo - fin.Y;

                Mapa.FindBottomAndTopLevel(inicio, out nivelAbajo, out segAbajo, out hayAbajo, out nivelArriba, out segArriba, out hayArriba);
                if (hayAbajo && distancia > nivelAbajo - inicio.Y)
                    distancia = nivelAbajo - inicio.Y;
            }
            // Points already below the floor would give negative values; they are reported as 0.
            if (distancia < 0)
                distancia = 0;
            return distancia;
        }

        public void VerifyCollisionWithMapPlataformer()
        {
            // Hitpoints are recomputed first so that every test below uses the current position
            // and frame.
            m_SecPlayer.RecalcularHitpoints();

            int nivelAbajo, nivelArriba;
            Piso.Segmento segAbajo, segArriba;
            bool hayAbajo, hayArriba;
            int nivelIzq, nivelDer;
            Piso.Segmento segIzq, segDer;
            bool hayIzq, hayDer;

            // The two blocks guarded by the sign of DireccionY take the hitpoints listed in
            // HitpointNamesGoingLeft or HitpointNamesGoingRight, probe 10 px above each, and react
            // only to segments steeper than 45 degrees whose horizontal flag blocks that side; the
            // first match moves PositionX against the segment by the hitpoint's radius and zeroes
            // DireccionY.
            if (DireccionY < 0)
            {
                var hitsIzquierda = from NameH in HitpointNamesGoingLeft
                                    join hit in m_SecPlayer.HitPoints.HitPoints.Values on NameH equals hit.Name
                                    orderby hit.Fin.X
                                    select hit;
                HitPoint primero = null;
                foreach (HitPoint punto in hitsIzquierda)
                {
                    if (primero == null)
                        primero = punto;
                    m_Mapa.FindLeftAndRightSegment(new Point(punto.Fin.X, punto.Fin.Y - 10), out nivelIzq, out segIzq, out hayIzq, out nivelDer, out segDer, out hayDer);
                    if (hayIzq)
                    {
                        if (segIzq.FlagHorizontal == Piso.TraspasableHorizontalmente.DeIzquierdaADerecha
                            || segIzq.FlagHorizontal == Piso.TraspasableHorizontalmente.NoTraspasable)
                        {
                            double angulo = Linea.GetAngleGrad(segIzq.P1, segIzq.P2);
                            if ((angulo > 45 && angulo < 135) || (angulo > 225 && angulo < 315))
                            {
                                if (nivelIzq >= punto.Fin.X + DireccionY - Convert.ToInt32(punto.Diameter / 2.0))
                                {
                                    PositionX = nivelIzq - (primero.Fin.X - PositionX) - (int)DireccionY + Convert.ToInt32(punto.Diameter / 2.0);
                                    DireccionY = 0;
                                    break;
                                }
                            }
                        }
                    }
                }
            }

            if (DireccionY > 0)
            {
                var hitsDerecha = from NameH in HitpointNamesGoingRight
                                  join hit in m_SecPlayer.HitPoints.HitPoints.Values on NameH.ToUpper() equals hit.Name
                                  orderby hit.Fin.X descending
                                  select hit;
                foreach (HitPoint punto in hitsDerecha)
                {
                    m_Mapa.FindLeftAndRightSegment(new Point(punto.Fin.X, punto.Fin.Y - 10), out nivelIzq, out segIzq, out hayIzq, out nivelDer, out segDer, out hayDer);
                    if (hayDer)
                    {
                        if (segDer.FlagHorizontal == Piso.TraspasableHorizontalmente.DeDerechaAIzquierda
                            || segDer.FlagHorizontal == Piso.TraspasableHorizontalmente.NoTraspasable)
                        {
                            double angulo = Linea.GetAngleGrad(segDer.P1, segDer.P2);
                            if ((angulo > 45 && angulo < 135) || (angulo > 225 && angulo < 315))
                            {
                                if (nivelDer <= punto.Fin.X + DireccionY + Convert.ToInt32(punto.Diameter / 2.0))
                                {
                                    PositionX = nivelDer - (punto.Fin.X - PositionX) - (int)DireccionY - Convert.ToInt32(punto.Diameter / 2.0);
                                    DireccionY = 0;
                                    break;
                                }
                            }
                        }
                    }
                }
            }

            if (DireccionY >= 0)
            {
                // Feet are tried lowest first (largest Y), so the foot closest to the floor
                // decides the landing, and the loop stops at the first landing.
                var hitsAbajo = from string NameH in LimitDown
                                join hit in m_SecPlayer.HitPoints.HitPoints.Values on NameH equals hit.Name
                                orderby hit.Fin.Y descending
                                select hit;
                // The ledge flag is cleared before the loop, so it stays false unless some foot
                // finds a blocking floor close enough.
                AtachToLedge = false;
                foreach (HitPoint punto in hitsAbajo)
                {
                    m_Mapa.FindBottomAndTopLevel(new Point(punto.Fin.X + (int)DireccionY, punto.Fin.Y - (int)DireccionY - (int)punto.Diameter),
                        out nivelAbajo, out segAbajo, out hayAbajo, out nivelArriba, out segArriba, out hayArriba);
                    if (hayAbajo)
                    {
                        // Only floors that block from above (flags DeAbajoHaciaArriva or
                        // NoTraspasable) stop a foot; other segments are skipped without changing
                        // State.
                        if (segAbajo.FlagVertical != Piso.TraspasableVerticalmente.DeAbajoHaciaArriva
                            && segAbajo.FlagVertical != Piso.TraspasableVerticalmente.NoTraspasable)
                            continue;

                        // Snap when the foot's edge after this tick's move would pass the floor.
                        // Example: Fin.Y 200, PositionY 150, diameter 10, DireccionY 2 and floor
                        // at 203: 203 < 207, so PositionY becomes 203 - 50 - 5 = 148.
                        // Convert.ToInt32 rounds half to even, so a diameter of 5 gives a radius
                        // of 2.
                        if (nivelAbajo < punto.Fin.Y + DireccionY + Convert.ToInt32(punto.Diameter / 2.0))
                        {
                            PositionY = nivelAbajo - (punto.Fin.Y - PositionY) - Convert.ToInt32(punto.Diameter / 2.0);
                            if (DireccionY > 0)
                                DireccionY = 0;
                            State = CharState.OnGround;
                            AtachToLedge = true;
                            break;
                        }

                        // A gap over 2 px leaves the character airborne, but a gap under 50 px
                        // still keeps AtachToLedge set, so SetJump stays allowed just above a
                        // floor; gaps of 2 px or less snap as above.
                        double distancia = nivelAbajo - (punto.Fin.Y + Convert.ToInt32(punto.Diameter / 2.0) + DireccionY);
                        if (distancia > 2)
                        {
                            State = CharState.OnAir;
                            if (distancia < 50)
                                AtachToLedge = true;
                            continue;
                        }

                        PositionY = nivelAbajo - (punto.Fin.Y - PositionY) - Convert.ToInt32(punto.Diameter / 2.0);
                        if (DireccionY > 0)
                            DireccionY = 0;
                        State = CharState.OnGround;
                        AtachToLedge = true;
                        break;
                    }
                    State = CharState.OnAir;
                }
            }

            // While moving up, heads listed in HitpointNamesHittingUp are tried highest first; the
            // first ceiling found ends the loop, and it pushes the character down and stops upward
            // speed only when its flag blocks from below and the head would reach it.
            if (DireccionY < 0)
            {
                var hitsArriba = from NameH in HitpointNamesHittingUp
                                 join hit in m_SecPlayer.HitPoints.HitPoints.Values on NameH equals hit.Name
                                 orderby hit.Fin.Y
                                 select hit;
                foreach (HitPoint punto in hitsArriba)
                {
                    m_Mapa.FindBottomAndTopLevel(punto.Fin, out nivelAbajo, out segAbajo, out hayAbajo, out nivelArriba, out segArriba, out hayArriba);
                    if (hayArriba)
                    {
                        if ((segArriba.FlagVertical == Piso.TraspasableVerticalmente.NoTraspasable
                            || segArriba.FlagVertical == Piso.TraspasableVerticalmente.DeArrivaHaciaAvajo)
                            && nivelArriba > punto.Fin.Y + DireccionY - Convert.ToInt32(punto.Diameter / 2.0))
                        {
                            PositionY = nivelArriba - (punto.Fin.Y - PositionY + Convert.ToInt32(punto.Diameter / 2.0));
                            DireccionY = 0;
                        }
                        break;
                    }
                }
            }
        }

        private GalveviaCollection<InventoryItem> _inventoryItems = new GalveviaCollection<InventoryItem>();

        public GalveviaCollection<InventoryItem> InventoryItems
        {
            get { return _inventoryItems; }
        }

        /// <summary>
        /// Adds the shared item instance from the global catalogue; an unknown name throws instead
        /// of being ignored.
        /// </summary>
        public void AddItem(String nombreItem)
        {
            if (XnaGeneral.InventoryItems.Exist(nombreItem))
            {
                _inventoryItems.Add(XnaGeneral.InventoryItems[nombreItem]);
            }
            else
            {
                throw new Exception("El Item '" + nombreItem +
                    "' no es un elemento de inventario valido");
            }
        }

        /// <summary>
        /// Throws for a name missing from the catalogue and also for a known item this character
        /// does not hold, with separate messages for the two cases.
        /// </summary>
        public void RemoveItem(String nombreItem)
        {
            if (XnaGeneral.InventoryItems.Exist(nombreItem))
            {
                if (_inventoryItems.Exist(nombreItem))
                {
                    _inventoryItems.Remove(nombreItem);
                }
                else
                {
                    throw new Exception("El Item '" + nombreItem + "' es valido pero no esta en posesion del character '" +
                        this.m_nombre + "'");
                }
            }
            else
            {
                throw new Exception("El Item '" + nombreItem + "' no es un elemento de inventario valido");
            }
        }

        /// <summary>
        /// Removal comes first, so a failed transfer throws before the receiver changes; since
        /// RemoveItem has already checked the name against the same catalogue, the AddItem call
        /// that follows passes that check.
        /// </summary>
        public void GiveItem(Character to, String nombreItem)
        {
            RemoveItem(nombreItem);
            to.AddItem(nombreItem);
        }

        /// <summary>
        /// Unknown item names throw rather than returning false, so callers must only ask about
        /// items in the catalogue.
        /// </summary>
        public bool HasItem(String nombreItem)
        {
            if (XnaGeneral.InventoryItems.Exist(nombreItem))
            {
                return _inventoryItems.Exist(nombreItem);
            }
            else
            {
                throw new Exception("El Inventario de nombre '" + nombreItem + "' no existe en el juego")
                    ;
            }
        }
        private struct FeetOnGround
        {
            public string HitPointName;
            public int X;
            public int Count;

            public FeetOnGround(string name, int x, int count)
            {
                Count = count;
                HitPointName = name;
                X = x;
            }
        }
        private FeetOnGround _feetOnGround = new FeetOnGround("",0,0);
        bool _hittingMap = false;
        private List<HitPoint> _hitpointsHittingMap = new List<HitPoint>();
        public List<HitPoint> HitpointsHittingMap
        {
            get { return _hitpointsHittingMap; }
            set { _hitpointsHittingMap = value; }
        }
        public bool HittingMap
        {
            get { return _hittingMap; }
            set { _hittingMap = value; }
        }

        bool _hittingWall = false;
        public bool HittingWall
        {
            get { return _hittingWall;}
            set { _hittingWall = value;}
        }

        bool _hittingFloor = false;
        public bool HittingFloor
        {
            get { return _hittingFloor;}
            set { _hittingFloor = value;}
        }

        bool _hittingCeiling = false;
        public bool HittingCeiling
        {
            get{return _hittingCeiling; }
            set { _hittingCeiling = value;}
        }

        TileGrid.Tile _tileHit = new TileGrid.Tile();
        public TileGrid.Tile TileHit
        {
            get { return _tileHit; }
            set { _tileHit = value; }
        }
            
        KeyFrameClass _auxKeyFrame = new KeyFrameClass();
        public enum EnumTipoPiso
        {
            Plano,
            SubidaIzquierda,
            SubidaDerecha,
            Aire,
            Pared
        }

        /// <summary>
        /// Sorts a segment angle in degrees. With the defaults 30 and 47: 40 or 220 gives
        /// SubidaIzquierda, 125 or 310 gives SubidaDerecha, 20, 170 or 345 gives Plano, and 90
        /// gives Pared. Slopes are checked first and are also stored in _tipoPiso; Plano and Pared
        /// are only returned.
        /// </summary>
        private EnumTipoPiso GetTipoPiso(double ang)
        {
            if((ang > AnguloNormal && ang <= AnguloSubida)
                || (ang > 180 + AnguloNormal && ang <= 180 + AnguloSubida ))
            {
                return _tipoPiso = EnumTipoPiso.SubidaIzquierda;
            }
            else if ((ang > 90 + AnguloNormal && ang <= 90 + AnguloSubida)
                || (ang > 270 + AnguloNormal && ang <= 270 + AnguloSubida))
            {
                return _tipoPiso = EnumTipoPiso.SubidaDerecha;
            }
            else if ((ang >= 0 && ang <= AnguloNormal)
                || (ang >= 180 - AnguloNormal && ang <= 180 + AnguloNormal)
                || (ang >= 360 - AnguloNormal && ang <= 360))
            {
                return EnumTipoPiso.Plano;
            }
            return EnumTipoPiso.Pared;
                    
        }

        //PLataformer
        List<Piso.Segmento> _listaDePisosQueCollisionan = new List<Piso.Segmento>();

        public string[] GotoGoal = new string[] { "", "", "", "", "", "", "", "" };

        /// <summary>
        /// Moves by the velocity and then pushes out of the map one pixel at a time. The map
        /// returns the segments touching the bound box, and each LimitMap line is intersected with
        /// them; a hit corrects the position by one pixel and the scan starts again, so a 6 px
        /// overlap takes 6 passes. The segment list is taken once, before the loop.
        /// </summary>
        public void VerifyCollisionV6(float timeSpeed)
        {
            PositionX += DireccionX * timeSpeed;
            PositionY += DireccionY * timeSpeed;
            State = CharState.OnAir;
            HittingMap = false;
            _tipoPiso = EnumTipoPiso.Aire;
            // The bound box is recalculated and placed at the new position before the map query,
            // otherwise segments near the old position would be returned.
            m_SecPlayer.Frame.CalculateBoundBox();
            m_SecPlayer.Frame.Position = Position;
            Rectangle rect = m_SecPlayer.Frame.GetBoundBox(Invertido);
            
            double PisoX = 0d;
            bool Repetir = false;

            if (Mapa.PisosQueColisionanConBoundBox(rect, _listaDePisosQueCollisionan))
            {

                double X = 0d;
                double Y = 0d;

                do
                {
                    Repetir = false;
                    foreach (Piso.Segmento seg in _listaDePisosQueCollisionan)
                    {
                        foreach (Linea linea in m_SecPlayer.Frame.m_Lineas.Values)
                        {
                            if (linea.Active && LimitMap.Contains(linea.nombreDeEstaLinea))
                            {                                
                                Point p1 = linea.Inicio;
                                Point p2 = linea.Fin;

                                //para calcular como estaria si no fuera invertido;
                                p1.X += (int)PositionX; p1.Y += (int)PositionY;
                                p2.X += (int)PositionX; p2.Y += (int)PositionY;

                                // Lines are mirrored about PositionX when Invertido: with
                                // PositionX 100, a line end at world 120 moves to 80.
                                if (Invertido)
                                {
                                    p1.X = (int)(2.0 * PositionX - p1.X);
                                    p2.X = (int)(2.0 * PositionX - p2.X);
                                }

                                if (Linea.DoesLinesIntersectAndReturnIntersection(p1, p2, seg.P1, seg.P2, out X, out Y))
                                {
                                    EnumTipoPiso tipoPiso = GetTipoPiso(Linea.GetAngleGrad(seg.P1, seg.P2));

                                    // A wall pushes sideways, while any other floor type lifts the
                                    // character by one pixel and counts as standing.
                                    if (tipoPiso == EnumTipoPiso.Pared)
                                    {
                                        if (PisoX == 0)
                                        {
                                            // The side of the intersection decides the push. A
                                            // wall to the left pushes right, and a wall to the
                                            // right or right at PositionX pushes left.
                                            if (X < PositionX)
                                            {
                                                // Example: DireccionX 5 against a wall becomes -1.5,
                                                // a bounce at 30 percent of the speed.
                                                PisoX = 1;
                                                PositionX += 1;
                                                DireccionX = -0.3 * DireccionX;
                                            }
                                            if (X >= PositionX)
                                            {
                                                PisoX = -1;
                                                PositionX -= 1;
                                                DireccionX = -0.3 * DireccionX;
                                            }
                                        }
                                        else
                                        {
                                            // Later wall hits in the same call keep pushing the
                                            // way the first hit chose, so the character cannot
                                            // bounce back and forth between two sides.
                                            PositionX += PisoX;
                                            
                                        }
                                    }
                                    else
                                    {

                                        // Only downward speed is cancelled; an upward jump that
                                        // touches a floor-type segment keeps rising.
                                        PositionY -= 1;
                                        if (DireccionY > 0)
                                        {
                                            DireccionY = 0;
                                        }
                                        State = CharState.OnGround;
                                        AtachToLedge = true;
                                    }

                                    // Leaving both loops after a single hit restarts the scan with
                                    // the corrected position.
                                    Repetir = true;
                                    HittingMap = true;
                                    break;
                                }
                            }
                        }
                        if (Repetir)
                            break;
                    }
                }
                while (Repetir);
            }

            /// ese es el ultimo punto en donde estuvo sin chocar siemrpe lo actualiza
            if (HittingMap == false)
            {
                // m_lastPosition is refreshed only after a pass with no contact, so it holds the
                // most recent position that did not touch the map.
                m_lastPosition = Position;
            }
            // The ledge flag is kept at moderate vertical speed; when the speed exceeds 4 in
            // either direction it is dropped once DistanceToGround is above
            // JumpDistanceToGroundOffset (10 by default).
            if (AtachToLedge)
            {
                if (DireccionY > 4 || DireccionY < -4)
                {
                    {
                        if (DistanceToGround() > JumpDistanceToGroundOffset)
                        {
                            AtachToLedge = false;
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Tile-grid counterpart of VerifyCollisionV6 with the same one-pixel push-out loop; it
        /// also records whether a wall, floor or ceiling was hit and the last tile touched. Every
        /// LimitMap line is tested against the grid on each pass, with no bound-box filter.
        /// </summary>
        public void VerifyCollisionV6WithTileGrid(float timeSpeed)
        {
            HittingWall = false;
            HittingFloor = false;
            HittingCeiling = false;
            bool firstHit = true;


            PositionX += DireccionX * timeSpeed;
            PositionY += DireccionY * timeSpeed;
            State = CharState.OnAir;
            HittingMap = false;
            _tipoPiso = EnumTipoPiso.Aire;
            m_SecPlayer.Frame.CalculateBoundBox();
            m_SecPlayer.Frame.Position = Position;
            Rectangle rect = m_SecPlayer.Frame.GetBoundBox(Invertido);

            double PisoX = 0d;
            bool Repetir = false;

                double X = 0d;
                double Y = 0d;

                do
                {
                    Repetir = false;
                    foreach (Linea linea in m_SecPlayer.Frame.m_Lineas.Values)
                    {
                        if (linea.Active && LimitMap.Contains(linea.nombreDeEstaLinea))
                        {
                            Point p1 = linea.Inicio;
                            Point p2 = linea.Fin;

                            //para calcular como estaria si no fuera invertido;
                            p1.X += (int)PositionX; p1.Y += (int)PositionY;
                            p2.X += (int)PositionX; p2.Y += (int)PositionY;

                            if (Invertido)
                            {
                                p1.X = (int)(2.0 * PositionX - p1.X);
                                p2.X = (int)(2.0 * PositionX - p2.X);
                            }

                            TileGrid.Tile currentTile;
                            if (Mapa.DoesLineIntersectWithTileGrid(p1, p2, out currentTile, out X, out Y))
                            {
                                // Here the angle comes from the character's own line in local
                                // coordinates, not from the tile, so a steep body line counts as a
                                // wall whatever tile it touches.
                                EnumTipoPiso tipoPiso = GetTipoPiso(Linea.GetAngleGrad(linea.Inicio,linea.Fin));

                                if (tipoPiso == EnumTipoPiso.Pared)
                                {
                                    HittingWall = true;
                                    if (PisoX == 0)
                                    {
                                        if (X < PositionX)
                                        {
                                            PisoX = 1;
                                            PositionX += 1;
                                            DireccionX = -0.3 * DireccionX;
                                        }
                                        if (X >= PositionX)
                                        {
                                            PisoX = -1;
                                            PositionX -= 1;
                                            DireccionX = -0.3 * DireccionX;
                                        }
                                    }
                                    else
                                    {
                                        PositionX += PisoX;

                                    }
                                }
                                else
                                {
                                    // Only the first non-wall hit decides between floor and
                                    // ceiling, using the sign of the vertical speed before it is
                                    // zeroed just below.
                                    if (firstHit)
                                    {
                                        if (DireccionY < 0)
                                        {
                                            HittingCeiling = true;
                                        }
                                        else
                                        {
                                            HittingFloor = true;
                                        }
                                        firstHit = false;
                                    }
                                    PositionY -= 1;

                                    if (DireccionY > 0)
                                    {
                                        DireccionY = 0;
                                    }
                                
                                    State = CharState.OnGround;
                                    AtachToLedge = true;
                                }

                                Repetir = true;
                                HittingMap = true;
                                TileHit = currentTile;
                                break;
                            }
                        }
                    }
                }
                while (Repetir);

            /// ese es el ultimo punto en donde estuvo sin chocar siemrpe lo actualiza
            if (HittingMap == false)
            {
                m_lastPosition = Position;
            }
            if (AtachToLedge)
            {
                // Unlike VerifyCollisionV6, any vertical speed above 4 either way drops the ledge
                // flag with no distance check.
                if (DireccionY > 4 || DireccionY < -4)
                {
                    AtachToLedge = false;
                }
            }
        }
        

        //******************************** version 5 
        public void VerifyCollisionMasNuevo()
        {
            // Swept test of hitpoint motion. For each hitpoint present both now and in the
            // previous snapshot, the path from old to new Fin is checked against map segments and
            // the tile grid, first vertically and then horizontally. The deepest overlap on each
            // axis is collected in PisoX and PisoY and subtracted once at the end, and the
            // snapshot is refreshed for the next call.
            ListaDeHitPoints PuntosChequeadores;
            if(_hitpointsAntes == null)
            {
                // The first call has no history, so the current hitpoints become their own
                // previous positions and the paths have zero length.
                _hitpointsAntes = m_SecPlayer.HitPoints.GetCopy();
            }
            m_SecPlayer.RecalcularHitpoints();
            PuntosChequeadores = m_SecPlayer.HitPoints;


            //parte x
            double PisoX = 0d;
            double PisoY = 0d;

            State = CharState.OnAir;

            HitPoint PuntoAntesHit;
            Piso.Segmento seg;
            TileGrid.Tile currentTile;
            double intersectX, intersectY;
            Point p1, p2;
            double pisoAngle;

            foreach (HitPoint PuntoChequeador in PuntosChequeadores.HitPoints.Values)
            {
                if (_hitpointsAntes.HitPoints.ContainsKey(PuntoChequeador.Name))
                {
                    PuntoAntesHit = _hitpointsAntes.HitPoints[PuntoChequeador.Name];
                    seg = null;
                    intersectX = 0d;
                    intersectY = 0d;

                    p1 = PuntoAntesHit.Fin;
                    p2 = PuntoChequeador.Fin;

                    // Both ends are pushed out by the hitpoint's radius so that the edge, not the
                    // center, is tested. Example: a foot moving from Y 100 to 110 with radius 4 is
                    // tested from 96 to 114; a floor at 112 gives PisoY 2, and the character is
                    // moved up 2 px at the end.
                    ExpandTrayectoVerticalmente(ref p1, ref p2, PuntoAntesHit.Diameter / 2.0);
                    if (Mapa.DoesLineIntersectSegment(p1,p2,out seg,out intersectX,out intersectY))
                    {
                        // Only LimitDown feet moving down and LimitUp heads moving up are
                        // corrected; PisoY keeps the largest push up (positive) or the largest
                        // push down (negative).
                        if (p2.Y > p1.Y && LimitDown.Contains(PuntoChequeador.Name))
                        {
                            if ((p2.Y - intersectY) > PisoY)
                            {
                                PisoY = p2.Y - intersectY;
                            }
                            DireccionY = 0d;
                            State = CharState.OnGround;
                        }
                        else if (PuntoChequeador.Fin.Y < PuntoAntesHit.Fin.Y && LimitUp.Contains(PuntoChequeador.Name))
                        {
                            if (PuntoChequeador.Fin.Y - intersectY - (int)PuntoAntesHit.Diameter < PisoY)
                            {
                                PisoY = PuntoChequeador.Fin.Y - intersectY - (int)PuntoAntesHit.Diameter;
                            }
                            DireccionY = 0d;
                        }
                    }
                    if (Mapa.DoesLineIntersectWithTileGrid(p1, p2, out currentTile, out intersectX, out intersectY))
                    {
                        if (p2.Y > p1.Y && LimitDown.Contains(PuntoChequeador.Name))
                        {
                            if (currentTile.Dureza == TileGrid.EnumDureza.Solid || currentTile.Dureza == TileGrid.EnumDureza.BlockPassDown)
                            {
                                if ((p2.Y - intersectY) > PisoY)
                                {
                                    PisoY = p2.Y - intersectY;
                                }
                                DireccionY = 0d;
                                State = CharState.OnGround;
                            }
                        }
                        else if (p2.Y < p1.Y && LimitUp.Contains(PuntoChequeador.Name))
                        {
                            if (currentTile.Dureza == TileGrid.EnumDureza.Solid || currentTile.Dureza == TileGrid.EnumDureza.BlockPassUp)
                            {
                                if (PuntoChequeador.Fin.Y - intersectY - (int)PuntoAntesHit.Diameter < PisoY)
                                {
                                    PisoY = PuntoChequeador.Fin.Y - intersectY - (int)PuntoAntesHit.Diameter;
                                }
                                DireccionY = 0d;
                            }
                        }
                    }
                    // The horizontal test starts at the old X but the new Y, so only this tick's
                    // sideways motion is swept after the vertical test.
                    p1 = new Point(PuntoAntesHit.Fin.X,PuntoChequeador.Fin.Y);
                    p2 = new Point(PuntoChequeador.Fin.X, PuntoChequeador.Fin.Y);

                    ExpandTrayectoHaciaAdelanteHorizontal(ref p1, ref p2, PuntoAntesHit.Diameter / 2.0);
                    if (Mapa.DoesLineIntersectSegment(p1, p2, out seg, out intersectX, out intersectY))
                    {
                        pisoAngle = Linea.GetAngleGrad(seg.P1, seg.P2);
                        // Segments within 30 degrees of horizontal are treated as floor and
                        // ignored here; steeper ones act as walls for the front or back hitpoints,
                        // depending on facing and direction of motion.
                        if (!((pisoAngle >= 0 && pisoAngle <= 30) || 
                            (pisoAngle >= 150 && pisoAngle <= 210)
                            || (pisoAngle >= 330 && pisoAngle <= 360)))
                        {
                            if (p2.X > p1.X)
                            {
                                if ((FaceRight && LimitFront.Contains(PuntoChequeador.Name))
                                    || (FaceLeft && LimitBack.Contains(PuntoChequeador.Name)))
                                {
                                    if ((p2.X - intersectX) > PisoX)
                                    {
                                        PisoX = p2.X - intersectX;
                                    }
                                    // A segment wall reverses the horizontal speed at full
                                    // strength, while a blocking tile below sets it to zero.
                                    DireccionX *= -1;
                                }
                            }
                            if (p2.X < p1.X)
                            {
                                if ((FaceLeft && LimitFront.Contains(PuntoChequeador.Name))
                                    || (FaceRight && LimitBack.Contains(PuntoChequeador.Name)))
                                {
                                    if ((p2.X - intersectX) < PisoX)
                                    {
                                        PisoX = p2.X - intersectX;
                                    }
                                    DireccionX *= -1;
                                }
                            }
                           
                        }
                    }
                    if (Mapa.DoesLineIntersectWithTileGrid(p1, p2, out currentTile, out intersectX, out intersectY))
                    {
                        if (p2.X >= p1.X)
                        {
                            if (currentTile.Dureza == TileGrid.EnumDureza.Solid || currentTile.Dureza == TileGrid.EnumDureza.BlockPassRight)
                            {
                                if ((FaceRight && LimitFront.Contains(PuntoChequeador.Name))
                                    || (FaceLeft && LimitBack.Contains(PuntoChequeador.Name)))
                                {
                                    if ((p2.X - intersectX) > PisoX)
                                    {
                                        PisoX = p2.X - intersectX;
                                    }
                                    DireccionX *= 0;
                                }
                            }
                        }
                        if (p2.X <= p1.X)
                        {
                            if (currentTile.Dureza == TileGrid.EnumDureza.Solid || currentTile.Dureza == TileGrid.EnumDureza.BlockPassLeft)
                            {
                                if ((FaceLeft && LimitFront.Contains(PuntoChequeador.Name))
                                    || (FaceRight && LimitBack.Contains(PuntoChequeador.Name)))
                                {
                                    if ((p2.X - intersectX) < PisoX)
                                    {
                                        PisoX = p2.X - intersectX;
                                    }
                                    DireccionX *= 0;
                                }
                            }
                        }
                    }
                }
            }
            _feetOnGround.Count--;
            if (_feetOnGround.Count == 0)
                _feetOnGround.HitPointName = "";

            // Corrections are rounded to whole pixels and subtracted, so an overlap of 2.4 px
            // moves the character back 2 px; hitpoints are recomputed only if something moved.
            PositionX -= (int)Math.Round(PisoX);
            PositionY -= (int)Math.Round(PisoY);
            if( PisoX != 0d || PisoY != 0d)
                m_SecPlayer.RecalcularHitpoints();
            // The copy is taken after the correction, so the next call sweeps from the corrected
            // positions.
            _hitpointsAntes = m_SecPlayer.HitPoints.GetCopy();
        }



        //********************* version 6
        private void ExpandTrayecto(ref Point i, ref Point f, double radio)
        {
            // Lengthens the segment by radio at both ends along its own direction. Vertical and
            // horizontal segments move straight; a diagonal uses its slope: with m 1 and radio 10,
            // each end moves int(7.07) = 7 px in X and Y is recomputed from the line. A
            // zero-length segment is left unchanged.
            if(i == f)
                return;
            
            if (i.X == f.X)
            {
                if(i.Y < f.Y)
                {
                    i.Y -= (int)radio;
                    f.Y += (int)radio;
                }
                else
                {
                    i.Y += (int)radio;
                    f.Y -= (int)radio;
                }
            }
            else if(i.Y == f.Y)
            {
                if(i.X< f.X)
                {
                    i.X -= (int)radio;
                    f.X += (int)radio;
                }
                else
                {
                    i.X += (int)radio;
                    f.X -= (int)radio;
                }
            }
            else
            {
                double m,n;
                
            Linea.GetLineFunction(i, f, out m, out n);

            double cantidad_x = Math.Cos(Math.Atan(m)) * radio;
            if(i.X < f.X)
            {
                i.X -= (int)cantidad_x;
                f.X += (int)cantidad_x;
            }
            else
            {
                i.X += (int)cantidad_x;
                f.X -= (int)cantidad_x;
            }

            i.Y = (int)(i.X * m + n);
            f.Y = (int)(f.X * m + n);           
            }
        }

        private void ExpandTrayectoVerticalmente(ref Point i, ref Point f, double radio)
        {
            // Moves only Y, at both ends and away from each other, even on a diagonal path; equal
            // Y values are left alone. Example: 100 to 110 with radius 4 gives 96 to 114.
            if (i.Y == f.Y)
                return;


            if (i.Y < f.Y)
            {
                i.Y -= (int)radio;
                f.Y += (int)radio;
            }
            else
            {
                i.Y += (int)radio;
                f.Y -= (int)radio;
            }
            
        }

        private void ExpandTrayectoHaciaAdelante(ref Point i, ref Point f, double radio)
        {
            // Same as ExpandTrayecto, but only the end point moves, so the start of the motion is
            // not extended backwards.
            if(i == f)
                return;

            if (i.X == f.X)
            {
                if (i.Y < f.Y)
                {
                    f.Y += (int)radio;
                }
                else
                {
                    f.Y -= (int)radio;
                }
            }
            else if (i.Y == f.Y)
            {
                if (i.X < f.X)
                {
                    f.X += (int)radio;
                }
                else
                {
                    f.X -= (int)radio;
                }
            }
            else
            {
                double m, n;

                Linea.GetLineFunction(i, f, out m, out n);

                double cantidad_x = Math.Cos(Math.Atan(m)) * radio;
                if (i.X < f.X)
                {
                    f.X += (int)cantidad_x;
                }
                else
                {
                    f.X -= (int)cantidad_x;
                }

                f.Y = (int)(f.X * m + n);
            }
        }

        private void ExpandTrayectoHaciaAdelanteHorizontal(ref Point i, ref Point f, double radio)
        {
            // Extends only the end point's X by radio in the direction of travel; with no
            // horizontal motion the path stays a single point.
            if(i.X == f.X)
            {
                return;
            }
            if(i.X < f.X)
            {
                f.X = f.X + (int)radio;
            }
            else
            {
                f.X = f.X - (int)radio;
            }
        }

        /// <summary>
        /// Hitpoints saved at the end of the previous collision pass. It is null until
        /// VerifyCollisionMasNuevo, VerifyCollisionMasmasNuevo or VerifyCollisionWithTileGrids
        /// first runs, and GetHitpoint and DispararRayo read from it.
        /// </summary>
        ListaDeHitPoints _hitpointsAntes = null;
        //********************* version 5
        public void VerifyCollisionMasmasNuevo()
        {
            // Like VerifyCollisionMasNuevo, but done in three stages: the vertical sweep is
            // applied and the hitpoints recomputed first; the horizontal sweep then runs from the
            // updated points and also recognises slopes; and if the character is still airborne,
            // feet are probed 10 px below to catch ground just under them. Every contact is
            // recorded in HitpointsHittingMap.
            if (_hitpointsAntes == null)
            {
                _hitpointsAntes = m_SecPlayer.HitPoints.GetCopy();
            }
            m_SecPlayer.RecalcularHitpoints();            
            ListaDeHitPoints PuntosChequeadores = m_SecPlayer.HitPoints;


            //parte x
            double PisoX = 0d;
            double PisoY = 0d;

            State = CharState.OnAir;
            HittingMap = false;
            // The contact list and floor type are reset each call, so they describe this pass
            // only.
            HitpointsHittingMap.Clear();
            _tipoPiso = EnumTipoPiso.Aire;
            HitPoint PuntoAntesHit;
            Piso.Segmento seg;
            TileGrid.Tile currentTile;
            double intersectX, intersectY;
            Point p1, p2;
            double pisoAngle;
            foreach (HitPoint PuntoChequeador in PuntosChequeadores.HitPoints.Values)
            {

                if (_hitpointsAntes.HitPoints.ContainsKey(PuntoChequeador.Name))
                {
                    PuntoAntesHit = _hitpointsAntes.HitPoints[PuntoChequeador.Name];
                    seg = null;
                    intersectX = 0d;
                    intersectY = 0d;

                    p1 = PuntoAntesHit.Fin;
                    p2 = PuntoChequeador.Fin;

                    ExpandTrayectoVerticalmente(ref p1, ref p2, PuntoAntesHit.Diameter / 2.0);
                    if (Mapa.DoesLineIntersectSegment(p1, p2, out seg, out intersectX, out intersectY))
                    {
                        if (p2.Y > p1.Y && LimitDown.Contains(PuntoChequeador.Name))
                        {
                            if ((p2.Y - intersectY) > PisoY)
                            {
                                PisoY = p2.Y - intersectY;
                            }
                            DireccionY = 0d;
                            State = CharState.OnGround;
                            // A floor segment found while the type is still Aire is marked Plano
                            // when it is within AnguloNormal of horizontal; steeper floors leave
                            // the type unchanged here.
                            if (TipoPiso == EnumTipoPiso.Aire)
                            {
                                pisoAngle = Linea.GetAngleGrad(seg.P1, seg.P2);
                                if ((pisoAngle >= 0 && pisoAngle <= AnguloNormal) ||
                                    (pisoAngle >= 180 - AnguloNormal && pisoAngle <= 180 + AnguloNormal)
                                    || (pisoAngle >= 360 - AnguloNormal && pisoAngle <= 360))
                                {
                                    TipoPiso = EnumTipoPiso.Plano;
                                }
                            }
                        }
                        else if (PuntoChequeador.Fin.Y < PuntoAntesHit.Fin.Y && LimitUp.Contains(PuntoChequeador.Name))
                        {
                            if (PuntoChequeador.Fin.Y - intersectY - (int)PuntoAntesHit.Diameter < PisoY)
                            {
                                PisoY = PuntoChequeador.Fin.Y - intersectY - (int)PuntoAntesHit.Diameter;
                            }
                            DireccionY = 0d;
                        }
                        HittingMap = true;
                        HitpointsHittingMap.Add(PuntoChequeador.GetCopy());
                    }
                    if (Mapa.DoesLineIntersectWithTileGrid(p1, p2, out currentTile, out intersectX, out intersectY))
                    {
                        if (p2.Y > p1.Y && LimitDown.Contains(PuntoChequeador.Name))
                        {
                            if (currentTile.Dureza == TileGrid.EnumDureza.Solid || currentTile.Dureza == TileGrid.EnumDureza.BlockPassDown)
                            {
                                if ((p2.Y - intersectY) > PisoY)
                                {
                                    PisoY = p2.Y - intersectY;
                                }
                                DireccionY = 0d;
                                State = CharState.OnGround;
                            }
                        }
                        else if (p2.Y < p1.Y && LimitUp.Contains(PuntoChequeador.Name))
                        {
                            if (currentTile.Dureza == TileGrid.EnumDureza.Solid || currentTile.Dureza == TileGrid.EnumDureza.BlockPassUp)
                            {
                                if (PuntoChequeador.Fin.Y - intersectY - (int)PuntoAntesHit.Diameter < PisoY)
                                {
                                    PisoY = PuntoChequeador.Fin.Y - intersectY - (int)PuntoAntesHit.Diameter;
                                }
                                DireccionY = 0d;
                            }
                        }
                        HittingMap = true;
                        HitpointsHittingMap.Add(PuntoChequeador.GetCopy());
                    }
                }
            }

            // Only the vertical correction is applied before the horizontal pass, so the sideways
            // sweep starts at the resolved height and a step onto a floor is not mistaken for a
            // wall.
            PositionY -= (int)Math.Round(PisoY);
            if (PisoX != 0d || PisoY != 0d)
                m_SecPlayer.RecalcularHitpoints();

            ListaDeHitPoints HitPuntosAntes = _hitpointsAntes;
            HitPoint PuntoAntesHitH;
            Piso.Segmento segH;
            TileGrid.Tile currentTileH;
            double intersectXH, intersectYH;
            Point p1H, p2H;
            double pisoAngleH;

            ListaDeHitPoints HitPuntos = m_SecPlayer.HitPoints;
            foreach(HitPoint PuntoChequeador in HitPuntos.HitPoints.Values)
            {
                if (HitPuntosAntes.HitPoints.ContainsKey(PuntoChequeador.Name))
                {
                    PuntoAntesHitH = HitPuntosAntes.HitPoints[PuntoChequeador.Name];
                    segH = null;
                    intersectXH = 0d;
                    intersectYH = 0d;

                    p1H = PuntoAntesHitH.Fin;
                    p2H = PuntoChequeador.Fin;

                    ExpandTrayectoHaciaAdelanteHorizontal(ref p1H, ref p2H, PuntoAntesHitH.Diameter / 2.0);
                    if (Mapa.DoesLineIntersectSegment(p1H, p2H, out segH, out intersectXH, out intersectYH))
                    {
                        pisoAngleH = Linea.GetAngleGrad(segH.P1, segH.P2);
                        // A slope rising to the left turns rightward motion into a climb at
                        // AnguloSubida: the angle 360 - 47 = 313 points right and up, since
                        // negative Y is up, and the speed is capped at 10.
                        if (pisoAngleH > AnguloNormal && pisoAngleH <= AnguloSubida
                            || pisoAngleH > 180 + AnguloNormal && pisoAngleH <= 180 + AnguloSubida)
                        {
                            _tipoPiso = EnumTipoPiso.SubidaIzquierda;
                            State = CharState.OnGround;
                            if (DireccionX > 0)
                            {
                                DirectionAngleGra = 360 - _anguloSubida;
                                if (DirectionDistance > 10)
                                {
                                    DirectionDistance = 10d;
                                }
                            }
                            if (p2H.X > p1H.X)
                            {
                                if ((FaceRight && LimitFront.Contains(PuntoChequeador.Name))
                                    || (FaceLeft && LimitBack.Contains(PuntoChequeador.Name)))
                                {
                                    if ((p2H.X - intersectXH) > PisoX)
                                    {
                                        PisoX = p2H.X - intersectXH;
                                    }
                                }
                            }
                            if (p2H.X < p1H.X)
                            {
                                if ((FaceLeft && LimitFront.Contains(PuntoChequeador.Name))
                                    || (FaceRight && LimitBack.Contains(PuntoChequeador.Name)))
                                {
                                    if ((p2H.X - intersectXH) < PisoX)
                                    {
                                        PisoX = p2H.X - intersectXH;
                                    }
                                }
                            }
                          
                        }
                        else if ((pisoAngleH > 90 + (AnguloNormal) && pisoAngleH <= 90 + AnguloSubida)
                            || (pisoAngleH > 270 + AnguloNormal && pisoAngleH <= 270 + AnguloSubida ))
                        {
                            _tipoPiso = EnumTipoPiso.SubidaDerecha;
                            State = CharState.OnGround;

                            if (DireccionX < 0)
                            {
                                // The mirror case for a slope rising to the right: 180 + 47 = 227
                                // degrees points left and up, with the same cap of 10.
                                DirectionAngleGra = 180 + _anguloSubida;
                                if (DirectionDistance > 10)
                                {
                                    DirectionDistance = 10d;
                                }
                            }
                            if (p2H.X > p1H.X)
                            {
                                if ((FaceRight && LimitFront.Contains(PuntoChequeador.Name))
                                    || (FaceLeft && LimitBack.Contains(PuntoChequeador.Name)))
                                {
                                    if ((p2H.X - intersectXH) > PisoX)
                                    {
                                        PisoX = p2H.X - intersectXH;
                                    }
                                }
                            }
                            if (p2H.X < p1H.X)
                            {
                                if ((FaceLeft && LimitFront.Contains(PuntoChequeador.Name))
                                    || (FaceRight && LimitBack.Contains(PuntoChequeador.Name)))
                                {
                                    if ((p2H.X - intersectXH) < PisoX)
                                    {
                                        PisoX = p2H.X - intersectXH;
                                    }
                                }
                            }
                        }
                        else if (!((pisoAngleH >= 0 && pisoAngleH <= AnguloNormal) ||
                            (pisoAngleH >= 180 - AnguloNormal && pisoAngleH <= 180 + AnguloNormal)
                            || (pisoAngleH >= 360 - AnguloNormal && pisoAngleH <= 360)))
                        {
                            // Steep segments that are neither floor nor slope act as walls and
                            // reverse the horizontal speed.
                            if (p2H.X > p1H.X)
                            {
                                if ((FaceRight && LimitFront.Contains(PuntoChequeador.Name))
                                    || (FaceLeft && LimitBack.Contains(PuntoChequeador.Name)))
                                {
                                    if ((p2H.X - intersectXH) > PisoX)
                                    {
                                        PisoX = p2H.X - intersectXH;
                                    }
                                    DireccionX *= -1d;
                                }
                            }
                            if (p2H.X < p1H.X)
                            {
                                if ((FaceLeft && LimitFront.Contains(PuntoChequeador.Name))
                                    || (FaceRight && LimitBack.Contains(PuntoChequeador.Name)))
                                {
                                    if ((p2H.X - intersectXH) < PisoX)
                                    {
                                        PisoX = p2H.X - intersectXH;
                                    }
                                    DireccionX *= -1d;
                                }
                            }
                        }
                        HittingMap = true;
                        HitpointsHittingMap.Add(PuntoChequeador.GetCopy());
                    }

                    if (Mapa.DoesLineIntersectWithTileGrid(p1H, p2H, out currentTileH, out intersectXH, out intersectYH))
                    {
                        if (p2H.X >= p1H.X)
                        {
                            if (currentTileH.Dureza == TileGrid.EnumDureza.Solid || currentTileH.Dureza == TileGrid.EnumDureza.BlockPassRight)
                            {
                                if ((FaceRight && LimitFront.Contains(PuntoChequeador.Name))
                                    || (FaceLeft && LimitBack.Contains(PuntoChequeador.Name)))
                                {
                                    if ((p2H.X - intersectXH) > PisoX)
                                    {
                                        PisoX = p2H.X - intersectXH;
                                    }
                                    DireccionX *= 0;
                                }
                            }
                        }
                        if (p2H.X <= p1H.X)
                        {
                            if (currentTileH.Dureza == TileGrid.EnumDureza.Solid || currentTileH.Dureza == TileGrid.EnumDureza.BlockPassLeft)
                            {
                                if ((FaceLeft && LimitFront.Contains(PuntoChequeador.Name))
                                    || (FaceRight && LimitBack.Contains(PuntoChequeador.Name)))
                                {
                                    if ((p2H.X - intersectXH) < PisoX)
                                    {
                                        PisoX = p2H.X - intersectXH;
                                    }
                                    DireccionX *= 0;
                                }
                            }
                        }
                        HittingMap = true;
                        HitpointsHittingMap.Add(PuntoChequeador.GetCopy());
                    }

                }
            }
            _feetOnGround.Count--;
            if (_feetOnGround.Count == 0)
                _feetOnGround.HitPointName = "";

            PositionX -= (int)Math.Round(PisoX);

            if (PisoX != 0d || PisoY != 0d)
                m_SecPlayer.RecalcularHitpoints();

            Piso.Segmento seg1;
            TileGrid.Tile currentTile1;
            double x1, y1;
            Point p11, p12;
            // The probe runs only when nothing above landed the character. It tests a 10 px drop
            // under each foot, stretched by the radius, and the first hit marks it grounded
            // without moving it.
            if (State == CharState.OnAir)
            {
                foreach (HitPoint PuntoChequeador in HitPuntos.HitPoints.Values)
                {
                    if (LimitDown.Contains(PuntoChequeador.Name))
                    {
                        seg1 = null;
                        x1 = 0d;
                        y1 = 0d;

                        p11 = PuntoChequeador.Fin;
                        // A tile hit in this probe marks the character grounded only for Solid or
                        // BlockPassDown tiles.
                        p12 = new Point(PuntoChequeador.Fin.X, PuntoChequeador.Fin.Y + 10);

                        ExpandTrayectoVerticalmente(ref p11, ref p12, PuntoChequeador.Diameter / 2.0);
                        if (Mapa.DoesLineIntersectSegment(p11, p12, out seg1, out x1, out y1))
                        {
                            State = CharState.OnGround;
                            HittingMap = true;
                            HitpointsHittingMap.Add(PuntoChequeador.GetCopy());
                            break;
                        }

                        if (Mapa.DoesLineIntersectWithTileGrid(p11, p12, out currentTile1, out x1, out y1))
                        {
                            if (currentTile1.Dureza == TileGrid.EnumDureza.Solid || currentTile1.Dureza == TileGrid.EnumDureza.BlockPassDown)
                            {
                                State = CharState.OnGround;
                                break;
                            }
                            HittingMap = true;
                            HitpointsHittingMap.Add(PuntoChequeador.GetCopy());

                        }
                    }
                }
            }

            // The snapshot is taken after both corrections, so the next call sweeps from where the
            // character ended up.
            _hitpointsAntes = m_SecPlayer.HitPoints.GetCopy();
        }

        /// <summary>
        /// Returns the hitpoint from the previous collision snapshot, not from the current frame;
        /// before any snapshot exists, or for a name not in it, it returns null.
        /// </summary>
        public HitPoint GetHitpoint(string name)
        {
            HitPoint hitpoint = null;
            if (_hitpointsAntes != null && _hitpointsAntes.HitPoints.ContainsKey(name))
                hitpoint = _hitpointsAntes.HitPoints[name];
            return hitpoint;
        }

        /// <summary>
        /// Tile grid collision for TileGridCollision mode. Update has already moved the character
        /// and saved the previous position in _positionBeforeMove. A blocked axis is reset to that saved
        /// position instead of being pushed out pixel by pixel.
        /// </summary>
        public void VerifyCollisionWithTileGrids()
        {
            // The bound box is recomputed here but is not used further below.
            m_SecPlayer.Frame.CalculateBoundBox();
            m_SecPlayer.Frame.Position = Position;
            Rectangle rect = m_SecPlayer.Frame.GetBoundBox(Invertido);

            if (_hitpointsAntes == null)
            {
                _hitpointsAntes = m_SecPlayer.HitPoints.GetCopy();
            }
            // Reading HitPoints rebuilds the cache with the position Update has just moved to, so
            // each path below runs from the snapshot point to the moved point.
            ListaDeHitPoints hitpoints = HitPoints;


            double PisoY = 0d;
            State = CharState.OnAir;
            bool hitVertically = false;
            bool haveToRecalc = false;
            HitPoint	PuntoHit;
            TileGrid.Tile	currentTile;
            double	intersectX, intersectY;
            Point	p1, 
                    p2;
            foreach (HitPoint PuntoChequeador in hitpoints.HitPoints.Values)
            {

                if (_hitpointsAntes.HitPoints.ContainsKey(PuntoChequeador.Name))
                {
                    PuntoHit = _hitpointsAntes.HitPoints[PuntoChequeador.Name];
                    intersectX = 0d;
                    intersectY = 0d;

                    p1 = PuntoHit.Fin;
                    p2 = PuntoChequeador.Fin;

                    ExpandTrayectoVerticalmente(ref p1, ref p2, PuntoHit.Diameter / 2.0);
                    // Only the vertical path is stretched by the radius; a floor hit by a foot
                    // moving down stops the fall, grounds the character and sets the ledge flag.
                    if (Mapa.DoesLineIntersectWithTileGrid(p1, p2, out currentTile, out intersectX, out intersectY))
                    {
                        if (p2.Y > p1.Y && LimitDown.Contains(PuntoChequeador.Name))
                        {
                            if (currentTile.Dureza == TileGrid.EnumDureza.Solid || currentTile.Dureza == TileGrid.EnumDureza.BlockPassDown)
                            {
                                DireccionY = 0d;
                                State = CharState.OnGround;
                                // A floor hit sets hitVertically, which later puts Y back to the position
                                // before the move.
                                hitVertically = true;
                                AtachToLedge = true;
                            }
                        }
                        else if (PuntoChequeador.Fin.Y < PuntoHit.Fin.Y && LimitUp.Contains(PuntoChequeador.Name))
                        {
                            if (currentTile.Dureza == TileGrid.EnumDureza.Solid || currentTile.Dureza == TileGrid.EnumDureza.BlockPassUp)
                            {
                                if (PuntoChequeador.Fin.Y - intersectY - (int)PuntoHit.Diameter < PisoY)
                                {
                                    PisoY = PuntoChequeador.Fin.Y - intersectY - (int)PuntoHit.Diameter;
                                }
                                DireccionY = 0d;
                                hitVertically = true;
                            }
                        }
                    }
                    // Horizontal motion is swept at the new height; a blocking tile on the front
                    // or back side, depending on facing, stops horizontal speed and marks X for
                    // restoring.
                    p1 = new Point(PuntoHit.Fin.X, PuntoChequeador.Fin.Y);
                    p2 = new Point(PuntoChequeador.Fin.X, PuntoChequeador.Fin.Y);

                    ExpandTrayectoHaciaAdelanteHorizontal(ref p1, ref p2, PuntoHit.Diameter / 2.0);
                    if (Mapa.DoesLineIntersectWithTileGrid(p1, p2, out currentTile, out intersectX, out intersectY))
                    {
                        if (p2.X > p1.X)
                        {
                            if (currentTile.Dureza == TileGrid.EnumDureza.Solid || currentTile.Dureza == TileGrid.EnumDureza.BlockPassRight)
                            {
                                if ((FaceRight && LimitFront.Contains(PuntoChequeador.Name))
                                    || (FaceLeft && LimitBack.Contains(PuntoChequeador.Name)))
                                {
                                    DireccionX = 0d;
                                    haveToRecalc = true;
                                }
                            }
                        }
                        if (p2.X < p1.X)
                        {
                            if (currentTile.Dureza == TileGrid.EnumDureza.Solid || currentTile.Dureza == TileGrid.EnumDureza.BlockPassLeft)
                            {
                                if ((FaceLeft && LimitFront.Contains(PuntoChequeador.Name))
                                    || (FaceRight && LimitBack.Contains(PuntoChequeador.Name)))
                                {
                                    DireccionX = 0d;
                                    haveToRecalc = true;
                                }
                            }
                        }
                    }
                }
            }
            _feetOnGround.Count--;
            if (_feetOnGround.Count == 0)
                _feetOnGround.HitPointName = "";

            // Example: moved from X 100 to 104 into a wall, the character goes back to 100 with
            // zero horizontal speed, instead of being pushed out pixel by pixel.
            if (haveToRecalc)
                PositionX = _positionBeforeMove.X;

            if (hitVertically)
                PositionY = _positionBeforeMove.Y;

            if (hitVertically || haveToRecalc)
                m_SecPlayer.RecalcularHitpoints();

            // As in the V6 tile pass, any vertical speed above 4 either way drops the ledge flag.
            if (AtachToLedge)
            {
                if (DireccionY > 4 || DireccionY < -4)
                {
                    AtachToLedge = false;
                }
            }
            // Saved through the HitPoints property so that the next pass starts from the corrected
            // position.
            _hitpointsAntes = HitPoints.GetCopy();
        }
        

        public void VerifyCollisionWithMapFarseer()
        {
            m_SecPlayer.RecalcularHitpoints();
            ListaDeHitPoints PuntosChequeadores = m_SecPlayer.HitPoints;
        }

        private void ActualizarGeom(ListaDeHitPoints hitpoints)
        {
        }

        public void YouGotHit(Character charHityou, HitPoint charHityouHitpoint, HitPoint hittedHitpoint, AttackInfoClass Attack)
        {
            // The attack's direction is stored for one facing; when the attacker faces right, X is
            // negated. Example: (3, -2) becomes (-3, -2). Then the overridable GotHit and, if
            // present, the AI are notified.
            Vector2 direction = Attack.Direction;
            if (charHityou.Face == Character.CharDir.Right)
            {
                direction.X *= -1.0f;
            }
            GotHit(charHityou, charHityouHitpoint, hittedHitpoint, Attack, direction);

            if (_ai != null)
            {
                _ai.YouGotHit(charHityou, charHityouHitpoint, hittedHitpoint, Attack);
            }
        }

        public virtual void GotHit(Character charHityou, HitPoint hHityou,
            HitPoint hGotHit, AttackInfoClass Attack, Vector2 Direction)
        {
        }

        /// <summary>
        /// Sets HittingSomeone before calling the overridable handler; nothing in this class clears
        /// it again.
        /// </summary>
        public void YouHitSomeone(Character charYouHit,
            HitPoint hitpointYouHit, HitPoint yourHitpoint, AttackInfoClass attack)
        {
            HittingSomeone = true;
            OnHitSomeone(charYouHit, hitpointYouHit, yourHitpoint, attack);
        }
        public virtual void OnHitSomeone(Character charYouHit,
            HitPoint hitpointYouHit, HitPoint yourHitpoint, AttackInfoClass attack)
        { 
        }

        /// <summary>
        /// Each call adds acceleration plus Friction while below the cap, so after the next
        /// AplicarFriccion on the ground the net gain is the acceleration: with defaults 1 and 0.6
        /// each tick adds 1.6 and friction removes 0.6. The cap is checked before adding, so speed
        /// can pass it by one step, for example 4.8 to 6.4 against a cap of 5.
        /// </summary>
        public void Walk(double aceleration, double maxspeed)
        {
            if (Face == CharDir.Right)
            {
                if (DireccionX < maxspeed * PlayerMotionSpeed)
                    DireccionX += (float)(aceleration + Friction);
            }
            else if (Face == CharDir.Left)
            {
                if (DireccionX  > -maxspeed * PlayerMotionSpeed)
                    DireccionX -= (float)(aceleration + Friction);
            }
        }

        /// <summary>
        /// PlayerMotionSpeed is mapped linearly from |DireccionX| / maxspeed onto the range min to
        /// max. With maxspeed 10, |DireccionX| 5, min 1 and max 2, it gives 1.5.
        /// </summary>
        public void Run(double aceleration, double maxspeed, double minPlayerMotionSpeed, double maxPlayerMotionSpeed)
        {
            // Unlike Walk, no Friction is added, so on the ground the net gain per tick is the
            // acceleration minus friction. maxspeed must be non-zero, because it divides the speed
            // below.
            if (Face == CharDir.Right)
            {
                if (DireccionX < maxspeed)
                    DireccionX += (float)aceleration;
            }
            else if (Face == CharDir.Left)
            {
                if (DireccionX > -maxspeed)
                    DireccionX -= (float)aceleration;
            }
            PlayerMotionSpeed = System.Math.Abs(DireccionX) / maxspeed *
                (maxPlayerMotionSpeed - minPlayerMotionSpeed) + minPlayerMotionSpeed;
        }
        /// <summary>
        /// Uses the configured walk values, WalkAcceleration 1 and WalkMaxSpeed 5 from the
        /// constructor unless changed.
        /// </summary>
        public void Walk()
        {
            Walk(WalkAcceleration, WalkMaxSpeed);
        }

        public bool IsInTransition
        {
            get
            {
                return m_SecPlayer.IsInTransition;
            }
            set
            {
                m_SecPlayer.IsInTransition = value;
            }
        }

        public void Transition(string anim, string framelabel,
                                float totalTransitionFrames)
        {
            // Transitions to another animation deactivate attacks first, as NombreSecuenciaActual
            // does for a direct switch.
            Attacks.DeactivateAll();
            m_SecPlayer.StartTransitionFromCurrentFrame(
                           totalTransitionFrames, anim, framelabel);
        }

        public void Transition(string anim, int framenumber, float totalTransitionFrames)
        {
            Attacks.DeactivateAll();
            m_SecPlayer.StartTransitionFromCurrentFrame(
                           totalTransitionFrames, anim, framenumber);
        }

        /// <summary>
        /// Stays within the current sequence and leaves attacks active, since the animation does
        /// not change.
        /// </summary>
        public void Transition(string framelabel, float totalTransitionFrames)
        {
            m_SecPlayer.StartTransitionFromCurrentFrame(
                           totalTransitionFrames, NombreSecuenciaActual, framelabel);
        }

        /// <summary>
        /// Casts a ray from a hitpoint in the previous collision snapshot. The angle is mirrored to
        /// match the displayed facing, and the map does the hit test, filling the struck character,
        /// hitpoint and floor point. An unknown hitpoint shows an error and returns Nada with all
        /// outputs empty.
        /// </summary>
        public EnumGolpeoRayo DispararRayo(String hitpointNameDesde, double AngleGrad, double distance, out Character chr, out HitPoint hit,
                                           out double pisoX, out double pisoY)
        {
            HitPoint hitpoint = GetHitpoint(hitpointNameDesde);
            chr = null;
            hit = null;
            pisoX = 0.0;
            pisoY = 0.0;

            if(hitpoint == null)
            {
                XnaGeneral.DisplayError("Se esta intentando disparar un rayo desde el hitpoint '" + hitpointNameDesde + 
                    "' el cual no existe en este momento");
                return EnumGolpeoRayo.Nada;
            }

            double anguloRadians = AngleGrad * Math.PI / 180.0;

            #region ver con el invertido!
            // The two conditions together equal Invertido. When it holds, the direction vector
            // (cos, sin) becomes (-cos, sin), a left-right mirror, and the new angle is read back
            // from that vector.
            if ((CharFileFacingLeft && !FaceLeft)  //si invertimos el char a izquerda
            || (!CharFileFacingLeft && FaceLeft)) // o invertmos el char a derecha
            {
                double x2, y2;
                x2 = Math.Cos(anguloRadians);
                y2 = Math.Sin(anguloRadians);

                x2 = x2 * -10000;
                y2 = y2 * 10000;

                anguloRadians = Linea.GetAngleRadians(new Vector2(0, 0), new Vector2((float)x2, (float)y2));
            }
            #endregion

            return Mapa.DispararRayo(this, hitpoint.Position, anguloRadians, distance, out chr, out hit, out pisoX, out pisoY);
        }
    }
}
