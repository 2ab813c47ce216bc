/*
 * Names eleven enemy kinds numbered from 0, so SeekerPlus is 4 and Tank 6.
 */
namespace DrasaZo
{
    public enum EnemyType
    {
        Moorey,
        Cone,
        TruffleHunter,
        Shooter,
        SeekerPlus,
        Turret,
        Tank,
        PowerUpHolder,
        Buster,
        Mover,
        Seeker
    }
}
