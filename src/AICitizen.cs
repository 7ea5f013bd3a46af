/*
 * Drives a non-player character as a small state machine that runs once per Update: it idles,
 * walks back and forth between named map flags, attacks an enemy found in front of it through the
 * helper, or runs away after a particular hit. One countdown, _timeOut, is reduced by elapsed
 * seconds and ends every state, and each state falls back to idle when it runs out. Within this
 * class, YouGotHit is the only way into the escape state; it sets the direction and a ten-second
 * timer that Update then uses up. Movement happens only by setting the character's key flags.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;


namespace XnaAnimationCreator
{
    public class AICitizen : CAI
    {
        /// <summary>
        /// Seconds left in the current state; it starts at 2, so the first idle period ends after
        /// two seconds of updates.
        /// </summary>
        private double _timeOut = 2;

        /// <summary>
        /// Names of the map flags visited in order; patrolling starts only when at least two are
        /// listed.
        /// </summary>
        private List<string> _patrolFlags = new List<string>();
        /// <summary>
        /// +1 walks forward through PatrolFlags and -1 walks back; it flips at each end of the
        /// list.
        /// </summary>
        private int _patrolDirection = 1;
        /// <summary>
        /// A flag counts as reached once the character is within this distance of its position.
        /// </summary>
        private double _offsetFlagDistance = 300;
        /// <summary>
        /// Enemy chosen when the patrol spots one; it is read on every attack update.
        /// </summary>
        private Character _targetCharacter;

        public List<string> PatrolFlags
        {
            get { return _patrolFlags; }
            set { _patrolFlags = value; }
        }

        private enum EnumState { 
            quieto,
            patrullando,
            atacando,
            escapando,
            herido
        }

        private EnumState _state=EnumState.quieto;
        /// <summary>
        /// Index into PatrolFlags of the flag being walked to; it is kept across patrol periods, so
        /// a new patrol heads for the same flag.
        /// </summary>
        private int _currentFlag;
        /// <summary>
        /// Escape direction set in YouGotHit; true means running left, away from an attacker on the
        /// right.
        /// </summary>
        private bool _directionLeft;

        public override void Update(GameTime gameTime)
        {
            // With AI switched off globally nothing runs, not even the timer, so the current state
            // freezes instead of expiring.
            if (!XnaGeneral.AIActivada)
                return;


            // At about 0.0167 s per update (60 a second), a timer of 2 runs out after roughly 120
            // updates.
            _timeOut -= gameTime.ElapsedGameTime.TotalSeconds;

            switch (_state)
            {
                case EnumState.escapando:
                    { //-------------------------------
                        if (_timeOut < 0)
                        {
                            _state = EnumState.quieto;
                        }
                        else
                        {
                            // Both keys are written on every update, so only one direction stays
                            // pressed for the whole escape.
                            Character.KeyLeft = _directionLeft;
                            Character.KeyRight = !_directionLeft;
                        }
                        break;
                    }//-------------------------------
                case EnumState.quieto:
                    { //-------------------------------
                        if (_timeOut < 0)
                        {
                            // Random chance of a jump at the end of each idle period.
                            if (Rnd.GetInt(1, 2) == 1)
                                Character.KeyJump = true;
                            _timeOut = Rnd.GetInt(1, 4);

                            // With fewer than two flags there is nowhere to patrol, so the
                            // character keeps repeating idle periods.
                            if (PatrolFlags.Count >= 2)
                            {
                                _timeOut = Rnd.GetInt(5, 6);
                                _state = EnumState.patrullando;
                                
                            }
                        }
                        break;
                    }//-------------------------------
                case EnumState.patrullando:
                    { //-------------------------------
                        if (_timeOut < 0)
                        {
                            _timeOut = Rnd.GetInt(1, 4);
                            _state = EnumState.quieto;
                            break;
                        }
                        Point flagPos = _map.Flag(PatrolFlags[_currentFlag]).Position;
                        if (Linea.GetDistance(flagPos, Character.Position) <= _offsetFlagDistance)
                        {
                            // With three flags the index runs 0, 1, 2; stepping past the end sets
                            // it to 1 heading down, then 0, and stepping below zero sets it to 1
                            // heading up, so neither end is visited twice in a row.
                            _currentFlag += _patrolDirection;

                            if (_currentFlag >= _patrolFlags.Count)
                            {
                                _currentFlag = _patrolFlags.Count - 2;
                                _patrolDirection = -1;
                            }
                            if (_currentFlag < 0)
                            {
                                _currentFlag = 1;
                                _patrolDirection = 1;
                            }
                        }
                        else
                        {
                            // Keys are only set to true here; neither is pressed when the flag is
                            // level with the character in X.
                            if (flagPos.X < Character.PositionX)
                                Character.KeyLeft = true;

                            if (flagPos.X > Character.PositionX)
                                Character.KeyRight = true;

                            // Looks for an enemy within 500 units; finding one switches to
                            // attacking for a random time.
                            if ((_targetCharacter = _helper.FindTarget(500)) != null)
                            {
                                _state = EnumState.atacando;
                                _timeOut = Rnd.GetInt(2, 5);
                            }
                        }
                        break;
                    }//-------------------------------
                case EnumState.atacando:
                    { //-------------------------------
                        if (_timeOut < 0)
                        {
                            _timeOut = Rnd.GetInt(1, 4);
                            _state = EnumState.quieto;
                            break;
                        }
                        // Moves closer only while the two are more than 200 units apart
                        // horizontally; the attack key is pressed on every update whatever the
                        // distance.
                        if (Math.Abs(Character.PositionX - _targetCharacter.PositionX) > 200)
                        {
                            if (_targetCharacter.PositionX < Character.PositionX)
                                Character.KeyLeft = true;
                            else
                                Character.KeyRight = true;
                        }
                        Character.KeyAttack = true;
                        break;
                    }//-------------------------------
            }
        }

        public override void YouGotHit(Character charHityou, HitPoint charHityouHitpoint, 
            HitPoint hittedHitpoint, AttackInfoClass Attack)
        {
            // Only an attack tagged "pedo" starts an escape, and not while already escaping or
            // grabbed, so repeated hits don't restart the ten seconds.
            if (Attack.Is("pedo") && _state != EnumState.escapando && !Character.Grabbed)
            {
                Character.IsInTransition = false;
                Character.Transition("Golpeado", "golpe_deslizante", 10);

                _state = EnumState.escapando;
                // Flees away from the attacker: an attacker at greater X means running left, and
                // an equal X means running right.
                if (charHityou.PositionX > Character.PositionX)
                    _directionLeft = true;
                else
                    _directionLeft = false;

                // Ten seconds of escape, counted down in Update.
                _timeOut = 10;
            }
        }
    }
}
