/*
 * Holds the small data and behaviour types used by characters and map elements: animation name and
 * frame pairs, attack definitions, grab and hit state, default key bindings, and per-frame
 * behaviours. Attacks live in a case-insensitive collection whose Activate methods leave at most
 * one attack active. Behaviours are attached to a MapElement and advanced once per Update call.
 * FallBehavior and MoveBehavior move the element in whole units while keeping their own running
 * totals, and each calls RemoveBehavior on its element once its distance budget is used up. Errors
 * in attack lookup go to XnaGeneral.DisplayError instead of throwing.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using XnaAnimationCreator;
using ProjectMercury.Emitters;
using System.Collections;


namespace XnaAnimationCreator
{
    /// <summary>
    /// Pairs an animation name with a frame label; both default to empty strings.
    /// </summary>
    public class AnimationsNameAndFrame
    {

        public string AnimationName
        {
            get { return m_AnimationName; }
            set { m_AnimationName = value; }
        }

        public string FrameLabel
        {
            get { return m_FrameLabel; }
            set { m_FrameLabel = value; }
        }

        #region Fields
        private string m_AnimationName = "";
        private string m_FrameLabel = "";
        #endregion

        #region Constructors
        public AnimationsNameAndFrame(string animationName, string frameLabel)
        {
            m_AnimationName = animationName;
            m_FrameLabel = frameLabel;
        }
        #endregion
    }


    /// <summary>
    /// Definition of one attack: the hitpoints it uses, its strength and damage, and whether it is
    /// currently active. HitAll starts false and HitpointNames starts as an empty list.
    /// </summary>
    public class AttackInfoClass
    {
        public List<string> HitpointNames { get; set; }
        public double Strength { get; set; }
        public double Damage { get; set; }
        public bool HitAll { get; set; }

        string _name;
        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        /// <summary>
        /// La direccion en que debe viajar para seguir a este hitpoint
        /// </summary>
        public Vector2 Direction { get; set; }

        public bool Active { get; set; }

        public void AddHitpoint(string hitpointName)
        {
            HitpointNames.Add(hitpointName);
        }

        public AttackInfoClass(string name)
        {
            Strength = 0;
            Damage = 0;
            HitpointNames = new List<string>();
            Name = name;
            Direction = new Vector2(0, 0);
            Active = false;
            HitAll = false;

        }

        /// <summary>
        /// Compares with the attack's name ignoring case, matching the collection's key comparer.
        /// </summary>
        public bool Is(string name)
        {
            return string.Compare(name, _name, true) == 0;
        }
    };

    /// <summary>
    /// Attacks keyed by name, ignoring case, so 'Punch' and 'punch' are the same attack.
    /// </summary>
    public class AttackCollection: IEnumerable 
    {
        Dictionary<string, AttackInfoClass> _dict = new Dictionary<string, AttackInfoClass>(StringComparer.OrdinalIgnoreCase);
        
        /// <summary>
        /// A missing name reports an error and returns null, so callers must check the result
        /// before using it.
        /// </summary>
        public AttackInfoClass this[string name]
        {
            get
            {
                if (_dict.ContainsKey(name))
                    return _dict[name];
                XnaGeneral.DisplayError("El Ataque '" + name + "' no existe, debe crearlo primero");
                return null;
            }
        }

        /// <summary>
        /// True when any attack is marked active.
        /// </summary>
        public bool Attacking()
        {
            foreach (AttackInfoClass aic in _dict.Values)
            {
                if (aic.Active)
                    return true;
            }
            return false;
        }
        
        public AttackInfoClass Get(string name)
        {
            return this[name];
        }

        /// <summary>
        /// A duplicate name keeps the existing attack; the new one is dropped after the error is
        /// shown.
        /// </summary>
        public void Add(AttackInfoClass attack)
        {
            if (_dict.ContainsKey(attack.Name))
            {
                XnaGeneral.DisplayError("El nombre del ataque '" + attack.Name + "' ya existe");
                return;
            }
            _dict.Add(attack.Name, attack);
            return;
        }

        /// <summary>
        /// Builds, stores and returns a new inactive attack; on a duplicate name it shows an error
        /// and returns null. The float strength and damage are widened into the double properties.
        /// </summary>
        public AttackInfoClass Create(string name, Vector2 Direction, float strength, float damage)
        {
            if (_dict.ContainsKey(name))
                XnaGeneral.DisplayError("El nombre del ataque '" + name + "' ya existe");
            else
            {
                AttackInfoClass aic = new AttackInfoClass(name);
                aic.Active = false;
                aic.Direction = Direction;
                aic.Strength = strength;
                aic.Damage = damage;
                _dict.Add(aic.Name, aic);
                return aic;
            }
            return null;
        }

        /// <summary>
        /// Deactivates every attack first, even when the name is unknown, so passing false leaves
        /// none active.
        /// </summary>
        public void Activate(string nombre, bool activate)
        {
            DeactivateAll();
            if (!_dict.ContainsKey(nombre))
            {
                XnaGeneral.DisplayError("El Ataque '" + nombre + "' no existe, debe crearlo primero");
                return;
            }
            _dict[nombre].Active = activate;

        }



        /// <summary>
        /// Same as the two-argument form with activate set to true.
        /// </summary>
        public void Activate(string nombre)
        {
            DeactivateAll();
            if (!_dict.ContainsKey(nombre))
            {
                XnaGeneral.DisplayError("El Ataque '" + nombre + "' no existe, debe crearlo primero");
                return;
            }
            _dict[nombre].Active = true ;
        }

        public void DeactivateAll()
        {
            foreach (AttackInfoClass ai in _dict.Values)
            {
                ai.Active = false;
            }
        }

        /// <summary>
        /// Enumerates the AttackInfoClass values as plain objects, in dictionary order.
        /// </summary>
        public IEnumerator GetEnumerator()
        {
            return _dict.Values.GetEnumerator();
        }

    }



    /// <summary>
    /// Grab state of one character: whether it can be grabbed, who grabs whom, and through which
    /// hitpoint names. The constructor starts with no partner, empty name strings and an empty
    /// list.
    /// </summary>
    public class GrabInfoClass
    {
        public bool CanBeGrabbed { get; set; }

        
        /// <summary>
        /// TRUE = Esta siendo tomado
        /// </summary>
        public bool IsBeingGrabbed { get; set; }


        /// <summary>
        /// TRUIE = Esta tratando de tomar 
        /// </summary>
        public bool IsTryingToGrab { get; set; }
        
        
        /// <summary>
        /// TRUE = Esta tomando a alguien
        /// </summary>
        public bool IsGrabbingSomething { get; set; }
        
        /// <summary>
        /// Tiene el personaje que lo esta tomando
        /// </summary>
        public Character WhoIsGrabbingMe { get; set; }
        
        /// <summary>
        /// tiene el personaje que esta agarrando
        /// </summary>
        public Character WhoAmIGrabbing { get; set; }
       
        /// <summary>
        /// Los HitpointNames en los que puedo ser tomado
        /// </summary>
        public List<string> HitpointNamesCanGrab { get; set; }
        
        /// <summary>
        /// El hitpointName donde estoy tomando
        /// </summary>
        public string HitPointNameImGrabbing { get; set; }

        /// <summary>
        /// El HitpointName donde estoy tomado
        /// </summary>
        public string HitPointNameImBeingGrabbed { get; set; }
        /// <summary>
        /// El Constructor de esta clase
        /// </summary>
        public  GrabInfoClass ()
        {
            CanBeGrabbed = false ;
            IsBeingGrabbed = false ;
            IsTryingToGrab =false ;
            IsGrabbingSomething =false ;
            WhoAmIGrabbing = null;
            WhoIsGrabbingMe = null;
            HitpointNamesCanGrab = new List <string> (); 
            HitPointNameImGrabbing = ""; 
            HitPointNameImBeingGrabbed ="";

        }


    }



    /// <summary>
    /// Details of a received hit; the constructor leaves every reference null, the direction zero
    /// and the trigger name empty.
    /// </summary>
    public class BeingHitInfoClass
    {
        public float Strength { get; set; }
        public float Damage { get; set; }

        /// <summary>
        /// Return the character that hit you
        /// </summary>
        public Character CharacterThatHitYou { get; set; }

        /// <summary>
        /// Return the hitpoint of the char that hit you
        /// </summary>
        public HitPoint HitpointThatHitYou { get; set; }

        /// <summary>
        /// Return your hitpoint that got hit 
        /// </summary>
        public HitPoint HitpointBeingHit { get; set; }

        /// <summary>
        /// Return the direction of the hit
        /// </summary>
        public Vector2 Direction  { get; set; }

        /// <summary>
        /// the triggername coming over the hitpoint
        /// </summary>
        public string TriggerName { get; set; }

        
        /// <summary>
        /// Constructor of the BeingHitInfoClass
        /// </summary>
        public BeingHitInfoClass()
        {
            Strength = 0;
            Damage = 0;
            CharacterThatHitYou = null;
            HitpointThatHitYou = null;
            HitpointBeingHit = null;
            Direction =new Vector2 (0,0);
            TriggerName = "";
        }


    }

    /// <summary>
    /// Key bindings for one player; the constructor sets arrow keys for movement and letter keys
    /// for actions, while isVirtualKeyboard stays false.
    /// </summary>
    public class KeyboardAssignationClass
    {
        public Keys Up;
        public Keys Down;
        public Keys Left;
        public Keys Right;
        public Keys Jump;
        public Keys Attack;
        public Keys Secondary;
        public Keys Button1;
        public Keys Button2;
        public Keys Button3;
        public bool isVirtualKeyboard;

        public KeyboardAssignationClass()
        {
            Up = Keys.Up;
            Down = Keys.Down;
            Left = Keys.Left;
            Right = Keys.Right;

            Attack = Keys.W;
            Jump = Keys.Q;
            Secondary = Keys.E;
            Button1 = Keys.A;
            Button2 = Keys.S;
            Button3 = Keys.D;
        }

    }



    /// <summary>
    /// Base for per-frame actions on a map element; Element and Map are set after construction, and
    /// the base Update does nothing.
    /// </summary>
    public abstract class Behavior
    {
        protected MapElement _element;

        public MapElement Element
        {
            get { return _element; }
            set { _element = value; }
        }

        private XNAMap _map;

        public XNAMap Map
        {
            get { return _map; }
            set { _map = value; }
        }
        public Behavior()
        {
            
        }

        public virtual void Update(GameTime gameTime)
        {

        }
        
    }

    /// <summary>
    /// Accelerates the element downward by gravity on each Update until the fallen distance reaches
    /// maxFallDistance; gameTime is not read, so motion is per call.
    /// </summary>
    public class FallBehavior : Behavior
    {
        double _gravity;
        double _maxFallDistance;
        double _fallDistance;
        double _speed;
        public FallBehavior(double gravity, double maxFallDistance)
        {
            _gravity = gravity;
            _maxFallDistance = maxFallDistance;
        }

        public override void Update(GameTime gameTime)
        {
            if (_element == null)
                return;

            if (_fallDistance < _maxFallDistance)
            {
                // Speed accumulates as a double, but each step moves by its truncated value; with
                // gravity 0.5 the first three calls move 0, 1 and 1 units.
                _speed += _gravity;
                _element.PositionY += (int)_speed;
                _fallDistance += (int)_speed;
            }
            else
            {
                // Removal happens on the first Update after the limit is reached, so the last move
                // can pass it.
                _element.RemoveBehavior(this);
            }
        }
    }

    /// <summary>
    /// Moves the element by a fixed step on each Update, either along a given vector for a given
    /// distance or toward a point at a given speed.
    /// </summary>
    public class MoveBehavior : Behavior
    {
        enum Mode { MoveToPoint, MoveInDirection }
        Mode _modo = Mode.MoveInDirection;


        /// <summary>
        /// Position is kept as doubles so fractional steps add up even though the element only
        /// stores whole units.
        /// </summary>
        double _x;
        double _y;
        double _dirX;
        double _dirY;

        double _inc;
        bool _beenInitialized;

        Point _dest = new Point();
        double _speed;

        double _maxDistance;
        double _travelDistance;

        /// <summary>
        /// Direction mode: each Update adds (dirX, dirY), and _inc, the length Linea.GetDistance
        /// gives for that vector, is counted toward maxDistance.
        /// </summary>
        public MoveBehavior(double dirX, double dirY, double maxDistance )
        {
            _dirX = dirX;
            _dirY = dirY;
            _maxDistance = maxDistance;
            _inc = Linea.GetDistance(new Vector2(0,0), new Vector2((float) _dirX, (float)_dirY));
            _modo = Mode.MoveInDirection;
        }

        /// <summary>
        /// Point mode: distance and direction are fixed on the first Update from wherever the
        /// element then stands.
        /// </summary>
        public MoveBehavior(Point punto, double speed)
        {
            _speed = speed;
            _dest = punto;
            _modo = Mode.MoveToPoint;
        }

        public override void Update(GameTime gameTime)
        {
            if (_element == null)
                return;

            // Set up on the first call rather than in a constructor, because the constructors do
            // not receive the element.
            if (_beenInitialized == false)
            {
                if (_modo == Mode.MoveInDirection)
                {
                    _x = Element.PositionX;
                    _y = Element.PositionY;
                }
                else
                {
                    _x = Element.PositionX;
                    _y = Element.PositionY;
                    _maxDistance = Linea.GetDistance(new Point((int)_x, (int)_y), new Point(_dest.X, _dest.Y));
                    double angle = Linea.GetAngleRadians(new Point((int)_x, (int)_y), new Point(_dest.X, _dest.Y));

                    // Cosine drives Y and sine drives X; each step has length |speed|, which is
                    // also what _inc counts.
                    _dirY = Math.Cos(angle) * _speed;
                    _dirX = Math.Sin(angle) * _speed;
                    _inc = Math.Abs(_speed);
                }


                _beenInitialized = true;
            }

            // Stops once the summed step lengths reach the distance; the final step is taken
            // whole.
            if (_travelDistance < _maxDistance)
            {
                _x += _dirX;
                _y += _dirY;
                _element.PositionX = (int)_x;
                _element.PositionY = (int)_y;
                _travelDistance += _inc;
            }
            else
            {
                _element.RemoveBehavior(this);
            }
        }
    }
}
