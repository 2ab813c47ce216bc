namespace DrasaZo
{
    public class PooExtensions
    {
    }
}
