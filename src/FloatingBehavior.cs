/*
 * Makes its element bob around its starting position along two independent sine waves, one per
 * axis. The first Update that has both an element and a map records that position as the centre.
 * Each later update advances both angles by a fixed step and writes the truncated offset position
 * back, so the speed depends on the number of updates, not on elapsed time.
 */
using System;
using Microsoft.Xna.Framework.Graphics;

namespace XnaAnimationCreator
{
    public class FloatingBehavior:Behavior 
    {
        private double _frecuencyY, _frecuencyX;
        private double _maxDistanceX, _maxDistanceY;
        private double _angleX, _angleY;
        private bool _inicializado;
        private double _x, _y;
        private double _startAngleX, _startAngleY;

        public FloatingBehavior(double maxDistanceX, double frecuencyX, double maxDistanceY, double frecuencyY) 
        {
            _maxDistanceX = maxDistanceX;
            _maxDistanceY = maxDistanceY;
            _frecuencyY = frecuencyY;
            _frecuencyX = frecuencyX;
            _startAngleX=0;
            _startAngleY=0;
        }
        public FloatingBehavior(double maxDistanceX, double frecuencyX, double maxDistanceY, double frecuencyY,double startAngleX,double startAngleY) 
        {
            _maxDistanceX = maxDistanceX;
            _maxDistanceY = maxDistanceY;
            _frecuencyY = frecuencyY;
            _frecuencyX = frecuencyX;
            // This constructor takes start angles in degrees and converts them to radians; the
            // other constructor starts both at zero.
            _startAngleX=startAngleX/180.0*Math.PI;
            _startAngleY=startAngleY/180.0*Math.PI;

        }

        public override void Update(Microsoft.Xna.Framework.GameTime gameTime)
        {
            if (_element != null && Map != null)
            {
                if (!_inicializado)
                {
                    _x = _element.PositionX;
                    _y = _element.PositionY;
                    _inicializado = true;
                }

                // A frequency of 1 adds π/60 per update, one full cycle every 120 updates, or two
                // seconds at 60 updates a second.
                _angleX += _frecuencyX *  Math.PI / 60;
                _angleY += _frecuencyY *  Math.PI / 60;

                _element.PositionX = (int)(_x + (Math.Sin(_angleX+_startAngleX) *_maxDistanceX));
                _element.PositionY = (int)(_y + (Math.Sin(_angleY+_startAngleY) * _maxDistanceY));


            }
        }
    }
}
