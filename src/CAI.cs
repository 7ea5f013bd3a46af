/*
 * Base for AI controllers: it holds the controlled character, its map and an AIHelper, and offers
 * empty Update and YouGotHit hooks for subclasses.
 */
using Microsoft.Xna.Framework;

namespace XnaAnimationCreator
{
    //Esta clase es una clase base para cualquier tipo de IA
    public class CAI
    {
        public Character Character
        {
            get { return _character; }
            // Setting Character also refreshes _map and creates a new helper; the constructor that
            // takes a character creates no helper, so _helper stays null on that path.
            set
            {
                 _character = value;
                 _map = _character.Mapa;
                 _helper = new AIHelper(_character);
            }
        }

        private Character _character;
        protected XNAMap _map;
        
        protected AIHelper _helper;

        public CAI() { }
        
        public CAI(Character chr)
        {
            _character = chr;
            _map = _character.Mapa;
        }

        public virtual void Update(GameTime gameTime)
        {
            
        }

        public virtual void YouGotHit(Character charHityou,  HitPoint charHityouHitpoint, HitPoint hittedHitpoint ,AttackInfoClass Attack)
        {

        }

    }
}
