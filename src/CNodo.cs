/*
 * A search node for the grid pathfinder: a cell position with its cost so far (G), a Manhattan
 * estimate to the goal (H) and the sorting score F. A child built from a parent copies the
 * parent's map, goal, closed set and zone, so every node of one search shares them. GetNeighbours
 * creates children for the eight surrounding cells that pass isValid and returns them sorted by F
 * through an OpenSet. The CameFrom links form the chain that ClosedSet.GetCamino walks back to the
 * start.
 */
using System;
using System.Collections.Generic;
using XnaAnimationCreator;
using Microsoft.Xna.Framework;


namespace XnaAnimationCreator
{
    public class CNodo
    {
        int _zona;

        public double G
        {
            get { return _g; }
            set { _g = value; }
        }
        public double H
        {
            get { return _h; }
            set { _h = value; }
        }
        public double F
        {
            get { return _f; }
            set { _f = value; }
        }
        public int[,] Map
        {
            get { return _map; }
            set { _map = value; }
        }
        internal CNodo CameFrom
        {
            get { return _cameFrom; }
            set { _cameFrom = value; }
        }
        public Point Pos
        {
            get { return _pos; }
            set { _pos = value; }
        }
        public Point Goal
        {
            get { return _goal; }
            set { _goal = value; }
        }
        /// <summary>
        /// Copies the costs and the parent from another node but keeps this node's position, map
        /// and goal.
        /// </summary>
        public void CopyFrom(CNodo n)
        {
            _g = n.G;
            _h = n.H;
            _f = n.F;
            _cameFrom = n.CameFrom;
        }

        /// <summary>
        /// Straight moves cost 1 and diagonal moves 1.5, and the estimate is weighted by 3. For
        /// example, a parent with G 2 at (4,4) and goal (7,8) gives child (5,5) G 3.5, H 5 and F
        /// 18.5.
        /// </summary>
        public CNodo(CNodo cameFrom, Point pos)
        {
            _cameFrom = cameFrom;
            if (_cameFrom.Pos.X == pos.X || _cameFrom.Pos.Y == pos.Y)
            { G = _cameFrom.G + 1; }
            else
            {
                G = _cameFrom.G + 1.5;
            }
            _goal = cameFrom._goal;
            H = Math.Abs(pos.X - _goal.X) + Math.Abs(pos.Y - _goal.Y);
            F = G + H * 3;
            _pos = pos;
            _map = cameFrom.Map;
            _closedSet = _cameFrom._closedSet;
            _zona = cameFrom._zona;
        }

        public CNodo(Point pos, Point goal, int[,] map, ClosedSet closedSet, int zona)
        {
            _cameFrom = null;
            G = 0;
            H = Math.Abs(pos.X - goal.X) + Math.Abs(pos.Y - goal.Y);
            // The start node weights H by 2; its F only matters while it is alone in the open set.
            F = G + H * 2;
            _goal = goal;
            _map = map;
            _pos = pos;
            _closedSet = closedSet;
            _zona = zona;
        }

        /// <summary>
        /// Each new child is scored from this node, and the temporary OpenSet orders the children
        /// by F.
        /// </summary>
        public List<CNodo> GetNeighbours()
        {
            OpenSet neighbours = new OpenSet();
            if (isValid(_pos.X - 1, _pos.Y))
            {
                neighbours.AddOActualizar(new CNodo(this, new Point(_pos.X - 1, _pos.Y)));
            }
            if (isValid(_pos.X + 1, _pos.Y))
            {
                neighbours.AddOActualizar(new CNodo(this, new Point(_pos.X + 1, _pos.Y)));
            }
            if (isValid(_pos.X , _pos.Y + 1))
            {
                neighbours.AddOActualizar(new CNodo(this, new Point(_pos.X , _pos.Y +1 )));
            }
            if (isValid(_pos.X, _pos.Y - 1))
            {
                neighbours.AddOActualizar(new CNodo(this, new Point(_pos.X, _pos.Y - 1)));
            }
            if (isValid(_pos.X -1 , _pos.Y - 1))
            {
                neighbours.AddOActualizar(new CNodo(this, new Point(_pos.X - 1, _pos.Y - 1)));
            }
            if (isValid(_pos.X + 1, _pos.Y - 1))
            {
                neighbours.AddOActualizar(new CNodo(this, new Point(_pos.X + 1, _pos.Y - 1)));
            }
            if (isValid(_pos.X-1, _pos.Y + 1))
            {
                neighbours.AddOActualizar(new CNodo(this, new Point(_pos.X - 1, _pos.Y + 1)));
            }
            if (isValid(_pos.X + 1, _pos.Y + 1))
            {
                neighbours.AddOActualizar(new CNodo(this, new Point(_pos.X + 1, _pos.Y + 1)));
            }
            return neighbours.Nodos;
        }
        private bool isValid(int x, int y)
        {
            int xMax = Map.GetLength(0); 
            int yMax = Map.GetLength(1);
            if (x < 0 || y < 0 || x >= xMax || y >= yMax)
            { return false; }
            // Only cells of the start zone can be entered.
            if (Map[x, y] != _zona)
            { return false; }
            if (_closedSet.Exist(new Point ( x,y )))
            { return false; }
            // A diagonal move also needs both cells beside it to be in the zone, so the path never
            // cuts a corner.
            if (this.Pos.X != x && this.Pos.Y != y)
            {
                if (Map[x, this.Pos.Y] != _zona || Map[this.Pos.X, y] != _zona)
                { return false; }
            }
            return true;
        }
        private int[,] _map;
        private CNodo _cameFrom;
        private Point _pos;
        private Point _goal;
        private ClosedSet _closedSet;
        private double _g, _h, _f;
    }
}
