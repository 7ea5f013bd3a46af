/*
 * Keeps a static, case-insensitive table of ProjectMercury particle effects, loaded from every
 * .xnb file in Content\Mercury, each paired with the z-order of its latest trigger. LoadContent
 * must run first, since it fills the table and creates the renderer. After that, Trigger fires a
 * named effect, Update advances every effect by the frame time, and Draw renders the effects that
 * fall in a z-order band.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using ProjectMercury;
using ProjectMercury.Renderers;
using System;

namespace XnaAnimationCreator
{
    public class Particles
    {
        /// <summary>
        /// Pairs an effect with a single z-order that covers all of its live particles, so a later
        /// trigger moves earlier particles to the new depth as well.
        /// </summary>
        private class PZ
        {
            public ParticleEffect Fx;
            public double ZOrder;
            public PZ(ParticleEffect fx, double zorder)
            {
                Fx = fx; ZOrder = zorder;
            }
        }
        private static Dictionary<string, PZ> _PFX = new Dictionary<string, PZ>(StringComparer.OrdinalIgnoreCase);
        private static Renderer particleRenderer;

        public static void LoadContent(ContentManager Content, GraphicsDeviceManager graphics)
        {
            string[] files = Directory.GetFiles("Content\\Mercury", "*.xnb");
            foreach (string file in files)
            {
                string name = Path.GetFileNameWithoutExtension(file);
                var effect = Content.Load<ParticleEffect>(@"Mercury\" + name);
                _PFX.Add(name, new PZ(effect, 0));
                effect.LoadContent(Content);
                effect.Initialise();
            }

            particleRenderer = new SpriteBatchRenderer
            {
                GraphicsDeviceService = graphics,
            };
            particleRenderer.LoadContent(Content);
        }

        /// <summary>
        /// Unknown names are ignored.
        /// </summary>
        public static void Trigger(string name, int x, int y, double zorder)
        {
            if (_PFX.ContainsKey(name))
            {
                _PFX[name].Fx.Trigger(new Vector2(x, y));
                _PFX[name].ZOrder = zorder;
            }
        }

        public static void Trigger(string name, Point p, double zorder)
        {
            if (_PFX.ContainsKey(name))
            {
                _PFX[name].Fx.Trigger(new Vector2(p.X, p.Y));
                _PFX[name].ZOrder = zorder;
            }
        }

        public static void Update(GameTime gameTime)
        {
            foreach (var fx in _PFX.Values)
            {
                fx.Fx.Update((float)gameTime.ElapsedGameTime.TotalSeconds);
            }
        }

        /// <summary>
        /// Draws the effects with zOrderFront &lt;= z &lt; zOrderBack, highest z first. The matrix
        /// scales by Zoom and then adds origen, the screen point of virtual (0, 0): with Zoom 2 and
        /// origen (100, 50), a particle at (10, 10) lands at (120, 70).
        /// </summary>
        public static void Draw(Point Scroll, double Zoom, double zOrderFront, double zOrderBack)
        {
            float scale = (float)Zoom;
            Vector2 origen = XNAMap.ConvertirCoordenadasVirtualesAReales(new Vector2(0, 0), XnaDisplay.ScreenCenter, Scroll, Zoom);

            Matrix matrix = Matrix.Identity * Matrix.CreateScale(new Vector3(scale, scale, scale)) * Matrix.CreateTranslation(new Vector3(origen.X, origen.Y, 0));

            var particles = _PFX.Values.OrderByDescending(pz => pz.ZOrder).Where(pz => pz.ZOrder >= zOrderFront && pz.ZOrder < zOrderBack);
            foreach (var fx in particles)
            {
                particleRenderer.RenderEffect(fx.Fx, ref matrix);
            }

        }

    }
}
