/*
 * Moves its element along a named path of floor segments by a fixed step per update. On the first
 * update it fetches the segments and the start position. It then walks straight to the first
 * segment's P1, and then to each segment's P2 in turn. At the end it removes itself unless
 * looping; with loop and circular both set, it starts again at the first segment's P1.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework.Graphics;

namespace XnaAnimationCreator
{
    public class FollowPathBehavior : Behavior 
    {
        private List<Piso.Segmento> _segmentos;
        private string _pathName = "";
        /// <summary>
        /// -1 means heading for the path start, 0 to Count-1 select the segment whose P2 is the
        /// target, and Count means finished.
        /// </summary>
        private int _ind = -1;
        private bool _inicializado, _circular, _loop;
        private double _speed;
        private double _dirX, _dirY;
        /// <summary>
        /// Position is kept in doubles so sub-pixel steps add up; the element gets only the
        /// truncated values.
        /// </summary>
        private double _x, _y;
        private bool _goingBack;

        public FollowPathBehavior(string pathName, double speed, bool circular, bool loop)
        {
            _circular = circular;
            _loop = loop;
            _pathName = pathName;
            _speed = speed; 
        }

        public override void Update(Microsoft.Xna.Framework.GameTime gameTime)
        {
            if (_element != null && Map != null)
            {
                if (!_inicializado)
                {
                    _segmentos = Map.Pisos.GetPath(_pathName);
                    _x = _element.PositionX;
                    _y = _element.PositionY;
                    _inicializado = true;
                }
                if (_ind == -1)
                {
                    // Steps only while more than one step away; the last short gap is never
                    // covered, because the index just moves on, so the element ends within _speed
                    // of each point.
                    if (Linea.GetDistance(new Microsoft.Xna.Framework.Point((int)_x, (int)_y), _segmentos[0].P1) > _speed)
                    {
                        double angle = Linea.GetAngleRadians(new Microsoft.Xna.Framework.Point((int)_x, (int)_y), _segmentos[0].P1);
                        // At speed 4, an angle of 0 gives a step of (4, 0) and an angle of π/2
                        // gives (0, 4).
                        _dirX = Math.Cos(angle) * _speed;
                        _dirY = Math.Sin(angle) * _speed;
                        _x += _dirX;
                        _y += _dirY;
                        _element.PositionX = (int)_x;
                        _element.PositionY = (int)_y;
                    }
                    else
                    {
                        _ind++;
                    }
                }
                else
                {
                    if (_ind < _segmentos.Count)
                    {
                        if (Linea.GetDistance(new Microsoft.Xna.Framework.Point((int)_x, (int)_y), _segmentos[_ind].P2) > _speed)
                        {
                            double angle = Linea.GetAngleRadians(new Microsoft.Xna.Framework.Point((int)_x, (int)_y), _segmentos[_ind].P2);
                            _dirX = Math.Cos(angle) * _speed;
                            _dirY = Math.Sin(angle) * _speed;
                            _x += _dirX;
                            _y += _dirY;
                            _element.PositionX = (int)_x;
                            _element.PositionY = (int)_y;
                        }
                        else
                            _ind++;
                    }
                    else
                    {
                        // With loop set but circular not set, the index stays at Count and the
                        // element just stays put on later updates.
                        if (!_loop)
                            _element.RemoveBehavior(this);
                        else
                        {
                            if(_circular)
                                _ind=-1;
                        }
                            
                    }
                }
            }
        }
    }
}
