/*
 * Tracks a hit combo and decides what the HUD draws for it. GotHit counts each hit, restarts the
 * banner countdown and puts the struck character into one of five enemy-bar slots. Update runs
 * once per frame, counts the banner and slot timers down and clears whatever has expired. Draw
 * then renders the main character's bar, the live enemy bars and the combo banner from that shared
 * static state, and it loads the sprite palette that DrawSprite depends on.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;


namespace XnaAnimationCreator
{
    public static class ComboMonitor
    {
        public struct SDisplayEnemyBar
        {
            public Character character;
            public double timeLeft;
        }

        public static int Muertos = 0;
        static double _lastHit;

        /// <summary>
        /// Adds to whatever time remains instead of resetting it, and leaves the combo count alone:
        /// 0.5 seconds left plus 1.0 keeps the banner up for 1.5 more seconds.
        /// </summary>
        public static void GiveMeMoreTime(double time)
        {
            _displayingCartel += time;
        }

        /// <summary>
        /// Each hit resets the banner countdown to the full 1.3 seconds, so the combo goes on as
        /// long as hits come less than that apart. Only characters whose class name is in the
        /// energy-bar map get a slot.
        /// </summary>
        public static void GotHit(Character chr)
        {
            _comboCount++;
            _lastHit = _gameTime.TotalGameTime.TotalSeconds;
            _cartelVisible = true;
            _displayingCartel = _lapseCartelVisible;
            bool ok = false;
            int i;

            // Slot placement: refresh the slot already holding this character, else take the first
            // empty slot, else push every slot down one place, dropping the one at index 4, and
            // put the character at index 0.
            if (_energyBars.ContainsKey(chr.ClassName))
            {
                for (i = 0; i < 5; i++)
                {
                    if (_displayEnemyEnergy[i].character == chr)
                    {
                        _displayEnemyEnergy[i].timeLeft = _timeToDisplayEnergy;
                        ok = true;
                        break;
                    }
                }

                if (ok == false)
                {
                    bool added = false;
                    for (i = 0; i < 5; i++)
                    {
                        if (_displayEnemyEnergy[i].character == null)
                        {
                            _displayEnemyEnergy[i].character = chr;
                            _displayEnemyEnergy[i].timeLeft = _timeToDisplayEnergy;
                            added = true;
                            break;
                        }
                    }

                    if (!added)
                    {
                        // Copies from the top down so each slot is read before it is overwritten.
                        for (i = 4; i >= 1; i--)
                        {
                            _displayEnemyEnergy[i] = _displayEnemyEnergy[i - 1];
                        }

                        _displayEnemyEnergy[0].character = chr;
                        _displayEnemyEnergy[0].timeLeft = _timeToDisplayEnergy;
                    }
                }
            }
        }

        static double _maxLapse = 1.3;
        static double _lapseCartelVisible = 1.3;
        static bool _cartelVisible = false;
        static double _displayingCartel = 0;
        static int _comboCount = 0;

        /// <summary>
        /// Callers register here which classes get a bar and with which sequence; lookups ignore
        /// case, so "Orc" and "ORC" share one entry.
        /// </summary>
        public static Dictionary<string, string> SecEnergyParaClase { get { return _energyBars; } }

        /// <summary>
        /// Holds the GameTime from the latest Update; before the first Update it is a fresh
        /// GameTime, so a hit then records zero total seconds.
        /// </summary>
        static GameTime _gameTime = new GameTime();

        public static void Update(GameTime gameTime)
        {
            _gameTime = gameTime;
            _displayingCartel -= gameTime.ElapsedGameTime.TotalSeconds;
            // Hiding the banner also resets the combo, so the next hit starts counting again from
            // 1.
            if (_displayingCartel < 0 && _cartelVisible)
            {
                _cartelVisible = false;
                _comboCount = 0;
            }

            for (int i = 0; i < 5; i++)
            {
                // Empty slots keep counting down too, which has no effect because GotHit sets
                // timeLeft again whenever it fills a slot.
                _displayEnemyEnergy[i].timeLeft -= gameTime.ElapsedGameTime.TotalSeconds;
                if (_displayEnemyEnergy[i].timeLeft < 0)
                {
                    _displayEnemyEnergy[i].character = null;
                }
            }
        }

        static PaletaDeSpritesClass _paletaSprites = null;

        static Vector2 _posToDraw = new Vector2(1000, 100);

        /// <summary>
        /// Finds the sprite by name in the palette, then its texture by the sprite's image name,
        /// and draws its source rectangle at pos; the palette must already have been loaded by
        /// Draw. XNA's Color clamps each Vector3 component to 1, so these values give plain white.
        /// </summary>
        public static void DrawSprite(Vector2 pos, string nombre, SpriteBatch spriteBatch)
        {
            SpriteClass spr = _paletaSprites.BuscarSpritePorNombre(nombre);
            Textura textura = _paletaSprites.Imagenes.GetTextura(spr.NombreDeImagen);
            spriteBatch.Draw(textura.Textura2D, pos, spr.SourceRect, new Color(new Vector3(255f, 255f, 255f)));
        }

        static Dictionary<string, string> _energyBars = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// One bar object is reused for every bar on screen; Draw sets its sequence, position and
        /// energy just before each Draw call, so those assignments must stay with the call.
        /// </summary>
        static CEnergyBar _energyBar = null;
        public static CEnergyBar EnergyBar
        {
            set { _energyBar = value; }
            get { return _energyBar; }
        }


        static Microsoft.Xna.Framework.Point _posCharPrincipalBar = new Point(150, 50);
        static Microsoft.Xna.Framework.Point _posCharEnemysBar = new Point(1000, 400);
        static double _sepYEnemyBars = 50d;

        public static Character CharPrincipal = null;
        static ComboMonitor.SDisplayEnemyBar[] _displayEnemyEnergy = new ComboMonitor.SDisplayEnemyBar[5];
        static double _timeToDisplayEnergy = 3d;

        public static void Draw(SpriteBatch spriteBatch)
        {
            if (_paletaSprites == null)
            {
                _paletaSprites = XnaGeneral.AbrirObtenerPaleta("didascalias.jppal", @"imagenes\");
            }

            if (_energyBar != null)
            {
                if (CharPrincipal != null)
                {
                    if (_energyBars.ContainsKey(CharPrincipal.ClassName))
                    {
                        EnergyBar.Secuencia = _energyBars[CharPrincipal.ClassName];
                        EnergyBar.Position = _posCharPrincipalBar;
                        EnergyBar.Energy = CharPrincipal.Energy;
                        EnergyBar.Draw(spriteBatch);
                    }
                }

                for (int i = 0; i < 5; i++)
                {
                    if (_displayEnemyEnergy[i].character != null)
                    {
                        if (_energyBars.ContainsKey(_displayEnemyEnergy[i].character.ClassName))
                        {
                            EnergyBar.Secuencia = _energyBars[_displayEnemyEnergy[i].character.ClassName];
                            // Enemy bars stack downward by slot index: with the defaults, slot 2
                            // sits at (1000, 400 + 2*50) = (1000, 500).
                            EnergyBar.Position = new Point(_posCharEnemysBar.X, (int)(_posCharEnemysBar.Y + i*_sepYEnemyBars));
                            EnergyBar.Energy = _displayEnemyEnergy[i].character.Energy;
                            EnergyBar.Draw(spriteBatch);
                        }
                    }
                }
            }

            // Banner tiers by count: 1 shows FAIL_COMBO, 2 to 3 UPS_COMBO, 4 to 6 WOW_COMBO, and 7
            // or more the outstanding sprite moved 100 pixels left; each tier puts an X sprite 200
            // pixels below.
            if (_cartelVisible)
            {
                string counter = _comboCount.ToString();
                if (_comboCount == 1)
                {

                    DrawSprite(_posToDraw, "FAIL_COMBO", spriteBatch);
                    DrawSprite(_posToDraw + new Vector2(0, 200), "X", spriteBatch);
                    DrawSprite(_posToDraw + new Vector2(60, 200), "1", spriteBatch);
                }
                else
                {
                    if (_comboCount <= 3)
                    {
                        DrawSprite(_posToDraw, "UPS_COMBO", spriteBatch);
                        DrawSprite(_posToDraw + new Vector2(0, 200), "X", spriteBatch);
                        // The whole count is used as a single sprite name here, which works
                        // because 2 to 6 are single digits.
                        DrawSprite(_posToDraw + new Vector2(60, 200), counter, spriteBatch);
                    }
                    else
                    {
                        if (_comboCount <= 6)
                        {
                            DrawSprite(_posToDraw, "WOW_COMBO", spriteBatch);
                            DrawSprite(_posToDraw + new Vector2(0, 200), "X", spriteBatch);
                            DrawSprite(_posToDraw + new Vector2(60, 200), counter, spriteBatch);
                        }
                        else
                        {
                            
                            DrawSprite(_posToDraw + new Vector2(-100, 0), "outstanding", spriteBatch);
                            DrawSprite(_posToDraw + new Vector2(0, 200), "X", spriteBatch);
                            // From 7 on the count can have several digits, so each digit is drawn
                            // as its own sprite 40 pixels apart: a count of 12 puts "1" at (1080,
                            // 300) and "2" at (1120, 300).
                            for (int i = 0; i < counter.Length; i++)
                                DrawSprite(_posToDraw + new Vector2(80 + i * 40, 200), counter[i].ToString(), spriteBatch);
                        }
                    }
                }
            }
        }
    }
}
