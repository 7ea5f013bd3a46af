/*
 * Finds an opposing character in front of the owner, for use as an AI target; it scans the owner's
 * map on each call.
 */
using System;

namespace XnaAnimationCreator
{
    public class AIHelper
    {
        private Character _chr;
        private XNAMap _map;

        public AIHelper(Character chr)
        {
            _chr = chr;
            _map = chr.Mapa;
        }

        /// <summary>
        /// Returns the first character, in the map's enumeration order, that is on another team,
        /// within 200 units vertically and under range horizontally, and on the side the owner
        /// faces; returns null if none. An exactly equal X never matches.
        /// </summary>
        public Character FindTarget(double range)
        {
            foreach (Character chr in _map.Characters.Values)
            {
                if (chr.Team != _chr.Team)
                {
                    if (Math.Abs(chr.PositionY - _chr.PositionY) < 200 &&
                            Math.Abs(chr.PositionX - _chr.PositionX) < range)
                    {
                        if (_chr.FaceLeft && chr.PositionX < _chr.PositionX)
                            return chr;
                        else if (_chr.FaceRight && chr.PositionX > _chr.PositionX)
                            return chr;
                    }
                }
            }
            return null;
        }
    }
}
