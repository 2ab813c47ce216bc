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
        Bullet
    }
}
