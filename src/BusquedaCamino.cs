/*
 * Plans and follows a route across a grid laid over a screen rectangle. The constructor fixes the
 * rectangle and the cell size. CrearRuta converts the screen start and end points to cells and
 * runs BuscarCamino, an A*-style search built on OpenSet, ClosedSet and CNodo, and keeps the
 * resulting cell path in _camino. Callers then poll GetComando or GetDirAndAngleOfComando each
 * frame with the actor's position. Both share the _whatStep index into the path, which starts at
 * -1 and is set on the first poll to the path point nearest the actor; ResetearRuta and each new
 * CrearRuta put it back to -1.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;

namespace XnaAnimationCreator
{
    public class BusquedaCamino
    {
        /// <summary>
        /// Grid of zone values; a route may only pass through cells whose value equals that of the
        /// start cell.
        /// </summary>
        int[,] _map;
        /// <summary>
        /// Cell path from the last successful search, start cell first; null until a search has
        /// run.
        /// </summary>
        List<Point> _camino;
        Rectangle _box;
        /// <summary>
        /// Cell width and height in screen units, used both to map screen points to cells and to
        /// map cells back to screen points.
        /// </summary>
        double _dx, _dy;
        Point _offset = new Point(0, 0);  
        Point _start, _end;
        /// <summary>
        /// Index of the path point being steered toward; -1 means it must be chosen again as the
        /// path point nearest the actor.
        /// </summary>
        int _whatStep = -1;
        bool _isLastRoutePossible;

        /// <summary>
        /// Eight compass moves in screen orientation, where down means increasing Y, plus finish
        /// for no path or a completed path.
        /// </summary>
        public enum EnumComando
        { 
            left,
            right,
            up,
            down,
            upleft,
            upright,
            downleft,
            downright,
            finish,
        }
                                                                                         
        public Point Offset
        {
            get { return _offset; }
            set { _offset = value; }
        }

        public Point End
        {
            get { return _end; }
        }


        public BusquedaCamino(int[,] map, Rectangle BoundingBox)
        {
            _map = map;
            _box = BoundingBox;
            // Width and height are ints, so the division truncates before it is stored: a 100-wide
            // box over 8 columns gives 12, not 12.5.
            _dx = _box.Width / map.GetLength(0);
            _dy = _box.Height / map.GetLength(1);                                                                             
        }

        /// <summary>
        /// Fills map with the cell under the point even when it returns false. With the box at
        /// (100,50) and 16-unit cells, (148,82) gives cell (3,2).
        /// </summary>
        public bool ConvertPointToMap(Point real, out Point map)
        {
            map = new Point((int)((real.X - _box.X) / _dx), (int)((real.Y - _box.Y) / _dy));
            if (real.X < _box.X || real.X >= _box.Right || real.Y <= _box.Y || real.Y >= _box.Bottom)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Clears the step index and records the screen endpoints, then searches between their
        /// cells. Returns false, also stored in _isLastRoutePossible, when either point lies
        /// outside the box or no path exists. _end is later used as the exact final target.
        /// </summary>
        public bool CrearRuta(Point start, Point end)
        {
            _whatStep = -1;
            _start = start;
            _end = end;
            Point startmap;
            if (!ConvertPointToMap(start, out startmap))
            {
                return _isLastRoutePossible = false;
            }
            Point endmap;
            if (!ConvertPointToMap(end, out endmap))
            {
                return _isLastRoutePossible = false;
            }

            // _camino receives the list from the search; on failure that list is empty.
            _isLastRoutePossible = BuscarCamino(_map, startmap, endmap , out _camino);
            return _isLastRoutePossible;
        }



        /// <summary>
        /// Returns the move toward the current path point as one of eight directions, comparing
        /// cells only.
        /// </summary>
        public EnumComando GetComando(Point actual, double offDist)
        {
            Point actualMap;
            ConvertPointToMap(actual, out actualMap);
            if (_camino == null || _camino.Count == 0)
            {
                return EnumComando.finish; 
            }
          
            // Nearest-point search; ties keep the lower index because the comparison is strict.
            if (_whatStep == -1)
            {
                double d = Linea.GetDistance(actualMap, _camino[0]);
                _whatStep = 0;
                for (int i = 0; i < _camino.Count; i++)
                {
                    double dnew = Linea.GetDistance(actualMap, _camino[i]);
                    if (dnew < d)
                    {
                        _whatStep = i;
                        d = dnew;
                    }
                }
            }
            if (_whatStep >= _camino.Count)
                return EnumComando.finish;
            
            // Once the actor is within distance 1 of the current point, the next point becomes the
            // target; moving past the last point finishes the route.
            if (Linea.GetDistance(actualMap, _camino[_whatStep]) < 1 )
            {
                _whatStep = _whatStep + 1;
                if (_whatStep >= _camino.Count)
                return EnumComando.finish; 
            }
            // Cell Y grows downward, so a target with a larger Y means down.
            if (actualMap.X == _camino[_whatStep].X && actualMap.Y < _camino[_whatStep].Y)
            {
                return EnumComando.down;
            }
            if (actualMap.X == _camino[_whatStep].X && actualMap.Y > _camino[_whatStep].Y)
            {
                return EnumComando.up;
            }
            if (actualMap.X < _camino[_whatStep].X && actualMap.Y == _camino[_whatStep].Y)
            {
                return EnumComando.right; 
            }
            if (actualMap.X > _camino[_whatStep].X && actualMap.Y == _camino[_whatStep].Y)
            {
                return EnumComando.left;
            }
            if (actualMap.X < _camino[_whatStep].X && actualMap.Y < _camino[_whatStep].Y)
            {
                return EnumComando.downright;
            }
            if (actualMap.X > _camino[_whatStep].X && actualMap.Y > _camino[_whatStep].Y)
            {
                return EnumComando.upleft;
            }
            if (actualMap.X < _camino[_whatStep].X && actualMap.Y > _camino[_whatStep].Y)
            {
                return EnumComando.upright;
            }
            if (actualMap.X > _camino[_whatStep].X && actualMap.Y < _camino[_whatStep].Y)
            {
                return EnumComando.downleft;
            }

            // Reached only when the actor's cell equals the target cell.
            return EnumComando.finish; 
        }

      

        /// <summary>
        /// Gives the screen angle and distance from the actor to the current path point, advancing
        /// to the next point once the actor is closer than offDist. Returns false, with angle and
        /// distance left at 0, when there is no path or it is used up.
        /// </summary>
        public bool GetDirAndAngleOfComando(Point actual, double offDist, out double angle, out double distance)
        {
            angle = 0;
            distance = 0;
            Point actualMap;
            ConvertPointToMap(actual, out actualMap);
            if (_camino == null || _camino.Count == 0)
            {
                return false; 
            }
          
            if (_whatStep == -1)
            {
                double d = Linea.GetDistance(actualMap, _camino[0]);
                _whatStep = 0;
                for (int i = 0; i < _camino.Count; i++)
                {
                    double dnew = Linea.GetDistance(actualMap, _camino[i]);
                    if (dnew < d)
                    {
                        _whatStep = i;
                        d = dnew;
                    }
                }
            }




            if (_whatStep >= _camino.Count)
                return false;



            // Intermediate points aim at the screen position of the cell's top-left corner, and
            // the last point aims at the exact end passed to CrearRuta. Cell (3,2) with 16-unit
            // cells and the box at (100,50) targets (148,82).
            Point cam;
            if (_whatStep == _camino.Count - 1)
                cam = _end;
                
            else
                cam = new Point(
                    (int)((double)_camino[_whatStep].X * _dx + (double)_box.X), 
                    (int)((double)_camino[_whatStep].Y * _dy + (double)_box.Y));
            // Index 0 is skipped here on the first pass, since path point 0 is the start cell.
            if ((Linea.GetDistance(actual, cam) < offDist && _whatStep < _camino.Count) || _whatStep == 0) 
            {
                _whatStep = _whatStep + 1;
                if (_whatStep >= _camino.Count)
                    return  false; 
               
                cam = _whatStep == _camino.Count - 1 ? _end : new Point(
                    (int)((double)_camino[_whatStep].X * _dx + (double)_box.X), 
                    (int)((double)_camino[_whatStep].Y * _dy + (double)_box.Y));
                
            }

            angle = Linea.GetAngleGrad(actual, cam);
            distance = Linea.GetDistance(actual, cam);
            return true;
        }

        /// <summary>
        /// Makes the next poll re-pick the nearest path point.
        /// </summary>
        public void ResetearRuta()
        {
            _whatStep = -1;
        }

        /// <summary>
        /// Writes one marker value into every path cell, then other values into the first and last
        /// cells, changing the map in place. An empty list passes the loop but throws at camino[0].
        /// </summary>
        public static void  PutCaminoOnMap(int [ , ] map, List <Point > camino )
        {
            foreach (Point p in camino)
            {
                map[p.X, p.Y] = 79;
            }


            Point start = camino[0];
            Point end = camino[camino.Count - 1];
            map[start.X, start.Y] = 83;
            map[end.X, end.Y] = 69;
        }

        /// <summary>
        /// Busca un camino desde un punto a otro, retorna false si no lo encuentra
        /// </summary>
        public static bool BuscarCamino(int[ , ] map, Point start, Point goal, out List <Point> camino)
        {
            // Assigned first so the out list is empty, not null, on every false return.
            camino = new List<Point>();
          
            OpenSet openSet = new OpenSet();
            ClosedSet closedSet = new ClosedSet();
            int mxMax = map.GetLength(0);
            int myMax = map.GetLength(1);
            if (start.X < 0 || start.Y < 0 || start.X >= mxMax || start.Y >= myMax )
            { return false;  }

            if (goal.X < 0 || goal.Y < 0 || goal.X >= mxMax || goal.Y >= myMax)
            { return false; }

            // Start and goal must share a zone value, because the search never leaves that zone;
            // differing values return false at once.
            int zona = map[start.X, start.Y];
            if (zona != map[goal.X, goal.Y])
            { return false; }
            CNodo actual = null;

            CNodo startNode = new CNodo(start, goal, map, closedSet, zona);
            openSet.AddOActualizar(startNode);

          
            do
            {
                // Takes the lowest-F node; the open set is kept sorted, so this is its head.
                actual = openSet.GetNextAndRemove();
                closedSet.Add(actual);
                // The goal node is the last one added to the closed set, which is where GetCamino
                // starts its walk back.
                if (actual.Pos == goal)
                {
                    camino = closedSet.GetCamino();
                    return true;
                }
                else
                    openSet.AddOActualizaLista(actual.GetNeighbours());
            }
            while (!openSet.IsEmpty()) ;
       
            // The open set emptied without reaching the goal, so every reachable cell of the zone
            // was tried.
            return false;
        }

        /// <summary>
        /// True only once the step index points at the final path point, the one that targets the
        /// exact end.
        /// </summary>
        public bool IsLastStep()
        {
            if (_camino != null && _whatStep > -1 && _whatStep == _camino.Count - 1)
                return true;
            return false; 
        }
       
    }
}
