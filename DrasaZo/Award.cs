/*
 * Medal levels, from None through Bronze and Silver up to Gold.
 */
namespace DrasaZo
{
    public enum Award
    {
        None,
        Bronze,
        Silver,
        Gold
    }
}
