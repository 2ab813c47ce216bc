/*
 * Names the kinds of power-up that can be collected.
 */
namespace DrasaZo
{
    public enum PowerUpType
    {
        Focus,
        Spread,
        Pri3,
        Pri4,
        Bounce,
        Wave,
        Ninja,
        Rocket,
        Seeker,
        X1,
        X2,
        X3
    }
}
