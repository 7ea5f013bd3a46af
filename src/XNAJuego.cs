/*
 * Runs the game's map-based screens and tracks per-player scores. LoadContent makes the main menu
 * map current and requests every other map by name. LoadMap replaces the current map, runs its
 * OnLoad and wires the map's scroll manager to the map's main character; after that, Update and
 * Draw forward to that map and its scroll manager. LoadMap or LoadContent must run before Update
 * or Draw, since both use the map and scroll fields without null checks. The score properties fold
 * a finished attempt into running totals and maxima, which AvgP1 and AvgP2 turn into averages.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace XnaAnimationCreator
{
    public class XNAJuego
    {
        XNAMap m_mapaCargado; //Mapa cargado
        Game m_game;
        Point m_screencenter;
        Character m_charPrincipal;
        ScrollManagerClass m_scroll;
        GameManagerClass m_gameManager;
        public String SelectedMap = "";

       
        ////TOUR /////////////////////////////////////
        private int _scoreP1;
        private int _scoreP2;
        public int AcumScoreP1;
        public int AcumScoreP2;
        public int Attempt;
        public int MaxScoreP1;
        public int MaxScoreP2;
        public BallEnum BP1;
        public BallEnum BP2;
        public bool ModoCooperativo;
       
            /// <summary>
        /// Indica si el jugador desean comprar el juego
        /// </summary>
        public bool BuyGame;
        public PlayerIndex BuyingPlayer;

        public XNAMap MapaCargado
        {
            get
            {
                return m_mapaCargado;
            }
        }

        /// <summary>
        /// Setting the manager also passes it to the map loaded at that moment, if there is one.
        /// </summary>
        public GameManagerClass GameManager
        {
            get
            {
                return m_gameManager;
            }
            set
            {
                m_gameManager = value;
                if (m_mapaCargado != null)
                    m_mapaCargado.GameManager = value;
            }
        }

        /// <summary>
        /// Trims and upper-cases the name, so " mapa3 " builds MapMAPA3; any name not in the switch
        /// throws instead of returning null.
        /// </summary>
        public XNAMap CreateMap(string nombre) //crea un mapa del nombre pasado por parámetro
        {
            nombre = nombre.ToUpper().Trim();
            XNAMap mapa=null;
            switch (nombre)
            {
                case "MAPA3":
                    mapa = new MapMAPA3(m_game);
                    break;
                case "MENUSELECTBALL1":
                    mapa = new MapMENUSELECTBALL1(m_game);
                    break;
                case "MAINMENU":
                    mapa = new MapMAINMENU(m_game);
                    break;
                case "MAPA4":
                    mapa = new MapMAPA4(m_game);
                    break;
                case "MEDALSROOM":
                    mapa = new MapMEDALSROOM(m_game);
                    break;
                case "LONGRUN":
                    mapa = new MapLONGRUN(m_game);
                    break;
                case "2PLAYERMODE":
                    mapa = new Map2PLAYERMODE(m_game);
                    break;
                case "CONTROLSMENU":
                    mapa = new MapCONTROLSMENU(m_game);
                    break;
                case "CREDITSMENU":
                    mapa = new MapCREDITSMENU(m_game);
                    break;
                case "BEATMENU":
                    mapa = new MapBEATMENU(m_game);
                    break;
                case "MAPA3TRIAL":
                    mapa = new  MapMAPA3TRIAL (m_game);
                    break;
            }
            if(mapa==null)
                throw new Exception("El mapa de nombre '"+nombre+"' no existe.");
            return mapa;

        }

        public void LoadMap(string nombre) //carga un mapa por nombre
        {
            // Stops the outgoing main character from continuing along its path before the map is
            // swapped.
            if (m_charPrincipal != null)
                m_charPrincipal.IsFollowingPath = false;
            m_mapaCargado = XnaGeneral.GetMap(nombre);
            m_mapaCargado.OnLoad();
            m_charPrincipal = m_mapaCargado.GetCharacterPrincipal();
            m_scroll = m_mapaCargado.ScrollManager;
            // Points the map's scroll manager at the new main character so scrolling follows it,
            // then stores the manager back on the map.
            m_scroll.Character = m_charPrincipal;
            m_mapaCargado.ScrollManager = m_scroll;
        }

        public XNAJuego(Game game)
        {
            this.m_game = game;
        }

        public void Initialize()
        {
        }

        // Crea los maps y los precargo para que no lageee la primera vez que pasamos por un lugar
        public void LoadContent()
        {
            // The main menu becomes the current map first; the calls after it only request maps
            // and do not make them current.
            LoadMap("MAINMENU");
            XnaGeneral.GetMap("MAPA3");
            XnaGeneral.GetMap("MENUSELECTBALL1");
            XnaGeneral.GetMap("MAINMENU");
            XnaGeneral.GetMap("MAPA4");
            XnaGeneral.GetMap("MEDALSROOM");
            XnaGeneral.GetMap("LONGRUN");
            XnaGeneral.GetMap("2PLAYERMODE");
            XnaGeneral.GetMap("CONTROLSMENU");
            XnaGeneral.GetMap("CREDITSMENU");
            XnaGeneral.GetMap("BEATMENU");
            XnaGeneral.GetMap("MAPA3TRIAL");
        }

        public void Update(GameTime gameTime)
        {
            // Scrolling updates before the map on each frame; both fields stay null until a map
            // has been loaded.
            m_scroll.Update();          
            m_mapaCargado.Update(gameTime);
        }

        public void Draw(SpriteBatch spriteBatch)
        {
            m_mapaCargado.Draw(spriteBatch);
        }

        #region "Controles/juego"


        public int ScoreP1
        {
            get { return _scoreP1; }
            set {
                // A value lower than the current score is taken as the end of an attempt, and the
                // old score is added to the total. Starting from 120, setting 0 adds 120 to
                // AcumScoreP1; equal or higher values add nothing.
                if (value < _scoreP1)
                {
                    AcumScoreP1 += _scoreP1;
                }
                _scoreP1 = value;


                // Keeps the highest score ever set, until ResetScores clears it.
                if (MaxScoreP1 < _scoreP1)
                {
                    MaxScoreP1 = ScoreP1;
                }
            }
        }
        public int ScoreP2
        {
            get { return _scoreP2; }
            set{

                if (value < _scoreP2)
                {
                    AcumScoreP2 += _scoreP2;
                }

                _scoreP2 = value;

                if (MaxScoreP2 < _scoreP2)
                {
                    MaxScoreP2 = ScoreP2;
                }
            }
        }

        /// <summary>
        /// Integer average of the finished attempts plus the running score. With AcumScoreP1 200,
        /// ScoreP1 100 and Attempt 3, it returns 100. It returns 0 when Attempt is zero or
        /// negative.
        /// </summary>
        public int AvgP1()
        {
            if (Attempt > 0)
            {
                return (AcumScoreP1 + _scoreP1) / Attempt;
            }
            return 0;
        }

        public int AvgP2()
        {
            if (Attempt > 0)
            {
                return (AcumScoreP2 + _scoreP2) / Attempt;
            }
            return 0;
        }
        public void ResetScores()
        {
            // Zeroing through the setters first folds the current scores into the totals, and the
            // following lines then clear them, leaving every total at zero. Attempt becomes 1 so
            // that the averages divide by the attempt now starting.
            ScoreP1 = 0;
            ScoreP2 = 0;
            AcumScoreP1 = 0;
            AcumScoreP2 = 0;
            Attempt =1;
            MaxScoreP1 = 0;
            MaxScoreP2 = 0;
        }

        #endregion
    }
}
