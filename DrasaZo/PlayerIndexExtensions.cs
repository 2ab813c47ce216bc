/*
 * Extension on PlayerIndex that reports whether the gamer signed in at that index may purchase
 * content, or false when nobody is signed in there.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;

namespace DrasaZo
{
    public static class PlayerIndexExtensions
    {
        public static bool CanBuyGame(this PlayerIndex player)
        {
            SignedInGamer gamer = Gamer.SignedInGamers[player];
            if (gamer == null)
                return false;
            return gamer.Privileges.AllowPurchaseContent;
        }
    }
}
