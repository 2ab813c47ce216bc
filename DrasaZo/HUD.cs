/*
 * Draws one player's HUD line and eases it toward a target position. Update moves Position part of
 * the way to Target each frame and advances the penalty pop timer. While waiting for input it also
 * advances a reminder timer, until menu select or start is pressed. Draw writes the shadowed name,
 * then penalty icons when penalties are enabled, then the control marker.
 */
using System;
using GameStateManagement;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace DrasaZo
{
    /// <summary>
    /// One player's entry in the party HUD: name, penalties and the "has control" marker, drawn at
    /// the top left of the player's safe area.
    /// </summary>
    public class HUD
    {
        public PlayerObject Player;
        public HUDMode Mode = HUDMode.InGame;
        public Vector2 Position;
        public Vector2 Target;
        public bool HasControl = false;
        /// <summary>
        /// Time since the last penalty; the penalty icon pops while it is under a second.
        /// </summary>
        public float penaltyTime = 1f;
        /// <summary>
        /// Drives the marker's pulse while Mode is WaitForInput; Update never resets it.
        /// </summary>
        public float remindTime = 0f;

        public HUD(Vector2 pos, PlayerObject player)
        {
            Player = player;
            Position = pos;
            Target = pos;
        }

        public void Update(float deltaTime)
        {
            // Closes 5 × deltaTime of the remaining gap each frame, about 8% per frame at 60 fps,
            // so Position glides toward Target.
            Position += (Target - Position) * 5f * deltaTime;
            penaltyTime += deltaTime;
            if (Mode == HUDMode.WaitForInput)
            {
                remindTime += deltaTime;
                if (ScreenManager.input.MenuSelect || ScreenManager.input.StartGame)
                {
                    Mode = HUDMode.InGame;
                }
            }
        }

        public void Draw(SpriteBatch sBatch, Texture2D penaltyTex)
        {
            if (Mode == HUDMode.Inactive)
                return;

            CollectionManager colMan = ScreenManager.colMan;
            SpriteFont font = ScreenManager.FontSmall;
            Color c = new Color(Player.Colour, (byte)255);
            Color shadow = Color.Black;

            sBatch.DrawString(font, Player.Name, Position + ScreenManager.ShadowOffset, shadow);
            sBatch.DrawString(font, Player.Name, Position, c);
            Vector2 pos = Position + new Vector2(font.MeasureString(Player.Name).X + 10, 0);

            if (colMan.options.PenaltiesEnabled)
            {
                // one icon per penalty; the newest one pops for a second
                for (int i = 0; i < Player.stats.penaltyCount; i++)
                {
                    int size = 32;
                    if (i == Player.stats.penaltyCount - 1)
                        size = (int)(32 * (1f + Math.Max(0f, 1f - penaltyTime)));
                    sBatch.Draw(penaltyTex, new Rectangle((int)pos.X + 16 - size / 2, (int)pos.Y + 16 - size / 2, size, size), Color.White);
                    pos.X += 32;
                }
                pos.X += 10;
            }

            // The marker is drawn only when the party has more than one human.
            if (HasControl && colMan.players.InPartyHumanPlayers.Length > 1)
            {
                Texture2D tex = colMan.resultsTable.hasControlTexture;
                float scale = 1f;
                if (Mode == HUDMode.WaitForInput)
                {
                    // Pulses between 0.75 and 1.25 times size, two cycles per second.
                    scale += 0.25f * (float)Math.Sin(remindTime * MathHelper.TwoPi * 2f);
                }
                // The origin at the texture centre plus the half-size offset keeps the unscaled
                // marker's top left at pos and scales it around its centre.
                sBatch.Draw(tex, pos + new Vector2(tex.Width / 2, tex.Height / 2), null, Color.White, 0f, new Vector2(tex.Width / 2, tex.Height / 2), scale, SpriteEffects.None, 0f);
            }
        }
    }
}
