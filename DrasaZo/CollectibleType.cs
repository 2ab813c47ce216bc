/*
 * Two kinds of collectible: coin and Truffle.
 */
namespace DrasaZo
{
    public enum CollectibleType
    {
        coin,
        Truffle
    }
}
