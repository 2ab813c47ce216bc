/*
 * Declares the shop data for player items (name, description, price, recharge rate and whether the
 * item is defensive) and a model collection that carries that table.
 */
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework;

namespace DrasaZo
{
    public struct PlayerItemDef
    {
        public int Price;
        public string Name;
        public string Description;
        public float RechargeRate;
        public bool IsDefence;
        public PlayerItemDef(string name, string desc, float rechargeRate, int price, bool isDefence)
        {
            Name = name;
            Description = desc;
            Price = price;
            RechargeRate = rechargeRate;
            IsDefence = isDefence;
        }
    }

    public class PlayerItemCollection : ModelCollection
    {
        /// <summary>
        /// Index 0 is a blank entry with price 0, and entries 1 to 8 are the items. Only the two
        /// defensive items, EMD and Flare, have a non-zero recharge rate, 3 and 2.
        /// </summary>
        public PlayerItemDef[] ItemDefs = new PlayerItemDef[] { 
        new PlayerItemDef("","",0f, 0, false),
        new PlayerItemDef("NOS",            "Boost past your opponents.",			    0f, 1,false),
        new PlayerItemDef("Oil",            "Leave your own dirty little secret.",		0f, 1,false),
        new PlayerItemDef("Rocket",         "Unguided rocket, watch the swing.",		0f, 2,false),
        new PlayerItemDef("Mine",           "Clear out the tail gaiters.",				0f, 3,false),
        new PlayerItemDef("EMD",            "Electro Magnetic Galdalor - Defensive force bubble",	3f, 3,true),
        new PlayerItemDef("Heat Seeker",    "Slam your opponents in the hoop.",			0f, 5,false),        
        new PlayerItemDef("Flare",          "Will lock on and destroy the nearest projectile",	2f, 6, true),	
        new PlayerItemDef("50cal",          "Sniper Rifle",							    0f, 6,false)
        };

        /// <summary>
        /// Adds nothing to the base collection beyond the fixed arguments it passes, the string
        /// "PerPixelToon" and the count 9.
        /// </summary>
        public PlayerItemCollection(GraphicsDevice device, string textureName, int maxObjects, CollectionManager colMan)
            : base(device, textureName, maxObjects, "PerPixelToon", 9, colMan)
        {

        }
    }
}
