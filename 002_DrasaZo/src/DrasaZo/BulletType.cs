namespace DrasaZo
{
    public enum BulletType
    {
        None,
        Rocket,
        HeatSeeker,
        Mine,
        Flare
    }
}
