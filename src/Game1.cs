#region Using Statements
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using XnaAnimationCreator;
using ProjectMercury;
using ProjectMercury.Emitters;
using ProjectMercury.Renderers;
#endregion

namespace XnaAnimationCreator
{
    /// <summary>
    /// This is the main type for your game
    /// </summary>
    public class Game1 : Microsoft.Xna.Framework.Game
    {
        KeyboardState m_lastKeyboardState = new KeyboardState();
        GraphicsDeviceManager graphics;
        SpriteBatch spriteBatch;
        Character m_character;
        
        

        XNAMap m_Map;
        ScrollManagerClass m_followScroll;
        CharacterManagerClass m_CollisionManager;
        Microsoft.Xna.Framework.Graphics.Texture2D m_parText;
        int i;

        GameManagerClass m_gameManager;

        XNAJuego _miJuego;

        Effect negative;
        RenderTarget2D mainTarget;

        Effect pause;
        Effect test;

        Effect _reflect;

        SpriteFont _errorFont;

        bool _showError = false;
        string _errorMessage = "";

        SoundManager _sound;

        ParticleEffect particleEffect;
        Renderer particleRenderer;

        float angle = -1;        

        public Game1()
            : base()
        {
           Components.Add(new GamerServicesComponent(this));

           graphics = new GraphicsDeviceManager(this);
            Content.RootDirectory = "Content";            


            // The back buffer is fixed at 1280x720, and the render target created in LoadContent
            // takes its size from these preferred values.
            graphics.PreferredBackBufferWidth = 1280;
            graphics.PreferredBackBufferHeight = 720;

            this.IsFixedTimeStep = true;

            // Applying here sets the device up before XnaDisplay.Graphics is shared, so code that
            // reads it later sees these settings.
            graphics.ApplyChanges();


            XnaDisplay.Graphics = graphics;

            XnaGeneral.ThisGame = this;

            graphics.SynchronizeWithVerticalRetrace = true;
            // The sound manager is created here and published as SoundManager.Instance so that
            // maps such as MapLONGRUN can call it from their own update code.
            _sound = new SoundManager(this, "soccer");
            SoundManager.Instance = _sound;

        }

        /// <summary>
        /// Allows the game to perform any initialization it needs to before starting to run.
        /// This is where it can query for any required services and load content.
        /// </summary>
        protected override void Initialize()
        {
            // Display information is refreshed before the game object is built, because XNAJuego
            // is initialized right after and may depend on it.
            XnaDisplay.UpdateGraphicsInfo();

            _miJuego = new XNAJuego(this);
            _miJuego.Initialize();
            
            // Juego.Get and Juego.Game only accept the first value assigned to them, so these two
            // lines fix the shared instances for the whole run.
            Juego.Get = _miJuego;
            Juego.Game = this;

            base.Initialize();
        }



        /// <summary>
        /// Loads the graphics content, fonts and effects used by the game.
        /// </summary>
        protected override void LoadContent()
        {
            // Create a new SpriteBatch, which can be used to draw textures.
            spriteBatch = new SpriteBatch(GraphicsDevice);



            // The game content has to load first, because the game manager below takes the loaded
            // map and that map's scroll manager.
            _miJuego.LoadContent();

             m_gameManager = new GameManagerClass(_miJuego.MapaCargado, spriteBatch, _miJuego.MapaCargado.ScrollManager);
             GameManagerClass.Instance = m_gameManager;
             _miJuego.GameManager = m_gameManager;

            
             // Fonts are registered under fixed keys, set again when the content is reloaded.
             XnaGeneral.Fonts["ARIAL"] = Content.Load<SpriteFont>(@"Fonts\Arial");
             XnaGeneral.Fonts["DIALOG"] = Content.Load<SpriteFont>(@"Fonts\Distress");
             XnaGeneral.Fonts["TAHOMA"] = Content.Load<SpriteFont>(@"Fonts\Tahoma");
             
                // The whole scene is drawn off-screen into this target and then passed through the
                // reflect shader. Its size must match the back buffer so the scene is copied one
                // to one.
                mainTarget = new RenderTarget2D(this.GraphicsDevice,
                    graphics.PreferredBackBufferWidth,
                    graphics.PreferredBackBufferHeight, false, SurfaceFormat.Color, DepthFormat.None);

                XnaDisplay.IsFullScreen = false;

                _errorFont = Content.Load<SpriteFont>(@"Fonts\DiagnosticFont");

        
                _reflect = Content.Load<Effect>(@"FX\reflect");
            }

        /// <summary>
        /// UnloadContent will be called once per game and is the place to unload
        /// all content.
        /// </summary>
        protected override void UnloadContent()
        {
        }

