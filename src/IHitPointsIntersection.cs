/*
 * Describes an object that takes part in hitpoint collisions. It exposes its hitpoints, sprite
 * type, position, direction and state, and says which kinds of target it may hit. It receives
 * callbacks when it hits or is hit, plus a Piso correction carrying offsets, a hit position, a
 * hitpoint and a segment.
 */
using System;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using System.Xml.Serialization;

namespace XnaAnimationCreator {
    public interface IHitPointsIntersection {
        ListaDeHitPoints HitPoints();
        TipoSpriteEnum TipoDeSprite();
        String NombreClaseObjeto();
        String ObjectState();
        String YouAreHit(IHitPointsIntersection objectWhoHitYou, HitPoint MeHitYou, HitPoint YouBeingHit);
        String YouHitSomeone(IHitPointsIntersection objectYouHit, HitPoint YouHit, HitPoint MeBeingHit);
        Boolean CanHitPiso();
        Boolean CanHitOtherEnemy();
        Boolean CanHitOtherPlayer();
        Point GetPosition();
        Vector2 Direction();
        string GetState();
        bool OnAir { get; set; }
        void HitPisoDXYtoRectifyPosition(float Dx, float Dy, Point HitPosition, HitPoint hitpointHit, Piso.Segmento segmento);
    }
}
