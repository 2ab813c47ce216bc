/*
 * Empty class with a parameterless constructor that does nothing and holds no state.
 */
using GameStateManagement;

namespace DrasaZo
{
    public class WeaponShop
    {
        public WeaponShop()
        {

        }
    }
}
