/*
 * Holds a rectangular layer of map tiles, each with up to two sprites, a solidity kind and a
 * command string, placed from a pixel origin at a fixed tile size. Tiles live in a two-dimensional
 * array of Tile structs indexed [x, y]; because Tile is a value type, code that edits a copy must
 * write it back through Tile.Update or UpdateTile. The grid saves itself and its non-empty tiles
 * as one tag per line and rebuilds the array when it reads the tile map section back. Collision
 * queries map pixels to tile indices and treat any tile whose solidity is not Empty as solid, and
 * drawing walks only the tile range visible on screen.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;


namespace XnaAnimationCreator
{
    public class TileGrid
    {
        /// <summary>
        /// Pixel position of the top-left corner of tile (0,0); AbsolutePosition, the collision
        /// checks and DrawTile all add tile offsets to it.
        /// </summary>
        private Point _origin = new Point(0, 0);
        private string _nombreDeCapa = "";
        /// <summary>
        /// Alpha from 0 to 1 applied to every tile DrawTile draws; saved and loaded with the grid.
        /// </summary>
        private double _opacity = 1;
        private double _zOrder = 0.5;
        /// <summary>
        /// Width and height of one tile in pixels. Tiles copy this into their own Size when
        /// created, so changing it later does not resize existing tiles.
        /// </summary>
        private Point _tileSize = new Point(0, 0);
        /// <summary>
        /// Number of tiles across (X) and down (Y); these are the bounds of _tileMap and the limits
        /// of every index check in the class.
        /// </summary>
        private Point _cantTiles = new Point(0, 0);
        private string _name = "";
        private SpriteClass _drawingSprite;
        private EnumDureza _drawingDureza;
        public double Opacity
        {
            get { return _opacity; }
            set { _opacity = value; }
        }



        public string NombreDeCapa
        {
            get { return _nombreDeCapa; }
            set { _nombreDeCapa = value; }
        }
        /// <summary>
        /// Sets which sprite layer DrawTile shows for every tile: 1 picks Sprite, 2 picks
        /// SpriteLayer2, and any other value makes DrawTile draw nothing for the tile.
        /// </summary>
        public void SetAllTilesLayer(int layer)
        {
            for (int yPosition = 0; yPosition < _cantTiles.Y; yPosition++)
            {
                for (int xPosition = 0; xPosition < _cantTiles.X; xPosition++)
                {
                    // Assigning through the array element changes the stored struct itself;
                    // reading the tile into a local first and setting the field there would leave
                    // the grid unchanged.
                    _tileMap[xPosition, yPosition].SelectedLayer = layer;
                }
            }
        }
        public double ZOrder
        {
            get { return _zOrder; }
            set { _zOrder = value; }
        }

        /// <summary>
        /// Source of the sprite palette; each tile gets the same map so its name setters can look
        /// sprites up.
        /// </summary>
        private XNAMap _map;

        public Point Origin
        {
            get { return _origin; }
            set { _origin = value; }
        }

        public EnumDureza DrawingDureza
        {
            get { return _drawingDureza; }
            set { _drawingDureza = value; }
        }
        /// <summary>
        /// Read-only here; it is set by the full constructor or by ReadInfoFromFile.
        /// </summary>
        public string Name
        {
            get { return _name; }
        }

        /// <summary>
        /// Stores the given tile in the cell named by its Position, replacing whatever struct was
        /// there. A position outside CantTilesX by CantTilesY throws IndexOutOfRangeException.
        /// </summary>
        public void UpdateTile(Tile tile)
        {
            _tileMap[tile.Position.X, tile.Position.Y] = tile;
        }

        /// <summary>
        /// Solidity kinds of a tile. In this class only Empty has a meaning of its own: Empty tiles
        /// are passed through by the collision checks and skipped when saving.
        /// </summary>
        public enum EnumDureza
        {
            Empty,
            Solid,
            BlockPassLeft,
            BlockPassRight,
            BlockPassUp,
            BlockPassDown,
            RampUpLeft1Half,
            RampUpLeft2Half,
            RampUpRight1Half,
            RampUpRight2Half,
            Ladder,
            HangLadder,
            Water,
            Fire,
            Ice,
            DieZone,
            HardToCross,
            Pinch,
            SpringUp,
            SpringLeft,
            SpringDown,
            SpringRight,
            Special,
            SpecialKeyDown,
            Object,
            Bonus,
        }

        /// <summary>
        /// One cell of the grid. As a struct it is copied on every read from the array, out
        /// parameter or return, so changes to a copy reach the grid only through Update.
        /// </summary>
        public struct Tile
        {

            private SpriteClass _sprite;
            private TileGrid _parent;
            private SpriteClass _spriteLayer2;
            /// <summary>
            /// Layer shown by DrawTile, 1 or 2; the constructor sets 1, while default(Tile) has 0.
            /// </summary>
            public int SelectedLayer;

            public TileGrid Parent
            {
                get
                {
                    return _parent;
                }
            }

            /// <summary>
            /// Returns null when there is no sprite, where NombreDeImagen returns an empty string
            /// for the same case.
            /// </summary>
            public string SpriteName
            {
                get
                {
                    if (Sprite != null)
                        return Sprite.NombreDeSprite;
                    else
                        return null;
                }
                // Changes the sprite only when the tile has a map with a palette whose Sprites
                // dictionary holds the name; otherwise the current sprite stays.
                set
                {
                    if (_map != null && _map.PaletaSprites != null && _map.PaletaSprites.Sprites.ContainsKey(value))
                        Sprite = _map.PaletaSprites.Sprites[value];
                }
            }

            public SpriteClass Sprite
            {
                get
                {
                    return _sprite;
                }
                set
                {
                    _sprite = value;
                    
                }
            }

            public SpriteClass SpriteLayer2
            {
                get
                {
                    return _spriteLayer2;
                }
                set
                {
                    _spriteLayer2 = value;
                   
                }
            }

            /// <summary>
            /// Writes this copy back into the parent grid at Position; with no parent, as in
            /// default(Tile), nothing happens.
            /// </summary>
            public void Update()
            {
                if (_parent != null)
                {
                    _parent.UpdateTile(this);
                }
            }

            /// <summary>
            /// Map whose palette the name setters search; default(Tile) has none.
            /// </summary>
            private XNAMap _map;
            private Point _position;
            private Point _size;
            private EnumDureza _dureza;
            private string _durezaSpecialCommand;
            private int _value;
            public Point Position
            {
                get { return _position; }
                set { _position = value; }
            }
            public Point Size
            {
                get { return _size; }
                set { _size = value; }
            }
            
            /// <summary>
            /// Name of the layer 1 sprite, or an empty string when there is none; the setter
            /// replaces the sprite with whatever BuscarSpritePorNombre returns for the name.
            /// </summary>
            public string NombreDeImagen
            {
                get
                {
                    if (_sprite != null)
                        return _sprite.NombreDeSprite;
                    else
                        return "";
                }
                set
                {
                    _sprite = _map.PaletaSprites.BuscarSpritePorNombre(value);
                }
            }
            public string NombreDeImagenLayer2
            {
                get
                {
                    if (_spriteLayer2 != null)
                        return _spriteLayer2.NombreDeSprite;
                    else
                        return "";
                }
                // The name is uppercased before lookup, unlike the layer 1 setter; loaded names
                // are already uppercase because ReadInfoFromFile uppercases each line.
                set
                {
                    _spriteLayer2 = _map.PaletaSprites.BuscarSpritePorNombre(value.ToUpper());
                }
            }
            public string DurezaSpecialCommand
            {
                get { return _durezaSpecialCommand; }
                set { _durezaSpecialCommand = value; }
            }
            public EnumDureza Dureza
            {
                get { return _dureza; }
                set { _dureza = value; }
            }
            public int Value
            {
                get { return _value; }
                set { _value = value; }
            }

            /// <summary>
            /// A struct constructor must assign every field, so each one is set here, including the
            /// (0,0) Position and Size that callers overwrite afterwards.
            /// </summary>
            public Tile(XNAMap map, TileGrid parent)
            {
                _map = map;
                _value = 0;
                _sprite = null;
                _spriteLayer2 = null;
                _position = new Point(0, 0);
                _size = new Point(0, 0);
                _dureza = EnumDureza.Empty;
                _durezaSpecialCommand = "";
                _parent = parent;
                SelectedLayer = 1;
            }


            public void WriteInfoInFile(System.IO.StreamWriter w)
            {
                // Tiles with no sprite on either layer and Empty solidity are not written, so a
                // saved map lists only the used cells; on load every cell starts as a fresh Empty
                // tile, so the skipped cells come back the same.
                if (_sprite == null && _spriteLayer2 == null && _dureza == EnumDureza.Empty)
                    return;
                // Each field goes on its own line as opening tag, value and closing tag;
                // ReadInfoFromFile reads them back line by line and stops at the closing tag line.
                w.WriteLine("<Tile>");
                w.WriteLine("<NombreDeLaImagen>" + this.NombreDeImagen + "</NombreDeLaImagen>");
                w.WriteLine("<NOMBREDEIMAGENLAYER2>" + this.NombreDeImagenLayer2 + "</NOMBREDEIMAGENLAYER2>");
                w.WriteLine("<PositionX>" + Position.X + "</PositionX>");
                w.WriteLine("<PositionY>" + Position.Y + "</PositionY>");
                w.WriteLine("<Dureza>" + Dureza + "</Dureza>");
                w.WriteLine("<DurezaSpecialCommand>"+DurezaSpecialCommand+"</DurezaSpecialCommand>");
                w.WriteLine("</Tile>");
            }
            /// <summary>
            /// Reads the lines after a &lt;Tile&gt; line up to and including the line that is
            /// exactly &lt;/TILE&gt; after uppercasing, filling this tile's fields in place; lines
            /// that match no attribute are ignored.
            /// </summary>
            public void ReadInfoFromFile(System.IO.StreamReader r)
            {
                string s = "";
                do
                {
                    // Every line is uppercased before parsing, so names and commands read back
                    // come out in upper case. If the stream ends before the closing line, ReadLine
                    // returns null and ToUpper throws.
                    s = r.ReadLine().ToUpper();
                    int intValue = 0;
                    string imageName = "";
                    // Each line is offered to the attribute readers in turn and the first that
                    // matches takes it, so one line sets at most one field.
                    if (GlobalFunctions.ReadIntAttribute(s, "POSITIONX", ref intValue))
                        _position.X = intValue;
                    else if (GlobalFunctions.ReadIntAttribute(s, "POSITIONY", ref intValue))
                        _position.Y = intValue;
                    else if (GlobalFunctions.ReadEnumDurezaAttribute(s, "DUREZA", ref _dureza))
                    {
                    }
                    else if (GlobalFunctions.ReadStringAttribute(s, "DUREZASPECIALCOMMAND", ref _durezaSpecialCommand))
                    { }
                    else if (GlobalFunctions.ReadStringAttribute(s, "NOMBREDELAIMAGEN", ref imageName))
                        this.NombreDeImagen = imageName;
                    else if (GlobalFunctions.ReadStringAttribute(s, "NOMBREDEIMAGENLAYER2", ref imageName))
                        this.NombreDeImagenLayer2 = imageName;
                }
                while (s != "</TILE>");
            }

            /// <summary>
            /// Pixel position of the tile's top-left corner from the parent's origin and current
            /// tile size; for example origin (100, 50), tile size 32 by 16 and Position (3, 2) give
            /// (196, 82). Without a parent the result is (0, 0).
            /// </summary>
            public Point AbsolutePosition
            {
                get
                {
                    if (Parent != null)
                    {
                        return new Point(Parent.Origin.X + Parent._tileSize.X * Position.X,
                            Parent.Origin.Y + Parent._tileSize.Y * Position.Y);
                    }
                    else
                        return default(Point);
                }
            }
        }

        /// <summary>
        /// Returns the array itself, so callers can change stored tiles in place through it.
        /// </summary>
        public Tile[,] TileMap
        {
            get
            {
                return _tileMap;
            }
        }
        Tile[,] _tileMap;
        /// <summary>
        /// Grid width in pixels; for example 20 tiles of 32 pixels give 640.
        /// </summary>
        public int Width
        {
            get
            {
                return _cantTiles.X * _tileSize.X;
            }
        }
        public int Height
        {
            get
            {
                return _cantTiles.Y * _tileSize.Y;
            }
        }
        /// <summary>
        /// Shorthand for the origin's X; setting it moves the whole grid.
        /// </summary>
        public int X
        {
            get
            {
                return _origin.X;
            }
            set
            {
                _origin.X = value;
            }
        }
        public int Y
        {
            get
            {
                return _origin.Y;
            }
            set
            {
                _origin.Y = value;
            }
        }
        public int CantTilesX
        {
            get
            {
                return _cantTiles.X;
            }
        }
        public int CantTilesY
        {
            get
            {
                return _cantTiles.Y;
            }
        }
        /// <summary>
        /// Changing the size does not update the Size already stored in each tile; DrawTile places
        /// tiles with that stored Size, while the collision checks and AbsolutePosition use this
        /// value.
        /// </summary>
        public int TileSizeX
        {
            get
            {
                return _tileSize.X;
            }
            set
            {
                _tileSize.X = value;
            }
        }
        public int TileSizeY
        {
            get
            {
                return _tileSize.Y;
            }
            set
            {
                _tileSize.Y = value;
            }
        }

        /// <summary>
        /// Leaves the tile array null; ReadInfoFromFile creates it when it reaches the tile map
        /// section, so this constructor suits grids about to be loaded.
        /// </summary>
        public TileGrid(XNAMap map)
        {
            _map = map;
        }
        /// <summary>
        /// Builds a cantXTiles by cantYTiles grid of Empty tiles without sprites, each given its
        /// own index and the tile size.
        /// </summary>
        public TileGrid(string name, int cantXTiles, int cantYTiles, int sizeXTile, int sizeYTile, Point origin, XNAMap map)
        {
            _origin = origin;
            _map = map;
            _tileSize.X = sizeXTile;
            _tileSize.Y = sizeYTile;
            _cantTiles.X = cantXTiles;
            _cantTiles.Y = cantYTiles;
            _tileMap = new Tile[_cantTiles.X, _cantTiles.Y];
            _name = name;
            for (int yPosition = 0; yPosition < CantTilesY; yPosition++)
            {
                for (int xPosition = 0; xPosition < CantTilesX; xPosition++)
                {
                    _tileMap[xPosition, yPosition] = new Tile(map, this);
                    _tileMap[xPosition, yPosition].Position = new Point(xPosition, yPosition);
                    _tileMap[xPosition, yPosition].Size = new Point(_tileSize.X, _tileSize.Y);
                }
            }
        }

        /// <summary>
        /// Looks the name up in the map's palette and keeps the result as the grid's current
        /// drawing sprite.
        /// </summary>
        public void SetDrawSpriteName(string spriteName)
        {
            _drawingSprite = _map.PaletaSprites.BuscarSpritePorNombre(spriteName);
        }
        public void SetDrawDureza(EnumDureza dureza)
        {
            _drawingDureza = dureza;
        }

        public bool IsPointCollidingWithTile(Point point, out Tile tile)
        {
            tile = default(Tile);
            // The division rounds down, so a point left of or above the origin gets a negative
            // index; for example with 32-pixel tiles, an offset of -10 gives -1, not 0.
            int x = (int)Math.Floor((double)(point.X - Origin.X) / _tileSize.X);
            int y = (int)Math.Floor((double)(point.Y - Origin.Y) / _tileSize.Y);
            // Out-of-range indices are rejected before the array is touched. Only a tile whose
            // Dureza is not Empty counts as a hit; a tile with a sprite but Empty solidity does
            // not. The returned tile is a copy.
            if (x >= 0 && x < _cantTiles.X && y >= 0 && y < _cantTiles.Y && _tileMap[x, y].Dureza != EnumDureza.Empty)
            {
                tile = _tileMap[x, y];
                return true;
            }
            return false;
        }

        /// <summary>
        /// Walks the pixels from start toward end, stepping one pixel along the axis that changes
        /// most, and reports the first pixel inside a solid tile through tile, cX and cY. The end
        /// point itself is not tested, so start equal to end always returns false.
        /// </summary>
        public bool DoesPointCollideWithTraject(Point start, Point end, out Tile tile, out double cX, out double cY)
        {
            tile = default(Tile);
            cX = 0;
            cY = 0;
            // A vertical path has no line function, so it is stepped along Y directly.
            if (start.X == end.X)
            {
                if (start.Y < end.Y)
                {
                    for (int y = start.Y; y < end.Y; y++)
                    {
                        if (IsPointCollidingWithTile(new Point(start.X, y), out tile))
                        {
                            cX = start.X;
                            cY = y;
                            return true;
                        }
                    }
                }
                else
                {
                    for (int y = start.Y; y > end.Y; y--)
                    {
                        if (IsPointCollidingWithTile(new Point(start.X, y), out tile))
                        {
                            cX = start.X;
                            cY = y;
                            return true;
                        }
                    }
                }
                return false;
            }
            double A;
            double B;
            // A and B are used below as the slope and intercept of y = A * x + B.
            Linea.GetLineFunction(start, end, out A, out B);
            // When the slope magnitude is at least 1 the path is steeper than 45 degrees, so it
            // steps along Y and solves for X; stepping along X would skip pixels in Y.
            if (A >= 1 || A <= -1)
            {
                if (start.Y > end.Y)
                {
                    for (int y = start.Y; y > end.Y; y--)
                    {
                        // The cast truncates toward zero rather than rounding down, so a computed
                        // x of -0.5 becomes 0.
                        int x = (int)((y - B) / A);
                        if (IsPointCollidingWithTile(new Point(x, y), out tile))
                        {
                            cX = x;
                            cY = y;
                            return true;
                        }
                    }
                }
                else
                {
                    for (int y = start.Y; y < end.Y; y++)
                    {
                        int x = (int)((y - B) / A);
                        if (IsPointCollidingWithTile(new Point(x, y), out tile))
                        {
                            cX = x;
                            cY = y;
                            return true;
                        }
                    }
                }
            }
            else
            {
                // Shallow path: steps along X and computes Y. For example with A = 0.5 and B = 0,
                // x from 0 to 3 tests the pixels (0,0), (1,0), (2,1) and (3,1).
                if (start.X < end.X)
                {
                    for (int x = start.X; x < end.X; x++)
                    {
                        int y = (int)(x * A + B);
                        if (IsPointCollidingWithTile(new Point(x, y), out tile))
                        {
                            cX = x;
                            cY = y;
                            return true;
                        }
                    }
                }
                else
                {
                    for (int x = start.X; x > end.X; x--)
                    {
                        int y = (int)(x * A + B);
                        if (IsPointCollidingWithTile(new Point(x, y), out tile))
                        {
                            cX = x;
                            cY = y;
                            return true;
                        }
                    }
                }
            }
            // No tested pixel hit a solid tile; the outputs keep the default tile and 0
            // coordinates.
            return false;
        }

        /// <summary>
        /// Writes the grid's settings as one attribute per line, then the tiles inside a
        /// &lt;TileMap&gt; section. The counts and tile size come before the tile map, which
        /// ReadInfoFromFile needs to size the array.
        /// </summary>
        public void WriteInfoInFile(System.IO.StreamWriter w)
        {
            w.WriteLine("<TileGrid>");

            GlobalFunctions.WriteAttributeInFile(w, "Name", this.Name);
            GlobalFunctions.WriteAttributeInFile(w, "OriginX", this.Origin.X);
            GlobalFunctions.WriteAttributeInFile(w, "OriginY", this.Origin.Y);
            GlobalFunctions.WriteAttributeInFile(w, "CantTilesX", this.CantTilesX);
            GlobalFunctions.WriteAttributeInFile(w, "CantTilesY", this.CantTilesY);
            GlobalFunctions.WriteAttributeInFile(w, "TileSizeX", this.TileSizeX);
            GlobalFunctions.WriteAttributeInFile(w, "TileSizeY", this.TileSizeY);
            GlobalFunctions.WriteAttributeInFile(w, "Opacity", this._opacity);
            GlobalFunctions.WriteAttributeInFile(w, "ZOrder", this._zOrder);
            GlobalFunctions.WriteAttributeInFile(w, "NombreDeCapa", this._nombreDeCapa);
            w.WriteLine("<TileMap>");
            // Tiles go out row by row; empty tiles write nothing, so the section may hold fewer
            // entries than cells.
            for (int y = 0; y < CantTilesY; y++)
            {
                for (int x = 0; x < CantTilesX; x++)
                {
                    _tileMap[x, y].WriteInfoInFile(w);
                }
            }
            w.WriteLine("</TileMap>");
            w.WriteLine("</TileGrid>");
        }
        /// <summary>
        /// Reads lines up to the one that is exactly &lt;/TILEGRID&gt; after uppercasing.
        /// Attributes may arrive in any order, but CantTilesX, CantTilesY and the tile sizes must
        /// come before the &lt;TileMap&gt; line, because that line allocates the array and sets
        /// each tile's Size from the values read so far.
        /// </summary>
        public void ReadInfoFromFile(System.IO.StreamReader r)
        {
            string s = "";
            do
            {
                s = r.ReadLine().ToUpper();
                int intValue = 0;
                // Because every line is uppercased first, Name and NombreDeCapa come back in upper
                // case.
                if (GlobalFunctions.ReadStringAttribute(s, "NAME", ref this._name))
                { }
                else if (GlobalFunctions.ReadIntAttribute(s, "ORIGINX", ref intValue))
                    this._origin.X = intValue;
                else if (GlobalFunctions.ReadIntAttribute(s, "ORIGINY", ref intValue))
                    this._origin.Y = intValue;
                else if (GlobalFunctions.ReadDoubleAttribute(s, "OPACITY", ref this._opacity))
                { }
                else if (GlobalFunctions.ReadIntAttribute(s, "TILESIZEX", ref intValue))
                    this.TileSizeX = intValue;
                else if (GlobalFunctions.ReadIntAttribute(s, "TILESIZEY", ref intValue))
                    this.TileSizeY = intValue;
                else if (GlobalFunctions.ReadIntAttribute(s, "CANTTILESX", ref intValue))
                    this._cantTiles.X = intValue;
                else if (GlobalFunctions.ReadIntAttribute(s, "CANTTILESY", ref intValue))
                    this._cantTiles.Y = intValue;
                else if (GlobalFunctions.ReadDoubleAttribute(s, "ZORDER", ref this._zOrder))
                { }
                else if (GlobalFunctions.ReadStringAttribute(s, "NOMBREDECAPA", ref this._nombreDeCapa))
                { }
                else if (s.Contains("<TILEMAP>"))
                {
                    // Starts from a full grid of fresh Empty tiles, so cells that were skipped
                    // when saving come back empty; any earlier array is discarded.
                    _tileMap = new Tile[this._cantTiles.X, this._cantTiles.Y];
                    for (int y = 0; y < _cantTiles.Y; y++)
                    {
                        for (int x = 0; x < _cantTiles.X; x++)
                        {
                            _tileMap[x, y] = new Tile(_map, this);
                            _tileMap[x, y].Position = new Point(x, y);
                            _tileMap[x, y].Size = new Point(_tileSize.X, _tileSize.Y);
                        }
                    }
                    // Consumes lines until one containing </TILEMAP>. Each <TILE> line hands the
                    // reader to Tile.ReadInfoFromFile, which consumes that tile's lines through
                    // its closing tag.
                    do
                    {
                        s = r.ReadLine().ToUpper();
                        if (s.Contains("<TILE>"))
                        {
                            Tile t = new Tile(_map, this);
                            t.Size = new Point(_tileSize.X, _tileSize.Y);
                            t.ReadInfoFromFile(r);
                            // The tile goes to the cell its saved position names; a position
                            // outside the counts read above throws IndexOutOfRangeException.
                            _tileMap[t.Position.X, t.Position.Y] = t;
                        }
                    }
                    while (!s.Contains("</TILEMAP>"));

                }
            }
            while (s != "</TILEGRID>");
        }


        /// <summary>
        /// Draws only the tiles that fall on screen, in row order. The screen is taken as twice
        /// ScreenCenter in each direction and widened by one tile on every side before its corners
        /// are turned into map coordinates.
        /// </summary>
        public void DrawTileGrid(SpriteBatch spriteBatch, Point Scroll, double Zoom, double Parallax, Point ScreenCenter, bool ZoomByParallax)
        {
            Point topLeft = XNAMap.ConvertirCoordenadasRealesAVirtuales(new Point(-TileSizeX, -TileSizeY), ScreenCenter, Scroll, Zoom);
            Point bottomRight = XNAMap.ConvertirCoordenadasRealesAVirtuales(new Point(
                ScreenCenter.X * 2 + TileSizeX,
                ScreenCenter.Y * 2 + TileSizeY), ScreenCenter, Scroll, Zoom);

            // Point fields are integers, so this is integer division, which truncates toward zero.
            // For example with origin 0 and 32-pixel tiles, a corner at X = -40 gives -1 and one
            // at 700 gives 21.
            int iLeft = Convert.ToInt32((topLeft.X - this.Origin.X) / this.TileSizeX);
            int iTop = Convert.ToInt32((topLeft.Y - this.Origin.Y) / this.TileSizeY);
            int iRight = Convert.ToInt32((bottomRight.X - this.Origin.X) / this.TileSizeX);
            int iBottom = Convert.ToInt32((bottomRight.Y - this.Origin.Y) / this.TileSizeY);

            if (iLeft < 0)
                iLeft = 0;
            if (iTop < 0)
                iTop = 0;

            // Limits are clamped to the grid and the loops exclude the upper limit, so with 15
            // tiles across the range from the example above becomes columns 0 to 14.
            iLeft = MathHelper.Clamp(iLeft, 0, this.CantTilesX);
            iRight = MathHelper.Clamp(iRight, 0, this.CantTilesX);
            iTop = MathHelper.Clamp(iTop, 0, this.CantTilesY);
            iBottom = MathHelper.Clamp(iBottom, 0, this.CantTilesY);

            for (int y = iTop; y < iBottom; y++)
            {
                for (int x = iLeft; x < iRight; x++)
                {
                    // DrawTile computes the pixel position from the tile's Position, so the index
                    // is written into the stored tile before it is passed by value.
                    _tileMap[x, y].Position = new Point(x, y);
                    DrawTile(spriteBatch, Scroll, _tileMap[x, y], Zoom, Parallax, ScreenCenter, ZoomByParallax);
                }
            }

           

        }

        /// <summary>
        /// Sets the layer 1 sprite of the stored tile at the given tile's position, not of the
        /// passed copy; positions outside the grid are ignored.
        /// </summary>
        public void DrawSprite(string spriteName, Tile tile)
        {
            int x = tile.Position.X;
            int y = tile.Position.Y;
            if (x >= 0 && x < _cantTiles.X && y >= 0 && y < _cantTiles.Y)
            {
                _tileMap[x,y].Sprite = _map.PaletaSprites.BuscarSpritePorNombre(spriteName);
            }
           
        }



        /// <summary>
        /// Draws one tile's selected-layer sprite, skipping tiles with no sprite on that layer or
        /// whose image has no texture in the palette. The destination rectangle starts at the
        /// rounded screen position and is the sprite's source size times the zoom, rounded up.
        /// </summary>
        public void DrawTile(SpriteBatch spriteBatch, Point Scroll, Tile tile, double Zoom, double Parallax, Point ScreenCenter, bool ZoomByParallax)
        {
            // With ZoomByParallax set, Zoom carries Parallax from here on, and the position below
            // multiplies by Parallax again, as does realZoom, so both factors become Zoom times
            // Parallax squared; without the flag the position uses Zoom times Parallax and the
            // size uses Zoom alone.
            if (ZoomByParallax)
                Zoom *= Parallax;
           
            SpriteClass sprite=null;
            if (tile.SelectedLayer == 1)
            {
                sprite = tile.Sprite;
               
            }
            if (tile.SelectedLayer == 2)
            {
                sprite = tile.SpriteLayer2;
               
            }

            if (sprite != null)
            {

                Textura tex = _map.PaletaSprites.Imagenes.GetTextura(sprite.NombreDeImagen);
                
                if (tex != null)
                {
                    Vector2 position;

                    // Map-space top-left of the tile from its index and stored Size plus the grid
                    // origin.
                    Vector2 virtualPosition = new Vector2(tile.Position.X * tile.Size.X + _origin.X, tile.Position.Y * tile.Size.Y + _origin.Y);
                    position = XNAMap.ConvertirCoordenadasVirtualesAReales(virtualPosition, ScreenCenter, Scroll, Zoom * Parallax);
                   
                    // Size example: a 16-pixel-wide source at a factor of 1.3 gives 20.8, drawn as
                    // 21 pixels.
                    float realZoom = (float)Zoom;
                    if (ZoomByParallax)
                        realZoom *= (float)Parallax;
                    // The Color is built from a Vector4 in the 0 to 1 range, white with the grid's
                    // opacity as alpha.
                    spriteBatch.Draw(tex.Textura2D, new Rectangle((int)Math.Round(position.X), (int)Math.Round(position.Y), (int)Math.Ceiling(sprite.SourceRect.Width * realZoom), (int)Math.Ceiling(sprite.SourceRect.Height * realZoom)), sprite.SourceRect, new Color(new Vector4(1, 1, 1, (float)Opacity)));
                }
            }


        }
    }
}
