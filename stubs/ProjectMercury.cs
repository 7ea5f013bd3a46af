// Stand-in for the ProjectMercury particle engine, which no package registry serves. A plain
// stand-in with only the members the game calls: nothing in the game loads or triggers a particle
// effect at run time, so an effect here holds no particles and the renderer draws nothing.
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace ProjectMercury
{
    public class ParticleEffect
    {
        public void LoadContent(ContentManager content) { }
        public void Initialise() { }
        public void Trigger(Vector2 position) { }
        public void Update(float totalSeconds) { }
    }
}

namespace ProjectMercury.Emitters { }

namespace ProjectMercury.Modifiers { }

namespace ProjectMercury.Renderers
{
    public abstract class Renderer
    {
        public IGraphicsDeviceService GraphicsDeviceService { get; set; }
        public virtual void LoadContent(ContentManager content) { }
        public abstract void RenderEffect(ParticleEffect effect, ref Matrix transform);
    }

    public class SpriteBatchRenderer : Renderer
    {
        public override void RenderEffect(ParticleEffect effect, ref Matrix transform) { }
    }
}
