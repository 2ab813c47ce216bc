/*
 * Item a player holds: None, or one of eight item kinds.
 */
namespace DrasaZo
{
    public enum PlayerItemType
    {
        None,
        Boost,
        Oil,
        RocketSalvo,
        Mine,
        EMD,
        HeatSeeker,
        Flare,
        FiftyCal,
    }
}
