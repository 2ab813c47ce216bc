/*
 * Stages of battle flow: player select, fighter select, fighting, finished.
 */
namespace DrasaZo
{
    public enum GameBattleState
    {
        PlayerSelect,
        FighterSelect,
        Fighting,
        Finished
    }
}
