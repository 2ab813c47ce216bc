/*
 * Nine bone indices, set explicitly from Head 0 through FootR 8.
 */
namespace DrasaZo
{
    public enum DDBone
    {
        Head = 0,
        Body = 1,
        Crutch = 2,
        ArmL = 3,
        ArmR = 4,
        LegL = 5,
        LegR = 6,
        FootL = 7,
        FootR = 8
    }
}
