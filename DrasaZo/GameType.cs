/*
 * Game modes: Race, Battle, Drag and TimeTrial.
 */
namespace DrasaZo
{
    public enum GameType
    {
        Race,
        Battle,
        Drag,
        TimeTrial
    }
}
