/*
 * Names the kinds of physics body; bullets set Bullet or BulletPlayer.
 * Nothing sets Sticky yet; ArbiterFuncs tells an object touching a Sticky body that it hit a wall.
 */
namespace Box2D.Physics
{
    public enum BodyType
    {
        Indestructable,
        Player,
        Enemy,
        Sun,
        Floor,
        Collectible,
        Bullet,
        Sticky,
        BulletPlayer
    }
}
