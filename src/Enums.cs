/*
 * Three plain enums with no explicit values, so each enum's members count up from 0 in declaration
 * order.
 */
namespace XnaAnimationCreator {
    public enum BallEnum { None, Basket, Soccer, Volley };

    public enum EnumGolpeoRayo { Nada, Piso, Character };

    public enum TipoSpriteEnum { Player1, Player2, Enemy, Bullet, Bomb };
}
