/*
 * Kinds of floor piece, from Free and Static pieces and markers through Jump, Boost, Mine, Pits
 * and the pickup kinds.
 */
namespace DrasaZo
{
    public enum FloorType
    {
        Free,
        Static,
        ArrowL,
        ArrowR,
        House,
        LapMarker,
        StartPosition,

        Jump,
        Boost,
        Container,
        Mine,
        Pits,
        Pickup,
        BattleModeWeaponsPickup
    }
}
