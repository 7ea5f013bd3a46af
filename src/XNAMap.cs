/*
 * Holds one game map and runs it: its layers, elements, floor segments, flags, tile grids and
 * characters, loaded from a sectioned text file, then updated and drawn each frame. OpenMap parses
 * the file into these collections and then builds MapGrid, a zone-labelled grid that
 * BusquedaDeCaminoFactory hands to path search along with the map rectangle the grid covers.
 * Update advances elements, flag collisions, characters, the game manager and clocks in a fixed
 * order. Draw paints the background, then each layer from the highest ZOrder to the lowest with
 * its characters, tile grids, elements and particles. Scroll, Zoom and the screen centre are
 * shared state for every screen/map point conversion, hit test and interaction dispatch. The many
 * empty virtual methods are hooks a map subclass overrides to react to clicks, collisions,
 * messages, clocks and deaths.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using XnaAnimationCreator;
using System.IO;
using Microsoft.Xna.Framework.Input;

namespace XnaAnimationCreator {
    /// <summary>
    /// Layer order follows one rule: Draw paints layers and their contents in descending ZOrder, so
    /// the lowest ZOrder is painted last and ends up in front. The hit tests check ascending
    /// ZOrder, so they find the front-most thing first.
    /// </summary>
    public class XNAMap {

        public enum CapasFMB {
             Back =3,Middle=2,Front=1
        }

        /// <summary>
        /// Parser state for OpenMap. A section header line switches it, and every following key
        /// line is read according to it until the next header.
        /// </summary>
        public enum CargandoMapa {
            SinEstado, MapInfo, ListaDeImagenes, MapElements, ListaDeCapas, Pisos_Segmentos, ListaDeFlags, TileGrids
        }

        public enum ItemActivo {
            Elementos, Pisos, Duresas, Flags
        }

        /// <summary>
        /// Selects which family of hooks InterfaceInteractionAtPoint calls. UseItem is the only
        /// kind that also passes the inventory item on.
        /// </summary>
        public enum TipoDeInteraccionEnum {
            Action, Look, Talk, UseItem
        }

        public enum ModoDeFisicaEnum
        {
            Box2D, Farseer, Box2DScum, PlataformerSinMotor, Scum,TileGridCollision,PlataformerSinMotorTileGrid
        }

        private Dictionary<Character, CEnergyBar> _energyBars=new Dictionary<Character,CEnergyBar>();
        public Dictionary<Character, CEnergyBar> EnergyBars {
            get {
                return _energyBars;
            }
            set {
                _energyBars = value;
            }
        }

        /// <summary>
        /// Kept and exposed through ModoDeFisica. Nothing in this class reads it.
        /// </summary>
        private ModoDeFisicaEnum _modoDeFisica =ModoDeFisicaEnum.Scum;

        private XNAHud _hud;
        public XNAHud Hud {
            get {
                return _hud;
            }
        }

        private string _backGroundImg="";
        private Point _backGroundImgOffset = new Point(0, 0);
        /// <summary>
        /// Factors that turn the scroll into the background's draw offset in DrawBackGround. With 0
        /// the background stays at x or y 0 whatever the scroll; with 1 it shifts one pixel per
        /// scroll pixel.
        /// </summary>
        private double _backGroundImgDX;
        private double _backGroundImgDY;
        private SpriteClass _backGroundSprite;
        private bool _repeatX;
        private bool _repeatY;
        /// <summary>
        /// Replaced with the frame's GameTime at the end of each Update.
        /// </summary>
        private GameTime _lastGameTime = new GameTime();
        private double _fps;
        /// <summary>
        /// Last 100 frame-rate samples, index 0 newest. Update shifts them and averages all 100
        /// into _fps.
        /// </summary>
        private double[] _fpss = new double[100];

        private List<Marker> _markers = new List<Marker>();
        public List<Marker> Markers {
            get {
                return _markers;
            }
            set {
                _markers = value;
            }
        }

        private string _markerSpriteName = "";
        public string MarkerSpriteName {
            get {
                return _markerSpriteName;
            }
            set {
                _markerSpriteName = value;
            }
        }

        /// <summary>
        /// The sprite is looked up once, here, in the palette current at call time. Call this after
        /// the palette holding the image is loaded: OpenMap replaces or clears the palette, and
        /// that does not refresh _backGroundSprite. When the name is not found, the sprite is null
        /// and DrawBackGround draws nothing.
        /// </summary>
        public void SetBackGroundImage(String backGroundImg,Point offsetImg,double Dx, double Dy, bool repeatX, bool repeatY) {
            _backGroundImg = backGroundImg;
            _backGroundImgOffset = offsetImg;
            _backGroundImgDX = Dx;
            _backGroundImgDY = Dy;
            _backGroundSprite = m_PaletaSprites.BuscarSpritePorNombre(_backGroundImg);
            _repeatX = repeatX;
            _repeatY = repeatY;
        }

        public ModoDeFisicaEnum ModoDeFisica {
            get {
                return _modoDeFisica;
            }
            set {
                _modoDeFisica = value;
            }
        }
       
       
        public PaletaDeSpritesClass PaletaSprites {
            get {
                return m_PaletaSprites;
            }
            // Each element holds its own palette reference, so replacing the palette must be
            // pushed to every element already in MapElements. Elements added later must be given
            // it separately, as OpenMap does when it reads them.
            set {
                this.m_PaletaSprites = value;

                foreach (var item in MapElements) {
                    item.PaletaDeSprites = m_PaletaSprites;
                }
            }
        }
        private PaletaDeSpritesClass m_PaletaSprites;


        /// <summary>
        /// Stays 0 until the end of the first Update. That is how Update knows to fire OnStartMap
        /// exactly once.
        /// </summary>
        private int m_countUpdates;
        private int CountUpdates {
            get {
                return m_countUpdates;
            }
        }

        private GameManagerClass m_gameManager;
        /// <summary>
        /// When set, Update skips only the characters' own Update calls. Flag collisions, the game
        /// manager, clocks and hooks still run.
        /// </summary>
        private bool _pauseCharacters;

        public TileGridCollection TileGrids {
            get {
                return _tileGrids;
            }
            set {
                _tileGrids = value;
            }
        }
        private TileGridCollection _tileGrids=new TileGridCollection();

        /// <summary>
        /// Uses the default, case-sensitive comparer, unlike MapFlags and Capas. Char therefore
        /// needs the exact-case name.
        /// </summary>
        public Dictionary<string, Character> Characters { get; set; }

        public bool PlataformerCollision { get; set; }

        public string SpriteFolder { get; set; }

        public bool CargarPisosEnCollisiones { get; set; }

        public Point ScreenCenter {
            get {
                return XnaDisplay.ScreenCenter;
            }
        }
        /// <summary>
        /// Path-search grid indexed [x, y]. After OpenMap, 0 marks a blocked cell, and connected
        /// free cells share a label from 65 upwards, with 88 never used as a label.
        /// </summary>
        private int[,] _mapGrid;
        private string _mapGridTLFlag = "";
        private string _mapGridBRFlag = "";
        /// <summary>
        /// These default sizes only apply when PathSearchStyle is byPisos. For byTileGrid, OpenMap
        /// overwrites them with the tile grid's tile counts.
        /// </summary>
        private int _sizeXMapGrid = 100;
        private int _sizeYMapGrid = 50;

        public ScrollManagerClass ScrollManager { get; set; }

        public Game ThisGame { get; set; }

        public Piso Pisos {
            get {
                return m_Pisos;
            }
            set {
                this.m_Pisos = value;
            }
        }
        private Piso m_Pisos=new Piso();

        /// <summary>
        /// Este metodo DEBE RE-IMPLEMENTARSE  cada vez que se usa para que delvuelva el character principal
        /// </summary>
        /// <returns></returns>
        public virtual Character GetCharacterPrincipal() {
            // The base returns null. InterfaceInteractionAtPoint passes this result to every hook
            // as the acting character, so a subclass must override it for those hooks to receive a
            // character.
            return null;
        }

        public MapElement Element(string nombre) {
            // The match ignores case and the first element in list order wins. A missing name
            // throws, whereas SelectElementForName returns null for the same case.
            foreach (MapElement element in this.MapElements) {
                if (String.Compare(element.Nombre, nombre, true) == 0) {
                    return element;
                }
            }
            throw new Exception("El ELEMENTO de nombre '" + nombre + "' no existe en este mapa");
        }

        public Character Char(string nombre) {
            // ContainsKey and the indexer both use the dictionary's case-sensitive comparer.
            if (Characters.ContainsKey(nombre)) {
                return Characters[nombre];
            }
            throw new Exception("El CHARACTER de nombre '" + nombre + "' no existe en este mapa");
        }

        public MapaFlag Flag(string nombre) {
            // The lookup ignores case, because MapFlags is always built with
            // StringComparer.OrdinalIgnoreCase.
            if (MapFlags.ContainsKey(nombre)) {
                return MapFlags[nombre];
            }
            throw new Exception("El FLAG de nombre '" + nombre + "' no existe en este mapa");
        }

        public List<MapElement> MapElements { get; set; }

        public Dictionary<string, MapaFlag> MapFlags { get; set; }

        /// <summary>
        /// Devuelve el Map Element con el Id especificado
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public MapElement GetElementById(int id) {
            // Linear scan; the first element with the id wins. OpenMap relies on this to attach
            // segments to their owner element.
            foreach (MapElement element in this.MapElements) {
                if (element.Id == id) {
                    return element;
                }
            }
            return null;
        }

        /// <summary>
        /// Flags are tested in map coordinates, converted from the screen with the zoom, centre and
        /// scroll. The same holds for the character and element hit tests below.
        /// </summary>
        public MapaFlag GetFlagAtScreenPoint(Point punto) {
            Point virtualPoint = GetMapPointAtScreenPoint(punto);
            foreach (MapaFlag flag in MapFlags.Values) {
                // The radius test is strict here, while Update's collision test uses <=. With
                // Radio 20 and a distance of exactly 20, the flag is not picked by a click but
                // does collide in Update.
                if (flag.Visible && Linea.GetDistance(flag.Position, virtualPoint) < flag.Radio && flag.Visible) {
                    return flag;
                }
            }
            return null;
        }

        public Character GetCharacterAtScreenPoint(Point punto) {
            Point virtualPoint = GetMapPointAtScreenPoint(punto);

            // Ascending ZOrder means the front-most character is tested first, since Draw paints
            // lower ZOrder values last.
            var elems = Characters.Values.OrderBy(x => x.ZOrder);

            foreach (Character chr in elems) {
                if (chr.DoesPointIntersectBoundBox(virtualPoint)) {
                    return chr;
                }
            }
            return null;
        }

        public MapElement GetElementAtScreenPoint(Point punto) {
            Point virtualPoint = GetMapPointAtScreenPoint(punto);

            // Layers are walked front to back, lowest ZOrder first. An element whose Capa names no
            // entry in Capas is never tested.
            var capas = Capas.Values.OrderBy(x => x.ZOrder);


            foreach (MapCapa capa in capas) {


                // The layer name is compared with ==, so this match is case-sensitive even though
                // Capas itself ignores case.
                var elems = MapElements.OrderBy(x => x.ZOrder).Where(x=>(capa.NombreCapa==x.Capa));

                foreach (MapElement elem in elems) {
                    // Unnamed elements are skipped, so decoration with an empty Nombre cannot be
                    // clicked. Elements with a name can.
                    if (elem.Visible && elem.Nombre!="" && elem.HitTest(new Vector2(virtualPoint.X, virtualPoint.Y))) {
                        return elem;
                    }
                }
            }
            return null;
        }
        
        
        public Dictionary<string, MapCapa> Capas { get; set; }

        public bool IsZoomIn {
            get {
                // Forwards to the scroll manager, which owns the pan/zoom animation state.
                return ScrollManager.IsPanIn;
            }
        }

        public void ZoomIn(Point panPoint,double TargetZoom,double speed, bool linear) {
            ScrollManager.PanIn(panPoint, TargetZoom, speed, linear);
        }

        public void ZoomOut(double TargetZoom, double speed) {
            ScrollManager.PanOut(TargetZoom, speed);
        }

        /// <summary>
        /// The target map receives this map as sender, with the single number and string wrapped in
        /// one-element arrays.
        /// </summary>
        public void SendMessageToMap(string map, string msg,double numParam,string strParam) {
            XNAMap targetMap = XnaGeneral.GetMap(map);

            targetMap.OnMessage(this, msg, new Double[] { numParam }, new String[] { strParam });

        }

        public void SendMessageToMap(string map, string msg,Double[] numParams,String[] strParams) {
            XNAMap targetMap = XnaGeneral.GetMap(map);
            // XnaGeneral.GetMap resolves the map by name, and the call is synchronous: the
            // target's OnMessage runs before this returns.
            targetMap.OnMessage(this, msg, numParams,strParams);
        }
        public void SendMessageToMap(string map,string msg) {
            XnaGeneral.GetMap(map);
            // Delegates with 0 and an empty string as the parameters.
            this.SendMessageToMap(map,msg,0,"");
        }

        /// <summary>
        /// Radius in map units that SelectElementForPosition uses, inclusive of the boundary. The
        /// constructor, OpenMap and Clear all reset it to 10.
        /// </summary>
        public double DetectionDistance { get; set; }
        public int Height { get; set; }
        public int Width { get; set; }
        public string Nombre { get; set; }

        private Point m_scroll = new Point(0, 0);
        /// <summary>
        /// Setting the whole point also pushes it to every character, so they draw with the same
        /// offset. ScrollX and ScrollY change only the map's own copy and do not notify characters.
        /// </summary>
        public Point Scroll {
            get {
                return m_scroll;
            }
            set {
                m_scroll = value;
                if (m_scroll.X > 1000000) {
                    m_scroll = value;
                }

                foreach (Character chr in Characters.Values) {
                    chr.Scroll = value;
                }
            }
        }

        public int ScrollX {
            get {
                return m_scroll.X;
            }
            set {
                // m_scroll is a field, so its X can be assigned in place here. Characters are not
                // updated by this setter.
                m_scroll.X = value;
                if (m_scroll.X > 1000000) {
                    m_scroll.X = value;
                }

            }
        }
        public int ScrollY {
            get {
                return m_scroll.Y;
            }
            set {
                m_scroll.Y = value;

            }
        }

        private double m_zoom = 1.0;
        /// <summary>
        /// Pushes the zoom to every character as a float. The null check is needed because the
        /// constructor sets Zoom before it creates the Characters dictionary.
        /// </summary>
        public double Zoom {
            get {
                return m_zoom;
            }
            set {
                m_zoom = value;
                if (Characters != null) {
                    foreach (Character chr in Characters.Values) {
                        chr.Zoom = (float)m_zoom;
                    }
                }
            }
        }
        public GameManagerClass GameManager {
            get {
                return m_gameManager;
            }
            // Sets the manager's back-reference to this map, then hands every existing character
            // to it. Characters added before the manager are therefore still registered once the
            // manager arrives.
            set {
                this.m_gameManager = value;
                this.m_gameManager.Mapa = this;
                if (Characters != null) {
                    foreach (Character chr in Characters.Values) {
                        chr.GameManager = value;
                        this.GameManager.AddCharacter(chr);
                    }
                }
            }
        }

        public TextToDrawCollection Texts { get; set; }

        /// <summary>
        /// The name identifies the text for RemoveText and ExistText. totalSeconds and the optional
        /// expiry delegate are kept by TextToDraw.
        /// </summary>
        public void DrawText(string name, string text, double x, double y, double totalSeconds, Color color) {
            Texts.Add(new TextToDraw(name, text, new Vector2((float)x, (float)y), totalSeconds, color));
        }

        public void DrawText(string name,string text,double x, double y, double totalSeconds, Microsoft.Xna.Framework.Color color,String fontName) {
            TextToDraw ttd=new TextToDraw(name, text, new Vector2((float)x, (float)y), totalSeconds, color);
            ttd.FontName = fontName;
            Texts.Add(ttd);
        }

        public void DrawText(string name,List<string> text, double x, double y, double totalSeconds, Microsoft.Xna.Framework.Color color, String fontName,TextToDraw.DeletingDelegate onTimeExpired) {
            TextToDraw ttd = new TextToDraw(name, text, new Vector2((float)x, (float)y), totalSeconds, color,onTimeExpired);
            ttd.FontName = fontName;
            Texts.Add(ttd);
        }

        public void RemoveText(string name) {
            Texts.Remove(name);
        }

        public bool ExistText(string name) {
            return Texts.Exist(name);
        }

        /// <summary>
        /// Maps a map point to the screen as C - (C + S - P) * Z per axis, so the map point C + S
        /// always lands on the screen centre. With C (400,300), S (100,0), Z 2 and P (600,300): x =
        /// 400 - (400+100-600)*2 = 600 and y = 300. Any exception inside the conversion yields
        /// (0,0).
        /// </summary>
        public static Vector2 ConvertirCoordenadasVirtualesAReales(Vector2 Position,Point ScreenCenter,Point Scroll,double Zoom) {
            try {
                return new Vector2(Convert.ToSingle(ScreenCenter.X - (ScreenCenter.X + Scroll.X - Position.X) * Zoom), Convert.ToSingle(ScreenCenter.Y - (ScreenCenter.Y + Scroll.Y - Position.Y) * Zoom));
            } catch (Exception err) {
            }
            return new Vector2(0,0);
        }

        /// <summary>
        /// Same formula as the Vector2 overload, taking integer map coordinates.
        /// </summary>
        public static Vector2 ConvertirCoordenadasVirtualesAReales(Point Position, Point ScreenCenter, Point Scroll, double Zoom) {
            try {
                return new Vector2(Convert.ToSingle(ScreenCenter.X - (ScreenCenter.X + Scroll.X - Position.X) * Zoom), Convert.ToSingle(ScreenCenter.Y - (ScreenCenter.Y + Scroll.Y - Position.Y) * Zoom));
            } catch (Exception err) {
            }
            return new Vector2(0, 0);
        } 

        /// <summary>
        /// Inverse of the conversion above: P = (R - C) / Z + S + C. Screen x 600 with C 400, Z 2
        /// and S 100 gives 200/2 + 100 + 400 = 600, matching the forward example. Convert.ToInt32
        /// rounds halves to even, and a zoom of 0 makes it throw.
        /// </summary>
        public static Point ConvertirCoordenadasRealesAVirtuales(Point Real, Point ScreenCenter, Point Scroll, double Zoom) {
            return new Point(Convert.ToInt32((Real.X - ScreenCenter.X)/Zoom + Scroll.X + ScreenCenter.X), Convert.ToInt32((Real.Y - ScreenCenter.Y)/Zoom + Scroll.Y + ScreenCenter.Y));
        }

        public Point GetMapPointAtScreenPoint(Point punto) {
            // Uses the display's screen centre with this map's current Scroll and Zoom. Every hit
            // test goes through here.
            return ConvertirCoordenadasRealesAVirtuales(punto, XnaDisplay.ScreenCenter, Scroll, Zoom);
        }

        public Point GetScreenPointAtMapPoint(Point punto) {
            Vector2 point = ConvertirCoordenadasVirtualesAReales(new Vector2(punto.X, punto.Y), XnaDisplay.ScreenCenter, Scroll, Zoom);
            // The result is truncated toward zero by the casts, while the opposite conversion
            // rounds, so a round trip can be off by one pixel.
            return new Point((int)point.X, (int)point.Y);
        }


        public void CargarDialogo(string dialogo) {
            MirrorDustInventario.CargarDialogo(dialogo);

        }

        /// <summary>
        /// The game must be a Game1, because the texture list takes that type; any other Game
        /// subclass makes the cast throw. The HUD is created last and receives this map.
        /// </summary>
        public XNAMap(Game game, String spriteFolder) {
            this.CargarPisosEnCollisiones = false;
            this.MapFlags = new Dictionary<string, MapaFlag>(StringComparer.OrdinalIgnoreCase);
            this.Capas = new Dictionary<string, MapCapa>(StringComparer.OrdinalIgnoreCase);
            this.MapElements = new List<MapElement>();
            this.DetectionDistance = 10;
            this.Zoom = 1;
            this.ThisGame = game;
            this.SpriteFolder = spriteFolder;
            this.m_PaletaSprites = new PaletaDeSpritesClass();
            m_PaletaSprites.Imagenes = new ListaDeTexturas((Game1)game, spriteFolder);
            this.Characters = new Dictionary<string, Character>();
            this.m_scroll = new Point(0, 0);
            this.Nombre = "";
            this.Height = 5000;
            this.Width = 5000;
            this.PlataformerCollision = true;
            // Created with this map as its owner. SetLimits, ZoomIn, ZoomOut and IsZoomIn all go
            // through it.
            ScrollManager = new ScrollManagerClass(this, null, 1);
            Texts = new TextToDrawCollection();

            _hud=new XNAHud(this);



        }

        /// <summary>
        /// Both names must exist in MapFlags, ignoring case, or the indexer throws. Nothing happens
        /// when there is no scroll manager.
        /// </summary>
        public void SetLimits(String flagTopLeft, String flagBottomRight) {
            if (ScrollManager != null) {
                this.ScrollManager.SetLimits(this.MapFlags[flagTopLeft].Position, this.MapFlags[flagBottomRight].Position);
            }
        }

        /// <summary>
        /// Called by Update on every frame in which a character is within a flag's radius, not only
        /// when it first enters.
        /// </summary>
        public virtual void FlagCollision(MapaFlag flag, Character chr) {
        }

        public virtual void FlagCollision(MapaFlag flag,HitPoint hit, Character chr) {
        }

        /// <summary>
        /// The flag and element hooks below are called by InterfaceInteractionAtPoint with the main
        /// character as chr and a time of 1.
        /// </summary>
        public virtual void FlagOnTalk(MapaFlag flag, Character chr, int time) {
        }
        
        
        public virtual void FlagOnAction(MapaFlag flag, Character chr, int time) {
        }
        
        public virtual void FlagOnUseItem(MapaFlag flag, Character chr,InventoryItem item, int time) {
        }
        
        
        public virtual void FlagOnLook(MapaFlag flag, Character chr, int time) {
        }

        public virtual void ElementOnTalk(MapElement ele, Character chr, int time) {
        }

        public virtual void ElementOnAction(MapElement ele, Character chr, int time) {
        }

        public virtual void ElementOnLook(MapElement ele, Character chr, int time) {
        }

        public virtual void ElementOnUseItem(MapElement ele, Character chr, InventoryItem item, int time) {
        }

        /// <summary>
        /// In the character hooks, me is the character that was clicked, and chr is the
        /// GetCharacterPrincipal result.
        /// </summary>
        public virtual void CharacterOnTalk(Character me, Character chr, int time) {
        }
        public virtual void CharacterOnAction(Character me, Character chr, int time) {
        }
        public virtual void CharacterOnUseItem(Character me, Character chr, InventoryItem item, int time) {
        }
        public virtual void CharacterOnLook(Character me, Character chr, int time) {
        }

        public double GetDistance(Point p1, Point p2) {
            return Linea.GetDistance(p1, p2);
        }

        /// <summary>
        /// Tests in fixed priority: characters, then flags, then elements. Only the first kind
        /// found under the point gets its hook called, so a character standing on a flag hides the
        /// flag from clicks. Nothing happens when nothing is hit.
        /// </summary>
        public void InterfaceInteractionAtPoint(Point point, TipoDeInteraccionEnum tipoInteraccion, InventoryItem item) {
            Character chr = this.GetCharacterAtScreenPoint(point);
            if (chr != null) {
                switch (tipoInteraccion) {
                    case TipoDeInteraccionEnum.Action:
                        this.CharacterOnAction(chr, this.GetCharacterPrincipal(), 1);
                        break;
                    case TipoDeInteraccionEnum.Look:
                        this.CharacterOnLook(chr, this.GetCharacterPrincipal(), 1);
                        break;
                    case TipoDeInteraccionEnum.Talk:
                        this.CharacterOnTalk(chr, this.GetCharacterPrincipal(), 1);
                        break;
                    case TipoDeInteraccionEnum.UseItem:
                        this.CharacterOnUseItem(chr, this.GetCharacterPrincipal(), item, 1);
                        break;
                    default:
                        break;
                }
                return;
            }
            MapaFlag flag = this.GetFlagAtScreenPoint(point);
            if (flag != null) {
                switch (tipoInteraccion) {
                    case TipoDeInteraccionEnum.Action:
                        this.FlagOnAction(flag, this.GetCharacterPrincipal(), 1);
                        break;
                    case TipoDeInteraccionEnum.Look:
                        this.FlagOnLook(flag, this.GetCharacterPrincipal(), 1);
                        break;
                    case TipoDeInteraccionEnum.Talk:
                        this.FlagOnTalk(flag, this.GetCharacterPrincipal(), 1);
                        break;
                    case TipoDeInteraccionEnum.UseItem:
                        this.FlagOnUseItem(flag, this.GetCharacterPrincipal(), item, 1);
                        break;
                    default:
                        break;
                }
                return;
            }
            MapElement elem = this.GetElementAtScreenPoint(point);
            if (elem != null) {
                switch (tipoInteraccion) {
                    case TipoDeInteraccionEnum.Action:
                        this.ElementOnAction(elem, this.GetCharacterPrincipal(), 1);
                        break;
                    case TipoDeInteraccionEnum.Look:
                        this.ElementOnLook(elem, this.GetCharacterPrincipal(), 1);
                        break;
                    case TipoDeInteraccionEnum.Talk:
                        this.ElementOnTalk(elem, this.GetCharacterPrincipal(), 1);
                        break;
                    case TipoDeInteraccionEnum.UseItem:
                        this.ElementOnUseItem(elem, this.GetCharacterPrincipal(), item, 1);
                        break;
                    default:
                        break;
                }
                return;
            }
        }
        
        

        /// <summary>
        /// position is in map coordinates. The first element in list order wins, not the nearest.
        /// It must be on exactly the named layer (case-sensitive) and within DetectionDistance, so
        /// with the default 10 an element 10 units away still qualifies.
        /// </summary>
        public MapElement SelectElementForPosition(Point position, String NombreCapaSeleccionada) {
            MapElement selectedElement = null;
            foreach (MapElement element in this.MapElements) {
                if (element.Capa == NombreCapaSeleccionada && (DetectionDistance >= Linea.GetDistance(position, element.Position))) {
                    selectedElement = element;
                    break;
                }
            }
            return selectedElement;
        }


        public String SaveMap(String FileName) {
            return "";
        }

        public String OpenMap(String FileName) {
            // Backslashes become the platform's separator, so paths written with Windows
            // separators also open elsewhere.
            FileName = FileName.Replace('\\', Path.DirectorySeparatorChar);

            if (!File.Exists(FileName)) {
                throw new Exception("El mapa " + FileName + " no existe");
            }
            // Clear empties elements, flags, map segments and tile grids and clears the palette.
            // Characters, layers and markers are left alone; layers are cleared a few lines below.
            this.Clear();
            this.m_scroll = new Point(0, 0);
            this.DetectionDistance = 10;
            this.Zoom = 1;
            this.Nombre = "";
            this.Height = 5000;
            this.Width = 5000;

            Imagen imagen = new Imagen();

            // This reads through the PaletaSprites property; only when it is null is a new palette
            // set through the setter.
            if (PaletaSprites == null) {
                PaletaSprites = new PaletaDeSpritesClass();
            }
            else { 
                PaletaSprites.Clear(); 
            }

            // Placeholders so each variable is assigned before the loop. Every section header
            // replaces them with fresh objects.
            MapElement elem = new  MapElement(this);
            Piso.Segmento seg = new Piso.Segmento();
            MapCapa capa = new MapCapa();
            MapaFlag flag = new MapaFlag();



            // These dictionaries already exist from the constructor, so they are only cleared and
            // keep its ignore-case comparer, the same one used here if they were null.
            if (Capas != null) { Capas.Clear(); }
            else { Capas = new Dictionary<String, MapCapa>(StringComparer.OrdinalIgnoreCase); }

            if (MapFlags != null) { MapFlags.Clear(); }
            else { MapFlags = new Dictionary<String, MapaFlag>(StringComparer.OrdinalIgnoreCase); }

            using TextReader tr = new StreamReader(FileName);
            // The first line of the file is read and discarded before parsing starts.
            tr.ReadLine();
            var sp=new Char[]{'='};
            CargandoMapa cargandose = CargandoMapa.SinEstado;
            // -1 means segments belong to the map itself. Any other value is the id of the element
            // that owns the segments that follow.
            Int32 elemLoadingID =-1 ;

            

            String line;
            String[] items;

            TileGrid tmpTileGrid;

            while ((line = tr.ReadLine()) != null) {
                // The whole line is uppercased before splitting on '=', so keys and values alike
                // arrive uppercased. Names stored from the file, such as Nombre, layer names and
                // flag names, are therefore uppercase. A key line with no '=' has no items[1] and
                // throws when its value is read.
                items = line.ToUpper().Split(sp);

                // A header line only switches state. It then falls through to the state switch
                // below, where it matches no key and changes nothing.
                switch (items[0]) {
                    case "#MAP_INFO":
                        cargandose = CargandoMapa.MapInfo;
                        break;
                    case "#LISTA_DE_IMAGENES":
                        cargandose = CargandoMapa.ListaDeImagenes;
                        imagen = new Imagen();
                        break;
                    case "#LISTA_DE_CAPAS":
                        cargandose = CargandoMapa.ListaDeCapas;
                        capa = new MapCapa();
                        break;
                    case "#LISTA_DE_FLAGS":
                        cargandose = CargandoMapa.ListaDeFlags;
                        flag = new MapaFlag();
                        break;
                    case "#MAPELEMENTS":
                        cargandose = CargandoMapa.MapElements;
                        elem = new MapElement(this);
                        break;
                    case "#PISOS.SEGMENTOS":
                        cargandose = CargandoMapa.Pisos_Segmentos;
                        seg = new Piso.Segmento();
                        break;
                    case "#TILEGRIDS":
                        cargandose = CargandoMapa.TileGrids;
                        break;
                }


                switch (cargandose) {
                    case CargandoMapa.MapInfo:

                        switch (items[0]) {
                            case "NOMBRE":
                                this.Nombre = items[1].Trim();
                                break;
                            case "HEIGHT":
                                // int.Parse and double.Parse use the current culture, so a zoom
                                // such as 1.5 parses only where '.' is the decimal separator.
                                this.Height = int.Parse(items[1]);
                                break;
                            case "WIDTH":
                                this.Width = int.Parse(items[1]);
                                break;
                            case "SCROLLX":
                                this.ScrollX = int.Parse(items[1]);
                                break;
                            case "SCROLLY":
                                this.ScrollY = int.Parse(items[1]);
                                break;
                            case "ZOOM":
                                this.Zoom = double.Parse(items[1]);
                                break;
                            case "PALETADESPRITESFILENAME":
                                // This assigns the field directly, so elements already loaded keep
                                // the previous palette. Only elements read afterwards receive this
                                // one, so this key has to come before the #MAPELEMENTS section.
                                m_PaletaSprites = XnaGeneral.AbrirObtenerPaleta(items[1], SpriteFolder);
                                break;
                            case "MAPGRIDTLFLAG":
                                MapGridTLFlag = items[1].Trim();
                                break;
                            case "MAPGRIDBRFLAG":
                                MapGridBRFlag = items[1].Trim();
                                break;
                            case "SIZEXMAPGRID":
                                SizeXMapGrid = Convert.ToInt32(items[1].Trim());
                                break;
                            case "SIZEYMAPGRID":
                                SizeYMapGrid = Convert.ToInt32(items[1].Trim());
                                break;
                            case "PATHSEARCHSTYLE":
                                // Any value other than BYPISOS selects tile-grid path search.
                                if (items[1].Trim() == "BYPISOS") {
                                    this.PathSearchStyle = PathSearchStyleEnum.byPisos;
                                } else {
                                    this.PathSearchStyle = PathSearchStyleEnum.byTileGrid;
                                }
                                break;
                            case "PATHSEARCHTILEGRIDNAME":
                                PathSearchTileGridName = items[1].Trim();
                                break;
                            case "CARGARPISOSENCOLLISIONES":
                                CargarPisosEnCollisiones = bool.Parse(items[1]);
                                break;
                            case "<SCRIPT>":
                                ScriptInfoClass scInfo = new ScriptInfoClass();
                                // The script block is read off the same reader here, so its lines
                                // never reach the map parser. The parsed info is not stored.
                                scInfo.ReadInfoFromFile(tr);
                                break;
                        }

                        break;
                    case CargandoMapa.ListaDeCapas:
                        switch (items[0]) {
                            case "NOMBRECAPA":
                                capa.NombreCapa = items[1].Trim();
                                break;
                            case "CAPATENUE":
                                capa.CapaTenue = bool.Parse(items[1]);
                                break;
                            case "CAPAVISIBLE":
                                capa.CapaVisible = bool.Parse(items[1]);
                                break;
                            case "ZOOMBYSPEED":
                                capa.ZoomBySpeed = bool.Parse(items[1]);
                                break;
                            case "SPEED":
                                capa.Speed = double.Parse(items[1]);
                                break;
                            case "ZORDER":
                                capa.ZOrder = double.Parse(items[1]);
                                break;
                            // ADD stores the layer built from the keys seen since the last ADD and
                            // starts a new one. A repeated layer name makes Dictionary.Add throw.
                            case "ADD":

                                Capas.Add(capa.NombreCapa, capa);
                                capa = new MapCapa();
                                break;
                        }
                        break;
                    case CargandoMapa.ListaDeFlags:
                        if (items[0] == "FLAGNAME") {
                            flag = new MapaFlag();
                            flag.FlagName = items[1].Trim();
                            // The flag reads its remaining fields straight from the reader. A name
                            // already present, ignoring case, makes Add throw.
                            flag.ReadInfoFromFile(tr);
                            MapFlags.Add(flag.FlagName, flag);
                        }
                        break;
                    case CargandoMapa.MapElements:
                        // Either key starts an element. The sprite name is the raw uppercased
                        // value, untrimmed, and the element then reads the rest of its own fields
                        // from the reader.
                        if (items[0] == "NOMBRESPRITE" || items[0]=="NOMBREIMAGEN") {
                            elem = new MapElement(this);
                            elem.PaletaDeSprites = m_PaletaSprites;
                            elem.NombreSprite = items[1];
                            elem.ReadInfoFromFile(tr);
                            
                            this.MapElements.Add(elem);
                        }
                        break;
                    case CargandoMapa.Pisos_Segmentos:
                        switch (items[0]) {
                            case "P1X":
                                // Point is a struct, so each coordinate key rebuilds the point and
                                // keeps the other coordinate from the previous value.
                                seg.P1 = new Point(int.Parse(items[1]), seg.P1.Y);
                                break;
                            case "P1Y":
                                seg.P1 = new Point(seg.P1.X, int.Parse(items[1]));
                                break;
                            case "P2X":
                                seg.P2 = new Point(int.Parse(items[1]), seg.P2.Y);
                                break;
                            case "P2Y":
                                seg.P2 = new Point(seg.P2.X, int.Parse(items[1]));
                                break;
                            case "FLAGHORIZONTAL":
                                // Any integer is accepted by these casts, including ones with no
                                // matching enum member.
                                seg.FlagHorizontal = (Piso.TraspasableHorizontalmente)int.Parse(items[1]);
                                break;
                            case "FLAGVERTICAL":
                                seg.FlagVertical = (Piso.TraspasableVerticalmente)int.Parse(items[1]);
                                break;
                            case "LINKEADOALANTERIOR":
                                seg.LinkeadoAlAnterior =bool.Parse(items[1]);
                                break;
                            case "OWNERID":
                                // The owner id is not reset after ADD. Every later segment goes to
                                // the same element until another OWNERID line appears.
                                elemLoadingID = int.Parse(items[1]);
                                break;
                            case "NAME":
                                seg.Name = items[1];
                                break;
                            case "ISPATH":
                                seg.IsPath = bool.Parse(items[1]);
                                break;
                            case "ENABLED":
                                seg.Enabled = bool.Parse(items[1]);
                                break;
                            case "ADD":
                                // For an owned segment, the element with that id must already be
                                // loaded, or GetElementById returns null and the .Pisos access
                                // throws. A new Segmento is started after either branch.
                                if (elemLoadingID == -1) {
                                    //lo agrega al mapa
                                    Pisos.Segmentos.Add(seg);
                                }
                                else {
                                    //lo agrega al elemento
                                    this.GetElementById(elemLoadingID).Pisos.Segmentos.Add(seg);
                                }
                                seg = new Piso.Segmento();
                                break;
                        }
                        break;
                    case CargandoMapa.TileGrids:
                        // The whole line is searched for the tag, so surrounding text on the line
                        // does not matter. The tile grid then reads its own block from the reader.
                        if (line.ToUpper().Contains("<TILEGRID>")) {
                            tmpTileGrid = new TileGrid(this);
                            tmpTileGrid.ReadInfoFromFile((StreamReader)tr);
                            TileGrids.Add(tmpTileGrid);
                        }
                        break;
                }

            }
            tr.Close();

            // byTileGrid needs PathSearchTileGridName to name a grid that was loaded. The grid
            // sizes are then taken from that tile grid, overriding any SIZEXMAPGRID or
            // SIZEYMAPGRID read from the file.
            if (PathSearchStyle == PathSearchStyleEnum.byPisos) {
                _mapGrid = this.GetMapMatrix(this.GetBoundingBoxOfPisos(), this._sizeXMapGrid, this._sizeYMapGrid);
            } else {
                TileGrid tileGrid = _tileGrids[PathSearchTileGridName];
                _sizeXMapGrid = tileGrid.CantTilesX;
                _sizeYMapGrid = tileGrid.CantTilesY;
                _mapGrid = GetMapMatrix(tileGrid);
            }
            
            // Runs after every segment is in place, so PisosQueColisionanConBoundBox sees their
            // current boxes.
            ActualizarBoundBoxPisos();
            return "";
        }

        public void ActualizarBoundBoxPisos() {
            // Only the map's own segments are refreshed here; segments held by elements are not
            // touched.
            foreach (Piso.Segmento seg in Pisos.Segmentos) {
                seg.ActualizarBoundBoxAndLineInfo();
            }
        }

        /// <summary>
        /// Se instancia un personaje de una clase que hay que definir en el motor mismo, ya que no se puede definir una clase de personaje generica entonces tenemos que ser especifico
        /// </summary>
        /// <param name="Clase"></param>
        /// <param name="Nombre"></param>
        /// <returns></returns>
        public virtual Character CrearCharacter(string Clase,string Nombre) {
            return null;
        }

        /// <summary>
        /// Se instancia un personaje de una clase que hay que definir en el motor mismo, ya que no se puede definir una clase de personaje generica entonces tenemos que ser especifico
        /// </summary>
        /// <param name="Clase"></param>
        /// <returns></returns>
        public virtual Character CrearCharacter(string Clase) {
            return null;
        }

        /// <summary>
        /// Se instancia un personaje de una clase que hay que definir en el motor mismo, ya que no se puede definir una clase de personaje generica entonces tenemos que ser especifico
        /// </summary>
        /// <param name="Clase"></param>
        /// <param name="Nombre"></param>
        /// <param name="parentCharacter"></param>
        /// <returns></returns>
        public virtual Character CrearCharacter(string Clase,string Nombre,Character parentCharacter) {
            return null;
        }
        public virtual Character CrearCharacter(string Clase,Character parentCharacter) {
            return null;
        }
        
        public virtual void AgregarCharacter(Character chr) {
            // Adding a second character with the same Nombre makes Dictionary.Add throw. The death
            // subscription is what lets a dead character remove itself from the map.
            this.Characters.Add(chr.Nombre, chr);
            chr.MeDieEvent+=new Character.CharacterDieDelegate(MurioCharacter);
            
            if (this.GameManager != null) {
                this.GameManager.AddCharacter(chr);
            }
        }
       
        /// <summary>
        /// Removes by name only if present, so a character already removed by SomeoneDie causes no
        /// error.
        /// </summary>
        private void MurioCharacter(Character chr) {
            if (this.Characters.ContainsKey(chr.Nombre)) {
                this.Characters.Remove(chr.Nombre);
            }
        }

        public void DrawBackGround(SpriteBatch spriteBatch) {
            if (_backGroundSprite != null) {
                Textura texturaDelSprite = this.m_PaletaSprites.Imagenes.GetTextura(_backGroundSprite.NombreDeImagen);
                if (texturaDelSprite != null) {
                    // Offset is (scroll - image offset) times the factor per axis. Scroll.X 1300,
                    // offset 100 and factor 0.5 give x = 600.
                    double x = (m_scroll.X-_backGroundImgOffset.X)* _backGroundImgDX ;
                    double y = (m_scroll.Y-_backGroundImgOffset.Y)* _backGroundImgDY;
                    
                    if (_repeatX) {
                        // With repeat on, x is folded into one image width: 600 % 512 = 88. Since
                        // C# % keeps the sign, a negative x stays negative.
                        x  %=_backGroundSprite.SourceRect.Width;
                    }
                    
                    // Color from a Vector3 clamps components to 0..1, so 255 gives plain white,
                    // drawing the image untinted.
                    spriteBatch.Draw(texturaDelSprite.Textura2D, new Vector2((float)x, (float)y), _backGroundSprite.SourceRect, new Color(new Vector3(255, 255, 255)));
                    // With x = 88 and width 512, this covers the gap on the left with a copy at
                    // -424.
                    if (_repeatX && x>0) {
                        spriteBatch.Draw(texturaDelSprite.Textura2D, new Vector2((float)x - _backGroundSprite.SourceRect.Width, (float)y), _backGroundSprite.SourceRect, new Color(new Vector3(255, 255, 255)));
                    }
                    // A right-hand copy at x + width is drawn while the first copy ends before the
                    // screen edge. That is 600 in the example.
                    if ((_repeatX && x+ _backGroundSprite.SourceRect.Width<XnaDisplay.ScreenWidth)) {
                        spriteBatch.Draw(texturaDelSprite.Textura2D, new Vector2((float)x + _backGroundSprite.SourceRect.Width, (float)y), _backGroundSprite.SourceRect, new Color(new Vector3(255, 255, 255)));
                    }
                }
            }

        }

        public delegate void MapDrawDelegate(SpriteBatch spriteBatch);
        /// <summary>
        /// Hook run first in Draw, before the background.
        /// </summary>
        public virtual void BeforeDrawMap(SpriteBatch spriteBatch) {

        }

        /// <summary>
        /// The batch must already be begun by the caller: this method ends and restarts it around
        /// particles and additive elements, and leaves it begun with Deferred and NonPremultiplied.
        /// Lower ZOrder layers are painted later and so appear in front.
        /// </summary>
        public void Draw(SpriteBatch spriteBatch) {
            BeforeDrawMap(spriteBatch);
            DrawBackGround(spriteBatch);
            double ultParallax=1;
            var capitas = this.Capas.Values.OrderByDescending(c=>c.ZOrder);
            // Upper bound of the ZOrder band for the first layer's characters. Each later layer's
            // band runs up to the previous layer's ZOrder.
            double ultZOrder = 2;
            foreach (MapCapa mapCapa in capitas) {
                // With layers at 3, 2 and 1: the layer at 3 gets no characters, since none has a
                // ZOrder both at most 2 and at least 3. The layer at 2 gets those from 2 to 3, and
                // the layer at 1 those from 1 to 2. Grabbed characters are skipped.
                var someCharacters = 
                    from chr in Characters.Values where chr.ZOrder<=ultZOrder && chr.ZOrder>=mapCapa.ZOrder select chr;
                var SomeCharactersOrdered=someCharacters.OrderByDescending(chr=>chr.ZOrder);
                foreach (Character chosenCharacter in SomeCharactersOrdered) {
                    if (!chosenCharacter.Grabbed) {
                        chosenCharacter.Draw(spriteBatch);
                    }
                }
                // The layer's Speed is the parallax factor passed to its tile grids and elements.
                ultParallax = mapCapa.Speed;
                var someTileGrids =
                    from tGrid in TileGrids.Cast<TileGrid>() where tGrid.NombreDeCapa==mapCapa.NombreCapa select tGrid;
                var SomeTileGridsOrdered = someTileGrids.OrderByDescending(t=>t.ZOrder);

                foreach (TileGrid tGrid in SomeTileGridsOrdered) {
                    tGrid.DrawTileGrid(spriteBatch, Scroll, Zoom, ultParallax, ScreenCenter, mapCapa.ZoomBySpeed);
                }
                
                
                var someElems =
                    from aElem in MapElements where aElem.Capa == mapCapa.NombreCapa select aElem;
                var SomeElemsOrdered = someElems.OrderByDescending(z => z.ZOrder);

                foreach (MapElement elem in SomeElemsOrdered) {
                    if (elem.Visible) {
                        DrawMapElementBitmap(spriteBatch, Scroll, elem, Zoom, ultParallax, ScreenCenter, mapCapa.ZoomBySpeed);
                    }
                }
                // The batch is ended so Particles.Draw runs outside it, for the band between this
                // layer and the previous one. The batch is then restarted for the next layer.
                spriteBatch.End();
                Particles.Draw(Scroll, Zoom, mapCapa.ZOrder, ultZOrder);
                spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);
                ultZOrder = mapCapa.ZOrder;
            }

            // Characters below the last layer's ZOrder are drawn after every layer, so they appear
            // in front of all layers.
            var someChr =
                from chr in Characters.Values where chr.ZOrder < ultZOrder select chr;
            var SomeCHROrdered = someChr.OrderByDescending(chr => chr.ZOrder);
            foreach (Character character in SomeCHROrdered) {
                if (!character.Grabbed) {
                    character.Draw(spriteBatch);
                }
            }

            //particulas
            if(ultZOrder>0){
            
            
            spriteBatch.End();
            Particles.Draw(Scroll, Zoom, 0, ultZOrder);
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);
            }



            // Texts, energy bars, markers and the HUD come after all layers, so they overlay the
            // map.
            Texts.Draw(spriteBatch);

            

            foreach (CEnergyBar energyBar in _energyBars.Values) {
                energyBar.Draw(spriteBatch);
            }
            {
                // Markers are drawn only when a marker sprite name is set and found in the
                // palette. Each is drawn at its point shifted by (-40, -55) in map units before
                // conversion.
                if (this.MarkerSpriteName != ""&&PaletaSprites.Sprites.ContainsKey(MarkerSpriteName)) {
                    var spr=PaletaSprites.Sprites[MarkerSpriteName];
                    foreach (Marker marker in Markers) {
                        spr.Draw(spriteBatch, ConvertirCoordenadasVirtualesAReales(new Point(marker.Punto.X - 40, marker.Punto.Y - 55), ScreenCenter, Scroll, Zoom), false, Color.White);
                    }
                }
            }

            _hud.Draw(spriteBatch);
        }

        /// <summary>
        /// Zoom and Parallax are local copies. With ZoomByParallax the parallax is applied twice:
        /// Zoom 1 and Parallax 0.5 give position factor 0.25 and scale 0.25. Without it, the
        /// position uses 0.5 while the scale stays 1.
        /// </summary>
        public void DrawMapElementBitmap(SpriteBatch spriteBatch, Point Scroll, MapElement element, double Zoom, double Parallax,Point ScreenCenter,bool ZoomByParallax) {
            if (ZoomByParallax) {
                Zoom *= Parallax;
            }
            SpriteClass spriteaDibujar=null;
            if (element.TipoDeContenido==MapElement.TipoDeContenidoEnum.Sprite) {
                spriteaDibujar = element.Sprite;
            }
            else if (element.TipoDeContenido == MapElement.TipoDeContenidoEnum.AnimacionSprite) {
                    // The frame is restored from the element before it is read and advanced, so
                    // several elements can share one animation object and each keep its own frame.
                    element.SpriteAnimation.CurrentFrame = element.AnimFrame;
                    spriteaDibujar = element.SpriteAnimation.GetCurrentFrameSprite();
                    if (element.PlayAnim) {
                        element.SpriteAnimation.Loop = !element.StopAnimInTheLastFrame;
                        if (!element.SpriteAnimation.GotoNext(element.AnimSpeed)) {
                            if (element.StopAnimInTheLastFrame) {
                                element.PlayAnim = false;
                            }
                        }
                        if (!element.AnimVisibleWhenStop && !element.PlayAnim) {
                            element.Visible = false;
                        }
                        element.AnimFrame = element.SpriteAnimation.CurrentFrame;
                    }
                }
            // Content types other than Sprite and AnimacionSprite leave the sprite null, so
            // nothing is drawn for them.
            if (spriteaDibujar != null) {
                var texture = m_PaletaSprites.Imagenes.GetTextura(spriteaDibujar.NombreDeImagen);
                if (texture != null) {
                    // Additive elements end the caller's batch and draw in one of their own. The
                    // batch is then restarted in NonPremultiplied, which is why Draw's caller must
                    // use that mode.
                    if (element.DrawInAdditive) {
                        spriteBatch.End();
                        spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.Additive);
                    }
                    var screenDraw = XNAMap.ConvertirCoordenadasVirtualesAReales(element.Position, ScreenCenter, Scroll, Zoom * Parallax);
                    float scale = (float)Zoom;

                    SpriteEffects flip = SpriteEffects.None;
                    if (element.FlipHorizontal) {
                        flip = SpriteEffects.FlipHorizontally;
                    }
                    if (ZoomByParallax) {
                        scale *= (float)Parallax;
                    }

                    // Color from a Vector4 clamps to 0..1, so the 255s give white and Opacity
                    // becomes the alpha. The angle is converted from degrees to radians. Under
                    // Deferred mode, draw order rather than this depth decides overlap.
                    spriteBatch.Draw(texture.Textura2D,
                                new Vector2(screenDraw.X, screenDraw.Y),
                                spriteaDibujar.SourceRect,
                                new Color(new Vector4(255, 255, 255, (float)element.Opacity)),
                                (float)(element.AngleGrad * Math.PI / 180),
                                new Vector2(0, 0),
                                new Vector2((float)element.ScaleX * scale, (float)element.ScaleY * scale),
                                flip,
                                (float)(element.ZOrder)// El orden de pintado despues de z
                        
                        );
                    if (element.DrawInAdditive) {
                        spriteBatch.End();
                        spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);
                    }
                }
            }
        }

        public virtual void OnDialogCommand(String dialogFrom, String cmd) {
        }

        public bool GotoFlag(String flagName) {
            if (MapFlags.ContainsKey(flagName)) {
                var flag = MapFlags[flagName];
                // Scroll becomes the flag position minus the screen centre, which puts the flag on
                // the screen centre at any zoom. Flag (1000,700) with centre (400,300) gives
                // Scroll (600,400), and converting the flag gives 400 - (400+600-1000)*Z = 400.
                this.Scroll = new Point(flag.Position.X-this.ScreenCenter.X,flag.Position.Y-this.ScreenCenter.Y);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Scans the map's own segments for the nearest one below Start (a larger Y) and the
        /// nearest above (a smaller Y) on the vertical through Start.X. A segment passing exactly
        /// through Start is neither. When nothing is found, the Y outputs keep their sentinel
        /// values and the segments stay null.
        /// </summary>
        public void FindBottomAndTopLevel(Point Start, out int BottomY, out Piso.Segmento BottomSeg, out bool FoundBottom, out int TopY, out Piso.Segmento TopSeg, out bool FoundTop) {

            BottomY = 99999999;
            TopY = -999999999;
            TopSeg = null;
            BottomSeg = null;
            FoundBottom = false;
            FoundTop = false;

            foreach (Piso.Segmento seg in Pisos.Segmentos) {
                // Vertical segments are skipped because they give no single Y at Start.X.
                if (seg.P1.X!=seg.P2.X) {

                    // The segment must span Start.X, in either direction of P1 and P2, endpoints
                    // included.
                    if ((seg.P1.X > seg.P2.X && Start.X >= seg.P2.X && Start.X <= seg.P1.X) || (seg.P1.X < seg.P2.X && Start.X >= seg.P1.X && Start.X <= seg.P2.X)) {
                        Double recta, constante;
                        if (Linea.GetLineFunction(seg.P1, seg.P2, out recta, out constante)) {

                            // The two outputs of GetLineFunction are used as slope and intercept.
                            // A segment for which it returns false is skipped.
                            int PosY = Convert.ToInt32(recta * Start.X + constante);


                            // A negative difference means the segment lies below Start. Comparing
                            // differences keeps the smallest PosY: from Start (50,100), a segment
                            // at 150 is taken and then one at 120 replaces it, since -20 > -50.
                            if ((Start.Y - PosY) < 0) {
                                //--- y es menor (hay que restar porque si es negativo es porque j(esta mas arriba
                                if ((Start.Y - PosY) > (Start.Y - BottomY)) {
                                    //hay uno mas cercano que este
                                    BottomY = PosY;
                                    BottomSeg = seg;
                                    FoundBottom = true;
                                }
                            }
                            // A positive difference means the segment lies above Start. The
                            // largest PosY still below Start.Y wins.
                            if ((Start.Y - PosY) > 0) {
                                //--- y es menor
                                if ((Start.Y - PosY) < (Start.Y - TopY)) {
                                    //hay uno mas cercano que este
                                    TopY = PosY;
                                    TopSeg = seg;
                                    FoundTop = true;
                                }
                            }
                        }

                    }
                }
            }
        }

        /// <summary>
        /// Mirror of FindBottomAndTopLevel on the horizontal through Start.Y, finding the nearest
        /// segment to the left and to the right. Horizontal segments are skipped, and a crossing
        /// exactly at Start.X counts as neither side.
        /// </summary>
        public void FindLeftAndRightSegment(Point Start, out Int32 LeftX, out Piso.Segmento LeftSeg, out bool FoundLeft, out Int32 RightX, out Piso.Segmento RightSeg, out bool FoundRight) {
            RightX = 999999999;
            LeftX = -999999999;
            LeftSeg = null;
            RightSeg = null;
            FoundLeft = false;
            FoundRight = false;

            int PosX;//valor de x en la recta a la altura star.y
            Double recta, constante;

            foreach (Piso.Segmento seg in Pisos.Segmentos) {
                if (seg.P1.Y!=seg.P2.Y) {
                    //hay intersección con la horizontal?
                    if ((seg.P1.Y > seg.P2.Y && Start.Y >= seg.P2.Y && Start.Y <= seg.P1.Y) || (seg.P1.Y < seg.P2.Y && Start.Y >= seg.P1.Y && Start.Y <= seg.P2.Y)) {
                        //si hay lugares donde pasa por la horizontal
                        if (seg.P1.X == seg.P2.X) {
                            //si es vertical. 
                            //seria la opcion mas sencilla
                            int PosXLinea = Start.X - seg.P1.X;
                            // From Start (100,50), a vertical segment at x 160 spanning y 0 to 100
                            // gives -60, so it lies to the right. It replaces RightX because 160
                            // is less than the current bound.
                            if (PosXLinea < 0) {//esta del lado derecho
                                if (PosXLinea > (Start.X - RightX)) {//la distancia es menor
                                    RightX = seg.P1.X;
                                    RightSeg = seg;
                                    FoundRight = true;
                                }
                            }
                            if (PosXLinea > 0) {//esta del lado izquierdo
                                if (PosXLinea < (Start.X - LeftX)) {//la distancia es menor
                                    LeftX = seg.P1.X;
                                    LeftSeg = seg;
                                    FoundLeft = true;
                                }
                            }
                        }
                        else if (Linea.GetLineFunction(seg.P1, seg.P2, out recta, out constante)) {
                            //no es recta vertical...
                            PosX = Convert.ToInt32((Start.Y - constante) / recta);
                            int PosXLinea = Start.X - PosX;
                            if (PosXLinea < 0) {//esta del lado derecho
                                if (PosXLinea > (Start.X - RightX)) {//la distancia es menor
                                    RightX = PosX;
                                    RightSeg = seg;
                                    FoundRight = true;
                                }
                            }
                            if (PosXLinea > 0) {//esta del lado izquierdo
                                if (PosXLinea < (Start.X - LeftX)) {//la distancia es menor
                                    LeftX = PosX;
                                    LeftSeg = seg;
                                    FoundLeft = true;
                                }
                            }

                        }


                    }
                }
            }
        }

        /// <summary>
        /// Element segments are tested first, shifted by each element's position, and the first
        /// crossing in list order is returned, not the nearest. Map segments are tested only after
        /// that, and only those that are enabled and not IsPath; the element segments get no such
        /// filter.
        /// </summary>
        public bool DoesLineIntersectSegment(Point inicio, Point fin, out Piso.Segmento segmento, out double X, out double Y) {
            X = 0;
            Y = 0;
            segmento = null;

            foreach (var elem in this.MapElements) {
                foreach (Piso.Segmento segElem in elem.Pisos.Segmentos) {
                    if (Linea.DoesLinesIntersectAndReturnIntersection(inicio, fin, new Point(segElem.P1.X + elem.Position.X, segElem.P1.Y + elem.Position.Y), new Point(segElem.P2.X + elem.Position.X, segElem.P2.Y + elem.Position.Y), out X, out Y)) {
                        segmento = segElem;
                        return true;
                    }
                }

            }

            foreach (Piso.Segmento seg in Pisos.Segmentos) {
                if (!seg.IsPath && seg.Enabled && Linea.DoesLinesIntersectAndReturnIntersection(inicio, fin, seg.P1, seg.P2, out X, out Y)) {
                    segmento = seg;
                    return true;
                }

            }
            return false;
        }
        
        /// <summary>
        /// Grids are tried in collection order and the first collision wins. When nothing collides,
        /// the tile output reflects the last grid tested, or a default tile when there are no
        /// grids.
        /// </summary>
        public bool DoesLineIntersectWithTileGrid(Point inicio, Point fin, out TileGrid.Tile tile, out double X, out double Y) {
            tile = new TileGrid.Tile();
            X = 0;
            Y = 0;
            foreach (TileGrid tileGrid in TileGrids) {
               if(tileGrid.DoesPointCollideWithTraject(inicio,fin,out tile,out X,out Y)) {
                return true;
               }
            }
            return false;
        }

        public MapElement SelectElementForName(string Name) {
            // Empty names never match, so unnamed elements cannot be selected by name.
            if (Name == "") {
                return null;
            }
            foreach (MapElement elemento in this.MapElements) {
                if (String.Compare(elemento.Nombre, Name, true) == 0) {
                    return elemento;
                }
            }
            return null;
        }

        public bool ChangeElementName(MapElement element, string NewName) {
            // Renaming fails only if another element already has the name, ignoring case. The
            // element's own current name does not block it, and an empty name is always allowed.
            if (!this.ExistElementWithThisName(NewName, element)) {
                element.Nombre = NewName;
                return true;
            }
            else {
                return false;
            }
        }

        public bool ExistElementWithThisName(string Name, MapElement element) {
            if (Name == "") {
                return false;
            }
            foreach (MapElement elemento in this.MapElements) {
                if (String.Compare(elemento.Nombre, Name, true) == 0 && elemento != element) {
                    return true;
                }
            }
            return false;
        }

        public void Clear() {
            // Layers and characters are left as they are. TileGrids gets a new collection rather
            // than being cleared, so a reference held elsewhere keeps the old grids.
            this.MapElements.Clear();
            this.MapFlags.Clear();
            this.m_Pisos.Segmentos.Clear();
            this.TileGrids = new TileGridCollection();
            this.DetectionDistance = 10;
            this.Zoom = 1;
            this.m_scroll = new Point(0, 0);
            this.Nombre = "";
            this.Height = 5000;
            this.Width = 5000;
            m_PaletaSprites.Clear();
        }

        protected virtual void Initialize() {

        }

        /// <summary>
        /// Cada frame que se realiza, se llama a este metodo por arriba de lo de cada mapa. Esto es para la interface, ya que esta es general...
        /// </summary>
        /// <param name="gameTime"></param>
        public virtual void OnEachFrame(GameTime gameTime) {

        }

        /// <summary>
        /// Update calls this once, on the first frame, after characters and the game manager have
        /// updated and before that frame's OnEachFrame.
        /// </summary>
        public virtual void OnStartMap() {

        }

        /// <summary>
        /// Called by SendMessageToMap on the target map. numParams and strParams are whatever
        /// arrays the sender passed.
        /// </summary>
        public virtual void OnMessage(Object sender, String msg,Double[] numParams,String[] strParams) {

        }

        /// <summary>
        /// Called by SomeoneDie after the character is removed from Characters.
        /// </summary>
        public virtual void OnCharacterDie(Character Char) {

        }

        public virtual void OnLoad() {
            
        }

        public bool PauseCharacters {

            get {
                return _pauseCharacters;
            }
            set {
                _pauseCharacters = value;
            }
        }

        /// <summary>
        /// Order matters: elements update first, then flag collisions, then characters, then the
        /// game manager. After that come OnStartMap on the first frame, OnEachFrame, clocks, the
        /// combo monitor and the frame-rate average.
        /// </summary>
        public virtual void Update(GameTime gameTime) {
            foreach (MapElement elem in MapElements) {
                elem.Update(gameTime);
            }

            List<Character> listaDeCharacter = new List<Character>();

            foreach (Character chr in Characters.Values) {
                // Characters are copied so a character removing itself or another during its
                // Update, for example by dying, does not change the dictionary being enumerated.
                listaDeCharacter.Add(chr);//la lista es para que cat alguno no signifique un error en currentcollection.

                // Each flag a character is within, inclusive of the radius, calls FlagCollision on
                // every frame it stays inside.
                foreach (MapaFlag flag in MapFlags.Values) {
                    if (this.GetDistance(chr.Position, flag.Position) <= flag.Radio) {
                        this.FlagCollision(flag, chr);
                    }
                }
            }

            if(! _pauseCharacters){
            
                foreach (Character chr in listaDeCharacter) {
                    chr.Update(gameTime);
                }
            
            }
            if (GameManager != null) {
                GameManager.Update(gameTime);
            }

            if (CountUpdates == 0) {
                this.OnStartMap();
            }
            OnEachFrame(gameTime);            
            
            // Clocks are updated every frame even while characters are paused. Compact then runs
            // on the collection after the loop.
            foreach (Clock clock in _clocks) {
                clock.Update();
            }
            _clocks.Compact();

            

            m_countUpdates++;
            ComboMonitor.Update(gameTime);
            _lastGameTime = gameTime;

            // Shifts the 99 older samples down one slot while summing them, then adds the new
            // sample 1 / seconds at index 0. The average is always taken over 100 slots: at a
            // steady 16 ms, the first frame gives 62.5 / 100 = 0.625, and 62.5 is reached only
            // once all slots are filled. A zero elapsed time gives an infinite sample.
            double fpsSum = 0;
            for (int i = 99; i >= 1; i--) {
                _fpss[i] = _fpss[i - 1];
                fpsSum += _fpss[i];
            }
            fpsSum += _fpss[0] = 1 / (gameTime.ElapsedGameTime.TotalMilliseconds / 1000);

            _fps = fpsSum / 100;

        }

        public virtual void SomeoneDie(Character Chr) {
            // Dictionary.Remove on a missing name just returns false, so the hook still runs.
            this.Characters.Remove(Chr.Nombre);
            this.OnCharacterDie(Chr);
        }

        /// <summary>
        /// The caller's list is cleared and refilled, and the result says whether it ended
        /// non-empty. Segment boxes come from ActualizarBoundBoxPisos, so segments added after
        /// loading need that call first.
        /// </summary>
        public bool PisosQueColisionanConBoundBox(Rectangle boundBox, List<Piso.Segmento> listaDeSegmentos) {
            listaDeSegmentos.Clear();

            foreach (Piso.Segmento seg in this.Pisos.Segmentos) {
                if (boundBox.Intersects(seg.BoundBox)) {
                    listaDeSegmentos.Add(seg);
                }
            }
            if (listaDeSegmentos.Count > 0) {
                return true;
            }
            return false;
        }

        public int[,] MapGrid {
            get {
                return _mapGrid;
            }
            set {
                _mapGrid = value;
            }
        }

        public string MapGridTLFlag {
            get {
                return _mapGridTLFlag;
            }
            set {
                _mapGridTLFlag = value;
            }
        }

        public string MapGridBRFlag {
            get {
                return _mapGridBRFlag;
            }
            set {
                _mapGridBRFlag = value;
            }
        }

        public int SizeXMapGrid {
            get {
                return _sizeXMapGrid;
            }
            set {
                _sizeXMapGrid = value;
            }
        }

        public int SizeYMapGrid {
            get {
                return _sizeYMapGrid;
            }
            set {
                _sizeYMapGrid = value;
            }
        }

        /// <summary>
        /// Covers both endpoints of every map segment; element segments are not included. Path
        /// search maps grid cells back to world space through this rectangle, so it must match the
        /// box used when MapGrid was built.
        /// </summary>
        public Rectangle GetBoundingBoxOfPisos() {
            int MaxX = int.MinValue;
            int MinX = int.MaxValue;
            int MaxY = int.MinValue;
            int MinY = int.MaxValue;

            foreach (Piso.Segmento segmento in this.Pisos.Segmentos) {
                if (segmento.P1.X > MaxX) {
                    MaxX = segmento.P1.X;
                }
                if (segmento.P1.X < MinX) {
                    MinX = segmento.P1.X;
                }

                if (segmento.P1.Y > MaxY) {
                    MaxY = segmento.P1.Y;
                }
                if (segmento.P1.Y < MinY) {
                    MinY = segmento.P1.Y;
                }

                if (segmento.P2.X > MaxX) {
                    MaxX = segmento.P2.X;
                }
                if (segmento.P2.X < MinX) {
                    MinX = segmento.P2.X;
                }

                if (segmento.P2.Y > MaxY) {
                    MaxY = segmento.P2.Y;
                }
                if (segmento.P2.Y < MinY) {
                    MinY = segmento.P2.Y;
                }

            }

            return new Rectangle(MinX, MinY, MaxX - MinX, MaxY - MinY);
        }

        public enum PathSearchStyleEnum { byPisos, byTileGrid }

        public PathSearchStyleEnum PathSearchStyle {
            get { return _pathSearchStyle; }
            set { _pathSearchStyle = value; }
        }
        private PathSearchStyleEnum _pathSearchStyle = PathSearchStyleEnum.byPisos;

        public string PathSearchTileGridName {
            get { return _pathSearchTileGridName; }
            set { _pathSearchTileGridName = value; }
        }
        private string _pathSearchTileGridName="";

        /// <summary>
        /// Rasterises the map's segments into a TotX by TotY grid covering Box, marking cells a
        /// segment passes through as 88. It then labels connected free areas and compresses the
        /// labels, giving 0 for blocked and 65 upwards per zone.
        /// </summary>
        public int[,] GetMapMatrix(Rectangle Box, int TotX, int TotY) {
            int[,] resultado = new int[TotX, TotY];
            int X, Y;
            for (X = 0; X < TotX; X++) {
                for (Y = 0; Y < TotY; Y++) {
                    resultado[X, Y] = 0;
                }
            }
            // Dividing by count - 1 makes the last index fall on the box's far edge. Width 990
            // with TotX 100 gives cells of 10, so x = Box.X + 990 maps to index 99.
            double WidthTile = (double)Box.Width / (TotX - 1);
            double HeightTile = (double)Box.Height / (TotY - 1);

            int testX = 0;
            int testY = 0;

            // 88 marks a blocked cell during labelling. The zone labels skip it, and
            // comprimirValores turns it into 0 at the end.
            const int OCCUPIED = 88;


            foreach (Piso.Segmento seg in this.Pisos.Segmentos) {


                // A segment whose X extent fits in one cell width is treated as vertical: one
                // column at P1.X, filled one cell height at a time from the lower Y. The loop
                // stops before the larger Y, so the end row is reached only by stepping.
                if (Math.Abs(seg.P1.X - seg.P2.X) <= WidthTile) {//Se toma como perfectamente vertical
                    double LimitesY1, LimitesY2;
                    double LimitesX = (double)seg.P1.X;
                    if (seg.P1.Y < seg.P2.Y) {
                        LimitesY1 = (double)seg.P1.Y;
                        LimitesY2 = (double)seg.P2.Y;
                    }
                    else {
                        LimitesY1 = (double)seg.P2.Y;
                        LimitesY2 = (double)seg.P1.Y;
                    }

                    //lo calculo para el principio
                    testX = (int)((LimitesX - Box.X) / (WidthTile));



                    while (LimitesY1 < LimitesY2) {
                        testY = (int)((LimitesY1 - Box.Y) / (HeightTile));
                        // Cells outside the grid are ignored rather than clamped.
                        if (testX >= 0 && testX < TotX && testY >= 0 && testY < TotY) {
                            resultado[testX, testY] = OCCUPIED;
                        }
                        LimitesY1 += HeightTile;
                    }


                }
                else {
                    double Recta;
                    double constante;
                    double LimitesX1, LimitesX2;
                    Linea.GetLineFunction(seg.P1, seg.P2, out Recta, out constante);
                    //ahora para cada X entre P1 y P2
                    if (seg.P1.X < seg.P2.X) {
                        LimitesX1 = (double)seg.P1.X;
                        LimitesX2 = (double)seg.P2.X;
                    }
                    else {
                        LimitesX1 = (double)seg.P2.X;
                        LimitesX2 = (double)seg.P1.X;
                    }
                    int oldZ = -1;
                    int paso;
                    // Walks the segment one map unit of X at a time and marks the cell under the
                    // line's Y.
                    while (LimitesX1 <= LimitesX2) {
                        //Pocision inicial puesta.
                        double val = LimitesX1 * Recta + constante;
                        testX = (int)((LimitesX1 - Box.X) / (WidthTile));
                        testY = (int)((val - Box.Y) / (HeightTile));
                        if (testX >= 0 && testX < TotX && testY >= 0 && testY < TotY) {
                            resultado[testX, testY] = OCCUPIED;
                            if (oldZ != -1) {
                                // On a steep stretch, consecutive X steps can jump several rows.
                                // The cells from the previous row up to this one are filled in the
                                // same column, so the line has no gaps.
                                if (Math.Abs(testY - oldZ) >= 1) {//en este caso tambien es requerido llenar.
                                    paso = 1;
                                    if (testY < oldZ) {
                                        paso = -1;
                                    }


                                    int desde = oldZ;
                                    while (desde != testY) {
                                        resultado[testX, desde] = OCCUPIED;
                                        desde += paso;
                                    }

                                }
                            }
                            oldZ = testY;

                        }
                        else {
                            // After leaving the grid, gap filling restarts fresh when the line
                            // re-enters, instead of joining to the last cell seen inside.
                            oldZ = -1;//para que cuando vuelva se reinicie
                        }

                        LimitesX1++;
                    }


                    //ahora, tambien llenamos las esquinas, si llegan
                    testX = (int)Math.Round((seg.P1.X - Box.X) / (WidthTile));
                    testY = (int)Math.Round((seg.P1.Y - Box.Y) / (HeightTile));
                    // Endpoints are rounded to the nearest cell and marked, since the truncating
                    // steps above can miss the last cell.
                    if (testX >= 0 && testX < TotX && testY >= 0 && testY < TotY) {
                        resultado[testX, testY] = OCCUPIED;
                    }

                    testX = (int)Math.Round((seg.P2.X - Box.X) / (WidthTile));
                    testY = (int)Math.Round((seg.P2.Y - Box.Y) / (HeightTile));
                    if (testX >= 0 && testX < TotX && testY >= 0 && testY < TotY) {
                        resultado[testX, testY] = OCCUPIED;
                    }






                }


            }


            // Labelling must run before compression: compression expects the raw labels and turns
            // 88 into 0.
            SepararZonasEnMatrix(resultado);
            comprimirValores(resultado);

            return resultado;
        }

        /// <summary>
        /// Builds the path grid straight from a tile grid, one cell per tile: a passable tile
        /// becomes 0 and any other becomes 88, then zones are labelled as for floors. The loops
        /// cover every tile. The loop names y and x are swapped relative to the array
        /// dimensions.
        /// </summary>
        public int[,] GetMapMatrix(TileGrid tileGrid) {

            const int OCCUPIED = 88;


            int[,] resultado = new int[tileGrid.CantTilesX, tileGrid.CantTilesY];
            for (int y = 0; y < tileGrid.CantTilesX; y++) {
                for (int x = 0; x < tileGrid.CantTilesY; x++) {
                    if (tileGrid.TileMap[y, x].Dureza == TileGrid.EnumDureza.Empty) {
                        resultado[y, x] = 0;
                    }
                    else {
                        resultado[y, x] = OCCUPIED;
                    }
                }
            }

            SepararZonasEnMatrix(resultado);
            comprimirValores(resultado);

            return resultado;
        }

        /// <summary>
        /// Scans row by row (y outer, x inner) giving free cells a label. act starts at 64 and
        /// grows at every blocked cell and every row end, skipping 88. Each free cell takes the
        /// smallest label among act and its labelled left and upper neighbours, so touching free
        /// cells end up sharing one label. A row 0 0 88 0 gives 64 64 88 65.
        /// </summary>
        private void SepararZonasEnMatrix(int[,] map) {
            int anchoZ = map.GetLength(0);//lenght X - 1;
            int largoZ = map.GetLength(1);//lenght Y;
            int act = 64;
            for (int y = 0; y < largoZ; y++) {
                for (int x = 0; x < anchoZ; x++) {
                    if (map[x, y] == 88) {
                        act++;
                    }
                    else {
                        map[x, y] = masChicoDeEsquinas(map, x, y, act);
                    }
                    if (act == 88) {
                        act++;
                    }
                }
                act++;
                if (act == 88) {
                    act++;
                }
            }
        }

        /// <summary>
        /// Returns the smaller of act and the labels of the already-scanned left and upper
        /// neighbours. Any neighbour whose label differs from that result has its label renamed
        /// everywhere, which merges the two zones.
        /// </summary>
        private int masChicoDeEsquinas(int[,] map, int x, int y, int act) {
            int resultado = act;
            if (x - 1 >= 0 && map[x - 1, y] != 88 && map[x - 1, y] != 0 && map[x - 1, y] < resultado) {
                resultado = map[x - 1, y];
            }
            if (y - 1 >= 0 && map[x, y - 1] != 88 && map[x, y - 1] != 88 && map[x, y - 1] < resultado) {
                resultado = map[x, y - 1];
            }

            if (x - 1 >= 0 && map[x - 1, y] != 88 && map[x - 1, y] != 0 && map[x - 1, y] != resultado) {
                reemplazarValEnMatrix(map, map[x - 1, y], resultado);
            }
            if (y - 1 >= 0 && map[x, y - 1] != 88 && map[x, y - 1] != 0 && map[x, y - 1] != resultado) {
                reemplazarValEnMatrix(map, map[x, y - 1], resultado);
            }


            return resultado;
        }

        /// <summary>
        /// Rewrites every cell holding one value to another by scanning the whole grid. The cost
        /// therefore grows with grid size on every merge.
        /// </summary>
        private void reemplazarValEnMatrix(int[,] map, int este, int poreste) {
            int anchoZ = map.GetLength(0);//lenght X - 1;
            int largoZ = map.GetLength(1);//lenght Y;
            for (int y = 0; y < largoZ; y++) {
                for (int x = 0; x < anchoZ; x++) {
                    if (map[x, y] == este) {
                        map[x, y] = poreste;
                    }
                }
            }

        }

        /// <summary>
        /// Collects the distinct labels in scan order and renumbers them 65, 66 and so on, skipping
        /// 88, then makes blocked cells 0. The row 64 64 88 65 becomes 65 65 0 66.
        /// </summary>
        private void comprimirValores(int[,] map) {
            //obtengo todas las Z que hay para comprimirlas
            List<int> vals = new List<int>();
            int anchoZ = map.GetLength(0);//lenght X - 1;
            for (int y = 0, largoZ = map.GetLength(1); y < largoZ; y++) {
                for (int x = 0; x < anchoZ; x++) {
                    if (map[x, y] != 88 && !vals.Contains(map[x, y])) {
                        vals.Add(map[x, y]);
                    }
                }
            }
            //compresion
            int New = 65;
            for (int i = 0; i < vals.Count; i++) {
                // New ids are written negated, so a later old id equal to one already assigned
                // does not merge with it; they are turned positive after the loop.
                reemplazarValEnMatrix(map, vals[i], -New);
                New++;
                if (New == 88)
                    New++;
            }
            // Blocked cells become 0 only after relabelling, while the new labels are still
            // negative, so no zone can collide with 0.
            reemplazarValEnMatrix(map, 88, 0);
            for (int n = 65; n < New; n++)
                reemplazarValEnMatrix(map, -n, n);
        }

        /// <summary>
        /// Pairs MapGrid with the world rectangle it covers: the segments' bounding box for
        /// byPisos, or the named tile grid's bounds otherwise. The tile grid name must exist for
        /// the second branch.
        /// </summary>
        public BusquedaCamino BusquedaDeCaminoFactory() {
            if (PathSearchStyle == PathSearchStyleEnum.byPisos) {
                return new BusquedaCamino(_mapGrid, GetBoundingBoxOfPisos());
            } else {
                TileGrid tileGrid = _tileGrids[PathSearchTileGridName];
                return new BusquedaCamino(_mapGrid, new Rectangle(tileGrid.X, tileGrid.Y, tileGrid.Width, tileGrid.Height));
            }
        }
        /// <summary>
        /// Clocks are updated and compacted once per Update. Each added clock's OnClock event is
        /// forwarded to the virtual OnClock hook.
        /// </summary>
        private GalveviaCollection<Clock> _clocks = new GalveviaCollection<Clock>();

        public void ClockAdd(Clock clock) {
            _clocks.Add(clock);
            clock.OnClock += new Clock.OnClockDelegate(clock_OnClock);
        }
        /// <summary>
        /// A missing name is reported through XnaGeneral.DisplayError instead of throwing.
        /// </summary>
        public void ClockRemove(string clockName) {
            if (_clocks.Exist(clockName)) {
                _clocks.Remove(clockName);
            } else { 
                XnaGeneral.DisplayError("El Clock de nombre '" + clockName + "' no existe"); 
            }
        }

        public void ClockEnable(string clockName,bool enable) {
            // The code treats a null from the collection's indexer as a missing clock.
            Clock clock = _clocks[clockName];
            if (clock != null) { 
                clock.Enabled = enable; 
            }
            else {
                XnaGeneral.DisplayError("El clock con el nombre '" + clockName + "' que esta intentando activar no existe'");
            }
        }

        /// <summary>
        /// Returns null after reporting the error when the clock is missing, so callers must still
        /// check.
        /// </summary>
        public Clock ClockGet(string clockName) {
            Clock clock = _clocks[clockName];
            if (clock == null) {
                XnaGeneral.DisplayError("El clock que esta intentando obtener '" + clockName + "' no existe");
            }
            return clock;
        }

        void clock_OnClock(Clock clock) {
            OnClock(clock);
        }

        public virtual void OnClock(Clock clock) { 
            
        }
        
        /// <summary>
        /// Casts a ray from p1 at an angle in radians over distance. It finds the nearest hitpoint
        /// circle of any character outside the shooter's team, and the nearest map floor segment.
        /// The result reports which was hit, or which was nearer when both were. X and Y come only
        /// from the floor tests.
        /// </summary>
        public EnumGolpeoRayo DispararRayo(Character chrDispara, Point p1,double angle,double distance,out Character chr,out HitPoint hitpoint,out double X,out double Y) {
            X = 0;
            Y = 0;
            chr = null;
            hitpoint = null;

            Vector2 V1=new Vector2(p1.X,p1.Y);
            // End point is p1 + (cos, sin) * distance. Angle 0 with distance 100 reaches 100 units
            // along +X.
            Vector2 V2 = new Vector2(p1.X+Convert.ToSingle(Math.Cos(angle)*distance),p1.Y+Convert.ToSingle(Math.Sin(angle)*distance));

            List<CharacterGolpeado> charsGolpeados = new List<CharacterGolpeado>();
            bool golpeoPiso = false;
            bool golpeoCharacter = false;

            foreach (var item in Characters.Values) {
                // The shooter and all members of its team are excluded, so friendly hitpoints
                // never stop the ray.
                if (item != chrDispara && item.Team!=chrDispara.Team) {
                    foreach (var hit in item.HitPoints.HitPoints.Values) {
                        //Verificar si el disparo pego contra el punto
                        Vector2 Vertice;
                        Vertice=new Vector2(hit.Position.X,hit.Position.Y);
                        Vector2 p,p2;
                       
                        // A hitpoint counts when the ray crosses its circle of half its Diameter.
                        // Its distance is measured to the circle's centre, not to the crossing
                        // point.
                        if (Linea.DoesLineIntersectCircle(V1, V2, Vertice, Convert.ToSingle(hit.Diameter/2),out p,out p2)) {
                            charsGolpeados.Add(new CharacterGolpeado(item, hit, Linea.CuadraticDistance(V1,Vertice)));
                        }
                    }
                }
            }
            CharacterGolpeado elmejor=default(CharacterGolpeado);
            if (charsGolpeados.Count > 0) {
                // Squared distances keep the same order as real ones, so sorting by them gives the
                // nearest hit first.
                charsGolpeados = charsGolpeados.OrderBy(cg => cg.CuadraticDistance).ToList();
                foreach (var itemColeccionCharsGolpeados in charsGolpeados) {
                    elmejor = itemColeccionCharsGolpeados;
                    break;//ordenado por distancia, no hay que hacer un buscado de minimo
                }

                chr = elmejor.Character;
                hitpoint = elmejor.Hitpoint;
                golpeoCharacter = true;
            }

            //ahora los pisos y los otros pisos...
            List<PisoGolpeado> pisosGolpeados = new List<PisoGolpeado>();

            foreach (var pi in Pisos.Segmentos) {
                // Endpoints are truncated to integers for the segment test. Element segments are
                // not tested here, only the map's own.
                if(Linea.DoesLinesIntersectAndReturnIntersection(new Point((int)V1.X,(int)V1.Y),new Point((int)V2.X,(int)V2.Y),pi.P1,pi.P2,
                    out X, out Y)){
                    // X and Y are overwritten by each segment tested; the nearest one's point is
                    // taken again below.
                    pisosGolpeados.Add(new PisoGolpeado(pi, Linea.CuadraticDistance(V1, new Vector2((float)X, (float)Y))));
                }
            }

            PisoGolpeado elmejorPiso = default(PisoGolpeado);
            if (pisosGolpeados.Count > 0) {
                //queda ordenar por el mas cercano
                pisosGolpeados = pisosGolpeados.OrderBy(pg => pg.CuadraticDistance).ToList();
                foreach (var itemColeccionPisosGolpeados in pisosGolpeados) {
                    elmejorPiso = itemColeccionPisosGolpeados;
                    break;//ordenado por distancia, no hay que hacer un buscado de minimo
                }
                // Repeats the test on the nearest segment, so X and Y end up at its crossing
                // instead of that of the last segment tested.
                Linea.DoesLinesIntersectAndReturnIntersection(new Point((int)V1.X,(int)V1.Y),new Point((int)V2.X,(int)V2.Y),elmejorPiso.Segmento.P1,elmejorPiso.Segmento.P2,out X,out Y);
                golpeoPiso = true;
            }

            if (golpeoCharacter && !golpeoPiso) {
                return EnumGolpeoRayo.Character;
            }
            if (golpeoPiso && !golpeoCharacter) {
                return EnumGolpeoRayo.Piso;
            }
            if (golpeoCharacter && golpeoPiso) {
                // When both kinds are hit, a character exactly as far as the floor, or nearer, is
                // reported as the hit.
                if (elmejor.CuadraticDistance <= elmejorPiso.CuadraticDistance) {
                    return EnumGolpeoRayo.Character;
                }
                return EnumGolpeoRayo.Piso;
            }

            return EnumGolpeoRayo.Nada;
        }
        
        /// <summary>
        /// Pairs a hit character and hitpoint with its squared distance from the ray start, so hits
        /// can be sorted.
        /// </summary>
        private struct  CharacterGolpeado {
            public Character Character;
            public float CuadraticDistance;
            public HitPoint Hitpoint;
            
            public CharacterGolpeado(Character character, HitPoint hitpoint, float cuadraticDistance) {
                Character = character;
                CuadraticDistance = cuadraticDistance;
                Hitpoint = hitpoint;
            }
        }

        private struct PisoGolpeado {
            public Piso.Segmento Segmento;
            public float CuadraticDistance;
            public PisoGolpeado(Piso.Segmento segmento, float cuadraticDistance) {
                this.Segmento = segmento;
                this.CuadraticDistance = cuadraticDistance;
            }
        }
    }
}