        /// <summary>
        /// Allows the game to run logic such as updating the world,
        /// checking for collisions, gathering input, and playing audio.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        /// 
        protected override void Update(GameTime gameTime)
        {
            XnaGeneral.GameTime = gameTime;


            XNAInput.Update();

            KeyboardState keyState = Keyboard.GetState();

            if (keyState.IsKeyDown(Keys.Escape))
            {
                this.Exit();
            }
            // While an error is on screen the game logic stops. Only Back on either pad clears the
            // error, and the game resumes on the next frame.
            if (!_showError)
            {
                _miJuego.Update(gameTime);
            }
            else
            {
                if (XNAInput.P1.Back || XNAInput.P2.Back)
                {
                    _showError = false;
                }


            }

            // Sound, particles and vibration keep updating even while an error is shown, so audio
            // and rumble do not freeze.
            _sound.Update(gameTime);

            Particles.Update(gameTime);

            Vibrator.Update(gameTime);

            base.Update(gameTime);

            // The O and P keys switch the shared AI flag off and on. The check runs after the game
            // update, so the change takes effect from the next frame.
            if (keyState.IsKeyDown(Keys.O))
            {
                XnaGeneral.AIActivada = false;
            }
            if (keyState.IsKeyDown(Keys.P))
            {
                XnaGeneral.AIActivada = true;
            }

        }




        /// <summary>
        /// This is called when the game should draw itself.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        /// 

        protected override void Draw(GameTime gameTime)
        {

            if (!_showError)
            {

                graphics.GraphicsDevice.Clear(Microsoft.Xna.Framework.Color.Black);

                // Everything the game draws goes into mainTarget. The back buffer is only written
                // later, by the shader pass.
                graphics.GraphicsDevice.SetRenderTarget(mainTarget);
                graphics.GraphicsDevice.Clear(Microsoft.Xna.Framework.Color.Black);

                // Immediate sorting with no saved state means sprites are drawn in the order the
                // game submits them.
                spriteBatch.Begin(Microsoft.Xna.Framework.Graphics.SpriteSortMode.Immediate,
                Microsoft.Xna.Framework.Graphics.BlendState.NonPremultiplied);


                _miJuego.Draw(spriteBatch);

                spriteBatch.End();

                // base.Draw runs while mainTarget is still bound, so drawable components also end
                // up in the shader input. The error screen below draws them on its own.
                base.Draw(gameTime);

                graphics.GraphicsDevice.SetRenderTarget(null);

                // angle starts at -1 and grows by 0.07 each drawn frame, for example -0.93 after
                // the first frame. The value has no upper bound, and the shader receives it as it
                // is.
                angle += 0.07f;
                _reflect.Parameters["angle"].SetValue(angle);
                // Edge is written by the map's BeforeDrawMap during this same frame's game draw,
                // so the value reaching the shader is always current.
                _reflect.Parameters["edge"].SetValue(XnaGeneral.Edge);

                


                // The effect pass is begun inside the sprite batch, so the reflect pixel shader
                // replaces the batch's own shading. Blending is off, so the shader output
                // overwrites the back buffer completely.
                spriteBatch.Begin(Microsoft.Xna.Framework.Graphics.SpriteSortMode.Immediate,
                Microsoft.Xna.Framework.Graphics.BlendState.Opaque);


                EffectPass pass = _reflect.CurrentTechnique.Passes[0];

                pass.Apply();

                
                // The tint is black. Whatever reaches the screen here depends on how the reflect
                // shader uses its inputs.
                spriteBatch.Draw(mainTarget, Vector2.Zero, Microsoft.Xna.Framework.Color.Black);
                                
                
                spriteBatch.End();


            }
            else
            {
                graphics.GraphicsDevice.Clear(Microsoft.Xna.Framework.Color.Red);
                spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);
                // The message is split into chunks of up to 100 characters. Each chunk is drawn 20
                // pixels below the previous one, so a very long message runs off the bottom of the
                // screen.
                List<string> lines = GlobalFunctions.GetSubstrings(_errorMessage, 100);

                for (int i = 0; i < lines.Count; i++)
                {
                    spriteBatch.DrawString(_errorFont, lines[i], new Vector2(10, 20 * i), Microsoft.Xna.Framework.Color.White);
                }
                

                spriteBatch.End();

                base.Draw(gameTime);


            }
        }

        /// <summary>
        /// An empty message is ignored, so DisplayError("") never switches the game into the error
        /// screen.
        /// </summary>
        public void DisplayError(string message)
        {
            if (message != "")
            {
                _errorMessage = message;
                _showError = true;
            }
        }

    }


    /// <summary>
    /// Static access point to the single running game. Each setter keeps only the first non-null
    /// value assigned to it.
    /// </summary>
    public static class Juego
    {
        private static XNAJuego _juego;

        

        /// <summary>
        /// Obtiene el juego. Es static.
        /// </summary>
        public static XNAJuego Get
        {
            get { return _juego; }
            set
            {
                if (_juego == null)
                {
                    _juego = value;
                }
            }
        }

        private static Game1 _game1;

        /// <summary>
        /// Obtiene el juego XNA. Es static.
        /// </summary>
        public static Game1 Game
        {
            get { return _game1; }
            set
            {
                if (_game1 == null)
                {
                    _game1 = value;
                }
            }
        }

        /// <summary>
        /// Finaliza la ejecución del juego.
        /// </summary>
        public static void Exit()
        {

            // Calling Exit before the game has been registered does nothing.
            if (_game1 != null)
            {
                _game1.Exit();
            }
        }
    }
}
