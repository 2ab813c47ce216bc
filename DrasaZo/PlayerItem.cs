/*
 * A player's weapon slot: subType picks an entry in the shared item-definition table, whose
 * RechargeRate decides whether the slot recharges. Rechargeable slots count Charge up in seconds
 * to RechargeRate and reset it to 0 on Use. Other slots are spent by setting used or, with the
 * shop off, by reverting subType to 0. Inc and Dec cycle the type with wrap-around and refill the
 * charge. Both draw methods show a spent slot with texture 0, a ready slot with its own icon, and
 * a charging one squashed vertically by Charge / RechargeRate.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using GameStateManagement;



namespace DrasaZo
{
    /// <summary>
    /// A weapon slot held by a player.
    /// </summary>
    public class PlayerItem : ModelObject
    {
        public int shotCount;

        public bool used;

        public bool IsPurchased = true;

        public float Charge = 1f;

        public PlayerItem() : base(new Vector2(1f, 1f), 0, null, false, false)
        {
            shotCount = 0;
            used = false;
        }

        public bool ReadyToShoot
        {
            get
            {
                // Needs Charge exactly equal to RechargeRate, which Update reaches by clamping
                // rather than overshooting. Example: with RechargeRate 3, a Charge of 2.9 is not
                // ready, and the next Update of 0.2 clamps it to 3.
                return !used && (!Rechargable || (Rechargable && Charge == Def.RechargeRate));
            }
        }

        public bool Rechargable
        {
            get
            {
                return ScreenManager.colMan.playerItems.ItemDefs[subType].RechargeRate > 0f;
            }
        }

        public PlayerItemDef Def
        {
            get
            {
                return ScreenManager.colMan.playerItems.ItemDefs[subType];
            }
        }

        internal void DrawSelect(Microsoft.Xna.Framework.Graphics.SpriteBatch sBatch, Vector2 pos, Microsoft.Xna.Framework.Graphics.Color c)
        {
            var textures = ScreenManager.colMan.playerItems.textures;

            float scale = 1.25f;

            if (used)
            {
                sBatch.Draw(textures[0], pos, null, c, 0f, new Vector2(32f, 32f), scale, SpriteEffects.None, 0f);
            }
            else if (ReadyToShoot)
            {
                // Only this view fades an unpurchased item to half-transparent white.
                Color tc = IsPurchased ? c : new Color(1f, 1f, 1f, 0.5f);
                sBatch.Draw(textures[subType], pos, null, tc, 0f, new Vector2(32f, 32f), scale, SpriteEffects.None, 0f);
            }
            else
                sBatch.Draw(textures[subType], pos, null, c, 0f, new Vector2(32f, 32f), new Vector2(scale, scale * (Charge / Def.RechargeRate)), SpriteEffects.None, 0f);

        }

        public void Draw(Microsoft.Xna.Framework.Graphics.SpriteBatch sBatch, Vector2 pos, Microsoft.Xna.Framework.Graphics.Color c)
        {
            var textures = ScreenManager.colMan.playerItems.textures;
            if (used)
            {
                sBatch.Draw(textures[0], pos, null, c, 0f, new Vector2(32f, 32f), 0.75f, SpriteEffects.None, 0f);
            }
            else if (ReadyToShoot)
            {
                
                    sBatch.Draw(textures[subType], pos, null, c, 0f, new Vector2(32f, 32f), 0.75f, SpriteEffects.None, 0f);
                
                
            }
             else
            {
               
                // Example: Charge 1.5 of RechargeRate 3 draws the icon at vertical scale 0.375.
                sBatch.Draw(textures[subType], pos, null, c, 0f, new Vector2(32f, 32f), new Vector2(0.75f, (Charge / Def.RechargeRate * 0.75f)), SpriteEffects.None, 0f);
            }

        }

        public void Update(float deltaTime)
        {
            if (Rechargable)
            {
                Charge += deltaTime;
                if (Charge > Def.RechargeRate)
                {
                    Charge = Def.RechargeRate;
                }
            }
            else
            {
                // Non-rechargeable slots keep Charge at 1.
                Charge = 1f;
            }
        }

        public void Use()
        {
            // With the shop off, the slot is not marked used; it goes back to item type 0.
            if (ScreenManager.colMan.options.ShopEnabled)
            {
                if (Rechargable)
                {
                    Charge = 0f;
                }
                else
                {
                    used = true;
                }
            }
            else
            {
                subType = 0;
            }
        }

        internal void Inc()
        {
            // Wraps at typeCount. Example: with typeCount 5, Inc from 4 goes to 0 and Dec from 0
            // goes to 4. Charge is refilled, so the new type is ready at once unless used is set.
            subType++;
            if (subType >= ScreenManager.colMan.playerItems.typeCount)
            {
                subType = 0;
            }
            if (Rechargable)
            {
                Charge = Def.RechargeRate;
            }
            else
            {
                Charge = 1f;
            }
        }

        internal void Dec()
        {
            subType--;
            if (subType < 0)
            {
                subType = ScreenManager.colMan.playerItems.typeCount - 1;
            }
            if (Rechargable)
            {
                Charge = Def.RechargeRate;
            }
            else
            {
                Charge = 1f;
            }
        }
    }
}
