/*
 * Runs a per-frame combat pass and a slow-motion timer. GameManagerClass owns a
 * CharacterManagerClass and passes characters to it. On each Update it first sets MotionSpeed from
 * the slow-motion countdown and then asks the manager to check collisions. The manager keeps the
 * live character list and drops a character when its die event fires. It tests each attacking
 * character against the others: a bounding-box check first, then circle tests between the attack's
 * named hitpoints and the target's hitpoints, telling both sides about every hit. Loops over
 * characters and target hitpoints walk snapshot lists that are refilled during the pass.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using System.Xml.Serialization;

namespace XnaAnimationCreator {
    public class CharacterManagerClass {
        public List<Character> _characters { get; set; }
        public GameManagerClass GameManager { get; set; }

        /// <summary>
        /// Snapshots of _characters, refilled at the start of each pass: the first drives the
        /// attacker loop and the second drives the target loops, so removals from _characters
        /// during the pass leave both loops running.
        /// </summary>
        private List<Character> _copyCharacters = new List<Character>();
        private List<Character> _copyCharacters2 = new List<Character>();

        private HitPoint _h = new HitPoint("", new Point(), new Point(), "", 0, 0);
        /// <summary>
        /// Scratch list reused for a target's hitpoints, refilled before each attacking hitpoint is
        /// tested.
        /// </summary>
        private List<HitPoint> _hitpointsCopy = new List<HitPoint>();

        public CharacterManagerClass(GameManagerClass g) {
            _characters = new List<Character>();
            GameManager = g;
        }

        /// <summary>
        /// Treats hitpoints as circles at their Fin points. It compares the squared distance with
        /// the squared sum of radii: two radius-5 circles collide within 10.
        /// </summary>
        public bool DoesHitpointCollide(HitPoint h1, HitPoint h2) {
            double dx = h1.Fin.X - h2.Fin.X;
            double dy = h1.Fin.Y - h2.Fin.Y;
            double distanceSquared = (dx * dx) + (dy * dy);

            double radius1 = h1.Diameter / 2;
            double radius2 = h2.Diameter / 2;

            return distanceSquared <= ((radius1 + radius2) * (radius1 + radius2));
        }

        public void VerificarTodasLasColisiones() {
            _copyCharacters.Clear();
            _copyCharacters2.Clear();

            // The snapshot is fixed here, so a character removed later in this pass still gets its
            // turn as an attacker and can still be hit.
            foreach (var item in _characters) {
                _copyCharacters.Add(item);
                _copyCharacters2.Add(item);
            }

            #region Para cada character ...
            foreach (var enemigo1 in _copyCharacters) {
                //##############################################
                //Verificar si el character(s) hieren al player(s)
                if (enemigo1.CanHitPlayers && enemigo1.Attacking) {
                    //ver cuales son los hitpoints tiene el objeto
                   
                    foreach (var player in _copyCharacters2) {
                        if ( player!=enemigo1) {
                            // A target qualifies if it is a non-invincible player on another team,
                            // or, when the attacker has HitAll, any other character.
                            if ((player.IsAPlayer && !player.Invencible && enemigo1.Team!=player.Team) || enemigo1.HitAll) {
                                // Frames are moved to the characters' positions before GetBoundBox
                                // so the coarse box test uses this frame's placement; Invertido
                                // passes each character's facing.
                                player.SecuenciaPlayer.Frame.Position = player.Position;
                                enemigo1.SecuenciaPlayer.Frame.Position = enemigo1.Position;

                                Rectangle enemyrec = enemigo1.SecuenciaPlayer.Frame.GetBoundBox(enemigo1.Invertido);

                                if (enemyrec.Intersects(player.SecuenciaPlayer.Frame.GetBoundBox(player.Invertido))) {
                                    foreach (AttackInfoClass attack in enemigo1.Attacks) {
                                        if (attack.Active) {
                                            foreach (var hitpointName in attack.HitpointNames) {
                                                // Attack hitpoint names missing from the attacker's
                                                // dictionary are skipped.
                                                if (enemigo1.HitPoints.HitPoints.ContainsKey(hitpointName)) {
                                                    var enemyH = enemigo1.HitPoints.HitPoints[hitpointName];

                                                    if (enemyH.Active) {
                                                        // Rebuilt for each attacking hitpoint, so hitpoints
                                                        // added or removed by earlier callbacks are taken
                                                        // into account.
                                                        _hitpointsCopy.Clear();
                                                        foreach( var item in player.HitPoints.HitPoints.Values) {
                                                            _hitpointsCopy.Add(item);
                                                        }


                                                        foreach (var playerHitpoint in _hitpointsCopy) {
                                                            if (playerHitpoint.Active) { 
                                                                // Once the target is invincible, this break and the
                                                                // two below leave the hitpoint, hitpoint-name and
                                                                // attack loops, so it takes no more hits from this
                                                                // attacker in this pass.
                                                                if (player.Invencible) break;
                                                                if (DoesHitpointCollide(enemyH, playerHitpoint)) {
                                                                    // The target is told first, then the attacker; one
                                                                    // attack can report several hits in a pass when
                                                                    // several hitpoints overlap.
                                                                    player.YouGotHit(enemigo1, enemyH, playerHitpoint,attack);
                                                                    enemigo1.YouHitSomeone(player, playerHitpoint, enemyH,attack);
                                                                }
                                                            }
                                                        }

                                                        if (player.Invencible) break;
                                                    }
                                                }

                                            }
                                        }
                                        if (player.Invencible) break;
                                    }
                                }
                            }
                        }
                    }
                }

                    //##############################################
                    //Verificar si el character hiere a otros enemigos
                    
                    //ver cuales son los hitpoints tiene el objeto
                    if (enemigo1.CanHitEnemies && enemigo1.Attacking) {
                        enemigo1.SecuenciaPlayer.Frame.Position = enemigo1.Position;
                        // This loop walks a copy too, so a die event that removes a character
                        // does not break it.
                        foreach (var enemigo2 in _copyCharacters2) {
                            // Against other characters the rules are looser: any non-player except
                            // the attacker is a target, with no team or invincibility test, no
                            // Active check on either hitpoint, and the BoundBox property used
                            // without a facing argument.
                            if ( enemigo2!=enemigo1 && !enemigo2.IsAPlayer) {
                                enemigo2.SecuenciaPlayer.Frame.Position = enemigo2.Position;

                                if (enemigo1.SecuenciaPlayer.Frame.BoundBox.Intersects(enemigo2.SecuenciaPlayer.Frame.BoundBox)) {
                                    foreach (AttackInfoClass attack in enemigo1.Attacks) {
                                        if (attack.Active) {
                                            foreach (var hitpointName in attack.HitpointNames) {
                                                if (!enemigo1.HitPoints.HitPoints.ContainsKey(hitpointName)) continue;
                                                var enemyH = enemigo1.HitPoints.HitPoints[hitpointName];

                                                // A copy again, as the hit callbacks may change the dictionary.
                                                _hitpointsCopy.Clear();
                                                _hitpointsCopy.AddRange(enemigo2.HitPoints.HitPoints.Values);
                                                foreach (var enemy2Hitpoint in _hitpointsCopy) {
                                                    if (DoesHitpointCollide(enemyH, enemy2Hitpoint)) {
                                                        enemigo2.YouGotHit(enemigo1, enemyH, enemy2Hitpoint,attack);
                                                        enemigo1.YouHitSomeone(enemigo2, enemy2Hitpoint, enemyH,attack);
                                                    }
                                                }

                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
            }
            #endregion
        }

        /// <summary>
        /// The Contains guard attaches the die handler only once per character; the map comes from
        /// the owning GameManager.
        /// </summary>
        public void AddCharacter(Character c) {
            if (!_characters.Contains(c)) {
                c.Mapa = GameManager.Mapa;
                _characters.Add(c);
                c.MeDieEvent += new Character.CharacterDieDelegate(c_MeDieEvent);
            }
        }

        /// <summary>
        /// Only removes from the live list; the snapshots keep a loop in progress valid when this
        /// fires from a hit callback.
        /// </summary>
        void c_MeDieEvent(Character chr) {
            if (_characters.Contains(chr)) {
                _characters.Remove(chr);
            }
        }

        /// <summary>
        /// The per-frame step consists only of the collision pass.
        /// </summary>
        public void UpdateCharacters(GameTime gameTime) {
            VerificarTodasLasColisiones();
        }
    }

    public class GameManagerClass {
        /// <summary>
        /// Neither constructor assigns this, so Instance stays null until a caller sets it.
        /// </summary>
        private static GameManagerClass _instance = null;

        public static GameManagerClass Instance {
            get { return _instance; }
            set { _instance = value; }
        }

        private XNAMap m_mapa;

        public XNAMap Mapa {
            get { return m_mapa; }
            set { m_mapa = value; }
        }

        public SpriteBatch Spritebatch { get; set; }

        public ScrollManagerClass ScrollManager { get; set; }

        public ListaDeTexturas Texturas { get; set; }

        public CharacterManagerClass CharacterManager { get; set; }

        private float m_motionSpeed = 1.0f;
        public float MotionSpeed {
            get {
                return m_motionSpeed;
            }
            set {
                m_motionSpeed = value;
            }
        }

        /// <summary>
        /// Leaves CharacterManager and Spritebatch null; AddCharacter and Update need the
        /// CharacterManager that only the three-argument constructor creates.
        /// </summary>
        public GameManagerClass() {
            Mapa = null;
            ScrollManager = null;
            Texturas = null;
            MotionSpeed = 1.0f;
        }

        public GameManagerClass(XNAMap mapa, SpriteBatch spriteBatch, ScrollManagerClass scrollManager) {
            Mapa = mapa;
            ScrollManager = scrollManager;
            Texturas = null;
            Spritebatch = spriteBatch;
            // The manager keeps this back-reference to copy Mapa onto each character it accepts.
            CharacterManager = new CharacterManagerClass(this);
        }

        public void AddCharacter(Character c) {
            // Assigned even when the manager then rejects the character as a duplicate.
            c.GameManager = this;
            CharacterManager.AddCharacter(c);
        }
        
        /// <summary>
        /// _time counts down the remaining slow-motion seconds; _speed is the factor applied while
        /// it is positive.
        /// </summary>
        double _time=0, _speed=0;
        /// <summary>
        /// A new call replaces any running slow motion instead of adding to it: SlowMotion(0.25, 2)
        /// gives MotionSpeed 0.25 for the next two seconds of game time.
        /// </summary>
        public void SlowMotion( double speed, double seconds) {
            _time = seconds;
            _speed = speed;
        }

        public void Update(GameTime gameTime) {
            // The countdown keeps falling below zero after it ends, which does no harm because
            // only its sign is tested; at 60 updates a second, 2 seconds last about 120 updates.
            _time = _time - gameTime.ElapsedGameTime.TotalSeconds;
            if (_time > 0) {
                // MotionSpeed is rewritten on every Update, so a value set directly lasts only
                // until the next call.
                MotionSpeed = (float)_speed;
            } else {
                MotionSpeed = 1;
            }
            // Collisions run after MotionSpeed is settled for this frame.
            CharacterManager.UpdateCharacters(gameTime);
        }
    }
}
