/*
 * Runs the between-race shop for each human player in the party. While a player's inShop flag is
 * set, Update reads their input and edge-detects it against the previous input stored on the
 * player. It then moves the cursor across the item slots and buys or refunds coins from the
 * player's galdalorMeter. After a player finishes, shopTransition fades from 0.99 to zero, and Draw
 * keeps showing the overlay until it reaches zero. IsActive reports whether any player is still
 * shopping or fading out.
 */
using GameStateManagement;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace DrasaZo
{
    public class Shop
    {
        /// <summary>
        /// One texture per price, indexed directly by an item's Def.Price.
        /// </summary>
        Texture2D[] prices = new Texture2D[10];
        Texture2D invalidSelection;
        Texture2D shield;
        Texture2D title;

        public bool IsActive
        {
            get { return GetIsActive(); }
        }

        public void LoadContent(ContentManager content)
        {
            invalidSelection = content.Load<Texture2D>(@"Content\PlayerItems\Invalid");
            shield = content.Load<Texture2D>(@"Content\PlayerItems\Shield");
            title = content.Load<Texture2D>(@"Content\img\ShopTitle");
            for (int i = 0; i < 10; i++)
            {
                prices[i] = content.Load<Texture2D>(@"Content\PlayerItems\Price" + i);
            }
        }

        public void Draw(SpriteBatch sBatch)
        {
            for (int i = 0; i < ScreenManager.colMan.players.InPartyHumanPlayers.Length; i++)
            {
                PlayerObject playerObject = ScreenManager.colMan.players.InPartyHumanPlayers[i];

                // The overlay stays visible during fade-out, and every colour below scales its
                // alpha with shopTransition.
                if (playerObject.inShop || playerObject.shopTransition > 0.0f)
                {
                    Rectangle playerRect = ScreenManager.colMan.rects[i];
                    Rectangle safeRect = ScreenManager.colMan.safeRects[i];

                    sBatch.Draw(ScreenManager.colMan.backgroundTexture,
                        playerRect,
                            new Color(new Vector4(0f, 0f, 0f, 0.5f * playerObject.shopTransition)));

                    // Centre of this player's safe area, used to centre the coin row and the item
                    // row.
                    Vector2 centerPos = new Vector2(safeRect.X + safeRect.Width / 2, safeRect.Y + safeRect.Height / 2);

                    // The text colour col2 shares col's fading alpha, so both fade together.
                    Color col = new Color(Color.White, (byte)(255f * playerObject.shopTransition));
                    Color col2 = new Color(Color.Black, col.A);

                    Vector2 logoPos = new Vector2(safeRect.X + (safeRect.Width - title.Width) / 2, safeRect.Y + (safeRect.Height - title.Height) / 2);

                    sBatch.Draw(title, logoPos, col);

                    // Centres the coin row: with 6 coins the first is drawn 75 pixels left of
                    // centre and the last 50 pixels right of it, each 25 pixels apart.
                    Vector2 coinPos = new Vector2(centerPos.X - (playerObject.galdalorMeter / 2 * 25), logoPos.Y + 65);

                    for (int c = 0; c < playerObject.galdalorMeter; c++)
                    {
                        sBatch.Draw(ScreenManager.colMan.scores.coin, coinPos + new Vector2(25 * c, 0), col);
                    }
                    
                    // Draw the weapon icons:
                    for (int ii = 0; ii < playerObject.ItemCount; ii++)
                    {
                        // Item icons are spaced 66 pixels apart, with the first one 60 pixels left
                        // of centre.
                        Vector2 drawPos = new Vector2(centerPos.X - 60 + (ii * 66), logoPos.Y + 169);
                        PlayerItem item = playerObject.items[ii];
                        // The highlight needs shopTransition to be exactly 1, so it vanishes as
                        // soon as FinishShopping sets 0.99.
                        if (playerObject.currentWeapon == ii && playerObject.shopTransition == 1) 
                        {
                            item.DrawSelect(sBatch, drawPos, col);
                            if (!item.IsPurchased)
                                sBatch.Draw(invalidSelection, drawPos, null, col, 0, new Vector2(32, 32), 1.25f, SpriteEffects.None, 0);
                        }
                        else
                            item.Draw(sBatch, drawPos, col);

                        if (item.Def.Price > 0)
                        {
                            sBatch.Draw(prices[item.Def.Price], drawPos + new Vector2(-16, -48), col);
                        }

                        if (item.Def.IsDefence)
                        {
                            sBatch.Draw(shield, drawPos + new Vector2(10, 10), col);
                        }
                    }
                    
                    // Show the weapon details:
                    ScreenManager.DrawCentreAligned(playerObject.items[playerObject.currentWeapon].Def.Name, new Vector2(centerPos.X, logoPos.Y + 230), ScreenManager.Font, sBatch, col, col2);
                    ScreenManager.DrawCentreAligned(playerObject.items[playerObject.currentWeapon].Def.Description, new Vector2(centerPos.X, logoPos.Y + 275), ScreenManager.FontSmall, sBatch, col, col2);
                }
            }
        }

        /// <summary>
        /// Only players who are not in the shop fade out here; entering the shop and fading in are
        /// handled outside this class.
        /// </summary>
        public void Update(float deltaTime)
        {
            for (int i = 0; i < ScreenManager.colMan.players.InPartyHumanPlayers.Length; i++)
            {
                PlayerObject p = ScreenManager.colMan.players.InPartyHumanPlayers[i];

                if (p.inShop)
                {
                    PlayerInput input = ScreenManager.colMan.controls.GetInput(0, p.controlType, p.inputIndex, p);
                    UpdateWeaponSelect(p, input, p.oldP);
                    // Keeps this frame's input so the next frame reacts only to newly pressed
                    // buttons.
                    p.oldP = input;
                }
                else if (p.shopTransition > 0.0f)
                {
                    // Fades at two units per second, so the 0.99 set by FinishShopping reaches
                    // zero in about half a second, where it is clamped.
                    p.shopTransition -= deltaTime * 2.0f;
                    if (p.shopTransition < 0.0f)
                    {
                        p.shopTransition = 0.0f;
                    }      
                }
            }
        }

        /// <summary>
        /// Left and right move the cursor and wrap at both ends. Up and down change the current
        /// item's subType after refunding its price, then try to buy the new choice. Forward moves
        /// right, or finishes on the last slot. Back finishes at once.
        /// </summary>
        private void UpdateWeaponSelect(PlayerObject playerObject, PlayerInput newState, PlayerInput oldState)
        {
            PlayerItem currentWeapon = playerObject.items[playerObject.currentWeapon];
            if (newState.left && !oldState.left)
            {
                // Leaving an item you did not buy resets its subType to 0, so browsing cannot keep
                // an unpaid choice.
                if (!currentWeapon.IsPurchased)
                    currentWeapon.subType = 0;

                playerObject.currentWeapon--;
                if (playerObject.currentWeapon < 0)
                    playerObject.currentWeapon = playerObject.ItemCount - 1;
                ScreenManager.colMan.audioManager.soundBank.PlayCue("MenuMove");
            }

            if (newState.right && !oldState.right)
            {
                NextWeapon(playerObject, currentWeapon);
                ScreenManager.colMan.audioManager.soundBank.PlayCue("MenuMove");
            }

            // Refund, change, then rebuy. For example, with 3 coins and a bought item priced 2,
            // the refund gives 5. A new price of 4 is bought, leaving 1, while a price of 6 leaves
            // the item unbought with 5 coins.
            if (newState.up && !oldState.up)
            {
                DoReturnPurchase(playerObject, currentWeapon);
                currentWeapon.Inc();
                DoPurchase(playerObject, currentWeapon);
                ScreenManager.colMan.audioManager.soundBank.PlayCue("MenuMove");
            }

            if (newState.down && !oldState.down)
            {
                DoReturnPurchase(playerObject, currentWeapon);
                currentWeapon.Dec();
                DoPurchase(playerObject, currentWeapon);
                ScreenManager.colMan.audioManager.soundBank.PlayCue("MenuMove");
            }

            // Forward on the last slot resets every unpaid item before leaving; Back skips that
            // reset.
            if (newState.forward && !oldState.forward)
            {
                if (playerObject.currentWeapon == playerObject.ItemCount - 1)
                {
                    foreach (PlayerItem item in playerObject.items)
                    {
                        if (!item.IsPurchased)
                            item.subType = 0;
                    }
                    
                    FinishShopping(playerObject);
                }
                else
                {
                    NextWeapon(playerObject, currentWeapon);
                }

                ScreenManager.colMan.audioManager.soundBank.PlayCue("MenuMove");
            }

            if (newState.back && !oldState.back)
            {
                FinishShopping(playerObject);
            }
        }

        private static void FinishShopping(PlayerObject playerObject)
        {
            playerObject.inShop = false;
            playerObject.currentWeapon = 0;
            // Starting just below 1 both begins the fade-out in Update and turns off the selection
            // highlight in Draw.
            playerObject.shopTransition = 0.99f;
        }

        private static void NextWeapon(PlayerObject playerObject, PlayerItem currentWeapon)
        {
            if (!currentWeapon.IsPurchased)
                currentWeapon.subType = 0;

            playerObject.currentWeapon++;
            if (playerObject.currentWeapon >= playerObject.ItemCount)
                playerObject.currentWeapon = 0;
        }

        /// <summary>
        /// Refunds only items marked as purchased, so an unpaid choice never adds coins.
        /// </summary>
        private static void DoReturnPurchase(PlayerObject playerObject, PlayerItem currentWeapon)
        {
            if (currentWeapon.IsPurchased)
                playerObject.galdalorMeter += currentWeapon.Def.Price;
        }

        private static void DoPurchase(PlayerObject playerObject, PlayerItem currentWeapon)
        {
            // A subType of 0 always counts as purchased, even when the player cannot afford its
            // Def.Price.
            if (currentWeapon.Def.Price <= playerObject.galdalorMeter || currentWeapon.subType == 0)
            {
                currentWeapon.IsPurchased = true;
                playerObject.galdalorMeter -= currentWeapon.Def.Price;
            }
            else
            {
                currentWeapon.IsPurchased = false;
            }
        }

        /// <summary>
        /// True when at least one party human is in the shop or still fading out.
        /// </summary>
        private bool GetIsActive()
        {
            int activeCount = 0;
            for (int i = 0; i < ScreenManager.colMan.players.InPartyHumanPlayers.Length; i++)
            {
                PlayerObject playerObject = ScreenManager.colMan.players.InPartyHumanPlayers[i];
                if (playerObject.inShop || playerObject.shopTransition > 0.0f)
                    activeCount++;
            }

            return activeCount > 0;
        }
    }
}
