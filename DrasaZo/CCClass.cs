/*
 * Three class values, cc250, cc500 and cc1000, in ascending order.
 */
namespace DrasaZo
{
    public enum CCClass
    {
        cc250,
        cc500,
        cc1000,
    }
}
