/*
 * Names the kinds of physics body; bullets set Bullet or BulletPlayer.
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
        BulletPlayer
    }
}
