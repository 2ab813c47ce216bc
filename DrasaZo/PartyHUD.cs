using System.Collections.Generic;
using GameStateManagement;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace DrasaZo
{
    /// <summary>
    /// The party overlay drawn over every screen: one HUD per human who joined in player select.
    /// </summary>
    public class PartyHUD : List<HUD>
    {
        public Texture2D penaltyTex;
        SpriteBatch spriteBatch;

        public void LoadContent(ContentManager content)
        {
            penaltyTex = content.Load<Texture2D>(@"Content\Img\Penalty");
            spriteBatch = new SpriteBatch(ScreenManager.colMan.device);
        }

        public void Add(Vector2 namePos, PlayerObject player)
        {
            Add(new HUD(namePos, player));
            SetControlHUD();
        }

        /// <summary>
        /// Counts a penalty against the player, for the race and for the party, and pops the
        /// penalty icon on the player's HUD.
        /// </summary>
        public void AddPenalty(PlayerObject player)
        {
            player.stats.penaltyCount++;
            player.stats.racePenaltyCount++;
            foreach (HUD hud in this)
            {
                if (hud.Player == player)
                {
                    hud.penaltyTime = 0f;
                }
            }
        }

        /// <summary>
        /// Moves the player's HUD to the top left of the given safe area.
        /// </summary>
        public void SetTarget(Rectangle safeRect, PlayerObject player)
        {
            foreach (HUD hud in this)
            {
                if (hud.Player == player)
                {
                    hud.Target = new Vector2(safeRect.Left + 10, safeRect.Top + 10);
                }
            }
        }

        public void SetControlHUD()
        {
            foreach (HUD hud in this)
            {
                hud.HasControl = hud.Player == ScreenManager.colMan.options.PlayerWithControl;
            }
        }

        /// <summary>
        /// Pulses the "has control" marker of the player with control until the next confirm.
        /// </summary>
        public void RemindPlayerWithControl()
        {
            foreach (HUD hud in this)
            {
                if (hud.HasControl && hud.Mode != HUDMode.Inactive)
                {
                    hud.Mode = HUDMode.WaitForInput;
                    hud.remindTime = 0f;
                }
            }
        }

        /// <summary>
        /// Hides every HUD until the party is cleared and joined again.
        /// </summary>
        public void Reset()
        {
            foreach (HUD hud in this)
            {
                hud.Mode = HUDMode.Inactive;
                hud.HasControl = false;
                hud.penaltyTime = 1f;
            }
        }

        public void Update(float deltaTime)
        {
            foreach (HUD hud in this)
            {
                hud.Update(deltaTime);
            }
        }

        public void Draw()
        {
            if (Count == 0)
                return;
            spriteBatch.Begin(SpriteBlendMode.AlphaBlend);
            foreach (HUD hud in this)
            {
                hud.Draw(spriteBatch, penaltyTex);
            }
            spriteBatch.End();
        }
    }
}
